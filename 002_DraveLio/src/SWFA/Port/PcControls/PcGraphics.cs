/*
 * Keeps the PC window mode, window size and position, and graphics-quality options in a JSON file
 * under the persistent data path, and applies them at runtime outside the editor. Before the first
 * scene loads, Boot loads or creates the settings, creates one persistent object carrying this
 * component, and applies the display mode. The static methods ApplyDisplay, ToggleFullscreen and
 * SetWindow all work on the shared static Settings through Screen.SetResolution. The component's
 * Update watches for Alt+Enter, for mode changes made elsewhere, and for window resizes and moves.
 * It folds these into Settings and writes them back after a one-second debounce. LateUpdate
 * re-applies the quality options every frame wherever the current engine values differ from
 * Settings.
 */
using System;
using System.IO;
using UnityEngine;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// 창/전체화면·해상도·품질 설정의 영속 저장소. 파일: persistentDataPath/pc_settings.json
    /// </summary>
    [DefaultExecutionOrder(-90)]
    public sealed class PcGraphics : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared only by the instance that set it. The static methods run even
        /// when it is null, and in that case they skip the window remembering and the deferred
        /// window move.
        /// </summary>
        public static PcGraphics Instance { get; private set; }
        /// <summary>
        /// Null until EnsureLoaded first runs. Every branch of EnsureLoaded assigns it, and later
        /// calls return early.
        /// </summary>
        public static PcSettings Settings { get; private set; }
        public static string SettingsPath => Path.Combine(Application.persistentDataPath, "pc_settings.json");

        // --- 카운터 ---
        public static int DisplayApplied, Toggles;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Boot()
        {
            if (Application.isEditor || Instance != null) return;
            // The order matters: settings load first, then AddComponent runs Awake and sets
            // Instance. Only after that can ApplyDisplay schedule the deferred window move, which
            // it skips while Instance is null.
            EnsureLoaded();
            var go = new GameObject("SWFA.PcGraphics");
            DontDestroyOnLoad(go);
            go.AddComponent<PcGraphics>();
            ApplyDisplay();
            Debug.Log($"[SWFA pc] graphics: {(Settings.Fullscreen ? "fullscreen native" : "window")}, MSAA {Settings.AntiAliasing}, vsync {Settings.VSync} ({SettingsPath})");
        }

        static void EnsureLoaded()
        {
            // There are three paths. A missing file is replaced by the defaults. An existing file
            // is parsed, and each problem reported into issues is logged. Any exception from
            // reading, parsing or writing falls back to the defaults without saving.
            if (Settings != null) return;
            var path = SettingsPath;
            try
            {
                if (!File.Exists(path))
                {
                    Settings = PcSettings.Defaults();
                    File.WriteAllText(path, Settings.ToJson());
                    return;
                }
                var issues = new System.Collections.Generic.List<string>();
                Settings = PcSettings.FromJson(File.ReadAllText(path), issues);
                foreach (var it in issues) Debug.LogWarning($"[SWFA pc] {path}: {it}");
                // A file whose FileVersion parses below 1 is rewritten immediately with ToJson
                // from the parsed values.
                if (Settings.FileVersion < 1) File.WriteAllText(path, Settings.ToJson());
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SWFA pc] {path}: {ex.Message} (using the default graphics settings)");
                Settings = PcSettings.Defaults();
            }
        }
        public static void Save()
        {
            // Does nothing before the settings are loaded. A failed write is only logged, so the
            // in-memory settings stay in use.
            if (Settings == null) return;
            try { File.WriteAllText(SettingsPath, Settings.ToJson()); }
            catch (Exception ex) { Debug.LogWarning($"[SWFA pc] {SettingsPath}: not saved ({ex.Message})"); }
        }

        // ==================================================================
        // Display mode — Screen.SetResolution(w,h,fullScreenMode).
        // ==================================================================

        static void NativeSize(out int width, out int height)
        {
            var info = Screen.mainWindowDisplayInfo;
            // Each axis falls back to Screen.currentResolution on its own, whenever the window's
            // display reports a dimension of 0 or less.
            width = info.width > 0 ? info.width : Screen.currentResolution.width;
            height = info.height > 0 ? info.height : Screen.currentResolution.height;
        }

        /// <summary>
        /// Applies the display mode. Fullscreen always uses the monitor's NATIVE size
        /// (no borders); windowed uses the remembered size/position.
        /// </summary>
        public static void ApplyDisplay()
        {
            if (Application.isEditor) return;
            EnsureLoaded();
            // The current mode and size are compared before the change, so a repeated call with
            // nothing different issues no SetResolution.
            NativeSize(out var nativeW, out var nativeH);
            DisplayApplied++;
            if (Settings.Fullscreen)
            {
                if (Screen.fullScreenMode != FullScreenMode.FullScreenWindow
                    || Screen.width != nativeW || Screen.height != nativeH)
                    Screen.SetResolution(nativeW, nativeH, FullScreenMode.FullScreenWindow);
            }
            else
            {
                Settings.WindowSize(nativeW, nativeH, out var width, out var height);
                if (Screen.fullScreenMode != FullScreenMode.Windowed
                    || Screen.width != width || Screen.height != height)
                    Screen.SetResolution(width, height, FullScreenMode.Windowed);
                // Move after the resize has been applied (two frames later — a position
                // issued together with the resize may be overridden).
                if (Instance != null && Settings.WindowX >= 0 && Settings.WindowY >= 0)
                    Instance.moveWindowFrame = Time.frameCount + 2;
            }
        }

        /// <summary>
        /// Alt+Enter — flips between the windowed and fullscreen modes and saves.
        /// </summary>
        public static void ToggleFullscreen()
        {
            EnsureLoaded();
            // The current window is captured before leaving windowed mode, so that switching back
            // restores it. The save happens at once rather than through the debounce.
            if (Instance != null && !Settings.Fullscreen) Instance.RememberWindow();
            Settings.Fullscreen = !Settings.Fullscreen;
            Toggles++;
            ApplyDisplay();
            Save();
        }

        /// <summary>
        /// Resizes the window to a given size. Goes windowed — there is no
        /// other way to hold an arbitrary size — and remembers it.
        /// </summary>
        public static void SetWindow(int width, int height)
        {
            EnsureLoaded();
            Settings.Fullscreen = false;
            Settings.WindowWidth = width;
            Settings.WindowHeight = height;
            // -1 means "no position". It makes ApplyDisplay skip the deferred move. Nothing is
            // saved here. Instead the watcher later sees the new size, remembers the size and
            // position, and marks the settings dirty. For example, SetWindow(1280, 720) is saved
            // about one second after the resize is detected.
            Settings.WindowX = -1;
            Settings.WindowY = -1;
            ApplyDisplay();
        }

        // ==================================================================
        // Watcher — follows Alt+Enter and mode changes; remembers a window the
        // player resized or moved; writes changes back after a short debounce.
        // ==================================================================

        int moveWindowFrame = -1;
        /// <summary>
        /// -1 means no Alt+Enter check is pending. Otherwise it holds the unscaled time at which
        /// the press is evaluated.
        /// </summary>
        float toggleCheckAt = -1f;

        void Awake()
        {
            Instance = this;
            // Seeding the watcher with the current screen keeps the first Update from treating the
            // start-up state as a change.
            lastMode = Screen.fullScreenMode;
            lastWidth = Screen.width;
            lastHeight = Screen.height;
        }
        void OnDestroy() { if (Instance == this) Instance = null; }

        void OnApplicationQuit()
        {
            // The window is remembered first because that can set dirty. The save then runs at
            // once, ignoring the pending debounce.
            if (!Settings.Fullscreen) RememberWindow();
            if (dirty) Save();
        }

        FullScreenMode lastMode;
        int lastWidth, lastHeight;
        Vector2Int lastPosition;
        bool dirty;
        /// <summary>
        /// saveAt is the debounced save time. nextWindowCheck is the next half-second poll of the
        /// window size and position.
        /// </summary>
        float saveAt, nextWindowCheck;

        bool AltEnter()
        {
            // If the driver supplies an input source other than PcUnityInput, keys are read
            // through it. Otherwise Unity's legacy Input is read directly, and that path also
            // accepts AltGr. Either way, Alt must be held while Enter is pressed this frame.
            var driver = PcControlsDriver.Instance;
            var p = driver != null ? driver.input : null;
            if (p != null && !(p is PcUnityInput))
                return (p.GetKey(KeyCode.LeftAlt) || p.GetKey(KeyCode.RightAlt))
                    && (p.GetKeyDown(KeyCode.Return) || p.GetKeyDown(KeyCode.KeypadEnter));
            return (UnityEngine.Input.GetKey(KeyCode.LeftAlt) || UnityEngine.Input.GetKey(KeyCode.RightAlt) || UnityEngine.Input.GetKey(KeyCode.AltGr))
                && (UnityEngine.Input.GetKeyDown(KeyCode.Return) || UnityEngine.Input.GetKeyDown(KeyCode.KeypadEnter));
        }

        /// <summary>
        /// The screen mode at the moment of the press, compared again once the delay has passed.
        /// </summary>
        FullScreenMode modeAtAltEnter;

        void Update()
        {
            // Each press restarts the 0.4 s timer. For example, a press at t = 10.0 is evaluated
            // at t = 10.4.
            if (AltEnter()) { modeAtAltEnter = Screen.fullScreenMode; toggleCheckAt = Time.unscaledTime + 0.4f; }

            // Alt+Enter — checked after a short delay; toggles only if nothing else
            // (e.g. Unity's own Alt+Enter) has changed the mode meanwhile.
            if (toggleCheckAt >= 0f && Time.unscaledTime >= toggleCheckAt)
            {
                toggleCheckAt = -1f;
                // If anything changed the mode since the press, this block does not toggle. The
                // mode-change block below adopts that change and clears the timer, so the switch
                // is not undone by a second flip.
                if (Screen.fullScreenMode == modeAtAltEnter && Screen.fullScreenMode == lastMode)
                    ToggleFullscreen();
            }

            // A mode change seen here (e.g. Unity's own Alt+Enter) is adopted into the settings.
            if (Screen.fullScreenMode != lastMode)
            {
                // Every mode other than Windowed counts as fullscreen. ApplyDisplay then moves it
                // to FullScreenWindow at native size. The further mode change that causes already
                // matches Settings, so next time it only updates lastMode.
                bool fullscreen = Screen.fullScreenMode != FullScreenMode.Windowed;
                lastMode = Screen.fullScreenMode;
                toggleCheckAt = -1f;
                if (fullscreen != Settings.Fullscreen)
                {
                    Settings.Fullscreen = fullscreen;
                    Toggles++;
                    ApplyDisplay();
                    MarkDirty();
                }
            }

            // deferred window move (ApplyDisplay) — a move issued in the same breath
            // as SetResolution gets ignored, so it runs later
            if (moveWindowFrame >= 0 && Time.frameCount >= moveWindowFrame)
            {
                // The flag is cleared before the move so it runs once per schedule.
                moveWindowFrame = -1;
                MoveWindowToSaved();
            }

            // Uses unscaled time, so a paused time scale does not stop the polling.
            if (Time.unscaledTime >= nextWindowCheck)
            {
                nextWindowCheck = Time.unscaledTime + 0.5f;

                // A resize — the game's screen code is re-initialised, and a windowed
                // size is remembered.
                if (Screen.width != lastWidth || Screen.height != lastHeight)
                {
                    lastWidth = Screen.width; lastHeight = Screen.height;
                    MainSystem.InitDeviceScreen();
                    if (!Settings.Fullscreen) RememberWindow();
                }
                else if (!Settings.Fullscreen && Screen.fullScreenMode == FullScreenMode.Windowed
                         && Screen.mainWindowPosition != lastPosition)
                {
                    // A move without a resize is remembered only when both Settings and the screen
                    // are windowed.
                    RememberWindow();
                }
            }

            // Each MarkDirty pushes the save one second further on, so the save lands one second
            // after the last change. For example, changes at 2.0, 2.5 and 3.0 lead to a save at
            // 4.0.
            if (dirty && Time.unscaledTime >= saveAt)
            { dirty = false; Save(); }
        }

        void RememberWindow()
        {
            if (Screen.fullScreenMode != FullScreenMode.Windowed) return;
            var pos = Screen.mainWindowPosition;
            // lastPosition keeps the raw position, so the watcher does not report this same spot
            // again.
            lastPosition = pos;
            if (Settings.WindowWidth != Screen.width || Settings.WindowHeight != Screen.height
                || Settings.WindowX != pos.x || Settings.WindowY != pos.y)
            {
                Settings.WindowWidth = Screen.width;
                Settings.WindowHeight = Screen.height;
                // Negative coordinates are stored as 0, so this path never writes the -1 "no
                // position" value. For example, a position of (-8, 120) is stored as X 0, Y 120.
                Settings.WindowX = Math.Max(0, pos.x);
                Settings.WindowY = Math.Max(0, pos.y);
                MarkDirty();
            }
        }
        void MarkDirty() { dirty = true; saveAt = Time.unscaledTime + 1f; }

        /// <summary>
        /// Moves the window to the remembered spot once it has settled — clamped
        /// onto the display (a stale position from another monitor setup must not
        /// park the window off-screen).
        /// </summary>
        void MoveWindowToSaved()
        {
            if (Settings.Fullscreen || Screen.fullScreenMode != FullScreenMode.Windowed) return;
            var display = Screen.mainWindowDisplayInfo;

            // On a 1920×1080 display with a 1280×720 window, a saved X of 1800 becomes min(1800,
            // 640) = 640, and a saved Y of 500 becomes 360. A window larger than the display gets
            // 0.
            int x = Math.Max(0, Math.Min(Settings.WindowX,
                    display.width - Math.Min(Screen.width, display.width)));
            int y = Math.Max(0, Math.Min(Settings.WindowY,
                    display.height - Math.Min(Screen.height, display.height)));
            Screen.MoveMainWindowTo(ref display, new Vector2Int(x, y));
            // Recording the position this code set keeps the watcher from treating it as a move
            // made by the player.
            lastPosition = new Vector2Int(x, y);
        }

        // ==================================================================
        // Graphics quality — enforced late (LateUpdate), after the game's
        // own quality/camera code has run.
        // ==================================================================

        void LateUpdate()
        {
            // Each value is written only when it differs. When Anisotropic or FullTextures is
            // false, or Shadows is neither "high" nor "off" (compared case-sensitively), the
            // game's own value is left as it is.
            if (QualitySettings.antiAliasing != Settings.AntiAliasing)
                QualitySettings.antiAliasing = Settings.AntiAliasing;
            if (Settings.Anisotropic && QualitySettings.anisotropicFiltering != AnisotropicFiltering.ForceEnable)
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;

            if (Settings.Shadows == "high")
            {
                if (QualitySettings.shadows != ShadowQuality.All) QualitySettings.shadows = ShadowQuality.All;
                if (QualitySettings.shadowResolution != ShadowResolution.High)
                    QualitySettings.shadowResolution = ShadowResolution.High;
            }
            else if (Settings.Shadows == "off" && QualitySettings.shadows != ShadowQuality.Disable)
            {
                QualitySettings.shadows = ShadowQuality.Disable;
            }

            if (Settings.FullTextures && QualitySettings.globalTextureMipmapLimit != 0)
                QualitySettings.globalTextureMipmapLimit = 0;

            int vsync = Settings.VSync ? 1 : 0;
            if (QualitySettings.vSyncCount != vsync) QualitySettings.vSyncCount = vsync;
            // With VSync on, the target is -1. With VSync off, the target is MaxFps when positive,
            // otherwise the rounded refresh rate with a floor of 30. For example, 143.86 Hz gives
            // 144 and 24 Hz gives 30.
            int target = -1;
            if (!Settings.VSync)
                target = Settings.MaxFps > 0
                    ? Settings.MaxFps
                    : Math.Max(30, (int)Math.Round(Screen.currentResolution.refreshRateRatio.value));
            if (Application.targetFrameRate != target) Application.targetFrameRate = target;
        }
    }
}
