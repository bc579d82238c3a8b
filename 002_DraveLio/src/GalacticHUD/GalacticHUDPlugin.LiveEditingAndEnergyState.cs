/*
 * Runs the live HUD editor's drawer pages (move, appearance, layouts, tools) as immediate-mode
 * GUI, and turns pointer and touch drags into moves and resizes of the selection. Every edit
 * targets either the selected tray child (X/Y as fractions of the screen, separate ScaleX/ScaleY)
 * or the selected part (DX/DY and one uniform Scale); child edits call SyncTrayInputs, and edits
 * to the Ability child also call SyncLooseAbilityFromChild. A drag must begin with
 * BeginLivePointer, which snapshots the start rect, offsets and scales; MoveLivePointer then
 * recomputes everything from that snapshot. The file also reads the game's energy gauge through
 * cached reflection for the circular meter, and maps concept-menu slots to part indices.
 */
using System;
using System.Globalization;
using System.Reflection;
using GalacticDisplay;
using UnityEngine;

namespace GalacticHUD {
public sealed partial class GalacticHUDPlugin : MonoBehaviour
{
    /// <summary>
    /// Buttons are 46 px tall and each row advances y by 54. The first two buttons switch
    /// preciseMove, which chooses between typed values with Smaller/Larger and the nudge and snap
    /// buttons.
    /// </summary>
    private void DrawMove()
    {
        if (Action(new Rect(23, 185, 225, 46), "Position", !preciseMove)) preciseMove = false;
        if (Action(new Rect(261, 185, 225, 46), "Size / precise", preciseMove)) preciseMove = true;
        TrayChild child = SelectedChild;
        float y = 239;
        // The lock toggle is drawn before GUI.enabled is set from Editable, so it keeps the
        // enabled state the method was entered with.
        if (child != null) { if (Wide(y, child.Unlocked ? "Unlocked · lock to parent" : "Locked to parent · unlock", child.Unlocked)) UnlockChild(); y += 54; }
        // The saved value is restored at the end on every branch, so GUI drawn after this method
        // is not left disabled.
        bool wasEnabled = GUI.enabled;
        GUI.enabled = Editable;
        if (preciseMove)
        {
            if (child != null)
            {
                if (Wide(y, independentResize ? "Resize: independent width / height" : "Resize: keep proportions", !independentResize)) independentResize = !independentResize;
                y += 54;
                StableHudLabel(new Rect(23, y, 225, 30), "X px / Y px", liveNote);
                StableHudLabel(new Rect(261, y, 225, 30), "Width % / Height %", liveNote);
                y += 32;
                // The typed strings live on the child, so partial input survives from one frame to
                // the next. Offsets allow up to 12 characters and percentages up to 8.
                child.TypedX = GUI.TextField(new Rect(23, y, 108, 46), child.TypedX, 12);
                child.TypedY = GUI.TextField(new Rect(140, y, 108, 46), child.TypedY, 12);
                child.TypedSX = GUI.TextField(new Rect(261, y, 108, 46), child.TypedSX, 8);
                child.TypedSY = GUI.TextField(new Rect(378, y, 108, 46), child.TypedSY, 8);
                y += 54;
                if (Wide(y, "Apply exact values", false))
                {
                    CultureInfo culture = CultureInfo.InvariantCulture;
                    // All four values must parse or nothing is applied. X and Y parse as integers
                    // with the current culture, while the percentages use the invariant culture
                    // and so expect '.' as the decimal point. Example on a 1920×1080 screen: X 480
                    // becomes 0.25, and width 150 becomes ScaleX 1.5.
                    if (int.TryParse(child.TypedX, out int newX) && int.TryParse(child.TypedY, out int newY)
                        && float.TryParse(child.TypedSX, NumberStyles.Float, culture, out float newScaleX)
                        && float.TryParse(child.TypedSY, NumberStyles.Float, culture, out float newScaleY)
                        && Mathf.Abs(newX) <= Screen.width && Mathf.Abs(newY) <= Screen.height
                        && newScaleX >= 30 && newScaleX <= 300 && newScaleY >= 30 && newScaleY <= 300)
                    {
                        child.X = newX / (float)Screen.width;
                        child.Y = newY / (float)Screen.height;
                        child.ScaleX = newScaleX * .01f;
                        child.ScaleY = newScaleY * .01f;
                        if (child.Key == "Ability") SyncLooseAbilityFromChild(child);
                    }
                    else _message = "Use screen-sized offsets and width/height from 30–300%.";
                }
                y += 54;
            }
            else
            {
                // Whole parts use the shared _typed strings and one uniform Size %.
                // ApplyNumericFields parses them for Selected.
                EnsureNumericFields();
                StableHudLabel(new Rect(23, y, 463, 30), "X px             Y px             Size %", liveNote);
                y += 32;
                _typedX = GUI.TextField(new Rect(23, y, 146, 46), _typedX, 12);
                _typedY = GUI.TextField(new Rect(181, y, 146, 46), _typedY, 12);
                _typedSize = GUI.TextField(new Rect(339, y, 147, 46), _typedSize, 8);
                y += 54;
                if (Wide(y, "Apply exact values", false)) ApplyNumericFields(Selected);
                y += 54;
            }
            // Steps of ±0.05. ScaleLiveSelection applies the same clamping that drag-resizing
            // uses.
            if (Action(new Rect(23, y, 225, 46), "Smaller", false)) ScaleLiveSelection(-.05f);
            if (Action(new Rect(261, y, 225, 46), "Larger", false)) ScaleLiveSelection(.05f);
        }
        else
        {
            // Shows the stored fraction in pixels. Example: DX 0.1 on a 1920-wide screen shows X
            // 192.
            float liveX = child != null ? child.X : Selected.DX;
            float liveY = child != null ? child.Y : Selected.DY;
            RowLabel(y, "Position   X " + Mathf.RoundToInt(liveX * Screen.width) + "   Y " + Mathf.RoundToInt(liveY * Screen.height) + " px");
            y += 54;
            if (Action(new Rect(23, y, 110, 46), "Left", false)) Nudge(-nudge, 0);
            if (Action(new Rect(141, y, 110, 46), "Right", false)) Nudge(nudge, 0);
            if (Action(new Rect(259, y, 110, 46), "Up", false)) Nudge(0, -nudge);
            if (Action(new Rect(377, y, 110, 46), "Down", false)) Nudge(0, nudge);
            y += 54;
            // Cycles 1 → 4 → 16 → 1. Any other current value resets to 1.
            if (Wide(y, "Nudge step: " + nudge + " px · change", false)) nudge = nudge == 1 ? 4 : nudge == 4 ? 16 : 1;
            y += 54;
            RowLabel(y, "Snap to screen edge");
            y += 54;
            string[] labels = { "Left", "Right", "Top", "Bottom" };
            // Button index 0–3 is also the edge code for SnapSelection (left, right, top, bottom);
            // 4 and 5 below center the selection.
            for (int edge = 0; edge < labels.Length; edge++)
                if (Action(new Rect(23 + edge * 118, y, 110, 46), labels[edge], false)) SnapSelection(edge);
            y += 54;
            if (Action(new Rect(23, y, 225, 46), "Center X", false)) SnapSelection(4);
            if (Action(new Rect(261, y, 225, 46), "Center Y", false)) SnapSelection(5);
        }
        GUI.enabled = wasEnabled;
    }

