/*
 * Registers each HUD group's saved settings, runs the layout pass that shows, hides, moves or
 * restores the live battle HUD groups, and provides lookups for cameras, hierarchy paths and one
 * battle button in the NGUI tree. AddPart turns config entries into HudPart records in _parts, and
 * ApplyHudLayoutLate walks that list on every call, gated by HudPassActive, with its slower scans
 * throttled by unscaled-time fields. While the editor window is open, an input shield turns off
 * native UI cameras and uGUI input behaviours, and releasing it re-enables the behaviours it
 * recorded. The show, toggle and hide entry points keep _open, the window rect and the shield in
 * step, and save settings whenever the editor closes. Camera lookups are cached by layer for a
 * single frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace GalacticHUD
{
public sealed partial class GalacticHUDPlugin : MonoBehaviour
{
    /// <summary>
    /// Builds one HudPart from the config section named by id and appends it to _parts. The order
    /// of binding matters because several defaults are read from values bound earlier: the
    /// horizontal set copies OffsetX, OffsetY and Zoom, and Visibility_v2 copies the older Hidden
    /// flag. Defaults only apply the first time a key is created; existing stored values win.
    /// </summary>
    private void AddPart(string id, string label, Rect imageRect)
    {
        HudPart part = new HudPart();
        part.Id = id; part.Label = label;
        part.SourcePixels = imageRect;
        part.BoundPath = Config.Bind(id, "VerifiedNGUIPath", "", "Auto-detected hierarchy for reference only.");
        part.OffsetX = Config.Bind(id, "OffsetX_v050", 0f, "Drag displacement as fraction of Unity Screen.width.");
        part.OffsetY = Config.Bind(id, "OffsetY_v050", 0f, "Drag displacement as fraction of Unity Screen.height (positive DOWN).");
        part.Zoom = Config.Bind(id, "Scale_v050", 1f, "Uniform live HUD scale relative to original.");
        part.HiddenSetting = Config.Bind(id, "Hidden_v052", false, "Hide this HUD group (and its clickable UI hitboxes) during battles.");
        // On first bind, a stored Hidden_v052 of true gives a default of 2 (hidden), so the older
        // flag carries over into the three-state setting.
        part.VisibilitySetting = Config.Bind(id, "Visibility_v2", part.HiddenSetting.Value ? 2 : 0, "0 show, 1 translucent, 2 hidden.");
        // The clamp guards against hand-edited config: a stored 5 becomes 2 and -1 becomes 0, and
        // only 2 marks the part Hidden.
        part.Visibility = Mathf.Clamp(part.VisibilitySetting.Value, 0, 2);
        part.Hidden = part.Visibility == HudVisibility.Hidden;
        part.OrientationSetting = Config.Bind(id, "Orientation_v060", 0, "0 original; card/score: 1 smart vertical; minimap: 1 vertical or 2 horizontal (legacy numeric IDs unchanged).");
        // Only Minimap may use orientation 2, and only Score and CardTrayGroup may use 1. Every
        // other id is forced to 0 by the clamp below, whatever the config holds.
        int maxOrientation = id == "Minimap" ? 2 : (id == "Score" || id == "CardTrayGroup") ? 1 : 0;
        part.Orientation = Mathf.Clamp(part.OrientationSetting.Value, 0, maxOrientation);
        part.HorizontalX = Config.Bind(id, "HorizontalX_v060", part.OffsetX.Value, "Horizontal X");
        part.HorizontalY = Config.Bind(id, "HorizontalY_v060", part.OffsetY.Value, "Horizontal Y");
        part.HorizontalScale = Config.Bind(id, "HorizontalScale_v060", part.Zoom.Value, "Horizontal scale");
        // The vertical defaults are target positions minus the part's center. For a CenterX of
        // 0.5, Score defaults to 0.42 and any other part to -0.415.
        part.VerticalX = Config.Bind(id, "VerticalX_v060", id == "Score" ? 0.92f - part.CenterX : 0.085f - part.CenterX, "Vertical X");
        part.VerticalY = Config.Bind(id, "VerticalY_v060", id == "Score" ? 0.47f - part.CenterY : 0.52f - part.CenterY, "Vertical Y");
        part.VerticalScale = Config.Bind(id, "VerticalScale_v060", 1f, "Vertical scale");
        part.MeasuredXSetting = Config.Bind(id, "MeasuredCenterX_v055", -1f, "Measured original center of the visible HUD artwork, normalized to Unity Screen.width.");
        part.MeasuredYSetting = Config.Bind(id, "MeasuredCenterY_v055", -1f, "Measured original center of the visible HUD artwork, normalized to Unity Screen.height.");
        part.MeasuredAspectSetting = Config.Bind(id, "MeasuredAspect_v055", -1f, "Screen aspect ratio of the live calibration. Recalibrated automatically when changed.");
        // Mathf.Max(1, ...) keeps the aspect finite when Screen.height reports 0.
        float aspect = (float)Screen.width / Mathf.Max(1, Screen.height);
        // A measured center is trusted only if both coordinates lie in 0..1 (the -1 defaults fail
        // this) and the saved aspect is within 0.035 of the current one. For example, 1.778 saved
        // against a current 1.6 differs by 0.178, so the center is ignored.
        part.HasMeasuredCenter = part.MeasuredXSetting.Value >= 0f && part.MeasuredXSetting.Value <= 1f &&
                                 part.MeasuredYSetting.Value >= 0f && part.MeasuredYSetting.Value <= 1f &&
                                 Mathf.Abs(part.MeasuredAspectSetting.Value - aspect) < 0.035f;
        if (part.HasMeasuredCenter)
        {
            part.MeasuredCenterX = part.MeasuredXSetting.Value;
            part.MeasuredCenterY = part.MeasuredYSetting.Value;
        }
        part.CalXSetting = Config.Bind(id, "PixelCalibrationX_v062", 0f, "Difference between screenshot reference anchor and the live NGUI anchor, normalized screen width.");
        part.CalYSetting = Config.Bind(id, "PixelCalibrationY_v062", 0f, "Difference between screenshot reference anchor and the live NGUI anchor, normalized screen height.");
        part.CalWidthSetting = Config.Bind(id, "PixelCalibrationScreenW_v062", 0, "Width of screen where the reference anchor was measured.");
        part.CalHeightSetting = Config.Bind(id, "PixelCalibrationScreenH_v062", 0, "Height of screen where the reference anchor was measured.");
        // Calibration needs an exact pixel match on width and height. The default of 0 never
        // matches a real screen, so it stays off until a size is saved.
        part.HasCalibration = part.CalWidthSetting.Value == Screen.width && part.CalHeightSetting.Value == Screen.height;
        if (part.HasCalibration)
        {
            part.CalibrationX = part.CalXSetting.Value;
            part.CalibrationY = part.CalYSetting.Value;
        }
        // The path and status strings start as placeholders. The layout pass and the battle lookup
        // overwrite them once a battle HUD is linked.
        part.Path = "";
        part.MatchStatus = "Waiting for battle";
        part.RuntimeStatus = "No battle UI linked";
        // The stored offsets are clamped to -1..1 and the zoom to 0.5..2 before use, so a Zoom of
        // 3 in the config acts as 2.
        part.DX = Mathf.Clamp(part.OffsetX.Value, -1f, 1f);
        part.DY = Mathf.Clamp(part.OffsetY.Value, -1f, 1f);
        part.Scale = Mathf.Clamp(part.Zoom.Value, 0.5f, 2f);
        // Parts keep the order of AddPart calls. FindPart returns the first match, so a second
        // part with the same id would never be found.
        _parts.Add(part);
    }

    /// <summary>
    /// Linear search by id that returns null when no part has that id. Callers such as
    /// FollowScoreDeathTimers and RefreshMinimapPortraitRotation receive that null unchanged.
    /// </summary>
    private HudPart FindPart(string id)
    {
        foreach (HudPart part in _parts)
            if (part.Id == id) return part;
        return null;
    }

    /// <summary>
    /// Keeps native UI input switched off while the editor or the experimental warning is up. Each
    /// call sets _hudShieldActive, but a rescan runs at most every 0.08 s of unscaled time. A scan
    /// passes each UICamera to ShieldNativeCamera, then disables every live instance of the uGUI
    /// input types that were resolved by name.
    /// </summary>
    private void RefreshHudInputShield()
    {
        // Losing application focus also releases the shield, so switching away from the game hands
        // input back to the native UI.
        if ((!_open && !experimentalEntryWarning) || !Application.isFocused)
        {
            ReleaseHudInputShield();
            return;
        }
        _hudShieldActive = true;
        if (Time.unscaledTime < _hudNextShieldScan) return;
        _hudNextShieldScan = Time.unscaledTime + 0.08f;
        try
        {
            foreach (UICamera camera in UnityEngine.Object.FindObjectsOfType<UICamera>())
                ShieldNativeCamera(camera);
            // Nothing in this code resets this flag, so the search over loaded assemblies runs
            // once for the plugin's lifetime. Types found then are reused on every later scan.
            if (!_hudAuxiliaryTypesInspected)
            {
                _hudAuxiliaryTypesInspected = true;
                string[] names = new string[] { "UnityEngine.EventSystems.EventSystem", "UnityEngine.UI.GraphicRaycaster", "UnityEngine.EventSystems.PhysicsRaycaster", "UnityEngine.EventSystems.Physics2DRaycaster" };
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (string name in names)
                    {
                        // GetType with false returns null instead of throwing when an assembly
                        // lacks the type. Every loaded assembly is searched, and the list is kept
                        // free of duplicates.
                        Type type = asm.GetType(name, false);
                        if (type != null && !_hudAuxiliaryInputTypes.Contains(type)) _hudAuxiliaryInputTypes.Add(type);
                    }
            }
            // FindObjectsOfType(Type) returns only active objects. A result that is not a
            // Behaviour becomes null through the as cast, and SuspendHudInputBehaviour ignores it.
            foreach (Type type in _hudAuxiliaryInputTypes)
                foreach (UnityEngine.Object component in UnityEngine.Object.FindObjectsOfType(type))
                    SuspendHudInputBehaviour(component as Behaviour);
            // Logs once per activation, because ReleaseHudInputShield clears this flag. The count
            // includes only the uGUI behaviours, not the shielded cameras.
            if (!_hudShieldReported)
            {
                _hudShieldReported = true;
                Logger.LogInfo("F11 HUD input shield active; suppressed " + _hudSuspendedInput.Count + " NGUI/uGUI input components.");
            }
        }
        catch (Exception exception)
        {
            // Nothing here resets this flag, so only the first failure is logged. The scan also
            // stops at the point of the exception until the next 0.08 s window.
            if (!_hudInputWarningLogged)
            {
                _hudInputWarningLogged = true;
                Logger.LogWarning("F11 input shield partial failure: " + exception.Message);
            }
        }
    }

    /// <summary>
    /// Only components that are enabled right now get disabled and recorded. Ones already off are
    /// left alone, so releasing the shield never turns on something the game had disabled. The
    /// Contains check stops repeated scans from listing a component twice.
    /// </summary>
    private void SuspendHudInputBehaviour(Behaviour component)
    {
        if (component == null || !component.enabled) return;
        component.enabled = false;
        if (!_hudSuspendedInput.Contains(component)) _hudSuspendedInput.Add(component);
    }

    /// <summary>
    /// Returns early when there is nothing to undo. Otherwise it restores the cameras first, then
    /// re-enables each recorded behaviour inside its own try, so one failure does not skip the
    /// rest. Setting _hudNextShieldScan to -1 makes the next activation scan at once.
    /// </summary>
    private void ReleaseHudInputShield()
    {
        if (!_hudShieldActive && _hudSuspendedInput.Count == 0 && nativeInputStates.Count == 0) return;
        RestoreNativeCameras();
        foreach (Behaviour component in _hudSuspendedInput)
        {
            try { if (component != null && !component.enabled) component.enabled = true; }
            catch (Exception exception) { Logger.LogWarning("F11 input restore: " + exception.Message); }
        }
        _hudSuspendedInput.Clear();
        _hudShieldActive = false;
        _hudShieldReported = false;
        _hudNextShieldScan = -1f;
    }

    /// <summary>
    /// Locates a component whose runtime type is ForceArenaCursorLab.CursorLabPlugin and caches
    /// reflection handles to its texture, hotspot and enabled fields. Once a component is cached,
    /// this returns immediately. While none is cached, it retries at most once per second. The
    /// fault field is optional and may be cached as null.
    /// </summary>
    private void FindHudArsenalCursor()
    {
        if (_hudCursorOwner != null || Time.unscaledTime < _hudNextCursorLookup) return;
        _hudNextCursorLookup = Time.unscaledTime + 1.0f;
        try
        {
            foreach (MonoBehaviour component in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (component == null || component.GetType().FullName != "ForceArenaCursorLab.CursorLabPlugin") continue;
                Type type = component.GetType();
                FieldInfo texture = type.GetField("_texture", BindingFlags.Instance | BindingFlags.NonPublic);
                FieldInfo hotspot = type.GetField("_hotspot", BindingFlags.Instance | BindingFlags.NonPublic);
                FieldInfo enabled = type.GetField("_enabled", BindingFlags.Instance | BindingFlags.NonPublic);
                if (texture == null || hotspot == null || enabled == null) return; // Do not cache failure.
                // The enabled field's own type must expose a public Value property.
                // DrawHudCursorOnModalWindow later reads that property as a bool.
                PropertyInfo value = enabled.FieldType.GetProperty("Value", BindingFlags.Instance | BindingFlags.Public);
                if (value == null) return;
                _hudCursorOwner = component;
                _hudCursorTextureField = texture;
                _hudCursorHotspotField = hotspot;
                _hudCursorEnabledField = enabled;
                _hudCursorFaultField = type.GetField("_softwareRenderFault", BindingFlags.Instance | BindingFlags.NonPublic);
                _hudCursorEnabledValue = value;
                return;
            }
        }
        catch (Exception exception)
        {
            if (!_hudCursorErrorLogged) { _hudCursorErrorLogged = true; Logger.LogWarning("HUD read-only cursor lookup: " + exception.Message); }
        }
    }

    /// <summary>
    /// Draws the other component's cursor texture over the editor window, but only on Repaint
    /// events, while the window is open and the application has focus. Input.mousePosition has its
    /// origin at the bottom left and GUI at the top left, so Y is flipped and made window-local.
    /// With a 1080-pixel screen, a mouse at (300, 800) and the window at (100, 50), the local point
    /// is (200, 230).
    /// </summary>
    private void DrawHudCursorOnModalWindow()
    {
        Event current = Event.current;
        if (!_open || !Application.isFocused || current == null || current.type != EventType.Repaint) return;
        try
        {
            FindHudArsenalCursor();
            if (_hudCursorOwner == null) return;
            Behaviour behaviour = _hudCursorOwner;
            if (behaviour == null || !behaviour.isActiveAndEnabled) return;
            object settingValue = _hudCursorEnabledField.GetValue(_hudCursorOwner);
            // A setting wrapper of null, a false Value or an active fault flag each suppress
            // drawing. A Value that is not a bool throws here and is caught below.
            if (settingValue == null || !(bool)_hudCursorEnabledValue.GetValue(settingValue, null)) return;
            if (_hudCursorFaultField != null && (bool)_hudCursorFaultField.GetValue(_hudCursorOwner)) return;
            Texture2D cursorTexture = _hudCursorTextureField.GetValue(_hudCursorOwner) as Texture2D;
            if (cursorTexture == null) return;
            Vector2 hotspot = (Vector2)_hudCursorHotspotField.GetValue(_hudCursorOwner);
            Vector3 mouse = Input.mousePosition;
            float localX = mouse.x - _window.x;
            float localY = Screen.height - mouse.y - _window.y;
            // Pointer positions outside the window rectangle draw nothing.
            if (localX < 0f || localY < 0f || localX >= _window.width || localY >= _window.height) return;
            int previousDepth = GUI.depth;
            Color previousColor = GUI.color;
            try
            {
                // The texture is offset by its hotspot so that point sits under the pointer. Depth
                // and colour are put back in finally even if DrawTexture throws.
                GUI.depth = -30000;
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(localX - hotspot.x, localY - hotspot.y, cursorTexture.width, cursorTexture.height), cursorTexture, ScaleMode.StretchToFill, true);
            }
            finally { GUI.color = previousColor; GUI.depth = previousDepth; }
        }
        catch (Exception exception)
        {
            // This shares _hudCursorErrorLogged with the lookup, so only the first error from
            // either path is ever logged.
            if (!_hudCursorErrorLogged) { _hudCursorErrorLogged = true; Logger.LogWarning("HUD read-only cursor overlay: " + exception.Message); }
        }
    }

        /// <summary>
        /// Each frame's editor work is delegated to UpdateIntegratedEditor.
        /// </summary>
        private void Update()
    {

        UpdateIntegratedEditor();
    }

        /// <summary>
        /// Every IMGUI event, including layout and repaint, is passed to DrawActive.
        /// </summary>
        private void OnGUI()
    {
        DrawActive();
    }

    /// <summary>
    /// Does nothing if the editor is already open. _open must be true before RefreshHudInputShield
    /// runs, because that method releases the shield whenever _open and the warning flag are both
    /// false. Any drag in progress and a pending reset-all confirmation are cleared.
    /// </summary>
    public void IxtetoShowEditor()
    {
        if (_open) return;
        _open = true;
        RefreshHudInputShield();
        _window = CreateWindow();
        RefreshPresets();
        _dragging = null;
        _confirmResetAll = false;
    }

    /// <summary>
    /// Closing saves settings, clears _open and then releases the shield. Opening goes through
    /// IxtetoShowEditor, so both entry points share the same setup.
    /// </summary>
    public void IxtetoToggleEditor()
    {
        if (_open)
        {
            SaveSettings();
            _open = false;
            ReleaseHudInputShield();
        }
        else
            IxtetoShowEditor();
    }

    /// <summary>
    /// Uses the same close sequence as the toggle and does nothing when the editor is already
    /// closed.
    /// </summary>
    public void IxtetoHideEditor()
    {
        if (!_open) return;
        SaveSettings();
        _open = false;
        ReleaseHudInputShield();
    }

    /// <summary>
    /// Runs the whole layout pass. The steps are the name-button capture, resolution-change
    /// handling, a battle HUD lookup every 2 s, and a per-part decision for every linked part.
    /// After that come collision handling, transparency, previews and a bounds refresh every 0.25
    /// s.
    /// </summary>
    internal void ApplyHudLayoutLate()
    {
        if (_parts.Count == 0) return;
        // When the pass is inactive, LinkTrayForStop is the only step that runs.
        if (!HudPassActive()) { LinkTrayForStop(); return; }
        // Capture is a small state machine. A click inside the zone snapshots the hovered object
        // and sets _capturePending to 2. The next call lowers it to 1, and the one after lowers it
        // to 0 and passes the snapshot to CaptureActualNameButton.
        if (_captureNameButton)
        {
            if (_capturePending > 0)
            {
                _capturePending--;
                if (_capturePending == 0 && _captureNameButton)
                {
                    GameObject clicked = _captureClickSnapshot;
                    _captureClickSnapshot = null;
                    CaptureActualNameButton(clicked);
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                _captureMousePoint = Input.mousePosition;
                if (IsInNameButtonZone(_captureMousePoint))
                {
                    _captureClickSnapshot = UICamera.hoveredObject;
                    // UICamera.hoveredObject can be null at the moment of the click, so the last
                    // NGUI hit is used as a fallback.
                    if (_captureClickSnapshot == null) _captureClickSnapshot = GetLastNGUIHitObject();
                    _capturePending = 2;
                }
                else
                    _captureResult = "Click the white Display Names icon in the bottom-left of the battle.";
            }
        }
        // A resolution change invalidates every part's live bounds and re-checks its exact-size
        // calibration. A measured center is dropped once the aspect differs by 0.035 or more.
        // Nothing in this block sets HasMeasuredCenter back to true.
        if (Screen.width != _lastWidth || Screen.height != _lastHeight)
        {
            _lastWidth = Screen.width; _lastHeight = Screen.height;
            // Move an open editor with its current resolution; otherwise it can
            // remain as an off-screen remnant after 1080p/1200p changes.
            if (_open) _window = CreateWindow();
            Logger.LogInfo("Unity resolution now " + _lastWidth + "x" + _lastHeight);
            float currentAspect = (float)Screen.width / Mathf.Max(1, Screen.height);
            foreach (HudPart resetPart in _parts)
            {
                resetPart.HasLiveBounds = false;
                resetPart.HasCalibration = resetPart.CalWidthSetting.Value == Screen.width &&
                                           resetPart.CalHeightSetting.Value == Screen.height;
                // A saved pixel-center does not transfer safely across aspect
                // ratios, so keep it only until the next measured active game UI.
                if (Mathf.Abs(resetPart.MeasuredAspectSetting.Value - currentAspect) >= 0.035f)
                    resetPart.HasMeasuredCenter = false;
            }
        }
        // The battle HUD lookup is paused while a name-button capture is in progress and otherwise
        // runs at most every 2 s. A failure is logged on each attempt and does not stop the rest
        // of the pass.
        if (!_captureNameButton && Time.unscaledTime >= _nextLookup)
        {
            _nextLookup = Time.unscaledTime + 2.0f;
            try { ConnectKnownBattleHud(false, HudScanAllowed()); }
            catch (Exception exception) { Logger.LogWarning("NGUI lookup: " + exception.Message); }
        }
        // RestoreHudTransparency runs on every part before the per-part branches, and
        // ApplyHudTransparency runs after them, later in this same call.
        foreach (HudPart transparent in _parts) RestoreHudTransparency(transparent);
        EnforceHidePolicy();
        UpdateNativePreviews();
        // Branches are checked in a fixed order: no nodes, emote lock, live changes disabled,
        // hidden, no transform needed, smart layout not ready, then apply. Each part has its own
        // try, so one failing part only sets its error status and the others still run.
        foreach (HudPart part in _parts)
        {
            try
            {
                if (part.Nodes.Count == 0) continue;
                if (IsEmoteLocked(part))
                {
                    HideLive(part);
                    part.RestoredWhenDisabled = false;
                    part.RuntimeStatus = "Hidden by the Emotes setting";
                    continue;
                }
                // With live changes off, Restore runs once: RestoredWhenDisabled blocks repeats on
                // later calls. Every other branch clears that flag, so turning live changes off
                // again restores again.
                if (!_liveEnabled)
                {
                    if (part.Id == "Score") RestoreSuddenDeathGlow();
                    if (!part.RestoredWhenDisabled) Restore(part);
                    part.RestoredWhenDisabled = true;
                    part.RuntimeStatus = "Live changes disabled";
                    continue;
                }
                part.RestoredWhenDisabled = false;
                if (part.Hidden)
                {
                    if (part.Id == "Score") RestoreSuddenDeathGlow();
                    if (_open)
                    {
                        // Keep the editor's layout drag active while the play
                        // pass controls visibility, avoiding a one-frame snap-back.
                        Apply(part);
                        if (part.Orientation > 0) ApplySmartLayout(part);
                        if (part.Id == "CardTrayGroup") ApplyTrayChildren(part);
                    }
                    HideLive(part);
                    part.RuntimeStatus = "Hidden in battle (hitboxes disabled)";
                    continue;
                }
                ShowLive(part);
                // Visibility alone must not disable native NGUI HUD movement,
                // automatic scaling, sprite art selection, or clickability.
                // Apply geometry only when the editor requests a transform.
                if (!PartNeedsTransform(part))
                {
                    RestoreNeutralGroup(part);
                    part.RuntimeStatus = "Native HUD placement (no custom transform)";
                    continue;
                }
                // A vertical score or tray layout waits for SmartReady. Meanwhile the part is
                // restored only if an earlier pass moved it, meaning it has SmartNodes or any node
                // has HasAppliedOffset. Otherwise it is left untouched.
                if (part.Orientation == 1 && (part.Id == "Score" || part.Id == "CardTrayGroup") && !SmartReady(part))
                {
                    // Leaving the original positions untouched is safer than moving
                    // the scoreboard/card-tray onto whatever HUD happened to exist.
                    bool wasSmart = part.SmartNodes.Count > 0;
                    foreach (HudNode node in part.Nodes) if (node.HasAppliedOffset) wasSmart = true;
                    if (wasSmart) Restore(part);
                    part.RuntimeStatus = "Original layout retained: " + part.SmartStatus;
                    continue;
                }
                Apply(part);
                if (part.Orientation > 0)
                {
                    try { ApplySmartLayout(part); }
                    catch (Exception layoutException)
                    {
                        // Smart failure must never leave a half-moved native HUD.
                        Restore(part);
                        part.SmartStatus = "Smart layout halted safely: " + layoutException.Message;
                    }
                }
                else if (part.SmartNodes.Count > 0 && part.Id != "CardTrayGroup")
                    RestoreSmart(part);
                if (part.Id == "CardTrayGroup")
                {
                    // Tray children are re-applied only when orientation is not 0 or some child
                    // differs from its default. A child differs if it is unlocked, hidden, or is
                    // the Backdrop and is detached or scaled more than 0.001 from 1. The energy
                    // horizontal lock also counts. A Backdrop ScaleX of 1.0005 counts as
                    // unchanged.
                    bool childChange = false;
                    foreach (TrayChild child in _trayChildren)
                        if (child.Unlocked || child.Hidden || (child.Key == "Backdrop" && (child.Detached || Mathf.Abs(child.ScaleX - 1f) > 0.001f || Mathf.Abs(child.ScaleY - 1f) > 0.001f))) childChange = true;
                    if (_energyHorizontalLock) childChange = true;
                    if (part.Orientation != 0 || childChange) ApplyTrayChildren(part);
                    if (part.Orientation == 1) LockEnergyNumberToBolt(part);
                }
            }
            catch (Exception exception)
            {
                // The exception type and message become the part's status and are logged on each
                // failing pass.
                part.RuntimeStatus = "ERROR: " + exception.GetType().Name + ": " + exception.Message;
                Logger.LogWarning(part.Label + ": " + part.RuntimeStatus);
            }
        }
        // FindPart returns null when no Score part was added, and that null is passed on as is.
        FollowScoreDeathTimers(FindPart("Score"));
        UpdateCircularEnergyArt();
        // Constraining and collision resolution run only while the editor is open with live
        // changes on. Constraining also requires CollisionPassNeeded to return true.
        if (_open && _liveEnabled && CollisionPassNeeded())
            foreach (HudPart constrained in _parts) ConstrainHudPart(constrained);
        if (_open && _liveEnabled) ResolveHudCollisions();
        ApplyHudTransparency();
        EnforceScoreClickThrough();
        UpdateCircularEnergyArt();
        UpdateNativePreviews();
        RefreshMinimapPortraitRotation(FindPart("Minimap"));
        // Preview must follow the actual zoom-dependent drawn bounds.
        if (_open && Time.unscaledTime >= _nextLiveBoundsUpdate)
        {
            // Bounds are refreshed at most every 0.25 s, and only for linked parts that are not
            // hidden. A failure is logged per part without stopping the others.
            _nextLiveBoundsUpdate = Time.unscaledTime + 0.25f;
            foreach (HudPart part in _parts)
                if (part.Nodes.Count > 0 && !part.Hidden)
                {
                    try { ReadLiveBounds(part); }
                    catch (Exception exception) { Logger.LogWarning("Live preview bounds for " + part.Label + ": " + exception.Message); }
                }
        }
    }

    /// <summary>
    /// Returns the nearest Canvas on r or its parents, or null when r is null, no canvas exists, or
    /// the canvas renders in world space.
    /// </summary>
    private static Canvas GetScreenCanvas(RectTransform r)
    {
        if (r == null) return null;
        Canvas c = r.GetComponentInParent<Canvas>();
        return c != null && c.renderMode != RenderMode.WorldSpace ? c : null;
    }

    /// <summary>
    /// Produces a path of the form scene|/name[index]/..., for example Battle|/UI Root[0]/Btn[2].
    /// Slashes inside names become underscores so the separator stays unambiguous. The transform
    /// must be non-null, because its scene is read before the loop.
    /// </summary>
    private static string ObjectPath(Transform transform)
    {
        string scene = transform.gameObject.scene.name;
        StringBuilder path = new StringBuilder();
        while (transform != null)
        {
            path.Insert(0, "/" + transform.name.Replace("/", "_") + "[" + transform.GetSiblingIndex() + "]");
            transform = transform.parent;
        }
        return scene + "|" + path;
    }

    /// <summary>
    /// Results are cached per layer and the cache is cleared whenever Time.frameCount changes. A
    /// cached camera that has been destroyed compares equal to null and is looked up again. A miss
    /// is not cached, so repeated misses in one frame rescan each time.
    /// </summary>
    private static Camera FindUICamera(int layer)
    {
        if (uiCameraFrame != Time.frameCount) { uiCameraByLayer.Clear(); uiCameraFrame = Time.frameCount; }
        Camera cached;
        if (uiCameraByLayer.TryGetValue(layer, out cached) && cached != null) return cached;
        Camera best = null;
        float bestDepth = float.NegativeInfinity;
        UICamera[] uiCameras = Resources.FindObjectsOfTypeAll<UICamera>();
        for (int i = 0; i < uiCameras.Length; i++)
        {
            UICamera candidate = uiCameras[i];
            // Resources.FindObjectsOfTypeAll also returns inactive objects and assets. The scene
            // validity check removes prefab assets, and activeInHierarchy removes inactive
            // objects.
            if (candidate == null || !candidate.gameObject.scene.IsValid() || !candidate.gameObject.activeInHierarchy) continue;
            if (candidate.eventType != UICamera.EventType.UI_3D && candidate.eventType != UICamera.EventType.UI_2D) continue;
            Camera camera = candidate.cachedCamera;
            // Bit test on the culling mask: layer 5 checks 1 << 5 = 32. Among matching NGUI UI
            // cameras, the highest depth wins.
            if (camera == null || !camera.isActiveAndEnabled || (camera.cullingMask & (1 << layer)) == 0) continue;
            if (camera.depth > bestDepth) { best = camera; bestDepth = camera.depth; }
        }
        // Fallback for orthographic/world-space variants whose NGUI wrapper was
        // destroyed or not yet registered. Keep this scan only on a cache miss.
        if (best == null)
            foreach (Camera camera in Camera.allCameras)
            {
                if (camera == null || !camera.isActiveAndEnabled || (camera.cullingMask & (1 << layer)) == 0) continue;
                // In the fallback, orthographic cameras get a 1000 bonus. An orthographic camera
                // at depth -1 scores 999 and beats a perspective camera at depth 5.
                float depth = camera.depth + (camera.orthographic ? 1000f : 0f);
                if (depth > bestDepth) { best = camera; bestDepth = depth; }
            }
        if (best != null) uiCameraByLayer[layer] = best;
        return best;
    }

    /// <summary>
    /// Uses the camera of the first NGUI widget in the hierarchy that has one; the search includes
    /// the root and inactive children. If no widget yields a camera, the root's own layer is used.
    /// </summary>
    private static Camera FindNGUICamera(Transform root)
    {
        foreach (Component component in root.GetComponentsInChildren<Component>(true))
            if (IsNGUIWidget(component))
            {
                Camera c = FindUICamera(component.gameObject.layer);
                if (c != null) return c;
            }
        return FindUICamera(root.gameObject.layer);
    }

    /// <summary>
    /// The candidate must be active, in a valid scene, and under a root named UI Root. The chain is
    /// matched from its last entry upward, so {"HUD", "Score"} matches any .../HUD/Score. An empty
    /// chain accepts any such candidate.
    /// </summary>
    private static bool MatchesSuffix(Transform candidate, string[] chain)
    {
        if (candidate == null || !candidate.gameObject.activeInHierarchy || !candidate.gameObject.scene.IsValid()) return false;
        Transform root = candidate.root;
        if (root == null || root.name != "UI Root") return false;
        Transform cursor = candidate;
        for (int i = chain.Length - 1; i >= 0; i--)
        {
            if (cursor == null || cursor.name != chain[i]) return false;
            cursor = cursor.parent;
        }
        return true;
    }

    /// <summary>
    /// Builds a path without a scene prefix, using name#sibling segments such as /UI
    /// Root#0/HUD#3/Score#1. Returns an empty string for null.
    /// </summary>
    private static string StableHudPath(Transform t)
    {
        if (t == null || t.root == null) return "";
        List<string> p = new List<string>();
        while (t != null)
        {
            p.Add(t.name.Replace("/", "_") + "#" + t.GetSiblingIndex());
            t = t.parent;
        }
        p.Reverse();
        return "/" + string.Join("/", p.ToArray());
    }

    // Read-only migration helper. Names without a #sibling suffix are the old format.
    private static string LegacyStableHudPath(Transform t)
    {
        // Works only under UI Root and omits sibling indexes, so siblings with the same name
        // produce identical paths.
        if (t == null || t.root == null || t.root.name != "UI Root") return "";
        List<string> p = new List<string>();
        while (t != null)
        {
            p.Add(t.name.Replace("/", "_"));
            t = t.parent;
        }
        p.Reverse();
        return "/" + string.Join("/", p.ToArray());
    }

    /// <summary>
    /// Scans every live MonoBehaviour whose type name is one of the two report controllers and
    /// reads its button field. Each candidate needs a widget, a camera and bounds. Its normalized
    /// center must fall inside x -0.03..0.20 and y 0.75..1.06, and it is scored by distance to
    /// (0.031, 0.943). A center at (0.05, 0.90) scores 0.019 + 0.043 = 0.062.
    /// </summary>
    private Transform FindGameBattleReportButton()
    {
        // Prefer the game's own controller fields.
        Transform best = null;
        float bestDistance = float.MaxValue;
        int candidates = 0;
        MonoBehaviour[] behaviours = Resources.FindObjectsOfTypeAll<MonoBehaviour>();
        for (int b = 0; b < behaviours.Length; b++)
        {
            MonoBehaviour behaviour = behaviours[b];
            if (behaviour == null || behaviour.gameObject == null) continue;
            if (!behaviour.gameObject.scene.IsValid() || !behaviour.gameObject.activeInHierarchy) continue;
            string name = behaviour.GetType().Name;
            if (name != "IngameBattleReport" && name != "IngameDetailBattleReport") continue;
            FieldInfo field = behaviour.GetType().GetField(name == "IngameDetailBattleReport" ? "btnObj" : "btnSprite", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null) continue;
            Transform candidate = SerializedTransform(field.GetValue(behaviour));
            if (candidate == null)
            {
                // When the first field held nothing usable, btnSprite is read as a second choice.
                field = behaviour.GetType().GetField("btnSprite", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) candidate = SerializedTransform(field.GetValue(behaviour));
            }
            if (candidate == null || !candidate.gameObject.activeInHierarchy) continue;
            UIWidget widget = candidate.GetComponent<UIWidget>();
            if (widget == null) widget = candidate.GetComponentInChildren<UIWidget>();
            if (widget == null) continue;
            Camera camera = GetWidgetCamera(widget);
            Rect legacyBounds;
            if (camera == null || !TryGetLegacyBounds(widget, camera, out legacyBounds)) continue;
            Vector2 legacyCenter = legacyBounds.center;
            float legacyX = legacyCenter.x / Mathf.Max(1.0f, Screen.width);
            float legacyY = legacyCenter.y / Mathf.Max(1.0f, Screen.height);
            if (legacyX < -0.03f || legacyX > 0.20f || legacyY < 0.75f || legacyY > 1.06f) continue;
            float distance = Mathf.Abs(legacyX - 0.031f) + Mathf.Abs(legacyY - 0.943f);
            Transform clickable = FindTightClickableAncestor(candidate);
            if (clickable == null) continue;
            candidates++;
            if (distance < bestDistance) { bestDistance = distance; best = clickable; }
        }
        // When several candidates were found and even the best scores above 0.12, no button is
        // returned, rather than picking among distant matches.
        if (best != null && candidates > 1 && bestDistance > 0.12f) return null;
        if (best != null) _nameButtonDiagnostics = "Game-controller button identified (not camera): " + ObjectPath(best);
        return best;
    }

    // Mono fields may expose either Transform or MonoBehaviour/GameObject.
    private static Transform SerializedTransform(object value)
    {
        // Transform is itself a Component and takes the first branch. Any value that is neither a
        // Component nor a GameObject returns null.
        Component component = value as Component;
        if (component != null) return component.transform;
        GameObject go = value as GameObject;
        if (go != null) return go.transform;
        return value as Transform;
    }

    /// <summary>
    /// Checks the visual and up to three of its ancestors. It stops as soon as a level's subtree,
    /// including inactive children, holds more than 16 widgets, so a large container is never
    /// chosen. It returns the first level with a clickable component, or the visual itself if none
    /// qualifies.
    /// </summary>
    private static Transform FindTightClickableAncestor(Transform visual)
    {
        Transform result = visual;
        Transform cursor = visual;
        for (int depthCount = 0; depthCount < 4 && cursor != null; depthCount++, cursor = cursor.parent)
        {
            if (cursor.GetComponentsInChildren<UIWidget>(true).Length > 16) break;
            if (!HasClickableComponent(cursor)) continue;
            result = cursor;
            break;
        }
        return result;
    }

    /// <summary>
    /// Returns the UI camera for the widget's layer, or null for a null widget.
    /// </summary>
    private static Camera GetWidgetCamera(UIWidget widget)
    {
        if (widget == null) return null;
        // Overlay HUD layers use their own UI cameras.
        return FindUICamera(widget.gameObject.layer);
    }
}
}
