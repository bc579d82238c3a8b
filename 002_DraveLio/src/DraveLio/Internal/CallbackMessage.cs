/*
 * Parses a native answer's JSON once with LitJson, then reads typed values from that tree. Absent
 * or mismatched keys become null, 0 or false instead of throwing. GetHandlerNum returns the number
 * CallbackManager uses to find the handler, and GetResult turns the nested "result" object into a
 * Result.
 */
using System.Collections;
using LitJson;

namespace DraveLio.Internal
{
    /// <summary>
    /// A JSON answer from the native side: {"handlerNum": n, "result": {...}, ...}. Missing keys
    /// read as null, 0 or false.
    /// </summary>
    public class CallbackMessage
    {
        private string json;
        private JsonData data;

        public CallbackMessage(string json)
        {
            this.json = json;
            data = JsonMapper.ToObject(json);
        }

        private JsonData Get(string key)
        {
            // Returns null when the root is not an object or the key is absent, and each getter
            // maps that null to its default.
            return data != null && data.IsObject && data.Keys.Contains(key) ? data[key] : null;
        }

        public int GetHandlerNum()
        {
            return GetInt("handlerNum");
        }

        public string GetString(string key)
        {
            JsonData v = Get(key);
            // Non-string values come back as their JSON text, so 5 becomes "5" and an object
            // becomes its serialized form.
            return v == null ? null : v.IsString ? (string)v : v.ToJson();
        }

        public int GetInt(string key)
        {
            JsonData v = Get(key);
            if (v == null) return 0;
            if (v.IsInt) return (int)v;
            // The long is cast to int unchecked, so a value outside int's range wraps instead of
            // failing.
            if (v.IsLong) return (int)(long)v;
            int i;
            // A string such as "42" still parses, but anything unparsable, such as "abc" or 1.5,
            // gives 0.
            return int.TryParse(v.IsString ? (string)v : v.ToJson(), out i) ? i : 0;
        }

        public bool GetBool(string key)
        {
            JsonData v = Get(key);
            if (v == null) return false;
            if (v.IsBoolean) return (bool)v;
            bool b;
            // Accepts "true" or "True" in any case; any other value, including 1, reads as false.
            return bool.TryParse(v.IsString ? (string)v : v.ToJson(), out b) && b;
        }

        public IDictionary GetDictionary(string key)
        {
            JsonData v = Get(key);
            return v != null && v.IsObject ? v : null;
        }

        public IList GetList(string key)
        {
            JsonData v = Get(key);
            return v != null && v.IsArray ? v : null;
        }

        /// <summary>
        /// The "result" object: domain, code, detailCode and message. Without one the answer
        /// counts as a failure.
        /// </summary>
        public Result GetResult()
        {
            JsonData r = Get("result");
            if (r == null || !r.IsObject)
            {
                return new Result("DRAVELIO_DOMAIN", -1, "no result in message");
            }
            // The result is reparsed into its own message so the same lenient getters apply. A
            // missing "code" therefore reads as 0, which IsSuccess counts as success.
            CallbackMessage result = new CallbackMessage(r.ToJson());
            return new Result(result.GetString("domain"), result.GetInt("code"), result.GetInt("detailCode"), result.GetString("message"));
        }

        public override string ToString()
        {
            return json;
        }
    }
}
