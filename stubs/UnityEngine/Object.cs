// Stands in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject): objects are plain managed objects; GameObjects hold their
// components, the player loop (PlayerLoopHost) sends their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        static readonly Dictionary<int, WeakReference<Object>> byId = new Dictionary<int, WeakReference<Object>>();
        internal int id = --lastId;
        internal bool destroyed;
        string objName;

        public Object() => Track(this);
        // Instance ids lead back to their objects (JsonUtility writes references as ids).
        static void Track(Object o)
        {
            lock (byId)
            {
                if ((byId.Count & 4095) == 4095)
                    foreach (var dead in byId.Where(p => !p.Value.TryGetTarget(out _)).Select(p => p.Key).ToList()) byId.Remove(dead);
                byId[o.id] = new WeakReference<Object>(o);
            }
        }
        internal static Object FindById(int id) { lock (byId) return byId.TryGetValue(id, out var w) && w.TryGetTarget(out Object o) ? o : null; }

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objName ?? "";
        internal virtual void SetName(string value) => objName = value;
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null) return !Alive(b);
            if ((object)b == null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (Alive(obj)) PlayerLoopHost.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, and any live object is
        /// destroyed at once. Unity refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (Alive(obj)) PlayerLoopHost.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (Alive(go)) go.transform.root.gameObject.MoveToScene(SceneManager.dontDestroyScene);
        }

        internal virtual void OnDestroyed() { }
        // Stand-in types copy their whole state; script types (the game's, the plugins') start as new
        // instances whose serialized fields are then copied, as Unity's Instantiate does.
        internal bool IsScript => GetType().Assembly != typeof(Object).Assembly;
        internal virtual Object CloneObject()
        {
            Object o = IsScript ? (Object)Activator.CreateInstance(GetType(), true) : (Object)MemberwiseClone();
            o.id = --lastId; o.destroyed = false; o.objName = objName; o.hideFlags = hideFlags;
            Track(o);
            return o;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static Object Instantiate(Object original) => Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null);

        static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> place)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                Object copy = original.CloneObject();
                if (original.IsScript) CopySerialized(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = srcGo.CloneTree(map);
            root.name = srcGo.name + "(Clone)";
            // The copy starts as a root where the original stands in the world.
            if (srcGo.transform.parent != null) { root.transform.localPosition = srcGo.transform.position; root.transform.localRotation = srcGo.transform.rotation; }
            foreach (var pair in map) if (pair.Key.IsScript) CopySerialized(pair.Key, pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, worldStays);
            place?.Invoke(root.transform);
            root.MoveToScene(parent != null ? parent.gameObject.scene : SceneManager.GetActiveScene(), true);
            PlayerLoopHost.ActivateTree(root);
            return original is GameObject ? root : map[original];
        }

        // The fields Unity serializes: public or [SerializeField], not [NonSerialized], of a type it can store.
        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Storable(f.FieldType))
                        yield return f;
        }
        static bool Storable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Storable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Storable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopySerialized(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        // A deep copy of a serialized value; references into the copied hierarchy point at the copies.
        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object n) ? n : o;
                case string _: return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in list) nl.Add(Copy(x, map, depth + 1));
                    return nl;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Namespace == "UnityEngine" && t.IsValueType || depth > 10) return v;
            object c = t.IsValueType ? v : Activator.CreateInstance(t, true);
            foreach (FieldInfo f in SerializedFields(t)) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
            return c;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>(false).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!Alive(go) || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            return found.ToArray();
        }
        /// <summary>
        /// The sortMode argument is ignored in this stub, so results always come in the order the
        /// GameObjects were created. Unity sorts them by instance id when
        /// FindObjectsSortMode.InstanceID is asked for.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(findObjectsInactive == FindObjectsInactive.Include);
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>(false);
    }

    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal Scene ownScene;
        Transform tf;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tf = new Transform();
            Attach(tf);
            all.Add(this);
            ownScene = SceneManager.GetActiveScene();
            foreach (Type t in components) AddComponent(t);
        }
        GameObject(bool bare) { all.Add(this); }

        public Transform transform => tf;
        public GameObject gameObject => this;
        /// <summary>
        /// This stub stores any int as the layer. Unity accepts only 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// This stub accepts any string as a tag. Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !destroyed && selfActive && (tf.parent == null || tf.parent.gameObject.activeInHierarchy);
        public Scene scene => tf.parent != null ? tf.root.gameObject.ownScene : ownScene;

        public void SetActive(bool value)
        {
            if (value == selfActive) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (!was && activeInHierarchy) PlayerLoopHost.ActivateTree(this);
            else if (was && !activeInHierarchy) PlayerLoopHost.DeactivateTree(this);
        }

        void Attach(Component c) { c.go = this; components.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return tf;
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null && !need.IsAbstract) AddComponent(need);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (activeInHierarchy) PlayerLoopHost.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) { foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => Tree(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = tf; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }

        // This object and its descendants depth first; inactive ones are skipped unless asked for.
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in tf.children.ToArray())
                foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed) received |= PlayerLoopHost.CallByName(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored in this stub: each object is sent DontRequireReceiver,
        /// so a broadcast with no receiver logs nothing. Unity logs an error in that case when
        /// RequireReceiver is given.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject g in Tree(false).ToArray()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject g in all) if (g.activeInHierarchy && g.tf.parent == null && g.name == parts[0])
                    { Transform t = parts.Length > 1 ? g.tf.Find(parts[1]) : g.tf; if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
                return null;
            }
            return all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        internal void MoveToScene(Scene target, bool evenIfChild = false)
        {
            ownScene = target;
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(true);
            copy.name = name; copy.layer = layer; copy.tag = tag; copy.selfActive = selfActive; copy.hideFlags = hideFlags;
            map[this] = copy;
            foreach (Component c in components)
            {
                if (c.destroyed) continue;
                Component n = c.CloneComponent();
                copy.Attach(n);
                if (n is Transform t) copy.tf = t;
                map[c] = n;
            }
            foreach (Transform child in tf.children)
            {
                GameObject cc = child.gameObject.CloneTree(map);
                cc.tf.SetParentRaw(copy.tf);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        /// <summary>
        /// Like the GameObject tag, this stub stores any string. Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag { get => go.tag; set => go.tag = value; }
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
        /// <summary>
        /// This stub just compares the strings, so an undefined tag gives false. Unity also logs an
        /// error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => go.tag == tag;

        internal virtual Component CloneComponent()
        {
            var c = (Component)CloneObject();
            c.go = null;
            return c;
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, parameter, options);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => go.BroadcastMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy && mb.awoken)
                {
                    if (value) PlayerLoopHost.Enable(mb); else PlayerLoopHost.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        /// <summary>
        /// This stub stores the flag but never reads it: the player loop always sends the Layout
        /// event to OnGUI. In Unity, setting it false skips the layout phase for this behaviour.
        /// </summary>
        public bool useGUILayout { get; set; } = true;

        internal override Component CloneComponent()
        {
            var c = (MonoBehaviour)base.CloneComponent();
            c.awoken = c.live = c.started = false;
            return c;
        }

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoopHost.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = PlayerLoopHost.FindMethod(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return PlayerLoopHost.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) => PlayerLoopHost.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => PlayerLoopHost.StopCoroutines(this, c => c.root == routine);
        public void StopCoroutine(string methodName) => PlayerLoopHost.StopCoroutines(this, c => c.method == methodName);
        public void StopAllCoroutines() => PlayerLoopHost.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => PlayerLoopHost.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoopHost.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => PlayerLoopHost.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => PlayerLoopHost.IsInvoking(this, methodName);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            PlayerLoopHost.CallMessage(o, "Awake");
            PlayerLoopHost.CallMessage(o, "OnEnable");
            return o;
        }
    }
}
