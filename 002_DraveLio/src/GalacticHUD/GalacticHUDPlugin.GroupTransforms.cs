/*
 * Moves, scales, measures and constrains HUD parts on screen through their NGUI cameras, and lays
 * out the score panel for its vertical orientation. ApplyProjectedGroup resets each node to its
 * captured original pose before projecting the group offset and scale, so repeated polls give the
 * same result instead of piling up. PrecisePartBounds measures what a part actually paints; that
 * measurement sets the group pivot and drives ConstrainHudPart. ConstrainHudPart may shrink a
 * part, then nudges it back inside the edit viewport with MoveHudRoots and folds the nudge into
 * DX/DY. Several dictionaries (input states, timer backing alphas, score scales, portrait
 * positions) record native values the first time they are touched, and the matching restore paths
 * write those values back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using GalacticDisplay;
using UnityEngine;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Writes the saved input flags and event mask back onto every recorded UICamera, skipping
        /// cameras Unity reports as destroyed. It then empties the map so the next capture starts
        /// from the live native values.
        /// </summary>
        private void RestoreNativeCameras()
        {
            foreach (KeyValuePair<UICamera, NativeInputState> state in this.nativeInputStates)
            {
                if (!state.Key) continue;
                state.Key.useMouse = state.Value.Mouse;
                state.Key.useTouch = state.Value.Touch;
                state.Key.useKeyboard = state.Value.Keyboard;
                state.Key.useController = state.Value.Controller;
                state.Key.eventReceiverMask = state.Value.Mask;
            }
            this.nativeInputStates.Clear();
        }

        /// <summary>
        /// Turns a pixel offset in Unity screen space (y up) into a world-space vector at the
        /// on-screen depth of the given point. The behind-camera check applies only to perspective
        /// cameras, because an orthographic projection does not depend on depth.
        /// </summary>
        private static Vector3 ProjectedWorldDelta(Camera camera, Vector3 world, Vector2 pixels)
        {
            if (!camera) throw new InvalidOperationException("HUD camera is not ready");
            Vector3 screen = camera.WorldToScreenPoint(world);
            // Use the visible point's depth. Transform.position may be outside the
            // view frustum, so projecting it directly produces a wildly wrong delta.
            if (!camera.orthographic && screen.z <= 0f) throw new InvalidOperationException("HUD object is behind its camera");
            // Both unprojections use the same z, so the difference is only the requested pixel
            // offset expressed in world units.
            return camera.ScreenToWorldPoint(screen + new Vector3(pixels.x, pixels.y, 0f)) - camera.ScreenToWorldPoint(screen);
        }

        /// <summary>
        /// Counts as edited when the horizontal energy lock is on, or any child is unlocked or
        /// hidden, or the Backdrop child is detached or scaled more than .001 away from 1 on either
        /// axis. Scale changes on other children do not count on their own.
        /// </summary>
        private bool HasTrayChildEdits()
        {
            if (this._energyHorizontalLock) return true;
            foreach (GalacticHUDPlugin.TrayChild child in this._trayChildren)
            {
                if (child.Unlocked || child.Hidden ||
                    (child.Key == "Backdrop" && (child.Detached || Mathf.Abs(child.ScaleX - 1f) > .001f || Mathf.Abs(child.ScaleY - 1f) > .001f)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Treats tiny float noise as neutral. A scale of 1.00001 is still neutral (difference not
        /// above 1e-5), while 1.00002 or any nonzero orientation counts as authored.
        /// </summary>
        private static bool HasAuthoredPose(float x, float y, float scale, int orientation) =>
            Mathf.Abs(x) > 1e-6f || Mathf.Abs(y) > 1e-6f || Mathf.Abs(scale - 1f) > 1e-5f || orientation != 0;

        /// <summary>
        /// Beyond an authored pose, the tray also counts child edits and the minimap counts an
        /// angle trim larger than .001.
        /// </summary>
        private bool PartNeedsTransform(GalacticHUDPlugin.HudPart part)
        {
            if (HasAuthoredPose(part.DX, part.DY, part.Scale, part.Orientation)) return true;
            if (part.Id == "CardTrayGroup" && this.HasTrayChildEdits()) return true;
            return part.Id == "Minimap" && Mathf.Abs(this._minimapAngleTrim) > .001f;
        }

        /// <summary>
        /// For the tray with a backdrop sprite, this first undoes transparency, child posing and
        /// the visual backdrop. The part itself is restored only if it has smart nodes or some node
        /// still carries an applied offset, so a part this code never moved is left to the native
        /// layout.
        /// </summary>
        private void RestoreNeutralGroup(GalacticHUDPlugin.HudPart part)
        {
            if (part.Id == "CardTrayGroup" && this._backdropVisualSprite)
            {
                RestoreHudTransparency(part);
                this.RestoreTrayChildren();
                this.RestoreVisualBackdrop();
            }

            bool had = part.SmartNodes.Count > 0;
            foreach (GalacticHUDPlugin.HudNode node in part.Nodes)
            {
                if (node.HasAppliedOffset)
                {
                    had = true;
                }
            }
            if (had)
            {
                // A reset means authored layout.
                Restore(part);
            }
        }

        /// <summary>
        /// Reapplies the part's group scale and DX/DY offset to every node by projecting through
        /// each node's camera. Neutral parts go to RestoreNeutralGroup instead, and the method
        /// returns before any projection.
        /// </summary>
        private void ApplyProjectedGroup(HudPart part)
        {
            if (!this.PartNeedsTransform(part))
            {
                // Clearing a preset/orientation only resets authoring fields. The next
                // native poll may find a layout that native code or another mod moved
                // after the last smart pass; an otherwise neutral group must adopt that
                // layout and leave it alone, not chase stale neutral coordinates.
                this.RestoreNeutralGroup(part);
                return;
            }

            // With no nodes there is nothing to project, and RuntimeStatus is left as it was.
            if (part.Nodes.Count == 0) return;
            if (part.Id == "CardTrayGroup" && part.Orientation == 0)
            {
                // Class-change polls adopt the native tray. Restore is only needed when child
                // posing has not taken ownership; otherwise every class poll fights the strip.
                if (this._backdropVisualSprite)
                {
                    RestoreHudTransparency(part);
                    this.RestoreTrayChildren();
                    this.RestoreVisualBackdrop();
                }
                // Smart restoration runs only when child posing has not taken over the tray, so
                // the two never write the same transforms.
                if (!this.HasTrayChildEdits() && part.SmartNodes.Count > 0)
                {
                    RestoreSmart(part);
                }
            }

            // The pivot is stored as screen fractions and is set only once per HasGroupPivot. If
            // precise bounds are unavailable, the part's configured CenterX/CenterY are used
            // instead.
            if (!part.HasGroupPivot)
            {
                // Capture the tray's current visual center once, then treat DX/DY as a
                // relative edit. Storing the absolute center reapplied the tray center
                // every poll and trailed the moving native strip through combat.
                part.GroupPivot = this.PrecisePartBounds(part, out Rect b)
                    ? new Vector2(b.center.x / Screen.width, b.center.y / Screen.height)
                    : new Vector2(part.CenterX, part.CenterY);
                part.HasGroupPivot = true;
            }
            // Converts the pivot back to pixels using the current screen size, so a resolution
            // change keeps the same relative pivot.
            Vector2 pivot = new(part.GroupPivot.x * Screen.width, part.GroupPivot.y * Screen.height);
            foreach (HudNode node in part.Nodes)
            {
                // Nodes without a parent are skipped, because the offset below is converted into
                // parent space.
                if (node.Target == null || node.Target.parent == null) continue;
                if (node.Camera == null) node.Camera = FindNGUICamera(node.Target);
                if (node.Camera == null) continue;

                if (part.Id == "EnergyBoost" && node.CapturedParent != node.Target.parent)
                {
                    // Native HUD polling may reparent boost between selection and
                    // target-lock shells. Reproject against the live parent so the
                    // same configured screen fraction stays fixed in both shells.
                    node.CapturedParent = node.Target.parent;
                    node.OriginalLocalPosition = node.Target.localPosition;
                }

                // Scale and position are reset to the captured originals before measuring, so the
                // projected point is the unedited pose and not the previous poll's result.
                node.Target.localScale = node.OriginalScale;
                // Anchored rects get their captured absolute anchor offsets back, rounded because
                // NGUI stores them as integers, and UpdateAnchors recomputes their position from
                // them.
                if (node.IsAnchored && node.NGUIRect != null)
                {
                    node.NGUIRect.leftAnchor.absolute = Mathf.RoundToInt(node.LeftAbsolute);
                    node.NGUIRect.rightAnchor.absolute = Mathf.RoundToInt(node.RightAbsolute);
                    node.NGUIRect.topAnchor.absolute = Mathf.RoundToInt(node.TopAbsolute);
                    node.NGUIRect.bottomAnchor.absolute = Mathf.RoundToInt(node.BottomAbsolute);
                    node.NGUIRect.UpdateAnchors();
                }
                else
                {
                    // An icon default from TryLocalIconDefault, when available, replaces the
                    // captured local position as the base pose.
                    node.Target.localPosition = TryLocalIconDefault(part, node, out Vector3 iconDefault)
                        ? iconDefault : node.OriginalLocalPosition;
                }

                Vector3 screen = node.Camera.WorldToScreenPoint(node.Target.position);
                // Flips y so the point uses a top-left origin, the same space as the pivot and DY.
                Vector2 point = new(screen.x, Screen.height - screen.y);
                // Each axis is mapped through HudEditorMath.GroupPoint with the pivot, the scale
                // and the offset in pixels. For example, DX 0.1 on a 1920-pixel-wide screen gives
                // a 192-pixel offset.
                Vector2 next = new(
                    HudEditorMath.GroupPoint(point.x, pivot.x, part.Scale, part.DX * Screen.width),
                    HudEditorMath.GroupPoint(point.y, pivot.y, part.Scale, part.DY * Screen.height));
                // Scale the object itself, not only its screen projection. Native HUD
                // polling can move the parent between selection and target lock; this
                // keeps size and position connected to the same live object.
                node.Target.localScale = node.OriginalScale * part.Scale;
                // Converts the target back to Unity's bottom-up y. With Screen.height 1000 and
                // screen.y 600, point.y is 400; if next.y is 350, the y delta is (1000 - 350) -
                // 600 = +50, which moves the node up.
                Vector3 worldDelta = ProjectedWorldDelta(node.Camera, node.Target.position,
                    new Vector2(next.x - point.x, Screen.height - next.y - screen.y));
                // Expressing the world delta in the parent's space keeps it correct under parent
                // scale or rotation.
                Vector3 delta = node.Target.parent.InverseTransformVector(worldDelta);
                // Anchored rects move through NGUIMath.MoveRect so their anchor offsets follow;
                // other nodes shift their localPosition directly.
                if (node.IsAnchored && node.NGUIRect != null) NGUIMath.MoveRect(node.NGUIRect, delta.x, delta.y);
                else node.Target.localPosition += new Vector3(delta.x, delta.y, 0f);
                // HasAppliedOffset is what RestoreNeutralGroup checks later to decide whether a
                // restore is needed.
                node.HasAppliedOffset = true;
                node.PreviousAppliedScale = part.Scale;
                node.PreviousAppliedDelta = delta;
                node.LastDrivenPosition = node.Target.localPosition;
                // MarkAsChanged makes NGUI rebuild the widget geometry at its new transform.
                foreach (UIWidget widget in node.Widgets)
                    if (widget != null) widget.MarkAsChanged();
            }
            part.RuntimeStatus = "Camera-projected group transform";
        }

        /// <summary>
        /// Rects smaller than 2 pixels on either side, or with a NaN origin, are ignored and the
        /// result is left unchanged. The first accepted rect becomes the result, and later ones are
        /// unioned into it. For example, (0,0,10,10) followed by (5,5,10,10) gives min (0,0) and
        /// max (15,15).
        /// </summary>
        private static bool AppendBounds(ref Rect result, ref bool any, Rect next)
        {
            if (next.width < 2f || next.height < 2f || float.IsNaN(next.x) || float.IsNaN(next.y)) return false;
            result = any
                ? Rect.MinMaxRect(Mathf.Min(result.xMin, next.xMin), Mathf.Min(result.yMin, next.yMin),
                    Mathf.Max(result.xMax, next.xMax), Mathf.Max(result.yMax, next.yMax))
                : next;
            any = true;
            return true;
        }

        /// <summary>
        /// Returns false, leaving a default Rect, when nothing measurable contributed. Circular
        /// energy, minimap, native preview parts and the tray each take their own path; all other
        /// parts union the rects of their visible widgets.
        /// </summary>
        private bool PrecisePartBounds(HudPart part, out Rect result)
        {
            result = new Rect();
            bool any = false;
            // IsEmoteLocked tolerates a null part, which is why it runs before the null check.
            if (IsEmoteLocked(part)) return false;
            if (part?.Id == "CircularEnergy")
            {
                if (!this.ringActive || !this.CircularEnergySelectable()) return false;
                // The square bounds are the invisible full-radius native ExtensionBar
                // surface. Use the alpha-reported ring only; rounding a full square
                // can snap small bright rings to the physical screen edge.
                result = this.CircularEnergyArtworkBounds();
                return true;
            }
            if (part == null || part.Nodes.Count == 0) return false;
            if (part.Id == "Minimap" && TightMinimapBounds(part, out result)) return true;
            if (IsNativePreviewPart(part)) return this.NativeDormantBounds(part, out result);

            // The tray's size is the union of its children's live rects. Hidden children still
            // count while the editor is open. In orientation 1 the backdrop is left out, and so is
            // the energy child when the circular ring is active.
            if (part.Id == "CardTrayGroup")
            {
                Rect viewport = new(0f, 0f, Screen.width, Screen.height);
                foreach (GalacticHUDPlugin.TrayChild child in this._trayChildren)
                {
                    if (child.Hidden && !this._open) continue;
                    if (part.Orientation == 1 && child.Key == "Backdrop") continue;
                    if (child.Key == "Energy" && this.circularEnergy && part.Orientation == 1 && this.ringActive) continue;
                    if (this.TryTrayLiveRect(part, child, viewport, out Rect childBounds))
                        AppendBounds(ref result, ref any, childBounds);
                }
                return any;
            }

            foreach (GalacticHUDPlugin.HudNode node in part.Nodes)
            {
                foreach (UIWidget widget in node.Widgets)
                {
                    // Only enabled, active sprites, labels and textures that actually draw
                    // something count: the sprite must resolve in its atlas, the label needs text
                    // and the texture needs a main texture.
                    if (widget == null || !widget.enabled || !widget.gameObject.activeInHierarchy) continue;
                    UISprite sprite = widget as UISprite;
                    UILabel label = widget as UILabel;
                    UITexture texture = widget as UITexture;
                    if (sprite == null && label == null && texture == null) continue;
                    if (sprite != null && (!sprite.atlas || sprite.atlas.GetSprite(sprite.spriteName) == null)) continue;
                    if (label != null && string.IsNullOrEmpty(label.text)) continue;
                    if (texture != null && !texture.mainTexture) continue;
                    // Widgets whose native alpha is below .01 are effectively invisible, so they
                    // do not widen the bounds.
                    if (OriginalHudAlpha(widget) < .01f) continue;
                    string name = widget.name.ToLowerInvariant();
                    // Widgets named as tooltips, glows, flashes or effects are excluded by a
                    // case-insensitive substring match.
                    if (name.Contains("tooltip") || name.Contains("glow") || name.Contains("flash") || name.Contains("effect")) continue;
                    Camera camera = GetWidgetCamera(widget);
                    if (camera == null || !TryGetLegacyBounds(widget, camera, out Rect iconBounds)) continue;
                    // In the vertical score layout, long strip sprites (wider than three times
                    // their height, such as 300x80) and anything named background or backdrop are
                    // dropped. Without this, horizontal backing strips would stretch the column's
                    // bounds.
                    if (part.Id == "Score" && part.Orientation == 1 &&
                        sprite != null &&
                        (iconBounds.width > iconBounds.height * 3f || name.Contains("background") || name.Contains("backdrop"))) continue;
                    // The vertical score layout replaces the legacy bounds with the painted rect,
                    // so labels measure by their printed text.
                    if (part.Id == "Score" && part.Orientation == 1)
                        PaintedWidgetRect(widget, camera, out iconBounds);
                    AppendBounds(ref result, ref any, iconBounds);
                }
            }
            // Nodes from index 3 onward are timer roots, and their bounds are measured separately
            // so branches that are currently disabled still count.
            if (part.Id == "Score")
            {
                for (int i = 3; i < part.Nodes.Count; i++)
                    if (this.ScoreTimerBounds(part.Nodes[i].Target, out Rect timerBounds))
                        AppendBounds(ref result, ref any, timerBounds);
            }
            return any;
        }

        /// <summary>
        /// Starts from dedicated preview bounds when they exist. An isolated editor preview with
        /// dedicated bounds returns them alone; otherwise every allowed, active widget under each
        /// node is unioned in.
        /// </summary>
        private bool NativeDormantBounds(HudPart part, out Rect result)
        {
            result = new Rect();
            bool any = false;
            if (this.TryNativePreviewBounds(part, out Rect dedicated))
            {
                result = dedicated;
                any = true;
            }
            if (IsolatedEditorPreview(part) && any) return true;
            foreach (HudNode node in part.Nodes)
            {
                if (node.Target == null) continue;
                foreach (UIWidget widget in node.Target.GetComponentsInChildren<UIWidget>(true))
                {
                    if (!NativePreviewWidgetAllowed(widget) || !widget.gameObject.activeInHierarchy) continue;
                    if (WidgetRect(widget, out Rect next)) AppendBounds(ref result, ref any, next);
                }
            }
            return any;
        }

        /// <summary>
        /// Returns local-space corners ordered bottom-left, top-left, top-right, bottom-right,
        /// taken from drawingDimensions (x left, y bottom, z right, w top). For labels the box
        /// shrinks to the printed size. For example, a 0..200 layout box with printed width 120
        /// gives 80..200 when right-aligned and 40..160 when centered.
        /// </summary>
        private static Vector3[] PaintedWidgetCorners(UIWidget widget)
        {
            Vector4 value = widget.drawingDimensions;
            if (widget is UILabel label && label.printedSize.x > 0f && label.printedSize.y > 0f)
            {
                // UIWidget.drawingDimensions is the layout box, not the rendered characters.
                // Keep the stable layout size, then replace the printed width/height while
                // staying within that same layout box.
                float width = Mathf.Min(value.z - value.x, label.printedSize.x);
                float height = Mathf.Min(value.w - value.y, label.printedSize.y);
                float horizontalPivot = label.alignment == NGUIText.Alignment.Left ? 0f
                    : label.alignment == NGUIText.Alignment.Right ? 1f
                    : label.alignment == NGUIText.Alignment.Center ? .5f : label.pivotOffset.x;
                float left = Mathf.Lerp(value.x, value.z - width, horizontalPivot);
                float bottom = Mathf.Lerp(value.y, value.w - height, label.pivotOffset.y);
                value = new Vector4(left, bottom, left + width, bottom + height);
            }

            return new[] {
                new Vector3(value.x, value.y, 0f), new Vector3(value.x, value.w, 0f),
                new Vector3(value.z, value.w, 0f), new Vector3(value.z, value.y, 0f)
            };
        }

        /// <summary>
        /// Converts the painted corners to world space and projects them through the widget's
        /// camera into a screen rect.
        /// </summary>
        private static bool PaintedWidgetRect(UIWidget widget, Camera camera, out Rect rect)
        {
            Vector3[] corners = PaintedWidgetCorners(widget);
            for (int i = 0; i < corners.Length; i++) corners[i] = widget.transform.TransformPoint(corners[i]);
            return ProjectCorners(corners, camera, out rect);
        }

        /// <summary>
        /// Fails when the widget is null or no camera is found for it.
        /// </summary>
        private static bool WidgetRect(UIWidget widget, out Rect rect)
        {
            rect = new Rect();
            if (widget == null) return false;
            Camera camera = GetWidgetCamera(widget);
            return camera != null && PaintedWidgetRect(widget, camera, out rect);
        }

        private static bool IsEmoteLocked(HudPart part) =>
            part != null && part.Id == "Emotes" && !GalacticDisplay.SettingsController.EmotesEnabled;

        /// <summary>
        /// Only these six parts may be hidden completely.
        /// </summary>
        private static bool HideAllowed(string id) =>
            id == "Minimap" || id == "MinimapZoom" || id == "Command" || id == "QuickCommand" ||
            id == "Stop" || id == "Emotes";

        /// <summary>
        /// Parts that may change visibility: the hideable ones, dominant HUD parts, and three
        /// extras.
        /// </summary>
        private static bool VisibilityAllowed(string id) =>
            HideAllowed(id) || DominantHud(id) || id == "LeaderPortrait" || id == "EnergyBoost" || id == "CircularEnergy";

        /// <summary>
        /// Hiding applies to whole parts only, never while a tray child is selected.
        /// </summary>
        private bool CanHideSelection => this.SelectedChild == null && VisibilityAllowed(this.Selected.Id);

        /// <summary>
        /// Without a notch the viewport is the full screen. With a notch, the sides are inset by
        /// width times the safe-area ratio and tightened further by the reported safe area; the
        /// height always stays full. For example, width 2000 and ratio .05 give a margin of 100,
        /// and a reported range 80..1900 becomes 100..1900. If the range collapses, a symmetric
        /// margin is used instead.
        /// </summary>
        private static Rect ComputeHudViewport(float width, float height, Rect reported, bool notch)
        {
            if (!notch) return new Rect(0f, 0f, width, height);
            float safeMargin = width * Util.SafeArea.offset_LR_Ratio;
            float left = Mathf.Max(safeMargin, reported.xMin);
            float right = Mathf.Min(width - safeMargin, reported.xMax);
            return right <= left ? new Rect(safeMargin, 0f, width - safeMargin * 2f, height) : Rect.MinMaxRect(left, 0f, right, height);
        }

        private static Rect HudEditViewport() => ComputeHudViewport(
            Screen.width, Screen.height, Screen.safeArea, Application.isMobilePlatform && Util.SafeArea.EnableSafeArea);

        /// <summary>
        /// A rect that fits is clamped inside the area; one that is too large is centered on that
        /// axis. After clamping, an edge within snap pixels is pulled flush, checking the min edge
        /// before the max edge.
        /// </summary>
        private static Rect ClampHudRect(Rect rect, Rect area, float snap)
        {
            float x = rect.width <= area.width ? Mathf.Clamp(rect.x, area.xMin, area.xMax - rect.width) : area.center.x - rect.width * .5f;
            float y = rect.height <= area.height ? Mathf.Clamp(rect.y, area.yMin, area.yMax - rect.height) : area.center.y - rect.height * .5f;
            if (rect.width <= area.width)
            {
                if (Mathf.Abs(x - area.xMin) <= snap) x = area.xMin;
                else if (Mathf.Abs(x + rect.width - area.xMax) <= snap) x = area.xMax - rect.width;
            }
            if (rect.height <= area.height)
            {
                if (Mathf.Abs(y - area.yMin) <= snap) y = area.yMin;
                else if (Mathf.Abs(y + rect.height - area.yMax) <= snap) y = area.yMax - rect.height;
            }
            return new Rect(x, y, rect.width, rect.height);
        }

        /// <summary>
        /// Parts outside the visibility whitelist, and non-hideable parts that are marked hidden,
        /// go back to Default in both their runtime fields and settings and are shown live; parts
        /// already at Default are skipped. Afterwards three tray flags are cleared and every tray
        /// child returns to a neutral pose.
        /// </summary>
        private void EnforceHidePolicy()
        {
            foreach (GalacticHUDPlugin.HudPart part in this._parts)
            {
                if (!VisibilityAllowed(part.Id) || (!HideAllowed(part.Id) && (part.Hidden || part.Visibility == HudVisibility.Hidden)))
                {
                    if (!part.Hidden && part.Visibility == HudVisibility.Default) continue;
                    part.Hidden = false;
                    part.Visibility = HudVisibility.Default;
                    part.HiddenSetting.Value = false;
                    part.VisibilitySetting.Value = HudVisibility.Default;
                    ShowLive(part);
                }
            }
            this._trayQuickTab = false;
            this.childrenList = false;
            this._looseAbility = false;
            foreach (GalacticHUDPlugin.TrayChild child in this._trayChildren)
            {
                // Visibility is restored before the Hidden flag is cleared, because the flag is
                // what marks the child as needing it.
                if (child.Hidden) RestoreTrayVisibility(child);
                child.Hidden = false;
                child.Unlocked = false;
                child.Detached = false;
                child.X = child.Y = 0f;
                child.ScaleX = child.ScaleY = 1f;
            }
        }

        /// <summary>
        /// Tool 1 requires rotation, tool 2 requires hide rights, tool 3 needs the minimap or its
        /// zoom selected and the zoom part present and shown, and tool 4 needs Command selected
        /// with no child. Every other index is allowed.
        /// </summary>
        private bool CanUseConceptTool(int index)
        {
            if (index == 1) return this.CanRotate;
            if (index == 2) return this.CanHideSelection;
            if (index == 3) { GalacticHUDPlugin.HudPart part = this.FindPart("MinimapZoom"); return this.SelectedChild == null && (this.Selected.Id == "Minimap" || this.Selected.Id == "MinimapZoom") && part != null && !part.Hidden; }
            return index != 4 || this.SelectedChild == null && this.Selected.Id == "Command";
        }

        /// <summary>
        /// Actions 0 to 6 depend on the tray, the selected child or the vertical orientation, and 7
        /// to 14 plus 16 on Editable. Indexes 15 and 17 to 27 are always allowed, while 28 and
        /// above require the minimap with no child selected.
        /// </summary>
        private bool CanUseConceptAction(int index)
        {
            GalacticHUDPlugin.TrayChild child = this.SelectedChild;
            bool tray = this.Selected.Id == "CardTrayGroup";
            if (index == 0) return tray;
            if (index == 1) return tray && !this.circularEnergy;
            if (index == 2) return child != null;
            if (index == 3) return child != null && child.Unlocked;
            if (index == 4) return child != null && child.Key == "Backdrop";
            if (index == 5 || index == 6) return child == null && this.Selected.Orientation == 1 && (tray || this.Selected.Id == "Score");
            if (index >= 7 && index <= 14 || index == 16) return this.Editable;
            return index < 28 || child == null && this.Selected.Id == "Minimap";
        }

        /// <summary>
        /// Shifts a part's current pose by a pixel delta given with a top-left origin, without
        /// resetting to the originals first. The tray also carries the ring when the ring is active
        /// and no separate CircularEnergy part exists.
        /// </summary>
        private void MoveHudRoots(GalacticHUDPlugin.HudPart part, Vector2 delta)
        {
            if (part.Id == "CircularEnergy") this.ringRect.position += delta;
            else
            {
                if (part.Id == "CardTrayGroup" && this.ringActive && this.FindPart("CircularEnergy") == null) this.ringRect.position += delta;
                foreach (HudNode node in part.Nodes)
                {
                    if (node.Target == null || node.Target.parent == null) continue;
                    if (node.Camera == null) node.Camera = FindNGUICamera(node.Target);
                    if (node.Camera == null) continue;
                    // The y component is negated to convert the top-down delta into Unity's
                    // bottom-up screen y.
                    Vector3 worldDelta = ProjectedWorldDelta(node.Camera, node.Target.position, new Vector2(delta.x, -delta.y));
                    Vector3 localDelta = node.Target.parent.InverseTransformVector(worldDelta);
                    if (node.IsAnchored && node.NGUIRect != null) NGUIMath.MoveRect(node.NGUIRect, localDelta.x, localDelta.y);
                    else node.Target.localPosition += new Vector3(localDelta.x, localDelta.y, 0f);
                    // LastDrivenPosition is updated so the new pose counts as this code's own
                    // output.
                    node.LastDrivenPosition = node.Target.localPosition;
                    foreach (UIWidget widget in node.Widgets) if (widget != null) widget.MarkAsChanged();
                }
            }
        }

        private void ConstrainHudPart(GalacticHUDPlugin.HudPart part)
        {
            // Because && binds tighter than ||, the last condition means "has no nodes and is not
            // CircularEnergy". The ring part has no nodes but is still constrained.
            if (!this._open || !this.editorLayoutDirty || part.Nodes.Count == 0 && part.Id != "CircularEnergy") return;
            if (!PrecisePartBounds(part, out Rect bounds)) return;
            Rect safe = HudEditViewport();
            if (bounds.width > safe.width || bounds.height > safe.height)
            {
                // The tighter of the two ratios is used, with a 0.5% margin and a floor of .05.
                // For example, bounds 2400 wide in a 1800-wide viewport at scale 1 give a scale of
                // .75 times .995, which is .74625.
                float shrink = Mathf.Min(safe.width / Mathf.Max(1f, bounds.width), safe.height / Mathf.Max(1f, bounds.height));
                part.Scale = Mathf.Max(.05f, part.Scale * shrink * .995f);
                if (part.Id == "CircularEnergy") this.UpdateCircularEnergyArt();
                // The layout steps are replayed at the new scale, and the part is measured again
                // before clamping; if it can no longer be measured, no move is made.
                Apply(part);
                if (part.Orientation > 0 && SmartReady(part)) ApplySmartLayout(part);
                if (part.Id == "CardTrayGroup" && this.HasTrayChildEdits()) ApplyTrayChildren(part);
                if (part.Id == "Score") FollowScoreDeathTimers(part);
                if (!PrecisePartBounds(part, out bounds)) return;
            }
            // A snap of 0 means only exact edge contact is snapped, so the clamp alone decides the
            // position.
            Rect clamped = ClampHudRect(bounds, safe, 0f);
            Vector2 move = clamped.position - bounds.position;
            // Moves under 0.2 pixels (squared length .04) are ignored to avoid drift from
            // rounding. Larger moves are folded into DX/DY as screen fractions, so the next
            // projection pass keeps them.
            if (move.sqrMagnitude > .04f)
            {
                this.MoveHudRoots(part, move);
                part.DX += move.x / Screen.width;
                part.DY += move.y / Screen.height;
                // Clearing HasLiveBounds makes the cached bounds get measured again after the
                // move.
                part.HasLiveBounds = false;
            }
        }

        /// <summary>
        /// Includes widgets on disabled branches; each widget's pose comes from NativePreviewPose
        /// relative to the timer root before its painted corners are projected.
        /// </summary>
        private bool ScoreTimerBounds(Transform root, out Rect bounds)
        {
            bounds = new Rect();
            bool any = false;
            if (root == null) return false;
            // Include disabled branches as well.
            foreach (UIWidget widget in root.GetComponentsInChildren<UIWidget>(true))
            {
                if (!NativePreviewWidgetAllowed(widget)) continue;
                Camera camera = GetWidgetCamera(widget);
                if (camera == null) continue;
                Matrix4x4 pose = NativePreviewPose(widget.transform, root, null);
                Vector3[] corners = PaintedWidgetCorners(widget);
                Vector3[] world = new Vector3[corners.Length];
                for (int i = 0; i < corners.Length; i++) world[i] = pose.MultiplyPoint3x4(corners[i]);
                if (ProjectCorners(world, camera, out Rect visual)) AppendBounds(ref bounds, ref any, visual);
            }
            return any;
        }

        /// <summary>
        /// In the vertical live layout this hides every non-label widget under node 1. Each
        /// original alpha is stored only the first time, so later calls never record the 0 this
        /// method writes. Any other state restores the stored alphas and forgets them.
        /// </summary>
        private void UpdateScoreTimerBacker(HudPart part)
        {
            if (part == null || part.Orientation != 1 || !this._liveEnabled)
            {
                foreach (KeyValuePair<UIWidget, float> item in this.scoreTimerBackAlphas)
                    if (item.Key != null) item.Key.alpha = item.Value;
                this.scoreTimerBackAlphas.Clear();
                return;
            }
            if (part.Nodes.Count < 2 || part.Nodes[1].Target == null) return;
            foreach (UIWidget widget in part.Nodes[1].Target.GetComponentsInChildren<UIWidget>(true))
            {
                if (widget is UILabel) continue;
                if (!this.scoreTimerBackAlphas.ContainsKey(widget)) this.scoreTimerBackAlphas[widget] = OriginalHudAlpha(widget);
                widget.alpha = 0f;
                widget.MarkAsChanged();
            }
        }

        /// <summary>
        /// Uses the larger of 15% more than the current width and the clock width plus padding. For
        /// example, current 100, clock 110 and padding 16 give max(115, 126) = 126.
        /// </summary>
        private static float ScoreBackingWidth(float current, float clock, float padding) =>
            Mathf.Max(current * 1.15f, clock + padding);

        /// <summary>
        /// Runs only for the horizontal orientation, writing back the scales saved by
        /// FitScoreColumnWidth, and then reapplies the group scale to node 1.
        /// </summary>
        private void RestoreHorizontalScoreBacking(HudPart part)
        {
            if (part == null || part.Orientation != 0) return;
            foreach (KeyValuePair<Transform, Vector3> item in this.horizontalScoreScales)
                if (item.Key != null)
                {
                    item.Key.localScale = item.Value;
                    foreach (UIWidget widget in item.Key.GetComponents<UIWidget>()) widget.MarkAsChanged();
                }
            if (part.Nodes.Count > 1 && part.Nodes[1].Target != null)
                part.Nodes[1].Target.localScale = part.Nodes[1].OriginalScale * part.Scale;
        }

        /// <summary>
        /// For the vertical score layout, this widens the column backing so the clock fits, then
        /// centers the clock on the column. The column's initial smart scale is saved once so the
        /// horizontal restore can return to it.
        /// </summary>
        private void FitScoreColumnWidth(HudPart part, Transform column)
        {
            if (part.Orientation != 1 || part.Nodes.Count < 3 || column == null || part.Nodes[2].Target == null) return;
            SmartNode smart = GetSmartNode(part, column);
            if (smart != null && !this.horizontalScoreScales.ContainsKey(column)) this.horizontalScoreScales[column] = smart.InitialLocalScale;
            UIWidget back = column.GetComponent<UIWidget>();
            UIWidget clock = part.Nodes[2].Target.GetComponent<UIWidget>();
            Camera backCam = back != null ? GetWidgetCamera(back) : null;
            Camera clockCam = clock != null ? GetWidgetCamera(clock) : null;
            if (backCam == null || clockCam == null ||
                !PaintedWidgetRect(back, backCam, out Rect col) ||
                !PaintedWidgetRect(clock, clockCam, out Rect timer) || col.width < 1f) return;
            // Padding is 16 pixels at a 1440-pixel reference height, scaled by screen height and
            // part scale; at 1080 pixels and scale 1 it is 12 pixels.
            float preserved = 16f * Screen.height / 1440f * part.Scale;
            float width = ScoreBackingWidth(col.width, timer.width, preserved);
            // The on-screen width is corrected through localScale.y by the ratio width /
            // col.width, and col.width of at least 1 keeps that division sane.
            column.localScale = new Vector3(column.localScale.x, column.localScale.y * width / col.width, column.localScale.z);
            back.MarkAsChanged();
            // The column and clock are measured again after rescaling, and the clock moves by the
            // difference of their centers.
            if (PaintedWidgetRect(back, backCam, out col) && PaintedWidgetRect(clock, clockCam, out timer))
                MoveTrayVisual(clock.transform, col.center - timer.center);
        }

        /// <summary>
        /// In orientation 1, the revive items of each timer root (from node index 3) are turned
        /// from a row into a column. Each item's authored x offset from the group's mean becomes a
        /// y offset on the mean's x. For example, items at x = -50, 0, 50 with y 0 end at y = -50,
        /// 0, 50 with x 0. Any other orientation puts back the cached positions and clears the
        /// cache.
        /// </summary>
        private void AlignScorePortraitColumn(HudPart part)
        {
            if (part?.Id != "Score") return;
            if (part.Orientation != 1)
            {
                foreach (KeyValuePair<Transform, Vector3> item in this.scorePortraitPositions)
                    if (item.Key != null) item.Key.localPosition = item.Value;
                this.scorePortraitPositions.Clear();
                return;
            }
            for (int i = 3; i < part.Nodes.Count; i++)
            {
                Transform root = part.Nodes[i].Target;
                if (root == null) continue;
                IngameLeaderReviveItem[] items = root.GetComponentsInChildren<IngameLeaderReviveItem>(true);
                if (items.Length < 2) continue;
                Vector3 center = Vector3.zero;
                foreach (IngameLeaderReviveItem item in items)
                {
                    Transform item2 = item.transform;
                    // Authored positions are cached once, so later calls measure from the original
                    // row and not from the already-rotated column.
                    if (!this.scorePortraitPositions.ContainsKey(item2)) this.scorePortraitPositions[item2] = item2.localPosition;
                    center += this.scorePortraitPositions[item2];
                }
                center /= items.Length;
                foreach (IngameLeaderReviveItem item in items)
                {
                    Transform item2 = item.transform;
                    Vector3 authored = this.scorePortraitPositions[item2];
                    item2.localPosition = new Vector3(center.x, center.y + (authored.x - center.x), authored.z);
                    foreach (UIWidget widget in item2.GetComponentsInChildren<UIWidget>(true)) widget.MarkAsChanged();
                }
            }
        }

        /// <summary>
        /// Turns off every 3D and 2D collider under the score nodes, including those on inactive
        /// children, so the panel stops catching pointer events. Nothing in this method re-enables
        /// them.
        /// </summary>
        private void EnforceScoreClickThrough()
        {
            GalacticHUDPlugin.HudPart part = this.FindPart("Score");
            if (part == null) return;
            foreach (GalacticHUDPlugin.HudNode node in part.Nodes)
            {
                if (node.Target == null) continue;
                foreach (Collider collider in node.Target.GetComponentsInChildren<Collider>(true)) collider.enabled = false;
                foreach (Collider2D collider in node.Target.GetComponentsInChildren<Collider2D>(true)) collider.enabled = false;
            }
        }
    }
}
