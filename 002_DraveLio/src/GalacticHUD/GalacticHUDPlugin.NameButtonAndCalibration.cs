/*
 * Lets the user pick the Display Names button by clicking it, then binds HUD parts to live NGUI
 * objects and calibrates where they sit on screen. While capture mode is on, delegates added to
 * UICamera's static onPress and onClick fields receive the clicked object. CaptureActualNameButton
 * resolves the widget under the mouse and walks up its parents to a clickable root, then binds it
 * to the QuickCommand part and saves its path. MakeNode and BindPart record each target's original
 * transform, anchor and widget state. CalibrateElement compares observed widget pixels with fixed
 * reference points, and WriteCoordinateReport writes both as a CSV.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Finds the active scene transform whose current or legacy stable path equals the learned
        /// path. It returns null when nothing is learned, nothing matches, or two or more
        /// transforms match, so an ambiguous path never binds to a guessed object.
        /// </summary>
        private Transform FindCapturedNameButton(Transform[] all)
        {
            if (string.IsNullOrEmpty(_learnedNamePath)) return null;
            Transform found = null;
            foreach (Transform t in all)
            {
                if (t == null || !t.gameObject.activeInHierarchy || !t.gameObject.scene.IsValid()) continue;
                if (StableHudPath(t) == _learnedNamePath || LegacyStableHudPath(t) == _learnedNamePath)
                {
                    // A second match means the path is not unique, so the search gives up instead
                    // of picking one.
                    if (found != null) return null;
                    found = t;
                }
            }
            return found;
        }

        /// <summary>
        /// Walks from t up to the hierarchy root and returns true if t or any ancestor has one of
        /// the listed names. The capture walk stops there, so its parent search never climbs into
        /// those subtrees.
        /// </summary>
        private static bool IsExcludedNameButtonTree(Transform t)
        {
            for (Transform p = t; p != null; p = p.parent)
            {
                string n = p.name;
                if (n == "MinimapHandler" || n == "ZoomToggleButton" || n == "CameraStateBtnGroup" ||
                    n == "TowerPointInfoGroup2" || n == "CardGroupContainer" || n == "Tutorial_UI")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Looks components up by type name string, so the check works from the name alone. Any one
        /// button, event trigger or 2D/3D box or sphere collider counts as clickable.
        /// </summary>
        private static bool HasClickableComponent(Transform t)
        {
            return t != null && (
                t.GetComponent("UIButton") != null ||
                t.GetComponent("UIEventTrigger") != null ||
                t.GetComponent("BoxCollider") != null ||
                t.GetComponent("SphereCollider") != null ||
                t.GetComponent("BoxCollider2D") != null ||
                t.GetComponent("CircleCollider2D") != null);
        }

        /// <summary>
        /// Input.mousePosition has its origin at the bottom-left, so this is the lower-left corner
        /// of the screen. For example, on 1920x1080 a point passes when x &lt; 576 and y &lt;
        /// 345.6.
        /// </summary>
        private static bool IsInNameButtonZone(Vector3 pos)
        {
            return pos.x >= 0f && pos.x < Screen.width * 0.3f
                && pos.y >= 0f && pos.y < Screen.height * 0.32f;
        }

        /// <summary>
        /// Reads UICamera's LastRayHitObject through reflection with public and non-public static
        /// lookup. Any missing property, wrong type or exception yields null.
        /// </summary>
        private static GameObject GetLastNGUIHitObject()
        {
            try
            {
                PropertyInfo p = typeof(UICamera).GetProperty("LastRayHitObject",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                return p != null ? p.GetValue(null, null) as GameObject : null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Adds one of this class's instance methods to a static delegate field on UICamera. Both
        /// out values stay null unless the install fully succeeds, so RemoveNGUIFieldHook later
        /// skips hooks that never went in.
        /// </summary>
        private void HookNGUIField(string fieldName, string methodName,
            out FieldInfo field, out Delegate handler)
        {
            field = null; handler = null;
            try
            {
                FieldInfo f = typeof(UICamera).GetField(fieldName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                if (f == null || !typeof(Delegate).IsAssignableFrom(f.FieldType)) return;
                MethodInfo m = GetType().GetMethod(methodName,
                    BindingFlags.Instance | BindingFlags.NonPublic);
                if (m == null) return;
                // With throwOnBindFailure false, a method whose signature does not fit the field's
                // delegate type gives null rather than an exception.
                Delegate h = Delegate.CreateDelegate(f.FieldType, this, m, false);
                if (h == null) return;
                Delegate current = f.GetValue(null) as Delegate;
                // Combine appends the handler and keeps any handlers already stored in the field.
                f.SetValue(null, Delegate.Combine(current, h));
                field = f; handler = h;
                Logger.LogInfo("NGUI " + fieldName + " capture callback installed.");
            }
            catch (Exception ex) { Logger.LogWarning("Could not hook " + fieldName + ": " + ex.Message); }
        }

        private void InstallNGUICaptureHooks()
        {
            // Removing first means that calling this again does not leave a second copy of each
            // handler in the NGUI fields.
            RemoveNGUICaptureHooks();
            HookNGUIField("onPress", "OnNameButtonPress", out _nguiPressField, out _nguiPressHook);
            HookNGUIField("onClick", "OnNameButtonClick", out _nguiClickField, out _nguiClickHook);
        }

        private static void RemoveNGUIFieldHook(FieldInfo field, Delegate handler)
        {
            // Takes out only the exact handler that was added, leaving other subscribers in the
            // field untouched. Errors are swallowed.
            if (field == null || handler == null) return;
            try
            {
                Delegate current = field.GetValue(null) as Delegate;
                field.SetValue(null, Delegate.Remove(current, handler));
            }
            catch { }
        }

        private void RemoveNGUICaptureHooks()
        {
            RemoveNGUIFieldHook(_nguiPressField, _nguiPressHook);
            RemoveNGUIFieldHook(_nguiClickField, _nguiClickHook);
            // Clearing the stored field and handler references makes a second removal a no-op.
            _nguiPressField = null; _nguiClickField = null;
            _nguiPressHook = null; _nguiClickHook = null;
        }

        private void OnNameButtonPress(GameObject clicked, bool pressed)
        {
            // Only the press-down half of a press event starts a capture.
            if (!pressed) return;
            CaptureNGUIEventObject(clicked, "press");
        }

        private void OnNameButtonClick(GameObject clicked)
        {
            CaptureNGUIEventObject(clicked, "click");
        }

        private void CaptureNGUIEventObject(GameObject clicked, string eventType)
        {
            // Ignores events when capture mode is off, when there is no object, or when the mouse
            // is outside the lower-left zone. The mouse point is kept before resolving the button.
            if (!_captureNameButton || clicked == null || !IsInNameButtonZone(Input.mousePosition)) return;
            _captureMousePoint = Input.mousePosition;
            Logger.LogInfo("Display Names identification received NGUI "
                + eventType + ": " + ObjectPath(clicked.transform));
            CaptureActualNameButton(clicked);
        }

        /// <summary>
        /// Resolves a click into a stable HUD path and binds it to the QuickCommand part. On every
        /// early return, capture mode stays on, so the user can click again. On success, capture
        /// mode ends and the hooks are removed.
        /// </summary>
        private void CaptureActualNameButton(GameObject clickedObject)
        {
            try
            {
                _capturePending = 0;
                GameObject actual = clickedObject;
                // A visible widget found at the click takes priority over NGUI's event object. Its
                // presence also lets non-clickable candidates be kept during the parent walk.
                GameObject widgetHit = FindVisibleWidgetAtClick();
                if (widgetHit != null)
                    actual = widgetHit;
                // The census is written before any checks, so a file exists even when the click
                // resolves to nothing.
                WriteBottomLeftCensus(Input.mousePosition, actual);
                if (actual == null)
                {
                    _captureResult = "No NGUI widget or hit object found at click. Census saved to HUD-Button-Census.txt.";
                    Logger.LogWarning(_captureResult);
                    return;
                }
                if (!actual.scene.IsValid())
                {
                    _captureResult = "Click resolved to a non-scene object: " + actual.name + ".";
                    Logger.LogWarning(_captureResult);
                    return;
                }

                // The walk visits the hit transform and each parent, stopping before the hierarchy
                // root, so the root itself is never chosen.
                Transform clickedTransform = actual.transform;
                Transform selected = null;
                bool found = false;

                // Capture a clickable ancestor only when it also has its own widget to move.
                for (Transform current = clickedTransform, top = clickedTransform.root;
                     current != null && current != top; current = current.parent)
                {
                    if (IsExcludedNameButtonTree(current))
                        break;

                    bool clickable = HasClickableComponent(current);
                    if (!clickable)
                    {
                        // A candidate with no clickable component of its own still counts when any
                        // descendant, including inactive ones, carries one of the collider types.
                        Component[] comps = current.GetComponentsInChildren<Component>(true);
                        foreach (Component c in comps)
                        {
                            if (c == null) continue;
                            string typeName = c.GetType().Name;
                            if (typeName == "BoxCollider" || typeName == "SphereCollider"
                                || typeName == "BoxCollider2D" || typeName == "CircleCollider2D")
                            {
                                clickable = true;
                                break;
                            }
                        }
                    }

                    UIWidget[] widgets = current.GetComponentsInChildren<UIWidget>(true);
                    // Candidates with no widgets, or with more than 32 widgets, are skipped, so a
                    // large container is not captured as the button.
                    if (widgets == null || widgets.Length == 0 || widgets.Length > 32)
                        continue;
                    if (!clickable && widgetHit == null)
                        continue;
                    if (current.name == "DummyContainer" || current.name == "MinimapUtilityContainer")
                        continue;

                    // The first accepted candidate is kept even when not clickable, and each later
                    // clickable one replaces it. For example, if an icon sprite with a widget is
                    // hit and its parent has a collider and widgets, the sprite is kept first, and
                    // then the parent replaces it and ends the walk.
                    if (selected == null || clickable)
                        selected = current;
                    if (clickable) found = true;
                    // The walk ends at a UIButton, or at a clickable parent above the hit. A
                    // clickable hit object by itself keeps climbing to look for a clickable
                    // parent.
                    if (current.GetComponent("UIButton") != null ||
                        (clickable && current != clickedTransform))
                        break;
                }

                // Without any clickable candidate the result is unconfirmed, and nothing is bound.
                if (selected == null || !found)
                {
                    _captureResult = "Found visible UI at " + ObjectPath(clickedTransform)
                        + " but cannot confirm its clickable parent. See HUD-Button-Census.txt.";
                    Logger.LogWarning(_captureResult);
                    return;
                }

                string path = StableHudPath(selected);
                if (path.Length == 0) return;

                HudPart p = FindPart("QuickCommand");
                if (p == null) return;
                // The part is restored and unlinked before binding, so if BindPart fails it is
                // left unbound rather than still tied to its previous target.
                Restore(p);
                p.Nodes.Clear();
                p.Target = null;
                p.Path = "";
                if (!BindPart(p, selected))
                {
                    _captureResult = "NGUI hit found, but its root cannot be bound safely: " + path;
                    Logger.LogWarning(_captureResult);
                    return;
                }

                _learnedNamePath = path;
                // The path is stored both in memory and in the persisted configuration entry,
                // which FindCapturedNameButton later matches against.
                _learnedNameButtonPath.Value = path;
                p.MatchStatus = "Captured from actual NGUI button click";
                p.RuntimeStatus = "Captured real button; ready to drag, resize, hide";
                _nameButtonDiagnostics = "Verified from NGUI hoveredObject: " + ObjectPath(clickedTransform)
                    + "\nCaptured clickable + visual root: " + ObjectPath(selected)
                    + "\nSaved scene-independent path: " + path;
                _captureResult = "Display Names linked: " + selected.name;
                _message = _captureResult;
                _captureNameButton = false;
                RemoveNGUICaptureHooks();
                _captureClickSnapshot = null;
                // Reopens the plugin window with a freshly created window and saves settings after
                // the link succeeds.
                _open = true; _window = CreateWindow(); SaveSettings(false);
                Logger.LogInfo(_nameButtonDiagnostics);
                WriteScanReport();
            }
            catch (Exception ex)
            {
                _captureResult = "NGUI click capture error: " + ex.GetType().Name + " - " + ex.Message;
                Logger.LogWarning(_captureResult);
            }
        }

        /// <summary>
        /// Returns the single transform whose name chain matches the given suffix. It returns null
        /// when none match or more than one matches.
        /// </summary>
        private static Transform FindUnique(Transform[] all, params string[] chain)
        {
            Transform found = null;
            foreach (Transform t in all)
            {
                if (!MatchesSuffix(t, chain)) continue;
                if (found != null) return null;
                found = t;
            }
            return found;
        }

        /// <summary>
        /// Takes a snapshot of a transform's current placement so a HUD part can move it and later
        /// put it back. It returns null for a missing transform, a root transform, or one with no
        /// UIRoot parent, found with the given inactive flag.
        /// </summary>
        private HudNode MakeNode(Transform transform, bool includeInactiveRoot = false)
        {
            if (transform == null || transform.parent == null) return null;
            HudNode node = new HudNode();
            node.Target = transform; node.CapturedParent = transform.parent;
            node.WasActiveSelf = transform.gameObject.activeSelf;
            node.Camera = FindNGUICamera(transform);
            node.Root = transform.GetComponentInParent<UIRoot>(includeInactiveRoot);
            if (node.Root == null) return null;
            node.OriginalLocalPosition = transform.localPosition; node.OriginalScale = transform.localScale;
            node.LastDrivenPosition = node.OriginalLocalPosition;
            node.NGUIRect = transform.GetComponent<UIRect>();
            // Counts as anchored only when the rect reports anchoring and all four anchors exist.
            // Only then are their absolute offsets recorded.
            node.IsAnchored = node.NGUIRect != null && node.NGUIRect.isAnchored
                && node.NGUIRect.leftAnchor != null && node.NGUIRect.rightAnchor != null
                && node.NGUIRect.topAnchor != null && node.NGUIRect.bottomAnchor != null;
            if (node.IsAnchored)
            {
                node.LeftAbsolute = node.NGUIRect.leftAnchor.absolute;
                node.RightAbsolute = node.NGUIRect.rightAnchor.absolute;
                node.TopAbsolute = node.NGUIRect.topAnchor.absolute;
                node.BottomAbsolute = node.NGUIRect.bottomAnchor.absolute;
            }
            // The widget and panel arrays include inactive children, so later changes can reach
            // parts that are hidden at bind time.
            node.Widgets = transform.GetComponentsInChildren<UIWidget>(true);
            node.Panels = transform.GetComponentsInChildren<UIPanel>(true);
            node.Path = ObjectPath(transform);
            // Uses the first active widget whose camera gives a valid screen center. That widget's
            // camera replaces the one from FindNGUICamera.
            foreach (UIWidget widget in node.Widgets)
            {
                if (widget == null || !widget.gameObject.activeInHierarchy) continue;
                Camera cam = GetWidgetCamera(widget);
                Vector2 center;
                if (cam != null && TryGetWidgetCenter(widget, cam, out center))
                {
                    node.Camera = cam;
                    node.OriginalWidgetCenter = center;
                    node.HasOriginalWidgetCenter = true;
                    break;
                }
            }
            node.LastResult = "Linked; no movement attempted";
            return node;
        }

        /// <summary>
        /// Projects a widget's world-space center to screen pixels. It fails on missing input,
        /// fewer than four corners, a NaN result, or a point behind a perspective camera (z &lt;=
        /// 0). Orthographic cameras skip the depth test.
        /// </summary>
        private static bool TryGetWidgetCenter(UIWidget widget, Camera camera, out Vector2 center)
        {
            center = Vector2.zero;
            if (widget == null || camera == null) return false;
            try
            {
                Vector3[] corners = widget.worldCorners;
                if (corners == null || corners.Length < 4) return false;
                // Corners 0 and 2 are opposite corners, so their midpoint is the widget's center.
                Vector3 worldCenter = (corners[0] + corners[2]) * 0.5f;
                Vector3 screen = camera.WorldToScreenPoint(worldCenter);
                if ((!camera.orthographic && screen.z <= 0f) || float.IsNaN(screen.x) || float.IsNaN(screen.y)) return false;
                center = new Vector2(screen.x, screen.y);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// All nodes are built and checked before the part is touched. If any target cannot make a
        /// node, or two targets are the same or one contains the other, it returns false and the
        /// part keeps its existing binding.
        /// </summary>
        private bool BindPart(HudPart p, params Transform[] targets)
        {
            if (targets == null || targets.Length == 0) return false;
            List<HudNode> newNodes = new List<HudNode>();
            foreach (Transform t in targets)
            {
                HudNode n = MakeNode(t, UsesLocalIconDefault(p)); if (n == null) return false;
                foreach (HudNode prior in newNodes)
                    if (prior.Target == t || t.IsChildOf(prior.Target) || prior.Target.IsChildOf(t)) return false;
                newNodes.Add(n);
            }
            // Existing moves are undone before the old nodes are replaced, so their original
            // values are not lost.
            RestoreSmart(p);
            p.Nodes.Clear(); p.Nodes.AddRange(newNodes);
            p.HasGroupPivot = false;
            p.Target = newNodes[0].Target; p.Path = newNodes[0].Path;
            // The displayed path shows at most the first two targets.
            if (newNodes.Count > 1) p.Path += "  +  " + newNodes[1].Path;
            p.MatchStatus = "Exact hierarchy found";
            // Automatic landmark calibration runs only for orientation 0.
            if (p.Orientation == 0) CalibrateElement(p);
            return true;
        }

        /// <summary>
        /// Scales a point from the reference resolution to the current screen size. When the screen
        /// matches the reference size, the point is returned unchanged.
        /// </summary>
        private static Vector2 ReferenceToScreen(Vector2 refPoint)
        {
            return new Vector2(refPoint.x * Screen.width / RefWidth,
                refPoint.y * Screen.height / RefHeight);
        }

        /// <summary>
        /// DX, DY and the calibration values are fractions of the screen size. For example, DX =
        /// 0.01 on a 1920-wide screen adds 19.2 px to x.
        /// </summary>
        private static Vector2 DesiredScreenPoint(HudPart p, Vector2 refPoint)
        {
            Vector2 screen = ReferenceToScreen(refPoint);
            screen.x += (p.DX + (p.HasCalibration ? p.CalibrationX : 0f)) * Screen.width;
            screen.y += (p.DY + (p.HasCalibration ? p.CalibrationY : 0f)) * Screen.height;
            return screen;
        }

        /// <summary>
        /// Calibration is added only for orientation 0, matching the condition used by
        /// CalibrateElement.
        /// </summary>
        private static float SmartCenterX(HudPart p)
        {
            return p.CenterX + p.DX + (p.Orientation == 0 && p.HasCalibration ? p.CalibrationX : 0f);
        }

        private static float SmartCenterY(HudPart p)
        {
            return p.CenterY + p.DY + (p.Orientation == 0 && p.HasCalibration ? p.CalibrationY : 0f);
        }

        /// <summary>
        /// Picks the largest enabled, active widget whose screen bounds are at least 12 px on each
        /// side and at most 32% of the width and 36% of the height (614.4 x 388.8 on 1920x1080). It
        /// returns that widget's center, or false when no widget qualifies.
        /// </summary>
        private static bool LandmarkWidgetCenter(Transform target, out Vector2 point)
        {
            point = Vector2.zero;
            if (target == null) return false;
            UIWidget[] widgets = target.GetComponentsInChildren<UIWidget>(true);
            float best = -1f;
            foreach (UIWidget widget in widgets)
            {
                if (widget == null || !widget.enabled || !widget.gameObject.activeInHierarchy) continue;
                Camera cam = GetWidgetCamera(widget);
                Rect box;
                if (cam == null || !TryGetLegacyBounds(widget, cam, out box)) continue;
                if (box.width < 12f || box.height < 12f
                    || box.width > Screen.width * 0.32f
                    || box.height > Screen.height * 0.36f) continue;
                float area = box.width * box.height;
                if (area <= best) continue;
                best = area;
                point = box.center;
            }
            return best > 0f;
        }

        /// <summary>
        /// Gives the live transform and fixed reference-space point used to calibrate the Score,
        /// CardTrayGroup and Minimap parts. Any other Id, or a missing target, returns false.
        /// </summary>
        private bool GetReferenceLandmark(HudPart p, out Transform liveTarget,
            out Vector2 screenshotPoint, out string label)
        {
            liveTarget = null; screenshotPoint = Vector2.zero; label = "";
            if (p.Nodes.Count == 0) return false;
            if (p.Id == "Score")
            {
                liveTarget = p.Nodes.Count > 2 ? p.Nodes[2].Target : null;
                screenshotPoint = new Vector2(1024f, 57f);
                label = "scoreboard time text";
            }
            else if (p.Id == "CardTrayGroup")
            {
                Transform unitRoot = ChildDeep(p.Nodes[0].Target, "UnitRoot");
                if (unitRoot == null) return false;
                List<Transform> portraits = new List<Transform>();
                for (int i = 0; i < unitRoot.childCount; i++)
                {
                    Transform child = unitRoot.GetChild(i);
                    if (child.name.StartsWith("CardUnit", StringComparison.Ordinal))
                        portraits.Add(child);
                }
                // The landmark is defined only when exactly three CardUnit children exist. The one
                // with the smallest world x is used.
                if (portraits.Count != 3) return false;
                portraits.Sort((left, right) => left.position.x.CompareTo(right.position.x));
                liveTarget = portraits[0];
                screenshotPoint = new Vector2(1382f, 1030f);
                label = "first card portrait";
            }
            else if (p.Id == "Minimap")
            {
                liveTarget = ChildDeep(p.Nodes[0].Target, "Minimap");
                // Falls back to the bound node itself when no child named Minimap exists.
                if (liveTarget == null) liveTarget = p.Nodes[0].Target;
                screenshotPoint = new Vector2(232f, 190f);
                label = "minimap main rendered area";
            }
            else return false;
            return liveTarget != null;
        }

        // Place each stable landmark directly from its exact rendered pixel. Only reject impossible values.
        private bool CalibrateElement(HudPart p)
        {
            // Calibrates only visible, still-bound parts in orientation 0. It returns false
            // without changing anything when no landmark or observed center is found.
            if (p == null || p.Orientation != 0 || p.Hidden || !IsStillBound(p)) return false;
            Transform live; Vector2 reference; string label;
            if (!GetReferenceLandmark(p, out live, out reference, out label)) return false;
            Vector2 observed;
            if (!LandmarkWidgetCenter(live, out observed)) return false;

            bool hadAppliedOffset = false;
            foreach (HudNode node in p.Nodes) if (node.HasAppliedOffset) { hadAppliedOffset = true; break; }
            // The user offset is subtracted only when some node has already applied it, because
            // then the observed pixel already includes DX and DY.
            float priorX = hadAppliedOffset ? p.DX : 0f, priorY = hadAppliedOffset ? p.DY : 0f;
            Vector2 basePreview = ReferenceToScreen(reference);
            // For example, with observed.x = 500, a reference mapped to 480, a width of 1920 and
            // no prior offset, x = 20 / 1920, about 0.0104 of the screen width.
            float x = (observed.x - basePreview.x) / Screen.width - priorX;
            float y = (observed.y - basePreview.y) / Screen.height - priorY;
            // An offset of more than 45% of the screen on either axis is treated as impossible and
            // discarded.
            if (Mathf.Abs(x) > 0.45f || Mathf.Abs(y) > 0.45f) return false;
            p.CalibrationX = x; p.CalibrationY = y; p.HasCalibration = true;
            p.CalXSetting.Value = x; p.CalYSetting.Value = y;
            // The screen size at calibration time is stored alongside the offsets.
            p.CalWidthSetting.Value = Screen.width; p.CalHeightSetting.Value = Screen.height;
            p.LastLandmark = label; p.LastLiveLandmark = observed;
            // The stored preview and error include the prior offset, so LastErrorPx is the pixel
            // gap between the rendered landmark and where the preview expected it.
            p.LastPreviewLandmark = basePreview + new Vector2(priorX * Screen.width, priorY * Screen.height);
            p.LastErrorPx = observed - p.LastPreviewLandmark; p.HasLandmarkSample = true;
            return true;
        }

        private string CoordinateReportPath()
        {
            return Path.Combine(Path.Combine(Paths.ConfigPath, "GalacticHUD"), "HUD-Coordinates-v062.csv");
        }

        /// <summary>
        /// For parts in orientation other than 0, adds one CSV row per child landmark. Each row
        /// compares the child's live center with a reference point given in screen fractions around
        /// the part's smart center.
        /// </summary>
        private void AddSmartCoordinateRows(StringBuilder b, HudPart p)
        {
            if (p.Orientation == 0 || p.Nodes.Count == 0) return;
            float centerX = SmartCenterX(p), centerY = SmartCenterY(p);
            List<Transform> targets = new List<Transform>();
            List<Vector2> reference = new List<Vector2>();
            List<string> labels = new List<string>();
            if (p.Id == "CardTrayGroup" && p.Nodes.Count >= 2)
            {
                Transform tray = p.Nodes[0].Target;
                targets.Add(ChildDeep(tray, "NextCard"));
                reference.Add(new Vector2(centerX - 0.014f, centerY - 0.305f));
                labels.Add("NextCard");
                Transform unitRoot = ChildDeep(tray, "UnitRoot");
                List<Transform> portraits = new List<Transform>();
                if (unitRoot != null)
                    for (int i = 0; i < unitRoot.childCount; i++)
                        if (unitRoot.GetChild(i).name.StartsWith("CardUnit", StringComparison.Ordinal))
                            portraits.Add(unitRoot.GetChild(i));
                if (portraits.Count == 3)
                {
                    foreach (Transform portrait in portraits) RememberSmartX(p, portrait);
                    // RememberSmartX must run first so every portrait has an entry in
                    // SmartOriginalWorldX. Slots are then ordered by these stored values, not by
                    // current position as in GetReferenceLandmark.
                    portraits.Sort((left, right) => p.SmartOriginalWorldX[left.GetInstanceID()]
                        .CompareTo(p.SmartOriginalWorldX[right.GetInstanceID()]));
                    for (int i = 0; i < 3; i++)
                    {
                        targets.Add(portraits[i]);
                        reference.Add(new Vector2(centerX - 0.014f, centerY - 0.145f + i * 0.145f));
                        labels.Add("Slot" + (i + 1).ToString());
                    }
                }
                targets.Add(p.Nodes[1].Target);
                reference.Add(new Vector2(centerX - 0.014f, centerY + 0.3f));
                labels.Add("Active");
                targets.Add(ChildDeep(tray, "PowerGroup"));
                reference.Add(new Vector2(centerX + 0.062f, centerY - 0.025f));
                labels.Add("Energy");
            }
            else if (p.Id == "Score")
            {
                Transform scoreboard = p.Nodes[0].Target;
                Transform left = ChildDeep(scoreboard, "LeftTeamGroup");
                Transform right = ChildDeep(scoreboard, "RightTeamGroup");
                List<Transform> leftTurrets = left != null ? SmartTurretChildren(left) : new List<Transform>();
                List<Transform> rightTurrets = right != null ? SmartTurretChildren(right) : new List<Transform>();
                // With _scoreVerticalSpacing and Scale both 1, the spacing is about 0.052 of the
                // screen height, so AllyTower1 sits about 0.215 below the center and EnemyTower1
                // the same amount above it.
                float verticalSpacing = 0.051954824f * _scoreVerticalSpacing * p.Scale;
                for (int i = 0; i < Mathf.Min(3, leftTurrets.Count); i++)
                {
                    targets.Add(leftTurrets[i]);
                    reference.Add(new Vector2(centerX, centerY + (-4.14f + i) * verticalSpacing));
                    labels.Add("AllyTower" + (i + 1).ToString());
                }
                for (int i = 0; i < Mathf.Min(3, rightTurrets.Count); i++)
                {
                    targets.Add(rightTurrets[i]);
                    reference.Add(new Vector2(centerX, centerY + (4.14f - i) * verticalSpacing));
                    labels.Add("EnemyTower" + (i + 1).ToString());
                }
                Transform allyShield = left != null ? FindShieldGenerator(left) : null;
                Transform enemyShield = right != null ? FindShieldGenerator(right) : null;
                if (allyShield != null) { targets.Add(allyShield); reference.Add(new Vector2(centerX, centerY - 1.14f * verticalSpacing)); labels.Add("AllyShield"); }
                if (enemyShield != null) { targets.Add(enemyShield); reference.Add(new Vector2(centerX, centerY + 1.14f * verticalSpacing)); labels.Add("EnemyShield"); }
                if (p.Nodes.Count > 2) { targets.Add(p.Nodes[2].Target); reference.Add(new Vector2(centerX, centerY)); labels.Add("Timer"); }
            }
            else if (p.Id == "Minimap")
            {
                targets.Add(p.Nodes[0].Target);
                reference.Add(new Vector2(centerX, centerY));
                labels.Add("RotatedMinimap");
            }
            CultureInfo c = CultureInfo.InvariantCulture;
            for (int i = 0; i < targets.Count; i++)
            {
                // Children that cannot be found, or whose smart node has no screen center, are
                // skipped without writing a row.
                if (targets[i] == null) continue;
                SmartNode n = GetSmartNode(p, targets[i]);
                Vector2 live;
                if (n == null || !SmartScreenCenter(n, out live)) continue;
                // The y value from SmartScreenCenter is subtracted from Screen.height before
                // comparing, so both points are measured from the same edge.
                Vector2 observed = new Vector2(live.x, Screen.height - live.y);
                Vector2 cameraPreview = new Vector2((reference[i].x + p.SmartPreviewCorrectionX) * Screen.width,
                    (reference[i].y + p.SmartPreviewCorrectionY) * Screen.height);
                Vector2 error = observed - cameraPreview;
                // Rows name the element as Id:label and write zeros in the two reference columns
                // to keep the header's column layout.
                b.AppendLine(string.Format(c, "{0}:{1},{2},{3},{4},0,0,{5:F2},{6:F2},{7:F2},{8:F2},{9:F2},{10:F2},{11:F2},{12:F2},{13}",
                    p.Id, labels[i], p.Orientation, Screen.width, Screen.height, cameraPreview.x, cameraPreview.y,
                    observed.x, observed.y, error.x, error.y, p.CalibrationX * Screen.width, p.CalibrationY * Screen.height,
                    "NGUI smart child"));
            }
        }

        private void WriteCoordinateReport()
        {
            try
            {
                StringBuilder b = new StringBuilder();
                // Coordinates are written with the invariant culture, so decimals always use a
                // point and do not clash with the comma separators.
                b.AppendLine("Element,Orientation,ScreenW,ScreenH,ReferenceX,ReferenceY,PreviewTargetX,PreviewTargetY,ObservedX,ObservedY,ErrorX,ErrorY,CalibrationXpx,CalibrationYpx,Landmark");
                foreach (HudPart p in _parts)
                {
                    Transform live = null;
                    // Without a landmark, the row uses the part's source-pixel center as its
                    // reference. Observed and error values then stay NaN.
                    Vector2 reference = new Vector2(p.SourcePixels.center.x, p.SourcePixels.center.y);
                    string label = "no stable landmark for this orientation";
                    Transform foundLive; Vector2 foundReference; string foundLabel;
                    if (p.Orientation == 0 && GetReferenceLandmark(p, out foundLive, out foundReference, out foundLabel))
                    {
                        live = foundLive; reference = foundReference; label = foundLabel;
                    }
                    Vector2 desired = DesiredScreenPoint(p, reference);
                    Vector2 observed = new Vector2(float.NaN, float.NaN); Vector2 observedPoint;
                    if (live != null && LandmarkWidgetCenter(live, out observedPoint)) observed = observedPoint;
                    Vector2 error = observed - desired;
                    CultureInfo c = CultureInfo.InvariantCulture;
                    b.AppendLine(string.Format(c,
                        "{0},{1},{2},{3},{4:F2},{5:F2},{6:F2},{7:F2},{8:F2},{9:F2},{10:F2},{11:F2},{12:F2},{13:F2},{14}",
                        p.Id, p.Orientation, Screen.width, Screen.height,
                        reference.x, reference.y, desired.x, desired.y, observed.x, observed.y,
                        error.x, error.y, p.CalibrationX * Screen.width, p.CalibrationY * Screen.height, label));
                    AddSmartCoordinateRows(b, p);
                }
                // The folder is created first so that writing the file does not fail on a fresh
                // install.
                Directory.CreateDirectory(Path.GetDirectoryName(CoordinateReportPath()));
                File.WriteAllText(CoordinateReportPath(), b.ToString());
                _coordinateReportStatus = "Coordinate CSV saved in BepInEx/config/GalacticHUD";
            }
            catch (Exception ex) { _coordinateReportStatus = "Coordinate report error: " + ex.Message; }
        }

        /// <summary>
        /// Recalibrates every part and counts the successes. It then saves the configuration so the
        /// new calibration settings persist, and writes the CSV so the status message can report
        /// its result.
        /// </summary>
        private void RecalibrateAndReport()
        {
            int count = 0;
            foreach (HudPart p in _parts)
                if (CalibrateElement(p)) count++;
            Config.Save();
            WriteCoordinateReport();
            _message = count.ToString() + " HUD landmarks calibrated from actual NGUI pixels. "
                + _coordinateReportStatus;
        }
    }
}
