/*
 * Binds the plugin's HUD pieces to live NGUI transforms in the running scene and moves them by
 * screen-space amounts. ConnectKnownBattleHud checks every part with IsStillBound, restores and
 * clears stale bindings, then finds replacements by hierarchy names or game fields and passes them
 * to BindPart. The smart-node helpers record a target's local transform and anchor offsets on
 * first use. SmartMove can then shift the target until its painted screen center reaches a
 * requested position, and RestoreSmart can put it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Writes the part's measured center and the current screen aspect ratio to config and
        /// saves it. Returns false without touching config when the part is null or its rendered
        /// bounds can't be read.
        /// </summary>
        private bool CalibrateLivePreview(HudPart part, bool subtractCurrentOffsets)
        {
            if (part == null || !ReadLiveBounds(part)) return false;
            part.MeasuredXSetting.Value = part.MeasuredCenterX;
            part.MeasuredYSetting.Value = part.MeasuredCenterY;
            // The float cast avoids integer division: at 1920x1080 this stores about 1.778 instead
            // of 1.
            part.MeasuredAspectSetting.Value = (float)Screen.width / Screen.height;
            Config.Save();
            Logger.LogInfo("Live preview linked to rendered widget bounds for " + part.Label + ": " + part.LiveBounds.ToString("F1"));
            return true;
        }

        /// <summary>
        /// A part with no nodes counts as unbound. Otherwise every node's target must still exist
        /// in a valid scene.
        /// </summary>
        private bool IsStillBound(HudPart p)
        {
            if (p.Nodes.Count == 0) return false;
            foreach (HudNode b in p.Nodes)
            {
                if (b.Target == null || !b.Target.gameObject.scene.IsValid()) return false;
                // An inactive target unbinds a visible part unless the mod hid that node itself.
                // The listed ids keep their binding while their target is inactive.
                if (!p.Hidden && !b.Target.gameObject.activeInHierarchy && !b.HiddenByMod && p.Id != "Score" && p.Id != "EnergyBoost" &&
                    p.Id != "Respawn" && p.Id != "FriendlyRespawn" && p.Id != "EnemyRespawn" && p.Id != "Emotes" && p.Id != "Stop")
                {
                    // QuickCommand gets the same exemption, but only when the local HUD test
                    // defaults are in use.
                    if (!UsesLocalHudTestDefaults || p.Id != "QuickCommand") return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only parts that fail IsStillBound are rebound; parts that are still bound are just
        /// counted. With search false, stale bindings are cleared but nothing new is looked up.
        /// </summary>
        private void ConnectKnownBattleHud(bool writeReport, bool search = true)
        {
            // The full Transform scan is lazy. It runs at most once per call, and only when an
            // unbound part needs a lookup by hierarchy name.
            Transform[] all = null; int connected = 0;
            foreach (HudPart p in _parts)
            {
                if (!IsStillBound(p))
                {
                    // Restore runs while Nodes still holds the old bindings, because the list is
                    // cleared on the next line.
                    Restore(p);
                    p.Nodes.Clear();
                    p.Target = null;
                    p.HasLiveBounds = false;
                    p.Path = "";
                    // CircularEnergy is cleared but never searched here, and its status strings
                    // are left unchanged.
                    if (p.Id == "CircularEnergy") continue;
                    p.MatchStatus = "Not present in this scene";
                    p.RuntimeStatus = "No live NGUI group";
                    if (!search) continue;
                    if (all == null && (p.Id == "Minimap" || p.Id == "MinimapZoom" || p.Id == "Score" ||
                        p.Id == "Command" || p.Id == "LeaderPortrait" || p.Id == "EnergyBoost" || p.Id == "CardTrayGroup"))
                        all = Resources.FindObjectsOfTypeAll<Transform>();

                    // match, aux and aux2 start null for each part, so a failed lookup never
                    // carries over from the previous part.
                    Transform match = null, aux = null, aux2 = null; bool exact;
                    if (p.Id == "Minimap") match = FindUnique(all, "MinimapUtilityContainer", "DummyContainer", "MinimapHandler");
                    else if (p.Id == "MinimapZoom") match = FindUnique(all, "MinimapUtilityContainer", "DummyContainer", "ZoomToggleButton");
                    else if (p.Id == "Score")
                    {
                        match = FindUnique(all, "TowerPointInfoGroup2", "Tower");
                        aux = FindUnique(all, "TowerPointInfoGroup2", "Timer", "Bg_Black");
                        aux2 = FindUnique(all, "TowerPointInfoGroup2", "Timer", "ElapsedTime");
                        // When the Timer group is found, aux and aux2 are replaced by its first
                        // direct children with those names. If such a child is missing, aux or
                        // aux2 becomes null even if the deep search found it.
                        Transform timer = FindUnique(all, "TowerPointInfoGroup2", "Timer");
                        if (timer != null) { aux = FindChildNamed(timer, "Bg_Black", 0); aux2 = FindChildNamed(timer, "ElapsedTime", 0); }
                    }
                    else if (p.Id == "Command") match = FindUnique(all, "DummyContainer", "CameraStateBtnGroup");
                    else if (p.Id == "LeaderPortrait") match = FindUnique(all, "IconGroup", "3_LeadershipGroup");
                    else if (p.Id == "Emotes") match = FindEmoteLauncher();
                    else if (p.Id == "Stop") match = nativeStop != null ? nativeStop.transform : null;
                    else if (p.Id == "FriendlyRespawn" || p.Id == "EnemyRespawn") match = FindRevivePortraitRoot(p.Id == "EnemyRespawn");
                    else if (p.Id == "Respawn") FindRespawnTimers(out match, out aux);
                    else if (p.Id == "EnergyBoost")
                    {
                        // Prefer the real x2 icon while preserving its inactive placeholder state.
                        SingleModeGame g = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
                        // The game's own icon is used only with test defaults, inside a
                        // SingleModeGame that is not a Replay, and when not observing. Otherwise
                        // the search includes inactive objects, so a hidden x2 group can still be
                        // found.
                        EnergyBoostIcon icon = UsesLocalHudTestDefaults && g != null && !MainSystem.IsObserver &&
                            !(g is Replay) ? g.GetEnergyBoostIcon(UnitManager.playerEntityID) : null;
                        match = icon != null ? icon.transform : FindInactiveInside(all, "CardGroupContainer", "1_EnergyX2Group");
                    }
                    else if (p.Id == "CardTrayGroup") { match = FindInside(all, "CardGroupContainer", "SelectCardGroup"); aux = FindInside(all, "CardGroupContainer", "SkillBtnGroup"); }
                    else if (p.Id == "QuickCommand")
                    {
                        SingleModeGame g = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
                        GameObject br = UsesLocalHudTestDefaults && g != null ? g.ingameBattleReportBTN : null;
                        // The game's field is accepted only if the object is named
                        // Battlelog_Button; otherwise a separate search is used.
                        match = br != null && br.name == "Battlelog_Button" ? br.transform : FindGameBattleReportButton();
                    }
                    exact = false;
                    if (p.Id == "Respawn" && match != null)
                    {
                        // aux becomes a second root only when it is a different transform that is
                        // not nested under match. Otherwise match is bound alone.
                        exact = aux != null && aux != match && !aux.IsChildOf(match) ? BindPart(p, match, aux) : BindPart(p, match);
                    }
                    else if (p.Id == "Score" && match != null && aux != null && aux2 != null)
                    {
                        // Score binds the tower, the timer background and the elapsed time as one
                        // group, plus each revive portrait root that exists, for up to five roots.
                        List<Transform> scoreRoots = new List<Transform> { match, aux, aux2 };
                        Transform friendly = FindRevivePortraitRoot(false), enemy = FindRevivePortraitRoot(true);
                        if (friendly != null) scoreRoots.Add(friendly);
                        if (enemy != null) scoreRoots.Add(enemy);
                        exact = BindPart(p, scoreRoots.ToArray());
                    }
                    else if (p.Id == "CardTrayGroup" && match != null && aux != null)
                    {
                        exact = BindPart(p, match, aux);
                    }
                    else if (p.Id != "Score" && p.Id != "CardTrayGroup" && match != null) exact = BindPart(p, match);
                    // RuntimeStatus is rewritten only on success or for the two named ids. Other
                    // failed parts keep the "No live NGUI group" status set above.
                    if (exact)
                    {
                        p.RuntimeStatus = p.Id == "QuickCommand" ? "Found via game's Battle Report button field" : "Found; movement not yet verified";
                    }
                    else if (p.Id == "QuickCommand")
                    {
                        p.RuntimeStatus = "Not identified: select this element, then click Identify Button";
                    }
                    else if (p.Id == "CardTrayGroup") p.RuntimeStatus = "Preview only - shared group not verified";
                }
                // The count is taken after the rebind attempt, so parts bound in this pass are
                // included.
                if (IsStillBound(p)) connected++;
            }
            _connectionSummary = connected + "/" + _parts.Count + " NGUI groups found; see per-piece movement status.";
            // Live bounds refresh only while the panel is open, at most every 0.35 s of unscaled
            // time. Because unscaled time is used, the refresh keeps running when time scale is
            // zero.
            if (_open && Time.unscaledTime >= _nextLiveBoundsUpdate)
            {
                _nextLiveBoundsUpdate = Time.unscaledTime + 0.35f;
                foreach (HudPart p in _parts) if (IsStillBound(p)) ReadLiveBounds(p);
            }
            if (writeReport) { _message = "HUD connection and movement diagnostics saved."; WriteScanReport(); WriteMovementReport(); }
        }

        /// <summary>Locates the bottom-left display-names button by its expected screen position and size.</summary>
        private Transform FindDisplayNamesButton()
        {
            // The expected center is a fixed fraction of the screen: at 1920x1080 it is about
            // (59.5, 58.2), and maxDistance is 0.13 * 1080 = 140.4 px.
            Vector2 expected = new Vector2(0.03100586f * Screen.width, 0.053866204f * Screen.height);
            float maxDistance = Mathf.Min(Screen.width, Screen.height) * 0.13f;
            Dictionary<Transform, float> scores = new Dictionary<Transform, float>();
            Dictionary<Transform, string> evidence = new Dictionary<Transform, string>();
            UIWidget[] widgets = Resources.FindObjectsOfTypeAll<UIWidget>();
            int inspected = 0, near = 0, clickable = 0;
            foreach (UIWidget w in widgets)
            {
                if (w == null || !w.gameObject.activeInHierarchy || !w.gameObject.scene.IsValid()) continue;
                if (w.transform.root.name != "UI Root") continue;
                inspected++;
                Camera cam = null;
                // The NGUI camera lookup is guarded by a try block; FindUICamera is the fallback
                // when it throws or returns nothing.
                try { UICamera owner = UICamera.FindCameraForLayer(w.gameObject.layer); if (owner != null) cam = owner.cachedCamera; } catch { }
                if (cam == null) cam = FindUICamera(w.gameObject.layer);
                if (cam == null || !TryGetWidgetCenter(w, cam, out Vector2 c)) continue;
                float distance = Vector2.Distance(c, expected);
                // Centers must be within maxDistance and inside a corner box 19% of the width by
                // 24% of the height, with 20 px of slack past zero.
                if (distance > maxDistance || c.x < -20 || c.y < -20 || c.x > Screen.width*.19f || c.y > Screen.height*.24f) continue;
                near++;
                Rect b;
                // Size window at 1920x1080: width about 17 to 307 px and height about 13 to 238
                // px.
                if (!TryGetLegacyBounds(w, cam, out b) || b.width < Screen.width*.009f || b.height < Screen.height*.012f ||
                    b.width > Screen.width*.16f || b.height > Screen.height*.22f) continue;
                Transform owner2 = null;
                // Walks up to the nearest transform with a button, event trigger or collider.
                // Several widgets of one control then collapse into a single candidate keyed by
                // that owner.
                for (Transform t = w.transform; t != null && t.name != "UI Root"; t = t.parent)
                {
                    if (t.GetComponent("UIButton") != null || t.GetComponent("UIEventTrigger") != null ||
                        t.GetComponent("BoxCollider") != null || t.GetComponent("SphereCollider") != null) { owner2 = t; break; }
                    // The climb stops at the child of UI Root, so UI Root itself is never picked
                    // as the owner.
                    if (t.parent == null || t.parent.name == "UI Root") break;
                }
                if (owner2 == null) continue;
                clickable++;
                bool excluded = false;
                // Owners inside other known HUD groups are skipped, so the minimap, camera
                // buttons, score and card tray can't win.
                for (Transform t = owner2; t != null; t = t.parent)
                {
                    string n = t.name;
                    if (n == "MinimapHandler" || n == "ZoomToggleButton" || n == "CameraStateBtnGroup" || n == "TowerPointInfoGroup2" || n == "CardGroupContainer" || n == "Tutorial_UI") { excluded = true; break; }
                }
                if (excluded) continue;
                string lower = owner2.name.ToLowerInvariant();
                // Example: a distance of 70 out of 140.4 gives about 110. A 155 px width against
                // the expected 103 px is about 50% off, which costs 10 points and leaves 100. A
                // name containing "name" adds 32 and a UIButton adds 10, for a total of 142.
                float score = 160f - 100f * (distance / Mathf.Max(1f, maxDistance));
                float expectedWidth = 0.053710938f * Screen.width;
                score -= 20f * Mathf.Abs(b.width-expectedWidth) / Mathf.Max(1f, expectedWidth);
                if (lower.Contains("name") || lower.Contains("nick") || lower.Contains("label") || lower.Contains("view") || lower.Contains("show")) score += 32;
                if (owner2.GetComponent("UIButton") != null) score += 10;
                if (owner2.GetComponent("UIEventTrigger") != null) score += 8;
                // Keep the best score and its evidence for each clickable owner.
                if (!scores.TryGetValue(owner2, out float oldScore) || score > oldScore) { scores[owner2] = score; evidence[owner2] = "center=" + c.ToString("F0") + " size=" + b.size.ToString("F0") + " score=" + score.ToString("F1"); }
            }
            // A single pass keeps the top two scores. An exact tie fills second with an equal
            // score.
            Transform best = null, second = null; float bestScore = float.NegativeInfinity, secondScore = float.NegativeInfinity;
            foreach (KeyValuePair<Transform, float> kv in scores)
            {
                if (kv.Value > bestScore) { second = best; secondScore = bestScore; best = kv.Key; bestScore = kv.Value; }
                else if (kv.Value > secondScore) { second = kv.Key; secondScore = kv.Value; }
            }
            // A candidate is accepted only with a score of at least 67 and a lead of at least 12
            // over the runner-up, so ties and near-ties return null.
            bool accepted = best != null && bestScore >= 67f && (second == null || bestScore - secondScore >= 12f);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Bottom-left button: inspected=" + inspected + " near=" + near + " clickable=" + clickable + " distinct candidates=" + scores.Count);
            sb.AppendLine("Expected screen center " + expected.ToString("F1") + " at " + Screen.width + "x" + Screen.height);
            sb.AppendLine("Selection: " + (accepted ? ObjectPath(best) : "UNRESOLVED (no confident unique match)"));
            foreach (KeyValuePair<Transform, float> kv in scores)
                sb.AppendLine(evidence[kv.Key] + " " + ObjectPath(kv.Key));
            // Diagnostics are stored whether or not a button was accepted, and they list every
            // candidate with its evidence.
            _nameButtonDiagnostics = sb.ToString();
            return accepted ? best : null;
        }

        /// <summary>
        /// Searches direct children only. occurrence is zero-based: 1 returns the second child with
        /// that name. Returns null when parent is null or there are too few matches.
        /// </summary>
        private static Transform FindChildNamed(Transform parent, string name, int occurrence)
        {
            if (parent == null) return null;
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform c = parent.GetChild(i);
                if (c.name != name) continue;
                if (occurrence-- == 0) return c;
            }
            return null;
        }

        /// <summary>
        /// Returns the leaf only when exactly one active leaf under UI Root has an ancestor with
        /// that name at any depth. A second hit makes the result null. all must not be null.
        /// </summary>
        private static Transform FindInside(Transform[] all, string ancestorName, string leafName)
        {
            Transform match = null;
            foreach (Transform t in all)
            {
                if (t == null || !t.gameObject.activeInHierarchy || !t.gameObject.scene.IsValid() || t.name != leafName || t.root.name != "UI Root") continue;
                Transform ancestor = t.parent; bool hit = false;
                while (ancestor != null) { if (ancestor.name == ancestorName) { hit = true; break; } ancestor = ancestor.parent; }
                if (hit) { if (match != null) return null; match = t; }
            }
            return match;
        }

        /// <summary>
        /// Same uniqueness rule as FindInside, but without the active check, so disabled objects
        /// are still found.
        /// </summary>
        private static Transform FindInactiveInside(Transform[] all, string ancestorName, string leafName)
        {
            Transform match = null;
            foreach (Transform t in all)
            {
                if (t == null || t.name != leafName || !t.gameObject.scene.IsValid() || t.root.name != "UI Root") continue;
                Transform ancestor = t.parent; bool hit = false;
                while (ancestor != null) { if (ancestor.name == ancestorName) { hit = true; break; } ancestor = ancestor.parent; }
                if (hit) { if (match != null) return null; match = t; }
            }
            return match;
        }

        // The HUD's existing control is screen-space pixels, while widgets use UIRoot units.
        // Project a world displacement which yields exactly the requested screen displacement.
        private static Vector3 PixelOffsetInParent(HudNode n, HudPart p)
        {
            // DX and DY are fractions of the screen, and Y is negated. For example, DX 0.05 on a
            // 1920-wide screen is 96 px, which becomes 192 root units when the adjustment is 2.
            float px = p.DX * Screen.width;
            float py = -p.DY * Screen.height;
            // UIRoot.pixelSizeAdjustment is root-local units per actual screen pixel.
            float adjustment = n.Root.pixelSizeAdjustment;
            if (!(adjustment > 0.00001f) || float.IsNaN(adjustment))
                throw new InvalidOperationException("UIRoot pixelSizeAdjustment invalid");
            // The offset is converted from root-local to world to the target parent's space, so
            // the parent's scale and rotation are taken into account.
            return n.Target.parent.InverseTransformVector(n.Root.transform.TransformVector(new Vector3(px*adjustment, py*adjustment, 0f)));
        }

        private static Vector3 ScreenPixelsToLocal(HudNode node, Vector2 pixels)
        {
            // Converts by camera projection at the target's world position instead of through the
            // UIRoot scale.
            return node.Target.parent.InverseTransformVector(ProjectedWorldDelta(node.Camera, node.Target.position, pixels));
        }

        /// <summary>
        /// Uses the first active widget in Widgets order whose camera and center can be found.
        /// Returns false when no original center was recorded.
        /// </summary>
        private static bool CurrentRepresentativeCenter(HudNode node, out Vector2 center)
        {
            center = Vector2.zero;
            if (!node.HasOriginalWidgetCenter) return false;
            foreach (UIWidget w in node.Widgets)
            {
                if (w == null || !w.gameObject.activeInHierarchy) continue;
                Camera c = GetWidgetCamera(w);
                if (c != null && TryGetWidgetCenter(w, c, out center)) return true;
            }
            return false;
        }

        private void Apply(HudPart part)
        {
            ApplyProjectedGroup(part);
        }

        /// <summary>
        /// Nodes are cached per target. The first call records the baseline, and later calls reuse
        /// it, so moves never overwrite the original transform.
        /// </summary>
        private static SmartNode GetSmartNode(HudPart part, Transform target)
        {
            // Returns null without caching when the target has no parent or no UIRoot above it.
            if (target == null || target.parent == null) return null;
            foreach (SmartNode n in part.SmartNodes) if (n.Target == target) return n;
            SmartNode item = new SmartNode();
            item.Target = target; item.Camera = FindNGUICamera(target); item.Root = target.GetComponentInParent<UIRoot>();
            if (item.Root == null) return null;
            item.InitialLocalPosition = target.localPosition; item.InitialLocalScale = target.localScale;
            item.InitialLocalRotation = target.localRotation;
            item.Rect = target.GetComponent<UIRect>();
            // A target counts as anchored only when all four anchor references are set; partly
            // anchored rects are moved by localPosition instead.
            item.Anchored = item.Rect != null && item.Rect.isAnchored && item.Rect.leftAnchor != null && item.Rect.rightAnchor != null && item.Rect.topAnchor != null && item.Rect.bottomAnchor != null;
            if (item.Anchored) { item.Left = item.Rect.leftAnchor.absolute; item.Right = item.Rect.rightAnchor.absolute; item.Top = item.Rect.topAnchor.absolute; item.Bottom = item.Rect.bottomAnchor.absolute; }
            // Inactive children are included, so widgets hidden at capture time are still
            // repainted later.
            item.Widgets = target.GetComponentsInChildren<UIWidget>(true);
            item.Panels = target.GetComponentsInChildren<UIPanel>(true);
            part.SmartNodes.Add(item);
            return item;
        }

        private static void RestoreSmart(HudPart p)
        {
            // Nodes are undone in reverse order of capture. Destroyed targets are skipped but
            // still dropped by the Clear below.
            for (int i = p.SmartNodes.Count - 1; i >= 0; i--)
            {
                SmartNode n = p.SmartNodes[i];
                if (n.Target == null) continue;
                if (n.Anchored && n.Rect != null)
                {
                    n.Rect.leftAnchor.absolute = Mathf.RoundToInt(n.Left);
                    n.Rect.rightAnchor.absolute = Mathf.RoundToInt(n.Right);
                    n.Rect.topAnchor.absolute = Mathf.RoundToInt(n.Top);
                    n.Rect.bottomAnchor.absolute = Mathf.RoundToInt(n.Bottom);
                    // UpdateAnchors applies the restored offsets right away instead of waiting for
                    // the next anchor update.
                    n.Rect.UpdateAnchors();
                }
                n.Target.localPosition = n.InitialLocalPosition;
                n.Target.localRotation = n.InitialLocalRotation;
                n.Target.localScale = n.InitialLocalScale;
                MarkSmartDirty(n);
            }
            p.SmartNodes.Clear(); p.SmartOriginalWorldX.Clear();
        }

        /// <summary>
        /// Only active widgets and enabled panels are marked for repaint.
        /// </summary>
        private static void MarkSmartDirty(SmartNode s)
        {
            foreach (UIWidget w in s.Widgets) if (w != null && w.gameObject.activeInHierarchy) w.MarkAsChanged();
            foreach (UIPanel p in s.Panels) if (p != null && p.isActiveAndEnabled) p.Refresh();
        }

        /// <summary>
        /// The screen center is chosen in this order: the minimap texture, the PowerGroup slider,
        /// named painted sprites, an enabled box collider, and finally the largest widget.
        /// </summary>
        private static bool SmartScreenCenter(SmartNode s, out Vector2 center)
        {
            center = Vector2.zero;

            if (s.Target.name == "Minimap")
            {
                // Use the painted rectangle of the minimap texture.
                UITexture minimapTexture = s.Target.GetComponent<UITexture>();
                if (minimapTexture == null) minimapTexture = s.Target.GetComponentInChildren<UITexture>(true);
                Rect minimapRect;
                Camera texCam = minimapTexture != null ? GetWidgetCamera(minimapTexture) : null;
                // Screen.height - y flips the rect's vertical coordinate so every branch reports
                // bottom-up screen space, the same space WorldToScreenPoint uses in the collider
                // branch.
                if (texCam != null && PaintedWidgetRect(minimapTexture, texCam, out minimapRect)) { center = new Vector2(minimapRect.center.x, Screen.height - minimapRect.center.y); return true; }
            }

            if (s.Target.name == "PowerGroup")
            {
                // Track the painted front slider sprite rather than the group itself.
                Transform fill = ChildDeep(s.Target, "FrontSlider (Sprite)");
                UIWidget paint = fill != null ? fill.GetComponent<UIWidget>() : null;
                if (paint != null && paint.isActiveAndEnabled)
                {
                    Camera c = GetWidgetCamera(paint);
                    if (c != null && TryGetLegacyBounds(paint, c, out Rect paintedPower))
                    {
                        center = new Vector2(paintedPower.center.x, Screen.height - paintedPower.center.y);
                        return true;
                    }
                }
            }

            Transform paintedTarget = null;
            if (s.Target.name.StartsWith("CardUnit", StringComparison.Ordinal)) paintedTarget = ChildDeep(s.Target, "BackFrame (Sprite)");
            else if (s.Target.name == "NextCard") paintedTarget = ChildDeep(s.Target, "Face (Sprite)");
            else if (s.Target.name == "SkillBtnGroup") paintedTarget = ChildDeep(s.Target, "SkillIcon_Default (Sprite)");
            else if (s.Target.name == "GalacticHUD_VisualOnlyBackdrop") paintedTarget = s.Target;
            if (paintedTarget != null)
            {
                UIWidget paint = paintedTarget.GetComponent<UIWidget>(); Rect b;
                Camera paintCamera = paint != null ? GetWidgetCamera(paint) : null;
                if (paint != null && paintCamera != null && paint.isActiveAndEnabled && TryGetLegacyBounds(paint, paintCamera, out b)) { center = new Vector2(b.center.x, Screen.height - b.center.y); return true; }
            }

            BoxCollider bc = s.Target.GetComponent<BoxCollider>();
            if (bc != null && bc.enabled)
            {
                Camera colliderCamera = FindUICamera(s.Target.gameObject.layer);
                if (colliderCamera != null)
                {
                    Vector3 sp = colliderCamera.WorldToScreenPoint(bc.transform.TransformPoint(bc.center));
                    // With a perspective camera, a point behind the camera (z <= 0) is rejected.
                    if (colliderCamera.orthographic || sp.z > 0f) { center = new Vector2(sp.x, sp.y); return true; }
                }
            }

            float best = 0f;
            foreach (UIWidget w in s.Widgets)
            {
                if (w == null || !w.gameObject.activeInHierarchy) continue;
                Camera c = GetWidgetCamera(w);
                if (c == null || !TryGetLegacyBounds(w, c, out Rect b)) continue;
                float area = b.width * b.height;
                // Bounds smaller than 16 square px or larger than 30% of the screen are skipped.
                // At 1920x1080 the upper limit is 622,080. The largest remaining widget wins.
                if (area < 16f || area > Screen.width * Screen.height * .30f) continue;
                if (area > best) { center = new Vector2(b.center.x, Screen.height - b.center.y); best = area; }
            }
            return best > 0f;
        }

        private static bool SmartMove(HudPart p, Transform target, float x, float y, float degrees = 0f)
        {
            SmartNode n = GetSmartNode(p, target);
            if (n == null) return false;
            // The rotation is relative to the captured rotation, not stacked on the current one.
            // It is written only when it differs by more than 0.1 degrees.
            Quaternion rotation = n.InitialLocalRotation * Quaternion.Euler(0f, 0f, degrees);
            bool changed = false;
            if (Quaternion.Angle(n.Target.localRotation, rotation) > 0.1f) { n.Target.localRotation = rotation; changed = true; }
            if (!SmartScreenCenter(n, out Vector2 center)) return false;
            // y is measured from the top. Example: x 0.5 and y 0.25 at 1920x1080 give a target of
            // (960, 810). With a center at (900, 800), pixels is (60, 10).
            Vector2 pixels = new Vector2(x * Screen.width, (1f - y) * Screen.height) - center;
            // 2.25 is 1.5 px squared, so shifts smaller than 1.5 px are ignored to avoid jitter.
            if (pixels.sqrMagnitude > 2.25f)
            {
                Vector3 projected = ProjectedWorldDelta(n.Camera, n.Target.position, pixels);
                Vector3 local = n.Target.parent.InverseTransformVector(projected);
                // Anchored rects are moved through their anchors, because a direct localPosition
                // change would be overwritten by the anchor update.
                if (n.Anchored && n.Rect != null) NGUIMath.MoveRect(n.Rect, local.x, local.y);
                else n.Target.localPosition += new Vector3(local.x, local.y, 0f);
                changed = true;
            }
            if (changed) MarkSmartDirty(n);
            return true;
        }

        private static bool IsTimerEffectName(string raw)
        {
            // Matching ignores case. The two exact checks run before the substring rules, so
            // "FlashFX_SuddenGlow" is true and "BottomText" is false.
            string n = raw.ToLowerInvariant();
            if (n == "flashfx_suddenglow") return true;
            if (n == "middle_suddendeath" || n == "bottomtext") return false;
            return n.Contains("flash") || n.Contains("glow") || n.Contains("pulse") || n.Contains("blink");
        }
    }
}
