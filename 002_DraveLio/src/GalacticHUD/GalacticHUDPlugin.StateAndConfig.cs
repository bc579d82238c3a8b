/*
 * Holds the HUD plugin's experimental-warning dialog, its per-session state, the record types it
 * keeps for HUD parts, nodes and tray children, and a small INI-style settings store. HudConfig
 * loads CustomHud.cfg into a flat "section/name" map when it is constructed. Bind seeds missing
 * keys, ConfigEntry reads and writes that map on every access, and only Save, which is skipped
 * while Draft is set, or Commit writes to disk. DrawExperimentalWarning draws the dialog on each
 * IMGUI event and routes answers through AnswerExperimentalWarning. Two follower components call
 * back into the plugin from LateUpdate at fixed execution orders.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using DG.Tweening;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Resolves whichever warning is open, where secondary means Exit, Escape or Reset. The
        /// entry flag is checked first, so if both flags were set only the entry warning would be
        /// answered. With neither flag set the call does nothing.
        /// </summary>
        private void AnswerExperimentalWarning(bool secondary)
        {
            if (experimentalEntryWarning)
            {
                if (secondary)
                {
                    CancelExperimentalEntry();
                    return;
                }
                InGamePausePopup pause = trainingPause;
                // Eligibility is read again at confirm time. A null pause popup, or one that is
                // not CustomHudEligible, cancels the entry instead of opening the editor.
                if (pause == null || !pause.CustomHudEligible)
                {
                    CancelExperimentalEntry();
                    return;
                }
                GalacticDisplay.SettingsTheme.Click();
                // The flag is cleared before EnterTrainingEditor, so the warning no longer counts
                // as open while the editor starts.
                experimentalEntryWarning = false;
                EnterTrainingEditor(pause);
                return;
            }
            if (!experimentalExitWarning)
            {
                return;
            }
            // On the reset path defaults are restored first, and the flow then finishes with true
            // whatever experimentalExitSave holds.
            if (secondary)
            {
                RestoreExperimentalDefaults();
                experimentalExitWarning = false;
                FinishIntegrated(true);
                return;
            }
            // Confirm finishes with whatever experimentalExitSave holds. The same flag picks the
            // note text the dialog shows.
            bool save = experimentalExitSave;
            experimentalExitWarning = false;
            FinishIntegrated(save);
        }

        /// <summary>
        /// Draws the modal for one IMGUI event and answers it from keys or buttons. After a key
        /// answer it returns at once, so nothing else is drawn for that event.
        /// </summary>
        private void DrawExperimentalWarning()
        {
            bool entering = experimentalEntryWarning;
            Event e = Event.current;
            // Return and KeypadEnter always confirm. Escape means Exit only while entering; during
            // the exit warning Escape confirms just like Return. The key event is used first so
            // later GUI code ignores it.
            if (e.type == EventType.KeyDown &&
                (e.keyCode == KeyCode.Escape || e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter))
            {
                e.Use();
                AnswerExperimentalWarning(entering && e.keyCode == KeyCode.Escape);
                return;
            }
            // The 850×360 design box is scaled and centred: at scale 1.5 on a 1920×1080 screen it
            // becomes 1275×540 at (322.5, 270).
            float scale = EditorScale();
            Rect window = new Rect((Screen.width - 850.0f * scale) * 0.5f,
                (Screen.height - 360.0f * scale) * 0.5f, 850.0f * scale, 360.0f * scale);
            // The current matrix is saved and set to identity so the dimming fill covers the real
            // screen in pixels, whatever scaling was in effect before.
            Matrix4x4 old = GUI.matrix;
            GUI.matrix = Matrix4x4.identity;
            GalacticDisplay.SettingsTheme.Fill(new Rect(0, 0, Screen.width, Screen.height),
                new Color(0, 0, 0, 0.56f));
            // From here on, coordinates are in the 850×360 design space, shifted to the window
            // corner and multiplied by scale.
            GUI.matrix = Matrix4x4.TRS(new Vector3(window.x, window.y, 0), Quaternion.identity,
                Vector3.one * scale);
            Rect p = new Rect(0, 0, 850, 360);
            GalacticDisplay.SettingsTheme.ConceptFrame(p);
            // This style and the two below are copied before their sizes change, so the shared
            // theme and live styles keep their own settings.
            GUIStyle title = new GUIStyle(GalacticDisplay.SettingsTheme.Title);
            title.fontSize = 35;
            StableHudLabel(
                new Rect(30, 20, 780, 52), "Experimental feature", title);
            GUIStyle big = new GUIStyle(liveLabel);
            big.fontSize = 29;
            big.wordWrap = true;
            StableHudLabel(new Rect(32, 100, 786, 102),
                ExperimentalHudWarning, big);
            GUIStyle note = new GUIStyle(liveNote);
            note.fontSize = 23;
            note.wordWrap = true;
            StableHudLabel(new Rect(32, 210, 786, 48),
                entering ? "Confirm to open the live HUD editor." :
                    (experimentalExitSave ? "Confirm to save and return, or reset the HUD to default." :
                        "Confirm to discard this draft, or reset the HUD to default."),
                note);
            // The invisible close area exists only while entering. On exit the left button reads
            // "Reset to default" instead of "Exit". Both answer as secondary. Because of ||, a
            // close-area click skips evaluating the gray button for that event.
            if ((entering && GalacticDisplay.SettingsTheme.Button(
                    GalacticDisplay.SettingsTheme.DialogCloseArea(p), "", GUIStyle.none)) ||
                GalacticDisplay.SettingsTheme.Button(new Rect(32, 280, 378, 56),
                    entering ? "Exit" : "Reset to default", GalacticDisplay.SettingsTheme.Gray))
            {
                // GUI.matrix is restored on every branch before answering, so the caller's drawing
                // is not left in design-space coordinates.
                GUI.matrix = old;
                AnswerExperimentalWarning(true);
            }
            else if (GalacticDisplay.SettingsTheme.Button(new Rect(440, 280, 378, 56), "Confirm",
                GalacticDisplay.SettingsTheme.Blue))
            {
                GUI.matrix = old;
                AnswerExperimentalWarning(false);
            }
            else
            {
                GUI.matrix = old;
                // Mouse events that no button took are used up, so IMGUI controls handled after
                // this modal ignore them.
                if (e.isMouse && e.type != EventType.Used)
                {
                    e.Use();
                }
            }
        }

        private string conceptTipTitle = "ROTATE";
        private string conceptTipText = "Cycle horizontal / vertical layout.";
        private readonly HudLog Logger = new HudLog();
        private bool previewLate = true;
        private readonly Dictionary<GameObject, bool> hudTutorialTips = new Dictionary<GameObject, bool>();
        private int pointerFinger = -1;
        private int touchFrame = -1;
        private int nudge = 4;
        private int ringRasterSize = 256;
        private int energyRefineFrame = -1;
        private bool circularEnergy = true;
        private int ringTextureSignature = -1;
        private int ringPulseFrame = -1;
        private Color ringTint = Color.white, ringCostTint = Color.red, ringNumberTint = Color.white;
        private readonly Dictionary<UIWidget, float> ringAlphas = new Dictionary<UIWidget, float>();
        private readonly Dictionary<Renderer, bool> ringRenderers = new Dictionary<Renderer, bool>();
        /// <summary>
        /// A normalized rectangle spanning x 0.09–0.91 and y 0.07–0.94 of a 0–1 UV space.
        /// </summary>
        private Rect boltInkUV = new Rect(0.09f, 0.07f, 0.82f, 0.87f);
        private int hudPassFrame = -1;
        private float scanStart = -1;

        private readonly Dictionary<UICamera, NativeInputState> nativeInputStates = new Dictionary<UICamera, NativeInputState>();
        private readonly Dictionary<UIWidget, float> scoreTimerBackAlphas =
            new Dictionary<UIWidget, float>();
        private readonly Dictionary<Transform, Vector3> horizontalScoreScales =
            new Dictionary<Transform, Vector3>();
        private readonly Dictionary<Transform, Vector3> scorePortraitPositions =
            new Dictionary<Transform, Vector3>();
        private readonly List<NativePreview> nativePreviews = new List<NativePreview>();
        private readonly Dictionary<UIRoot, GameObject> nativePreviewPanels = new Dictionary<UIRoot, GameObject>();
        private readonly List<PackedState> lastPacked = new List<PackedState>();
        private readonly List<PackedChild> lastPackedChildren = new List<PackedChild>();
        private readonly Dictionary<string, UIAtlas> picturedAtlases = new Dictionary<string, UIAtlas>();
        private readonly Dictionary<int, Texture2D> extraGlyphs = new Dictionary<int, Texture2D>();

        /// <summary>
        /// Tween components cached per GameObject in the static energyEffects map, which all plugin
        /// instances share.
        /// </summary>
        private sealed class EnergyEffectCache
        {
            public TweenAlpha[] Alpha;
            public TweenScale[] Scale;
        }

        private sealed class NativeInputState
        {
            public bool Mouse, Touch, Keyboard, Controller;
            public int Mask;
        }

        private sealed class NativePreview
        {
            public UIWidget Source, Visual;
            public HudPart Part;
            public Transform Branch;
            public bool SourceEnabled;
            public bool Isolated;
        }

        /// <summary>
        /// One part's X, Y, Scale and Orientation, collected in lastPacked.
        /// </summary>
        private sealed class PackedState
        {
            public HudPart Part;
            public float X, Y, Scale;
            public int Orientation;
        }

        private sealed class PackedChild { public TrayChild Child; public float X, Y, SX, SY; }
        /// <summary>
        /// Everything tracked for one movable HUD part: its identity and match status, the
        /// ConfigEntry handles behind its offsets, scale, orientation, visibility, measured centre
        /// and calibration, and the runtime samples and original transform values.
        /// </summary>
        private sealed class HudPart
        {
            public string Id, Label, Path, MatchStatus;
            public bool HasGroupPivot;
            public Vector2 GroupPivot;
            public readonly List<SmartNode> SmartNodes = new List<SmartNode>();
            public readonly Dictionary<int, float> SmartOriginalWorldX = new Dictionary<int, float>();
            public string SmartStatus = "Default layout";
            public string LastLandmark = "not sampled";
            public Rect SourcePixels;
            public readonly List<HudNode> Nodes = new List<HudNode>();
            /// <summary>
            /// Centre and size are SourcePixels divided by RefWidth and RefHeight. For example, x
            /// 100 and width 200 with a RefWidth of 1000 give a CenterX of 0.2 and a Width of 0.2.
            /// </summary>
            public float CenterX { get { return (SourcePixels.x + SourcePixels.width * 0.5f) / RefWidth; } }
            public float CenterY { get { return (SourcePixels.y + SourcePixels.height * 0.5f) / RefHeight; } }
            public float Width { get { return SourcePixels.width / RefWidth; } }
            public float Height { get { return SourcePixels.height / RefHeight; } }
            public float DX, DY, Scale;
            public ConfigEntry<string> BoundPath;
            public ConfigEntry<float> OffsetX, OffsetY, Zoom;
            public ConfigEntry<bool> HiddenSetting;
            public ConfigEntry<int> VisibilitySetting;
            public int Visibility;
            public ConfigEntry<int> OrientationSetting;
            public ConfigEntry<float> HorizontalX, HorizontalY, HorizontalScale;
            public ConfigEntry<float> VerticalX, VerticalY, VerticalScale;
            public int Orientation;
            public float SmartPreviewCorrectionX, SmartPreviewCorrectionY;
            public ConfigEntry<float> MeasuredXSetting, MeasuredYSetting, MeasuredAspectSetting;
            public bool HasMeasuredCenter;
            public float MeasuredCenterX, MeasuredCenterY;
            public bool HasLiveBounds;
            public Rect LiveBounds;
            public float LiveBoundsDX, LiveBoundsDY, LiveBoundsScale;
            public bool Hidden;
            public ConfigEntry<float> CalXSetting, CalYSetting;
            public ConfigEntry<int> CalWidthSetting, CalHeightSetting;
            public bool HasCalibration;
            public float CalibrationX, CalibrationY;
            public Vector2 LastLiveLandmark, LastPreviewLandmark, LastErrorPx;
            public bool HasLandmarkSample;
            public Transform Target;
            public Transform CapturedTarget;
            public Vector2 OriginalPosition;
            public Vector3 OriginalLocalPosition;
            public Camera LegacyCamera;
            public string RuntimeStatus;
            public bool RestoredWhenDisabled;
            public Vector3 OriginalScale;
        }

        /// <summary>
        /// One transform the mod drives: its original local position, scale, anchored position,
        /// active state and NGUI anchor edges, plus dictionaries of earlier alpha, collider and
        /// renderer values keyed by component.
        /// </summary>
        private sealed class HudNode
        {
            public Transform Target;
            public Camera Camera;
            public Transform CapturedParent;
            public bool WasActiveSelf, HiddenByMod;
            public Vector3 OriginalLocalPosition, OriginalScale;
            public Vector2 OriginalAnchoredPosition;
            public bool IsRect;
            public string Path;

            public UIRoot Root;
            public UIRect NGUIRect;
            public bool IsAnchored;
            public float LeftAbsolute, RightAbsolute, TopAbsolute, BottomAbsolute;
            public UIWidget[] Widgets;
            public UIPanel[] Panels;
            public Vector2 OriginalWidgetCenter;
            public bool HasOriginalWidgetCenter;
            public readonly Dictionary<UIWidget, float> TransparentAlphas =
                new Dictionary<UIWidget, float>();
            public readonly Dictionary<UIWidget, float> HiddenAlphas =
                new Dictionary<UIWidget, float>();
            public readonly Dictionary<Collider, bool> HiddenColliders =
                new Dictionary<Collider, bool>();
            public readonly Dictionary<Collider2D, bool> HiddenColliders2D =
                new Dictionary<Collider2D, bool>();
            public readonly Dictionary<Renderer, bool> HiddenRenderers =
                new Dictionary<Renderer, bool>();

            public int AppliedFrames, ResetFrames;
            public Vector3 LastDrivenPosition;
            public string LastResult;
            public bool Reported;
            public bool HasAppliedOffset;
            public Vector3 PreviousAppliedDelta;
            /// <summary>
            /// Starts at 1, the identity scale, which matches a node that has had no scale applied.
            /// </summary>
            public float PreviousAppliedScale = 1.0f;
            public Vector2 CohesionFixPixels;
        }

        /// <summary>
        /// Snapshot of a transform's initial local position, scale and rotation, together with its
        /// NGUI rect, anchor edges, widgets and panels.
        /// </summary>
        private sealed class SmartNode
        {
            public Transform Target;
            public Camera Camera;
            public Vector3 InitialLocalPosition, InitialLocalScale;
            public Quaternion InitialLocalRotation;
            public UIRoot Root;
            public UIRect Rect;
            public bool Anchored;
            public float Left, Right, Top, Bottom;
            public UIWidget[] Widgets;
            public UIPanel[] Panels;
        }

        /// <summary>
        /// One tray child: ConfigEntry handles for unlock, hide, detach, position and per-axis
        /// scale, live copies of those values, and text buffers for typed input. The typed scale
        /// text starts at "100" while ScaleX and ScaleY start at 1.0.
        /// </summary>
        private sealed class TrayChild
        {
            public string Key, Label;
            public ConfigEntry<bool> UnlockSetting, HideSetting, DetachSetting;
            public ConfigEntry<float> XSetting, YSetting, ScaleXSetting, ScaleYSetting;
            public bool Unlocked, Hidden, Detached;
            public float X, Y, ScaleX = 1.0f, ScaleY = 1.0f;
            public Transform HiddenTarget;
            public string TypedX = "0", TypedY = "0", TypedSX = "100", TypedSY = "100";
            public readonly Dictionary<UIWidget, float> PriorAlpha = new Dictionary<UIWidget, float>();
            public readonly Dictionary<Collider, bool> PriorCollider = new Dictionary<Collider, bool>();
            public readonly Dictionary<Collider2D, bool> PriorCollider2D = new Dictionary<Collider2D, bool>();
        }

        private sealed class HudCandidate
        {
            public Transform Target;
            public Rect ScreenBounds;
            public bool HasBounds, Legacy;
            public Camera Camera;
            public int Widgets;
            public float Score;
            public string Path;
        }

        /// <summary>
        /// Orders candidates by descending Score with nulls last, so List.Sort puts the highest
        /// score first. For scores 3 and 5, Compare(3, 5) returns 5.CompareTo(3), which is 1, so 5
        /// goes ahead.
        /// </summary>
        private sealed class HudCandidateScoreComparer : IComparer<HudCandidate>
        {
            public int Compare(HudCandidate left, HudCandidate right)
            {
                // The same reference, including two nulls, counts as equal, which keeps the
                // comparer consistent when Sort compares an item with itself.
                if (left == right)
                {
                    return 0;
                }
                if (left == null)
                {
                    return 1;
                }
                if (right == null)
                {
                    return -1;
                }
                return right.Score.CompareTo(left.Score);
            }
        }

        private sealed class TimerGlowAnchor
        {
            public Transform Target;
            public Vector3 OriginalLocal, OriginalScale;
            public UIRect Rect;
            public int L, R, T, B;
        }

        private sealed class SettingsTrainingRequest
        {
            public Training Training;
        }
        /// <summary>
        /// Seven fixed design-space rectangles in one row at y 65 with height 161, their x rising
        /// from 207 to 1313.
        /// </summary>
        private static readonly Rect[] conceptButtons = new Rect[]
        {
            new Rect(207, 65, 170, 161), new Rect(393, 65, 166, 161), new Rect(574, 65, 162, 161),
            new Rect(751, 65, 173, 161), new Rect(939, 65, 186, 161), new Rect(1138, 65, 160, 161),
            new Rect(1313, 65, 159, 161)
        };
        private static readonly Rect conceptDropdown = new Rect(1092, 293, 404, 89);
        private static readonly Dictionary<string, GUIContent> hudLabelContents =
            new Dictionary<string, GUIContent>();
        private static readonly Rect[] conceptStateRects = new Rect[]
        {
            new Rect(750, 55, 176, 173), new Rect(938, 55, 190, 173)
        };
        private static readonly Rect conceptShowRect = new Rect(573, 55, 164, 173);
        /// <summary>
        /// Resolved once when the type initializes. GetField returns null if MinimapHandler has no
        /// private instance field with that name.
        /// </summary>
        private static readonly FieldInfo zoomIconField = typeof(MinimapHandler).GetField("zoomIcon",
            BindingFlags.Instance | BindingFlags.NonPublic);
        /// <summary>
        /// These static caches are shared by all plugin instances and are not tied to any one of
        /// them.
        /// </summary>
        private static readonly Dictionary<GameObject, EnergyEffectCache> energyEffects =
            new Dictionary<GameObject, EnergyEffectCache>();
        private static readonly Dictionary<string, FieldInfo> energyFields =
            new Dictionary<string, FieldInfo>();
        private static readonly bool UsesLocalHudTestDefaults = false;
        private static readonly Color IxtetoGold = new Color(1.0f, 0.87f, 0.37f, 1.0f);
        /// <summary>
        /// The angle of the vector (233, −184) from the +x axis, about −38.3 degrees.
        /// </summary>
        private static readonly float MapReferenceAxisDeg = Mathf.Atan2(-184.0f, 233.0f) * Mathf.Rad2Deg;
        private static readonly Dictionary<int, Camera> uiCameraByLayer = new Dictionary<int, Camera>();
        private static int uiCameraFrame = -1;

        private readonly List<TrayChild> _trayChildren = new List<TrayChild>();
        private bool _trayExpanded = true;
        private readonly Dictionary<Transform, Quaternion> _minimapPortraitRotations = new Dictionary<Transform, Quaternion>();
        private readonly List<HudPart> _parts = new List<HudPart>();
        private readonly List<HudCandidate> _candidates = new List<HudCandidate>();
        private string _message = "F11 layout editor. Only verified NGUI objects are affected by live movement.";
        private string _connectionSummary = "Waiting for the battle HUD to load.";
        private readonly List<Behaviour> _hudSuspendedInput = new List<Behaviour>();
        private float _hudNextShieldScan = -1f;
        private readonly List<Type> _hudAuxiliaryInputTypes = new List<Type>();
        private float _hudNextCursorLookup = -1f;

        private readonly List<string> _presetFiles = new List<string>();
        private string _presetName = "My Layout";
        private int _presetIndex = -1;

        private string _nameButtonDiagnostics = "No bottom-left scan completed.";
        private bool _showLiveOutlines = true;
        private string _coordinateReportStatus = "No live coordinate sample yet.";
        private int _numericForPart = -1;
        private string _typedX = "0", _typedY = "0", _typedSize = "100";
        private float _looseAbilityScale = 1.0f;
        private string _typedLooseX = "0", _typedLooseY = "0", _typedLooseSize = "100";
        private string _typedMinimapAngle = "0";
        private float _cardVerticalSpacing = 1.08f;
        private float _scoreVerticalSpacing = 1.0f;
        private string _bottomLeftCensus = "No screen-area census performed.";
        private string _learnedNamePath = "";
        private string _captureResult = "No identification attempted yet.";
        private readonly Dictionary<Transform, TimerGlowAnchor> _timerGlows = new Dictionary<Transform, TimerGlowAnchor>();
        private string _timerFxAuditClock = "";
        private readonly Dictionary<UIWidget, Color> hiddenHudColors = new Dictionary<UIWidget, Color>();
        private readonly Dictionary<Texture, Vector2[]> minimapHulls = new Dictionary<Texture, Vector2[]>();
    }

    /// <summary>
    /// A typed handle onto one HudConfig key. Value reads through owner.Get on every access, so a
    /// Restore, or another entry writing the same key, shows up at once. Setting it only changes
    /// the in-memory map until Save or Commit writes the file.
    /// </summary>
    internal sealed class ConfigEntry<T>
    {
        private readonly HudConfig owner;
        private readonly string key;
        private readonly T fallback;
        internal ConfigEntry(HudConfig owner, string key, T fallback)
        {
            this.owner = owner; this.key = key; this.fallback = fallback;
        }
        public T Value
        {
            get { return owner.Get(key, fallback); }
            set { owner.Set(key, value); }
        }
    }

    internal sealed class HudConfig
    {
        /// <summary>
        /// Resolves to CustomHud.cfg inside the CustomHUD folder under persistentDataPath,
        /// recomputed on each access.
        /// </summary>
        public static string FilePath
        {
            get { return Path.Combine(Paths.ConfigPath, "CustomHud.cfg"); }
        }

        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public bool Draft;
        public HudConfig() { Read(FilePath); }

        /// <summary>
        /// Parses INI-style lines. Blank lines and lines starting with # or ; are skipped, "[name]"
        /// sets the section, and the first '=' splits key from value, both trimmed. "[Minimap]"
        /// followed by "Zoom = 1.2" stores "Minimap/Zoom" as "1.2". Pairs before any header get
        /// section "" (key "/Zoom"), and a repeated key keeps the last value. A missing file leaves
        /// the map empty.
        /// </summary>
        private void Read(string path)
        {
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#") || line.StartsWith(";")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2); continue; }
                int split = line.IndexOf('=');
                // split <= 0 drops lines with no '=' and lines whose key would be empty. Any later
                // '=' stays in the value.
                if (split <= 0) continue;
                values[section + "/" + line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
        }

        /// <summary>
        /// The fallback goes into the map only for keys not yet present, so values read from the
        /// file win, and binding the same key again keeps the first stored value. The seeded key is
        /// written out by the next Save or Commit.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string name, T fallback, string description)
        {
            string key = section + "/" + name;
            if (!values.ContainsKey(key)) Set(key, fallback);
            return new ConfigEntry<T>(this, key, fallback);
        }

        /// <summary>
        /// Parses the stored string with invariant culture, and a missing key or any conversion
        /// failure returns fallback. "1.5" as float gives 1.5. "abc" as float falls back, and so
        /// does "1" as bool, since only true/false text parses.
        /// </summary>
        internal T Get<T>(string key, T fallback)
        {
            try
            {
                string value;
                return values.TryGetValue(key, out value)
                    ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture)
                    : fallback;
            }
            catch { return fallback; }
        }

        /// <summary>
        /// Invariant formatting writes floats with a dot (0.5 becomes "0.5") and bools as "True" or
        /// "False", which Get parses back.
        /// </summary>
        internal void Set<T>(string key, T value)
        {
            values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a copy, so later Set calls leave the snapshot unchanged.
        /// </summary>
        public Dictionary<string, string> Snapshot()
        {
            return new Dictionary<string, string>(values);
        }

        /// <summary>
        /// Replaces the whole map with the snapshot, dropping keys added since it was taken. It
        /// neither writes the file nor changes Draft.
        /// </summary>
        public void Restore(Dictionary<string, string> snapshot)
        {
            values.Clear();
            foreach (KeyValuePair<string, string> pair in snapshot) values[pair.Key] = pair.Value;
        }

        public void Save() { if (!Draft) Write(); }

        /// <summary>
        /// Draft is cleared only after Write returns, so if writing throws the store stays in
        /// draft.
        /// </summary>
        public void Commit() { Write(); Draft = false; }

        private void Write()
        {
            Directory.CreateDirectory(Paths.ConfigPath);
            List<string> lines = new List<string>();
            string currentSection = null;
            List<string> keys = new List<string>(values.Keys);
            // Ordinal sorting keeps every key that shares a "section/" prefix together, so each
            // header is emitted once: "A/x", "A/z" and "B/y" give [A] with x and z, then [B] with
            // y. Keys with an empty section get a "[]" header, which Read parses back to section
            // "".
            keys.Sort(StringComparer.Ordinal);
            foreach (string key in keys)
            {
                int split = key.IndexOf('/');
                string section = key.Substring(0, split);
                if (currentSection != section) { currentSection = section; lines.Add("[" + currentSection + "]"); }
                // Lines are written as "name = value". Read trims both sides, so the spaces
                // round-trip, but leading or trailing whitespace inside a value is lost.
                lines.Add(key.Substring(split + 1) + " = " + values[key]);
            }
            // The content goes to CustomHud.cfg.pending first and then replaces the real file,
            // with no backup kept, or is moved into place. An exception while writing the lines
            // leaves the existing file unchanged.
            string path = FilePath + ".pending";
            File.WriteAllLines(path, lines.ToArray());
            if (File.Exists(FilePath)) File.Replace(path, FilePath, null);
            else File.Move(path, FilePath);
        }
    }

    internal static class Paths
    {
        public static string ConfigPath
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, "CustomHUD"); }
        }
    }

    internal sealed class HudLog
    {
        /// <summary>
        /// The body is empty, so info messages produce no output.
        /// </summary>
        public void LogInfo(object message)
        {
        }

        public void LogWarning(object message)
        {
            // A null message logs only the "[Custom HUD] " prefix.
            Debug.LogWarning("[Custom HUD] " + (message != null ? message.ToString() : null), null, LogFilter.SYSTEM);
        }

        public void LogError(object message)
        {
            Debug.LogError("[Custom HUD] " + (message != null ? message.ToString() : null), null);
        }
    }

    public sealed class HudGroundStopButton : MonoBehaviour
    {
        /// <summary>
        /// Acts only when the current UI is a SingleModeGame (the as-cast yields null otherwise)
        /// and GalacticHUDPlugin.IsEditing is false.
        /// </summary>
        public void InvokeStop()
        {
            SingleModeGame game = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            if (game != null && !GalacticHUDPlugin.IsEditing)
            {
                game.TapGroundUnderLeader();
            }
        }
    }

    /// <summary>
    /// Execution order 299 runs this LateUpdate after scripts at the default order 0. The
    /// timer-glow follower at 31990 runs after it in the same frame. Nothing runs while the plugin
    /// is missing or disabled.
    /// </summary>
    [DefaultExecutionOrder(299)]
    public sealed class HudLayoutLateFollower : MonoBehaviour
    {
        public GalacticHUDPlugin Hud;

        private void LateUpdate()
        {
            if (Hud != null && Hud.enabled)
            {
                Hud.ApplyHudLayoutLate();
            }
        }
    }

    [DefaultExecutionOrder(31990)]
    public sealed class TimerGlowLateFollower : MonoBehaviour
    {
        public GalacticHUDPlugin Hud;

        private void LateUpdate()
        {
            // This also requires HudPassActive. Timer glow is applied before the circular energy
            // art on each frame.
            if (Hud != null && Hud.enabled && Hud.HudPassActive())
            {
                Hud.ApplyTimerGlowLate();
                Hud.UpdateCircularEnergyArt();
            }
        }
    }
}
