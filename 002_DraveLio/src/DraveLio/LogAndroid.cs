/*
 * Android ILog implementation: the constructor binds a Java class once, and each SendGameLog call
 * serializes the log data dictionary to a JSON string and passes it with the three ids to a static
 * Java method.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraveLio
{
    public class LogAndroid : ILog
    {
        public AndroidJavaClass logAndroidClass;

        public LogAndroid()
        {
            logAndroidClass = new AndroidJavaClass("com.fenreto.unity.NMGLogUnity");
        }

        public void SendGameLog(int logId, int detailId, string pcSeq, Dictionary<string, object> logDataDic)
        {
            string logDataJsonStr = Internal.Utils.ToJson(logDataDic);
            logAndroidClass.CallStatic("nmg_log_sendGameLog", logId, detailId, pcSeq, logDataJsonStr);
        }
    }
}
