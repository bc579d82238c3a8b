using System;
using SWFA.Port.PcControls;
using UnityEngine;

namespace GalacticDisplay
{
    /// <summary>
    /// The PC display options: one runtime object, kept across scenes, that installs the settings
    /// view into the option popup, draws the display calibration window (window mode, size,
    /// frame cap and the safe borders the settings view is fitted into), recolours health bars
    /// and minimap icons for the chosen colour-blind palette, and hands the game its mouse
    /// buttons, held back while one of its own windows has the pointer.
    /// </summary>
    public sealed class GalacticDisplayPlugin : MonoBehaviour
    {
        const string BorderWidthKey = "GalacticDisplay.BorderWidth";
        const string BorderHeightKey = "GalacticDisplay.BorderHeight";
        const string BorderCustomKey = "GalacticDisplay.BorderCustom";
        const string PaletteKey = "GalacticDisplay.HealthPalette";

        // Ally, own, enemy; Normal holds the game's preset defaults and is used only where no
        // battle preset is at hand.
        static readonly Color[] NormalColors = { new Color(0f, 0.67f, 1f, 1f), Color.green, Color.red };
        static readonly Color[] DeutanColors = { new Color(0f, 0.45f, 0.95f, 1f), new Color(0.35f, 0.85f, 1f, 1f), new Color(1f, 0.6f, 0f, 1f) };
        static readonly Color[] ProtanColors = { new Color(0f, 0.45f, 0.95f, 1f), new Color(0.35f, 0.85f, 1f, 1f), new Color(0.95f, 0.9f, 0.1f, 1f) };
        static readonly int[][] WindowSizes = { new[] { 1280, 720 }, new[] { 1600, 900 }, new[] { 1920, 1080 }, new[] { 2560, 1440 } };
        // 0 stands for vsync, -1 for the monitor's refresh without vsync.
        static readonly int[] FrameCaps = { 0, 60, 120, 144, 240, -1 };

        static GalacticDisplayPlugin instance;
        static string palette;

        float borderWidth = 1f, borderHeight = 1f;
        bool customBorders;
        bool editorOpen;
        float revertWidth, revertHeight;
        bool revertCustom;
        int dragCorner = -1;
        Vector2 dragStart;
        float dragWidth, dragHeight;
        BackButtonScope backScope;
        bool backLocked;

        /// <summary>
        /// Called from MainSystem.Awake; later calls return once the runtime exists.
        /// </summary>
        public static void EnsureInstalled()
        {
            if (instance != null) return;
            GameObject runtime = new GameObject("Display options runtime");
            DontDestroyOnLoad(runtime);
            instance = runtime.AddComponent<GalacticDisplayPlugin>();
            runtime.AddComponent<DisplayOptionsGuiHost>().Plugin = instance;
        }

        void Awake()
        {
            borderWidth = Mathf.Clamp(PlayerPrefs.GetFloat(BorderWidthKey, 1f), 0.44f, 1f);
            borderHeight = Mathf.Clamp(PlayerPrefs.GetFloat(BorderHeightKey, 1f), 0.44f, 1f);
            customBorders = PlayerPrefs.GetInt(BorderCustomKey, 0) != 0;
        }

        void OnDestroy()
        {
            UnlockBack();
            if (instance == this) instance = null;
        }

        /// <summary>
        /// Gives a settings popup built in code its drawn view; the popup's controller must exist.
        /// </summary>
        public static void InstallSettings(OptionPopup popup)
        {
            EnsureInstalled();
            popup.gameObject.AddComponent<ReferenceSettingsView>().Initialize(popup);
        }

        /// <summary>
        /// The screen area (origin bottom-left) the settings are fitted into: the whole screen
        /// shrunk to the safe borders, centred.
        /// </summary>
        public static Rect SettingsViewport
        {
            get
            {
                float w = Screen.width, h = Screen.height;
                float fw = instance != null ? instance.borderWidth : 1f, fh = instance != null ? instance.borderHeight : 1f;
                return new Rect(w * (1f - fw) * 0.5f, h * (1f - fh) * 0.5f, w * fw, h * fh);
            }
        }

        public static bool DisplayEditorOpen { get { return instance != null && instance.editorOpen; } }

        /// <summary>Opens the display calibration window over the settings.</summary>
        public static void OpenNative()
        {
            EnsureInstalled();
            if (instance.editorOpen) return;
            instance.revertWidth = instance.borderWidth;
            instance.revertHeight = instance.borderHeight;
            instance.revertCustom = instance.customBorders;
            instance.dragCorner = -1;
            instance.editorOpen = true;
            // The back button would close the settings underneath; it is held while the window
            // is open.
            instance.backScope = BackButtonScope.Lock();
            instance.backLocked = true;
        }

