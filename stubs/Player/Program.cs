// Stands in for Unity's player: what Unity does to start the game, and no more. It points Application's
// folders at the game's Assets, a persistent folder and StreamingAssets, runs the game assembly's
// [RuntimeInitializeOnLoadMethod] hooks in Unity's order, opens the main scene with the objects its scripts
// (MainSystem, Main) and their serialized references stand on, and runs the player loop until the game
// calls Application.Quit, or for -frames N / -seconds N. The log goes to the console. The command line is
// the process's own, so the game's switches (-swfaServer=..., -swfaMute, ...) reach it as on PC.
//
//   Player [-dataPath DIR] [-persistentDataPath DIR] [-frames N] [-seconds N] [game switches...]
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        static int frames = -1;
        static double seconds = -1;

        static void Main(string[] args)
        {
            if (!Start(args)) Environment.Exit(1);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; PlayerLoopHost.Post(Application.Quit); };
            Play();
            Stop();
            // Unity's player ends the process on quit with the game's exit code, whatever threads the game left running.
            Environment.Exit(PlayerLoopHost.ExitCode);
        }

        /// <summary>Sets the folders, runs the start-up hooks and opens the main scene.</summary>
        public static bool Start(string[] args)
        {
            string dataPath = Arg(args, "-dataPath") ?? FindAssets();
            if (dataPath == null || !Directory.Exists(dataPath))
            {
                Console.Error.WriteLine("[Player] the game's Assets folder was not found (give -dataPath DIR)");
                return false;
            }
            dataPath = Path.GetFullPath(dataPath);
            string persistent = Path.GetFullPath(Arg(args, "-persistentDataPath") ?? Path.Combine(AppContext.BaseDirectory, "persistent"));
            frames = int.TryParse(Arg(args, "-frames"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int f) ? f : -1;
            seconds = double.TryParse(Arg(args, "-seconds"), NumberStyles.Float, CultureInfo.InvariantCulture, out double s) ? s : -1;

            PlayerLoopHost.SetFolders(dataPath, persistent, Path.Combine(dataPath, "StreamingAssets"), Path.Combine(persistent, "cache"));
            Console.WriteLine("[Player] data " + dataPath + ", persistent " + persistent);

            Assembly game = typeof(MainSystem).Assembly;
            foreach (RuntimeInitializeLoadType t in new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad })
                Hooks(game, t);

            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[Player] scene " + scene.path + " loaded (" + mode + ")");
            Console.WriteLine("[Player] main scene " + (string)SceneEnum.Main);
            PlayerLoopHost.LoadFirstScene(SceneEnum.Main, MainScene);

            Hooks(game, RuntimeInitializeLoadType.AfterSceneLoad);
            return true;
        }

        /// <summary>Runs the player loop until Application.Quit, or for the frames or seconds given.</summary>
        public static void Play()
        {
            Console.WriteLine("[Player] player loop" + (frames >= 0 ? ", " + frames + " frames" : "") + (seconds >= 0 ? ", " + seconds + " s" : ""));
            var clock = Stopwatch.StartNew();
            for (int n = 0; !PlayerLoopHost.QuitRequested && (frames < 0 || n < frames) && (seconds < 0 || clock.Elapsed.TotalSeconds < seconds); n++)
            {
                double begin = clock.Elapsed.TotalMilliseconds;
                PlayerLoopHost.Step();
                // Frames are paced to the game's target frame rate, else to a 60 Hz display's.
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                int rest = (int)(1000.0 / rate - (clock.Elapsed.TotalMilliseconds - begin));
                if (rest > 0) Thread.Sleep(rest);
            }
        }

        /// <summary>Ends the run as Unity does: OnApplicationQuit, every object destroyed, PlayerPrefs saved.</summary>
        public static void Stop()
        {
            Console.WriteLine("[Player] quit after " + Time.frameCount + " frames");
            PlayerLoopHost.Shutdown();
        }

        static void Hooks(Assembly game, RuntimeInitializeLoadType type)
        {
            Console.WriteLine("[Player] hooks " + type);
            PlayerLoopHost.RunHooks(game, type);
        }

        // The main scene's objects as the scene file makes them: each object's components and serialized
        // references are set up while it is inactive, then it is activated, which sends Awake and OnEnable.
        // Only what the scripts' Awake, Start and the first scene change use is made; no art.
        static void MainScene()
        {
            var system = new GameObject("MainSystem");
            system.SetActive(false);
            system.AddComponent<MainSystem>();
            MainSystem.config = ScriptableObject.CreateInstance<Configuration>();

            var main = new GameObject("Main");
            main.SetActive(false);
            Main m = main.AddComponent<Main>();
            m.ShaderCache = new ShaderVariantCollection[0];
            GameObject camera = Child(main, "UICamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<UICamera>();
            m.Model = Child(main, "Character").AddComponent<Character>();

            // The loading screen: its fade, indicator and download screen with the tip and total toggles.
            GameObject loadingObject = Child(main, "Loading");
            Loading loading = loadingObject.AddComponent<Loading>();
            Serialized(loading, "panel", loadingObject.AddComponent<UIPanel>());
            loading.SamllIndicator = Child(loadingObject, "SmallIndicator").AddComponent<UISprite>();
            loading.ScreenFadeEffect = Child(loadingObject, "ScreenFadeEffect").AddComponent<UISprite>();
            GameObject downloadObject = Child(loadingObject, "Downloading");
            WaitForDownloading downloading = downloadObject.AddComponent<WaitForDownloading>();
            Serialized(loading, "downloading", downloading);
            Serialized(downloading, "totalProgressToggle", Child(downloadObject, "TotalProgress"));
            GameObject tip = Child(downloadObject, "Tip");
            tip.SetActive(false);
            Serialized(downloading, "tipToggle", tip);

            system.SetActive(true);
            main.SetActive(true);
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // A [SerializeField] private field, set as Unity's scene loading sets it.
        static void Serialized(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        // The Assets folder of the game in the source tree that holds this program.
        static string FindAssets()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Program.sln")))
                    return Path.Combine(d.FullName, "002_DraveLio", "Assets");
            return null;
        }

        static string Arg(string[] args, string name)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith(name + "=", StringComparison.Ordinal)) return args[i].Substring(name.Length + 1);
                if (args[i] == name && i + 1 < args.Length) return args[i + 1];
            }
            return null;
        }
    }
}
