/*
 * Moves the timer's glow effects so they follow the clock when the Score part is moved or scaled,
 * and restores them otherwise. It also measures and edge-corrects groups of widgets, maps card
 * tray keys to live transforms and their planned centres, keeps a copy of the tray backdrop
 * sprite, and turns minimap faces upright in portrait mode. Every change records the original
 * state first: glow effects go into _timerGlows, the backdrop into the _backdrop fields and faces
 * into _minimapPortraitRotations. The matching Restore methods undo those changes and clear that
 * state. ApplyTimerGlowLate is the per-frame entry that picks either FollowSuddenDeathGlow or
 * RestoreSuddenDeathGlow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GalacticHUD {
    public sealed partial class GalacticHUDPlugin : MonoBehaviour {
        /// <summary>
        /// Returns at most 8 outermost effect roots under timer. Each one's name must pass
        /// IsTimerEffectName, it must hold no UILabel (so the clock text itself is never moved),
        /// and it must contain a widget or particle component. Inactive objects are searched too,
        /// and a null timer gives an empty list.
        /// </summary>
        private static List<Transform> TimerEffectChildren(Transform timer) {
            List<Transform> result = new List<Transform>();
            if (timer == null) return result;
            foreach (Transform child in timer.GetComponentsInChildren<Transform>(true)) {
                if (child == null || child == timer || !IsTimerEffectName(child.name)) continue;
                bool nested = false;
                // Walks up to, but not including, timer. A matching ancestor means this child
                // already moves with that ancestor, so it is skipped.
                for (Transform p = child.parent; p != null && p != timer; p = p.parent) if (IsTimerEffectName(p.name)) {
                        nested = true;
                        break;
                    }
                if (nested || child.GetComponent<UILabel>() != null || child.GetComponentsInChildren<UILabel>(true).Length > 0) continue;
                bool renderable = child.GetComponentsInChildren<UIWidget>(true).Length > 0
                    || child.GetComponentsInChildren<ParticleSystem>(true).Length > 0
                    || child.GetComponentsInChildren<ParticleSystemRenderer>(true).Length > 0;
                if (!renderable) continue;
                result.Add(child);
                if (result.Count >= 8) break;
            }
            return result;
        }
        /// <summary>
        /// Captures the baseline only the first time a transform is seen. Repeat calls return the
        /// cached entry, so later frames never overwrite the originals with already-moved values.
        /// Anchor absolute offsets are saved only when a UIRect is present.
        /// </summary>
        private TimerGlowAnchor RememberTimerGlow(Transform target) {
            TimerGlowAnchor a;
            if (_timerGlows.TryGetValue(target, out a)) return a;
            a = new TimerGlowAnchor();
            a.Target = target;
            a.OriginalLocal = target.localPosition;
            a.OriginalScale = target.localScale;
            a.Rect = target.GetComponent<UIRect>();
            if (a.Rect != null) {
                a.L = a.Rect.leftAnchor.absolute;
                a.R = a.Rect.rightAnchor.absolute;
                a.T = a.Rect.topAnchor.absolute;
                a.B = a.Rect.bottomAnchor.absolute;
            }
            _timerGlows[target] = a;
            return a;
        }
        /// <summary>
        /// Writes the anchors back first and calls UpdateAnchors so NGUI recomputes from them, then
        /// resets local position and scale. Null or destroyed targets are skipped.
        /// </summary>
        private static void RestoreTimerGlow(TimerGlowAnchor a) {
            if (a == null || a.Target == null) return;
            if (a.Rect != null) {
                a.Rect.leftAnchor.absolute = a.L;
                a.Rect.rightAnchor.absolute = a.R;
                a.Rect.topAnchor.absolute = a.T;
                a.Rect.bottomAnchor.absolute = a.B;
                a.Rect.UpdateAnchors();
            }
            a.Target.localPosition = a.OriginalLocal;
            a.Target.localScale = a.OriginalScale;
        }
        /// <summary>
        /// Clearing the cache after restoring makes the next follow pass capture fresh originals.
        /// </summary>
        private void RestoreSuddenDeathGlow() {
            UpdateScoreTimerBacker(null);
            foreach (TimerGlowAnchor a in _timerGlows.Values) RestoreTimerGlow(a);
            _timerGlows.Clear();
        }
        /// <summary>
        /// Exceptions are logged at most once every 3 unscaled seconds, using the same
        /// _nextTimerFxAudit throttle as TimerGlowAudit.
        /// </summary>
        internal void ApplyTimerGlowLate() {
            if (_parts.Count == 0) return;
            try {
                HudPart score = FindPart("Score");
                if (score != null && PartNeedsTransform(score)) FollowSuddenDeathGlow(score);
                else RestoreSuddenDeathGlow();
            } catch (Exception ex) { if (Time.unscaledTime > _nextTimerFxAudit) { Logger.LogWarning("Late timer glow: " + ex.Message); _nextTimerFxAudit = Time.unscaledTime + 3f; } }
        }
        private void FollowSuddenDeathGlow(HudPart score) {
            // Node index 2 is taken as the timer. A missing node, a hidden part or live mode being
            // off undoes every moved effect.
            if (score == null || score.Nodes.Count < 3 || score.Nodes[2].Target == null || score.Hidden || !_liveEnabled) { RestoreSuddenDeathGlow(); return; }
            Transform timer = score.Nodes[2].Target;
            UIWidget clockWidget = timer.GetComponent<UIWidget>();
            UILabel label = timer.GetComponent<UILabel>();
            Transform host = timer.parent;
            Camera hudCamera = clockWidget != null ? GetWidgetCamera(clockWidget) : null;
            Rect clock;
            // Returning here, rather than restoring, leaves the offsets from earlier frames in
            // place.
            if (host == null || hudCamera == null || !TryGetLegacyBounds(clockWidget, hudCamera, out clock)) return;
            // Effects are searched under the timer's parent, so siblings of the clock qualify.
            List<Transform> effects = TimerEffectChildren(host);
            TimerGlowAudit(label, clock, host, effects);
            // An identity transform (orientation 0, zero offset and scale 1, within 1e-5) needs no
            // following, so effects go back to their originals.
            if (score.Orientation == 0 && Mathf.Abs(score.DX) < 0.00001f && Mathf.Abs(score.DY) < 0.00001f && Mathf.Abs(score.Scale - 1f) < 0.00001f) { RestoreSuddenDeathGlow(); return; }

            // Offset is 20 px at 1440 high, scaled by screen height and part scale. For example,
            // 1080 high at scale 1.5 gives 20*1080/1440*1.5 = 22.5 px. Subtracting from
            // Screen.height flips the rect's y into screen space.
            float clockBottomOffset = 20f * Screen.height / 1440f * score.Scale;
            Vector2 target = new Vector2(clock.center.x, Screen.height - (clock.center.y + clockBottomOffset));
            foreach (Transform effect in effects) {
                if (effect == null || effect.parent == null || !effect.gameObject.activeInHierarchy) continue;
                Camera camera = FindNGUICamera(effect); if (camera == null) continue;
                // For perspective cameras a z at or below zero is behind the camera, and the
                // projection would be meaningless.
                Vector3 currentScreen = camera.WorldToScreenPoint(effect.position); if (!camera.orthographic && currentScreen.z <= 0) continue;
                TimerGlowAnchor a = RememberTimerGlow(effect);
                // Scale is always taken from the original, so repeated frames do not compound.
                effect.localScale = a.OriginalScale * score.Scale;
                // Reusing the effect's own screen depth keeps the target point on the same plane
                // as the effect.
                Vector3 world = camera.ScreenToWorldPoint(new Vector3(target.x, target.y, currentScreen.z));
                // The world offset is converted into parent space, the space that localPosition
                // and anchor offsets use.
                Vector3 delta = effect.parent.InverseTransformVector(world - effect.position);
                // Rejects NaN, infinite and negligible deltas (squared length under 1e-6).
                if (!float.IsNaN(delta.x) && !float.IsNaN(delta.y) && !float.IsInfinity(delta.x) && !float.IsInfinity(delta.y) && delta.sqrMagnitude >= 0.000001f) {
                    if (a.Rect != null) {
                        // Anchored widgets are shifted through all four anchors so the move
                        // survives anchor updates. Rounding drops the fraction: a delta of (3.4,
                        // -2.6) shifts by (3, -3), and the residue is reconsidered on the next
                        // frame.
                        int dx = Mathf.RoundToInt(delta.x), dy = Mathf.RoundToInt(delta.y);
                        if (dx != 0 || dy != 0) {
                            a.Rect.leftAnchor.absolute += dx; a.Rect.rightAnchor.absolute += dx; a.Rect.topAnchor.absolute += dy; a.Rect.bottomAnchor.absolute += dy;
                            a.Rect.UpdateAnchors();
                        }
                    } else effect.localPosition += delta;
                }
            }
        }
        /// <summary>
        /// Logs effect positions while the label reads 0:00 to 0:11. It writes at most one line per
        /// 0.85 s and per distinct clock text, and at most 33 lines per countdown.
        /// </summary>
        private void TimerGlowAudit(UILabel label, Rect clock, Transform timer, List<Transform> effects) {
            if (label == null || Time.unscaledTime < _nextTimerFxAudit) return;
            string raw = label.text == null ? "" : label.text.Trim();
            string[] p = raw.Split(':');
            int minutes, seconds;
            // Only "m:ss" text parses; for example, "0:07" gives minutes 0 and seconds 7.
            if (p.Length != 2 || !int.TryParse(p[0], out minutes) || !int.TryParse(p[1], out seconds)) return;
            // Leaving the window resets the sample count and last clock, so the next countdown
            // logs again.
            if (minutes != 0 || seconds > 11) { _timerFxAuditSamples = 0; _timerFxAuditClock = ""; return; }
            // The throttle is armed before the duplicate check, so an unchanged clock still pushes
            // back the next check.
            if (seconds < 0) return; _nextTimerFxAudit = Time.unscaledTime + 0.85f;
            if (raw == _timerFxAuditClock) return; _timerFxAuditClock = raw;
            if (_timerFxAuditSamples++ > 32) return;
            try {
                // Any failure to write the log is swallowed, so logging never affects the HUD.
                string file = Path.Combine(Path.Combine(Paths.ConfigPath, "GalacticHUD"), "HUD-Timer-Glow-Live.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                StringBuilder sb = new StringBuilder();
                sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Append(" clock=").Append(raw).Append(" cameraLabelCenter=")
                    .Append(clock.center).Append(" effects=").Append(effects.Count);
                foreach (Transform e in effects) {
                    Camera c = FindNGUICamera(e); Vector3 sp = c != null ? c.WorldToScreenPoint(e.position) : Vector3.zero;
                    sb.Append(" | ").Append(StableHudPath(e)).Append(" active=").Append(e.gameObject.activeInHierarchy)
                        .Append(" anchored=").Append(e.GetComponent<UIRect>() != null).Append(" screen=").Append(sp);
                }
                sb.AppendLine();
                File.AppendAllText(file, sb.ToString());
            } catch (Exception) { }
        }

        /// <summary>
        /// Unions the screen rects of active, enabled widgets under target. Returns false, with an
        /// empty Rect, when no widget passes. At 1920x1080 the size filter drops widgets wider than
        /// 1248 or taller than 810.
        /// </summary>
        private static bool SmartBounds(Transform target, out Rect result) {
            result = new Rect();
            if (target == null) return false;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue; bool any = false;
            foreach (UIWidget w in target.GetComponentsInChildren<UIWidget>(true)) {
                if (w == null || !w.gameObject.activeInHierarchy || !w.enabled) continue;
                Camera cam = GetWidgetCamera(w); Rect r;
                if (cam == null || !TryGetLegacyBounds(w, cam, out r)) continue;
                // Skip tiny and oversized widgets (such as full-screen effect sprites) so the bounds stay compact.
                if (r.width < 9 || r.height < 9 || r.width > Screen.width * 0.65f || r.height > Screen.height * 0.75f) continue;
                float top = r.yMin, bottom = r.yMax;
                minX = Mathf.Min(minX, r.xMin); maxX = Mathf.Max(maxX, r.xMax);
                minY = Mathf.Min(minY, top); maxY = Mathf.Max(maxY, bottom); any = true;
            }
            if (any) result = Rect.MinMaxRect(minX, minY, maxX, maxY);
            return any;
        }
        /// <summary>
        /// Unions the bounds of all pieces and finds the smallest shift that brings the union
        /// inside the left/top/right/bottom area. Every piece is then moved by that shift through
        /// SmartMove, and a status string describing the outcome is returned.
        /// </summary>
        private static string FitSmartGroup(HudPart p, List<Transform> pieces, float left, float top, float right, float bottom, bool circularMeter = false) {
            Rect b = new Rect(); bool any = false;
            foreach (Transform t in pieces) {
                if (circularMeter && t.name == "PowerGroup") continue; // the circular meter is left out of the bounds
                Rect r;
                if (!SmartBounds(t, out r)) continue;
                b = any ? Rect.MinMaxRect(Mathf.Min(b.xMin, r.xMin), Mathf.Min(b.yMin, r.yMin), Mathf.Max(b.xMax, r.xMax), Mathf.Max(b.yMax, r.yMax)) : r;
                any = true;
            }
            if (!any) return "Bounds unavailable; kept original placement";
            float areaW = right - left, areaH = bottom - top;
            // A union larger than the area cannot be fixed by shifting, so nothing moves.
            if (b.width > areaW || b.height > areaH) return "Layout too large for safe area; reduce size or row spacing";
            // With left 0 and right 1920, an xMin of -30 gives fx = 30 and an xMax of 1950 gives
            // fx = -30. A union already inside gives 0.
            float fx = b.xMin < left ? left - b.xMin : (b.xMax > right ? right - b.xMax : 0);
            float fy = b.yMin < top ? top - b.yMin : (b.yMax > bottom ? bottom - b.yMax : 0);
            if (Mathf.Abs(fx) < 1 && Mathf.Abs(fy) < 1) return "On screen";
            bool ok = true;
            foreach (Transform t in pieces) {
                SmartNode n = GetSmartNode(p, t); Vector2 c;
                // A failed piece marks the result as failed, but the remaining pieces are still
                // moved.
                if (n == null || !SmartScreenCenter(n, out c)) ok = false;
                else ok &= SmartMove(p, t, (c.x + fx) / Screen.width, 1f - (c.y - fy) / Screen.height, t.name == "PowerGroup" ? 90f : 0f);
            }
            // Preview corrections are stored as screen fractions, and only when every piece moved.
            if (ok) {
                p.SmartPreviewCorrectionX = fx / Screen.width;
                p.SmartPreviewCorrectionY = fy / Screen.height;
            }
            return ok ? "Edge-corrected " + Mathf.RoundToInt(fx) + " / " + Mathf.RoundToInt(fy) + " px" : "Could not correct every live hitbox";
        }
        private static Transform ChildOrNull(Transform parent, string name) { return FindChildNamed(parent, name, 0); }
        /// <summary>
        /// Checks parent itself first, then all descendants including inactive ones, and returns
        /// the first name match.
        /// </summary>
        private static Transform ChildDeep(Transform parent, string name) { if (parent == null) return null; if (parent.name == name) return parent; foreach (Transform d in parent.GetComponentsInChildren<Transform>(true)) if (d != null && d.name == name) return d; return null; }
        /// <summary>
        /// CardTrayGroup needs two nodes, UnitRoot, NextCard and PowerGroup under the first node,
        /// and exactly three CardUnit children. Score needs three nodes and both team groups with
        /// three turrets each. Any other part is always ready. Each failure leaves a reason in
        /// SmartStatus.
        /// </summary>
        private bool SmartReady(HudPart p) {
            if (p.Id == "CardTrayGroup") {
                if (p.Nodes.Count < 2) { p.SmartStatus = "Cards and ability not both linked"; return false; }
                Transform card = p.Nodes[0].Target, cards = ChildDeep(card, "UnitRoot");
                if (cards == null || ChildDeep(card, "NextCard") == null || ChildDeep(card, "PowerGroup") == null) { p.SmartStatus = "Missing card, next or energy group"; return false; }
                int n = 0; for (int i = 0; i < cards.childCount; i++) if (cards.GetChild(i).name.StartsWith("CardUnit", StringComparison.Ordinal)) n++;
                if (n != 3) { p.SmartStatus = "Waiting for 3 live cards (" + n + " found)"; return false; }
                return true;
            }
            if (p.Id == "Score") {
                if (p.Nodes.Count < 3) { p.SmartStatus = "Score timer or tower hierarchy not ready"; return false; }
                Transform left = ChildDeep(p.Nodes[0].Target, "LeftTeamGroup"), right = ChildDeep(p.Nodes[0].Target, "RightTeamGroup");
                if (left == null || right == null) { p.SmartStatus = "Team groups not found in this scene"; return false; }
                int a = SmartTurretChildren(left).Count, b = SmartTurretChildren(right).Count;
                if (a != 3 || b != 3) { p.SmartStatus = "Expected 3+3 turrets, found " + a + " + " + b; return false; }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Vertical row offsets as screen fractions, later scaled by card spacing and part scale.
        /// An unknown key gives 0, the same as Card2.
        /// </summary>
        private static float TrayRowOffset(string key) {
            switch (key) { case "Next": return -0.278f; case "Card1": return -0.145f; case "Card2": return 0f; case "Card3": return 0.145f; case "Ability": return 0.300f; default: return 0f; }
        }
        /// <summary>
        /// Centres are normalised screen fractions. For example, with cy = 0.5, spacing 1 and scale
        /// 1, Card1 sits at y = 0.355 and every row at x = cx - 0.014.
        /// </summary>
        private Vector2 TrayPlannedCenter(HudPart p, string key) {
            float cx = SmartCenterX(p), cy = SmartCenterY(p);
            if (key == "Energy") {
                // Shift the energy group towards the outer side of the tray.
                float outward = cx > 0.5f ? -1f : 1f;
                return new Vector2(cx + (-0.014f + outward * 0.076f) * p.Scale, cy - 0.025f * p.Scale);
            }
            if (key == "Backdrop") {
                TrayChild b = Tray("Backdrop");
                // A detached backdrop is a display layer, not the card-row anchor, so it gets its own
                // screen-space position.
                if (b != null && b.Detached) return new Vector2(0.77978516f + p.DX, 0.8835795f + p.DY);
                return new Vector2(cx - 0.014f * p.Scale, cy + 0.018f * p.Scale);
            }
            return new Vector2(cx - 0.014f * p.Scale, cy + TrayRowOffset(key) * _cardVerticalSpacing * p.Scale);
        }
        private bool MoveTrayChild(HudPart part, string key, Transform t, float x, float y, float degrees = 0f) {
            // An unlocked child's own X/Y offset is added on top of the planned position.
            TrayChild self = Tray(key); if (self != null && self.Unlocked) { x += self.X; y += self.Y; }
            return SmartMove(part, t, x, y, degrees);
        }
        /// <summary>
        /// Sorts the CardUnit children by their recorded original world X (read from
        /// SmartOriginalWorldX by instance ID after RememberSmartX). Card1 to Card3 therefore map
        /// left to right, whatever their hierarchy order.
        /// </summary>
        private List<Transform> OrderedCardSlots(HudPart p, Transform cards) {
            List<Transform> slots = new List<Transform>(); Transform units = ChildDeep(cards, "UnitRoot");
            if (units == null) return slots;
            for (int i = 0; i < units.childCount; i++) { Transform child = units.GetChild(i); if (child.name.StartsWith("CardUnit", StringComparison.Ordinal)) { slots.Add(child); RememberSmartX(p, child); } }
            slots.Sort((left, right) => p.SmartOriginalWorldX[left.GetInstanceID()].CompareTo(p.SmartOriginalWorldX[right.GetInstanceID()]));
            return slots;
        }
        private Transform TrayTarget(HudPart p, TrayChild c) {
            if (p.Nodes.Count < 2) return null; Transform card = p.Nodes[0].Target; if (card == null) return null;
            if (c.Key == "Ability") return p.Nodes[1].Target;
            if (c.Key == "Next") return ChildDeep(card, "NextCard");
            if (c.Key == "Energy") return ChildDeep(card, "PowerGroup");
            if (c.Key == "Backdrop") return ChildOrNull(card, "Bg");
            // Any card key other than Card1 or Card2 maps to index 2, and a slot is returned only
            // when exactly three cards exist.
            if (c.Key.StartsWith("Card", StringComparison.Ordinal)) { List<Transform> slots = OrderedCardSlots(p, card); int off = c.Key == "Card1" ? 0 : (c.Key == "Card2" ? 1 : 2); return slots.Count == 3 ? slots[off] : null; }
            return null;
        }
        private Transform GetVisualBackdrop(Transform bg) {
            UISprite src = bg != null ? bg.GetComponent<UISprite>() : null;
            if (src == null) return null;
            // Reuses the existing copy when it belongs to the same source and hides the source
            // again, because something else may have raised its alpha.
            if (_backdropVisualSprite != null && _backdropOriginalSprite == src) { src.alpha = 0; return _backdropVisualSprite.transform; }
            RestoreVisualBackdrop();
            // A sibling copy cannot be hidden by UIPanel/UIDrawCall alpha propagation. Its original parent keeps
            // all ownership, animation, pooling and cleanup behavior intact.
            GameObject shadow = new GameObject("GalacticHUD_VisualOnlyBackdrop"); shadow.layer = bg.gameObject.layer;
            shadow.transform.parent = bg.parent; shadow.transform.localPosition = bg.localPosition; shadow.transform.localRotation = bg.localRotation; shadow.transform.localScale = bg.localScale;
            UISprite visual = shadow.AddComponent<UISprite>(); visual.atlas = src.atlas; visual.spriteName = src.spriteName;
            visual.width = src.width; visual.height = src.height; visual.depth = src.depth; visual.pivot = src.pivot; visual.type = src.type; visual.color = src.color;
            // The original's alpha is recorded before it is set to 0, so RestoreVisualBackdrop can
            // bring it back.
            _backdropOriginalSprite = src; _backdropOriginalAlpha = OriginalHudAlpha(src); _backdropVisualSprite = visual; src.alpha = 0; return visual.transform;
        }
        private void SizeVisualBackdropForMode(HudPart p) {
            if (_backdropVisualSprite == null || _backdropOriginalSprite == null) return;
            UISprite visual = _backdropVisualSprite, original = _backdropOriginalSprite;
            // Vertical, non-detached tray only; every other case mirrors the original's size and
            // rotation.
            if (p.Orientation == 1 && !Tray("Backdrop").Detached) {
                // In the vertical tray the backing sprite is resized to track the compact card column.
                float s = Screen.height / 1440f, z = Mathf.Clamp(_cardVerticalSpacing, 0.75f, 1.25f);
                // At 1440 high with spacing 1: s = 1, height = min(1416, 0.578*1440 + 144) =
                // 976.32 and width = 224. An original 1085 wide then becomes 224 wide, never less
                // than 32.
                float backingHeight = Mathf.Min(Screen.height - 24f, 0.578f * z * Screen.height + 144f * s);
                float backingWidth = 224f * s;
                visual.width = Mathf.Max(32, Mathf.RoundToInt(original.width * backingWidth / (1085f * s)));
                visual.height = Mathf.Max(32, Mathf.RoundToInt(original.height * backingHeight / (307f * s)));
                visual.transform.localRotation = Quaternion.identity;
            } else { visual.width = original.width; visual.height = original.height; visual.transform.localRotation = original.transform.localRotation; }
            visual.MarkAsChanged();
        }
        private void RefreshMinimapPortraitRotation(HudPart map) {
            // Portrait means orientation above 0, a visible part and at least one node. Without a
            // minimap root every face is restored.
            bool portrait = map != null && map.Orientation > 0 && !map.Hidden && map.Nodes.Count > 0;
            Transform root = map != null && map.Nodes.Count > 0 && map.Nodes[0].Target != null ? ChildDeep(map.Nodes[0].Target, "Minimap") : null;
            if (root == null) { RestoreMinimapPortraits(); return; }

            // Only the Face sprite of each pooled minimap entity is rotated, so the drawn portrait and its
            // widget rotate together.
            HashSet<Transform> liveFaces = new HashSet<Transform>();
            Transform pool = ChildDeep(root, "EntityPool");
            if (pool != null) {
                for (int i = 0; i < pool.childCount; i++) {
                    Transform entity = pool.GetChild(i); if (!entity.name.StartsWith("Entity", StringComparison.Ordinal)) continue;
                    Transform face = ChildOrNull(entity, "Face"); if (face == null || face.GetComponent<UISprite>() == null) continue;
                    liveFaces.Add(face); Quaternion natural;
                    if (!_minimapPortraitRotations.TryGetValue(face, out natural)) { natural = face.localRotation; _minimapPortraitRotations[face] = natural; }
                    // Record the first seen local rotation as the natural orientation, then compensate against the
                    // parent so the face keeps the UIRoot's rotation.
                    UIRoot hudRoot = face.GetComponentInParent<UIRoot>();
                    // Inverse parent rotation times the UIRoot rotation makes the face's world
                    // rotation equal the UIRoot's. Outside portrait the recorded natural rotation
                    // is used.
                    Quaternion target = portrait && hudRoot != null && face.parent != null ? Quaternion.Inverse(face.parent.rotation) * hudRoot.transform.rotation : natural;
                    // Writes only beyond 0.05 degrees, which avoids marking the sprite changed
                    // every frame.
                    if (Quaternion.Angle(face.localRotation, target) > 0.05f) { face.localRotation = target; UISprite fs = face.GetComponent<UISprite>(); if (fs != null) fs.MarkAsChanged(); }
                }
            }
            // Iterates a copy so entries can be removed. Destroyed faces are dropped, and faces no
            // longer pooled get their natural rotation back.
            foreach (Transform t in new List<Transform>(_minimapPortraitRotations.Keys)) {
                if (t == null) _minimapPortraitRotations.Remove(t);
                else if (!liveFaces.Contains(t)) { t.localRotation = _minimapPortraitRotations[t]; _minimapPortraitRotations.Remove(t); }
            }
        }
        private void RestoreMinimapPortraits() {
            foreach (KeyValuePair<Transform,Quaternion> kv in _minimapPortraitRotations) if (kv.Key != null) kv.Key.localRotation = kv.Value;
            _minimapPortraitRotations.Clear();
        }
        private void RestoreVisualBackdrop() {
            // Alpha returns as at least 0.99. The copy is deactivated before Destroy so it stops
            // drawing at once, and the cleared fields make the next GetVisualBackdrop call build a
            // fresh copy.
            if (_backdropOriginalSprite != null) _backdropOriginalSprite.alpha = Mathf.Max(0.99f, _backdropOriginalAlpha);
            if (_backdropVisualSprite != null) { _backdropVisualSprite.gameObject.SetActive(false); Destroy(_backdropVisualSprite.gameObject); }
            _backdropVisualSprite = null; _backdropOriginalSprite = null;
        }
        /// <summary>
        /// Restores each widget's recorded alpha and, where hiddenHudColors holds a colour for it,
        /// that colour too (removing the entry). Collider enabled states are restored as well, and
        /// destroyed keys are skipped. All records are then cleared so the child can be hidden
        /// again later.
        /// </summary>
        private static void RestoreTrayVisibility(TrayChild c) {
            foreach (KeyValuePair<UIWidget,float> kv in c.PriorAlpha) if (kv.Key != null) {
                Color originalColor;
                if (instance != null && instance.hiddenHudColors.TryGetValue(kv.Key, out originalColor)) { kv.Key.color = originalColor; instance.hiddenHudColors.Remove(kv.Key); }
                kv.Key.alpha = kv.Value;
            }
            foreach (KeyValuePair<Collider,bool> kv in c.PriorCollider) if (kv.Key != null) kv.Key.enabled = kv.Value;
            foreach (KeyValuePair<Collider2D,bool> kv in c.PriorCollider2D) if (kv.Key != null) kv.Key.enabled = kv.Value;
            c.PriorAlpha.Clear(); c.PriorCollider.Clear(); c.PriorCollider2D.Clear(); c.HiddenTarget = null;
        }
    }
}
