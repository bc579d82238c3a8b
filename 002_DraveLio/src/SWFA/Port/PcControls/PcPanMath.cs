using System;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// The RTS edge-pan arithmetic (port/PC_CONTROLS.md): which edges the cursor leans on,
    /// the two at once giving a diagonal, and the ramp that eases the scroll in while the
    /// cursor has been somewhere for a moment. Engine types stay out of it: an edge is a
    /// direction, not a unit, and the caller scales it by its own speed.
    ///
    /// Choices:
    /// - the band is a fixed distance from a screen edge;
    /// - screen y grows downward, so a cursor leaning on the top edge gives -1;
    /// - corners are a diagonal (both signs), never the stronger of the two edges;
    /// - the scroll ramps up with how long the cursor has been held there.
    /// </summary>
    public static class PcPanMath
    {
        /// <summary>The edges a cursor at (x, y) leans on: dx in {-1, 0, 1} (the left edge
        /// is -1, the right +1); dy the same for the horizontal edges (the top one is -1).
        /// Only when the cursor is inside the view.</summary>
        public static void Edge(float x, float y, float width, float height, float band,
                                out int dx, out int dy)
        {
            // A zero overshoot means a cursor even one pixel outside the view leans on no edge.
            Edge(x, y, width, height, band, 0f, out dx, out dy);
        }

        /// <summary>The same, honouring the slivers around the view: a cursor
        /// <paramref name="overshoot"/> px past a border still counts.</summary>
        public static void Edge(float x, float y, float width, float height, float band,
                                float overshoot, out int dx, out int dy)
        {
            dx = 0;
            dy = 0;
            if (band <= 0f || width < 1f || height < 1f)
                return;
            // Outside the view plus its overshoot, no edge counts, so a cursor on another monitor
            // never pans.
            if (x < -overshoot || y < -overshoot ||
                x > width - 1f + overshoot || y > height - 1f + overshoot)
                return;
            // The band is measured from the last pixel, width - 1, so with width 1920 and band 8
            // the right edge starts at x 1903.
            if (x <= band) dx = -1;
            else if (x >= width - 1f - band) dx = 1;
            if (y <= band) dy = -1;
            else if (y >= height - 1f - band) dy = 1;
        }

        /// <summary>Combine two edge votes into one direction of normal length: a live
        /// diagonal (sqrt 2 / 2 each way) or a straight edge (1 / 0 / -1). Opposing votes
        /// cancel.</summary>
        public static void Combine(int ax, int ay, int ex, int ey, out float dx, out float dy)
        {
            // Each axis is clamped after adding, so two votes the same way stay 1 and opposing
            // votes sum to 0.
            int x = Math.Max(-1, Math.Min(1, ax + ex));
            int y = Math.Max(-1, Math.Min(1, ay + ey));
            if (x != 0 && y != 0)
            {
                dx = x * Diagonal;
                dy = y * Diagonal;
            }
            else
            {
                dx = x;
                dy = y;
            }
        }

        /// <summary>
        /// This is sqrt 2 / 2, so a diagonal has length 1 and is not faster than a straight edge.
        /// </summary>
        const float Diagonal = 0.70710677f;

        /// <summary>How far the edge scroll has ramped in after the cursor has been held
        /// somewhere for <paramref name="held"/> seconds: eased in from 25% over
        /// <paramref name="ramp"/> seconds, 100% after.</summary>
        public static float Ease(float held, float ramp)
        {
            if (ramp <= 0f || held >= ramp)
                return 1f;
            // Smoothstep of t: at half the ramp, t 0.5 gives 0.25 + 0.75 * 0.5 = 0.625.
            float t = Math.Max(0f, held) / ramp;
            return 0.25f + 0.75f * t * t * (3f - 2f * t);
        }

        /// <summary>How much the zoom wants per press while scrolling to zoom: a field of
        /// view of 30 degrees gives one full step, and the factor follows the field of view,
        /// clamped to 0.6 .. 2.</summary>
        public static float ZoomScale(float fieldOfView)
        {
            // A zero or negative field of view gets the neutral factor instead of a zero or
            // negative step.
            if (fieldOfView <= 0f)
                return 1f;
            // A field of view of 60 gives 2 and one of 15 gives 0.5, which is raised to 0.6.
            return Math.Max(0.6f, Math.Min(2f, fieldOfView / 30f));
        }
    }
}
