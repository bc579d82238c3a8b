/*
 * Mirrors the native NGUI widgets of selected HUD parts into cloned preview widgets while the
 * editor is open, and packs HUD parts so their screen bounds do not overlap. UpdateNativePreviews
 * drops stale entries, clones each new allowed widget onto one top-depth panel per UIRoot, then
 * decides each frame whether the clone is shown and copies pose, colour, text and sprite into it.
 * The nativePreviews list and the nativePreviewPanels dictionary are shared state;
 * ClearNativePreviews re-enables disabled sources before destroying the panels. HudPackingOrder
 * decides which parts claim space first, and TryPackHud places each part in turn with
 * FindHudPlacement, moving its roots and storing the move as a screen-fraction offset.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        // Places the revive timers of the Score group above and below its portrait column.
        private void FollowScoreDeathTimers(HudPart part)
        {
            // The three alignment steps run for every transformable Score part, before the
            // orientation check that gates timer placement.
            if (part == null || !PartNeedsTransform(part)) return;
            AlignScorePortraitColumn(part);
            RestoreHorizontalScoreBacking(part);
            UpdateScoreTimerBacker(part);
            // Timer placement needs at least four nodes, vertical orientation (Orientation 1) and
            // ready smart-layout data; nodes from index 3 on are treated as timers.
            if (part == null || part.Nodes.Count < 4 || part.Orientation != 1 || !SmartReady(part)) return;
            var rootCenterX = SmartCenterX(part);
            var rootCenterY = SmartCenterY(part);
            // Row height is a screen-height fraction that grows with the spacing setting and with
            // the part's scale.
            var rowHeight = 0.051954824f * _scoreVerticalSpacing * part.Scale;
            for (var i = 3; i < part.Nodes.Count; i++)
            {
                var node = part.Nodes[i];
                if (node.Target == null || node.Target.parent == null) continue;
                Rect local;
                // The first bounds check skips timers with no measurable rect before their scale
                // is touched; the second re-measures after rescaling, so the half-height used
                // below matches the new size.
                if (!ScoreTimerBounds(node.Target, out local)) continue;
                // 80% of the original scale of the timer.
                node.Target.localScale = node.OriginalScale * part.Scale * 0.8f;
                if (!ScoreTimerBounds(node.Target, out local)) continue;
                // The node whose target is the root fetched with enemy set to true, or the node at
                // index 4, gets the positive offset; every other timer gets the negative one.
                var friendly = node.Target == FindRevivePortraitRoot(true) || i == 4;
                var targetX = rootCenterX * Screen.width;
                // Offset from the column centre in pixels: 4.14 rows, plus 16 px at a 1440-pixel
                // reference height scaled to the screen (16 px at 1440 and scale 1), plus half the
                // timer height so its edge clears the column, plus 6 editor-scaled units.
                var targetY = 4.14f * rowHeight * Screen.height + 16f * Screen.height / 1440f * part.Scale + local.height * 0.5f + 6f * EditorScale();
                var targetCenterY = rootCenterY * Screen.height + (friendly ? targetY : -targetY);
                // The camera lookup is cached on the node, so it runs only until a camera is
                // found.
                if (node.Camera == null) node.Camera = FindNGUICamera(node.Target);
                if (node.Camera == null) continue;

                // The needed move is worked out in screen pixels, turned into a world vector by
                // ProjectedWorldDelta, and then into the parent's local space so it can be added
                // to localPosition.
                var projected = ProjectedWorldDelta(node.Camera, node.Target.position, new Vector2(targetX - local.center.x, local.center.y - targetCenterY));
                var localDelta = node.Target.parent.InverseTransformVector(projected);
                // Anchored rects are moved with NGUIMath.MoveRect, which shifts the rect together
                // with its anchor offsets; unanchored ones just get the local delta added.
                if (node.IsAnchored && node.NGUIRect != null) NGUIMath.MoveRect(node.NGUIRect, localDelta.x, localDelta.y);
                else node.Target.localPosition += new Vector3(localDelta.x, localDelta.y, 0f);
                // Every widget under the node is marked changed so NGUI redraws it at the new
                // place.
                foreach (var widget in node.Widgets)
                    if (widget != null) widget.MarkAsChanged();
            }
        }

        /// <summary>
        /// Parts whose widgets are cloned as previews; QuickCommand counts only when the local test
        /// defaults are in use.
        /// </summary>
        private static bool IsNativePreviewPart(HudPart part)
        {
            return part != null && (part.Id == "Emotes" || part.Id == "Respawn" ||
                                    part.Id == "EnergyBoost" || (UsesLocalHudTestDefaults && part.Id == "QuickCommand") ||
                                    part.Id == "FriendlyRespawn" || part.Id == "EnemyRespawn");
        }
        /// <summary>
        /// Reads a non-public root field of the current game's leader revive alarm by reflection;
        /// it yields null when the UI, the game, the alarm or the field is missing.
        /// </summary>
        private static Transform FindRevivePortraitRoot(bool enemy)
        {
            var game = MainSystem.ui == null ? null : MainSystem.ui.current as SingleModeGame;
            if (game == null || game.leaderReviveAlarm == null) return null;
            var field = typeof(IngameLeaderReviveAlarm).GetField(enemy ? "enemyRoot" : "friendlyRoot", BindingFlags.Instance | BindingFlags.NonPublic);
            return field == null ? null : field.GetValue(game.leaderReviveAlarm) as Transform;
        }
        /// <summary>
        /// A widget qualifies only inside an allowed branch and when it has something to draw: a
        /// sprite found in its atlas, a label with a bitmap or TrueType font, or a texture with a
        /// main texture. Other widget types are refused.
        /// </summary>
        private static bool NativePreviewWidgetAllowed(UIWidget widget)
        {
            if (widget == null || !PreviewBranchAllowed(widget.transform)) return false;
            var sprite = widget as UISprite;
            if (sprite != null)
            {
                var revive = sprite.GetComponentInParent<IngameLeaderReviveItem>(true);
                // The revive item's LeaderSprite passes even when its current sprite name is not
                // in the atlas.
                return (revive != null && typeof(IngameLeaderReviveItem).GetField("LeaderSprite", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(revive) == (object)sprite) ||
                    (sprite.atlas != null && sprite.atlas.GetSprite(sprite.spriteName) != null);
            }
            var label = widget as UILabel;
            if (label != null) return label.bitmapFont != null || label.trueTypeFont != null;
            var texture = widget as UITexture;
            return texture != null && texture.mainTexture != null;
        }
        /// <summary>
        /// One panel is cached per UIRoot and rebuilt if it was destroyed; its layer comes from the
        /// widget that first needed it.
        /// </summary>
        private UnityEngine.GameObject NativePreviewPanel(UIRoot root, int layer)
        {
            GameObject panel;
            if (nativePreviewPanels.TryGetValue(root, out panel) && panel != null) return panel;
            panel = new GameObject("CustomHUD_NativeVisualPreview"); panel.layer = layer;
            panel.transform.SetParent(root.transform, false);
            // Depth is one above the deepest existing panel, inactive ones included, so the clones
            // draw over the native HUD.
            var depth = 0; foreach (var existing in root.GetComponentsInChildren<UIPanel>(true)) depth = Mathf.Max(depth, existing.depth);
            panel.AddComponent<UIPanel>().depth = depth + 1;
            nativePreviewPanels[root] = panel;
            return panel;
        }
        // Rebuilds the world pose of a widget below its branch, using the target
        // scale of any TweenScale instead of its current animated scale.
        private static Matrix4x4 NativePreviewPose(Transform source, Transform branch, Matrix4x4? branchPose = null)
        {
            // A source that is the branch itself takes the branch pose directly.
            if (source == branch) return branchPose ?? branch.localToWorldMatrix;
            var chain = new List<Transform>();
            // The chain runs from the source up to the branch, leaving the branch out.
            for (var transform = source; transform != null && transform != branch; transform = transform.parent) chain.Add(transform);
            var pose = branchPose ?? branch.localToWorldMatrix;
            // Matrices are applied from the transform nearest the branch down to the source,
            // giving branch × parent × … × source.
            for (var i = chain.Count - 1; i >= 0; i--)
            {
                var transform = chain[i];
                var scale = transform.localScale;
                var tween = transform.GetComponent<TweenScale>();
                if (tween != null)
                {
                    scale = tween.to;
                    // A tween whose target scale is near zero (sqrMagnitude under 0.001) would
                    // collapse the preview, so unit scale is used instead.
                    if (scale.sqrMagnitude < 0.001f) scale = Vector3.one;
                }
                pose *= Matrix4x4.TRS(transform.localPosition, transform.localRotation, scale);
            }
            return pose;
        }
        private static bool IsolatedEditorPreview(HudPart part)
        {
            // These previews are shown as isolated clones while the native widget stays disabled.
            return part != null && (part.Id == "Emotes" || part.Id == "EnergyBoost" ||
                (UsesLocalHudTestDefaults && part.Id == "QuickCommand"));
        }
        private static void RestoreNativePreviewSource(NativePreview item)
        {
            // Restore only a source we disabled.
            if (item.Isolated && item.Source != null) item.Source.enabled = item.SourceEnabled;
        }
        private static void SyncNativePreviewPose(NativePreview item)
        {
            // Any destroyed source, clone or branch leaves the clone where it is.
            if (item.Source == null || item.Visual == null || item.Branch == null) return;
            Matrix4x4? poseBranch = null;
            // For parts using the local icon default, a node without an applied offset is
            // previewed at its default local position rather than where the branch is now.
            if (UsesLocalIconDefault(item.Part))
            {
                var node = item.Part.Nodes.Find(candidate => candidate.Target == item.Branch);
                Vector3 localPosition;
                if (node != null && !node.HasAppliedOffset &&
                    TryLocalIconDefault(item.Part, node, out localPosition))
                {
                    var shifted = item.Branch.localToWorldMatrix;
                    // Keep the branch's live rotation/scale; only the translation moves.
                    var target = item.Branch.parent.TransformPoint(localPosition);
                    shifted.SetColumn(3, new Vector4(target.x, target.y, target.z, 1f));
                    poseBranch = shifted;
                }
            }
            // The world pose is taken into the clone parent's space and split into translation
            // (column 3), rotation and lossy scale; size and pivot are not part of the transform,
            // so they are copied separately.
            var pose = item.Visual.transform.parent.worldToLocalMatrix *
                NativePreviewPose(item.Source.transform, item.Branch, poseBranch);
            item.Visual.transform.localPosition = pose.GetColumn(3);
            item.Visual.transform.localRotation = pose.rotation;
            item.Visual.transform.localScale = pose.lossyScale;
            item.Visual.width = item.Source.width; item.Visual.height = item.Source.height; item.Visual.pivot = item.Source.pivot;
        }
        private void ClearNativePreviews()
        {
            // Sources are restored before the panels go, so no isolated widget stays disabled.
            foreach (var item in nativePreviews) RestoreNativePreviewSource(item);
            foreach (var panel in nativePreviewPanels.Values)
                if (panel != null) { panel.SetActive(false); Destroy(panel); }
            nativePreviews.Clear(); nativePreviewPanels.Clear();
        }
        /// <summary>
        /// For the card tray, a widget is hidden when it is the target of a hidden tray child or
        /// lies under one, except under the Backdrop child, where only the exact target counts.
        /// </summary>
        private bool WidgetHidden(HudPart part, UIWidget widget)
        {
            if (part.Hidden) return true;
            if (part.Id != "CardTrayGroup") return false;
            foreach (var child in _trayChildren)
            {
                if (!child.Hidden) continue;
                var target = TrayTarget(part, child);
                if (target != null && (widget.transform == target || child.Key != "Backdrop" && widget.transform.IsChildOf(target)))
                    return true;
            }
            return false;
        }
        private bool IsScoreTimerWidget(HudPart part, UIWidget widget)
        {
            // Score also contains the ordinary battle-score cards; only the revive
            // timers are mirrored.
            return part.Id == "Score" && widget.GetComponentInParent<IngameLeaderReviveItem>(true) != null;
        }
        /// <summary>
        /// Emote-locked parts never preview; Score, the preview parts and hidden parts always do,
        /// and the card tray does once any tray child is hidden.
        /// </summary>
        private bool NeedsNativePreview(HudPart part)
        {
            if (IsEmoteLocked(part)) return false;
            if (part.Id == "Score" || IsNativePreviewPart(part) || part.Hidden) return true;
            if (part.Id == "CardTrayGroup") foreach (var child in _trayChildren) if (child.Hidden) return true;
            return false;
        }
        private void UpdateNativePreviews()
        {
            // Closing the editor drops all previews at once.
            if (!_open) { if (nativePreviews.Count > 0) ClearNativePreviews(); return; }
            // Walking backwards keeps RemoveAt from skipping the next entry.
            for (var i = nativePreviews.Count - 1; i >= 0; i--)
            {
                var item = nativePreviews[i];
                // An entry goes when any of its objects is destroyed, its part no longer needs
                // previews, or its branch is no longer a node target of the part.
                if (item.Source == null || item.Visual == null || item.Branch == null || !NeedsNativePreview(item.Part) ||
                    !item.Part.Nodes.Exists(node => node.Target == item.Branch))
                {
                    RestoreNativePreviewSource(item);
                    if (item.Visual != null) { item.Visual.gameObject.SetActive(false); Destroy(item.Visual.gameObject); }
                    nativePreviews.RemoveAt(i);
                }
            }
            foreach (var part in _parts)
            {
                if (!NeedsNativePreview(part)) continue;
                foreach (var node in part.Nodes)
                {
                    if (node.Target == null || node.Root == null) continue;
                    // In test-default mode an inactive Emotes or QuickCommand target gets its
                    // parent's anchors updated so its position is current before cloning.
                    if (UsesLocalHudTestDefaults && (part.Id == "Emotes" || part.Id == "QuickCommand") && !node.Target.gameObject.activeInHierarchy && node.Target.parent != null)
                    { var rect = node.Target.parent.GetComponent<UIRect>(); if (rect != null) rect.UpdateAnchors(); }
                    // Inactive widgets are included so hidden native elements can still be
                    // previewed.
                    foreach (var source in node.Target.GetComponentsInChildren<UIWidget>(true))
                    {
                        if (part.Id == "Score" && !IsScoreTimerWidget(part, source)) continue;
                        // Each source gets at most one clone.
                        if (!NativePreviewWidgetAllowed(source) || nativePreviews.Exists(v => v.Source == source)) continue;
                        var panel = NativePreviewPanel(node.Root, source.gameObject.layer);
                        var clone = new GameObject("Native " + source.name) { layer = source.gameObject.layer };
                        // With the clone inactive, the added widget's Awake and OnEnable wait
                        // until SetActive(true), after the source's serialized fields have been
                        // copied in.
                        clone.SetActive(false);
                        clone.transform.SetParent(panel.transform, false);
                        var widget = (UIWidget)clone.AddComponent(source.GetType());
                        // JsonUtility copies the serializable fields of the source widget onto the
                        // new component of the same type.
                        JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(source), widget);
                        // Anchor targets may live outside this preview panel.
                        widget.leftAnchor.target = widget.rightAnchor.target = widget.topAnchor.target = widget.bottomAnchor.target = null;
                        widget.enabled = true; widget.autoResizeBoxCollider = false; clone.SetActive(true);
                        // The source's enabled state is stored before an isolated source is
                        // disabled, so it can be restored later.
                        var entry = new NativePreview { Source = source, Visual = widget, Part = part, Branch = node.Target, SourceEnabled = source.enabled, Isolated = IsolatedEditorPreview(part) };
                        nativePreviews.Add(entry);
                        if (entry.Isolated) source.enabled = false;
                    }
                }
            }
            foreach (var item in nativePreviews)
            {
                var source = item.Source;
                var visual = item.Visual;
                if (source == null || visual == null) continue;
                var hidden = WidgetHidden(item.Part, source);
                // Isolated and hidden previews always show; with previewLate set, preview-part
                // widgets and Score timers also show while their source is inactive.
                var show = item.Isolated || hidden || (previewLate &&
                    (IsNativePreviewPart(item.Part) || IsScoreTimerWidget(item.Part, source)) &&
                    !source.gameObject.activeInHierarchy);
                // While the ring is active, tray widgets under the Energy child's target are not
                // previewed.
                if (item.Part.Id == "CardTrayGroup" && ringActive)
                {
                    var energy = Tray("Energy"); var target = energy == null ? null : TrayTarget(item.Part, energy);
                    if (target != null && (source.transform == target || source.transform.IsChildOf(target))) show = false;
                }
                visual.gameObject.SetActive(show);
                if (!show) continue;
                // Sync only after source and clone are both active.
                SyncNativePreviewPose(item);
                visual.depth = source.depth;
                var color = source.color;
                // If the plugin recolored the source, the stored original color is used instead.
                if (hiddenHudColors.TryGetValue(source, out var original)) color = original;
                var alpha = OriginalHudAlpha(source);
                // A nearly transparent original (alpha under 0.01) is previewed as opaque.
                if (alpha < 0.01f) alpha = 1f;
                var hiddenScale = hidden ? 0.45f : 1f;
                // Hidden previews are dimmed: a white, opaque source becomes (0.45, 0.45, 0.45,
                // 0.32); faded parts keep their colour at 0.7 alpha.
                visual.color = new Color(color.r * hiddenScale, color.g * hiddenScale, color.b * hiddenScale, alpha * (hidden ? 0.32f : item.Part.Visibility == Vis.Faded ? 0.7f : 1f));
                // The clone has the source's exact type, so a UILabel clone means a UILabel
                // source; EnergyBoost shows 2x, other preview parts and Score timers show 10, and
                // Emotes, QuickCommand and the rest copy the source text.
                if (visual is UILabel visualLabel) visualLabel.text = item.Part.Id == "Emotes" || item.Part.Id == "QuickCommand" ? ((UILabel)source).text : item.Part.Id == "EnergyBoost" ? "2x" : (IsNativePreviewPart(item.Part) || IsScoreTimerWidget(item.Part, source) ? "10" : ((UILabel)source).text);
                var sourceSprite = source as UISprite; var visualSprite = visual as UISprite;
                if (sourceSprite != null && visualSprite != null)
                {
                    // Atlas and sprite name are copied each frame, then the portrait and countdown
                    // helpers may override them.
                    visualSprite.atlas = sourceSprite.atlas; visualSprite.spriteName = sourceSprite.spriteName;
                    ConfigureNativePortrait(item, visualSprite);
                    ConfigureNativeCountdown(item, visualSprite);
                }
                visual.MarkAsChanged();
            }
        }
        // Binds the leader portrait and team colour of a preview clone to the player
        // that matches the revive item's position in its branch.
        private void ConfigureNativePortrait(NativePreview item, UISprite visual)
        {
            // Only widgets inside a revive item are configured here.
            var revive = item.Source.GetComponentInParent<IngameLeaderReviveItem>(true);
            if (revive == null) return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var leaderSprite = typeof(IngameLeaderReviveItem).GetField("LeaderSprite", flags).GetValue(revive) as UISprite;
            if (item.Source == leaderSprite)
            {
                var spawnUnit = UnitManager.GetPlayerUnit(false);
                // The revive is treated as an enemy one for the EnemyRespawn part or when the
                // source lies under the enemy revive root.
                var revivesEnemy = item.Part.Id == "EnemyRespawn" || (FindRevivePortraitRoot(true) != null && item.Source.transform.IsChildOf(FindRevivePortraitRoot(true)));
                var revives = item.Branch.GetComponentsInChildren<IngameLeaderReviveItem>(true);
                // The item's index among the branch's revive items picks the Nth matching player;
                // -1 or too few players leaves the player unit as the fallback.
                var sequence = Array.IndexOf(revives, revive);
                var candidate = 0;
                foreach (var data in UnitManager.PlayerDatas)
                {
                    // This parses as (team != MyTeam) != revivesEnemy, so players on the other
                    // side from the revive item are skipped.
                    if (data.unit == null || data.unit.team != UnitManager.MyTeam != revivesEnemy) continue;
                    if (candidate++ == sequence) { spawnUnit = data.unit; break; }
                }
                if (spawnUnit != null) StringTable.GetPortraitC(visual, spawnUnit.property.CardId);
            }
            // The team colour sprite takes the enemy or own-squad minimap colour, dimmed like
            // other hidden previews; when not hidden its alpha is 1 even for faded parts.
            var teamColor = typeof(IngameLeaderReviveItem).GetField("TeamColor", flags).GetValue(revive) as UISprite;
            if (item.Source != teamColor) return;
            var game = MainSystem.ui.current as SingleModeGame;
            if (game != null)
            {
                var revivesEnemy = item.Part.Id == "EnemyRespawn" || (FindRevivePortraitRoot(true) != null && item.Source.transform.IsChildOf(FindRevivePortraitRoot(true)));
                var color = revivesEnemy ? game.preset.MinimapEnemy : game.preset.MinimapSquadMy;
                var hidden = WidgetHidden(item.Part, item.Source);
                var scale = hidden ? 0.45f : 1f;
                visual.color = new Color(color.r * scale, color.g * scale, color.b * scale, hidden ? 0.32f : 1f);
            }
            // Reached only for the team colour sprite, with or without a running game.
            visual.fillAmount = 0.65f;
        }
        private void ConfigureNativeCountdown(NativePreview item, UISprite visual)
        {
            // Only the Respawn part's countdown digits are replaced.
            if (item.Part.Id != "Respawn") return;
            var game = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            var countdown = game != null && game.towerState != null ? game.towerState.countDownMode as ReviveCountDown : null;
            if (countdown == null) return;
            var tens = item.Source == countdown.tensSprite;
            if (!tens && item.Source != countdown.unitsSprite) return;
            // The tens digit shows number_1 and the units digit number_0, matching the 10 shown by
            // preview labels.
            visual.spriteName = tens ? "number_1" : "number_0";
            var local = item.Source.transform.localPosition;
            // The digits get fixed x offsets in the parent's local space on a zero y line,
            // whatever their live position.
            local.x = tens ? -19f : 29f;
            local.y = 0f;
            // Use the branch pose so hidden source ancestors do not affect the placement.
            var pose = NativePreviewPose(item.Source.transform.parent, item.Branch);
            // Setting the world position here overrides the local position written by
            // SyncNativePreviewPose for this clone.
            visual.transform.position = pose.MultiplyPoint3x4(local);
        }
        /// <summary>
        /// The result is the union of all active clones of the part, synced first so the rects are
        /// current; it is false when no clone gives a rect.
        /// </summary>
        private bool TryNativePreviewBounds(HudPart part, out Rect bounds)
        {
            bounds = new Rect(); var found = false;
            foreach (var item in nativePreviews)
            {
                if (!ReferenceEquals(item.Part, part) || item.Visual == null || !item.Visual.gameObject.activeInHierarchy) continue;
                SyncNativePreviewPose(item);
                Rect rect;
                if (WidgetRect(item.Visual, out rect)) AppendBounds(ref bounds, ref found, rect);
            }
            return found;
        }

        /// <summary>
        /// Dominant parts claim packing space before all others.
        /// </summary>
        private static bool DominantHud(string id)
        {
            return id == "CardTrayGroup" || id == "Score";
        }

        /// <summary>
        /// A candidate must stay within the area, with 0.1 tolerance, and must not overlap any
        /// occupied rect grown by the gap; with other.xMax 100 and gap 6, xMin 106 passes because
        /// 106 &lt; 105.9 fails.
        /// </summary>
        private static bool HudRectClear(Rect candidate, Rect area, List<Rect> occupied, float gap)
        {
            if (candidate.xMin < area.xMin - 0.1f || candidate.yMin < area.yMin - 0.1f ||
                candidate.xMax > area.xMax + 0.1f || candidate.yMax > area.yMax + 0.1f) return false;
            foreach (var other in occupied)
                if (candidate.xMin < other.xMax + gap - 0.1f && candidate.xMax > other.xMin - gap + 0.1f &&
                    candidate.yMin < other.yMax + gap - 0.1f && candidate.yMax > other.yMin - gap + 0.1f) return false;
            return true;
        }

        private static void AddHudCoordinate(List<float> values, float value, float min, float max)
        {
            // If the rect is wider than the range, max falls below min and the value is pinned to
            // min.
            value = Mathf.Clamp(value, min, Mathf.Max(min, max));
            // Values within 0.1 of one already listed are dropped.
            foreach (var existing in values) if (Mathf.Abs(existing - value) < 0.1f) return;
            values.Add(value);
        }

        /// <summary>
        /// The clamped rect is snapped to the gap-side edge of overlapping neighbours within magnet
        /// distance; if that is not clear, every pair of candidate x and y coordinates is tried and
        /// the clear rect nearest the clamped position wins.
        /// </summary>
        private static bool FindHudPlacement(Rect desired, Rect area, List<Rect> occupied, float gap, float magnet, out Rect placed)
        {
            placed = ClampHudRect(desired, area, magnet);
            // A rect larger than the area fails, with placed still holding the clamped rect.
            if (desired.width > area.width + 0.1f || desired.height > area.height + 0.1f) return false;
            // With magnet 0 the limit is 0.01, so snapping only happens when the rect is already
            // at an edge; x and y snap independently.
            var anchored = placed; var bestX = magnet + 0.01f; var bestY = magnet + 0.01f;
            foreach (var other in occupied)
            {
                // Horizontal snapping only looks at neighbours that share vertical extent with the
                // rect, and the snapped rect must fit the area.
                if (anchored.yMin < other.yMax && anchored.yMax > other.yMin)
                    foreach (var value in new[] { other.xMin - gap - anchored.width, other.xMax + gap })
                    {
                        var distance = Mathf.Abs(value - anchored.x);
                        if (distance < bestX && value >= area.xMin && value + anchored.width <= area.xMax)
                        { bestX = distance; placed.x = value; }
                    }
                if (anchored.xMin < other.xMax && anchored.xMax > other.xMin)
                    foreach (var value in new[] { other.yMin - gap - anchored.height, other.yMax + gap })
                    {
                        var distance = Mathf.Abs(value - anchored.y);
                        if (distance < bestY && value >= area.yMin && value + anchored.height <= area.yMax)
                        { bestY = distance; placed.y = value; }
                    }
            }
            if (HudRectClear(placed, area, occupied, gap)) return true;
            var xValues = new List<float>(); var yValues = new List<float>();
            // X candidates: the current x, both area edges, and for each neighbour the
            // gap-adjacent and edge-aligned positions, all clamped.
            AddHudCoordinate(xValues, anchored.x, area.xMin, area.xMax - anchored.width);
            AddHudCoordinate(xValues, area.xMin, area.xMin, area.xMax - anchored.width);
            AddHudCoordinate(xValues, area.xMax - anchored.width, area.xMin, area.xMax - anchored.width);
            AddHudCoordinate(yValues, anchored.y, area.yMin, area.yMax - anchored.height);
            AddHudCoordinate(yValues, area.yMin, area.yMin, area.yMax - anchored.height);
            AddHudCoordinate(yValues, area.yMax - anchored.height, area.yMin, area.yMax - anchored.height);
            foreach (var other in occupied)
            {
                foreach (var value in new[] { other.xMin - gap - anchored.width, other.xMax + gap, other.xMin, other.xMax - anchored.width })
                    AddHudCoordinate(xValues, value, area.xMin, area.xMax - anchored.width);
                foreach (var value in new[] { other.yMin - gap - anchored.height, other.yMax + gap, other.yMin, other.yMax - anchored.height })
                    AddHudCoordinate(yValues, value, area.yMin, area.yMax - anchored.height);
            }
            var found = false; var bestDistance = float.PositiveInfinity;
            foreach (var x in xValues) foreach (var y in yValues)
            {
                var candidate = new Rect(x, y, anchored.width, anchored.height);
                if (!HudRectClear(candidate, area, occupied, gap)) continue;
                // Squared distance is enough for picking the nearest candidate.
                var distance = (candidate.position - anchored.position).sqrMagnitude;
                if (distance >= bestDistance) continue;
                bestDistance = distance; placed = candidate; found = true;
            }
            return found;
        }

        /// <summary>
        /// Dominant parts come first, then the rest; the selected part goes last within its group,
        /// so it yields space to the parts it would otherwise push.
        /// </summary>
        private List<HudPart> HudPackingOrder()
        {
            var order = new List<HudPart>();
            var selected = _open && _parts.Count > 0 ? Selected : null;
            foreach (var part in _parts)
                if (DominantHud(part.Id) && !ReferenceEquals(part, selected)) order.Add(part);
            if (selected != null && DominantHud(selected.Id)) order.Add(selected);
            foreach (var part in _parts)
                if (!DominantHud(part.Id) && !ReferenceEquals(part, selected)) order.Add(part);
            if (selected != null && !DominantHud(selected.Id)) order.Add(selected);
            return order;
        }

        /// <summary>
        /// Rects are claimed in order, so later parts move around earlier ones; on failure packing
        /// stops and parts already moved stay moved.
        /// </summary>
        private bool TryPackHud(List<HudPart> order, out HudPart failed)
        {
            var occupied = new List<Rect>(); var area = HudEditViewport();
            var gap = 6f * EditorScale(); failed = null;
            foreach (var part in order)
            {
                // Parts without nodes are skipped unless they are CircularEnergy; hidden parts are
                // always skipped.
                if (part.Nodes.Count == 0 && part.Id != "CircularEnergy" || part.Hidden) continue;
                // The minimap is only kept inside the screen, not packed.
                if (part.Id == "Minimap") { ConstrainHudPart(part); continue; }
                Rect bounds; if (!PrecisePartBounds(part, out bounds)) continue;
                // Only the selected part, while the pointer is in use, gets an 18-unit magnet.
                Rect placed; var magnet = _open && ReferenceEquals(part, Selected) && pointerKind != 0 ? 18f * EditorScale() : 0f;
                if (!FindHudPlacement(bounds, area, occupied, gap, magnet, out placed)) { failed = part; return false; }
                var delta = placed.position - bounds.position;
                // Moves of 0.2 px or less (squared 0.04) are ignored; larger moves are stored as
                // screen fractions and force the live bounds to be measured again.
                if (delta.sqrMagnitude > 0.04f)
                {
                    MoveHudRoots(part, delta); part.DX += delta.x / Screen.width; part.DY += delta.y / Screen.height;
                    part.HasLiveBounds = false;
                }
                occupied.Add(placed);
            }
            return true;
        }

        /// <summary>
        /// CircularEnergy only redraws its art; the card tray resets energyRefineFrame, then the
        /// part is reapplied, laid out, has its tray children and Score timers placed, and is
        /// finally kept inside the screen.
        /// </summary>
        private void ReapplyPackedPart(HudPart part)
        {
            if (part.Id == "CircularEnergy") { UpdateCircularEnergyArt(); return; }
            if (part.Id == "CardTrayGroup") energyRefineFrame = -1;
            if (part.Nodes.Count == 0) return;
            Apply(part);
            if (part.Orientation > 0 && SmartReady(part)) ApplySmartLayout(part);
            if (part.Id == "CardTrayGroup" && HasTrayChildEdits()) ApplyTrayChildren(part);
            if (part.Id == "Score") FollowScoreDeathTimers(part);
            ConstrainHudPart(part);
        }
    }
}
