/*
 * Restores HUD parts to their captured layout and writes several read-only diagnostic text reports
 * about the live NGUI scene. ShowLive undoes the per-node hiding records. Restore first re-aligns
 * the score column, then undoes transparency and smart layout, calls ShowLive, and finally resets
 * each node's anchors or local position and its scale. The diagnostics share TryGetLegacyBounds
 * and ProjectCorners, which turn widget corners into screen rectangles with a top-left origin so
 * they can be compared with click points. Every report is written into a GalacticHUD folder under
 * the config path, and each writer catches its own exceptions and logs them.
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
        /// For each node, every recorded alpha or enabled value is written back, and then all four
        /// records are cleared and HiddenByMod is reset. A second call therefore finds empty
        /// dictionaries and changes nothing. Entries whose key is null are skipped, but they are
        /// still removed by the Clear calls.
        /// </summary>
        private static void ShowLive(HudPart part)
        {
            foreach (var node in part.Nodes)
            {
                foreach (var entry in node.HiddenAlphas)
                {
                    if (entry.Key != null)
                    {
                        Color originalHiddenColor;
                        // A colour is put back only if one was stored for this widget in the
                        // shared hiddenHudColors map, and that entry is then removed so the map
                        // does not keep it. When instance is null, only the alpha is restored.
                        if (instance != null && instance.hiddenHudColors.TryGetValue(entry.Key, out originalHiddenColor))
                        {
                            entry.Key.color = originalHiddenColor;
                            instance.hiddenHudColors.Remove(entry.Key);
                        }
                        // The alpha is set after the colour so the recorded alpha wins if the
                        // stored colour carried a different one. MarkAsChanged makes NGUI rebuild
                        // the widget's geometry.
                        entry.Key.alpha = entry.Value;
                        entry.Key.MarkAsChanged();
                    }
                }
                foreach (var entry in node.HiddenColliders)
                {
                    if (entry.Key != null) entry.Key.enabled = entry.Value;
                }
                foreach (var entry in node.HiddenColliders2D)
                {
                    if (entry.Key != null) entry.Key.enabled = entry.Value;
                }
                foreach (var entry in node.HiddenRenderers)
                {
                    if (entry.Key != null) entry.Key.enabled = entry.Value;
                }
                // The records are cleared after the loops rather than inside them, because
                // changing a dictionary while it is being enumerated throws.
                node.HiddenAlphas.Clear();
                node.HiddenColliders.Clear();
                node.HiddenColliders2D.Clear();
                node.HiddenRenderers.Clear();
                node.HiddenByMod = false;
            }
        }

        /// <summary>
        /// The order matters here. Score alignment runs first. Transparency and smart layout are
        /// undone next, and ShowLive then brings back the hidden elements before the transforms are
        /// reset. The final reset also clears the applied-offset state so the next apply starts
        /// from zero.
        /// </summary>
        private static void Restore(HudPart part)
        {
            // The proven score transform is the classic column identity. A mode switch
            // must be rebased from that identity, never from the previous pill setting.
            if (instance != null && part.Id == "Score")
            {
                // Orientation is forced to 0 only for the alignment call and is then put back, so
                // the part keeps its stored mode after the restore.
                int savedOrientation = part.Orientation;
                part.Orientation = 0;
                instance.AlignScorePortraitColumn(part);
                part.Orientation = savedOrientation;
            }

            RestoreHudTransparency(part);
            RestoreSmart(part);
            // NGUI must be restored by its anchors, not by writing over the rendered
            // transform offset. Non-NGUI nodes retain absolute local restoration.
            ShowLive(part);
            foreach (var node in part.Nodes)
            {
                if (node.Target == null) continue;
                // Captured anchor offsets are stored as floats, but the NGUI anchor absolute
                // fields are ints, so they are rounded. Mathf.RoundToInt rounds halves to even:
                // 12.6 becomes 13 and 12.5 becomes 12. UpdateAnchors then recomputes the rect from
                // those offsets.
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
                    Vector3 defaultPosition;
                    // Parked energy icons never take the local icon default. When no default
                    // applies, the captured local position is written only if the part does not
                    // use local icon defaults, or if the node still sits under the parent it was
                    // captured with. Otherwise the position is left as it is, so an offset
                    // relative to one parent is never applied under another.
                    if (!IsParkedEnergyIcon(part, node) && TryLocalIconDefault(part, node, out defaultPosition))
                        node.Target.localPosition = defaultPosition;
                    else if (!UsesLocalIconDefault(part) || node.CapturedParent == node.Target.parent)
                        node.Target.localPosition = node.OriginalLocalPosition;
                }
                // Scale is reset on every path, anchored or not.
                node.Target.localScale = node.OriginalScale;
                node.HasAppliedOffset = false;
                node.CohesionFixPixels = Vector2.zero;
                // Widgets are marked changed so they redraw at the restored placement. Panels are
                // refreshed only when active and enabled.
                foreach (var widget in node.Widgets) if (widget != null) widget.MarkAsChanged();
                foreach (var panel in node.Panels) if (panel != null && panel.isActiveAndEnabled) panel.Refresh();
            }
        }

        private string MovementReportPath()
        {
            // The folder name and file name are combined in two steps, giving
            // ConfigPath/GalacticHUD/HUD-Movement-Report.txt.
            return Path.Combine(Path.Combine(Paths.ConfigPath, "GalacticHUD"), "HUD-Movement-Report.txt");
        }

        /// <summary>
        /// Builds the whole report in memory, with one block per part and one line per node, then
        /// writes it in a single call that overwrites any earlier file. Offsets are stored as
        /// fractions of the screen and converted to pixels here. For example, CalibrationX 0.05 on
        /// a 1920-wide screen prints as 96.0 px. Any exception, including a failed write, is logged
        /// as a warning and no partial file is written by this method.
        /// </summary>
        private void WriteMovementReport()
        {
            try
            {
                StringBuilder text = new StringBuilder();
                text.AppendLine("GALACTIC HUD 0.6.2 - NGUI MOVEMENT AND SMART LAYOUT");
                text.AppendLine("Unity screen " + Screen.width + "x" + Screen.height);
                text.AppendLine("An observed projected widget offset is NOT the same as visual confirmation.");
                foreach (HudPart part in _parts)
                {
                    text.AppendLine("PART " + part.Label + " : " + part.RuntimeStatus + " | hidden=" + part.Hidden);
                    text.AppendLine("  screen pixel calculator: " + (part.HasCalibration ? "calibrated" : "uncalibrated") + " offsets=" + (part.CalibrationX * Screen.width).ToString("F1") + "," + (part.CalibrationY * Screen.height).ToString("F1") + " px");
                    text.AppendLine("  orientation: " + OrientationLabel(part) + " | " + part.SmartStatus);
                    // These extra lines depend on the part Id, so they appear only for the card
                    // tray, the score and the minimap parts.
                    if (part.Id == "CardTrayGroup")
                        text.AppendLine("  active ability: " + (_looseAbility ? "loose" : "attached") + " loose-offsets(px): " + Mathf.RoundToInt(_looseAbilityX*Screen.width) + "," + Mathf.RoundToInt(_looseAbilityY*Screen.height) + " size:" + _looseAbilityScale.ToString("0.00") + " row spacing:" + _cardVerticalSpacing.ToString("0.00"));
                    if (part.Id == "Score") text.AppendLine("  turret row spacing:" + _scoreVerticalSpacing.ToString("0.00"));
                    if (part.Id == "Minimap") text.AppendLine("  map rotation trim:" + _minimapAngleTrim.ToString("0.0") + " degrees");
                    text.AppendLine("  requested: dx=" + (part.DX*Screen.width).ToString("F1") + "px dy=" + (part.DY*Screen.height).ToString("F1") + "px scale=" + part.Scale.ToString("F2"));
                    foreach (HudNode node in part.Nodes)
                    {
                        // Missing Root, Widgets or Panels print as NA or 0 instead of throwing.
                        text.AppendLine("  " + node.Path + " | anchor=" + node.IsAnchored + " | uiRootPixels=" + (node.Root != null ? node.Root.pixelSizeAdjustment.ToString("F4") : "NA") + " | frames=" + node.AppliedFrames + " | anchorResets=" + node.ResetFrames + " | widgets=" + (node.Widgets != null ? node.Widgets.Length : 0) + " | panels=" + (node.Panels != null ? node.Panels.Length : 0) + " | status=" + node.LastResult);
                    }
                }
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(MovementReportPath()));
                File.WriteAllText(MovementReportPath(), text.ToString());
            }
            catch (Exception exception) { Logger.LogWarning("Movement report: " + exception.Message); }
        }

        /// <summary>
        /// Walks the whole base-type chain and compares only the simple type name, so any class
        /// deriving from a type named UIWidget counts, whatever its namespace. A null component
        /// returns false.
        /// </summary>
        private static bool IsNGUIWidget(Component component)
        {
            if (component == null) return false;
            for (Type t = component.GetType(); t != null; t = t.BaseType)
                if (t.Name == "UIWidget") return true;
            return false;
        }

        /// <summary>
        /// There are three routes to the bounds. A typed UIWidget has its local corners transformed
        /// to world space. Otherwise a public worldCorners property is read through reflection, and
        /// failing that a public localCorners property, which is then transformed. The reflection
        /// routes need at least four corners. Any reflection exception is swallowed and gives
        /// false, and a null camera gives false with an empty rect.
        /// </summary>
        private static bool TryGetLegacyBounds(Component widget, Camera camera, out Rect bounds)
        {
            bounds = new Rect();
            if (camera == null) return false;
            UIWidget ngui = widget as UIWidget;
            if (ngui != null)
            {
                Vector3[] localCorners = ngui.localCorners;
                Vector3[] world = new Vector3[localCorners.Length];
                for (int index = 0; index < localCorners.Length; index++) world[index] = ngui.transform.TransformPoint(localCorners[index]);
                return ProjectCorners(world, camera, out bounds);
            }
            try
            {
                PropertyInfo worldCorners = widget.GetType().GetProperty("worldCorners", BindingFlags.Public | BindingFlags.Instance);
                Vector3[] corners = worldCorners != null ? worldCorners.GetValue(widget, null) as Vector3[] : null;
                if (corners != null && corners.Length >= 4) return ProjectCorners(corners, camera, out bounds);
                PropertyInfo localCorners = widget.GetType().GetProperty("localCorners", BindingFlags.Public | BindingFlags.Instance);
                corners = localCorners != null ? localCorners.GetValue(widget, null) as Vector3[] : null;
                if (corners != null && corners.Length >= 4)
                {
                    Vector3[] world = new Vector3[corners.Length];
                    for (int index = 0; index < corners.Length; index++) world[index] = widget.transform.TransformPoint(corners[index]);
                    return ProjectCorners(world, camera, out bounds);
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Each corner is projected to screen space, and y is flipped with Screen.height - y so the
        /// rect uses a top-left origin. For example, on a 1080-high screen, projected y values of
        /// 100 and 160 become 980 and 920, giving y 920 and height 60. Any NaN point, or a box
        /// narrower or shorter than 2 px, returns false.
        /// </summary>
        private static bool ProjectCorners(Vector3[] corners, Camera camera, out Rect bounds)
        {
            bounds = new Rect();
            if (corners == null || corners.Length < 4) return false;
            float minX = float.PositiveInfinity, maxX = float.NegativeInfinity;
            float minY = float.PositiveInfinity, maxY = float.NegativeInfinity;
            foreach (Vector3 corner in corners)
            {
                Vector2 point = RectTransformUtility.WorldToScreenPoint(camera, corner);
                if (float.IsNaN(point.x) || float.IsNaN(point.y)) return false;
                minX = Mathf.Min(minX, point.x); maxX = Mathf.Max(maxX, point.x);
                minY = Mathf.Min(minY, Screen.height - point.y); maxY = Mathf.Max(maxY, Screen.height - point.y);
            }
            if (maxX - minX < 2f || maxY - minY < 2f) return false;
            bounds = new Rect(minX, minY, maxX - minX, maxY - minY);
            return true;
        }

        /// <summary>
        /// A negative component in _captureMousePoint means no stored point, so the live mouse
        /// position is used instead. Only scene objects that are active in the hierarchy and
        /// enabled are considered. Among the candidates whose rect contains the click, the lowest
        /// area + 12 × centre distance wins. For example, a 40×40 widget centred 5 px away scores
        /// 1600 + 60 = 1660 and beats a 100×100 widget centred exactly on the click, which scores
        /// 10000.
        /// </summary>
        private GameObject FindVisibleWidgetAtClick()
        {
            Vector3 mouse = _captureMousePoint;
            if (mouse.x < 0f || mouse.y < 0f) mouse = Input.mousePosition;
            Vector2 clickTopLeft = new Vector2(mouse.x, Screen.height - mouse.y);
            UIWidget best = null;
            float bestScore = float.PositiveInfinity;
            foreach (UIWidget widget in Resources.FindObjectsOfTypeAll<UIWidget>())
            {
                // FindObjectsOfTypeAll also returns asset and prefab objects, and the scene
                // validity test keeps only objects that belong to a loaded scene.
                if (widget == null || !widget.gameObject.scene.IsValid() || !widget.gameObject.activeInHierarchy || !widget.enabled) continue;
                Camera camera = FindUICamera(widget.gameObject.layer); if (camera == null) continue;
                Rect bounds;
                if (!TryGetLegacyBounds(widget, camera, out bounds) || !bounds.Contains(clickTopLeft)) continue;
                // Ignore tiny/background decorations; prefer an actual important widget.
                if (bounds.width < 8f || bounds.height < 8f || bounds.width > Screen.width*0.22f || bounds.height > Screen.height*0.28f || IsExcludedNameButtonTree(widget.transform)) continue;
                float area = bounds.width * bounds.height;
                float distance = Vector2.Distance(bounds.center, clickTopLeft);
                float score = area + distance * 12f;
                if (score < bestScore) { best = widget; bestScore = score; }
            }
            return best != null ? best.gameObject : null;
        }

        /// <summary>
        /// Unlike the click search, this census ignores the enabled flag and the size filter. It
        /// keeps every active widget whose rect contains the click or whose centre lies within
        /// max(220, 27% of the screen height) px of it. At 1080 high that radius is 291.6 px.
        /// </summary>
        private void WriteBottomLeftCensus(Vector3 mouse, GameObject routed)
        {
            try
            {
                Vector2 clickTopLeft = new Vector2(mouse.x, Screen.height - mouse.y);
                List<string> rows = new List<string>();
                int candidates = 0;
                foreach (UIWidget widget in Resources.FindObjectsOfTypeAll<UIWidget>())
                {
                    if (widget == null || !widget.gameObject.scene.IsValid() || !widget.gameObject.activeInHierarchy) continue;
                    candidates++;
                    Camera camera = FindUICamera(widget.gameObject.layer);
                    if (camera == null) continue;
                    Rect bounds;
                    if (!TryGetLegacyBounds(widget, camera, out bounds)) continue;
                    float distance = Vector2.Distance(bounds.center, clickTopLeft);
                    if (distance > Mathf.Max(220f, Screen.height*0.27f) && !bounds.Contains(clickTopLeft)) continue;
                    string status = bounds.Contains(clickTopLeft) ? "[CONTAINS CLICK]" : "[NEARBY]";
                    // Each row starts with this key, formatted with the invariant culture and one
                    // decimal place. The rows are then sorted by ordinal comparison of the full
                    // line text.
                    float sort = bounds.Contains(clickTopLeft) ? -100000f + bounds.width*bounds.height : distance;
                    rows.Add(sort.ToString("F1", CultureInfo.InvariantCulture) + " | " + status + " bounds=" + bounds + " | layer=" + widget.gameObject.layer + " | " + ObjectPath(widget.transform));
                }
                rows.Sort(StringComparer.Ordinal);
                StringBuilder output = new StringBuilder();
                output.AppendLine("GALACTIC HUD v0.5.7 - EXHAUSTIVE BOTTOM-LEFT VISUAL CENSUS");
                output.AppendLine("Resolution: " + Screen.width + "x" + Screen.height);
                output.AppendLine("Click top-left coordinates: " + clickTopLeft.ToString("F1"));
                output.AppendLine("NGUI hovered: " + (UICamera.hoveredObject != null ? ObjectPath(UICamera.hoveredObject.transform) : "null"));
                output.AppendLine("Event-routed: " + (routed != null ? ObjectPath(routed.transform) : "null"));
                output.AppendLine("All active NGUI widgets inspected: " + candidates);
                output.AppendLine("Active nearby widgets: " + rows.Count);
                // The header reports the full row count, but at most 250 rows are written out.
                for (int index = 0; index < rows.Count && index < 250; index++) output.AppendLine(rows[index]);
                output.AppendLine("=== ACTIVE BOTTOM-LEFT GAME OBJECTS WITH BUTTON/COLLIDER ===");
                int extraCount = 0;
                // The second pass walks transforms that have clickable components, stopping once
                // 12000 of them have been counted. Each transform's centre is projected, and it
                // must lie in front of the camera (z > 0) and within 27% of the screen height of
                // the click.
                foreach (Transform t in Resources.FindObjectsOfTypeAll<Transform>())
                {
                    if (t == null || !t.gameObject.scene.IsValid() || !t.gameObject.activeInHierarchy || !HasClickableComponent(t)) continue;
                    if (++extraCount > 12000) break;
                    Camera camera = FindUICamera(t.gameObject.layer); if (camera == null) continue;
                    Vector3 screen = camera.WorldToScreenPoint(t.position);
                    Vector2 topLeft = new Vector2(screen.x, Screen.height - screen.y);
                    if (screen.z <= 0f || Vector2.Distance(topLeft, clickTopLeft) >= Screen.height*0.27f) continue;
                    output.AppendLine("button center " + topLeft.ToString("F1") + " | " + ObjectPath(t));
                }
                // The text is kept in _bottomLeftCensus as well as written to
                // HUD-Button-Census.txt. Failures are logged with the full exception, not just its
                // message.
                _bottomLeftCensus = output.ToString();
                string dir = Path.Combine(Paths.ConfigPath, "GalacticHUD");
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, "HUD-Button-Census.txt"), _bottomLeftCensus);
                Logger.LogInfo("Wrote bottom-left NGUI census (" + rows.Count + " nearby widgets).");
            }
            catch (Exception exception) { Logger.LogWarning("Bottom-left census failure: " + exception); }
        }

        /// <summary>
        /// On success, the part's bounds are stored together with the DX, DY and Scale that were in
        /// effect when they were measured. On failure, the earlier live-bounds fields are left
        /// unchanged and false is returned.
        /// </summary>
        private bool ReadLiveBounds(HudPart part)
        {
            Rect bounds;
            if (!PrecisePartBounds(part, out bounds)) return false;
            part.LiveBounds = bounds; part.HasLiveBounds = true;
            part.LiveBoundsDX = part.DX; part.LiveBoundsDY = part.DY; part.LiveBoundsScale = part.Scale;
            return true;
        }


        private string ScanReportPath()
        {
            return Path.Combine(Path.Combine(Paths.ConfigPath, "GalacticHUD"), "HUD-Scan-Report.txt");
        }

        /// <summary>
        /// Returns a fragment for the first component that both counts as an NGUI widget and yields
        /// bounds, with each value rounded to an int. It returns an empty string when there is no
        /// such component, when FindUICamera yields no camera, or when an exception is thrown, so
        /// callers can append it unconditionally.
        /// </summary>
        private static string BoundsForNode(Transform t)
        {
            try
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    Rect b;
                    if (IsNGUIWidget(c) && TryGetLegacyBounds(c, FindUICamera(c.gameObject.layer), out b))
                        return " bounds=" + Mathf.RoundToInt(b.x) + "," + Mathf.RoundToInt(b.y) + "," + Mathf.RoundToInt(b.width) + "," + Mathf.RoundToInt(b.height);
                }
            }
            catch
            {
            }
            return "";
        }


        // Research target: actual live NGUI trees, never screenshots or guesses.
        private string ExactUiResearchPath()
        {
            return Path.Combine(Path.Combine(Paths.ConfigPath, "GalacticHUD"), "HUD-Exact-UI-Research.txt");
        }

        /// <summary>
        /// CR, LF and tab are replaced with spaces so each value stays on its report line. A null
        /// value becomes the text (null).
        /// </summary>
        private static string ResearchValue(string value)
        {
            if (value == null) return "(null)";
            return value.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
        }

        /// <summary>
        /// Returns an empty string when the component is null, the property is missing, or the
        /// property is indexed. It returns (null) for a null value and (unavailable: TypeName) when
        /// the getter throws. Callers test Length &gt; 0, so an empty string means the field is
        /// skipped, while (null) is still printed.
        /// </summary>
        private static string ReflectedString(Component c, string propertyName)
        {
            if (c == null) return "";
            try
            {
                PropertyInfo p = c.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (p == null || p.GetIndexParameters().Length != 0) return "";
                object v = p.GetValue(c, null);
                return v == null ? "(null)" : ResearchValue(v.ToString());
            }
            catch(Exception ex) { return "(unavailable: " + ex.GetType().Name + ")"; }
        }

        /// <summary>
        /// Writes one NODE line with transform state and optional bounds, followed by one COMPONENT
        /// line per component. The widget, rect-anchor and collider checks are independent, so a
        /// single component can add several groups to its line. Any exception ends this node with a
        /// NODE_READ_FAILED line, while the report as a whole continues.
        /// </summary>
        private void AppendActualUiNode(StringBuilder output, Transform t)
        {
            try
            {
                output.Append("NODE ").Append(ObjectPath(t))
                    .Append(" | activeSelf=").Append(t.gameObject.activeSelf)
                    .Append(" | activeInHierarchy=").Append(t.gameObject.activeInHierarchy)
                    .Append(" | instance=").Append(t.GetInstanceID())
                    .Append(" | localPos=").Append(t.localPosition.ToString("F3"))
                    .Append(" | localScale=").Append(t.localScale.ToString("F3"))
                    .Append(" | localEuler=").Append(t.localEulerAngles.ToString("F2"))
                    .Append(BoundsForNode(t)).AppendLine();
                Component[] components = t.GetComponents<Component>();
                foreach (Component c in components)
                {
                    // GetComponents returns a null entry for a component whose script cannot be
                    // loaded, and that entry is labelled here instead of being dereferenced.
                    if (c == null) { output.AppendLine("  COMPONENT missing-script"); continue; }
                    output.Append("  COMPONENT ").Append(c.GetType().FullName);
                    Behaviour b = c as Behaviour; if (b != null) output.Append(" enabled=").Append(b.enabled);
                    UIWidget w = c as UIWidget;
                    if (w != null)
                    {
                        output.Append(" widget(width,height,depth,alpha)=").Append(w.width).Append(",").Append(w.height).Append(",").Append(w.depth).Append(",").Append(w.alpha.ToString("F3"));
                        Camera cam = FindUICamera(w.gameObject.layer);
                        Rect bounds;
                        if (cam != null && TryGetLegacyBounds(w, cam, out bounds)) output.Append(" actualScreenBounds=").Append(bounds.ToString("F1"));
                        string sprite = ReflectedString(c, "spriteName");
                        if (sprite.Length>0) output.Append(" spriteName=").Append(sprite);
                        string atlas = ReflectedString(c, "atlas");
                        if (atlas.Length>0) output.Append(" atlas=").Append(atlas);
                    }
                    UIRect r = c as UIRect;
                    if (r != null)
                    {
                        // The four absolute offsets are always printed, while each anchor target
                        // path appears only when that target is set.
                        output.Append(" anchors(L,R,T,B)=").Append(r.leftAnchor.absolute).Append(",").Append(r.rightAnchor.absolute).Append(",").Append(r.topAnchor.absolute).Append(",").Append(r.bottomAnchor.absolute);
                        if (r.leftAnchor.target != null) output.Append(" leftTarget=").Append(ObjectPath(r.leftAnchor.target));
                        if (r.rightAnchor.target != null) output.Append(" rightTarget=").Append(ObjectPath(r.rightAnchor.target));
                        if (r.topAnchor.target != null) output.Append(" topTarget=").Append(ObjectPath(r.topAnchor.target));
                        if (r.bottomAnchor.target != null) output.Append(" bottomTarget=").Append(ObjectPath(r.bottomAnchor.target));
                    }
                    Collider col = c as Collider;
                    if (col != null)
                    {
                        output.Append(" colliderEnabled=").Append(col.enabled).Append(" colliderType=").Append(col.GetType().Name).Append(" worldBounds=").Append(col.bounds.ToString());
                        BoxCollider box = c as BoxCollider;
                        if (box != null) output.Append(" boxCenter=").Append(box.center.ToString("F2")).Append(" boxSize=").Append(box.size.ToString("F2"));
                    }
                    output.AppendLine();
                }
            }
            catch(Exception ex) { output.AppendLine("  NODE_READ_FAILED " + ex.GetType().Name + ": " + ex.Message); }
        }

        /// <summary>
        /// Has three sections. The first exports named group roots under an object called UI Root,
        /// walked depth-first up to a cap per group. The second is a keyword scan of every UI Root
        /// object, and the third lists the current HUD bindings. On success the path goes to the
        /// clipboard and into _message. On failure _message shows the error and a warning is
        /// logged.
        /// </summary>
        private void ExportExactUiResearch()
        {
            try
            {
                StringBuilder output = new StringBuilder(160000);
                output.AppendLine("F.A.G.M.E. / GALACTIC HUD - EXACT LIVE NGUI AUDIT v0.7.2");
                output.AppendLine("Captured: " + DateTime.Now.ToString("o"));
                output.AppendLine("Unity: " + Application.unityVersion);
                output.AppendLine("Screen: " + Screen.width + "x" + Screen.height);
                output.AppendLine("This is a READ-ONLY runtime hierarchy export; no UI transforms, settings, or hitboxes are changed.");
                output.AppendLine("No player-name label text or gameplay account identifiers are collected.");
                output.AppendLine("Include inactive hierarchy descendants: YES (reveals optional shield objects).");
                output.AppendLine("You should capture this in a live TRAINING BATTLE with F11 open.");
                output.AppendLine("Unity class/NGUI component properties reflect the live scene, not inferred image positions.");
                string[] groups = new[]{ "CardGroupContainer", "TowerPointInfoGroup2", "MinimapUtilityContainer", "IngameBattleReport", "InGameInfo" };
                // One snapshot of all transforms, inactive ones included, is reused by both scans.
                Transform[] every = Resources.FindObjectsOfTypeAll<Transform>();
                int exportedRoots = 0;
                for (int gi = 0; gi < groups.Length; gi++)
                {
                    string name = groups[gi];
                    int foundNamed = 0;
                    output.AppendLine();
                    output.AppendLine("========== " + name + " / EXACT NGUI HIERARCHY ==========");
                    foreach (Transform root in every)
                    {
                        // A root must match the group name exactly, belong to a valid scene, and
                        // have a top ancestor named exactly UI Root. Every match is exported, and
                        // MATCHING_ROOTS counts them.
                        if (root == null || !root.gameObject.name.Equals(name) || !root.gameObject.scene.IsValid() || root.root == null || !root.root.gameObject.name.Equals("UI Root")) continue;
                        foundNamed++; exportedRoots++;
                        output.AppendLine("ROOT " + ObjectPath(root));
                        Stack<Transform> stack = new Stack<Transform>();
                        stack.Push(root);
                        // CardGroupContainer and TowerPointInfoGroup2 allow 500 nodes,
                        // MinimapUtilityContainer allows 330, and every other group allows 140.
                        int exported = 0; int limit = name.Equals("CardGroupContainer") ? 500 : name.Equals("TowerPointInfoGroup2") ? 500 : name.Equals("MinimapUtilityContainer") ? 330 : 140;
                        while (stack.Count > 0 && exported < limit)
                        {
                            Transform t = stack.Pop();
                            if (t == null) continue;
                            AppendActualUiNode(output, t);
                            exported++;
                            // Children are pushed in reverse order so they pop in hierarchy order,
                            // which gives a pre-order walk. If the cap is reached while nodes
                            // remain on the stack, the root is marked TRUNCATED. A tree with
                            // exactly cap nodes still reports COMPLETE.
                            for (int c = t.childCount - 1; c >= 0; c--) stack.Push(t.GetChild(c));
                        }
                        output.AppendLine("NODES_EXPORTED=" + exported + (stack.Count > 0 ? " TRUNCATED at cap=" + limit : " COMPLETE"));
                    }
                    if (foundNamed == 0) output.AppendLine("NOT FOUND in active Unity scene roots");
                    output.AppendLine("MATCHING_ROOTS=" + foundNamed);
                }

                output.AppendLine();
                output.AppendLine("========== GLOBAL UI ROOT OBJECTIVE/SHIELD CANDIDATES ==========");
                int candidateCount = 0;
                foreach (Transform t in every)
                {
                    if (t == null || !t.gameObject.scene.IsValid() || t.root == null || !t.root.gameObject.name.Equals("UI Root")) continue;
                    string low = t.gameObject.name.ToLowerInvariant();
                    // The name is lower-cased with the invariant culture before the substring
                    // tests. Output stops after 160 matches, and the cap is noted in the file.
                    if (low.Contains("shield") || low.Contains("generator") || low.Contains("turret") || low.Contains("tower") || low.Contains("base_icon") || low.Contains("objective"))
                    {
                        AppendActualUiNode(output, t); candidateCount++;
                        if (candidateCount>=160) { output.AppendLine("CAPPED_AT_160_CANDIDATES"); break; }
                    }
                }
                output.AppendLine("OBJECTIVE_CANDIDATES=" + candidateCount);
                output.AppendLine();
                output.AppendLine("========== CURRENT HUD BINDINGS ==========");
                foreach (HudPart part in _parts)
                {
                    output.AppendLine("GROUP " + part.Id + " mode=" + part.Orientation + " status=" + part.MatchStatus + " | SmartStatus=" + part.SmartStatus);
                    foreach (HudNode node in part.Nodes)
                        output.AppendLine("  BOUND " + (node.Target != null ? ObjectPath(node.Target) : "missing") + " | lastResult=" + node.LastResult);
                }
                string path = ExactUiResearchPath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // UTF8Encoding(false) writes the file without a byte-order mark.
                File.WriteAllText(path, output.ToString(), new UTF8Encoding(false));
                GUIUtility.systemCopyBuffer = path;
                _message = "Exact NGUI UI report saved; path copied to clipboard. Attach HUD-Exact-UI-Research.txt here.";
                Logger.LogInfo("Exact read-only HUD UI research exported: " + path + " roots=" + exportedRoots);
            }
            catch(Exception ex) { _message = "UI data export error: " + ex.Message; Logger.LogWarning("Exact UI hierarchy export failed: " + ex); }
        }

    }
}