        void CloseEditor()
        {
            editorOpen = false;
            dragCorner = -1;
            PlayerPrefs.SetFloat(BorderWidthKey, borderWidth);
            PlayerPrefs.SetFloat(BorderHeightKey, borderHeight);
            PlayerPrefs.SetInt(BorderCustomKey, customBorders ? 1 : 0);
            PlayerPrefs.Save();
            UnlockBack();
        }

        void UnlockBack()
        {
            if (backLocked) { backScope.Dispose(); backLocked = false; }
        }

        // ------------------------------------------------------------------
        // Mouse buttons as the game sees them
        // ------------------------------------------------------------------

        /// <summary>
        /// Presses that land on the calibration or key mapping window are not the game's; a
        /// release always is, so nothing stays held in the game.
        /// </summary>
        static bool PointerTaken { get { return DisplayEditorOpen || PcKeymapWindow.IsOpen; } }

        public static bool GameMouseButton(int button) { return !PointerTaken && Input.GetMouseButton(button); }
        public static bool GameMouseDown(int button) { return !PointerTaken && Input.GetMouseButtonDown(button); }
        public static bool GameMouseUp(int button) { return Input.GetMouseButtonUp(button); }

        // ------------------------------------------------------------------
        // Health palette
        // ------------------------------------------------------------------

        /// <summary>"Normal", "Deutan" or "Protan".</summary>
        public static string HealthPalette
        {
            get
            {
                if (palette == null)
                {
                    palette = PlayerPrefs.GetString(PaletteKey, "Normal");
                    if (palette != "Deutan" && palette != "Protan") palette = "Normal";
                }
                return palette;
            }
        }

        public static void SetHealthPalette(string name)
        {
            palette = name == "Deutan" || name == "Protan" ? name : "Normal";
            PlayerPrefs.SetString(PaletteKey, palette);
            PlayerPrefs.Save();
            // Everything already on the field is recoloured; the game's own colouring runs first
            // and the hooks below apply the palette on top.
            foreach (Unit unit in FindObjectsOfType<Unit>())
                if (unit.HUD != null) unit.HUD.SetTeamColor(unit);
            foreach (MinimapEntity entity in FindObjectsOfType<MinimapEntity>())
                entity.SetTeamColor();
        }

        /// <summary>The bar colour of 0 = ally, 1 = own, 2 = enemy under the current palette.</summary>
        public static Color HealthPreviewColor(int index)
        {
            index = Mathf.Clamp(index, 0, 2);
            if (HealthPalette == "Deutan") return DeutanColors[index];
            if (HealthPalette == "Protan") return ProtanColors[index];
            SingleModeGame game = Battle();
            if (game == null) return NormalColors[index];
            return index == 0 ? game.preset.MinimapSquadAlliance : index == 1 ? game.preset.MinimapSquadMy : game.preset.MinimapEnemy;
        }

        static SingleModeGame Battle()
        {
            return MainSystem.ui != null ? MainSystem.ui.Get<SingleModeGame>() : null;
        }

        /// <summary>
        /// Which team colour of the battle preset a tint is: 0 ally, 1 own (leader or squad),
        /// 2 enemy, or -1 for none (neutral objects keep their colour).
        /// </summary>
        static int TeamOf(Color color, SingleModeGame game)
        {
            if (Same(color, game.preset.MinimapSquadAlliance)) return 0;
            if (Same(color, game.preset.MinimapSquadMy) || Same(color, game.preset.MinimapLeader)) return 1;
            if (Same(color, game.preset.MinimapEnemy)) return 2;
            return -1;
        }

        static bool Same(Color a, Color b)
        {
            return Mathf.Abs(a.r - b.r) < 0.01f && Mathf.Abs(a.g - b.g) < 0.01f && Mathf.Abs(a.b - b.b) < 0.01f;
        }

        static Color Tint(Color color, int team)
        {
            Color next = HealthPreviewColor(team);
            next.a = color.a;
            return next;
        }

