using System.Collections.Generic;
using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// The SDK's own debug output and the game-log facade; game logs go to the loaded ILog.
    /// </summary>
    public class Log
    {
        private static ILog log;
        private static ILog LogImpl
        {
            get
            {
                if (log == null)
                {
                    log = ClassLoader.GetTargetClass("Log") as ILog;
                }
                return log;
            }
        }

        /// <summary>
        /// Printed only while the SDK's log setting (Configuration.SetUseLog) is on.
        /// </summary>
        public static void Debug(string message)
        {
            if (ManagedSdk.UseLog)
            {
                UnityEngine.Debug.Log(message);
            }
        }

        public static void SendGameLog(int logId, int detailId, string pcSeq, Dictionary<string, object> logDataDic)
        {
            Debug("[Log] SendGameLog: " + logId + "/" + detailId);
            LogImpl.SendGameLog(logId, detailId, pcSeq, logDataDic);
        }
    }
}
