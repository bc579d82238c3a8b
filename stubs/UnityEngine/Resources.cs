// Stands in for Unity's Resources, AssetBundle and PlayerPrefs: Resources.Load reads files under
// Application.dataPath/Resources; PlayerPrefs are kept in a JSON file in persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExt = { ".bytes", ".txt", ".json", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] fontExt = { ".ttf", ".otf" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static string Root => Path.Combine(Application.dataPath, "Resources");

        static string Find(string path, string[] exts)
        {
            string basePath = Path.Combine(Root, path.Replace('\\', '/'));
            foreach (string e in exts) if (File.Exists(basePath + e)) return basePath + e;
            return null;
        }

        // Reads the file behind a resource path as the asked type; null where no file fits, as Unity gives.
        static Object LoadFile(string path, Type type)
        {
            string file;
            if (type.IsAssignableFrom(typeof(TextAsset)) && (file = Find(path, textExt)) != null)
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (type.IsAssignableFrom(typeof(Texture2D)) && (file = Find(path, imageExt)) != null)
            {
                var t = new Texture2D(2, 2);
                if (!t.LoadImage(File.ReadAllBytes(file))) return null;
                t.name = Path.GetFileName(path);
                return t;
            }
            if (type.IsAssignableFrom(typeof(Font)) && (file = Find(path, fontExt)) != null)
                return new Font(Path.GetFileName(path));
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            lock (cache)
            {
                if (cache.TryGetValue(key, out Object o) && Object.Alive(o)) return o;
                o = LoadFile(path, systemTypeInstance);
                if (o != null) cache[key] = o;
                return o;
            }
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs synchronously and the request is completed before it is returned,
            // unlike Unity, where the request usually completes on a later frame.
            var r = new ResourceRequest { loaded = Load(path, type) };
            r.Complete();
            return r;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = Object.FindObjectsOfType(type, true).ToList();
            lock (cache) list.AddRange(cache.Values.Where(o => Object.Alive(o) && type.IsInstanceOfType(o)));
            return list.ToArray();
        }
        /// <summary>
        /// Nothing is released here and the load cache is left as it is, unlike Unity, which
        /// unloads assets that nothing references before completing the operation.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    /// <summary>Unity's bundle format can't be read here: loading one gives null, as Unity does for
    /// data it can't read.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError("Unable to read header from archive file: " + path);
            return null;
        }
        public static AssetBundle LoadFromMemory(byte[] binary) { Debug.LogError("Unable to read header from archive in memory"); return null; }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { var r = new AssetBundleCreateRequest { bundle = LoadFromFile(path) }; r.Complete(); return r; }
        public T LoadAsset<T>(string name) where T : Object => null;
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { var r = new AssetBundleRequest(); r.Complete(); return r; }
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle => bundle;
    }

    public class AssetBundleRequest : ResourceRequest
    {
    }

    public class AssetBundleManifest : Object
    {
        /// <summary>
        /// Every bundle name gives no dependencies and a default hash, unlike Unity, which reads
        /// both from the built manifest.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
        public Hash128 GetAssetBundleHash(string assetBundleName) => default;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static readonly object gate = new object();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, JsonElement>();
                try { if (File.Exists(FilePath)) values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)); }
                catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                return values;
            }
        }
        static void Set(string key, object value) { lock (gate) Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate) return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (gate) return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            lock (gate) return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) Values.Remove(key); }
        public static void Save()
        {
            lock (gate)
            {
                if (values == null) return;
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }
    }
}
