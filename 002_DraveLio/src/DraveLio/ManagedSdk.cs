/*
 * Runs the SDK's shared machinery on one hidden, persistent MonoBehaviour: service constants,
 * HTTP, stored ids and browser-based views. EnsureConstants serves a dictionary of service URLs
 * from memory, then from the per-zone PortPrefs cache, and otherwise queues callers behind a
 * single FetchConstants coroutine. That coroutine parses the GMC2 response, stores it and answers
 * every waiter. Other classes read the result through Url, which returns an empty string until
 * constants are loaded. OpenExternal hands a URL to the system browser and remembers one callback,
 * which OnApplicationFocus answers when the game regains focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using SWFA.Port;

namespace DraveLio
{
    /// <summary>
    /// Managed stand-in for the native SDK.  It fetches the service constants,
    /// caches them per zone and opens web views in the system browser.
    /// </summary>
    public sealed class ManagedSdk : MonoBehaviour
    {
        public const string AuthFile = "DraveLio.Auth";
        public const string ConfigFile = "DraveLio.Configuration";
        public const string ChannelFile = "DraveLio.Channel";
        public const string SdkVersion = "4.1.6.8";
        public const string GameCode = "starwars";

        // "real" = production.
        public static string Zone = "real";
        public static bool UseLog = true;
        public static int HttpTimeOutSec = 15;

        /// <summary>
        /// TryParseConstants rejects any list missing one of these keys. Only presence is checked,
        /// so a key with an empty value passes.
        /// </summary>
        private static readonly string[] RequiredUrls =
        {
            "attributionUrl", "applicationSignUrl", "authUrl", "consultUrl", "couponUrl",
            "gameInfoUrl", "loginUrl", "logUrl", "marblePopUrl", "noticeUrl", "pushUrl",
            "reviewInfoUrl", "reviewUrl", "webviewUrl", "cafeUrl", "latencyUrl",
            "columbusPushUrl", "eventCalendarUrl",
        };

        private static ManagedSdk instance;
        /// <summary>
        /// Created lazily on first use: a hidden GameObject kept across scene loads carries the
        /// single component that runs every coroutine and receives focus events.
        /// </summary>
        public static ManagedSdk Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("DraveLio.ManagedSdk");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    instance = go.AddComponent<ManagedSdk>();
                }
                return instance;
            }
        }

        private static Dictionary<string, string> constants;
        /// <summary>
        /// Once true, this stays true for the rest of the run, because EnsureConstants returns
        /// early when a list is loaded and FetchConstants only assigns non-null lists.
        /// </summary>
        public static bool ConstantsReady { get { return constants != null; } }

        public static string Url(string key)
        {
            string value;
            // Missing keys and calls made before the constants load both return an empty string,
            // so callers test for empty rather than null.
            return constants != null && constants.TryGetValue(key, out value) ? value : string.Empty;
        }

        /// <summary>The cached constants are kept per Zone.</summary>
        private static string CacheKey { get { return "dravelio" + Zone + "4.1"; } }

        /// <summary>
        /// The constants are a list of {key, value} pairs from GMC2.
        /// <para>
        /// A cached copy is used at once and refreshed in the background; without
        /// a cache the callers wait for the fetch.
        /// </para>
        /// </summary>
        public static void EnsureConstants(Action<bool> done)
        {
            // When a list is already loaded, the callback runs synchronously, before
            // EnsureConstants returns, and no refresh is started.
            if (constants != null)
            {
                if (done != null) done(true);
                return;
            }

            if (constants == null)
            {
                // The cache is keyed by Zone. For example, zone "real" reads "dravelioreal4.1",
                // so switching zone never reuses another zone's list.
                string cached = PortPrefs.GetString(AuthFile, CacheKey, null);
                // A cached list is used only if its authUrl has the same authority as
                // PortConfig.Server. A list that fails to parse or lacks a required key is ignored
                // here and a fetch follows.
                if (!string.IsNullOrEmpty(cached) && TryParseConstants(cached, out constants)
                    && !SameServer(Url("authUrl"), PortConfig.Server))
                {
                    Debug.Log("[DraveLio] cached constants are for " + Url("authUrl")
                        + ", not " + PortConfig.Server + ": fetching");
                    // Kept as a fallback in case the fetch for the current server fails.
                    otherServerConstants = constants;
                    constants = null;
                }
                if (constants != null)
                {
                    Debug.Log("[DraveLio] constants from cache (" + constants.Count + ")");
                    // The background refresh has no waiters. If it fails, the cached list stays in
                    // place.
                    Instance.StartCoroutine(FetchConstants());
                    if (done != null) done(true);
                    return;
                }
            }

            // Concurrent callers share one fetch: each joins the waiter list, and a coroutine
            // starts only while constantsLoading is false. A caller with a null callback still
            // triggers the fetch.
            if (done != null) constantsWaiters.Add(done);
            if (!constantsLoading) Instance.StartCoroutine(FetchConstants());
        }

        private static bool SameServer(string a, string b)
        {
            // Compares only the authority (host and any non-default port), ignoring case, path and
            // query. A null or unparsable URL makes the Uri constructor throw, which counts as a
            // different server.
            try { return new Uri(a).Authority.Equals(new Uri(b).Authority, StringComparison.OrdinalIgnoreCase); }
            catch (Exception) { return false; }
        }

        private static bool constantsLoading;
        private static Dictionary<string, string> otherServerConstants;
        private static readonly List<Action<bool>> constantsWaiters = new List<Action<bool>>();

        private static IEnumerator FetchConstants()
        {
            constantsLoading = true;
            string url = PortConfig.Gmc2Url
                + "?serviceCode=dravelio&localeCode=ko_kr&version=4.1"
                + "&zone=" + UnityEngine.Networking.UnityWebRequest.EscapeURL(Zone)
                + "&gameCode=" + GameCode
                + "&checksum=&timeZoneID=" + UnityEngine.Networking.UnityWebRequest.EscapeURL(TimeZoneId());

            Http.Response response = null;
            // Http.Send invokes the lambda before its coroutine ends, so response is set by the
            // time this yield resumes.
            yield return Http.Send(Http.Get(url), HttpTimeOutSec, r => response = r);

            bool fetched = false;
            if (response.Ok)
            {
                try
                {
                    JsonData doc = JsonMapper.ToObject(response.Text);
                    // A missing resCode defaults to 1, so only an explicit 0 together with a
                    // result field counts as success.
                    if (Json.Int(doc, "resCode", 1) == 0 && doc.Keys.Contains("result"))
                    {
                        string rawArray = doc["result"].ToJson();
                        Dictionary<string, string> parsed;
                        if (TryParseConstants(rawArray, out parsed))
                        {
                            constants = parsed;
                            // Only the result array is cached, in the same form that
                            // TryParseConstants reads back on the next start.
                            PortPrefs.SetString(AuthFile, CacheKey, rawArray);

                            string geo = Json.Str(doc, "geoLocation");
                            // The country code is kept for the sign-in form; a value of A1 is not
                            // stored.
                            if (!string.IsNullOrEmpty(geo) && geo != "A1")
                                PortPrefs.SetString(AuthFile, "DraveLio.CountryCode", geo);
                            string ip = Json.Str(doc, "clientIp");
                            if (!string.IsNullOrEmpty(ip))
                                PortPrefs.SetString(AuthFile, "DraveLio.ClientIP", ip);

                            fetched = true;
                            Debug.Log("[DraveLio] GMC2 constants loaded (" + constants.Count + ") from " + PortConfig.Gmc2Url);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[DraveLio] GMC2 response not understood: " + e.Message);
                }
            }
            else
            {
                Debug.LogWarning("[DraveLio] GMC2 failed: " + response.Error + " (" + url + ")");
            }

            // The fetch failed: fall back to the cached constants of the other server.
            if (constants == null && otherServerConstants != null)
            {
                // The other server's list is used only when nothing else was loaded. Either way,
                // it is discarded at the end of every fetch.
                constants = otherServerConstants;
                Debug.LogWarning("[DraveLio] using the cached constants for " + Url("authUrl"));
            }
            otherServerConstants = null;
            constantsLoading = false;
            // Waiters are copied and cleared before any is called, so a callback that calls
            // EnsureConstants again joins a fresh list instead of the one being iterated.
            List<Action<bool>> copy = new List<Action<bool>>(constantsWaiters);
            constantsWaiters.Clear();
            foreach (Action<bool> w in copy)
                w(fetched || constants != null);
        }

        private static bool TryParseConstants(string rawArray, out Dictionary<string, string> result)
        {
            result = null;
            try
            {
                JsonData array = JsonMapper.ToObject(rawArray);
                if (!array.IsArray) return false;

                Dictionary<string, string> map = new Dictionary<string, string>();
                // Entries with a missing or empty key are skipped, a repeated key keeps its last
                // value, and a missing value becomes an empty string.
                for (int i = 0; i < array.Count; i++)
                {
                    JsonData kv = array[i];
                    string key = Json.Str(kv, "key");
                    if (!string.IsNullOrEmpty(key)) map[key] = Json.Str(kv, "value") ?? string.Empty;
                }

                foreach (string required in RequiredUrls)
                {
                    if (!map.ContainsKey(required))
                    {
                        Debug.LogWarning("[DraveLio] Initialize fail. Required Url is not contained: " + required);
                        return false;
                    }
                }
                result = map;
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>The device's time zone ID, sent with the constants request.</summary>
        public static string TimeZoneId()
        {
            // If the local time zone can't be read, the request sends UTC instead.
            try { return TimeZoneInfo.Local.Id; }
            catch (Exception) { return "UTC"; }
        }

        /// <summary>
        /// Reads a stored id, creating and storing a new one on first use, so it
        /// stays stable for the install.
        /// </summary>
        public static string GetOrCreate(string file, string key)
        {
            string value = PortPrefs.GetString(file, key, null);
            if (string.IsNullOrEmpty(value))
            {
                // A new id is 32 uppercase hex digits: the GUID in N format, without dashes.
                value = Guid.NewGuid().ToString("N").ToUpperInvariant();
                PortPrefs.SetString(file, key, value);
            }
            return value;
        }

        /// <summary>
        /// Runs the action one frame later on the shared instance, so a callback never fires inside
        /// the call that requested it.
        /// </summary>
        public static void Later(Action action) { Instance.StartCoroutine(NextFrame(action)); }
        private static IEnumerator NextFrame(Action action) { yield return null; action(); }

        public static Result Success() { return new Result("DRAVELIO_DOMAIN", 0, "Success"); }
        public static Result Fail(int code, int detail, string message) { return new Result("DRAVELIO_DOMAIN", code, detail, message); }

        /// <summary>
        /// Open a view in the system browser and report back when it closes.
        /// The return to the game is noticed through OnApplicationFocus.
        /// </summary>
        private static UIView.UIViewDelegate pendingViewCallback;
        private static UIViewState pendingViewResult;
        private static float viewOpenedAt;

        /// <summary>
        /// For REWARDED views the callback is answered on every return within
        /// this window.
        /// </summary>
        private const float RepeatReturnSeconds = 600f;
        private static float repeatReturnsUntil;

        /// <param name="onReturn">The state reported when the player comes back
        /// from the browser.</param>
        public static void OpenExternal(string url, UIView.UIViewDelegate callback, UIViewState onReturn)
        {
            if (string.IsNullOrEmpty(url))
            {
                // An empty URL answers FAILED on the next frame and leaves any pending callback
                // unchanged.
                Later(delegate { if (callback != null) callback(UIViewState.FAILED); });
                return;
            }
            Debug.Log("[DraveLio] web view -> system browser: " + url);
            Application.OpenURL(url);
            // Only one view is tracked: a new call replaces the previous pending callback and
            // return state.
            pendingViewCallback = callback;
            pendingViewResult = onReturn;
            viewOpenedAt = Time.realtimeSinceStartup;
            // For example, a REWARDED view opened at 100 s answers returns until 700 s. Every
            // other state gets a single answer.
            repeatReturnsUntil = onReturn == UIViewState.REWARDED
                ? viewOpenedAt + RepeatReturnSeconds : 0f;
            // OnApplicationFocus only runs on an enabled behaviour.
            Instance.enabled = true;
            // OPENED is reported synchronously, before OpenExternal returns. The return state
            // comes later, from OnApplicationFocus.
            if (callback != null) callback(UIViewState.OPENED);
        }

        private void OnApplicationFocus(bool focus)
        {
            if (!focus || pendingViewCallback == null)
                return;
            // Focus regained within half a second of opening is ignored, and the callback stays
            // pending.
            if (Time.realtimeSinceStartup - viewOpenedAt <= 0.5f)
                return;
            UIView.UIViewDelegate cb = pendingViewCallback;
            if (repeatReturnsUntil > 0f)
            {
                // Once the window has passed, the next return clears the callback without calling
                // it.
                if (Time.realtimeSinceStartup >= repeatReturnsUntil)
                {
                    pendingViewCallback = null;
                    repeatReturnsUntil = 0f;
                    return;
                }
                // While no valid user is signed in, a return is skipped but the callback stays
                // pending for later returns.
                if (MainSystem.user == null || MainSystem.user.IsInvalid)
                    return;
            }
            else
            {
                // Single-answer views are cleared before the call, so a callback that opens
                // another view keeps its new pending callback.
                pendingViewCallback = null;
            }
            cb(pendingViewResult);
        }
    }

    /// <summary>
    /// Small readers for the services' JSON.
    /// </summary>
    internal static class Json
    {
        public static bool Has(JsonData d, string key)
        {
            // A key that exists but holds JSON null counts as absent.
            return d != null && d.IsObject && d.Keys.Contains(key) && d[key] != null;
        }

        public static string Str(JsonData d, string key)
        {
            if (!Has(d, key)) return null;
            JsonData v = d[key];
            // Non-string values come back as their JSON text; for example, the number 5 gives "5".
            return v.IsString ? (string)v : v.ToJson();
        }

        public static int Int(JsonData d, string key, int fallback)
        {
            if (!Has(d, key)) return fallback;
            JsonData v = d[key];
            if (v.IsInt) return (int)v;
            if (v.IsLong) return (int)(long)v;
            int i;
            // Text such as "12" parses to 12. Text that isn't an int, such as "abc", returns the
            // fallback.
            return int.TryParse(v.IsString ? (string)v : v.ToJson(), out i) ? i : fallback;
        }
    }

    /// <summary>
    /// HTTP over UnityEngine.Networking.UnityWebRequest: GET and form or raw POST.
    /// </summary>
    internal static class Http
    {
        public sealed class Response
        {
            public long Status;
            public string Text;
            public string Error;
            /// <summary>
            /// An HTTP error status still carries the body in Text, but Ok is false because Error
            /// is set or the status is outside 200 to 299.
            /// </summary>
            public bool Ok { get { return Error == null && Status >= 200 && Status < 300; } }
        }

        public static UnityEngine.Networking.UnityWebRequest Get(string url)
        {
            return UnityEngine.Networking.UnityWebRequest.Get(url);
        }

        public static UnityEngine.Networking.UnityWebRequest PostForm(string url, Dictionary<string, string> form)
        {
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in form)
            {
                // Keys and values are percent-encoded and joined with &. A null value is sent as
                // an empty value after the equals sign.
                if (body.Length > 0) body.Append('&');
                body.Append(Uri.EscapeDataString(kv.Key)).Append('=')
                    .Append(Uri.EscapeDataString(kv.Value ?? string.Empty));
            }
            var req = new UnityEngine.Networking.UnityWebRequest(url, "POST");
            req.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(body.ToString()));
            req.uploadHandler.contentType = "application/x-www-form-urlencoded";
            req.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
            return req;
        }

        public static UnityEngine.Networking.UnityWebRequest PostBytes(string url, byte[] body, string contentType)
        {
            var req = new UnityEngine.Networking.UnityWebRequest(url, "POST");
            req.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(body);
            req.uploadHandler.contentType = contentType;
            req.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
            return req;
        }

        public static IEnumerator Send(UnityEngine.Networking.UnityWebRequest request, int timeoutSec, Action<Response> done)
        {
            using (request)
            {
                // The timeout never drops below 5 seconds: 3 becomes 5, while 15 stays 15.
                request.timeout = Math.Max(5, timeoutSec);
                yield return request.SendWebRequest();

                var r = new Response { Status = request.responseCode };
                // Connection and data-processing errors leave Text null. Protocol errors keep the
                // body and set Error to the status, for example "HTTP 404".
                if (request.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError ||
                    request.result == UnityEngine.Networking.UnityWebRequest.Result.DataProcessingError)
                {
                    r.Error = request.error ?? "network error";
                }
                else
                {
                    r.Text = request.downloadHandler != null ? request.downloadHandler.text : string.Empty;
                    if (request.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
                        r.Error = "HTTP " + request.responseCode;
                }
                // done runs inside the using block, before the request is disposed.
                done(r);
            }
        }
    }
}
