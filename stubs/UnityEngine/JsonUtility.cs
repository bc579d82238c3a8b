// Stands in for Unity's JsonUtility: public fields and [SerializeField] private fields of plain
// types, enums (as numbers), strings, [Serializable] classes and structs, arrays and List<T>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // References to engine objects are written as {"instanceID":N}, as Unity writes them.
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (Type x = t; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(MonoBehaviour) && x != typeof(ScriptableObject); x = x.BaseType) chain.Insert(0, x);
            foreach (Type x in chain)
                foreach (FieldInfo f in x.GetFields(Inst | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                        yield return f;
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            Type e = Element(t);
            if (e != null) return Element(e) == null && Serializable(e);
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute)) || t.Namespace == "UnityEngine" && t.IsValueType;
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType())) { w.WritePropertyName(f.Name); WriteValue(w, f.FieldType, f.GetValue(obj)); }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
            if (t == typeof(float)) { w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive || t == typeof(decimal)) { w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); return; }
            Type e = Element(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (object x in (IEnumerable)v) WriteValue(w, e, x);
                w.WriteEndArray();
                return;
            }
            // A null class field is written as a default instance, as Unity does. Unity stops
            // nesting at a depth of 10, but no such limit is kept here, so a class with a field of
            // its own type keeps nesting without end.
            WriteObject(w, v ?? Activator.CreateInstance(t, true));
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object o = Activator.CreateInstance(type, true);
            return Overwrite(json, o);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => Overwrite(json, objectToOverwrite);

        static object Overwrite(string json, object target)
        {
            using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return Fill(doc.RootElement, target);
        }

        static object Fill(JsonElement el, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (el.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            return target;
        }

        static object Read(JsonElement v, Type t, object current)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.String when t == typeof(string): return v.GetString();
                case JsonValueKind.True: case JsonValueKind.False: return t == typeof(bool) ? v.GetBoolean() : current;
                case JsonValueKind.Number:
                    if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
                    if (t == typeof(string)) return v.GetRawText();
                    if (t == typeof(bool)) return v.GetDouble() != 0;
                    if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? v.GetDouble() : (object)v.GetDecimal(), t, CultureInfo.InvariantCulture);
                    return current;
                case JsonValueKind.Array:
                    Type e = Element(t);
                    if (e == null) return current;
                    var items = v.EnumerateArray().Select(x => Read(x, e, e.IsValueType ? Activator.CreateInstance(e) : null)).ToList();
                    if (t.IsArray) { Array a = Array.CreateInstance(e, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (object x in items) list.Add(x);
                    return list;
                case JsonValueKind.Object when typeof(Object).IsAssignableFrom(t):
                    Object found = v.TryGetProperty("instanceID", out JsonElement idEl) && idEl.TryGetInt32(out int id) && id != 0 ? Object.FindById(id) : null;
                    return t.IsInstanceOfType(found) ? found : null;
                case JsonValueKind.Object:
                    if (t.IsPrimitive || t == typeof(string) || t.IsEnum || Element(t) != null) return current;
                    return Fill(v, current ?? Activator.CreateInstance(t, true));
                default:
                    return current;
            }
        }
    }
}
