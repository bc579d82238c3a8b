/*
 * Draws a two-tab settings menu with immediate-mode GUI on a fixed 1672×941 canvas, scaled and
 * centred into the plugin's settings viewport, and routes clicks, taps and drags to toggles,
 * sliders, dropdown lists and help tips. Initialize must run first: it binds the owning popup and
 * its settings and places an input-blocking collider behind the menu. On mobile platforms Update
 * feeds touch or mouse state into a shared gesture object, which OnGUI then reads through Hit and
 * Slider while drawing the active tab, the tab bar, and then any dropdown, tip or custom-HUD
 * warning on top. Covered hides the menu and disables the collider while another alert or popup
 * sits above the settings popup.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using GalacticHUD;
using UnityEngine;
using UnityEngine.Networking;

namespace GalacticDisplay {
    public sealed class ReferenceSettingsView : MonoBehaviour {
        OptionPopup owner;
        Collider2D inputShield;
        /// <summary>
        /// 0 draws the Gameplay tab and any other value draws General; Row also uses it to choose
        /// its spacing.
        /// </summary>
        int tab;
        /// <summary>
        /// Whether a dropdown list is open; towerPicker chooses between the turret-alert choices
        /// and the language list.
        /// </summary>
        bool dropdown;
        bool towerPicker;
        /// <summary>
        /// dropdownRect is the field the list opened from; dropdownBounds is the list as last drawn
        /// by Popups, used to close it on an outside press and to tell whether a mobile gesture
        /// began inside it.
        /// </summary>
        Rect dropdownRect;
        Rect dropdownBounds;
        Vector2 scroll;
        /// <summary>
        /// Text of the open help tip, or null when no tip is shown; helpAnchor is the info-icon hit
        /// area it opened from and helpBounds the drawn bubble.
        /// </summary>
        string help;
        Rect helpAnchor;
        Rect helpBounds;
        bool customHudWarning;
        /// <summary>
        /// True only while hudWarningScope holds a back-button lock that still has to be disposed,
        /// so the lock is released exactly once.
        /// </summary>
        bool hudWarningLocked;
        BackButtonScope hudWarningScope;
        GUIStyle label;
        GUIStyle small;
        GUIStyle center;
        GUIStyle clear;
        GUIStyle menu;
        Font menuFont;
        SettingsController settings;
        /// <summary>
        /// Set only during the tab pass in OnGUI; while true, Hit and Slider ignore input so
        /// controls under an open popup or the warning do not react.
        /// </summary>
        bool popupBlocksInput;
        /// <summary>
        /// Gesture state written by Update and read by Hit, Slider and Popups during OnGUI.
        /// </summary>
        readonly SettingsPointerGesture mobilePointer = new SettingsPointerGesture();
        /// <summary>
        /// Finger id of the tracked touch, or -1 when no touch is tracked.
        /// </summary>
        int mobileFinger = -1;
        /// <summary>
        /// NaN while no slider is grabbed; otherwise the y of the grabbed slider's row, which
        /// serves as that slider's identity across frames.
        /// </summary>
        float mobileSliderY = float.NaN;
        /// <summary>
        /// Added to canvas points during hit tests so they match the scroll view's local
        /// coordinates; zero outside the dropdown loop.
        /// </summary>
        Vector2 mobileHitOffset;
        bool mobileDropdownGesture;
        float mobileDropdownStartScroll;
        /// <summary>
        /// Recomputed on every General pass; when true, rows use a 65 pitch and 61 height so the
        /// optional rows still fit.
        /// </summary>
        bool compactGeneral;
        bool discordLoading;
        /// <summary>
        /// Starts true so the first RecoverPointerCapture clears any hot control left over from
        /// before the menu opened.
        /// </summary>
        bool inputResetRequested = true;
        float lastHeldPointerTime;

        /// <summary>
        /// Binds the popup and its settings; if the artwork is missing it logs an error and
        /// disables the component, so Update and OnGUI never run.
        /// </summary>
        public void Initialize(OptionPopup popup) {
            owner = popup;
            settings = popup.Settings;
            if (SettingsTheme.ConceptArt == null) {
                Debug.LogError("Settings artwork is missing; cannot draw settings.");
                enabled = false;
                return;
            }
            // The shield shares the owner's layer and is parented without keeping world position,
            // so it sits just behind the menu in the popup's own space.
            GameObject shield = new GameObject("Reference settings input shield") {
                layer = owner.gameObject.layer
            };
            shield.transform.SetParent(owner.transform, false);
            shield.transform.localPosition = new Vector3(0, 5, 0);
            // The texture is almost fully transparent (alpha 0.01); the same-sized box collider is
            // what absorbs input, and Update switches it off while the menu is covered.
            UITexture panel = shield.AddComponent<UITexture>();
            panel.mainTexture = Texture2D.whiteTexture;
            panel.width = 1286;
            panel.height = 819;
            panel.depth = 5000;
            panel.color = new Color(0, 0, 0, 0.01f);
            BoxCollider2D collider = shield.AddComponent<BoxCollider2D>();
            collider.size = new Vector2(1286, 819);
            inputShield = collider;
        }

        /// <summary>
        /// Builds the styles once, on the first OnGUI call, since GUIStyle setup needs the GUI
        /// context; the null label works as the guard. OnGUI reassigns the fonts every frame.
        /// </summary>
        void Ready() {
            if (label != null) return;
            SettingsTheme.Ready();
            label = new GUIStyle(SettingsTheme.Label) {
                fontSize = 30, alignment = TextAnchor.MiddleLeft,
                padding = new RectOffset(), wordWrap = false
            };
            small = new GUIStyle(label) { fontSize = 23 };
            center = new GUIStyle(label) { alignment = TextAnchor.MiddleCenter };
            clear = new GUIStyle();
            menu = new GUIStyle(SettingsTheme.Drop) { fontSize = 25 };
            label.normal.textColor = small.normal.textColor = center.normal.textColor = SettingsTheme.LabelColor; menu.normal.textColor = Color.white;
        }

        void Art(Rect destination, Rect source) {
            SettingsTheme.Art(destination, source);
        }
        bool DirectPointer { get { return Application.isMobilePlatform; } }
        /// <summary>
        /// Converts a screen point (origin at bottom-left, as Input reports) into canvas
        /// coordinates. With a 3344×1882 viewport at the origin and a 1882-pixel screen, s is 2,
        /// and the point (1672, 941) maps to (836, 470.5), the canvas centre. The 0.001 floor
        /// avoids dividing by zero for an empty viewport.
        /// </summary>
        Vector2 MenuPoint(float x, float y) {
            Rect viewport = GalacticDisplayPlugin.SettingsViewport;
            float s = Mathf.Max(0.001f, Mathf.Min(viewport.width / 1672f, viewport.height / 941f));
            float bottom = Screen.height - viewport.yMax;
            return new Vector2((x - viewport.x - (viewport.width - 1672f * s) * 0.5f) / s,
                (Screen.height - y - bottom - (viewport.height - 941f * s) * 0.5f) / s);
        }
        /// <summary>
        /// On mobile a press counts only on Repaint, only when a tap is pending, and only if both
        /// the start and release points lie inside the rect; consuming the tap means the first
        /// matching control in draw order claims it. On desktop an invisible button is drawn,
        /// disabled while a popup blocks input. The cancel flag picks the click sound.
        /// </summary>
        bool Hit(Rect rect, bool cancel = false) {
            bool pressed = false;
            if (DirectPointer) {
                if (Event.current.type == EventType.Repaint && GUI.enabled && !popupBlocksInput && mobilePointer.TapPending) {
                    Vector2 start = MenuPoint(mobilePointer.StartX, mobilePointer.StartY) + mobileHitOffset;
                    Vector2 release = MenuPoint(mobilePointer.X, mobilePointer.Y) + mobileHitOffset;
                    if (rect.Contains(start) && rect.Contains(release)) {
                        mobilePointer.ConsumeTap();
                        pressed = true;
                    }
                }
            } else {
                bool enabled = GUI.enabled;
                GUI.enabled = enabled && !popupBlocksInput;
                pressed = GUI.Button(rect, GUIContent.none, clear);
                GUI.enabled = enabled;
            }
            if (pressed) SettingsTheme.Click(cancel);
            return pressed;
        }
        /// <summary>
        /// The optional label is put before the localized ON/OFF text, so "Emotes: ON" reads as one
        /// button.
        /// </summary>
        void Switch(Rect rect, bool on, Action click, string label = "") {
            LocalizedButton(rect, label + SettingsLanguage.Stock(on ? "OPTION_ON" : "OPTION_OFF", on ? "ON" : "OFF"), on);
            if (Hit(rect)) click();
        }
        /// <summary>
        /// Starts at size 27 and lowers the font one point at a time, down to 18, until the value
        /// fits the width minus 52 (14 px left inset plus room for the arrow). Text still too wide
        /// at 18 is drawn at 18.
        /// </summary>
        void FieldBox(Rect rect, string value, Action click) {
            GUI.Box(rect, GUIContent.none, SettingsTheme.Drop);
            GUIStyle fieldStyle = new GUIStyle(label) {
                fontSize = 27, normal = { textColor = Color.white }
            };
            while (fieldStyle.fontSize > 18 &&
                   fieldStyle.CalcSize(new GUIContent(value)).x > rect.width - 52)
                fieldStyle.fontSize--;
            GUI.Label(new Rect(rect.x + 14, rect.y, rect.width - 52, rect.height), value, fieldStyle);
            SettingsTheme.DropdownArrow(new Rect(rect.xMax - 32, rect.center.y - 6, 20, 12));
            if (Hit(rect)) click();
        }
        /// <summary>
        /// Pressing the field of the list that is already open closes it; any other press opens or
        /// switches the list, resets its scroll and closes the help tip.
        /// </summary>
        void Pick(Rect rect, bool turret = false) {
            if (dropdown && towerPicker == turret) dropdown = false;
            else {
                towerPicker = turret;
                dropdown = true;
                dropdownRect = rect;
                scroll = Vector2.zero;
                help = null;
            }
        }
        /// <summary>
        /// Pressing the same icon again hides its tip, since the text matches; a different icon
        /// replaces the tip. A tip and a dropdown are never open together.
        /// </summary>
        void Tip(Rect hit, string text) {
            if (!Hit(hit)) return;
            help = help == text ? null : text;
            helpAnchor = hit;
            dropdown = false;
        }
        /// <summary>
        /// The track is inset 20 px on each side and the hit band is 68 px tall around the centre
        /// line. For a 236-wide control at x 562, left is 582 and width 196, so a pointer at x 680
        /// gives (680 − 582) / 196 = 0.5. The set callback fires only when the value actually
        /// changes.
        /// </summary>
        void Slider(Rect rect, float value, Action<float> set) {
            float y = rect.center.y, left = rect.x + 20, width = rect.width - 40;
            Rect hit = new Rect(rect.x, y - 34, rect.width + 8, 68);
            if (DirectPointer) {
                if (Event.current.type == EventType.Repaint && GUI.enabled && !popupBlocksInput && mobilePointer.Held) {
                    // A slider is grabbed only if the gesture began inside its hit band;
                    // suppressing the tap stops the release from also pressing a button.
                    if (float.IsNaN(mobileSliderY) && hit.Contains(MenuPoint(mobilePointer.StartX, mobilePointer.StartY))) {
                        mobileSliderY = rect.y;
                        mobilePointer.SuppressTap();
                        SettingsTheme.Click();
                    }
                    // Only the grabbed slider follows the finger, even if the finger leaves its
                    // band.
                    if (mobileSliderY == rect.y) {
                        float mappedValue = Mathf.Clamp01((MenuPoint(mobilePointer.X, mobilePointer.Y).x - left) / width);
                        if (!Mathf.Approximately(mappedValue, value)) { set(mappedValue); value = mappedValue; }
                    }
                }
                SettingsTheme.SliderArt(left, y, width, value);
                return;
            }
            // Desktop path: MouseDown inside the band takes both hot and keyboard control and
            // jumps to the pointer, drags update only while this control is hot, MouseUp releases
            // it, and Left/Right arrows step by 0.01 while it has keyboard focus.
            int id = GUIUtility.GetControlID(FocusType.Passive, hit);
            Event e = Event.current; float next = value;
            if (GUI.enabled && !popupBlocksInput) switch (e.GetTypeForControl(id)) {
                case EventType.MouseDown:
                    if (e.button != 0 || !hit.Contains(e.mousePosition)) break;
                    GUIUtility.hotControl = GUIUtility.keyboardControl = id; SettingsTheme.Click();
                    next = Mathf.Clamp01((e.mousePosition.x - left) / width); e.Use(); break;
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl != id) break;
                    next = Mathf.Clamp01((e.mousePosition.x - left) / width); e.Use(); break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl != id || e.button != 0) break;
                    GUIUtility.hotControl = 0; e.Use(); break;
                case EventType.KeyDown:
                    if (GUIUtility.keyboardControl == id &&
                        (e.keyCode == KeyCode.LeftArrow || e.keyCode == KeyCode.RightArrow)) {
                        next = Mathf.Clamp01(value + (e.keyCode == KeyCode.RightArrow ? .01f : -.01f));
                        e.Use(); }
                    break; }
            if (!Mathf.Approximately(next, value)) { set(next); value = next; }
            SettingsTheme.SliderArt(left, y, width, value);
        }
        void LocalizedButton(Rect rect, string text, bool active, int size = 0) {
            SettingsTheme.ConceptButton(rect, text, active, size, menuFont);
        }
        void ActionButton(Rect rect, string text, Action action) {
            LocalizedButton(rect, text, true);
            if (Hit(rect)) action();
        }
        void DrawSettingsFrame() {
            string settingsTitle = SettingsLanguage.Stock("OPTION", "Settings");
            SettingsTheme.ConceptFrame(new Rect(164, 39, 1344, 799), true, true,
                settingsTitle, menuFont);
        }
        /// <summary>
        /// The rows are drawn first, then the bottom action buttons, then an ally/enemy health bar
        /// preview using palette colours 0 and 2 at fixed fill levels.
        /// </summary>
        void Gameplay() {
            DrawSettingsFrame();
            GUI.Label(new Rect(208, 179, 550, 46), "//  " + SettingsLanguage.Label("DISPLAY"), label);
            GUI.Label(new Rect(876, 179, 550, 46), "//  " + SettingsLanguage.Label("BATTLE"), label);
            Row(true, 0, "Graphics quality", r => ActionButton(r, settings.QualityText, settings.CycleQuality));
            Row(true, 1, "Frame rate", r => ActionButton(r, settings.FpsText, settings.CycleFps));
            Row(true, 2, "Display calibration", r => ActionButton(r, SettingsLanguage.Label("CONFIGURE"), GalacticDisplayPlugin.OpenNative));
            // Cycles Normal → Deutan → Protan → Normal; any other stored value restarts at Normal.
            Row(true, 3, "HUD colors", r => ActionButton(r, SettingsLanguage.Label(GalacticDisplayPlugin.HealthPalette).ToUpperInvariant(), delegate {
                string p = GalacticDisplayPlugin.HealthPalette;
                GalacticDisplayPlugin.SetHealthPalette(p == "Normal" ? "Deutan" : p == "Deutan" ? "Protan" : "Normal"); }));
            Row(false, 0, "Card assistance", r => Switch(r, settings.AutoCard, settings.ToggleAutoCard));
            Row(false, 1, "Always show enemy HP", r => Switch(r, settings.EnemyHp, settings.ToggleEnemyHp));
            Row(false, 2, "Turret hit alerts", r => FieldBox(r, settings.TowerText, () => Pick(r, true)));
            Row(false, 3, "Turret hit vibration", r => Switch(r, settings.TurretVibration, settings.ToggleTurretVibration));
            Row(false, 4, "Key mapping", r => ActionButton(r, SettingsLanguage.Label("Configure"), () => PcKeymapWindow.Open(owner.gameObject)));
            Row(false, 5, "Open matchmaking", r => Switch(r, settings.FreeMatching, settings.ToggleFreeMatching));
            float actionY = 727.5f;
            ActionButton(new Rect(217, actionY, 286, 58), SettingsLanguage.Label("Custom HUD"), OpenCustomHudWarning);
            Switch(new Rect(515, actionY, 286, 58), SettingsController.EmotesEnabled, SettingsController.ToggleEmotes,
                SettingsLanguage.Label("Emotes") + ": ");
            SettingsTheme.PreviewPanel(new Rect(206, 610, 607, 100));
            GUI.Label(new Rect(235, 615, 250, 32), SettingsLanguage.Label("Ally"), center);
            GUI.Label(new Rect(535, 615, 250, 32), SettingsLanguage.Label("Enemy"), center);
            NativeHealthPreview.Draw(new Rect(253, 651, 212, 44),
                GalacticDisplayPlugin.HealthPreviewColor(0), 0.78f);
            NativeHealthPreview.Draw(new Rect(555, 651, 214, 44),
                GalacticDisplayPlugin.HealthPreviewColor(2), 0.58f);
        }
        /// <summary>
        /// Lays out one row in the left or right column. Gameplay uses pitch/height 91/80 on the
        /// left and 80/76 on the right; General uses 65/61 when compact, otherwise 80/76. The y is
        /// 244 + index × pitch, so compact index 5 lands at 569.
        /// </summary>
        void Row(bool left, int index, string title, Action<Rect> control) {
            float pitch = tab == 0 ? left ? 91 : 80 : compactGeneral ? 65 : 80, height = tab == 0 ? left ? 80 : 76 : compactGeneral ? 61 : 76;
            float x = left ? 206 : 868, y = 244 + index * pitch;
            SettingsTheme.ConceptRow(new Rect(x, y, left ? 607 : 608, height));
            float labelWidth = left ? 263 : 307;
            string localizedTitle = SettingsLanguage.Label(title);
            // The title wraps and shrinks to fit the row; compact General rows start from 27
            // instead of 30.
            GUI.Label(new Rect(x + 24, y + 2, labelWidth, height - 4),
                localizedTitle, FitLabel(localizedTitle, label, labelWidth, height - 4,
                    compactGeneral && tab == 1 ? 27 : 30));
            float infoX = left ? 498 : 1202;
            Rect info = new Rect(infoX, y + (height - 32) / 2, 32, 32);
            // The tip hit area is a 56 px square centred on the 32 px info icon, so the small icon
            // is easier to press.
            Rect tip = new Rect(infoX - 12, y + (height - 56) / 2, 56, 56);
            Art(info, new Rect(498, 268, 32, 32));
            Tip(tip, Info(title));
            // The control gets a 56-tall rect centred in the row, 236 wide in the left column and
            // 200 in the right.
            control(new Rect(left ? 562 : 1263, y + (height - 56) / 2, left ? 236 : 200, 56));
        }
        /// <summary>
        /// Turns on wrapping and lowers the size one point at a time, down to 17, until the wrapped
        /// height fits.
        /// </summary>
        GUIStyle FitLabel(string localized, GUIStyle template, float width, float height, int size) {
            GUIStyle fitted = new GUIStyle(template) { wordWrap = true, fontSize = size };
            GUIContent text = new GUIContent(localized);
            while (fitted.fontSize > 17 && fitted.CalcHeight(text, width) > height)
                fitted.fontSize--;
            return fitted;
        }
        /// <summary>
        /// A localized help string takes priority; otherwise a built-in English text is chosen by
        /// the untranslated title, and any other title falls back to a generic "Click to change …"
        /// sentence.
        /// </summary>
        string Info(string title) {
            string exactTranslation = SettingsLanguage.Help(title);
            if (exactTranslation != null) return exactTranslation;
            switch (title) {
                case "Key mapping": return "Configure PC keyboard bindings for cards, abilities, camera movement and battle actions.";
                case "Skip Fenreto intro": return "Skip the Fenreto startup animation while keeping the Lucasfilm logo.";
                case "Hide splash text": return "Hide the title-screen text. Applies on the next launch.";
                case "Keep screen awake": return "Prevent the device screen from sleeping while you are in menus.";
                case "Notch padding": return "Keep menu controls clear of camera notches and display cutouts.";
                case "Landscape auto-rotate": return "Allow Android to rotate between the two landscape orientations.";
                case "Notice alerts": return "Enable announcements and notice notifications.";
                case "Game alerts": return "Enable notifications for game events.";
                case "Night alerts": return "Allow notice notifications at night.";
                case "Record battles": return "Enable battle recording when supported.";
                case "Account": return "Link or manage your Google account.";
                case "Support": return "Support: help, guide, terms, privacy and coupons (also used to move your account to a new device). Discord: the support tickets channel.";
                case "Queue vibration": return "Battle discovery vibration: vibrate when a queued battle has been found.";
                case "Music": return "Drag to adjust music volume. The left end is silent and the right end is full volume.";
                case "Sound effects": return "Drag to adjust sound effects and click sounds from silent to full volume.";
                case "Graphics quality": return "Click to cycle through the native graphics quality levels.";
                case "Frame rate": return "Click to switch between the available game frame rates.";
                case "Display calibration": return "Configure window mode, monitor, size, frame cap and safe borders.";
                case "Turret hit alerts": return "Choose alerts for all turrets, allied turrets, enemy turrets, or turn alerts off.";
                case "HUD colors": return "Click to cycle Normal, Deutan and Protan healthbar palettes.";
                case "Language": return "Choose a language, then confirm to return to the title screen and apply it.";
                case "Splash artwork": return "Click to cycle Random, Sequential and the fixed splash artworks. Applies on the next launch.";
                case "Open matchmaking": return "Toggle the game's open matchmaking preference.";
            }
            return "Click to change " + title.ToLowerInvariant() + ".";
        }
        /// <summary>
        /// The optional rows depend on the platform, a server feature flag and the country code.
        /// The row counters keep the rows that are shown packed without gaps, and any optional row
        /// makes the layout compact.
        /// </summary>
        void General() {
            DrawSettingsFrame();
            GUI.Label(new Rect(208, 179, 550, 46), "//  " + SettingsLanguage.Label("AUDIO & DEVICE"), label);
            GUI.Label(new Rect(876, 179, 550, 46), "//  " + SettingsLanguage.Label("ALERTS & ACCOUNT"), label);
            bool mobileControls = Application.isMobilePlatform;
            bool landscapeRotation = Application.platform == RuntimePlatform.Android;
            bool recordingAvailable = MainSystem.server.feature.recording_yn;
            bool nightAvailable = DraveLioDK.CountryCode == "KR";
            compactGeneral = mobileControls || landscapeRotation || recordingAvailable || nightAvailable;
            int leftRow = 0;
            Row(true, leftRow++, "Music", r => Slider(r, settings.Music, v => settings.Music = v));
            Row(true, leftRow++, "Sound effects", r => Slider(r, settings.Sound, v => settings.Sound = v));
            // Advances the splash mode, wrapping to the first entry after the last.
            Row(true, leftRow++, "Splash artwork", r => ActionButton(r, SettingsLanguage.Label(StartupPresentation.ModeNames[StartupPresentation.Mode]), delegate { StartupPresentation.Mode = (StartupPresentation.Mode + 1) % StartupPresentation.ModeNames.Length; }));
            Row(true, leftRow++, "Skip Fenreto intro", r => Switch(r, StartupPresentation.SkipFenreto, delegate { StartupPresentation.SkipFenreto = !StartupPresentation.SkipFenreto; }));
            Row(true, leftRow++, "Hide splash text", r => Switch(r, StartupPresentation.HideSplashText, delegate { StartupPresentation.HideSplashText = !StartupPresentation.HideSplashText; }));
            Row(true, leftRow++, "Keep screen awake", r => Switch(r, StartupPresentation.KeepScreenAwake, delegate { StartupPresentation.KeepScreenAwake = !StartupPresentation.KeepScreenAwake; }));
            if (mobileControls)
                Row(true, leftRow++, "Notch padding", r => Switch(r, Util.SafeArea.EnableSafeArea, settings.ToggleNotch));
            if (landscapeRotation)
                Row(true, leftRow++, "Landscape auto-rotate", r => Switch(r, StartupPresentation.LandscapeAutoRotate, delegate { StartupPresentation.LandscapeAutoRotate = !StartupPresentation.LandscapeAutoRotate; }));
            int rightRow = 0;
            Row(false, rightRow++, "Notice alerts", r => Switch(r, settings.Notice, settings.ToggleNotice));
            Row(false, rightRow++, "Game alerts", r => Switch(r, settings.Game, settings.ToggleGame));
            Row(false, rightRow++, "Queue vibration", r => Switch(r, settings.QueueVibration, settings.ToggleQueueVibration));
            Row(false, rightRow++, "Language", r => FieldBox(r, settings.LanguageText, () => Pick(r)));
            if (nightAvailable)
                Row(false, rightRow++, "Night alerts", r => Switch(r, settings.Night, settings.ToggleNight));
            if (recordingAvailable)
                Row(false, rightRow++, "Record battles", r => Switch(r, settings.Recording, settings.ToggleRecording));
            Row(false, rightRow++, "Account", r => ActionButton(r, SettingsLanguage.Label("Google sign-in"), SWFA.Port.PortClerk.OnLinkEntryClick));
            // Splits the control rect into two halves with an 8 px gap between them.
            Row(false, rightRow++, "Support", r => {
                float half = (r.width - 8f) * .5f;
                ActionButton(new Rect(r.x, r.y, half, r.height), SettingsLanguage.Label("Support"), OpenSupport);
                ActionButton(new Rect(r.xMax - half, r.y, half, r.height), discordLoading ? SettingsLanguage.Label("Opening...") : "Discord", OpenDiscord); });
            GUI.Label(new Rect(217, 777, 1050, 32), "ID  " + settings.PlayerId, small);
            LocalizedButton(new Rect(1280f, 774, 170, 40), SettingsLanguage.Label("Copy"), false);
            // The hit area is 12 px larger than the drawn Copy button on every side.
            if (Hit(new Rect(1268f, 762f, 194, 64))) settings.CopyId();
        }
        /// <summary>
        /// Closes the dropdown and tip first so they are not left open behind the support popup.
        /// </summary>
        void OpenSupport() {
            dropdown = false; help = null;
            MainSystem.ui.main.Popup.CreatePopup<SupportPopup>();
        }
        void OpenDiscord() {
            // While a request is in flight the button shows its loading text and further presses
            // start nothing.
            if (!discordLoading) StartCoroutine(RequestDiscordInvite());
        }
        /// <summary>
        /// Fetches the portal page with a 12-second timeout and looks for the first invite link in
        /// its text. If the request fails or no link matches, the default community page is opened
        /// instead. The loading flag is cleared and a URL is opened in both cases.
        /// </summary>
        IEnumerator RequestDiscordInvite() {
            discordLoading = true;
            string target = "https://game-portal.example/#community";
            using (UnityWebRequest request = UnityWebRequest.Get("https://game-portal.example/")) {
                request.timeout = 12; yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success) {
                    System.Text.RegularExpressions.Match invite = Regex.Match(request.downloadHandler.text ?? "",
                        @"https://(?:discord\.gg|discord\.com/invite)/[A-Za-z0-9_-]+",
                        RegexOptions.IgnoreCase);
                    if (invite.Success) target = invite.Value;
                }
            }
            discordLoading = false; Application.OpenURL(target);
        }
        /// <summary>
        /// The tab buttons are drawn before their hit tests so the art sits under the invisible
        /// buttons; the close area plays the cancel sound.
        /// </summary>
        void Tabs() {
            LocalizedButton(new Rect(511, 66, 320, 66), SettingsLanguage.Label("Gameplay"), tab == 0, 34);
            LocalizedButton(new Rect(858, 66, 307, 66), SettingsLanguage.Label("General"), tab == 1, 34);
            if (Hit(new Rect(511, 66, 320, 66))) { tab = 0; help = null; dropdown = false; }
            if (Hit(new Rect(858, 66, 307, 66))) { tab = 1; help = null; dropdown = false; }
            if (Hit(new Rect(1400, 40, 104, 96), true)) owner.OnCloseClick();
        }
        /// <summary>
        /// List rows are 46 tall and the list is capped at 368, so at most 8 rows show. With 12
        /// languages the content is 552 tall and the scroll limit is 184. The list opens below the
        /// field unless that would pass y 805, in which case it flips above. Its x is clamped into
        /// 185 to 1487 − width.
        /// </summary>
        void Popups(float menuScale) {
            if (dropdown) {
                int count = towerPicker ? 4 : settings.Languages.Count;
                float listHeight = Mathf.Min(368, count * 46);
                float y = dropdownRect.yMax + 3;
                if (y + listHeight > 805) y = dropdownRect.y - listHeight - 3;
                float width = Mathf.Max(towerPicker ? 340 : 260, dropdownRect.width);
                Rect popup = new Rect(Mathf.Clamp(dropdownRect.x, 185, 1487 - width), y, width, listHeight);
                dropdownBounds = popup;
                GUI.Box(popup, GUIContent.none, SettingsTheme.Drop);
                if (DirectPointer && GUI.enabled && Event.current.type == EventType.Repaint)
                    UpdateMobileDropdownScroll(menuScale, count * 46 - listHeight);
                scroll = GUI.BeginScrollView(popup, scroll, new Rect(0, 0, popup.width - 20, count * 46));
                // Inside the scroll view GUI coordinates are local, so canvas points are shifted
                // by the popup origin and the scroll. With the popup at (900, 320) and scroll y
                // 46, the canvas point (950, 350) becomes (50, 76), which is option index 1.
                mobileHitOffset = new Vector2(-popup.x + scroll.x, -popup.y + scroll.y);
                for (int i = 0; i < count; i++) {
                    string choice = towerPicker ? settings.TowerChoice(i) : settings.Languages[i].Text;
                    Rect option = new Rect(0, i * 46, popup.width - 20, 46);
                    bool selected; GUIStyle choiceStyle = new GUIStyle(menu) {
                        font = towerPicker ? menuFont : SettingsLanguage.FontForChoice(choice, menuFont) };
                    if (DirectPointer) { GUI.Box(option, choice, choiceStyle);
                        // On mobile an option is chosen only if the gesture began inside the list
                        // and the pointer is still inside it, so a drag that scrolls the list does
                        // not pick an item.
                        selected = mobileDropdownGesture && popup.Contains(MenuPoint(mobilePointer.X, mobilePointer.Y)) && Hit(option);
                    } else selected = SettingsTheme.Button(option, choice, choiceStyle);
                    if (selected) {
                        dropdown = false;
                        if (towerPicker) settings.SelectTower(i);
                        else { help = null; settings.SelectLanguage(settings.Languages[i]); }
                        // Stops the loop after a selection, since the list or language may have
                        // just changed.
                        break;
                    }
                }
                mobileHitOffset = Vector2.zero;
                // Lets the scroll view handle wheel input only on desktop; on mobile the gesture
                // sets the scroll.
                GUI.EndScrollView(!DirectPointer);
            }
            if (help != null) {
                GUIStyle tipStyle = new GUIStyle(small) { wordWrap = true };
                float width = 390;
                // The tip is 390 wide and its height follows the wrapped text plus padding,
                // clamped to 80–180. It opens below the icon unless that would pass y 815, and a
                // press inside the bubble closes it.
                float height = Mathf.Clamp(tipStyle.CalcHeight(new GUIContent(help), width - 28) + 24, 80, 180);
                float tipX = Mathf.Clamp(helpAnchor.center.x - width / 2, 185, 1487 - width);
                float tipY = helpAnchor.yMax + 10; if (tipY + height > 815) tipY = helpAnchor.y - height - 10;
                helpBounds = new Rect(tipX, tipY, width, height);
                GUI.Box(helpBounds, GUIContent.none, SettingsTheme.Drop);
                GUI.Label(new Rect(tipX + 14, tipY + 12, width - 28, height - 24),
                    help, tipStyle);
                if (Hit(helpBounds)) help = null;
            }
        }
        /// <summary>
        /// Records whether the gesture began inside the open list and the scroll at that moment,
        /// which UpdateMobileDropdownScroll drags from.
        /// </summary>
        void BeginMobilePointer(float x, float y) {
            mobilePointer.Begin(x, y); mobileSliderY = float.NaN;
            mobileDropdownGesture = dropdown && dropdownBounds.Contains(MenuPoint(x, y));
            mobileDropdownStartScroll = scroll.y; }
        void UpdateMobileDropdownScroll(float menuScale, float maxScroll) {
            if (mobileDropdownGesture)
                scroll.y = mobilePointer.ScrollY(mobileDropdownStartScroll, menuScale, maxScroll);
        }
        /// <summary>
        /// Clears all gesture state, including any slider grab and dropdown drag, and cancels the
        /// theme's own pointer input.
        /// </summary>
        void ResetMobilePointer() {
            mobilePointer.Cancel(); SettingsTheme.CancelPointerInput(); mobileFinger = -1;
            mobileSliderY = float.NaN; mobileDropdownGesture = false;
        }
        void OnApplicationFocus(bool focused) { inputResetRequested = true; ResetMobilePointer(); }
        void OnApplicationPause(bool paused) { inputResetRequested = true; ResetMobilePointer(); }
        void OnEnable() { inputResetRequested = true; ResetMobilePointer(); }
        /// <summary>
        /// Desktop only: clears a stuck GUI hot control. A left MouseDown while another control is
        /// still hot (with at most one touch), or a repaint with no button or touch held for over
        /// 0.2 s while a control is hot, counts as stale. A cancelled touch or a pending reset also
        /// triggers the clear. Popups close as well, and the stale press is used up so it does not
        /// act as a click.
        /// </summary>
        void RecoverPointerCapture() {
            Event e = Event.current;
            bool actualPointerHeld = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
            bool touchCanceled = false;
            for (int i = 0; i < Input.touchCount; i++) { TouchPhase phase = Input.GetTouch(i).phase;
                if (phase == TouchPhase.Canceled) touchCanceled = true;
                if (phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary) actualPointerHeld = true; }
            if (actualPointerHeld) lastHeldPointerTime = Time.unscaledTime;
            bool stalePress = e.type == EventType.MouseDown && e.button == 0 && GUIUtility.hotControl != 0 && Input.touchCount <= 1;
            bool staleDrag = e.type == EventType.Repaint && !actualPointerHeld && GUIUtility.hotControl != 0 &&
                Time.unscaledTime - lastHeldPointerTime > .2f;
            if (inputResetRequested || touchCanceled || stalePress || staleDrag) {
                GUIUtility.hotControl = 0; GUIUtility.keyboardControl = 0; inputResetRequested = false;
                dropdown = false; help = null; if (stalePress) e.Use();
            }
        }
        /// <summary>
        /// True while any active, unclosed alert exists, or while the top of the popup stack is not
        /// the settings popup's parent. If either popup is missing it reports not covered.
        /// </summary>
        bool Covered() {
            foreach (AlertPopup alert in FindObjectsOfType<AlertPopup>())
                if (alert.gameObject.activeInHierarchy && !alert.IsClosed) return true;
            PopupItem settingsPopup = owner != null ? owner.GetParent() : null;
            PopupItem topPopup = MainSystem.ui != null && MainSystem.ui.main != null && MainSystem.ui.main.Popup != null ?
                MainSystem.ui.main.Popup.GetPeekPopup() : null;
            return settingsPopup != null && topPopup != null && !ReferenceEquals(topPopup, settingsPopup);
        }
        /// <summary>
        /// Runs before OnGUI each frame. Mobile input is only gathered here; desktop input is
        /// handled in OnGUI by IMGUI.
        /// </summary>
        void Update() {
            bool covered = Covered();
            if (inputShield != null) inputShield.enabled = !covered;
            if (!DirectPointer) return;
            if (covered || GalacticDisplayPlugin.DisplayEditorOpen) {
                mobilePointer.Cancel(); mobileFinger = -1;
                mobileSliderY = float.NaN; mobileDropdownGesture = false;
                return; }
            // Once no gesture is held, a tap left unclaimed by the previous OnGUI passes is
            // dropped so it cannot fire later.
            if (!mobilePointer.Held) { mobileSliderY = float.NaN; mobilePointer.ConsumeTap(); }
            if (Input.touchCount > 0) {
                // Tracks only one finger: a Began touch is taken up only when no finger is tracked
                // or it reuses the tracked id, and every other finger is ignored.
                for (int i = 0; i < Input.touchCount; i++) { Touch touch = Input.GetTouch(i);
                    if (touch.phase == TouchPhase.Began && (mobileFinger < 0 || touch.fingerId == mobileFinger)) {
                        mobileFinger = touch.fingerId; BeginMobilePointer(touch.position.x, touch.position.y); }
                    if (touch.fingerId != mobileFinger) continue;
                    if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) mobilePointer.Move(touch.position.x, touch.position.y);
                    if (touch.phase == TouchPhase.Ended) { mobilePointer.End(touch.position.x, touch.position.y); mobileFinger = -1; }
                    if (touch.phase == TouchPhase.Canceled) ResetMobilePointer(); }
                return; }
            // A tracked finger with no touches left means its End was never seen, so the gesture
            // is reset.
            if (mobileFinger >= 0) { ResetMobilePointer(); return; }
            // With no touches, the left mouse button drives the same gesture path.
            Vector2 mouse = Input.mousePosition;
            if (Input.GetMouseButtonDown(0)) BeginMobilePointer(mouse.x, mouse.y);
            else if (Input.GetMouseButtonUp(0)) mobilePointer.End(mouse.x, mouse.y);
            else if (Input.GetMouseButton(0) && mobilePointer.Held) mobilePointer.Move(mouse.x, mouse.y);
        }
        /// <summary>
        /// Draw order matters: recover pointer capture, check cover, set styles and the canvas
        /// matrix, close popups on an outside press, draw the tab with input blocked under popups,
        /// then the tab bar, then popups or the warning on top. The keymap window is drawn last,
        /// after the matrix is restored.
        /// </summary>
        void OnGUI() {
            if (owner == null || owner.IsClosed || SettingsTheme.ConceptArt == null) return;
            if (!DirectPointer && !GalacticDisplayPlugin.DisplayEditorOpen) RecoverPointerCapture();
            if (Covered()) return;
            Ready(); Font gameFont = SettingsTheme.Blue.font ?? GUI.skin.font; menuFont = SettingsLanguage.FontForMenu(gameFont);
            small.font = center.font = menu.font = label.font = menuFont;
            Color oldColor = GUI.color; GUI.color = Color.white; int oldDepth = GUI.depth; GUI.depth = 10;
            Matrix4x4 old = GUI.matrix; Rect viewport = GalacticDisplayPlugin.SettingsViewport;
            float scale = Mathf.Max(.001f, Mathf.Min(viewport.width / 1672f, viewport.height / 941f));
            Vector3 origin = new Vector3(viewport.x + (viewport.width - 1672 * scale) / 2f,
                Screen.height - viewport.yMax + (viewport.height - 941 * scale) / 2f, 0);
            GUI.matrix = Matrix4x4.TRS(origin, Quaternion.identity, Vector3.one * scale);
            // Applies the same conversion as MenuPoint, using the first touch when there is one.
            Vector2 pointer = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            pointer = new Vector2((pointer.x - origin.x) / scale, (Screen.height - pointer.y - origin.y) / scale);
            bool pressed = Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
            if (dropdown && pressed && !dropdownRect.Contains(pointer) && !dropdownBounds.Contains(pointer)) dropdown = false;
            if (help != null && pressed && !helpAnchor.Contains(pointer) && !helpBounds.Contains(pointer)) help = null;
            bool enabled = GUI.enabled; GUI.enabled = !GalacticDisplayPlugin.DisplayEditorOpen;
            bool mobilePopup = DirectPointer && mobileDropdownGesture && (mobilePointer.Held || mobilePointer.TapPending);
            bool popupVisible = (dropdown && (dropdownBounds.Contains(pointer) | mobilePopup)) ||
                (help != null && helpBounds.Contains(pointer));
            // Blocks the tab's controls while the pointer is over an open popup, while a mobile
            // gesture is driving the dropdown, or while the warning is open.
            popupBlocksInput = popupVisible || customHudWarning;
            if (tab == 0) Gameplay(); else General(); Tabs();
            // Cleared before Popups so the popups' own controls accept input.
            popupBlocksInput = false;
            GUI.enabled = !GalacticDisplayPlugin.DisplayEditorOpen;
            if (!customHudWarning) Popups(scale);
            if (customHudWarning) DrawCustomHudWarning();
            GUI.enabled = enabled;
            GUI.matrix = old; GUI.depth = oldDepth; GUI.color = oldColor;
            PcKeymapWindow.DrawActive();
        }
        /// <summary>
        /// Closes the dropdown and tip, shows the warning, and takes a back-button lock that
        /// CloseCustomHudWarning releases.
        /// </summary>
        void OpenCustomHudWarning() {
            dropdown = false; help = null; customHudWarning = true; hudWarningScope = BackButtonScope.Lock(); hudWarningLocked = true;
        }
        void CloseCustomHudWarning() {
            customHudWarning = false; if (hudWarningLocked) { hudWarningScope.Dispose(); hudWarningLocked = false; }
        }
        /// <summary>
        /// Escape, the close area and Cancel all dismiss the warning. Live Editor closes it, along
        /// with the settings popup, only when the live editor actually starts; otherwise the
        /// warning stays open. The full-canvas dim is drawn before the panel.
        /// </summary>
        void DrawCustomHudWarning() {
            Event e = Event.current;
            if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape) { e.Use(); SettingsTheme.Click(true); CloseCustomHudWarning(); return; }
            Rect panel = new Rect(401, 251, 870, 440);
            SettingsTheme.Fill(new Rect(0, 0, 1672, 941), new Color(0, 0, 0, .6f));
            SettingsTheme.ConceptFrame(panel, false, false);
            GUI.Label(new Rect(433, 272, 806, 58), SettingsLanguage.Label("Experimental feature"),
                new GUIStyle(SettingsTheme.Title) { font = menuFont, fontSize = 35 });
            GUI.Label(new Rect(433, 348, 806, 200),
                SettingsLanguage.Label("HUD warning",
                    "Custom HUD is an experimental feature still in testing. Use at your own risk.\n\nTest your Custom HUD in a training match. Live Editor starts Easy AI training, then pauses the match and opens the live HUD editor."),
                new GUIStyle(label) { fontSize = 27, wordWrap = true });
            if (Hit(SettingsTheme.DialogCloseArea(panel), true) || HitWarning(new Rect(433, 601, 380, 58), SettingsLanguage.Label("Cancel"), false)) CloseCustomHudWarning();
            else if (HitWarning(new Rect(837, 601, 402, 58), SettingsLanguage.Label("Live Editor"), true) &&
                     GalacticHUDPlugin.BeginSettingsLiveEditor()) {
                CloseCustomHudWarning(); owner.OnCloseClick(); }
        }
        /// <summary>
        /// The primary button plays the normal click sound and the other button plays the cancel
        /// sound.
        /// </summary>
        bool HitWarning(Rect r, string text, bool primary) { LocalizedButton(r,text,primary); return Hit(r, !primary); }
        /// <summary>
        /// Releases a back-button lock still held by an open warning and frees the health preview's
        /// rendered resources.
        /// </summary>
        void OnDestroy() { CloseCustomHudWarning(); NativeHealthPreview.ReleaseRendered(); }
    }
}
