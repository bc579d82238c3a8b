using System;
using UnityEngine;

namespace SWFA.Port
{
    /// <summary>
    /// Mutes all game audio for automated runs.
    ///
    /// Several builds may run on one PC at once, each playing its own music.
    /// The switch is the command line (or an intent extra), which supervised
    /// runs pass to every instance; batch mode mutes as well. A phone started
    /// normally still plays sound.
    /// </summary>
    public class PortMute : MonoBehaviour
    {
        /// <summary>True when this process was started in automation mode.</summary>
        public static bool Muted { get; private set; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            // Any one of these is enough; an intent extra counts when it is present at all, even
            // if empty.
            Muted = UnityEngine.Application.isBatchMode
                || HasArg("-swfaMute")
                || HasArg("-swfaAutopilot")
                || HasArg("-swfaPcTest")
                || PortPlatform.GetIntentExtra("swfaMute") != null
                || PortPlatform.GetIntentExtra("swfaAutopilot") != null;
            if (!Muted) return;

            // A throwaway object, not the game's RootCanvas: this build has no
            // mute control, and muting belongs to the run, not the game.
            GameObject go = new GameObject("SWFA mute");
            DontDestroyOnLoad(go);
            go.AddComponent<PortMute>();
            Debug.Log("[SWFA port] audio muted (automated run)");
        }

        /// <summary>
        /// LateUpdate runs after the game's own Update calls in the frame, so its changes to volume
        /// or pause do not hold.
        /// </summary>
        void LateUpdate()
        {
            // Every frame, so nothing the game does brings the sound back.
            AudioListener.volume = 0f;
            AudioListener.pause = true;
        }

        static bool HasArg(string name)
        {
            try
            {
                foreach (string a in Environment.GetCommandLineArgs())
                    if (a.Equals(name, StringComparison.OrdinalIgnoreCase)
                        || a.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                        return true;
            }
            catch (Exception) { }
            return false;
        }
    }
}
