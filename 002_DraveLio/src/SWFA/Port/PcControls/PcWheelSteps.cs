namespace SWFA.Port.PcControls
{
    /// <summary>
    /// The scroll throttle, with no engine or clock inside. Raw wheel events arrive every few
    /// milliseconds, so stepping once per event would race through the camera levels. The
    /// throttle accumulates the wheel distance of a gesture: the first step comes once
    /// <see cref="FirstStep"/> has accumulated, every later one needs a full
    /// <see cref="Notch"/>, and no step comes within <see cref="Cooldown"/> of the last one.
    ///
    /// The accumulator drains on a quiet gap (<see cref="QuietGap"/>) or when the scroll
    /// turns around.
    /// </summary>
    public sealed class PcWheelSteps
    {
        /// <summary>Wheel distance a step after the first needs.</summary>
        public float Notch = 1f;
        /// <summary>Wheel distance the first step of a gesture needs.</summary>
        public float FirstStep = 0.1f;
        /// <summary>Minimum time between two steps, in seconds.</summary>
        public float Cooldown = 0.15f;
        /// <summary>A pause this long ends the gesture and drains the accumulated sum.</summary>
        public float QuietGap = 0.25f;

        float lastScroll = float.NegativeInfinity;
        float lastStep = float.NegativeInfinity;
        /// <summary>Wheel distance not yet converted into a step.</summary>
        float sum;
        /// <summary>The direction the scroll is heading (+1/-1, 0 = no gesture).</summary>
        int direction;
        /// <summary>Whether this gesture already took its first step.</summary>
        bool stepped;

        /// <summary>The scroll for a frame at time <paramref name="now"/>: +1 or -1 for a
        /// step, 0 = wait (or none).</summary>
        public int Feed (float now, float delta)
        {
            // Written with negated comparisons so zero and NaN both return without touching the
            // gesture.
            if (!(delta > 0f) && !(delta < 0f))
                return 0;
            int sign = delta > 0 ? +1 : -1;
            // A reversal restarts the gesture, so the first step in the new direction needs only
            // FirstStep.
            if (now - lastScroll > QuietGap || sign != direction)
            {
                // First scroll after the gesture ended, or a reversal: nothing banked counts.
                sum = 0f;
                stepped = false;
                direction = sign;
            }
            lastScroll = now;
            // Only magnitude is banked; the direction is fixed per gesture.
            sum += System.Math.Abs (delta);
            // Cooling down: once the gesture has stepped, what arrives meanwhile is dropped.
            if (now - lastStep < Cooldown)
            {
                // Before the first step nothing is dropped, so a quick first scroll still builds
                // toward FirstStep.
                if (stepped)
                    sum = 0f;
                return 0;
            }
            // The first step needs only FirstStep; after it, a continuous spin is paced in
            // whole notches.
            if (sum < (stepped ? Notch : FirstStep))
                return 0;
            sum = 0f;
            stepped = true;
            lastStep = now;
            return direction;
        }
    }
}