    /// <summary>
    /// Rows appear only when they apply to the selection, and y advances only for the rows actually
    /// drawn, so the later rows move up to fill the gaps.
    /// </summary>
    private void DrawAppearance()
    {
        float y = 185;
        if (Wide(y, SelectionHidden ? "Hidden · show element" : "Visible · hide element", !SelectionHidden)) HideSelection(); y += 54;
        if (CanRotate) { if (Wide(y, "Rotate · " + OrientationLabel(Selected), Selected.Orientation != 0)) RotateSelection(); y += 54; }
        if (Selected.Id == "CardTrayGroup")
        {
            if (Wide(y, circularEnergy ? "Energy meter: Circular" : "Energy meter: Original bar", circularEnergy))
            {
                circularEnergy = !circularEnergy;
                circularEnergySetting.Value = circularEnergy;
                // Switching to the circular meter also clears the horizontal lock and its saved
                // setting. The lock row below is shown only for the bar meter.
                if (circularEnergy) { _energyHorizontalLock = false; _energyHorizontalLockSetting.Value = false; }
            }
            y += 54;
            if (!circularEnergy) { if (Wide(y, _energyHorizontalLock ? "Meter held horizontal" : "Meter follows tray orientation", _energyHorizontalLock)) { _energyHorizontalLock = !_energyHorizontalLock; _energyHorizontalLockSetting.Value = _energyHorizontalLock; } y += 54; }
            TrayChild child = SelectedChild;
            if (child != null && child.Key == "Backdrop") { if (Wide(y, child.Detached ? "Backing detached" : "Backing follows tray", !child.Detached)) { child.Detached = !child.Detached; } y += 54; }
        }
        // Row spacing is offered only for a whole part (not a child) in orientation 1.
        if (SelectedChild == null && Selected.Orientation == 1)
        {
            if (Selected.Id == "CardTrayGroup" || Selected.Id == "Score")
            {
                // The spacing factor is shown as a percentage. Example: 1.05 shows 105%.
                RowLabel(y, "Row spacing: " + Mathf.RoundToInt((Selected.Id == "Score" ? _scoreVerticalSpacing : _cardVerticalSpacing) * 100) + "%");
                y += 54;
                if (Action(new Rect(23, y, 225, 46), "Tighter", false)) ChangeSpacing(-.025f);
                if (Action(new Rect(261, y, 225, 46), "Wider", false)) ChangeSpacing(.025f);
                y += 54;
            }
        }
        if (Selected.Id == "Minimap" && SelectedChild == null)
        {
            RowLabel(y, "Angle trim: " + _minimapAngleTrim.ToString("0.0") + "°");
            y += 54;
            // Trim moves in 1° steps and is bounded to −180…180.
            if (Action(new Rect(23, y, 141, 46), "− 1°", false)) _minimapAngleTrim = Mathf.Max(-180, _minimapAngleTrim - 1);
            if (Action(new Rect(181, y, 141, 46), "Reset", false)) _minimapAngleTrim = 0;
            if (Action(new Rect(339, y, 147, 46), "+ 1°", false)) _minimapAngleTrim = Mathf.Min(180, _minimapAngleTrim + 1);
            y += 54;
        }
        // Command and MinimapZoom show their control options in place of the help text.
        if (Selected.Id == "Command" || Selected.Id == "MinimapZoom") DrawControlOptions(y);
        else StableHudLabel(new Rect(25, y, 460, 84), SelectedChild != null ? "Child controls remain attached to the original game input hierarchy." : "Rotate cycles the available layouts. Hide also disables this element's click targets.", liveNote);
    }

