/*
 * Sends one game-log record to the server when logging is enabled. SendGameLog waits on
 * ManagedSdk.EnsureConstants, reads the log URL, and builds a JSON object of identifiers plus a
 * one-element array holding the caller's data. It prefixes that with body=, gzips it and posts it
 * in a coroutine on ManagedSdk.Instance. A failed constant load or an empty URL silently drops the
 * record, and a failed send is only written to the Unity log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace DraveLio
{
    /// <summary>
    ///   ILog implementation backed by the game-log endpoint. Log entries are
    ///   wrapped into a `body={json}` envelope and sent gzip-compressed.
    /// </summary>
    public class LogManaged : ILog
    {
        public void SendGameLog(int logId, int detailId, string pcSeq, Dictionary<string, object> logDataDic)
        {
            if (!ManagedSdk.UseLog)
            {
                return;
            }

            ManagedSdk.EnsureConstants(ok =>
            {
                string logUrl = ManagedSdk.Url("logUrl");
                if (!ok || string.IsNullOrEmpty(logUrl))
                {
                    return;
                }

                JsonData logDataArray = new JsonData();
                logDataArray.SetJsonType(JsonType.Object);
                if (logDataDic != null)
                {
                    foreach (KeyValuePair<string, object> kv in logDataDic)
                    {
                        // Each value is stored as its ToString() text, so the number 5 becomes
                        // "5". Null values stay JSON null, and a null dictionary gives an empty
                        // object.
                        logDataArray[kv.Key] = kv.Value == null ? null : new JsonData(kv.Value.ToString());
                    }
                }

                JsonData desData = new JsonData();
                desData.SetJsonType(JsonType.Array);
                desData.Add(logDataArray);

                JsonData postData = new JsonData();
                postData["I_LogId"] = logId;
                postData["I_LogDetailId"] = detailId;
                // A null pcSeq is sent as "0", and with no Session instance I_PID is an empty
                // string.
                postData["I_PCSeq"] = pcSeq ?? "0";
                postData["I_PID"] = Session.GetInstance() != null ? Session.GetInstance().GetPlayerID() : string.Empty;
                postData["I_GameCode"] = "dravelio";
                postData["I_ConnectIP"] = "0";
                postData["I_RequestTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                postData["I_LogDes"] = desData;

                // The whole envelope is compressed: form-style text with raw JSON after body=. The
                // Content-Encoding header set below marks it as gzip.
                byte[] body = Gzip(Encoding.UTF8.GetBytes("body=" + postData.ToJson()));
                UnityWebRequest request = Http.PostBytes(logUrl, body, "application/octet-stream");
                request.SetRequestHeader("Content-Encoding", "gzip");
                ManagedSdk.Instance.StartCoroutine(Http.Send(request, ManagedSdk.HttpTimeOutSec,
                    r => { if (!r.Ok) Debug.Log("[DraveLio] game log not sent: " + r.Error); }));
            });
        }

        private static byte[] Gzip(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // leaveOpen is true so the MemoryStream outlives the GZipStream. The GZipStream
                // must be disposed first so it writes its trailer before ToArray reads the bytes.
                using (GZipStream gzip = new GZipStream(stream, CompressionLevel.Fastest, true))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return stream.ToArray();
            }
        }
    }
}
