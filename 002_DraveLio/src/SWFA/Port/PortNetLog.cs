using System;
using Nettention.Proud;
using UnityEngine;

namespace SWFA.Port
{
    /// <summary>
    /// Sends the exceptions ProudNet reports to the game's log: the message as a
    /// warning, and the exception itself with its stack trace.
    /// </summary>
    internal static class PortNetLog
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            // Set before the first scene so errors from the first connection are already reported.
            ProudNetClientSettings.HandlerException = Report;
        }

        static void Report(string text, Exception e)
        {
            Debug.LogWarning(text, null, LogFilter.SYSTEM);
            // Logged apart from the text so the exception keeps its own stack trace in the log.
            Debug.LogException(e, null);
        }
    }
}