    /// <summary>
    /// Adjusts score spacing when Score is selected and card spacing in every other case, clamped
    /// to 0.75–1.25. Example: 1.24 + 0.025 stops at 1.25.
    /// </summary>
    private void ChangeSpacing(float delta)
    {
        if (Selected.Id == "Score") _scoreVerticalSpacing = Mathf.Clamp(_scoreVerticalSpacing + delta, .75f, 1.25f);
        else _cardVerticalSpacing = Mathf.Clamp(_cardVerticalSpacing + delta, .75f, 1.25f);
    }

    /// <summary>
    /// Uses fixed y positions because this page has no optional rows.
    /// </summary>
    private void DrawLayouts()
    {
        RowLabel(185, "Named HUD layouts");
        _presetName = GUI.TextField(new Rect(23, 243, 463, 48), _presetName, 36);
        if (Wide(302, "Save named layout", false)) SavePreset();
        // The index is clamped only for display, so an index past the end of the list still shows
        // a real file name, without its extension.
        string label = _presetFiles.Count > 0 ? System.IO.Path.GetFileNameWithoutExtension(_presetFiles[Mathf.Clamp(_presetIndex, 0, _presetFiles.Count - 1)]) : "No saved layouts";
        RowLabel(356, label);
        // Action is evaluated first so the button is still drawn when the list is empty. Adding
        // Count − 1 before the modulo keeps the index non-negative. Example with 3 files: 0 → 2.
        if (Action(new Rect(23, 410, 225, 46), "Previous", false) && _presetFiles.Count > 0) _presetIndex = (_presetIndex + _presetFiles.Count - 1) % _presetFiles.Count;
        if (Action(new Rect(261, 410, 225, 46), "Next", false) && _presetFiles.Count > 0) _presetIndex = (_presetIndex + 1) % _presetFiles.Count;
        if (Wide(464, "Load selected into draft", false)) LoadPreset();
        StableHudLabel(new Rect(25, 523, 460, 106), "Named layouts are saved separately. Loading previews the layout here; Save and return commits the current draft.", liveNote);
    }