        /// <summary>Runs after HUDItem.SetTeamColor: puts the palette colour on the bar.</summary>
        public static void AfterNativeHealthTeamColor(HUDItem hud)
        {
            if (HealthPalette == "Normal" || hud == null || hud.gauge == null) return;
            SingleModeGame game = Battle();
            if (game == null) return;
            int team = TeamOf(hud.gauge.color, game);
            if (team < 0) return;
            if (hud.OutCircle != null) hud.OutCircle.color = Tint(hud.OutCircle.color, team);
            hud.gauge.color = Tint(hud.gauge.color, team);
            if (hud.colorTweener != null) hud.colorTweener.to = Tint(hud.colorTweener.to, team);
            if (hud.BG != null) hud.BG.color = Tint(hud.BG.color, team);
            if (hud.levelBG != null) hud.levelBG.color = Tint(hud.levelBG.color, team);
        }

        /// <summary>Runs after MinimapEntity.SetTeamColor: puts the palette colour on the icon.</summary>
        public static void AfterMinimapTeamColor(MinimapEntity entity)
        {
            if (HealthPalette == "Normal" || entity == null) return;
            SingleModeGame game = Battle();
            if (game == null) return;
            foreach (UISprite sprite in entity.GetComponentsInChildren<UISprite>(true))
            {
                int team = TeamOf(sprite.color, game);
                if (team >= 0) sprite.color = Tint(sprite.color, team);
            }
        }

        // ------------------------------------------------------------------
        // Display calibration window (drawn by DisplayOptionsGuiHost.OnGUI)
        // ------------------------------------------------------------------

        Rect BorderRect(float w, float h)
        {
            return new Rect(w * (1f - borderWidth) * 0.5f, h * (1f - borderHeight) * 0.5f, w * borderWidth, h * borderHeight);
        }

        /// <summary>Corners as ResizeGrip numbers them: 1 top-left, 2 top-right, 3 bottom-left, 4 bottom-right.</summary>
        static Rect GripRect(Rect border, int corner)
        {
            bool left = corner == 1 || corner == 3, top = corner == 1 || corner == 2;
            return new Rect(left ? border.x : border.xMax - 72f, top ? border.y : border.yMax - 72f, 72f, 72f);
        }

        public void DrawGui()
        {
            if (!editorOpen) return;
            Event e = Event.current;
            if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape)
            {
                e.Use();
                SettingsTheme.Click(true);
                CloseEditor();
                return;
            }
            Matrix4x4 matrix = GUI.matrix;
            Color color = GUI.color;
            int depth = GUI.depth;
            bool enabled = GUI.enabled;
            try
            {
                GUI.matrix = Matrix4x4.identity;
                GUI.color = Color.white;
                GUI.enabled = true;
                // Above the settings view (10) and the key mapping window (-21000).
                GUI.depth = -22000;
                SettingsTheme.Ready();
                float w = Screen.width, h = Screen.height;
                SettingsTheme.Fill(new Rect(0, 0, w, h), new Color(0, 0, 0, .55f));
                DrawBorders(e, w, h);
                DrawPanel(w, h);
            }
            finally
            {
                GUI.matrix = matrix; GUI.color = color; GUI.depth = depth; GUI.enabled = enabled;
            }
        }

        void DrawBorders(Event e, float w, float h)
        {
            Rect border = BorderRect(w, h);
            Color line = new Color(1, .65f, .08f, 1);
            SettingsTheme.Fill(new Rect(border.x, border.y, border.width, 3), line);
            SettingsTheme.Fill(new Rect(border.x, border.yMax - 3, border.width, 3), line);
            SettingsTheme.Fill(new Rect(border.x, border.y, 3, border.height), line);
            SettingsTheme.Fill(new Rect(border.xMax - 3, border.y, 3, border.height), line);
            for (int corner = 1; corner <= 4; corner++) SettingsTheme.ResizeGrip(GripRect(border, corner), corner);
            switch (e.type)
            {
                case EventType.MouseDown:
                    if (e.button != 0) break;
                    for (int corner = 1; corner <= 4; corner++)
                        if (GripRect(border, corner).Contains(e.mousePosition))
                        {
                            dragCorner = corner;
                            dragStart = e.mousePosition;
                            dragWidth = borderWidth;
                            dragHeight = borderHeight;
                            e.Use();
                            break;
                        }
                    break;
                case EventType.MouseDrag:
                    if (dragCorner < 0) break;
                    Vector2 delta = e.mousePosition - dragStart;
                    BorderEditorMath.Drag(dragWidth, dragHeight, delta.x, delta.y, w, h, dragCorner, customBorders,
                        out borderWidth, out borderHeight);
                    e.Use();
                    break;
                case EventType.MouseUp:
                    if (dragCorner >= 0 && e.button == 0) { dragCorner = -1; e.Use(); }
                    break;
            }
        }

