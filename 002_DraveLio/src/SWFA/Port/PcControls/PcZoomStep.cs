namespace SWFA.Port.PcControls
{
    /// <summary>
    /// One scroll up / one scroll down, on the camera's level ladder.
    /// </summary>
    public static class PcZoomStep
    {
        /// <summary>The level a scroll leads to. <paramref name="wheel"/> &lt; 0 scrolls in,
        /// to <paramref name="nextCyclic"/> when that lies above <paramref name="current"/>;
        /// &gt; 0 scrolls out, one level back, never below level 0.</summary>
        public static int Next (int current, int nextCyclic, float wheel)
        {
            if (wheel < 0f)
            {
                // Scrolling in never wraps: a next level at or below the current one leaves the
                // level as it is.
                if (nextCyclic <= current)
                    return current;
                return nextCyclic;
            }
            if (wheel > 0f)
            {
                // Back one ladder step per notch; level 0 is the end of the ladder.
                if (current <= 0)
                    return current;
                return current - 1;
            }
            // A zero wheel value changes nothing.
            return current;
        }
    }
}