    private void DrawTools()
    {
        float y = 185;
        if (Wide(y, previewLate ? "Inactive previews: ON" : "Inactive previews: OFF", previewLate)) previewLate = !previewLate;
        y += 54;
        // Switching live changes off calls Restore on every part.
        if (Wide(y, _liveEnabled ? "HUD changes: ON" : "HUD changes: OFF", _liveEnabled)) { _liveEnabled = !_liveEnabled; if (!_liveEnabled) foreach (HudPart part in _parts) Restore(part); }
        y += 54;
        if (Wide(y, "Reset selected", false)) ResetIntegratedSelected();
        y += 54;
        // A click sets defaultConfirmation and clears _confirmResetAll. The label shows the
        // confirm wording only while _confirmResetAll is set.
        if (Wide(y, _confirmResetAll ? "Confirm reset entire HUD" : "Reset entire HUD", false)) { defaultConfirmation = true; _confirmResetAll = false; }
        y += 54;
        if (Wide(y, "Refresh HUD connections", false)) ConnectKnownBattleHud(false, true);
        y += 54;
        if (Wide(y, "Calibrate + export coordinates", false)) RecalibrateAndReport();
        y += 54;
        if (Wide(y, "Export UI diagnostics", false)) ExportExactUiResearch();
        // Placed 59 px below the last button's row.
        StableHudLabel(new Rect(25, y + 59, 460, 60), "The battlefield remains paused until you return to the pause menu and continue.", liveNote);
    }

    /// <summary>
    /// A child is reset through ResetTrayChild, and resetting the Ability child also turns off
    /// _looseAbility. Clearing pointerKind ends any drag in progress, and −1 detaches the numeric
    /// fields from every part.
    /// </summary>
    private void ResetIntegratedSelected()
    {
        TrayChild child = SelectedChild;
        if (child != null) { ResetTrayChild(child); if (child.Key == "Ability") _looseAbility = false; }
        else ResetSelected(false);
        pointerKind = 0; _numericForPart = -1;
    }

    /// <summary>
    /// A locked child ignores scaling. A child clamps each axis to 0.3–3, and a part clamps its
    /// uniform scale to 0.5–2, matching the limits in MoveLivePointer.
    /// </summary>
    private void ScaleLiveSelection(float delta)
    {
        TrayChild child = SelectedChild;
        if (child != null) { if (!child.Unlocked) return; child.ScaleX = Mathf.Clamp(child.ScaleX + delta, .3f, 3f); child.ScaleY = Mathf.Clamp(child.ScaleY + delta, .3f, 3f); SyncTrayInputs(child); if (child.Key == "Ability") SyncLooseAbilityFromChild(child); }
        else Selected.Scale = Mathf.Clamp(Selected.Scale + delta, .5f, 2f);
    }

    /// <summary>
    /// Takes pixel deltas, converts them to screen fractions and clamps the result to ±1. Example:
    /// 16 px on a 1920-wide screen adds about 0.0083. editorLayoutDirty is set before the lock
    /// check, so a locked child still marks the layout dirty.
    /// </summary>
    private void Nudge(float dx, float dy)
    {
        if (!_open) return;
        editorLayoutDirty = true;
        TrayChild child = SelectedChild;
        if (child != null)
        {
            if (!child.Unlocked) return;
            child.X = Mathf.Clamp(child.X + dx / Screen.width, -1f, 1f);
            child.Y = Mathf.Clamp(child.Y + dy / Screen.height, -1f, 1f);
            SyncTrayInputs(child);
            if (child.Key == "Ability") SyncLooseAbilityFromChild(child);
        }
        else
        {
            Selected.DX = Mathf.Clamp(Selected.DX + dx / Screen.width, -1f, 1f);
            Selected.DY = Mathf.Clamp(Selected.DY + dy / Screen.height, -1f, 1f);
            // When the tray moves while the ability is loose, the ability is re-synced from its
            // tray child.
            if (Selected.Id == "CardTrayGroup" && _looseAbility) { TrayChild ability = Tray("Ability"); if (ability != null) SyncLooseAbilityFromChild(ability); }
        }
        _numericForPart = -1;
    }

    /// <summary>
    /// Returns the selection's on-screen rectangle in pixels, for the part or for the selected
    /// child.
    /// </summary>
    private Rect SelectionRect() => SelectedChild == null ? EditRect(Selected) : LiveChildRect(Selected, SelectedChild);

    /// <summary>
    /// Computes the target top-left corner inside HudEditViewport and passes the pixel difference
    /// to Nudge, so its clamping, lock check and syncing all apply. Example: viewport xMax 1900,
    /// width 300, x 1000 → left 1600, nudge +600 px.
    /// </summary>
    private void SnapSelection(int edge)
    {
        if (!Editable) return;
        Rect r = SelectionRect(); EditorScale();
        float left = r.x, top = r.y;
        Rect snapViewport = HudEditViewport();
        if (edge == 0) left = snapViewport.xMin;
        if (edge == 1) left = snapViewport.xMax - r.width;
        if (edge == 2) top = snapViewport.yMin;
        if (edge == 3) top = snapViewport.yMax - r.height;
        if (edge == 4) left = snapViewport.center.x - r.width * .5f;
        if (edge == 5) top = snapViewport.center.y - r.height * .5f;
        Nudge(left - r.x, top - r.y); pointerKind = 0;
    }

