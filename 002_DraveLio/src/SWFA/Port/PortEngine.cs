using System;
using System.Threading;
using UnityEngine;

namespace SWFA.Port
{
    /// <summary>
    /// Wiring for the battle engine.
    ///
    /// The managed engine is a stand-alone class library with no UnityEngine
    /// reference. This file is the Unity side: it hands the library its engine
    /// source (the Resources asset 'swfa_engine'), routes its log lines into the
    /// Unity log, reports finished battles, and decides whether to use its
    /// calculation thread.
    ///
    /// Threaded is the default. To run the engine in step with the game
    /// instead, pass -swfaEngineSync or the intent extra swfaEngineSync.
    /// </summary>
    public static class PortEngine
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init()
        {
            SwfaEngine.ManagedAiHelper.LibraryProvider = () =>
            {
                TextAsset asset = Resources.Load<TextAsset>("swfa_engine");
                return asset == null ? null : asset.bytes;
            };
            // The library has no UnityEngine reference, so its logging goes through these
            // delegates.
            SwfaEngine.ManagedAiHelper.Log = s => Debug.Log(s);
            SwfaEngine.ManagedAiHelper.LogError = s => Debug.LogError(s);
            SwfaEngine.ManagedAiHelper.BattleFinished = ReportBattle;
            // Threaded unless -swfaEngineSync or the intent extra is given; any non-empty extra
            // counts.
            SwfaEngine.ManagedAiHelper.Threaded = !EngineSync();
            StartStallWatch();
        }

        static bool EngineSync()
        {
            foreach (string a in Environment.GetCommandLineArgs())
                if (a == "-swfaEngineSync") return true;
            return !string.IsNullOrEmpty(PortPlatform.GetIntentExtra("swfaEngineSync"));
        }

        /// <summary>Reports a finished battle to the analytics service, between the
        /// battle phases on the game thread. Network sends belong to the game, not
        /// to the engine library.</summary>
        static void ReportBattle(string report)
        {
            var parameters = new System.Collections.Generic.Dictionary<string, object>();
            parameters.Add("engine", report);
            parameters.Add("device", SystemInfo.deviceModel);
            parameters.Add("cpu", SystemInfo.processorType + " x" + SystemInfo.processorCount
                + " " + SystemInfo.processorFrequency + " MHz");
            parameters.Add("os", SystemInfo.operatingSystem);
            DraveLio.Log.SendGameLog(9901, 1, string.Empty, parameters);
        }

        /// <summary>
        /// Watches the main thread from a background thread. Every 5 s it checks
        /// whether any frame was done; once none has been for 10 s or more, it
        /// warns every 10 s with the engine's own description of where it is.
        /// </summary>
        static void StartStallWatch()
        {
            var go = new GameObject("SWFA.EngineWatch");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.hideFlags = HideFlags.HideAndDontSave;
            go.AddComponent<FrameCounter>();

            new Thread(delegate ()
            {
                int last = -1, stalled = 0;
                while (true)
                {
                    Thread.Sleep(5000);
                    int frames = PortEngine.frames;
                    // Stall seconds rise by 5 on each check with no new frame, so a warning comes
                    // at 10 s, 20 s, 30 s while frames stay stuck; one new frame resets the count.
                    stalled = frames == last ? stalled + 5 : 0;
                    last = frames;
                    if (stalled >= 10 && stalled % 10 == 0)
                        Debug.LogWarning("[SWFA engine] main thread stalled " + stalled + " s; "
                            + SwfaEngine.ManagedAiHelper.Describe());
                }
            }) { IsBackground = true, Name = "SWFA engine watch" }.Start();
        }

        /// <summary>
        /// Volatile so the watch thread sees the game thread's updates; only the main thread writes
        /// it.
        /// </summary>
        static volatile int frames;

        /// <summary>Counts Unity frames so the watch can tell a stalled main
        /// thread from one that is merely busy off to the side.</summary>
        sealed class FrameCounter : MonoBehaviour
        {
            void Update() { PortEngine.frames++; }
        }
    }
}
