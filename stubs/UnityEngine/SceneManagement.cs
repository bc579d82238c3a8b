// Stands in for Unity's SceneManager: scenes are named by path and hold root GameObjects. The
// stand-in has no scene files, so a loaded scene starts empty. Loads and unloads finish at the
// start of the next frame, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal Scene(int handle) { this.handle = handle; }
        SceneManager.Info I => SceneManager.Get(handle);
        public string name => I?.name;
        public string path => I?.path;
        public bool isLoaded => I != null && I.loaded;
        public bool IsValid() => I != null;
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.all.Where(g => g.transform.parent == null && g.ownScene.handle == h && !g.destroyed).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal class Info { public string name, path; public int buildIndex = -1; public bool loaded; public int handle; }
        static readonly List<Info> scenes = new List<Info>();
        static readonly List<Action> pending = new List<Action>();
        static int nextHandle = 1, active;
        static Info dontDestroy;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static Info Get(int handle) => handle == 0 ? null : scenes.FirstOrDefault(s => s.handle == handle) ?? (dontDestroy?.handle == handle ? dontDestroy : null);
        internal static Scene dontDestroyScene
        {
            get { if (dontDestroy == null) dontDestroy = new Info { name = "DontDestroyOnLoad", path = "", loaded = true, handle = nextHandle++ }; return new Scene(dontDestroy.handle); }
        }

        public static int sceneCount => scenes.Count;
        public static Scene GetActiveScene() => new Scene(active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            active = scene.handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);
        public static Scene GetSceneByPath(string scenePath) => new Scene(scenes.FirstOrDefault(s => s.path == scenePath)?.handle ?? 0);
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            if (!scene.IsValid()) throw new ArgumentException("Scene is invalid");
            go.MoveToScene(scene);
        }

        // A scene path ("Assets/Scenes/Lobby.unity") or name ("Lobby"); a number is a build index.
        internal static Scene OpenScene(string pathOrName, int buildIndex = -1)
        {
            var info = new Info { path = pathOrName, name = Path.GetFileNameWithoutExtension(pathOrName), buildIndex = buildIndex, loaded = true, handle = nextHandle++ };
            scenes.Add(info);
            if (active == 0)
            {
                // Objects made before any scene existed (by start hooks) land in the first one.
                active = info.handle;
                foreach (GameObject g in GameObject.all) if (g.ownScene.handle == 0) g.ownScene = new Scene(info.handle);
            }
            return new Scene(info.handle);
        }

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode) => sceneLoaded?.Invoke(s, mode);

        static AsyncOperation Load(string pathOrName, int buildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add(() =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (Info old in scenes.ToArray()) Unload(old);
                Scene s = OpenScene(pathOrName, buildIndex);
                if (mode == LoadSceneMode.Single) SetActiveScene(s);
                try { sceneLoaded?.Invoke(s, mode); }
                finally { op.Complete(); }
            });
            return op;
        }

        static void Unload(Info info)
        {
            if (!scenes.Contains(info)) return;
            var s = new Scene(info.handle);
            foreach (GameObject g in s.GetRootGameObjects()) PlayerLoopHost.DestroyNow(g);
            info.loaded = false;
            scenes.Remove(info);
            if (active == info.handle) { Scene old = s; active = scenes.FirstOrDefault()?.handle ?? 0; if (active != 0) activeSceneChanged?.Invoke(old, GetActiveScene()); }
            sceneUnloaded?.Invoke(s);
        }

        static AsyncOperation UnloadLater(Info info)
        {
            if (info == null) return null;
            var op = new AsyncOperation();
            pending.Add(() => { try { Unload(info); } finally { op.Complete(); } });
            return op;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                Action[] work = pending.ToArray();
                pending.Clear();
                foreach (Action a in work)
                {
                    try { a(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        public static void LoadScene(string sceneName) => Load(sceneName, -1, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Load(sceneName, -1, mode);
        /// <summary>
        /// Any index opens a scene named "Scene" followed by the number, with no check against the
        /// build list, unlike Unity, which opens the scene listed at that index and reports an
        /// error for an index it doesn't have.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Load("Scene" + sceneBuildIndex, sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Load(sceneName, -1, mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadLater(scenes.FirstOrDefault(s => s.path == sceneName || s.name == sceneName));
        /// <summary>
        /// The only loaded scene can be unloaded here, which leaves no active scene, unlike Unity,
        /// which refuses to unload the last loaded scene and returns null.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadLater(scenes.FirstOrDefault(s => s.handle == scene.handle));
        [Obsolete("Use UnloadSceneAsync")]
        public static bool UnloadScene(Scene scene) { Info i = scenes.FirstOrDefault(s => s.handle == scene.handle); if (i == null) return false; Unload(i); return true; }
    }
}