    /// <summary>
    /// Corner 1 is top-left, 2 top-right, 3 bottom-left, 4 bottom-right. The grip side is the
    /// smaller of 56 px times the editor scale and 28% of the rect's shorter side. Example at scale
    /// 1 on a 100×200 rect: 28 px.
    /// </summary>
    private Rect GripRect(Rect r, int corner)
    {
        float s = Mathf.Min(56f * EditorScale(), Mathf.Min(r.width, r.height) * .28f);
        return new Rect(corner == 1 || corner == 3 ? r.x : r.xMax - s, corner <= 2 ? r.y : r.yMax - s, s, s);
    }

    private bool GripHit(Rect rect, int corner, Vector2 point)
    {
        // Coordinates are scaled so the grip spans 72 units, and the sign is flipped per corner so
        // distances measured inward from the corner are positive for InsideGrip.
        float s = Mathf.Max(.01f, GripRect(rect, corner).width / 72f);
        float gripX = corner == 1 || corner == 3 ? rect.xMin : rect.xMax;
        Vector2 gripPoint = new Vector2(gripX, corner <= 2 ? rect.yMin : rect.yMax);
        // On mobile, a touch just outside the rect counts if it lies within 22 px (times the
        // editor scale) of the corner.
        if (Application.isMobilePlatform && !rect.Contains(point) && Vector2.Distance(point, gripPoint) <= 22f * EditorScale()) return true;
        return BorderEditorMath.InsideGrip((point.x - (corner == 1 || corner == 3 ? rect.xMin : rect.xMax)) * (corner == 1 || corner == 3 ? 1 : -1) / s,
            (point.y - (corner <= 2 ? rect.yMin : rect.yMax)) * (corner <= 2 ? 1 : -1) / s);
    }

    /// <summary>
    /// True when the point is over the toolbar, or over the concept menu while it is open.
    /// </summary>
    private bool PointerOverUi(Vector2 point) => toolbarRect.Contains(point) || (conceptMenuOpen && conceptMenuRect.Contains(point));

    /// <summary>
    /// The order matters. Touches on the UI are ignored, and any other touch closes the open
    /// concept menu even when editing is off. The four corner grips are then tested before the
    /// body, so a grip hit starts a resize (kind 2) and anything else starts a move (kind 1).
    /// </summary>
    private void BeginLivePointer(Vector2 point)
    {
        if (!_open || Selected.Hidden) return;
        if (PointerOverUi(point)) return;
        if (conceptMenuOpen) { SettingsTheme.Click(true); conceptMenuOpen = false; }
        if (!Editable) return;
        Rect r = SelectionRect();
        for (int corner = 1; corner <= 4; corner++) if (GripHit(r, corner, point)) { pointerKind = 2; resizeCorner = corner; StartTransformPointer(point); return; }
        pointerKind = 1; StartTransformPointer(point);
    }

    /// <summary>
    /// Stores the start pointer, rect, offset and scale. MoveLivePointer works from these absolute
    /// starting values instead of adding small steps, so clamping during a drag does not build up
    /// drift.
    /// </summary>
    private void StartTransformPointer(Vector2 point)
    {
        SetConceptTip(pointerKind == 2 ? "RESIZE" : "MOVE", pointerKind == 2 ? "Drag the gold arrows to resize this item." : "Drag anywhere; push toward an edge to snap.");
        pointerStart = point; dragInitial = SelectionRect();
        TrayChild child = SelectedChild;
        liveStartX = child != null ? child.X : Selected.DX; liveStartY = child != null ? child.Y : Selected.DY;
        startScaleX = child != null ? child.ScaleX : Selected.Scale; startScaleY = child != null ? child.ScaleY : Selected.Scale;
    }

