/*
 * Runs the in-game live HUD editor that is opened from a training pause popup. OpenFromTraining
 * first shows an entry warning. EnterTrainingEditor snapshots the config, puts it in draft mode
 * and resets the editor state. UpdateIntegratedEditor handles mouse input each frame,
 * DrawIntegratedEditor draws the IMGUI overlay, and FinishIntegrated either commits the draft or
 * restores every live change plus the snapshot. A single persistent instance holds the shared
 * state: _open, the warning flags, trainingPause, and the back-button lock. Presets carry the live
 * control and visibility state as tab-separated rows, written by SaveLivePresetSettings and
 * checked or applied by ReadLivePresetSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Draws the gameplay-state controls for the selected button. When the selection is
        /// "MinimapZoom" they edit autoZoom and desiredZoom; otherwise they edit autoCamera and
        /// lockedCamera. Every toggle writes its config entry at once, so the change persists
        /// without a separate save.
        /// </summary>
        private void DrawControlOptions(float y)
        {
            bool zoom = Selected.Id == "MinimapZoom";
            if (Wide(y, zoom ? autoZoom ? "Auto-set + lock zoom: ON" : "Auto-set + lock zoom: OFF" : autoCamera ? "Auto-set + lock camera: ON" : "Auto-set + lock camera: OFF", zoom ? autoZoom : autoCamera))
            {
                // A hidden button may not change its auto-set flag, and only a message is shown.
                if (Selected.Hidden) _message = "Show this button before unlocking its gameplay state.";
                else if (zoom) { autoZoom = !autoZoom; autoZoomConfig.Value = autoZoom; }
                else { autoCamera = !autoCamera; autoCameraConfig.Value = autoCamera; }
            }
            y += 54f;
            if (zoom)
            {
                string[] modes = { "Close", "Wide", "Full map" };
                // Cycles through the three zoom modes, for example desiredZoom 2 becomes (2+1)%3 =
                // 0, "Close". desiredZoom must stay in 0..2 to index modes, which is also the
                // range ReadLivePresetSettings accepts.
                if (Wide(y, "Zoom state: " + modes[desiredZoom] + " · cycle")) { desiredZoom = (desiredZoom + 1) % 3; zoomModeConfig.Value = desiredZoom; }
            }
            else if (Wide(y, lockedCamera ? "Camera state: Locked to leader" : "Camera state: Free")) { lockedCamera = !lockedCamera; lockedCameraConfig.Value = lockedCamera; }
            y += 59f;
            StableHudLabel(new Rect(25f, y, 460f, 100f), "Auto-set keeps the chosen gameplay state. Hiding the button keeps this setting active. Turn Auto-set off to control it normally.", liveNote);
        }

        /// <summary>
        /// Writes one tab-separated row per setting, key first. Most rows are padded with three "0"
        /// fields to five fields in total, matching the Length == 5 checks in
        /// ReadLivePresetSettings. _LIVE_CONTROLS has six fields: autoCamera, lockedCamera,
        /// autoZoom, desiredZoom and circularEnergy after the key.
        /// </summary>
        private void SaveLivePresetSettings(StringBuilder text)
        {
            text.AppendLine("_CIRCULAR_PLACED\t" + (circularPlacementSetting != null && circularPlacementSetting.Value ? "1" : "0") + "\t0\t0\t0");
            text.AppendLine("_LIVE_CONTROLS\t" + (autoCamera ? "1" : "0") + "\t" + (lockedCamera ? "1" : "0") + "\t" + (autoZoom ? "1" : "0") + "\t" + desiredZoom + "\t" + (circularEnergy ? "1" : "0"));
            // A hidden part is stored as mode 2 whatever its Visibility field holds, so reading it
            // back restores the hidden state.
            foreach (var part in _parts) text.AppendLine("_HUD_VIS_" + part.Id + "\t" + (part.Hidden ? 2 : part.Visibility) + "\t0\t0\t0");
            text.AppendLine("_LIVE_ENERGY_H\t" + (_energyHorizontalLock ? "1" : "0") + "\t0\t0\t0");
        }

        /// <summary>
        /// Validates preset rows and, only when apply is true, writes them to fields and config. A
        /// malformed row throws InvalidDataException, so apply = false works as a check pass. Index
        /// 1 is the first value after the key, and the field counts match those
        /// SaveLivePresetSettings writes.
        /// </summary>
        private void ReadLivePresetSettings(Dictionary<string, string[]> values, bool apply)
        {
            string[] o;
            if (values.TryGetValue("_CIRCULAR_PLACED", out o))
            {
                if (o.Length != 5 || (o[1] != "0" && o[1] != "1")) throw new InvalidDataException("Invalid circular placement flag");
                if (apply && circularPlacementSetting != null) circularPlacementSetting.Value = o[1] == "1";
            }
            else if (apply && circularPlacementSetting != null) circularPlacementSetting.Value = false;
            foreach (var part in _parts)
                if (values.TryGetValue("_HUD_VIS_" + part.Id, out o))
                {
                    int mode; if (o.Length != 5 || !int.TryParse(o[1], out mode) || mode < 0 || mode > 2) throw new InvalidDataException("Invalid HUD visibility mode");
                    if (apply)
                    {
                        // A mode the part may not use falls back to 0. For example, mode 2 on a
                        // part where HideAllowed is false, or any mode on a part where
                        // VisibilityAllowed is false, both give 0.
                        part.Visibility = VisibilityAllowed(part.Id) && (HideAllowed(part.Id) || mode != 2) ? mode : 0;
                        part.Hidden = part.Visibility == HudVisibility.Hidden;
                        part.VisibilitySetting.Value = part.Visibility;
                    }
                }
            if (values.TryGetValue("_LIVE_CONTROLS", out o))
            {
                // The zoom value sits at index 4 and must be 0..2 so it can index the zoom mode
                // names.
                int zoom; if (o.Length != 6 || !int.TryParse(o[4], out zoom) || zoom < 0 || zoom > 2) throw new InvalidDataException("Invalid locked control settings");
                // Indexes 1, 2, 3 and 5 are boolean flags that must be exactly "0" or "1".
                foreach (int i in new[] { 1, 2, 3, 5 }) if (o[i] != "0" && o[i] != "1") throw new InvalidDataException("Invalid control state flag");
                if (apply) { autoCamera = o[1] == "1"; lockedCamera = o[2] == "1"; autoZoom = o[3] == "1"; desiredZoom = zoom; circularEnergy = o[5] == "1"; autoCameraConfig.Value = autoCamera; lockedCameraConfig.Value = lockedCamera; autoZoomConfig.Value = autoZoom; zoomModeConfig.Value = desiredZoom; circularEnergySetting.Value = circularEnergy; }
            }
            if (values.TryGetValue("_LIVE_ENERGY_H", out o))
            {
                if (o[1] != "0" && o[1] != "1") throw new InvalidDataException("Invalid energy orientation flag");
                // _LIVE_CONTROLS is applied first, so circularEnergy already holds the preset's
                // value here. A horizontal energy lock is dropped whenever the circular energy
                // ring is on.
                if (apply) { _energyHorizontalLock = o[1] == "1" && !circularEnergy; _energyHorizontalLockSetting.Value = _energyHorizontalLock; }
            }
        }
        /// <summary>
        /// True both while the entry warning is up and while the editor itself is open.
        /// </summary>
        public static bool IsEditing => instance != null && (instance._open || instance.experimentalEntryWarning);

        /// <summary>
        /// Draws the circular energy ring before the editor, so the editor overlay paints on top of
        /// it.
        /// </summary>
        public static void DrawActive()
        {
            if (instance != null)
            {
                instance.DrawCircularEnergyInGame();
                instance.DrawIntegratedEditor();
            }
        }

        /// <summary>
        /// Creates the runtime object automatically once the first scene has loaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Boot() => Ensure();

        public static void EnsureInstalled() => Ensure();

        /// <summary>
        /// Lazily creates the one runtime object. DontDestroyOnLoad keeps it, and so instance,
        /// alive across scene changes, and the null check stops duplicate creation.
        /// </summary>
        private static void Ensure()
        {
            if (instance != null) return;
            var runtime = new GameObject("Custom HUD runtime");
            DontDestroyOnLoad(runtime);
            instance = runtime.AddComponent<GalacticHUDPlugin>();
        }

        /// <summary>
        /// Only shows the entry warning; the editor is not opened here. It does nothing for a null
        /// or ineligible pause popup, or while editing or warning is already active. The backLocked
        /// flag makes sure the back button is locked only once.
        /// </summary>
        public static void OpenFromTraining(InGamePausePopup pause)
        {
            if (pause == null || !pause.CustomHudEligible || IsEditing) return;
            Ensure();
            CancelSettingsTraining(MainSystem.ui.current as Training);
            instance.trainingPause = pause;
            instance.experimentalEntryWarning = true;
            instance.experimentalExitWarning = false;
            if (!instance.backLocked) { instance.backScope = BackButtonScope.Lock(); instance.backLocked = true; }
            pause.SetCustomHudMenuVisible(false);
            GalacticDisplay.SettingsTheme.CaptureSharedAssets();
            instance.RefreshHudInputShield();
        }

        /// <summary>
        /// Opens the editor proper. The config snapshot is taken before Draft is set, so a cancel
        /// can return to the exact pre-edit values. Transient pointer, drawer and confirmation
        /// state is reset so nothing carries over from an earlier session.
        /// </summary>
        private static void EnterTrainingEditor(InGamePausePopup pause)
        {
            if (pause == null || !pause.CustomHudEligible || (instance != null && instance._open)) return;
            Ensure();
            var plugin = instance;
            plugin.trainingPause = pause;
            plugin.savedDraft = plugin.Config.Snapshot();
            plugin.Config.Draft = true;
            plugin._open = true;
            plugin.editorLayoutDirty = false;
            plugin.defaultConfirmation = false;
            plugin.stopDefaultsRebuilt = false;
            plugin.drawerOpen = false;
            plugin.pointerFinger = -1;
            plugin.pointerKind = 0;
            plugin._trayQuickTab = false;
            if (!plugin.backLocked) { plugin.backScope = BackButtonScope.Lock(); plugin.backLocked = true; }
            pause.SetCustomHudMenuVisible(false);
            GalacticDisplay.SettingsTheme.CaptureSharedAssets();
            plugin.ConnectKnownBattleHud(false, true);
            plugin.RefreshHudInputShield();
            plugin.SuppressHudTutorialTips();
            plugin.RefreshPresets();
            plugin.CaptureControlStates();
            // One-time migration flag. When it is false, the Ability tray child is re-locked at
            // zero offset and unit scale, and the flag is set so later sessions skip this block.
            var trayMigration = plugin.Config.Bind("CardTrayGroup", "GroupedTrayV2", false, "Migrate the ability back into its normal tray group once.");
            if (!trayMigration.Value)
            {
                var ability = plugin.Tray("Ability");
                if (ability != null) { ability.Unlocked = false; ability.X = ability.Y = 0f; ability.ScaleX = ability.ScaleY = 1f; }
                plugin._looseAbility = false;
                trayMigration.Value = true;
            }
            // The editor starts with the card tray group selected.
            plugin._selected = plugin._parts.IndexOf(plugin.FindPart("CardTrayGroup"));
            plugin.conceptMenuOpen = false;
            plugin.conceptPositioned = false;
            plugin._liveEnabled = true;
            plugin._liveEnabledConfig.Value = true;
            plugin.SetConceptTip(plugin.ConceptSelection() + ": " + plugin.SelectedHudDescription(), "Drag anywhere to move; drag corners to scale.");
            plugin._message = "Select a HUD item, drag to move, and drag its gold arrows to resize.";
        }

        /// <summary>
        /// Hides the minimap tutorial tooltips while editing. The first successful call reads two
        /// private MinimapHandler fields by reflection and records each tip's original active
        /// state. Later calls only re-hide the recorded tips, since UpdateIntegratedEditor calls
        /// this every frame.
        /// </summary>
        private void SuppressHudTutorialTips()
        {
            if (hudTutorialTips.Count > 0)
            {
                foreach (var state in hudTutorialTips)
                    if (state.Key != null && state.Key.activeSelf) state.Key.SetActive(false);
                return;
            }
            var single = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            var handler = single != null ? single.minimapHandler : null;
            if (handler == null) return;
            foreach (string name in new[] { "toolTip_FollowCam", "toolTip_ZoomBtm" })
            {
                var field = typeof(MinimapHandler).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                var tip = field != null ? field.GetValue(handler) as GameObject : null;
                if (tip == null) continue;
                // Only the first-seen state is recorded, so a repeat call cannot overwrite the
                // original value with the hidden state.
                if (!hudTutorialTips.ContainsKey(tip)) hudTutorialTips[tip] = tip.activeSelf;
                if (tip.activeSelf) tip.SetActive(false);
            }
        }

        /// <summary>
        /// Clearing the map after restoring lets the next session capture fresh originals.
        /// </summary>
        private void RestoreHudTutorialTips()
        {
            foreach (var state in hudTutorialTips)
                if (state.Key != null) state.Key.SetActive(state.Value);
            hudTutorialTips.Clear();
        }

        /// <summary>
        /// Gameplay buttons and control states are applied every frame, even with the editor
        /// closed. During the entry warning only the input shield is kept. If the pause popup
        /// disappears or becomes ineligible, the editor closes without saving.
        /// </summary>
        private void UpdateIntegratedEditor()
        {
            UpdateGameplayHudButtons();
            ApplyControlStates();
            if (experimentalEntryWarning)
            {
                if (trainingPause == null || !trainingPause.CustomHudEligible) { CancelExperimentalEntry(); return; }
                RefreshHudInputShield();
                return;
            }
            if (!_open) return;
            if (trainingPause == null || !trainingPause.CustomHudEligible) { FinishIntegrated(false); return; }
            RefreshHudInputShield();
            SuppressHudTutorialTips();
            // Mouse dragging runs only on non-mobile platforms, and it is paused while the
            // defaults confirmation or the exit warning is showing.
            if (!Application.isMobilePlatform && !defaultConfirmation && !experimentalExitWarning)
            {
                // Input measures y from the bottom and GUI from the top. With Screen.height 1080
                // and mouse y 100, the pointer becomes y 980.
                Vector2 pointer = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                if (Input.GetMouseButtonDown(0)) BeginLivePointer(pointer);
                if (Input.GetMouseButton(0) && pointerKind != 0) MoveLivePointer(pointer);
                if (Input.GetMouseButtonUp(0)) { FinishConceptDrag(); pointerKind = 0; }
            }
        }

        /// <summary>
        /// Ends an editing session. Saving commits the draft config. Cancelling undoes every live
        /// modification, restores the snapshot and reloads the cached values. If saving throws, the
        /// method returns early and the editor stays open with the error message. A failure while
        /// cancelling still falls through to the teardown.
        /// </summary>
        private void FinishIntegrated(bool save)
        {
            if (!_open) return;
            GalacticDisplay.SettingsTheme.Click(!save);
            ClearNativePreviews();
            try {
                if (save) {
                    SaveSettings(false);
                    circularEnergySetting.Value = circularEnergy;
                    Config.Commit();
                } else {
                    RestoreControlStates();
                    RestoreCircularEnergyArt();
                    RestoreTrayChildren();
                    RestoreVisualBackdrop();
                    RestoreMinimapPortraits();
                    RestoreSuddenDeathGlow();
                    // Each part is shown again and its native state restored, and its node list,
                    // target and cached bounds are dropped so they are looked up again later.
                    foreach (var part in _parts) { ShowLive(part); RestoreSmart(part); Restore(part); part.Nodes.Clear(); part.Target = null; part.HasLiveBounds = false; }
                    // After the snapshot is restored, the cached fields are reloaded so the
                    // runtime values match the config before draft mode is turned off.
                    Config.Restore(savedDraft);
                    ReloadIntegratedValues();
                    Config.Draft = false;
                    if (stopDefaultsRebuilt) RebuildDefaultStop();
                }
            } catch (Exception ex) { _message = "Could not save layout: " + ex.Message; Logger.LogError(ex); if (save) return; }
            RestoreHudTutorialTips();
            experimentalExitWarning = false; _open = false; pointerKind = 0; pointerFinger = -1;
            ReleaseHudInputShield();
            GalacticDisplay.SettingsTheme.CancelPointerInput();
            if (backLocked) { backScope.Dispose(); backLocked = false; }
            if (trainingPause != null) trainingPause.SetCustomHudMenuVisible(true);
            trainingPause = null;
        }

        /// <summary>
        /// Copies every persisted setting back into the cached runtime fields for parts, tray
        /// children, controls, energy, ability and spacing. It also resets _numericForPart to -1
        /// and _nextLookup to zero.
        /// </summary>
        private void ReloadIntegratedValues()
        {
            foreach (var part in _parts) {
                part.DX = part.OffsetX.Value; part.DY = part.OffsetY.Value; part.Scale = part.Zoom.Value;
                part.Visibility = part.VisibilitySetting.Value;
                part.Hidden = part.Visibility == HudVisibility.Hidden; part.Orientation = part.OrientationSetting.Value;
            }
            foreach (var child in _trayChildren) { child.Unlocked = child.UnlockSetting.Value; child.Hidden = child.HideSetting.Value; child.Detached = child.DetachSetting.Value; child.X = child.XSetting.Value; child.Y = child.YSetting.Value; child.ScaleX = child.ScaleXSetting.Value; child.ScaleY = child.ScaleYSetting.Value; SyncTrayInputs(child); }
            ReadControlSettings();
            circularEnergy = circularEnergySetting.Value;
            _liveEnabled = _liveEnabledConfig.Value;
            _looseAbility = _looseAbilitySetting.Value; _looseAbilityX = _looseAbilityXSetting.Value; _looseAbilityY = _looseAbilityYSetting.Value; _looseAbilityScale = _looseAbilityScaleSetting.Value;
            _energyHorizontalLock = _energyHorizontalLockSetting.Value;
            _minimapAngleTrim = _minimapAngleSetting.Value;
            _cardVerticalSpacing = _cardVerticalSpacingSetting.Value;
            _scoreVerticalSpacing = _scoreVerticalSpacingSetting.Value;
            _numericForPart = -1; _nextLookup = 0f;
        }

        /// <summary>
        /// Both outputs stay null unless the current UI is a SingleModeGame whose tower countdown
        /// is a ReviveCountDown.
        /// </summary>
        private static void FindRespawnTimers(out Transform output, out Transform label)
        {
            output = label = null;
            var single = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            var revive = single != null && single.towerState != null ? single.towerState.countDownMode as ReviveCountDown : null;
            if (revive == null) return;
            if (revive.root != null) output = revive.root.transform;
            if (revive.reviveCountLabel != null) label = revive.reviveCountLabel.transform;
        }
        /// <summary>
        /// Picks the on-screen editing rectangle in order. First come the ring artwork bounds, then
        /// native dormant bounds for preview or hidden parts, then fresh live bounds of an active
        /// target. The fallback uses the normalized layout with a 45x35 minimum. For example, Width
        /// .1, Scale 1 and Screen.width 1920 give 192 px; with CenterX .5 and DX .05, x = .55*1920
        /// - 96 = 960.
        /// </summary>
        private Rect EditRect(HudPart p)
        {
            if (p.Id == "CircularEnergy" && ringActive) return CircularEnergyArtworkBounds();
            if (p.Target != null && p.Target.gameObject.activeInHierarchy) ReadLiveBounds(p);
            if ((IsNativePreviewPart(p) || p.Hidden) && NativeDormantBounds(p, out Rect dormant)) return dormant;
            if (p.HasLiveBounds && p.Target != null && p.Target.gameObject.activeInHierarchy) return p.LiveBounds;
            float width = Mathf.Max(45f, p.Width * Screen.width * p.Scale), height = Mathf.Max(35f, p.Height * Screen.height * p.Scale);
            return new Rect((p.CenterX + p.DX) * Screen.width - width * .5f, (p.CenterY + p.DY) * Screen.height - height * .5f, width, height);
        }

        /// <summary>
        /// Art counts as visible when any widget of the part is enabled, active in the hierarchy
        /// and above 1% final alpha. The circular energy part depends only on the ring.
        /// </summary>
        private bool ArtVisible(HudPart p)
        {
            if (p.Id == "CircularEnergy") return ringActive;
            foreach (var node in p.Nodes) foreach (UIWidget widget in node.Widgets)
                    if (widget != null && widget.enabled && widget.gameObject.activeInHierarchy && widget.finalAlpha > .01f) return true;
            return false;
        }

        private Rect LiveChildRect(HudPart tray, TrayChild child)
        {
            if (child.Key == "Energy" && ringActive) return ringRect;
            return TrayChildPreviewRect(tray, child, new Rect(0, 0, Screen.width, Screen.height));
        }

        /// <summary>
        /// SettingsTheme.Ready runs on every call. The skin and label styles are built once from
        /// the current GUI.skin and then cached.
        /// </summary>
        private void Skin()
        {
            GalacticDisplay.SettingsTheme.Ready();
            if (integratedSkin != null) return;
            integratedSkin = Instantiate(GUI.skin);
            integratedSkin.button = new GUIStyle(GalacticDisplay.SettingsTheme.Blue) { fontSize = 24 };
            integratedSkin.label = new GUIStyle(GalacticDisplay.SettingsTheme.Label) { fontSize = 25, wordWrap = true };
            integratedSkin.textField = new GUIStyle(GalacticDisplay.SettingsTheme.Drop) { fontSize = 28, padding = new RectOffset(9, 9, 8, 8) };
            integratedSkin.box = new GUIStyle(GalacticDisplay.SettingsTheme.Drop);
            liveLabel = new GUIStyle(GalacticDisplay.SettingsTheme.Label) { fontSize = 25, alignment = TextAnchor.MiddleLeft };
            liveNote = new GUIStyle(GalacticDisplay.SettingsTheme.Note) { fontSize = 22, wordWrap = true };
        }

        private bool Action(Rect r, string text, bool selected = false) { return GalacticDisplay.SettingsTheme.Button(r, text, selected ? GalacticDisplay.SettingsTheme.Blue : GalacticDisplay.SettingsTheme.Gray, true); }
        /// <summary>
        /// Scales against a 1672x941 reference using the smaller ratio, with .25 as the lower
        /// limit. At 1920x1080 both ratios are about 1.148.
        /// </summary>
        private float EditorScale() { return Mathf.Max(.25f, Mathf.Min(Screen.width / 1672f, Screen.height / 941f)); }

        private HudPart Selected { get { return _parts[_selected]; } }
        /// <summary>
        /// A tray child is selected only in the tray quick tab with the card tray group selected;
        /// otherwise the result is null.
        /// </summary>
        private TrayChild SelectedChild { get { return _trayQuickTab && Selected.Id == "CardTrayGroup" ? _trayChildren[_selectedTrayChild] : null; } }
        private string SelectionName { get { return SelectedChild == null ? Selected.Label : SelectedChild.Label; } }
        /// <summary>
        /// Whole parts are always editable; a tray child is editable only once it is unlocked.
        /// </summary>
        private bool Editable { get { return SelectedChild == null || SelectedChild.Unlocked; } }

        private bool CanRotate { get { return SelectedChild == null && (Selected.Id == "CardTrayGroup" || Selected.Id == "Score" || Selected.Id == "Minimap"); } }
        /// <summary>
        /// Only the card tray group, score and minimap can rotate, and never while a tray child is
        /// selected. Rotating returns to the group view, forces live mode on and advances to the
        /// next layout.
        /// </summary>
        private void RotateSelection() { if (!_open) return; if (CanRotate) { editorLayoutDirty = true; _trayQuickTab = false; childrenList = false; _liveEnabled = true; _liveEnabledConfig.Value = true; SetOrientation(Selected, HudEditorMath.NextLayout(Selected.Id, Selected.Orientation)); pointerKind = 0; _message = Selected.Label + ": " + OrientationLabel(Selected); } }
        /// <summary>
        /// Parts where HideAllowed is false only toggle between 0 and 1. Other parts cycle 0 → 1 →
        /// 2 → 0, with Hidden counting as 2. For example, Visibility 1 becomes 2 and the control is
        /// locked hidden.
        /// </summary>
        private void HideSelection() { if (!CanHideSelection) return; _liveEnabled = true; _liveEnabledConfig.Value = true; HudPart p = Selected; RestoreHudTransparency(p); p.Visibility = !HideAllowed(p.Id) ? (p.Visibility == 1 ? 0 : 1) : ((p.Hidden ? 2 : p.Visibility) + 1) % 3; p.Hidden = p.Visibility == 2; if (p.Hidden) LockHiddenControl(p); else ShowLive(p); if (p.VisibilitySetting != null) p.VisibilitySetting.Value = p.Visibility; pointerKind = 0; }
        private bool SelectionHidden { get { return SelectedChild == null ? Selected.Hidden : SelectedChild.Hidden; } }
        /// <summary>
        /// Out-of-range or emote-locked indexes are ignored; a valid choice leaves the tray tab and
        /// clears the pointer and numeric state.
        /// </summary>
        private void SelectPart(int index) { if (index >= 0 && index < _parts.Count && !IsEmoteLocked(_parts[index])) { _selected = index; _trayQuickTab = false; pointerKind = 0; _numericForPart = -1; } }
        /// <summary>
        /// Selecting a child always selects the card tray group as its parent and opens the tray
        /// quick tab.
        /// </summary>
        private void SelectChild(int index) { _selected = _parts.IndexOf(FindPart("CardTrayGroup")); _selectedTrayChild = index; _trayQuickTab = true; SyncTrayInputs(SelectedChild); pointerKind = 0; }
        /// <summary>
        /// Draws the overlay at depth -22000 using identity matrix, white colour and the editor
        /// skin. The caller's GUI state is saved and put back in finally. Escape closes the
        /// defaults confirmation first, then the concept menu, and only then requests exit.
        /// Exceptions are logged as warnings rather than thrown.
        /// </summary>
        private void DrawIntegratedEditor()
        {
            if ((!_open && !experimentalEntryWarning) || _parts.Count == 0) return;
            Matrix4x4 savedMatrix = GUI.matrix; GUISkin savedSkin = GUI.skin; Color savedColor = GUI.color; int savedDepth = GUI.depth; bool savedEnabled = GUI.enabled;
            try
            {
                GUI.matrix = Matrix4x4.identity; GUI.depth = -22000; GUI.color = Color.white; GUI.enabled = true;
                Skin(); GUI.skin = integratedSkin;
                Event current = Event.current;
                if (experimentalEntryWarning || experimentalExitWarning) { DrawExperimentalWarning(); return; }
                if (current.type == EventType.KeyDown && current.keyCode == KeyCode.Escape)
                {
                    current.Use();
                    if (defaultConfirmation) { GalacticDisplay.SettingsTheme.Click(true); defaultConfirmation = false; return; }
                    if (conceptMenuOpen) { GalacticDisplay.SettingsTheme.Click(true); conceptMenuOpen = false; return; }
                    RequestExperimentalExit(false);
                    return;
                }
                bool enabled = GUI.enabled;
                // Canvas and toolbar controls are disabled while the defaults confirmation is
                // open, so only the dialog reacts.
                GUI.enabled = enabled && !defaultConfirmation;
                DrawLiveCanvas(); DrawLiveToolbar();
                GUI.enabled = enabled;
                if (defaultConfirmation) DrawDefaultConfirmation(); else RouteLivePointer();
                // Leftover mouse events are consumed so they do not reach other IMGUI code
                // underneath the editor.
                if (current.isMouse && current.type != EventType.Used) current.Use();
            } catch (Exception error) { Logger.LogWarning("Live editor: " + error); }
            finally { GUI.matrix = savedMatrix; GUI.skin = savedSkin; GUI.color = savedColor; GUI.depth = savedDepth; GUI.enabled = savedEnabled; }
        }


        /// <summary>
        /// Draws each part's outline or preview, then the selection frame with its grips and name
        /// label. Hidden, emote-locked and unselectable ring parts are skipped.
        /// </summary>
        private void DrawLiveCanvas()
        {
            float scale = EditorScale();
            for (int index = 0; index < _parts.Count; index++)
            {
                HudPart p = _parts[index];
                if (p.Hidden || IsEmoteLocked(p) || (p.Id == "CircularEnergy" && !CircularEnergySelectable())) continue;
                bool dormant = !ArtVisible(p);
                // Parts without visible art are drawn only when previewLate is set or they are
                // selected.
                if (dormant && !previewLate && index != _selected) continue;
                Rect rect = EditRect(p);
                if (index == _selected && SelectedChild == null) Outline(rect, Color.cyan, 2f);
                if (dormant && DrawDormantPreview(p)) continue;
                // Parts with no dormant preview of their own get a tinted placeholder block with a
                // sample caption.
                if (dormant && !IsNativePreviewPart(p) && !p.Hidden) { GalacticDisplay.SettingsTheme.Fill(rect, new Color(.05f, .09f, .15f, .65f)); GUIStyle blockLabel = new GUIStyle(GalacticDisplay.SettingsTheme.Label) { fontSize = Mathf.Max(12, Mathf.RoundToInt(22f * scale)), alignment = TextAnchor.MiddleCenter, wordWrap = true }; string text = p.Id == "EnergyBoost" ? "2× ENERGY" : (p.Id == "Respawn" ? "RESPAWN · 10" : p.Label); StableHudLabel(rect, text + "\nPreview" + (p.Hidden ? " · hidden" : ""), blockLabel); }
            }
            if (!_open || Selected.Hidden || IsEmoteLocked(Selected)) return;
            Rect selected = SelectionRect(); Outline(selected, Color.cyan, Mathf.Max(2f, 2f * scale));
            // The four resize grips appear only when the selection is editable.
            if (Editable) for (int handle = 1; handle <= 4; handle++) GalacticDisplay.SettingsTheme.ResizeGrip(GripRect(selected, handle), handle);
            GUIStyle label = new GUIStyle(GalacticDisplay.SettingsTheme.Label) { fontSize = Mathf.Max(12, Mathf.RoundToInt(23f * scale)), wordWrap = false };
            StableHudLabel(new Rect(selected.x, Mathf.Max(0, selected.y - 30f * scale), 600f * scale, 30f * scale), SelectionName + (Editable ? "" : " · locked to tray"), label);
        }

        private void DrawLiveToolbar()
        {
            DrawPicturedToolbar();
        }

        private void RowLabel(float y, string label) { GalacticDisplay.SettingsTheme.ConceptRow(new Rect(22f, y, 466f, 48f)); StableHudLabel(new Rect(33f, y, 444f, 48f), label, liveLabel); }
        private bool Wide(float y, string label, bool active = false) { return Action(new Rect(23f, y, 463f, 46f), label, active); }
        /// <summary>
        /// Lists groups or tray children six per page. Pages = max(1, (count+5)/6), so 13 items
        /// make 3 pages and 0 items still make 1. Previous and Next wrap around, so page 0 goes
        /// back to the last page.
        /// </summary>
        private void DrawItems()
        {
            if (Wide(185f, childrenList ? "Card tray children · switch to groups" : "HUD groups · view tray children")) { childrenList = !childrenList; itemPage = 0; }
            bool children = childrenList;
            int count = children ? _trayChildren.Count : ConceptItemCount();
            int pages = Mathf.Max(1, (count + 5) / 6);
            itemPage = Mathf.Clamp(itemPage, 0, pages - 1);
            for (int i = 0; i < 6; i++)
            {
                int item = itemPage * 6 + i;
                if (item >= count) break;
                int index = children ? item : ConceptPartIndex(item);
                string name = children ? _trayChildren[index].Label : _parts[index].Label;
                bool active = children ? SelectedChild != null && index == _selectedTrayChild : SelectedChild == null && index == _selected;
                if (Wide(239 + i * 52, name, active)) { if (children) SelectChild(index); else SelectPart(index); }
            }
            if (Action(new Rect(23f, 561f, 138f, 46f), "Previous")) itemPage = (itemPage + pages - 1) % pages;
            StableHudLabel(new Rect(174f, 561f, 157f, 46f), (itemPage + 1) + " / " + pages, liveLabel);
            if (Action(new Rect(346f, 561f, 140f, 46f), "Next")) itemPage = (itemPage + 1) % pages;
            StableHudLabel(new Rect(25f, 610f, 460f, 28f), "Or select a HUD piece directly on the battlefield.", liveNote);
        }

        private void UnlockChild()
        {
            TrayChild child = SelectedChild; if (child == null) return;
            // Ability editing begins before the flag flips, and only when unlocking the Ability
            // child while the tray orientation is 0.
            if (!child.Unlocked && child.Key == "Ability" && Selected.Orientation == 0) BeginAbilityChildEditing(child);
            child.Unlocked = !child.Unlocked;
            // Unlocking copies the child's placement into the loose ability; locking it again
            // turns the loose ability off.
            if (child.Key == "Ability") { if (child.Unlocked) SyncLooseAbilityFromChild(child); else _looseAbility = false; }
            RestoreTrayVisibility(child); SyncTrayInputs(child);
        }
    }
}
