/*
 * Layout cycling, corner-resize factors and pivot and edge placement for the HUD editor, done as
 * plain float and int arithmetic.
 */
using System;

namespace GalacticHUD
{
    // Pure editor math: compiles without Unity or NGUI.
    public static class HudEditorMath
    {
        /// <summary>
        /// Score and CardTrayGroup switch 0 to 1 and anything else to 0, Minimap cycles 0→1→2→0,
        /// and every other id keeps its current layout.
        /// </summary>
        public static int NextLayout(string id, int current)
        {
            if (id == "Score") return current == 0 ? 1 : 0;
            if (id == "CardTrayGroup") return current == 0 ? 1 : 0;
            if (id == "Minimap") return (current + 1) % 3;
            return current;
        }

        public static float ResizeFactor(
            float width,
            float height,
            float dx,
            float dy,
            int corner)
        {
            // The drag is projected onto the (width, height) diagonal. A denominator floor of 1
            // avoids dividing by zero, and the result never drops below 0.05. For 100×50 with dx
            // 10: 1 + 1000/12500 = 1.08.
            int right = corner == 1 || corner == 3 ? -1 : 1;
            int bottom = corner == 1 || corner == 2 ? -1 : 1;
            float dot = right * width * dx + bottom * height * dy;
            float denom = Math.Max(1.0f, width * width + height * height);
            return Math.Max(0.05f, 1.0f + dot / denom);
        }

        /// <summary>Scale one point around a widget-group pivot.</summary>
        public static float GroupPoint(float point, float pivot, float scale, float movement)
        {
            return pivot + (point - pivot) * scale + movement;
        }

        /// <summary>Edge placement inside a smart group's bounds.</summary>
        public static float EdgeStart(float length, float element, float padding, int edge)
        {
            if (edge == 1) return length - element - padding;
            return edge == 0 ? padding : (length - element) * 0.5f;
        }
    }
}