    /// <summary>
    /// Kind 3 moves the panel by adding the drag delta to dragInitial's position. Kinds 1 and 2
    /// edit the selection, and any other kind is ignored.
    /// </summary>
    private void MoveLivePointer(Vector2 point)
    {
        if (!_open) return;
        Vector2 dragDelta = point - pointerStart;
        if (pointerKind == 3) { panelOffset = new Vector2(dragInitial.x + dragDelta.x, dragInitial.y + dragDelta.y); return; }
        if (pointerKind != 1 && pointerKind != 2) return;
        if (dragDelta.sqrMagnitude > 0) editorLayoutDirty = true;
        TrayChild child = SelectedChild;
        float x = liveStartX, y = liveStartY;
        if (pointerKind == 1)
        {
            // The moved rect is clamped inside the viewport with an 18 px (scaled) margin, and the
            // delta is re-derived from the clamped position, so the item stops at the edge.
            dragDelta = ClampHudRect(new Rect(dragInitial.x + dragDelta.x, dragInitial.y + dragDelta.y, dragInitial.width, dragInitial.height), HudEditViewport(), 18 * EditorScale()).position - dragInitial.position;
            x += dragDelta.x / Screen.width; y += dragDelta.y / Screen.height;
        }
        else
        {
            // Left corners (1, 3) grow toward −x and top corners (1, 2) grow toward −y.
            float xSign = resizeCorner == 1 || resizeCorner == 3 ? -1 : 1, ySign = resizeCorner <= 2 ? -1 : 1;
            // Proportional resizing uses one factor from ResizeFactor for both axes.
            float fx = HudEditorMath.ResizeFactor(dragInitial.width, dragInitial.height, dragDelta.x, dragDelta.y, resizeCorner);
            float fy = fx;
            if (child != null && independentResize)
            {
                // Example: dragging corner 4 by +50 px on a 200-px-wide rect gives fx 1.25. The
                // factor is never below 0.05, and the width is floored at 1 to avoid dividing by
                // zero.
                fx = Mathf.Max(.05f, 1f + xSign * dragDelta.x / Mathf.Max(1, dragInitial.width));
                fy = Mathf.Max(.05f, 1f + ySign * dragDelta.y / Mathf.Max(1, dragInitial.height));
            }
            float min = child != null ? .3f : .5f, max = child != null ? 3 : 2;
            float sx = Mathf.Clamp(startScaleX * fx, min, max), sy = Mathf.Clamp(startScaleY * fy, min, max);
            // The factors are recomputed from the clamped scales, so the position shift below
            // matches the size actually applied.
            fx = sx / startScaleX; fy = sy / startScaleY;
            Rect viewport = HudEditViewport();
            // This is the factor at which the rect, growing from its far edge, would reach the
            // viewport edge. Example: growing left with xMax 600, viewport xMin 0 and width 200
            // gives xLimit 3.
            float xLimit = (xSign < 0 ? dragInitial.xMax - viewport.xMin : viewport.xMax - dragInitial.xMin) / Mathf.Max(1, dragInitial.width);
            float yLimit = (ySign < 0 ? dragInitial.yMax - viewport.yMin : viewport.yMax - dragInitial.yMin) / Mathf.Max(1, dragInitial.height);
            if (child != null && independentResize) { fx = Mathf.Min(fx, xLimit); fy = Mathf.Min(fy, yLimit); }
            else fx = fy = Mathf.Min(fx, xLimit, yLimit);
            sx = startScaleX * Mathf.Max(.05f, fx); sy = startScaleY * Mathf.Max(.05f, fy);
            // Shifts the offset by half the size change toward the dragged grip. Example: width
            // 200, fx 1.5, xSign +1 → +50 px.
            x += xSign * dragInitial.width * (fx - 1) * .5f / Screen.width; y += ySign * dragInitial.height * (fy - 1) * .5f / Screen.height;
            // A part has one uniform scale, so only sx is used.
            if (child != null) { child.ScaleX = sx; child.ScaleY = sy; } else Selected.Scale = sx;
        }
        if (child != null)
        {
            child.X = Mathf.Clamp(x, -1, 1); child.Y = Mathf.Clamp(y, -1, 1);
            SyncTrayInputs(child);
            if (child.Key == "Ability") SyncLooseAbilityFromChild(child);
        }
        else
        {
            Selected.DX = Mathf.Clamp(x, -1, 1); Selected.DY = Mathf.Clamp(y, -1, 1);
            if (Selected.Id == "CardTrayGroup" && _looseAbility) { TrayChild ability = Tray("Ability"); if (ability != null) SyncLooseAbilityFromChild(ability); }
        }
        _numericForPart = -1;
    }

