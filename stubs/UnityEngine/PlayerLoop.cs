// Stands in for Unity's player loop. PlayerLoopHost is the stand-in's driver, for stubs/Player:
// it sets the folders, runs an assembly's [RuntimeInitializeOnLoadMethod] hooks, opens the first
// scene, adds root objects and steps frames, sending MonoBehaviour messages in Unity's order and
// running coroutines, Invoke timers, deferred destruction and async completions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoopHost
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Action> mainThread = new List<Action>();
        static readonly Queue<Event> guiEvents = new Queue<Event>();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double lastTick;
        static readonly int mainThreadId;
        // The thread that first touches the driver (the start's) is the main thread.
        static PlayerLoopHost() { mainThreadId = Environment.CurrentManagedThreadId; }
        internal static bool OnMainThread => Environment.CurrentManagedThreadId == mainThreadId;
        static bool orderDirty;

        class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

        // ---- the driver's entries ----

        /// <summary>Sets Application.dataPath (its Resources folder feeds Resources.Load), persistentDataPath
        /// (PlayerPrefs lives there), streamingAssetsPath and temporaryCachePath.</summary>
        public static void SetFolders(string dataPath, string persistentDataPath, string streamingAssetsPath, string temporaryCachePath)
        {
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
            Application.temporaryCachePath = temporaryCachePath;
            System.IO.Directory.CreateDirectory(persistentDataPath);
            System.IO.Directory.CreateDirectory(temporaryCachePath);
        }

        /// <summary>Runs the static [RuntimeInitializeOnLoadMethod] methods of the assembly that are
        /// registered for this load type (a bare attribute counts as AfterSceneLoad). Unity's order is
        /// SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad, then the
        /// first scene (LoadFirstScene), then AfterSceneLoad.</summary>
        public static void RunHooks(Assembly assembly, RuntimeInitializeLoadType loadType)
        {
            Type[] types;
            try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type t in types.Where(t => !t.ContainsGenericParameters))
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null || a.loadType != loadType || m.GetParameters().Length != 0) continue;
                    Guard(() => m.Invoke(null, null));
                }
        }

        /// <summary>Opens the first scene (empty), lets populate add its root objects, then reports it
        /// through SceneManager.sceneLoaded as Unity does for the start scene.</summary>
        public static Scene LoadFirstScene(string path, Action populate)
        {
            Scene s = SceneManager.OpenScene(path);
            SceneManager.SetActiveScene(s);
            populate?.Invoke();
            Guard(() => SceneManager.RaiseLoaded(s, LoadSceneMode.Single));
            return s;
        }

        /// <summary>Creates an active root GameObject in the active scene holding these components,
        /// each sent Awake and OnEnable as it is added.</summary>
        public static GameObject AddRoot(string name, params Type[] components) => new GameObject(name, components);

        /// <summary>Runs one frame with the real time elapsed since the previous one.</summary>
        public static void Step() => Step(-1f);

        /// <summary>Runs one frame lasting deltaTime seconds (negative: the real time elapsed).</summary>
        public static void Step(float deltaTime)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (lastTick == 0) lastTick = now - 1.0 / 60;
            Time.frameCount++;
            float real = deltaTime >= 0f ? deltaTime : (float)(now - lastTick);
            lastTick = now;
            Time.Advance(real);
            Input.BeginFrame();
            SceneManager.ProcessPending();
            RunMainThread();

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                Resume(Wait.FixedUpdate);
            }
            RunStarts();
            CallAll("Update");
            RunInvokes();
            Resume(Wait.Frame);
            CallAll("LateUpdate");
            RunGui();
            Resume(Wait.EndOfFrame);
            RunDestroys(false);
        }

        /// <summary>True once the game called Application.Quit.</summary>
        public static bool QuitRequested => Application.quitRequested;

        /// <summary>The exit code the game gave Application.Quit (0 when it gave none).</summary>
        public static int ExitCode => Application.exitCode;

        /// <summary>Sends OnApplicationQuit, raises Application.quitting, destroys every object and
        /// saves PlayerPrefs.</summary>
        public static void Shutdown()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray()) CallMessage(mb, "OnApplicationQuit");
            Application.RaiseQuitting();
            foreach (GameObject go in GameObject.all.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            PlayerPrefs.Save();
        }

        /// <summary>Sends OnApplicationPause(paused) and OnApplicationFocus(!paused).</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray()) { CallMessage(mb, "OnApplicationPause", paused); CallMessage(mb, "OnApplicationFocus", !paused); }
        }

        /// <summary>Input state for the next frames: a key held or released.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
            char typed = (int)key >= 32 && (int)key < 127 ? (char)key : '\0';
            if (down) guiEvents.Enqueue(new Event { type = EventType.KeyDown, keyCode = key, character = typed });
            else guiEvents.Enqueue(new Event { type = EventType.KeyUp, keyCode = key });
        }

        /// <summary>Input state: the pointer at this screen position (origin bottom-left) and whether
        /// mouse button 0..2 is held.</summary>
        public static void SetMouse(Vector2 position, int button, bool down)
        {
            Input.mousePosition = position;
            bool was = Input.GetMouseButton(button);
            Input.SetKey(KeyCode.Mouse0 + button, down);
            var gp = new Vector2(position.x, Screen.height - position.y);
            if (down && !was) guiEvents.Enqueue(new Event { type = EventType.MouseDown, button = button, mousePosition = gp });
            else if (!down && was) guiEvents.Enqueue(new Event { type = EventType.MouseUp, button = button, mousePosition = gp });
        }

        /// <summary>Sets the screen's size in pixels.</summary>
        public static void SetScreenSize(int width, int height) => Screen.SetSize(width, height);

        /// <summary>Queues work from another thread to run at the start of the next frame.</summary>
        public static void Post(Action action) { lock (mainThread) mainThread.Add(action); }

        // ---- messages ----

        // The instance method of this name taking this many parameters, in the class or a base class.
        internal static MethodInfo Message(Type t, string name, int parameters)
        {
            lock (methods)
            {
                if (methods.TryGetValue((t, name, parameters), out MethodInfo m)) return m;
                for (Type x = t; x != null && x != typeof(MonoBehaviour) && m == null; x = x.BaseType)
                    m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == parameters && !mi.IsGenericMethod);
                return methods[(t, name, parameters)] = m;
            }
        }

        // With an argument, a method taking one is preferred; one taking none ignores the argument.
        internal static MethodInfo FindMethod(Type t, string name, bool withArg) =>
            withArg ? Message(t, name, 1) ?? Message(t, name, 0) : Message(t, name, 0);

        internal static bool CallMessage(object target, string name) => Call(target, FindMethod(target.GetType(), name, false), null);
        internal static bool CallMessage(object target, string name, object arg) => Call(target, FindMethod(target.GetType(), name, true), arg);

        static bool Call(object target, MethodInfo m, object arg)
        {
            if (m == null) return false;
            string name = m.Name;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            object r = null;
            Guard(() => r = m.Invoke(target, args));
            if (r is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, name);
            return true;
        }

        internal static bool CallByName(MonoBehaviour mb, string name, object arg) => arg == null ? CallMessage(mb, name) || CallMessage(mb, name, null) : CallMessage(mb, name, arg);

        static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static int Order(MonoBehaviour mb) => mb.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        static void CallAll(string name)
        {
            if (orderDirty) { var sorted = behaviours.OrderBy(Order).ToList(); behaviours.Clear(); behaviours.AddRange(sorted); orderDirty = false; }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed && Message(mb.GetType(), name, 0) != null) CallMessage(mb, name);
        }

        // ---- activation ----

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; CallMessage(mb, "Awake"); }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void ActivateTree(GameObject root)
        {
            foreach (GameObject g in root.Tree(false).ToArray())
                foreach (Component c in g.components.ToArray())
                    if (g.activeInHierarchy) Activate(c);
        }

        internal static void DeactivateTree(GameObject root)
        {
            foreach (GameObject g in root.Tree(true).ToArray())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.live) { Disable(mb); StopCoroutines(mb, x => true); }
        }

        internal static void Enable(MonoBehaviour mb)
        {
            mb.live = true;
            behaviours.Add(mb); orderDirty = true;
            if (!mb.started) startQueue.Add(mb);
            CallMessage(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            mb.live = false;
            behaviours.Remove(mb);
            CallMessage(mb, "OnDisable");
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                    if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; CallMessage(mb, "Start"); }
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        static void RunDestroys(bool all)
        {
            foreach (var d in destroyQueue.ToArray())
                if (all || d.at <= Time.time) { destroyQueue.Remove(d); if (Object.Alive(d.obj)) DestroyNow(d.obj); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.transform.SetParentRaw(null);
                go.destroyed = true;
                GameObject.all.Remove(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) { DestroyComponent(c); c.gameObject?.components.Remove(c); }
            else { obj.destroyed = true; if (obj is ScriptableObject) CallMessage(obj, "OnDestroy"); obj.OnDestroyed(); }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.live) Disable(mb);
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
                if (mb.awoken) CallMessage(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.OnDestroyed();
        }

        // ---- coroutines ----

        internal enum Wait { None, Frame, FixedUpdate, EndOfFrame, Seconds, Until }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.owner == (object)owner && which(c)) c.Finish();
        }

        static void Resume(Wait phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready(phase)) c.Advance();
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat) =>
            invokes.Add(new Invocation { target = mb, method = method, at = Time.time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) =>
            invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) =>
            invokes.Any(i => i.target == (object)mb && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                if (Object.Alive(i.target) && i.target.gameObject.activeInHierarchy) CallMessage(i.target, i.method);
            }
        }

        // ---- main thread work, GUI ----

        static void RunMainThread()
        {
            Action[] work;
            lock (mainThread) { work = mainThread.ToArray(); mainThread.Clear(); }
            foreach (Action a in work) Guard(a);
        }

        static void RunGui()
        {
            var list = behaviours.Where(mb => mb.started && Message(mb.GetType(), "OnGUI", 0) != null).ToArray();
            var events = new List<Event> { new Event { type = EventType.Layout } };
            while (guiEvents.Count > 0) events.Add(guiEvents.Dequeue());
            events.Add(new Event { type = EventType.Repaint });
            foreach (Event e in events)
            {
                if (e.mousePosition == default) e.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                foreach (MonoBehaviour mb in list)
                {
                    if (!mb.live || mb.destroyed) continue;
                    Event.current = e;
                    GUI.BeginFrame();
                    CallMessage(mb, "OnGUI");
                }
            }
            Event.current = null;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators, the top one the innermost.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        PlayerLoopHost.Wait wait;
        float until;
        int frame;
        Func<bool> condition;

        internal Coroutine() { }

        internal bool Ready(PlayerLoopHost.Wait phase)
        {
            if (wait != PlayerLoopHost.Wait.EndOfFrame && Time.frameCount <= frame) return false;
            switch (wait)
            {
                case PlayerLoopHost.Wait.Seconds: return phase == PlayerLoopHost.Wait.Frame && Time.time >= until;
                case PlayerLoopHost.Wait.Until: return phase == PlayerLoopHost.Wait.Frame && condition();
                default: return wait == phase;
            }
        }

        internal void Finish() { done = true; stack.Clear(); }

        internal void Advance()
        {
            while (!done && stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = PlayerLoopHost.Wait.Frame;
                frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds s: wait = PlayerLoopHost.Wait.Seconds; until = Time.time + s.seconds; break;
                    case WaitForEndOfFrame _: wait = PlayerLoopHost.Wait.EndOfFrame; break;
                    case WaitForFixedUpdate _: wait = PlayerLoopHost.Wait.FixedUpdate; break;
                    case Coroutine c: if (c.done) continue; wait = PlayerLoopHost.Wait.Until; condition = () => c.done; break;
                    case AsyncOperation op: if (op.isDone) continue; wait = PlayerLoopHost.Wait.Until; condition = () => op.isDone; break;
                }
                return;
            }
            Finish();
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float end = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (end < 0f) end = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < end) return true;
                end = -1f;
                return false;
            }
        }
        public override void Reset() => end = -1f;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    /// <summary>Work finishing in the background; completed fires on the player loop's thread.</summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile bool finished;
        Action<AsyncOperation> onDone;
        public bool isDone => finished;
        /// <summary>
        /// This stub reports only 0 before completion and 1 after. Unity reports intermediate
        /// values while the work runs, and a scene load with allowSceneActivation false stops at
        /// 0.9.
        /// </summary>
        public virtual float progress => finished ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (finished) value(this); else onDone += value; }
            remove { onDone -= value; }
        }
        internal void Complete()
        {
            finished = true;
            Action<AsyncOperation> a = onDone; onDone = null;
            a?.Invoke(this);
        }
        // For work done on another thread: the completion is raised on the loop's thread.
        internal void CompleteFromWorker() => PlayerLoopHost.Post(Complete);
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Scripting.PreserveAttribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
        public RuntimeInitializeLoadType loadType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }
        public int order { get; }
    }
}

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : System.Attribute { }
}
