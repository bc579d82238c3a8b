using System;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// Camera admission of engine-timestep spikes (port/PC_CONTROLS.md).
    ///
    /// A camera frame is skipped when the engine's time step does not advance, or when it
    /// falls below <see cref="PhoneThreshold"/> scaled by the real frame time in phone
    /// frames (at <see cref="PhoneFps"/>, capped at one).
    /// </summary>
    public static class PcFrameGuard
    {
        /// <summary>The threshold at a full phone frame.</summary>
        public const float PhoneThreshold = 0.005f;

        /// <summary>The phone's frame rate the threshold is measured against.</summary>
        public const float PhoneFps = 60f;

        /// <summary>Whether the camera should skip this frame.</summary>
        public static bool SkipCameraFrame (float deltaTime, float realDeltaTime)
        {
            // Written as a negated comparison so zero, negative and NaN all skip.
            if (!(deltaTime > 0f))
                return true; // nothing advances this frame at all
            // Real frame time in phone frames, capped at one: a shorter frame lowers the
            // threshold in proportion.
            float ticks = Math.Max (0f, Math.Min (1f, realDeltaTime * PhoneFps));
            return deltaTime < PhoneThreshold * ticks;
        }
    }
}
