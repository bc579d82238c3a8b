/*
 * Builds and draws the scaled toolbar for the HUD editor. The toolbar art is loaded once, from a
 * StreamingAssets file or a Resources fallback. Pixels outside a few chamfered panel shapes are
 * masked out, and the masked pixels feed the derived selector, arrow and disabled-tool textures.
 * Each frame, DrawConceptToolbar fits the art to the edit viewport and draws it under a GUI
 * matrix, so every later rect is in art pixel units. It then overlays the tip text, the selected
 * item's name and position, the Hide/Show state and invisible tool buttons. DrawSelectorArrow
 * reads conceptArrow, so LoadConceptSkin must have run first; DrawConceptToolbar calls it before
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace GalacticHUD
{
    [DefaultExecutionOrder(-32000)]
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        Texture2D nativeCameraGlyphs;
        Texture2D conceptSkin;
        Texture2D conceptSelector;
        Texture2D conceptArrow;
        Texture2D conceptArrowLeft;
        Texture2D conceptArrowRight;
        /// <summary>
        /// Masked copy of the toolbar art's pixels in Texture2D bottom-up row order. It is kept
        /// because the uploaded skin texture is made unreadable.
        /// </summary>
        Color32[] conceptSkinPixels;
        Texture2D[] conceptStateArt;
        Texture2D[] conceptDisabledTools;
        Texture2D[] conceptDisabledStates;
        bool conceptPositioned;
        Vector2 conceptPlacedOrigin;
        int conceptPlacementWidth;
        int conceptPlacementHeight;
        Font conceptFont;
        bool conceptMenuOpen;
        int conceptMenuPage;
        Rect conceptMenuRect;
        /// <summary>
        /// Set on every DrawConceptToolbar call: the screen-space top-left corner where the
        /// 1670x941 art starts, and its uniform scale.
        /// </summary>
        Vector2 conceptOrigin;
        float conceptScale;
        Color32[] conceptShowPixels;
        ConfigEntry<bool> autoCameraConfig, lockedCameraConfig, autoZoomConfig;
        ConfigEntry<int> zoomModeConfig;
        bool autoCamera, lockedCamera, autoZoom;
        bool priorFollow, havePriorCamera;
        int desiredZoom, priorZoom, checkedCamera;

        MinimapHandler overriddenZoomMap;

        HudConfig Config;
        static GalacticHUDPlugin instance;
        InGamePausePopup trainingPause;
        BackButtonScope backScope;
        bool backLocked;
        Vector2 inspectorScroll, elementScroll;
        GUISkin integratedSkin;
        Dictionary<string, string> savedDraft;
        float liveStartX, liveStartY;
        bool drawerOpen, drawerLeft, independentResize, childrenList, preciseMove;
        int drawerTab, itemPage, pointerKind, resizeCorner;
        Rect toolbarRect, drawerRect, dragInitial;
        Vector2 pointerStart, panelOffset;
        bool panelMoved;
        float startScaleX, startScaleY;
        GUIStyle liveLabel, liveNote;
        ConfigEntry<bool> circularEnergySetting, circularPlacementSetting;
        Color[] ringBaseArt;
        float[] ringProgress;
        int energyTextureBuilds;
        int lastRingImportant;
        float nextRingTextureUpdate;
        Texture2D[] meterGlintFrames;
        Texture2D[] boltGlintFrames;
        Texture2D ringGlow;
        GUIStyle ringNumberStyle;
        UIWidget[] ringWidgets;
        Renderer[] ringRendererCache;
        RegenGauageSystem cachedEnergyGauge;
        Transform cachedEnergyPower;
        bool ringActive;
        int ringCount;
        Rect ringRect;
        Transform ringPower;
        Texture2D ringTexture;
        Texture2D boltTexture;
        Color32[] approvedRingArt;
        Color32[] ringArtPixels;
        const int ApprovedArtSize = 1376;
        const int ApprovedArtHeight = 1143;
        const int ApprovedRingOriginX = 440;
        const int ApprovedRingOriginY = 282;
        const int ApprovedRingDiameter = 600;
        float ringFullElapsed, ringFill, ringRegen, ringCost, ringMaxPulse, ringBonusPulse;
        UILabel ringLabel;
        GameObject nativeStop;
        SingleModeGame nativeStopGame;
        bool defaultConfirmation;
        bool stopDefaultsRebuilt;
        int stopCreateAfterFrame;
        static Texture2D stopButtonArt;
        bool hudPassRun, hudPassNeeded;
        SingleModeGame scanBattle;
        float nextSlowScan;
        int scanLinked;
        int packedWidth, packedHeight;
        bool editorLayoutDirty;
        Texture2D rotatePicture, eyePicture, hiddenEyePicture;
        const float RefWidth = 2048f;
        const float RefHeight = 1151f;
        const int WindowId = 907581;
        int _selectedTrayChild;
        bool _trayChildDragging;
        bool _trayQuickTab;
        UISprite _backdropOriginalSprite;
        UISprite _backdropVisualSprite;
        float _backdropOriginalAlpha;
        ConfigEntry<bool> _energyHorizontalLockSetting;
        bool _energyHorizontalLock;
        ConfigEntry<bool> _liveEnabledConfig;
        bool _liveEnabled;
        bool _open;
        HudPart _dragging;
        Vector2 _dragAt, _partScroll, _settingsScroll;
        int _selected;
        int _lastWidth, _lastHeight;
        float _nextLookup;
        int _scanUGUI, _scanNGUI;
        string _imagePath;
        Rect _window;
        GUISkin _fagmeSkin;
        Texture2D _fagmeWindowTexture, _fagmePanelTexture, _fagmeButtonTexture, _fagmeButtonHover;
        bool _hudShieldActive, _hudInputWarningLogged, _hudShieldReported, _hudAuxiliaryTypesInspected;
        MonoBehaviour _hudCursorOwner;
        FieldInfo _hudCursorTextureField, _hudCursorHotspotField, _hudCursorEnabledField, _hudCursorFaultField;
        PropertyInfo _hudCursorEnabledValue;
        bool _hudCursorErrorLogged;
        Texture2D _image;
        string _presetDirectory;
        bool _confirmResetAll;
        ConfigEntry<bool> _zoomMigrated;
        float _nextLiveBoundsUpdate;
        const float RefMapAllyX = 95f;
        const float RefMapAllyY = 259f;
        const float RefMapEnemyX = 328f;
        const float RefMapEnemyY = 75f;
        bool _numericDirty;
        ConfigEntry<bool> _looseAbilitySetting;
        ConfigEntry<float> _looseAbilityXSetting, _looseAbilityYSetting, _looseAbilityScaleSetting;
        bool _looseAbility;
        float _looseAbilityX, _looseAbilityY;
        bool _dragLooseAbility;
        ConfigEntry<float> _minimapAngleSetting;
        float _minimapAngleTrim;
        const float MinimapNeutralAngleDeg = 21.7f;
        ConfigEntry<bool> _minimapAngleNeutralMigrated;
        ConfigEntry<float> _cardVerticalSpacingSetting, _scoreVerticalSpacingSetting;
        ConfigEntry<string> _learnedNameButtonPath;
        bool _captureNameButton;
        int _capturePending;
        Vector3 _captureMousePoint;
        GameObject _captureClickSnapshot;
        FieldInfo _nguiPressField, _nguiClickField;
        Delegate _nguiPressHook, _nguiClickHook;
        float _nextTimerFxAudit;
        int _timerFxAuditSamples;
        const float SettingsTrainingTimeout = 120f;
        SettingsTrainingRequest settingsTrainingPending, settingsTrainingTransition;
        int toolbarMode;
        bool toolbarExact;
        int toolbarCell;
        const string ExperimentalHudWarning = "Custom HUD is an experimental feature still in testing. Use at your own risk.";
        bool experimentalEntryWarning, experimentalExitWarning, experimentalExitSave;

        /// <summary>
        /// Tests a point against a rect whose four corners are cut off diagonally. Each sum is the
        /// Manhattan distance from one corner and must reach cut. With a rect at 0,0 and cut 31,
        /// point (10,10) gives 20 and is excluded, while (20,20) gives 40 and is kept.
        /// </summary>
        static bool ChamferContains(float x, float y, Rect rect, float cut) {
            float left = x - rect.x, top = y - rect.y;
            return rect.Contains(new Vector2(x, y)) && left + top >= cut &&
                rect.width - left + top >= cut && left + rect.height - top >= cut &&
                rect.width - left + rect.height - top >= cut;
        }
        /// <summary>
        /// Takes top-down image coordinates and keeps three chamfered panels plus two small
        /// rectangles; every other pixel is cleared by LoadConceptSkin.
        /// </summary>
        static bool ConceptSkinPixel(int x, int y) {
            bool keep = ChamferContains(x, y, new Rect(170, 37, 1334, 219), 31) ||
                ChamferContains(x, y, new Rect(180, 277, 880, 136), 24) ||
                ChamferContains(x, y, new Rect(1089, 290, 411, 96), 18);
            if (!keep && new Rect(1428f, 248f, 16f, 50f).Contains(new Vector2(x, y)))
                keep = true;
            if (!keep && new Rect(1052f, 326f, 43f, 20f).Contains(new Vector2(x, y)))
                keep = true;
            return keep;
        }
        Texture2D LoadConceptSkin() {
            // Built lazily once, then returned from cache on every later call.
            if (conceptSkin != null) return conceptSkin;
            byte[] data = null;
            // A file under StreamingAssets takes precedence over the bundled Resources TextAsset.
            string path = Path.Combine(Application.streamingAssetsPath, "CustomHUD", "approved-toolbar.png");
            if (File.Exists(path)) data = File.ReadAllBytes(path);
            else {
                TextAsset source = Resources.Load<TextAsset>("CustomHUD/ToolbarSkin");
                if (source != null) data = source.bytes;
            }
            // With neither source present this throws, and the exception reaches every caller,
            // including each frame's DrawConceptToolbar.
            if (data == null) throw new InvalidOperationException("Approved HUD toolbar artwork is missing");
            // LoadImage replaces the 2x2 placeholder size with the decoded image's size.
            Texture2D skin = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            if (!skin.LoadImage(data))
                throw new InvalidOperationException("Approved HUD toolbar image could not load");
            // GetPixels32 returns rows bottom-up, so y is flipped before the top-down mask test;
            // rejected pixels become default, that is, fully transparent.
            var pixels = skin.GetPixels32();
            for (int y = 0; y < skin.height; y++)
                for (int x = 0; x < skin.width; x++)
                    if (!ConceptSkinPixel(x, skin.height - 1 - y))
                        pixels[y * skin.width + x] = default;
            conceptSkinPixels = pixels;
            // The selector is sampled from the already-masked pixels. Its top-left sample
            // (1092,293) lies 3+3=6 from the third panel's corner, below that panel's cut of 18,
            // so the selector's chamfered corners come out transparent.
            BuildConceptSelector(pixels, skin.width, skin.height);
            // Disabled tools are ordinary art crops without redundant lettering.
            conceptDisabledTools = new Texture2D[7];
            // Crops seven tool images from the masked art. ConceptToolArtRect gives a top-down
            // source rect, and each source row y is read from skin row height-1-source.y-y so the
            // crop ends up bottom-up.
            for (int def = 0; def < 7; def++) {
                Rect source = ConceptToolArtRect(def);
                int tw = (int)source.width, th = (int)source.height;
                Color32[] bottomUp = new Color32[tw * th];
                for (int y = 0; y < th; y++)
                    for (int x = 0; x < tw; x++)
                        bottomUp[(th - 1 - y) * tw + x] = pixels[(skin.height - 1 - (int)source.y - y) * skin.width + (int)source.x + x];
                conceptDisabledTools[def] = MakeDisabledArt(bottomUp, tw, th, source);
            }
            // Writes the masked pixels back. Apply with makeNoLongerReadable true releases the CPU
            // copy, so any later pixel reads must use conceptSkinPixels.
            skin.SetPixels32(pixels);
            skin.Apply(false, true);
            skin.filterMode = FilterMode.Point;
            skin.wrapMode = TextureWrapMode.Clamp;
            // HideAndDontSave keeps the texture through scene loads; Unity will not unload it
            // automatically.
            skin.hideFlags = HideFlags.HideAndDontSave;
            conceptSkin = skin;
            return skin;
        }
        /// <summary>
        /// Draws a top-down pixel region of the skin into target. The v coordinate is flipped as
        /// 1-(y+height)/skinHeight, and a thin source strip stretched over a wide target paints
        /// over baked lettering.
        /// </summary>
        void ConceptPatch(Rect target, Rect source) {
            Texture2D skin = LoadConceptSkin();
            GUI.DrawTextureWithTexCoords(target, skin, new Rect(source.x / skin.width, 1f - (source.y + source.height) / skin.height, source.width / skin.width, source.height / skin.height), true);
        }
        // Cache one GUIContent per unique label so labels drawn every frame
        // do not allocate a new GUIContent each time.
        static GUIContent HudLabelContent(string text) {
            // Null maps to the empty string, so both share one cached entry; entries are only ever
            // added here.
            GUIContent content;
            string key = text ?? "";
            if (!hudLabelContents.TryGetValue(key, out content)) {
                content = new GUIContent(key);
                hudLabelContents[key] = content;
            }
            return content;
        }
        static void StableHudLabel(Rect rect, string text, GUIStyle style) { GUI.Label(rect, HudLabelContent(text), style); }
        static void StableHudLabel(Rect rect, string text) { GUI.Label(rect, HudLabelContent(text)); }
        /// <summary>
        /// The font is created once. Mobile loads a Resources font; other platforms create an OS
        /// font at the first requested size. Each call returns a new style, so callers can shrink
        /// its fontSize without affecting others.
        /// </summary>
        GUIStyle ConceptText(int size, TextAnchor alignment = TextAnchor.MiddleLeft) {
            if (conceptFont == null) conceptFont = Application.isMobilePlatform ?
                Resources.Load<Font>("CustomHUD/EditorFont") :
                Font.CreateDynamicFontFromOSFont("Consolas", size);
            GUIStyle style = new GUIStyle(GalacticDisplay.SettingsTheme.Label) { font = conceptFont != null ? conceptFont : GalacticDisplay.SettingsTheme.Label.font, fontSize = size, alignment = alignment, wordWrap = false, clipping = TextClipping.Clip };
            style.normal.textColor = new Color(.83f, .97f, 1f, 1f);
            return style;
        }
        /// <summary>
        /// While pointerKind is 1 or 2 the whole toolbar is drawn at 18% alpha, otherwise opaque.
        /// </summary>
        float ConceptWindowOpacity() {
            bool pointerFeedback = pointerKind == 1 || pointerKind == 2;
            return pointerFeedback ? 0.18f : 1f;
        }
        void SetConceptTip(string title, string text) { conceptTipTitle = title; conceptTipText = text; }
        /// <summary>
        /// Crops a 404x89 region starting at (1092,293) from the top-down art. Inside an 18-pixel
        /// side margin and a 13-pixel top and bottom margin, each pixel is replaced by a horizontal
        /// blend between that row's colours at columns 1114 and 1407. For example, x=18 gives
        /// weight 0, the pure column-1114 colour.
        /// </summary>
        void BuildConceptSelector(Color32[] original, int width, int height) {
            const int dropdownW = 404, dropdownH = 89;
            const int sourceLeft = 1092, sourceTop = 293;
            Color32[] pixels = new Color32[dropdownW * dropdownH];
            // Sample the measured browser column for each row. Its cap, border,
            // divider and glow are constant only down the right edge of the
            // standalone swatch; the normal/alert tint moves with the row.
            for (int y = 0; y < dropdownH; y++)
                for (int x = 0; x < dropdownW; x++) {
                    int sourceX = sourceLeft + x, sourceY = sourceTop + y;
                    Color32 value = original[(height - 1 - sourceY) * width + sourceX];
                    bool innerField = x >= 18 && x < dropdownW - 18 && y >= 13 && y < dropdownH - 13;
                    if (innerField) {
                        Color32 normal = original[(height - 1 - sourceY) * width + 1114];
                        Color32 alert = original[(height - 1 - sourceY) * width + 1407];
                        float field = (float)(x - 18) / (dropdownW - 36);
                        value = (Color32)Color.Lerp(normal, alert, field);
                    }
                    // Rows are stored flipped so the texture is bottom-up as SetPixels32 expects.
                    pixels[(dropdownH - 1 - y) * dropdownW + x] = value;
                }
            conceptSelector = new Texture2D(dropdownW, dropdownH, TextureFormat.RGBA32, false);
            conceptSelector.SetPixels32(pixels);
            conceptSelector.Apply(false, true);
            // Point filtering keeps pixel edges hard when the GUI matrix scales the toolbar.
            conceptSelector.filterMode = FilterMode.Point;
            conceptSelector.wrapMode = TextureWrapMode.Clamp;
            conceptSelector.hideFlags = HideFlags.HideAndDontSave;
            // The subtle upward cue is in the original right header. Keying on
            // its measured chroma keeps the grey/cap panel colours as alpha 0.
            const int markW = 35, markH = 22;
            const int markLeft = 1437, markTop = 327;
            Color32[] glyph = new Color32[markW * markH];
            for (int y = 0; y < markH; y++)
                for (int x = 0; x < markW; x++) {
                    Color32 p = original[(height - 1 - markTop - y) * width + markLeft + x];
                    // Alpha is keyed from colour. r=60,g=130,b=100 gives (130-60-10)/40=1.5,
                    // clamped to 1, so alpha is 255; r=100,g=125,b=130 gives 0.375, so alpha is
                    // 95. Pixels failing the g and b test get alpha 0.
                    float strength = p.g > 120 && p.b > p.r + 20 ? Mathf.Clamp01((p.g - p.r - 10f) / 40f) : 0f;
                    p.a = (byte)(255 * strength);
                    glyph[(markH - 1 - y) * markW + x] = p;
                }
            conceptArrow = new Texture2D(markW, markH, TextureFormat.RGBA32, false);
            conceptArrow.SetPixels32(glyph);
            // Unlike the other textures, this one stays readable because DrawSelectorArrow later
            // calls GetPixels32 on it.
            conceptArrow.Apply(false, false);
            conceptArrow.filterMode = FilterMode.Point;
            conceptArrow.hideFlags = HideFlags.HideAndDontSave;
        }
        void DrawSelectorArrow(Rect target, bool left) {
            // The two 22x35 side arrows are built on the first call only. Source pixel (x,y) of
            // the 35x22 glyph goes to row x, column 21-y in one texture and to row 34-x, column y
            // in the other, giving opposite quarter turns.
            if (conceptArrowLeft == null) {
                // The two side cues are 90-degree rotations of the header glyph.
                Color32[] pixels = conceptArrow.GetPixels32();
                Color32[] lower = new Color32[22 * 35], upper = new Color32[22 * 35];
                for (int y = 0; y < 22; y++)
                    for (int x = 0; x < 35; x++) {
                        Color32 source = pixels[y * 35 + x];
                        lower[x * 22 + (21 - y)] = source;
                        upper[(34 - x) * 22 + y] = source;
                    }
                conceptArrowLeft = new Texture2D(22, 35, TextureFormat.RGBA32, false);
                conceptArrowLeft.SetPixels32(lower);
                conceptArrowLeft.Apply(false, true);
                conceptArrowRight = new Texture2D(22, 35, TextureFormat.RGBA32, false);
                conceptArrowRight.SetPixels32(upper);
                conceptArrowRight.Apply(false, true);
            }
            // Drawn into a 26x42 rect centred on target, so the 22x35 art is stretched slightly.
            GUI.DrawTexture(new Rect(target.center.x - 13f, target.center.y - 21f, 26f, 42f), left ? conceptArrowLeft : conceptArrowRight);
        }
        string SelectedHudDescription() {
            // Item ids without a description fall back to the part's Label.
            switch (Selected.Id) {
                case "Minimap": return "Battlefield and unit positions.";
                case "MinimapZoom": return "Controls minimap zoom.";
                case "Score": return "Objectives, time and death timers.";
                case "Command": return "Controls leader follow or free camera.";
                case "Emotes": return "Opens your emote picker.";
                case "Stop": return "Ground order at the leader's feet.";
                case "QuickCommand": return "Opens player and leader info.";
                case "LeaderPortrait": return "Your passive ability display.";
                case "CardTrayGroup": return "Cards, ability and energy meter.";
                case "EnergyBoost": return "Double-energy indicator.";
                case "CircularEnergy": return "Independent circular energy meter.";
                default: return Selected.Label;
            }
        }
        string ConceptSelectionPosition() {
            int count = ConceptItemCount();
            // Shows a 1-based slot over the item count, or "0/10" when there are no items. Max(0,
            // ...) makes a negative slot display as 1.
            return count == 0 ? "0/10" : Mathf.Max(0, ConceptPartSlot(_selected)) + 1 + "/" + count;
        }
        void CycleConceptItem(int direction) {
            // With no items this returns without changing anything. Otherwise it closes the menu,
            // the children list and the quick tab before moving the selection.
            int count = ConceptItemCount(); if (count == 0) return;
            conceptMenuOpen = false; childrenList = false; _trayQuickTab = false;
            NormalizeConceptSelection();
            // Wraps around in both directions: with 5 items, slot 0 and direction -1 gives
            // (0-1+5)%5 = 4.
            SelectPart(ConceptPartIndex((ConceptPartSlot(_selected) + direction + count) % count));
            SetConceptTip(ConceptSelection() + ": " + SelectedHudDescription(), "Drag anywhere to move; drag corners to scale.");
        }
        string ConceptSelection() {
            // A selected child's label takes precedence over the parent's display name.
            if (SelectedChild != null) return SelectedChild.Label;
            switch (Selected.Id) {
                case "Emotes": return "EMOTES"; case "CardTrayGroup": return "CARD TRAY"; case "Score": return "SCOREBOARD"; case "FriendlyRespawn": return "ALLY TIMERS"; case "EnemyRespawn": return "ENEMY TIMERS"; case "QuickCommand": return "PLAYER INFO"; case "LeaderPortrait": return "PASSIVE"; case "MinimapZoom": return "ZOOM BUTTON"; case "Command": return "CAMERA BUTTON"; case "EnergyBoost": return "DOUBLE ENERGY"; case "CircularEnergy": return "CIRCULAR ENERGY"; default: return Selected.Label.ToUpperInvariant();
            }
        }
        void DrawConceptToolbar() {
            NormalizeConceptSelection();
            LoadConceptSkin();
            Rect viewport = HudEditViewport();
            // Fits the 1670x941 art inside the viewport; a 1920x1080 viewport gives min(1.1497,
            // 1.1477) = 1.1477.
            float scale = Mathf.Min(viewport.width / 1670f, viewport.height / 941f);
            conceptScale = scale;
            // Bottom-center the editable HUD in the usable capture area.
            conceptOrigin = new Vector2(viewport.x + (viewport.width - 1670f * scale) * .5f,
                Screen.height - viewport.yMax + (viewport.height - 376f * scale) * .5f - 37f * scale);
            PositionConceptController(viewport, scale);
            // Screen-space bounds of the same panel band, recomputed from the new origin and
            // scale.
            toolbarRect = new Rect(conceptOrigin.x + 170f * scale, conceptOrigin.y + 37f * scale, 1334f * scale, 376f * scale);
            Matrix4x4 matrix = GUI.matrix;
            Color oldColor = GUI.color;
            bool pointerFeedback = pointerKind == 1 || pointerKind == 2;
            GUI.color = new Color(oldColor.r, oldColor.g, oldColor.b,
                oldColor.a * ConceptWindowOpacity());
            bool oldEnabled = GUI.enabled;
            // From here on, every rect is in unscaled art pixels; the saved matrix, colour and
            // enabled state are restored on both exit paths.
            GUI.matrix = Matrix4x4.TRS(new Vector3(conceptOrigin.x, conceptOrigin.y, 0f), Quaternion.identity, Vector3.one * scale);
            // Controls are disabled while a default confirmation is pending or during pointer
            // feedback.
            GUI.enabled = oldEnabled && !defaultConfirmation && !pointerFeedback;
            drawerOpen = false;
            GUI.DrawTexture(new Rect(0f, 0f, 1670f, 941f), conceptSkin);
            // Replace the source's State BTN A/B captions with the reference's
            // single Hide/Show concept states.
            if (!SelectionHidden) {
                LoadConceptStates();
                // The Hide/Show button shows state art 5 when the part is Faded and art 4
                // otherwise; Faded also gets a TRANSPARENT caption on button 2.
                GUI.DrawTexture(conceptShowRect, Selected.Visibility == Vis.Faded ? conceptStateArt[5] : conceptStateArt[4]);
                if (Selected.Visibility == Vis.Faded) ConceptStateCaption(conceptButtons[2], "TRANSPARENT");
            }
            DrawConceptToggleStates();
            // The tip area is repainted unless the exact ROTATE tip is active, in which case the
            // art underneath shows unchanged.
            if (conceptTipTitle != "ROTATE" || conceptTipText != "Cycle horizontal / vertical layout.") {
            // Stretches a 4-pixel column of background over the caption area to blank it before
            // the text is drawn.
            ConceptPatch(new Rect(223f, 297f, 832f - 186f, 90f), new Rect(868, 299, 4, 87));
            // The title shrinks one point at a time, from 38 down to a floor of 18, until it fits
            // 630 units; a title still too wide at 18 is clipped.
            GUIStyle toolTitle = ConceptText(38); while (toolTitle.fontSize > 18 && toolTitle.CalcSize(new GUIContent(conceptTipTitle)).x > 630f) toolTitle.fontSize--;
            StableHudLabel(new Rect(231f, 295f, 630f, 44f), conceptTipTitle, toolTitle);
            GUIStyle toolText = ConceptText(30); while (toolText.fontSize > 20 && toolText.CalcSize(new GUIContent(conceptTipText)).x > 730f) toolText.fontSize--;
            StableHudLabel(new Rect(231f, 341f, 730f, 46f), conceptTipText, toolText);
            }
            GUI.DrawTexture(conceptDropdown, conceptSelector); DrawSelectorArrow(new Rect(1108f, 307f, 70f, 62f), true); DrawSelectorArrow(new Rect(1412f, 307f, 70f, 62f), false);
            GUIStyle selected = ConceptText(29, TextAnchor.MiddleCenter);
            while (selected.fontSize > 20 && selected.CalcSize(new GUIContent(ConceptSelection())).x > 218f) selected.fontSize--;
            StableHudLabel(new Rect(1182f, 300f, 226f, 43f), ConceptSelection(), selected);
            StableHudLabel(new Rect(1182f, 343f, 226f, 27f), ConceptSelectionPosition(), ConceptText(22, TextAnchor.MiddleCenter));
            // Each tool is enabled only if both the outer state and CanUseConceptTool allow it;
            // disabled tools get their greyed crop drawn first.
            for (int i = 0; i < conceptButtons.Length; i++) {
                bool oldToolEnabled = GUI.enabled; bool availability = CanUseConceptTool(i);
                GUI.enabled = oldToolEnabled && availability;
                if (!GUI.enabled) DrawConceptDisabledTool(i);
                // The outer enabled state is restored before running the tool. If the tool closed
                // the editor, the GUI state is restored and drawing stops at once, so nothing else
                // is drawn under the scaled matrix.
                if (GalacticDisplay.SettingsTheme.Button(conceptButtons[i], "", GUIStyle.none, false)) { GUI.enabled = oldToolEnabled; UseConceptTool(i); if (!_open) { GUI.matrix = matrix; GUI.enabled = oldEnabled; GUI.color = oldColor; return; } }
                GUI.enabled = oldToolEnabled;
            }
            // Invisible buttons over the selector's two arrow ends step the selection backwards
            // and forwards.
            if (GalacticDisplay.SettingsTheme.Button(new Rect(1092f, 293f, 90f, 89f), "", GUIStyle.none, false)) { GalacticDisplay.SettingsTheme.Click(false); CycleConceptItem(-1); }
            if (GalacticDisplay.SettingsTheme.Button(new Rect(1406f, 293f, 90f, 89f), "", GUIStyle.none, false)) { GalacticDisplay.SettingsTheme.Click(false); CycleConceptItem(1); }
            GUI.matrix = matrix; GUI.enabled = oldEnabled; GUI.color = oldColor;
        }
        void ConceptStateCaption(Rect button, string text) {
            // The caption sits at a fixed art y of 183, inset 3 units from each side of the
            // button.
            Rect label = new Rect(button.x + 3f, 183f, button.width - 6f, 39f);
            // Clear the baked full-pill caption before drawing the concept's
            // own caption over the source art.
            ConceptPatch(new Rect(button.x + 9f, 184f, button.width - 18f, 36f), new Rect(button.xMax - 13f, 184f, 3f, 36));
            GUIStyle caption = new GUIStyle(GalacticDisplay.SettingsTheme.Label) { fontSize = 30, alignment = TextAnchor.MiddleCenter, wordWrap = false };
            while (caption.fontSize > 16 && caption.CalcSize(new GUIContent(text)).x > label.width - 4f) caption.fontSize--;
            caption.normal.textColor = Color.white;
            StableHudLabel(label, text, caption);
        }
        /// <summary>
        /// Uses the same lookup order as the toolbar skin: the StreamingAssets file first, then the
        /// Resources TextAsset. It throws when data is missing or cannot decode, and returns an
        /// uncached, still-readable texture that the caller owns.
        /// </summary>
        Texture2D LoadConceptStateSource(string filename, string resource) {
            byte[] data = null;
            string path = Path.Combine(Application.streamingAssetsPath, "CustomHUD", filename);
            if (File.Exists(path)) data = File.ReadAllBytes(path);
            else { TextAsset asset = Resources.Load<TextAsset>("CustomHUD/" + resource); if (asset != null) data = asset.bytes; }
            if (data == null) throw new InvalidOperationException("Matching HUD toggle state art is missing: " + filename);
            Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            if (!texture.LoadImage(data)) throw new InvalidOperationException("Invalid matching HUD toggle artwork");
            return texture;
        }
    }
}