    /// <summary>
    /// Touch routing is mobile-only and runs once per frame: touchFrame guards against several
    /// Repaint events arriving in the same frame. Touch y counts from the bottom of the screen, so
    /// it is flipped to GUI coordinates, which count from the top. Only one finger is tracked, and
    /// pointerFinger is −1 when no finger is tracked.
    /// </summary>
    private void RouteLivePointer()
    {
        Event e = Event.current;
        if (Application.isMobilePlatform && e.type == EventType.Repaint && touchFrame != Time.frameCount)
        {
            touchFrame = Time.frameCount;
            for (int index = 0; index < Input.touchCount; index++)
            {
                Touch touch = Input.GetTouch(index);
                Vector2 point = new Vector2(touch.position.x, Screen.height - touch.position.y);
                if (touch.phase == TouchPhase.Began && pointerFinger < 0 && !PointerOverUi(point)) { pointerFinger = touch.fingerId; BeginLivePointer(point); }
                else if (touch.phase == TouchPhase.Began && pointerFinger < 0 && drawerOpen
                    && point.y < drawerRect.y + 63f * EditorScale()
                    && drawerRect.Contains(point)
                    && point.x < drawerRect.x + 400f * EditorScale()) { pointerFinger = touch.fingerId; BeginLivePointer(point); }
                if (touch.fingerId == pointerFinger)
                {
                    if (touch.phase == TouchPhase.Moved) MoveLivePointer(point);
                    // On end or cancel, FinishConceptDrag is called, the finger is released and
                    // the pointer kind is cleared.
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) { FinishConceptDrag(); pointerFinger = -1; pointerKind = 0; }
                }
            }
        }
    }

    /// <summary>
    /// Uses a 1.8 s cycle. The first 0.9 s maps to frames 0–23, and the second half returns −1.
    /// Example: 0.45 s → frame 12, while 1.0 s → −1.
    /// </summary>
    private static int EnergyGlintFrame(float elapsed)
    {
        float cycle = Mathf.Repeat(elapsed, 1.8f) / .9f;
        return cycle >= 1 ? -1 : Mathf.Clamp((int)(cycle * 24), 0, 23);
    }

    /// <summary>
    /// A cosine wave with a 1.2 s period (the constant is 5π/3 rad/s). It is 0 at 0 s and 1 at 0.6
    /// s.
    /// </summary>
    private static float FullEnergyPulse(float elapsed) => .5f - .5f * Mathf.Cos(elapsed * 5.2359877f);

    /// <summary>
    /// Elapsed time advances at most once per frame, in unscaled time, and only while energy is at
    /// 10 or more and the game is not paused. A pause at full energy keeps the value, while
    /// dropping below 10 resets it.
    /// </summary>
    private void UpdateFullEnergyPulse()
    {
        if (ringPulseFrame != Time.frameCount)
        {
            ringPulseFrame = Time.frameCount;
            if (ringCount >= 10 && !TimerManager.IsPause) ringFullElapsed += Time.unscaledDeltaTime;
            else if (ringCount < 10) ringFullElapsed = 0;
        }
        ringMaxPulse = ringCount >= 10 ? FullEnergyPulse(ringFullElapsed) : 0;
    }

    /// <summary>
    /// Results are cached by field name, including a null for a missing field, so each name is
    /// looked up through reflection only once. Returns null when the field is missing or holds
    /// another type.
    /// </summary>
    private static T EnergyField<T>(RegenGauageSystem gauge, string name) where T : UnityEngine.Object
    {
        if (gauge == null) return null;
        if (!energyFields.TryGetValue(name, out FieldInfo field))
        {
            field = typeof(RegenGauageSystem).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            energyFields[name] = field;
        }
        return field != null ? field.GetValue(gauge) as T : null;
    }

    /// <summary>
    /// Multiplies the current values of the effect's alpha tweens and its normalized scale tweens,
    /// then clamps to 0–1. Inactive or null effects give 0. Tween lists, including those on
    /// inactive children, are cached per GameObject. Example: an alpha tween from 0 to 1 at factor
    /// 0.5, with no curve, contributes 0.5.
    /// </summary>
    private static float NativeEnergyEffect(GameObject effect)
    {
        if (effect == null || !effect.activeInHierarchy) return 0;
        if (!energyEffects.TryGetValue(effect, out EnergyEffectCache cache))
            energyEffects[effect] = cache = new EnergyEffectCache { Alpha = effect.GetComponentsInChildren<TweenAlpha>(true), Scale = effect.GetComponentsInChildren<TweenScale>(true) };
        float value = 1;
        foreach (TweenAlpha tween in cache.Alpha)
        {
            float curved = tween.animationCurve != null ? tween.animationCurve.Evaluate(tween.tweenFactor) : tween.tweenFactor;
            value *= Mathf.Lerp(tween.from, tween.to, curved);
        }
        foreach (TweenScale tween in cache.Scale)
        {
            float curved = tween.animationCurve != null ? tween.animationCurve.Evaluate(tween.tweenFactor) : tween.tweenFactor;
            value *= Mathf.Clamp01(Vector3.Lerp(tween.from, tween.to, curved).magnitude / Mathf.Max(.001f, Mathf.Max(tween.from.magnitude, tween.to.magnitude)));
        }
        return Mathf.Clamp01(value);
    }

