/*
 * Reads the balance tables embedded in a replay's metadata under "engine_resources". Available
 * only checks that a non-empty array is present. Read validates each entry's type, name, encoding,
 * size and SHA-256 digest and returns the text keyed "type:name". It throws InvalidDataException
 * at the first bad entry, or when any required type with an empty name is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;

namespace SWFA.Port
{
    public static class ZrplHistory
    {
        public static bool Available(ZrplPreview file) { return file.Metadata.Keys.Contains("engine_resources") && file.Metadata["engine_resources"] != null && file.Metadata["engine_resources"].IsArray && file.Metadata["engine_resources"].Count > 0; }
        public static Dictionary<string, string> Read(ZrplPreview file)
        {
            var resources = new Dictionary<string, string>(StringComparer.Ordinal);
            JsonData array = file.Metadata["engine_resources"];
            // At most 256 entries are accepted.
            if (!array.IsArray || array.Count > 256) throw new InvalidDataException("Invalid historical resource list.");
            foreach (JsonData item in array)
            {
                int type = (int)item["resource_type"]; string name = (string)item["name"];
                // Since && binds tighter than ||, accepted types are 0 to 16 and 100; names must
                // not contain path separators or "..".
                if (type < 0 || type > 16 && type != 100 || name.Length > 128 || name.Contains("/") || name.Contains("\\") || name.Contains(".."))
                    throw new InvalidDataException("Unsupported historical resource.");
                if ((string)item["encoding"] != "utf-8" || !item["chunks"].IsArray) throw new InvalidDataException("Unsupported historical resource encoding.");
                StringBuilder text = new StringBuilder();
                foreach (JsonData chunk in item["chunks"])
                {
                    text.Append((string)chunk);
                    // 8 << 20 is 8,388,608 characters, checked after every chunk is appended.
                    if (text.Length > 8 << 20) throw new InvalidDataException("Historical resource size limit.");
                }
                string value = text.ToString();
                // These types are also passed to ZrplPreview.BoundJson before hashing.
                if (type == 0 || type == 13 || type == 100) ZrplPreview.BoundJson(value);
                string digest;
                // The encoder is constructed to throw on invalid UTF-16, and the digest is
                // lowercase hex without dashes, the form compared with the "sha256" field.
                using (SHA256 sha = SHA256.Create()) digest = BitConverter.ToString(sha.ComputeHash(new UTF8Encoding(false, true).GetBytes(value))).Replace("-", "").ToLowerInvariant();
                if (digest != (string)item["sha256"]) throw new InvalidDataException("Historical resource checksum mismatch.");
                // A duplicate type and name pair makes Add throw.
                resources.Add(type + ":" + name, value);
            }
            // Required keys use an empty name, for example "1:".
            foreach (int required in new[] { 1, 2, 3, 4, 5, 9, 11, 12, 14, 15, 16 })
                if (!resources.ContainsKey(required + ":")) throw new InvalidDataException("Historical balance tables are incomplete.");
            return resources;
        }
    }
}