        void DrawPanel(float w, float h)
        {
            // The panel is laid out at 1672 by 941, like the settings, and fitted to the screen.
            float scale = Mathf.Max(.001f, Mathf.Min(w / 1672f, h / 941f));
            GUI.matrix = Matrix4x4.TRS(new Vector3((w - 1672f * scale) * .5f, (h - 941f * scale) * .5f, 0), Quaternion.identity, Vector3.one * scale);
            Rect panel = new Rect(436, 230, 800, 480);
            SettingsTheme.ConceptFrame(panel, false, false);
            GUI.Label(new Rect(470, 250, 700, 58), SettingsLanguage.Label("Display calibration"), SettingsTheme.Title);
            if (SettingsTheme.Button(SettingsTheme.DialogCloseArea(panel), "X", SettingsTheme.Close, true)) { CloseEditor(); return; }
            PcSettings settings = PcGraphics.Settings;
            GUIStyle label = new GUIStyle(SettingsTheme.Label) { fontSize = 27 };
            string[] titles = { "Window mode", "Window size", "Frame cap", "Safe borders" };
            for (int i = 0; i < titles.Length; i++)
            {
                float y = 330 + i * 76;
                SettingsTheme.ConceptRow(new Rect(470, y, 732, 68));
                GUI.Label(new Rect(494, y, 380, 68), SettingsLanguage.Label(titles[i]), label);
                Rect button = new Rect(890, y + 8, 296, 52);
                // The window settings belong to the player build; the editor keeps no PC graphics
                // settings.
                GUI.enabled = settings != null || i == 3;
                if (SettingsTheme.Button(button, Value(i, settings), SettingsTheme.Blue, true)) Change(i, settings);
                GUI.enabled = true;
            }
            GUIStyle note = new GUIStyle(SettingsTheme.Note) { fontSize = 22, wordWrap = true };
            GUI.Label(new Rect(470, 634, 732, 30), "Drag the orange corners to fit the menus inside the visible screen.", note);
            if (SettingsTheme.Button(new Rect(470, 660, 230, 40), "Reset", SettingsTheme.Gray, true)) { borderWidth = borderHeight = 1f; }
            if (SettingsTheme.Button(new Rect(720, 660, 230, 40), "Revert", SettingsTheme.Gray, true))
            {
                borderWidth = revertWidth; borderHeight = revertHeight; customBorders = revertCustom;
            }
            if (SettingsTheme.Button(new Rect(972, 660, 230, 40), "Done", SettingsTheme.Blue, true)) CloseEditor();
        }

        string Value(int row, PcSettings settings)
        {
            if (row == 3) return customBorders ? "Custom" : "Uniform";
            if (settings == null) return "-";
            if (row == 0) return settings.Fullscreen ? "Fullscreen" : "Windowed";
            if (row == 1)
            {
                if (settings.Fullscreen) return "Native";
                return Screen.width + " x " + Screen.height;
            }
            if (settings.VSync) return "VSync";
            return settings.MaxFps > 0 ? settings.MaxFps + " FPS" : "Monitor";
        }

        void Change(int row, PcSettings settings)
        {
            switch (row)
            {
                case 0:
                    PcGraphics.ToggleFullscreen();
                    break;
                case 1:
                {
                    // The next preset wider than the current window, wrapping to the smallest;
                    // from fullscreen the smallest comes first. PcGraphics saves it once the
                    // window has settled.
                    int next = 0;
                    if (!settings.Fullscreen)
                        for (int i = 0; i < WindowSizes.Length; i++)
                            if (WindowSizes[i][0] > Screen.width) { next = i; break; }
                    PcGraphics.SetWindow(WindowSizes[next][0], WindowSizes[next][1]);
                    break;
                }
                case 2:
                {
                    int current = settings.VSync ? 0 : settings.MaxFps > 0 ? settings.MaxFps : -1;
                    int index = Array.IndexOf(FrameCaps, current);
                    int cap = FrameCaps[(index + 1) % FrameCaps.Length];
                    // PcGraphics applies the cap on its next LateUpdate.
                    settings.VSync = cap == 0;
                    settings.MaxFps = cap > 0 ? cap : 0;
                    PcGraphics.Save();
                    break;
                }
                case 3:
                    customBorders = !customBorders;
                    // Uniform borders share one fraction: the smaller side wins.
                    if (!customBorders) borderWidth = borderHeight = Mathf.Min(borderWidth, borderHeight);
                    break;
            }
        }
    }
}