    private void ReadCircularEnergyState(Transform power, UILabel label)
    {
        // Fallbacks come from ringCount first (7 → fill 0.7). These stay in place when no gauge is
        // found.
        ringLabel = label; ringNumberTint = label.color; ringFill = ringCount / 10f; ringRegen = ringFill;
        ringCost = ringMaxPulse = ringBonusPulse = 0; ringTint = Color.white;
        // Search order: the cached gauge for the same power transform, then children, then
        // parents, then the current single-mode game's gauge for the player.
        RegenGauageSystem gauge = cachedEnergyPower == power ? cachedEnergyGauge : null;
        if (gauge == null) gauge = power.GetComponentInChildren<RegenGauageSystem>(true);
        if (gauge == null) gauge = power.GetComponentInParent<RegenGauageSystem>();
        if (gauge == null)
        {
            SingleModeGame single = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            if (single != null) gauge = single.GetRegenGauageSystem(UnitManager.playerEntityID);
        }
        if (gauge == null) return;
        // The cache is updated only after a gauge is found.
        cachedEnergyPower = power; cachedEnergyGauge = gauge;
        UISprite regen = EnergyField<UISprite>(gauge, "gauage"), bonus = gauge.secondGauage;
        UISprite cost = EnergyField<UISprite>(gauge, "useCost");
        if (regen != null) { ringFill = Mathf.Clamp01(regen.fillAmount); ringTint = regen.color; }
        if (bonus != null) ringRegen = Mathf.Clamp01(bonus.fillAmount);
        // When the cost sprite is inactive, ringCost stays 0 and ringCostTint keeps its previous
        // value.
        if (cost != null && cost.gameObject.activeInHierarchy) { ringCost = Mathf.Clamp01(cost.fillAmount); ringCostTint = cost.color; }
        // Replaces the 0 set above with the game's own max-energy effect strength.
        ringMaxPulse = NativeEnergyEffect(EnergyField<GameObject>(gauge, "maxAlertObject"));
        ringBonusPulse = NativeEnergyEffect(EnergyField<GameObject>(gauge, "killBonusObject"));
    }

    private void InitCircularEnergy()
    {
        // The circular meter defaults to on, and the saved value is copied into circularEnergy.
        circularEnergySetting = Config.Bind("CardTray.Child.Energy", "CircularMeter", true, "Circular energy display, compatible with the vertical tray.");
        circularEnergy = circularEnergySetting.Value;
        circularPlacementSetting = Config.Bind("CircularEnergy", "Placed", false, "Independent meter placement initialized once for vertical tray.");
    }

    /// <summary>
    /// Puts back the saved widget alphas and renderer states, skipping objects that were destroyed,
    /// then empties the caches and clears the ring references.
    /// </summary>
    private void RestoreCircularEnergyArt()
    {
        foreach (var pair in ringAlphas) if (pair.Key != null) { pair.Key.alpha = pair.Value; pair.Key.MarkAsChanged(); }
        ringAlphas.Clear();
        foreach (var pair in ringRenderers) if (pair.Key != null) pair.Key.enabled = pair.Value;
        ringRenderers.Clear(); ringActive = false; ringPower = null; ringWidgets = null; ringRendererCache = null;
    }

    /// <summary>
    /// The circular meter can be selected only in circular mode while the card tray has orientation
    /// 1.
    /// </summary>
    private bool CircularEnergySelectable()
    {
        HudPart tray = FindPart("CardTrayGroup");
        return circularEnergy && tray != null && tray.Orientation == 1;
    }

    /// <summary>
    /// Normally the first 10 parts at most. An 11th is included only when index 10 is
    /// CircularEnergy and the meter can be selected.
    /// </summary>
    private int ConceptItemLimit()
    {
        int itemLimit = Mathf.Min(10, _parts.Count);
        return CircularEnergySelectable() && _parts.Count > 10 && _parts[10].Id == "CircularEnergy" ? 11 : itemLimit;
    }

    private int ConceptItemCount()
    {
        // Counts only the parts that are not emote-locked.
        int count = 0, limit = ConceptItemLimit();
        for (int index = 0; index < limit; index++) if (!IsEmoteLocked(_parts[index])) count++;
        return count;
    }

    /// <summary>
    /// Maps a visible slot to a _parts index by skipping emote-locked parts. Example: with part 1
    /// locked, slot 1 maps to index 2. A slot out of range, or a negative one, returns −1.
    /// </summary>
    private int ConceptPartIndex(int slot)
    {
        int limit = ConceptItemLimit();
        for (int index = 0; index < limit; index++) if (!IsEmoteLocked(_parts[index]))
        {
            if (slot-- == 0) return index;
        }
        return -1;
    }
}
}
