/*
 * Geometry for a border editor: a hit test for a diagonal grip and a drag-to-resize step that
 * keeps width and height fractions between 0.44 and 1.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace GalacticDisplay
{
    public static class BorderEditorMath
    {
        /// <summary>
        /// A hit needs both x and y at least 6 and x + y within 0–36 or 44–68, so (10, 20) hits and
        /// (20, 20), at sum 40, misses.
        /// </summary>
        public static bool InsideGrip(float x, float y)
        {
            float r = x + y;
            return x >= 6.0f && y >= 6.0f && (r <= 36.0f || (r >= 44.0f && r <= 68.0f));
        }

        public static void Drag(
            float startWidth,
            float startHeight,
            float dx,
            float dy,
            float screenWidth,
            float screenHeight,
            int corner,
            bool custom,
            out float width,
            out float height)
        {
            float halfWidth = screenWidth * 0.5f;
            float halfHeight = screenHeight * 0.5f;
            // Corners 1 and 3 reverse the sign of the horizontal drag, and corners 1 and 2 reverse
            // the vertical one.
            int right = corner == 1 || corner == 3 ? -1 : 1;
            int bottom = corner == 1 || corner == 2 ? -1 : 1;
            if (custom)
            {
                // Each axis moves by its delta over half the screen, so dx 96 on a 1920-wide
                // screen adds 0.1 to the width.
                width = Clamp(startWidth + right * dx / halfWidth);
                height = Clamp(startHeight + bottom * dy / halfHeight);
            }
            else
            {
                // The drag is projected onto the half-screen diagonal, which gives one factor for
                // both axes.
                float dot = right * halfWidth * dx + bottom * halfHeight * dy;
                width = height = Clamp(startWidth + dot / (halfWidth * halfWidth + halfHeight * halfHeight));
            }
        }

        private static float Clamp(float value)
        {
            return Math.Max(0.44f, Math.Min(1.0f, value));
        }
    }
}
