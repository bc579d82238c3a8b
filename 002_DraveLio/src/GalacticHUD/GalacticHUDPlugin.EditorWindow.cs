/*
 * Draws the in-game HUD editor window with Unity IMGUI and maps HUD parts between reference-image
 * pixels, the preview viewport and texture coordinates. DrawWindow lays out a preview, command
 * buttons, a list of HUD parts with an expandable Card Tray, and an inspector column. The list
 * buttons write the shared selection state (_selected, _trayQuickTab, _selectedTrayChild), and
 * DrawSelectionInspector reads it in the same pass to edit either a whole part or one tray child.
 * The geometry helpers divide by RefWidth/RefHeight to turn reference pixels into fractions, and
 * flip Y for texture coordinates because UVs start at the bottom. Most edits end with a
 * SaveSettings call.
 */
using UnityEngine;
using System.IO;
using System.Globalization;
namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        void DrawWindow(int id)
        {
            // Columns are laid out from the right edge. With w = 1200, effectsX = 835 and rightMax
            // = 615, so the preview is 579 wide; on a 1920x1080 screen its height is min(579 /
            // 1.78 ≈ 326, h - 278).
            float w = _window.width, h = _window.height;
            const float menuW = 210f, effectsW = 350f, gap = 10f;
            float effectsX = w - effectsW - 15f, rightMax = effectsX - menuW - gap;
            float editorW = Mathf.Max(180f, rightMax - 36f);
            // The aspect is floored at 0.75 so portrait screens cannot make the preview taller
            // than about 4/3 of its width, and the Max(1, …) keeps a zero screen height from
            // dividing by zero.
            float editorAspect = Mathf.Max(.75f, (float)Screen.width / Mathf.Max(1, Screen.height));
            float editorH = Mathf.Min(editorW / editorAspect, h - 278f);
            var editorRect = new Rect(17f, 68f, editorW, Mathf.Max(110f, editorH));
            StableHudLabel(new Rect(18f, 33f, rightMax - 30f, 23f),
                "Pixel calculator | " + Screen.width + " x " + Screen.height + " | Cyan outlines = observed NGUI bounds");
            // Closing saves first, then clears _open and releases the input shield.
            if (GUI.Button(new Rect(w - 112f, 7f, 97f, 26f), "SAVE / EXIT")) { SaveSettings(); _open = false; ReleaseHudInputShield(); }
            DrawPreview(editorRect);
            float y = editorRect.yMax + 10f;
            // Three buttons sit at 17, 23 + commandW and 29 + 2·commandW, which leaves 6 px gaps
            // between them. Subtracting 18 before dividing by three keeps the row inside the
            // preview width, and each button is capped at 176 px.
            float commandW = Mathf.Min(176f, (editorW - 18f) / 3f);
            if (GUI.Button(new Rect(17f, y, commandW, 29f), "Refresh HUD links"))
                ConnectKnownBattleHud(true, true);
            if (GUI.Button(new Rect(23f + commandW, y, commandW, 29f), "Calibrate + CSV"))
                RecalibrateAndReport();
            if (GUI.Button(new Rect(29f + commandW * 2f, y, commandW, 29f), "Export UI audit"))
                ExportExactUiResearch();
            y += 35f;
            StableHudLabel(new Rect(19f, y, editorW - 6f, 34f), _connectionSummary);
            y += 43f;

            if (GUI.Button(new Rect(17f, y, 114f, 27f), "Save layout")) SaveSettings();
            if (GUI.Button(new Rect(138f, y, 114f, 27f), "Reset selected"))
            {
                // When a tray child is selected, only that child is reset. Resetting the Ability
                // child also clears _looseAbility, so the ability goes back under the tray.
                if (_trayQuickTab && _parts[_selected].Id == "CardTrayGroup")
                {
                    TrayChild cur = _trayChildren[_selectedTrayChild]; ResetTrayChild(cur);
                    if (cur.Key == "Ability") _looseAbility = false;
                    SaveSettings(false); _message = cur.Label + " reset.";
                }
                else ResetSelected(false);
            }
            // Reset-all needs two clicks. The first click only arms _confirmResetAll and changes
            // the caption; the second click calls ResetAllToDefault.
            if (GUI.Button(new Rect(259f, y, 154f, 27f), _confirmResetAll ? "CONFIRM RESET ALL" : "Reset whole layout"))
            {
                if (_confirmResetAll) ResetAllToDefault();
                else { _confirmResetAll = true; _message = "Click again to reset every HUD element."; }
            }
            if (GUI.Button(new Rect(420f, y, 106f, 27f), _liveEnabled ? "Live: ON" : "Live: OFF"))
            {
                _liveEnabled = !_liveEnabled;
                // Switching live mode off calls Restore on every part before the new state is
                // saved.
                if (!_liveEnabled) foreach (var p in _parts) Restore(p);
                SaveSettings();
            }
            if (GUI.Button(new Rect(533f, y, 154f, 27f), _showLiveOutlines ? "Outlines: ON" : "Outlines: OFF"))
                _showLiveOutlines = !_showLiveOutlines;

            // Left command list is intentionally clean: only Card Tray is expandable.
            GUI.Box(new Rect(rightMax, 65f, menuW, h - 151f), "");
            StableHudLabel(new Rect(rightMax + 9f, 74f, menuW - 16f, 24f), "HUD ELEMENTS");
            float hudY = 103f;
            for (int i = 0; i < _parts.Count; i++)
            {
                HudPart p = _parts[i];
                // The Card Tray is left out of the flat list because it gets its own expandable
                // entry below. Parts for which IsEmoteLocked is true are not listed at all.
                if (p.Id == "CardTrayGroup" || IsEmoteLocked(p)) continue;
                // A plain part shows the "> " marker only when tray-child mode is off, since
                // _selected still points at the tray while a child is chosen.
                bool selected = i == _selected && !_trayQuickTab;
                if (GUI.Button(new Rect(rightMax + 7f, hudY, menuW - 14f, 28f), (selected ? "> " : "") + p.Label))
                { _selected = i; _trayQuickTab = false; _dragging = null; _numericForPart = -1; }
                hudY += 31f;
            }
            HudPart tray = FindPart("CardTrayGroup");
            if (tray != null)
            {
                int trayIndex = _parts.IndexOf(tray);
                // The header click selects the tray as a whole part and toggles whether its
                // children are listed.
                if (GUI.Button(new Rect(rightMax + 7f, hudY, menuW - 14f, 30f), (_trayExpanded ? "[-] " : "[+] ") + "Card Tray"))
                { _selected = trayIndex; _trayQuickTab = false; _trayExpanded = !_trayExpanded; _numericForPart = -1; _dragging = null; }
                hudY += 34f;
                if (_trayExpanded)
                {
                    for (int c = 0; c < _trayChildren.Count; c++)
                    {
                        TrayChild child = _trayChildren[c];
                        if (GUI.Button(new Rect(rightMax + 17f, hudY, menuW - 24f, 27f), (_trayQuickTab && _selectedTrayChild == c ? "> " : "  ") + child.Label + (child.Unlocked ? " [FREE]" : "")))
                        { _selected = trayIndex; _selectedTrayChild = c; _trayQuickTab = true; _dragging = null; _dragLooseAbility = false; _trayChildDragging = false; SyncTrayInputs(child); }
                        hudY += 29f;
                    }
                }
            }
            // The hint's Y is clamped to h - 125 so it stays inside the list box, which ends at h
            // - 86.
            StableHudLabel(new Rect(rightMax + 8f, Mathf.Min(hudY + 9f, h - 125f), menuW - 18f, 42f), "Select a piece. Expand Card Tray to move its children.");

            // Right option panel.
            GUI.Box(new Rect(effectsX, 65f, effectsW, h - 151f), "");
            DrawSelectionInspector(effectsX + 9f, 76f, effectsW - 18f, h - 243f);

            Fill(new Rect(15f, h - 79f, w - 30f, 1f), new Color(.8f, .8f, .8f, .25f));
            StableHudLabel(new Rect(19f, h - 73f, w - 38f, 39f), _message);
            StableHudLabel(new Rect(19f, h - 30f, w - 38f, 20f), "F11 HUD editor | F8 Manager | HUD artwork and click areas use verified live NGUI bindings");
            // The drag strip stops at w - 118 so that clicks on the SAVE / EXIT button, which
            // starts at w - 112, reach the button instead of moving the window. The HUD cursor is
            // drawn last so it appears above every control.
            GUI.DragWindow(new Rect(0, 0, w - 118f, 29f)); DrawHudCursorOnModalWindow();
        }


        /// <summary>
        /// Draws the controls top to bottom, with cy carrying the running Y offset. part is true
        /// only when a tray child is selected; in that case child is the active target and p is the
        /// tray.
        /// </summary>
        void DrawSelectionInspector(float x, float y, float width, float availableHeight)
        {
            HudPart p = _parts[_selected];
            bool part = _trayQuickTab && p.Id == "CardTrayGroup";
            TrayChild child = part ? _trayChildren[_selectedTrayChild] : null;
            float cy = y;
            StableHudLabel(new Rect(x, cy, width, 24f), "SELECTED: " + (part ? child.Label : p.Label)); cy += 28f;
            StableHudLabel(new Rect(x, cy, width, 36f), part ? "Child of Card Tray | " + (child.Unlocked ? "Independent" : "Locked to parent") : (p.RuntimeStatus ?? "Not connected")); cy += 39f;
            float half = (width - 8f) * .5f;
            // Smart Vertical is offered only for the whole Card Tray or Score part, never for a
            // tray child. When it is unavailable the toggle is drawn unticked.
            bool smartVerticalAllowed = !part && (p.Id == "CardTrayGroup" || p.Id == "Score");
            // GUI.enabled is saved here and restored after each group, so a control that is only
            // sometimes valid does not leave later controls disabled.
            bool wasEnabled = GUI.enabled;
            GUI.enabled = wasEnabled && smartVerticalAllowed;
            bool smartVertical = GUI.Toggle(new Rect(x, cy, half, 26f), smartVerticalAllowed && p.Orientation == 1, "Smart Vertical");
            if (smartVerticalAllowed && smartVertical != (p.Orientation == 1)) { SetOrientation(p, smartVertical ? 1 : 0); }
            GUI.enabled = wasEnabled;
            // A tray child can be unlocked only in child mode. The Ability child also needs the
            // tray to have at least two nodes.
            bool canUnlockAbility = part && (child.Key != "Ability" || p.Nodes.Count >= 2);
            GUI.enabled = wasEnabled && canUnlockAbility;
            bool wantsLocked = GUI.Toggle(new Rect(x + half + 8f, cy, half - 8f, 26f), !part || !child.Unlocked, "Lock to Parent");
            // The toggle shows "locked", so wantsLocked == Unlocked means the user flipped it. For
            // example, a locked child (Unlocked false) that the user unticks gives wantsLocked
            // false, which equals Unlocked and triggers the change.
            if (canUnlockAbility && wantsLocked == child.Unlocked)
            {
                // When the Ability child is being freed, a vertical tray resets its offset to 0,0.
                // In other orientations BeginAbilityChildEditing runs before Unlocked is set.
                if (!child.Unlocked && child.Key == "Ability")
                {
                    if (p.Orientation == 1) {
                        child.X = 0f;
                        child.Y = 0f;
                        SyncTrayInputs(child);
                    }
                    else
                        BeginAbilityChildEditing(child);
                }
                child.Unlocked = !wantsLocked;
                // Freeing the Ability child copies its placement into the loose-ability state, and
                // locking it again clears _looseAbility.
                if (child.Key == "Ability")
                {
                    if (child.Unlocked) SyncLooseAbilityFromChild(child);
                    else _looseAbility = false;
                }
                RestoreTrayVisibility(child);
                SaveSettings(false);
            }
            GUI.enabled = wasEnabled; cy += 30f;
            // The hide toggle acts on the child or on the whole part. Unhiding a whole part also
            // calls ShowLive.
            bool hidden = GUI.Toggle(new Rect(x, cy, half, 26f), (part ? child.Hidden : p.Hidden), "Hide element");
            if (hidden != (part ? child.Hidden : p.Hidden))
            { if (part) { child.Hidden = hidden; RestoreTrayVisibility(child); } else { p.Hidden = hidden; if (!hidden) ShowLive(p); } SaveSettings(false); }
            // Detach backing applies only to the Backdrop child and is drawn unticked for anything
            // else.
            bool detachBack = part && child.Key == "Backdrop";
            GUI.enabled = wasEnabled && detachBack;
            bool detached = GUI.Toggle(new Rect(x + half + 8f, cy, half - 8f, 26f), detachBack && child.Detached, "Detach backing");
            if (detachBack && detached != child.Detached) { child.Detached = detached; SaveSettings(false); }
            GUI.enabled = wasEnabled; cy += 29f;
            bool energyChild = part && child.Key == "Energy";
            // The horizontal-lock toggle is disabled while circularEnergy is set. A change is also
            // written to _energyHorizontalLockSetting.
            GUI.enabled = wasEnabled && energyChild && !circularEnergy;
            bool energyAxis = GUI.Toggle(new Rect(x, cy, width, 26f), energyChild && _energyHorizontalLock, "Keep energy meter horizontal");
            if (energyChild && energyAxis != _energyHorizontalLock) { _energyHorizontalLock = energyAxis; _energyHorizontalLockSetting.Value = energyAxis; SaveSettings(false); }
            GUI.enabled = wasEnabled;
            cy += 32f;
            if (energyChild) { StableHudLabel(new Rect(x, cy, width, 23f), "Energy number: upright; anchored to live bolt"); cy += 25f; }
            if (!part && p.Id == "Minimap")
            {
                // These buttons set the minimap orientation: 1 means vertical and 2 means
                // horizontal.
                if (GUI.Button(new Rect(x, cy, half - 3f, 25f), "Vertical minimap")) SetOrientation(p, 1);
                if (GUI.Button(new Rect(x + half + 4f, cy, half - 4f, 25f), "Horizontal minimap")) SetOrientation(p, 2);
                cy += 29f; StableHudLabel(new Rect(x, cy, width, 20f), "Rotation trim: " + _minimapAngleTrim.ToString("0.0") + "°"); cy += 20f;
                float nextTrim = GUI.HorizontalSlider(new Rect(x + 5f, cy + 3f, width - 12f, 20f), _minimapAngleTrim, -180f, 180f);
                // The trim slider saves only when it has moved by more than 0.01 degrees, so
                // redrawing an unchanged slider does not save every frame.
                if (Mathf.Abs(nextTrim - _minimapAngleTrim) > .01f) { _minimapAngleTrim = nextTrim; SaveSettings(false); }
                cy += 27f;
                if (GUI.Button(new Rect(x, cy, width, 26f), "Reset angle trim")) { _minimapAngleTrim = 0f; SaveSettings(false); }
                cy += 30f;
            }
            if (!part && p.Orientation == 1 && p.Id != "Minimap")
            {
                if (p.Id == "Score" || p.Id == "CardTrayGroup")
                {
                    // Score and Card Tray keep separate row-spacing factors, ranging from 0.75 to
                    // 1.25 and shown as 75–125 %. The slider result is written back on every draw.
                    float current = p.Id == "Score" ? _scoreVerticalSpacing : _cardVerticalSpacing;
                    StableHudLabel(new Rect(x, cy, width, 20f), "Smart row spacing: " + Mathf.RoundToInt(current * 100f) + "%");
                    cy += 20f;
                    float next = GUI.HorizontalSlider(new Rect(x + 5f, cy + 3f, width - 12f, 20f), current, .75f, 1.25f);
                    if (p.Id == "Score") { _scoreVerticalSpacing = next; } else { _cardVerticalSpacing = next; }
                    cy += 27f;
                }
            }
            StableHudLabel(new Rect(x, cy, width, 22f), "TRANSFORM / MOVE"); cy += 26f;
            // A child that is still locked to the tray has its transform controls drawn disabled.
            // Whole parts always allow them.
            bool absoluteAllowed = !part || child.Unlocked;
            GUI.enabled = wasEnabled && absoluteAllowed;
            if (part)
            {
                // The field named third is actually a quarter of the width minus three 5 px gaps,
                // because this row holds four fields.
                float third = (width - 15f) * .25f;
                StableHudLabel(new Rect(x, cy, third, 18f), "X px"); StableHudLabel(new Rect(x + third + 5f, cy, third, 18f), "Y px");
                StableHudLabel(new Rect(x + third * 2f + 10f, cy, third, 18f), "W %"); StableHudLabel(new Rect(x + third * 3f + 15f, cy, third, 18f), "H %"); cy += 19f;
                child.TypedX = GUI.TextField(new Rect(x, cy, third, 26f), child.TypedX, 12);
                child.TypedY = GUI.TextField(new Rect(x + third + 5f, cy, third, 26f), child.TypedY, 12);
                child.TypedSX = GUI.TextField(new Rect(x + third * 2f + 10f, cy, third, 26f), child.TypedSX, 8);
                child.TypedSY = GUI.TextField(new Rect(x + third * 3f + 15f, cy, third, 26f), child.TypedSY, 8);
                cy += 32f;
                if (GUI.Button(new Rect(x, cy, width, 27f), "Apply X / Y / width / height"))
                {
                    int pxX, pxY; float pwX, pwY; var ci = CultureInfo.InvariantCulture;
                    bool okX = int.TryParse(child.TypedX, out pxX), okY = int.TryParse(child.TypedY, out pxY);
                    bool okSX = float.TryParse(child.TypedSX, NumberStyles.Float, ci, out pwX), okSY = float.TryParse(child.TypedSY, NumberStyles.Float, ci, out pwY);
                    // Input is accepted only if all four fields parse, X and Y lie within ± the
                    // screen size in pixels, and width and height are between 30 and 300 %.
                    // Otherwise only the message changes.
                    if (okX && okY && okSX && okSY && Mathf.Abs(pxX) <= Screen.width && Mathf.Abs(pxY) <= Screen.height && pwX >= 30f && pwX <= 300f && pwY >= 30f && pwY <= 300f)
                    {
                        // Pixels become screen fractions; for example, X = 192 on a 1920-wide
                        // screen is stored as 0.1. The Max(1, …) guards against a zero screen
                        // size.
                        child.X = pxX / (float)Mathf.Max(1, Screen.width); child.Y = pxY / (float)Mathf.Max(1, Screen.height);
                        child.ScaleX = pwX * .01f; child.ScaleY = pwY * .01f;
                        if (child.Key == "Ability") SyncLooseAbilityFromChild(child);
                        SaveSettings(false);
                    } else _message = "Use X/Y inside the screen and width/height 30-300%.";
                }
                cy += 33f;
                StableHudLabel(new Rect(x, cy, width, 19f), "X: " + Mathf.RoundToInt(child.X * Screen.width) + "    Y: " + Mathf.RoundToInt(child.Y * Screen.height)); cy += 19f;
                // Position sliders cover -1 to 1, which is plus or minus one full screen. The
                // scale sliders below cover 0.3 to 3.
                float nextX = GUI.HorizontalSlider(new Rect(x + 4f, cy + 3f, half - 10f, 18f), child.X, -1f, 1f);
                float nextY = GUI.HorizontalSlider(new Rect(x + half + 6f, cy + 3f, half - 10f, 18f), child.Y, -1f, 1f);
                cy += 26f;
                StableHudLabel(new Rect(x, cy, width, 19f), "Width: " + Mathf.RoundToInt(child.ScaleX * 100f) + "%    Height: " + Mathf.RoundToInt(child.ScaleY * 100f) + "%"); cy += 19f;
                float nextSX = GUI.HorizontalSlider(new Rect(x + 4f, cy + 3f, half - 10f, 18f), child.ScaleX, .3f, 3f);
                float nextSY = GUI.HorizontalSlider(new Rect(x + half + 6f, cy + 3f, half - 10f, 18f), child.ScaleY, .3f, 3f);
                cy += 29f;
                // A change counts only above 0.0001, so an untouched slider does not resync the
                // inputs or save on every repaint.
                if (Mathf.Abs(child.X - nextX) > .0001f || Mathf.Abs(child.Y - nextY) > .0001f || Mathf.Abs(child.ScaleX - nextSX) > .0001f || Mathf.Abs(child.ScaleY - nextSY) > .0001f)
                {
                    child.X = nextX; child.Y = nextY; child.ScaleX = nextSX; child.ScaleY = nextSY;
                    if (child.Key == "Ability") SyncLooseAbilityFromChild(child);
                    SyncTrayInputs(child); SaveSettings(false);
                }
            }
            else
            {
                // In whole-part mode the text fields come from EnsureNumericFields, and
                // ApplyNumericFields parses them back into p.
                EnsureNumericFields();
                float third = (width - 10f) / 3f;
                StableHudLabel(new Rect(x, cy, third, 19f), "X px");
                StableHudLabel(new Rect(x + third + 5f, cy, third, 19f), "Y px");
                StableHudLabel(new Rect(x + (third + 5f) * 2f, cy, third, 19f), "Size %");
                cy += 19f;
                _typedX = GUI.TextField(new Rect(x, cy, third, 27f), _typedX, 12);
                _typedY = GUI.TextField(new Rect(x + third + 5f, cy, third, 27f), _typedY, 12);
                _typedSize = GUI.TextField(new Rect(x + (third + 5f) * 2f, cy, third, 27f), _typedSize, 8);
                cy += 32f;
                if (GUI.Button(new Rect(x, cy, half - 3f, 27f), "Apply values")) ApplyNumericFields(p);
                if (GUI.Button(new Rect(x + half + 4f, cy, half - 4f, 27f), "Read sliders")) { _numericForPart = -1; EnsureNumericFields(); }
                cy += 34f;
                StableHudLabel(new Rect(x, cy, width, 18f), "X: " + Mathf.RoundToInt(p.DX * Screen.width) + "    Y: " + Mathf.RoundToInt(p.DY * Screen.height)); cy += 20f;
                // DX, DY and Scale are written straight from the sliders on every draw; this
                // branch does not call SaveSettings.
                p.DX = GUI.HorizontalSlider(new Rect(x + 4f, cy + 2f, half - 10f, 18f), p.DX, -1f, 1f);
                p.DY = GUI.HorizontalSlider(new Rect(x + half + 6f, cy + 2f, half - 10f, 18f), p.DY, -1f, 1f);
                cy += 26f;
                StableHudLabel(new Rect(x, cy, width, 19f), "Scale: " + Mathf.RoundToInt(p.Scale * 100f) + "%"); cy += 19f;
                p.Scale = GUI.HorizontalSlider(new Rect(x + 5f, cy + 2f, width - 12f, 18f), p.Scale, .5f, 2f);
                cy += 29f;
            }
            GUI.enabled = wasEnabled;
            if (!part && p.Orientation == 1 && p.Id != "Minimap")
            {
                if (GUI.Button(new Rect(x, cy, width, 26f), p.Id == "Score" ? "Snap scoreboard right" : "Snap card tray left"))
                { float snapHalf = (p.Id == "Score" ? 210f : 230f) / RefWidth * p.Scale * .5f; p.DX = (p.Id == "Score" ? .975f - snapHalf : .025f + snapHalf) - p.CenterX; p.DY = .5f - p.CenterY; _numericForPart = -1; SaveSettings(false); }
                cy += 30f;
            }
            if (!part && p.Id == "QuickCommand" && GUI.Button(new Rect(x, cy, width, 25f), "Identify display-names button")) _message = "Player names use the game controller binding automatically.";
            if (!part && p.Id == "QuickCommand") cy += 28f;
            // In whole-part mode this button calls ResetSelected(true), while "Reset selected" in
            // the window calls ResetSelected(false).
            if (!part && GUI.Button(new Rect(x, cy, width, 25f), "Clear binding (re-identify)")) ResetSelected(true);
            if (!part) cy += 30f;

            StableHudLabel(new Rect(x, cy, width, 19f), "NAMED LAYOUT PRESETS"); cy += 21f;
            _presetName = GUI.TextField(new Rect(x, cy, width, 25f), _presetName, 36); cy += 30f;
            if (GUI.Button(new Rect(x, cy, half - 3f, 27f), "Save preset")) SavePreset();
            if (GUI.Button(new Rect(x + half + 4f, cy, half - 4f, 27f), "Load selected")) LoadPreset(); cy += 31f;
            if (_presetFiles.Count > 0)
            {
                // Adding Count before the modulo keeps the index non-negative when stepping back
                // from 0, so index 0 of 3 wraps to 2.
                if (GUI.Button(new Rect(x, cy, 25f, 24f), "<")) _presetIndex = (_presetIndex - 1 + _presetFiles.Count) % _presetFiles.Count;
                if (GUI.Button(new Rect(x + width - 25f, cy, 25f, 24f), ">")) _presetIndex = (_presetIndex + 1) % _presetFiles.Count;
                StableHudLabel(new Rect(x + 31f, cy + 2f, width - 65f, 21f), Path.GetFileNameWithoutExtension(_presetFiles[_presetIndex])); cy += 31f;
            }
            else StableHudLabel(new Rect(x + 4f, cy + 2f, width - 8f, 20f), "No saved presets yet");
        }
        /// <summary>
        /// Position comes from reference pixels, but Width and Height are already fractions, so
        /// each is scaled to the viewport differently.
        /// </summary>
        Rect LocalSourceRect(HudPart p, Rect viewport)
        {
            return new Rect(p.SourcePixels.x / RefWidth * viewport.width, p.SourcePixels.y / RefHeight * viewport.height, p.Width * viewport.width, p.Height * viewport.height);
        }
        /// <summary>
        /// Builds the bounding box of the live rects of the horizontal tray's children. It skips
        /// hidden children, the backdrop, and the Ability child while it is loose. It succeeds only
        /// if all three cards and at least two other children produced a rect; otherwise the caller
        /// falls back to computed geometry.
        /// </summary>
        bool TryHorizontalTrayLiveUnion(HudPart p, Rect viewport, out Rect result)
        {
            result = default(Rect);
            if (p == null || p.Id != "CardTrayGroup" || p.Orientation != 0 || p.Hidden || p.Nodes.Count < 2) return false;
            float xMin = float.PositiveInfinity, yMin = float.PositiveInfinity, xMax = float.NegativeInfinity, yMax = float.NegativeInfinity;
            int cardCount = 0, supportCount = 0;
            foreach (TrayChild curChild in _trayChildren)
            {
                if (curChild.Hidden || curChild.Key == "Backdrop" || (curChild.Key == "Ability" && _looseAbility)) continue;
                Rect r;
                if (!TryTrayLiveRect(p, curChild, viewport, out r)) continue;
                xMin = Mathf.Min(xMin, r.xMin); yMin = Mathf.Min(yMin, r.yMin);
                xMax = Mathf.Max(xMax, r.xMax); yMax = Mathf.Max(yMax, r.yMax);
                if (curChild.Key == "Card1" || curChild.Key == "Card2" || curChild.Key == "Card3") cardCount++; else supportCount++;
            }
            if (cardCount < 3 || supportCount < 2 || xMax <= xMin || yMax <= yMin) return false;
            result = Rect.MinMaxRect(xMin, yMin, xMax, yMax); return true;
        }
        /// <summary>
        /// Sources are tried in order: the live minimap rect, the live horizontal tray union, the
        /// EnergyBoost "Back (Sprite)" bounds, and finally a rect built from the part's smart
        /// centre and scaled size.
        /// </summary>
        Rect LocalTargetRect(HudPart p, Rect viewport)
        {
            Rect minimapRect; if (TryLiveMinimapPreviewRect(p, viewport, out minimapRect)) return minimapRect;
            Rect trayRect; if (TryHorizontalTrayLiveUnion(p, viewport, out trayRect)) return trayRect;
            // SmartBounds gives screen pixels, so each component is divided by the screen size and
            // multiplied by the viewport size.
            if (p.Id == "EnergyBoost" && p.Nodes.Count > 0 && p.Nodes[0].Target != null && p.Nodes[0].Target.gameObject.activeInHierarchy)
            { Transform b = ChildDeep(p.Nodes[0].Target, "Back (Sprite)"); Rect rb; if (b != null && SmartBounds(b, out rb)) return new Rect(rb.x / Screen.width * viewport.width, rb.y / Screen.height * viewport.height, rb.width / Screen.width * viewport.width, rb.height / Screen.height * viewport.height); }
            float w = p.Width * viewport.width * p.Scale, h = p.Height * viewport.height * p.Scale;
            // Vertical tray and score use fixed reference sizes (230×900 and 210×650) instead of
            // their stored Width/Height.
            if (p.Orientation == 1 && p.Id == "CardTrayGroup") { w = 230f / RefWidth * viewport.width * p.Scale; h = 900.0f / RefHeight * viewport.height * p.Scale; }
            else if (p.Orientation == 1 && p.Id == "Score") { w = 210f / RefWidth * viewport.width * p.Scale; h = 650f / RefHeight * viewport.height * p.Scale; }
            // The SmartPreviewCorrection offsets apply only when Orientation is not 0.
            float cx = (SmartCenterX(p) + (p.Orientation != 0 ? p.SmartPreviewCorrectionX : 0f)) * viewport.width; float cy = (SmartCenterY(p) + (p.Orientation != 0 ? p.SmartPreviewCorrectionY : 0f)) * viewport.height;
            return new Rect(cx - w * .5f, cy - h * .5f, w, h);
        }
        /// <summary>
        /// Rescales a rect in reference pixels to the given background's size.
        /// </summary>
        Rect SegmentAtSource(Rect segment, Rect background)
        {
            return new Rect(segment.x / RefWidth * background.width, segment.y / RefHeight * background.height,
                segment.width / RefWidth * background.width, segment.height / RefHeight * background.height);
        }

        /// <summary>
        /// Places a sub-rect of the part's source artwork at the matching spot inside its current
        /// target rect. With source x = 100, width 200 and segment x = 150, width 50, the piece
        /// starts a quarter of the way across the target and is a quarter of its width.
        /// </summary>
        void DrawPieceSegment(HudPart p, Rect segment, Rect background)
        {
            Rect target = LocalTargetRect(p, background), source = p.SourcePixels;
            Rect display = new Rect(
                target.x + (segment.x - source.x) / source.width * target.width,
                target.y + (segment.y - source.y) / source.height * target.height,
                segment.width / source.width * target.width,
                segment.height / source.height * target.height);
            // Texture V runs bottom-up, so the top of the segment in reference pixels becomes 1 -
            // (y + height) / RefHeight.
            Rect tex = new Rect(segment.x / RefWidth, 1f - (segment.y + segment.height) / RefHeight,
                segment.width / RefWidth, segment.height / RefHeight);
            GUI.DrawTextureWithTexCoords(display, _image, tex, false);
        }

        void CropTo(Rect source, Rect dest)
        {
            // Nothing is drawn without an image, or when the destination is smaller than one pixel
            // on either axis.
            if (_image == null || dest.width < 1f || dest.height < 1f) return;
            Rect tex = new Rect(source.x / RefWidth, 1f - (source.y + source.height) / RefHeight, source.width / RefWidth, source.height / RefHeight);
            GUI.DrawTextureWithTexCoords(dest, _image, tex, false);
        }

        /// <summary>
        /// Returns the reference-pixel region of the tray artwork for a child key. Any other key
        /// gets the whole-tray rectangle, which encloses all the listed child regions.
        /// </summary>
        static Rect TrayReferenceCrop(string key)
        {
            if (key == "Next") return new Rect(1168f, 1018f, 110f, 125f);
            if (key == "Card1") return new Rect(1300f, 938f, 160f, 204f);
            if (key == "Card2") return new Rect(1476f, 938f, 160f, 204f);
            if (key == "Card3") return new Rect(1651f, 938f, 160f, 204f);
            if (key == "Ability") return new Rect(1817f, 931f, 204f, 210f);
            if (key == "Energy") return new Rect(1171f, 900f, 650f, 34f);
            return new Rect(1157f, 889f, 880f, 257f);
        }

    }
}
