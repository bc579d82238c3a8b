/*
 * Replaces the vertical card tray's native energy number with a painted circular ring, and lays
 * out the tray's ability, Next card and backing sprite around it. UpdateCircularEnergyArt runs the
 * layout passes once per frame. It then reads the integer from the power group's number label,
 * computes ringRect in screen pixels and hides the native power widgets and renderers, first
 * recording their original alpha and enabled state. EnsureEnergyBoltTexture loads the approved
 * artwork once, cuts out the ring square, builds the bolt texture and glint frames, and measures
 * the bolt's ink bounds into boltInkUV. CacheRingGeometry turns the ring square into a base-colour
 * and angular-progress grid. BuildEnergyRingTexture recolours that grid from fill, regen, cost and
 * tint, skipping rebuilds when nothing relevant changed.
 */
using System;
using System.IO;
using UnityEngine;

namespace GalacticHUD
{
    /// <summary>
    /// Paints the vertical card tray's circular energy ring from the game's live energy number
    /// and keeps the tray's ability, next card and backing aligned.
    /// </summary>
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Maps a part index to its position among the parts that are not emote-locked, looking
        /// only within the first ConceptItemLimit() entries. For example, with parts 0..3 and part
        /// 1 locked, index 2 gives slot 1. A locked, negative or out-of-limit index gives -1.
        /// </summary>
        int ConceptPartSlot(int index)
        {
            var slot = 0;
            for (int i = 0, m = ConceptItemLimit(); i < m; i++)
            {
                // Locked parts are skipped before the index is compared, so a locked index never
                // receives a slot.
                if (IsEmoteLocked(_parts[i])) continue;
                if (i == index) return slot;
                slot++;
            }
            return -1;
        }

        /// <summary>
        /// When the current selection has no slot, this reselects the card tray group, or index 0
        /// if that part is not found. With an empty part list it does nothing.
        /// </summary>
        void NormalizeConceptSelection()
        {
            if (_parts.Count <= 0 || ConceptPartSlot(_selected) >= 0)
                return;
            var tray = FindPart("CardTrayGroup");
            SelectPart(tray != null ? _parts.IndexOf(tray) : 0);
        }

        static float CircularEnergyDiameter(float screenHeight, float scale)
        {
            // The base size scales with screen height against a 1440 reference and is clamped
            // before the part scale is applied, so the scale can push it past the clamp. For
            // example, 104 at a height of 1080 gives 78 px, and a scale of 1.5 makes it 117.
            return Mathf.Clamp((UsesLocalHudTestDefaults ? 128f : 104f) * screenHeight / 1440f, 36f, 198f) * scale;
        }

        /// <summary>
        /// Places the whole approved artwork in screen pixels so that its ring region lands exactly
        /// on ringRect. The origin is shifted back by the ring's offset inside the art, in units of
        /// ring diameter.
        /// </summary>
        Rect CircularEnergyBoltCanvas()
        {
            var scale = 2.2933333f;
            return new Rect(
                ringRect.x - ringRect.width * ApprovedRingOriginX / ApprovedRingDiameter,
                ringRect.y - ringRect.height * ApprovedRingOriginY / ApprovedRingDiameter,
                ringRect.width * scale,
                ringRect.height * ApprovedArtHeight / ApprovedRingDiameter);
        }

        /// <summary>
        /// The bolt rect is boltInkUV mapped into the artwork canvas, and the result is the union
        /// of that ink rect with the ring.
        /// </summary>
        Rect CircularEnergyArtworkBounds()
        {
            var canvas = CircularEnergyBoltCanvas();
            var bolt = new Rect(
                canvas.x + canvas.width * boltInkUV.x,
                canvas.y + canvas.height * boltInkUV.y,
                canvas.width * boltInkUV.width,
                canvas.height * boltInkUV.height);
            return Rect.MinMaxRect(
                Mathf.Min(ringRect.xMin, bolt.xMin), Mathf.Min(ringRect.yMin, bolt.yMin),
                Mathf.Max(ringRect.xMax, bolt.xMax), Mathf.Max(ringRect.yMax, bolt.yMax));
        }

        /// <summary>
        /// Gives, in multiples of ring diameter, the distance from the ring centre to the art's
        /// edge on the given side; the placement code uses it so the art clears the tray. It never
        /// returns less than 0.5, the ring's own radius. For example, with trayRight false and
        /// boltInkUV.x = 0.2, the result is 1.2333 − 0.4587 ≈ 0.775.
        /// </summary>
        float CircularEnergySideExtent(bool trayRight)
        {
            var scale = 2.2933333f;
            var ringExtent = 1.2333333f;
            if (!trayRight)
                return Mathf.Max(0.5f, ringExtent - boltInkUV.x * scale);
            return Mathf.Max(0.5f, -ringExtent + (boltInkUV.x + boltInkUV.width) * scale);
        }

        /// <summary>
        /// Finds the bounding box of every pixel with alpha of at least 16 and returns it as a UV
        /// rect. Because texture rows run bottom-up, y is measured from the top edge: ink on rows
        /// 10..29 of a 100-row texture gives y = 1 − 30/100 = 0.7 and a height of 0.2.
        /// </summary>
        static Rect BoltPaintedUV(Texture2D texture)
        {
            var pixels = texture.GetPixels32();
            int left = texture.width, right = -1, bottom = texture.height, top = -1;
            for (var y = 0; y < texture.height; y++)
                for (var x = 0; x < texture.width; x++)
                    if (pixels[y * texture.width + x].a >= 16)
                    {
                        left = Mathf.Min(left, x);
                        right = Mathf.Max(right, x);
                        bottom = Mathf.Min(bottom, y);
                        top = Mathf.Max(top, y);
                    }
            // right stays −1 and left stays at the width only when no pixel passed, and then the
            // full 0..1 rect is returned.
            return right < left
                ? new Rect(0f, 0f, 1f, 1f)
                : new Rect(
                    (float)left / texture.width,
                    1f - (float)(top + 1) / texture.height,
                    (float)(right - left + 1) / texture.width,
                    (float)(top - bottom + 1) / texture.height);
        }

        /// <summary>
        /// Unions the painted screen rects of active, visible, non-label widgets under root. Names
        /// containing tooltip, glow or effect are skipped, and so is any rect of at least 35% of
        /// screen width or 40% of screen height, which keeps large overlays out of the union.
        /// Returns false, leaving bounds at its default, when root is null or no widget qualifies.
        /// </summary>
        static bool FullAbilityBounds(Transform root, out Rect bounds)
        {
            bounds = default(Rect);
            var hasBounds = false;
            if (root == null) return false;
            var widgets = root.GetComponentsInChildren<UIWidget>(true);
            foreach (var widget in widgets)
            {
                if (widget is UILabel || !widget.isActiveAndEnabled || OriginalHudAlpha(widget) < 0.01f ||
                    !NativePreviewWidgetAllowed(widget)) continue;
                var name = widget.name.ToLowerInvariant();
                if (name.Contains("tooltip") || name.Contains("glow") || name.Contains("effect")) continue;
                var camera = GetWidgetCamera(widget);
                Rect rect;
                if (camera == null || !PaintedWidgetRect(widget, camera, out rect) ||
                    rect.width >= Screen.width * 0.35f || rect.height >= Screen.height * 0.4f) continue;
                AppendBounds(ref bounds, ref hasBounds, rect);
            }
            return hasBounds;
        }

        /// <summary>
        /// A centre in the left half aligns the card's right edges; exactly 0.5 aligns its left
        /// edges.
        /// </summary>
        static bool NextCardAlignsRight(float centerX)
        {
            return centerX < 0.5f;
        }

        /// <summary>
        /// Removes 12 reference pixels, scaled by screen height and part scale, with a floor of 24.
        /// For example, a width of 200 at a height of 1440 and scale 1 gives 188.
        /// </summary>
        static float AbilityBackingWidth(float width, float scale, float screenHeight)
        {
            return Mathf.Max(24f, width - 12f * screenHeight / 1440f * scale);
        }

        /// <summary>
        /// Returns the horizontal shift that puts next's chosen edge on card's matching edge.
        /// </summary>
        static float NextCardEdgeDelta(Rect next, Rect card, bool right)
        {
            return right ? card.xMax - next.xMax : card.xMin - next.xMin;
        }

        static void MoveTrayVisualX(Transform target, float dx)
        {
            MoveTrayVisual(target, new Vector2(dx, 0f));
        }

        /// <summary>
        /// Converts a pixel delta, given in the same coordinates as the live tray rects, into the
        /// parent's local space through the NGUI camera; y is negated before projection. Anchored
        /// UIRects move through NGUIMath.MoveRect so their anchors shift too, and every child
        /// widget is marked changed. Without a parent or camera it does nothing.
        /// </summary>
        static void MoveTrayVisual(Transform target, Vector2 delta)
        {
            if (target == null || target.parent == null) return;
            var camera = FindNGUICamera(target);
            if (camera == null) return;
            var move = target.parent.InverseTransformVector(ProjectedWorldDelta(camera, target.position, new Vector2(delta.x, -delta.y)));
            var root = target.GetComponent<UIRect>();
            if (root != null && root.isAnchored)
                NGUIMath.MoveRect(root, move.x, move.y);
            else
                target.localPosition += move;
            foreach (var widget in target.GetComponentsInChildren<UIWidget>(true))
                widget.MarkAsChanged();
        }

        /// <summary>Aligns the vertical Next card's edge with the first card's edge.</summary>
        void AlignVerticalNextCard(HudPart part)
        {
            // Acts only in live mode on a vertical (Orientation 1) part with at least two nodes,
            // and both trays must report live rects.
            if (!_liveEnabled || part == null || part.Orientation != 1 || part.Nodes.Count < 2) return;
            var nextTray = Tray("Next");
            var card1Tray = Tray("Card1");
            Rect next;
            Rect card1;
            var screen = new Rect(0f, 0f, Screen.width, Screen.height);
            if (nextTray == null || card1Tray == null || !TryTrayLiveRect(part, nextTray, screen, out next) ||
                !TryTrayLiveRect(part, card1Tray, screen, out card1)) return;

            var right = NextCardAlignsRight(SmartCenterX(part));
            var edgeDelta = NextCardEdgeDelta(next, card1, right);
            // Shifts of 0.1 px or less are ignored, so an aligned card is not moved and re-marked
            // on every frame.
            if (Mathf.Abs(edgeDelta) > 0.1f)
            {
                MoveTrayVisualX(TrayTarget(part, nextTray), edgeDelta);
                // The label under node 0 takes the same shift so it stays with the Next card.
                MoveTrayVisualX(ChildDeep(part.Nodes[0].Target, "Naxt (Label)"), edgeDelta);
            }
        }

        static Vector2 VerticalAbilityCenter(Rect backing, Rect card3, Vector2 size, float gap)
        {
            // The ability is centred horizontally on the backing, and vertically at card3's yMax
            // plus the gap plus half the ability's height.
            return new Vector2(backing.center.x, card3.yMax + gap + size.y * 0.5f);
        }

        /// <summary>Scales the vertical ability to the backing width, places it below the third card
        /// and stretches the backing sprite down to the Next card.</summary>
        void RefineVerticalAbility(HudPart part)
        {
            if (!_liveEnabled || part == null || part.Orientation != 1 || part.Nodes.Count < 2) return;
            var cardTray = Tray("Card3");
            var abilityTray = Tray("Ability");
            Rect nativeCard;
            Rect card;
            var screen = new Rect(0f, 0f, Screen.width, Screen.height);
            if (cardTray == null || abilityTray == null ||
                !TryTrayLiveRect(part, cardTray, screen, out card) ||
                !TryTrayLiveRect(part, abilityTray, screen, out nativeCard) || nativeCard.width < 2f) return;
            // Node 1's target is treated as the ability root.
            var ability = part.Nodes[1].Target;
            var backing = card;
            // When the backdrop visual sprite has a camera, its painted rect replaces card3's rect
            // as the backing; otherwise the backing stays card3's rect.
            var visualSpriteCamera = _backdropVisualSprite != null ? GetWidgetCamera(_backdropVisualSprite) : null;
            if (visualSpriteCamera != null)
                PaintedWidgetRect(_backdropVisualSprite, visualSpriteCamera, out backing);
            if (ability == null) return;

            var intendedBackingWidth = visualSpriteCamera != null
                ? AbilityBackingWidth(backing.width, part.Scale, Screen.height)
                : card.width;
            // The scale multiplies the current localScale by a ratio clamped to 0.25..3. For
            // example, a backing width of 188 against a native width of 94 doubles it.
            ability.localScale *= Mathf.Clamp(intendedBackingWidth / nativeCard.width, .25f, 3f);
            foreach (var widget in ability.GetComponentsInChildren<UIWidget>(true))
                widget.MarkAsChanged();

            Rect full;
            // nativeCard is reused to hold the rescaled ability's full widget bounds; if none
            // qualify, the ability stays scaled but is not repositioned.
            if (!FullAbilityBounds(ability, out nativeCard)) return;
            var gap = 6f * Screen.height / 1440f * part.Scale;
            var wanted = VerticalAbilityCenter(backing, card, nativeCard.size, gap);
            MoveTrayVisual(ability, wanted - nativeCard.center);

            var nextTray = Tray("Next");
            // The backing is resized only when the sprite, its camera and the Next card's live
            // rect are all available.
            if (_backdropVisualSprite != null && visualSpriteCamera != null && nextTray != null && TryTrayLiveRect(part, nextTray, screen, out full))
            {
                var top = full.yMin - gap;
                var bottom = wanted.y + nativeCard.height * 0.5f + gap;
                if (backing.height > 1f)
                {
                    // The sprite height scales by the wanted span over the current painted height,
                    // with a floor of 16. For example, a sprite height of 100 painted 200 px tall
                    // with a 300 px span becomes 150.
                    _backdropVisualSprite.height = Mathf.Max(16, Mathf.RoundToInt(_backdropVisualSprite.height * (bottom - top) / backing.height));
                    Rect resized;
                    // The sprite is re-measured after resizing, then shifted vertically so its
                    // centre sits midway between top and bottom.
                    if (PaintedWidgetRect(_backdropVisualSprite, visualSpriteCamera, out resized))
                        MoveTrayVisual(_backdropVisualSprite.transform, new Vector2(0f, (top + bottom) * 0.5f - resized.center.y));
                    _backdropVisualSprite.MarkAsChanged();
                }
            }
        }

        internal void UpdateCircularEnergyArt()
        {
            var part = FindPart("CardTrayGroup");
            // energyRefineFrame limits the layout passes to once per frame even if this method is
            // called more often.
            if (energyRefineFrame != Time.frameCount)
            {
                energyRefineFrame = Time.frameCount;
                RefineVerticalAbility(part);
                AlignVerticalNextCard(part);
            }
            // In the vertical layout with both backdrop sprites present, the original is hidden so
            // only the adjusted visual copy shows.
            if (part != null && part.Orientation == 1 && _backdropOriginalSprite != null && _backdropVisualSprite != null)
            {
                _backdropOriginalSprite.alpha = 0f;
                _backdropOriginalSprite.MarkAsChanged();
            }
            var energyTray = Tray("Energy");
            var powerGroup = part != null && part.Nodes.Count >= 2 && part.Nodes[0].Target != null
                ? ChildDeep(part.Nodes[0].Target, "PowerGroup")
                : null;
            // Energy is read only in live mode, with the feature on, a vertical tray, a visible
            // tray and Energy slot (or _open set), and an active power group.
            var canReadEnergy = _liveEnabled &&
                                circularEnergy &&
                                part != null &&
                                part.Orientation == 1 &&
                                (!part.Hidden || _open) &&
                                energyTray != null &&
                                (!energyTray.Hidden || _open) &&
                                powerGroup != null &&
                                powerGroup.gameObject.activeInHierarchy;
            var numberLabel = canReadEnergy ? FindEnergyNumber(powerGroup) : null;
            int count;
            // Any failure, such as a hidden tray, a missing label or text like "5/10" that is not
            // an integer, restores the native art, normalizes the selection and stops.
            if (!canReadEnergy || numberLabel == null || !int.TryParse(numberLabel.text.Trim(), out count))
            {
                RestoreCircularEnergyArt();
                NormalizeConceptSelection();
                return;
            }
            // A different power group than last time gets the previous one restored before it is
            // taken over.
            if (ringPower != null && ringPower != powerGroup)
                RestoreCircularEnergyArt();
            ringPower = powerGroup;
            EnsureEnergyBoltTexture();

            // The count is clamped to 0..10, so 14 becomes 10 and −2 becomes 0.
            ringCount = Mathf.Clamp(count, 0, 10);
            ReadCircularEnergyState(powerGroup, numberLabel);
            UpdateFullEnergyPulse();

            var energyPart = FindPart("CircularEnergy");
            Vector2 c;
            float diameterPx;
            // && binds before ||, so planned placement is used when no CircularEnergy part exists,
            // or when _open is set and no saved placement setting is true.
            if (energyPart == null || _open && (circularPlacementSetting == null || !circularPlacementSetting.Value))
            {
                // Starts from the Energy tray's planned centre plus the smart-preview correction,
                // in screen fractions.
                c = TrayPlannedCenter(part, "Energy");
                c += new Vector2(part.SmartPreviewCorrectionX, part.SmartPreviewCorrectionY);
                diameterPx = CircularEnergyDiameter(Screen.height, part.Scale);
                Rect card3Rect, abilityRect;
                var card3 = Tray("Card3");
                var ability = Tray("Ability");
                var screen = new Rect(0f, 0f, Screen.width, Screen.height);
                // When card3 and the ability both have live rects, this position is replaced by
                // one beside them.
                if (card3 != null && ability != null &&
                    TryTrayLiveRect(part, card3, screen, out card3Rect) && TryTrayLiveRect(part, ability, screen, out abilityRect))
                {
                    var gap = 6f * Screen.height / 1440f * part.Scale;
                    var left = SmartCenterX(part) > 0.5f;
                    // artX is the ring centre in pixels, placed past the outermost card3 or
                    // ability edge by the gap plus the side extent times the diameter. For
                    // example, an edge at 1000, a gap of 4.5, a diameter of 78 and an extent of
                    // 0.8 give 1000 − 4.5 − 62.4 = 933.1.
                    var artX = left
                        ? Mathf.Min(card3Rect.xMin, abilityRect.xMin) - gap - diameterPx * CircularEnergySideExtent(true)
                        : Mathf.Max(card3Rect.xMax, abilityRect.xMax) + gap + diameterPx * CircularEnergySideExtent(false);
                    // Vertically, the ring sits 15% of the ability's height before its centre;
                    // both coordinates are converted back to screen fractions.
                    c = new Vector2(artX / Screen.width, (abilityRect.center.y - abilityRect.height * 0.15f) / Screen.height);
                }
                // When _open is set and a placement setting exists, the computed spot is written
                // into the energy part's offsets and zoom and the setting is set to true. Later
                // frames then take the saved branch below.
                if (_open && energyPart != null && circularPlacementSetting != null)
                {
                    energyPart.DX = c.x - energyPart.CenterX;
                    energyPart.DY = c.y - energyPart.CenterY;
                    energyPart.Scale = part.Scale;
                    energyPart.OffsetX.Value = energyPart.DX;
                    energyPart.OffsetY.Value = energyPart.DY;
                    energyPart.Zoom.Value = energyPart.Scale;
                    circularPlacementSetting.Value = true;
                }
            }
            else
            {
                // The saved placement is the part's centre plus its offsets, sized by the energy
                // part's own scale.
                c = new Vector2(energyPart.CenterX + energyPart.DX, energyPart.CenterY + energyPart.DY);
                diameterPx = CircularEnergyDiameter(Screen.height, energyPart.Scale);
            }
            // With the local test defaults, the diameter and origin are rounded to whole pixels,
            // and the diameter is kept at 1 or more.
            if (UsesLocalHudTestDefaults) diameterPx = Mathf.Max(1f, Mathf.Round(diameterPx));
            var xPx = c.x * Screen.width - diameterPx * 0.5f;
            var yPx = c.y * Screen.height - diameterPx * 0.5f;
            ringRect = new Rect(
                UsesLocalHudTestDefaults ? Mathf.Round(xPx) : xPx,
                UsesLocalHudTestDefaults ? Mathf.Round(yPx) : yPx,
                diameterPx,
                diameterPx);

            // The widget and renderer lists are fetched once and cached. Each original alpha or
            // enabled state is recorded only the first time it is seen, so later frames never
            // overwrite it with the hidden values.
            if (ringWidgets == null)
                ringWidgets = powerGroup.GetComponentsInChildren<UIWidget>(true);
            foreach (var widget in ringWidgets)
            {
                if (widget == null) continue;
                if (!ringAlphas.ContainsKey(widget)) ringAlphas[widget] = OriginalHudAlpha(widget);
                // Alpha is reset and marked changed only when it is not already zero, which avoids
                // forcing a redraw on every frame.
                if (widget.alpha != 0f)
                {
                    widget.alpha = 0f;
                    widget.MarkAsChanged();
                }
            }
            if (ringRendererCache == null)
                ringRendererCache = powerGroup.GetComponentsInChildren<Renderer>(true);
            foreach (var renderer in ringRendererCache)
            {
                if (renderer == null) continue;
                if (!ringRenderers.ContainsKey(renderer)) ringRenderers[renderer] = renderer.enabled;
                renderer.enabled = false;
            }
            ringActive = true;
        }

        void BuildEnergyRingTexture(int count)
        {
            // Fill and regen are quantized to 1/500 and cost to 1/100, then mixed with multipliers
            // and XORed with the tint hashes. For example, fill 0.5, regen 0.6 and cost 0 give 250
            // + 300·503 = 151150 before the XOR. A matching signature with an existing texture
            // skips the rebuild.
            var signature = Mathf.RoundToInt(ringFill * 500f) +
                            Mathf.RoundToInt(ringRegen * 500f) * 503 +
                            Mathf.RoundToInt(ringCost * 100f) * 253009;
            signature ^= ringTint.GetHashCode() ^ ringCostTint.GetHashCode();
            if (ringTexture != null && ringTextureSignature == signature) return;
            EnsureEnergyBoltTexture();
            // Without the approved art nothing can be drawn, and any existing texture is left as
            // it is.
            if (approvedRingArt == null) return;

            var important = ringCount ^ Mathf.RoundToInt(ringCost * 100f) * 31 ^ ringTint.GetHashCode();
            // While playing, an unchanged count/cost/tint key limits rebuilds to one per 1/30 s of
            // unscaled time. Fill-only changes therefore redraw at most 30 times a second, while
            // count, cost or tint changes redraw at once.
            if (Application.isPlaying && important == lastRingImportant &&
                Time.unscaledTime < nextRingTextureUpdate) return;
            lastRingImportant = important;
            nextRingTextureUpdate = Time.unscaledTime + (1f / 30f);

            CacheRingGeometry();
            var size = ringRasterSize;
            // Rasters larger than 256 get mipmaps and trilinear filtering.
            var useHudBitmapQuality = size > 256;
            if (ringTexture == null)
            {
                ringTexture = new Texture2D(size, size, TextureFormat.RGBA32, useHudBitmapQuality)
                {
                    wrapMode = TextureWrapMode.Clamp,
                    filterMode = useHudBitmapQuality ? FilterMode.Trilinear : FilterMode.Bilinear
                };
            }
            // The pixel buffer is seeded once from the base art, so pixels with negative progress
            // keep their base colour across every rebuild.
            if (ringArtPixels == null)
            {
                ringArtPixels = new Color32[size * size];
                for (var i = 0; i < ringArtPixels.Length; i++) ringArtPixels[i] = ringBaseArt[i];
            }

            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var index = y * size + x;
                    var progress = ringProgress[index];
                    if (progress < 0f) continue;
                    var color = ringBaseArt[index];
                    // Meter pixels at or beyond the fill are dimmed to 18% (or drawn flat gray
                    // under test defaults at high quality), and pixels below the fill are
                    // multiplied by the tint.
                    if (progress >= ringFill)
                        color = UsesLocalHudTestDefaults && useHudBitmapQuality
                            ? (Color)new Color32(65, 70, 76, 255)
                            : new Color(color.r * .18f, color.g * .18f, color.b * .18f, color.a);
                    else
                        color = new Color(
                            color.r * ringTint.r,
                            color.g * ringTint.g,
                            color.b * ringTint.b,
                            color.a);
                    // The span between fill and regen is blended 75% toward yellow, and the last
                    // ringCost of the fill is blended 72% toward the cost tint. For example, with
                    // fill 0.6 and cost 0.2, a pixel at 0.45 is tinted and then cost-blended.
                    if (progress >= ringFill && progress < ringRegen)
                        color = Color.Lerp(color, new Color(1f, .91f, .32f, 1f), .75f);
                    if (ringCost > 0f && progress >= Mathf.Max(0f, ringFill - ringCost) && progress < ringFill)
                        color = Color.Lerp(color, new Color(ringCostTint.r, ringCostTint.g, ringCostTint.b, 1f), .72f);
                    ringArtPixels[index] = color;
                }
            }
            energyTextureBuilds++;
            ringTexture.SetPixels32(ringArtPixels);
            // Mipmaps are regenerated only at high quality; the texture stays readable for later
            // rebuilds.
            ringTexture.Apply(useHudBitmapQuality, false);
            ringTextureSignature = signature;
        }

        /// <summary>
        /// Builds a 256×256 grid once by nearest sampling from the ring square, measuring radius in
        /// a frame where 240 is the edge. Pixels beyond 240 are cleared. Inside 123 there is a flat
        /// gray running from 0.084 at the centre to 0.056 at that radius. Warm pixels between 139
        /// and 221 become meter pixels, with dim ones brightened ×4 under caps. All other pixels
        /// keep the art colour and a progress of −1.
        /// </summary>
        void CacheRingGeometry()
        {
            if (ringBaseArt != null) return;
            const int d = 256;
            ringBaseArt = new Color[d * d];
            ringProgress = new float[d * d];
            for (var py = 0; py < d; py++)
                for (var px = 0; px < d; px++)
            {
                var x = Mathf.RoundToInt(px / (float)(d - 1) * (ApprovedRingDiameter - 1));
                var y = Mathf.RoundToInt(py / (float)(d - 1) * (ApprovedRingDiameter - 1));
                var rx = (x - (ApprovedRingDiameter - 1) * .5f) * 480f / ApprovedRingDiameter;
                var ry = (y - (ApprovedRingDiameter - 1) * .5f) * 480f / ApprovedRingDiameter;
                var radius = Mathf.Sqrt(rx * rx + ry * ry);
                var color = (Color)approvedRingArt[y * ApprovedRingDiameter + x];
                var progress = -1f;
                if (radius > 240f)
                    color = Color.clear;
                else if (radius < 123f)
                {
                    var v = .056f + (1f - Mathf.Clamp01(radius / 123f)) * .028f;
                    color = new Color(v, v, v, 1f);
                }
                else if (radius > 139f && radius < 221f && color.r > color.b * 1.18f && color.g > .025f)
                {
                    // Atan2(rx, ry) measures the angle from the +ry axis toward +rx, wrapped to
                    // 0..1; a pixel with rx > 0 and ry = 0 gets progress 0.25.
                    var a = Mathf.Atan2(rx, ry);
                    if (a < 0f) a += Mathf.PI * 2f;
                    progress = a / (Mathf.PI * 2f);
                    if (color.r < .5f)
                        color = new Color(Mathf.Min(1f, color.r * 4f), Mathf.Min(.9f, color.g * 4f), Mathf.Min(.2f, color.b * 4f), color.a);
                }
                ringBaseArt[py * d + px] = color;
                ringProgress[py * d + px] = progress;
            }
        }

        /// <summary>
        /// Builds 24 bolt glint frames of 96×96, in which a bright band steps across the rows by
        /// phase and shows only over warm bolt pixels, with alpha equal to the source alpha times
        /// the band squared. It then builds 24 meter glint frames at 256 over the ring's meter
        /// pixels, and a 64×64 glow ring.
        /// </summary>
        void BuildEnergyShine(Color32[] boltPixels)
        {
            const int boltFrames = 24, boltSize = 96;
            boltGlintFrames = new Texture2D[boltFrames];
            for (var f = 0; f < boltFrames; f++)
            {
                var px = new Color32[boltSize * boltSize];
                var phase = f / (float)(boltFrames - 1);
                for (var y = 0; y < boltSize; y++)
                    for (var x = 0; x < boltSize; x++)
                {
                    // Nearest-samples the full artwork, whose size is ApprovedArtSize ×
                    // ApprovedArtHeight, into the 96-pixel frame.
                    var source = boltPixels[Mathf.RoundToInt(y / (float)(boltSize - 1) * (ApprovedArtHeight - 1)) * ApprovedArtSize +
                                            Mathf.RoundToInt(x / (float)(boltSize - 1) * (ApprovedArtSize - 1))];
                    // The band fades to zero at 1/9 of the frame height from the phase row.
                    var band = Mathf.Max(0f, 1f - Mathf.Abs(y / (float)(boltSize - 1) - phase) * 9f);
                    if (source.r > 80 && source.g > 55)
                        px[y * boltSize + x] = new Color32(255, 251, 205, (byte)(source.a * band * band));
                }
                var t = new Texture2D(boltSize, boltSize, TextureFormat.RGBA32, false);
                t.SetPixels32(px);
                t.Apply(false, true);
                t.filterMode = FilterMode.Bilinear;
                t.wrapMode = TextureWrapMode.Clamp;
                boltGlintFrames[f] = t;
            }

            const int size = 256;
            CacheRingGeometry();
            const int meterFrames = 24;
            meterGlintFrames = new Texture2D[meterFrames];
            for (var f = 0; f < meterFrames; f++)
            {
                var pixels = new Color[size * size];
                var phase = f / (float)(meterFrames - 1);
                for (var y = 0; y < size; y++)
                    for (var x = 0; x < size; x++)
                    {
                        var i = y * size + x;
                        // Integer math maps each pixel centre onto the ringRasterSize grid; when
                        // ringRasterSize equals size, every pixel maps to itself.
                        var sourceX = (2 * x + 1) * ringRasterSize / (size * 2);
                        var sourceY = (2 * y + 1) * ringRasterSize / (size * 2);
                        if (ringProgress[sourceY * ringRasterSize + sourceX] < 0f) continue;
                        var band = Mathf.Max(0f, 1f - Mathf.Abs(y / (float)(size - 1) - phase) * 7f);
                        pixels[i] = new Color(1f, 1f, .88f, band * band * .95f);
                    }
                var texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
                texture.SetPixels(pixels);
                // Apply with makeNoLongerReadable true uploads the frame and releases its CPU
                // copy.
                texture.Apply(false, true);
                texture.filterMode = FilterMode.Bilinear;
                meterGlintFrames[f] = texture;
            }

            ringGlow = new Texture2D(64, 64, TextureFormat.RGBA32, false);
            var glow = new Color[64 * 64];
            for (var y = 0; y < 64; y++)
                for (var x = 0; x < 64; x++)
                {
                    var dx = (x - 31.5f) / 64f;
                    var dy = (y - 31.5f) / 64f;
                    var radius = Mathf.Sqrt(dx * dx + dy * dy);
                    // A Gaussian peaking at 0.4 texture widths from the centre; at 0.45 it is
                    // exp(−1) ≈ 0.37, giving an alpha of about 0.15.
                    var ring = Mathf.Exp(-(radius - .4f) * (radius - .4f) / .0025f);
                    glow[y * 64 + x] = new Color(1f, .79f, .16f, .4f * ring);
                }
            ringGlow.SetPixels(glow);
            ringGlow.Apply(false, true);
            ringGlow.filterMode = FilterMode.Bilinear;
        }

        /// <summary>
        /// An even-odd ray-casting test: each polygon edge that straddles y and lies right of x
        /// toggles inside.
        /// </summary>
        static bool BoltInside(float x, float y, Vector2[] poly)
        {
            var inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if (poly[i].y > y != poly[j].y > y &&
                    x < (poly[j].x - poly[i].x) * (y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        /// <summary>
        /// Runs once per successful load. The streaming-assets file takes priority over the
        /// embedded resource. If neither exists, the image fails to decode, or its size is not
        /// exactly ApprovedArtSize × ApprovedArtHeight, nothing is stored and a later call tries
        /// again.
        /// </summary>
        void EnsureEnergyBoltTexture()
        {
            if (boltTexture != null) return;
            var file = Path.Combine(Application.streamingAssetsPath, "CustomHUD", "circular-energy-approved.png");
            byte[] bytes = null;
            if (File.Exists(file))
                bytes = File.ReadAllBytes(file);
            else
            {
                var embedded = Resources.Load<TextAsset>("CustomHUD/CircularEnergyApproved");
                if (embedded != null) bytes = embedded.bytes;
            }
            if (bytes == null) return;

            // The 2×2 size is only a placeholder, since LoadImage resizes the texture to the
            // decoded image.
            var approved = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            if (!approved.LoadImage(bytes) || approved.width != ApprovedArtSize ||
                approved.height != ApprovedArtHeight)
            {
                Destroy(approved);
                return;
            }

            var source = approved.GetPixels32();
            // Copies the ring square starting at row 261 and column ApprovedRingOriginX of the
            // artwork.
            approvedRingArt = new Color32[ApprovedRingDiameter * ApprovedRingDiameter];
            for (var y = 0; y < ApprovedRingDiameter; y++)
                for (var x = 0; x < ApprovedRingDiameter; x++)
                    approvedRingArt[y * ApprovedRingDiameter + x] =
                        source[(261 + y) * ApprovedArtSize + ApprovedRingOriginX + x];
            var pixels = new Color32[source.Length];
            var haloRadius = UsesLocalHudTestDefaults ? 326.47058f : 314f;
            for (var y = 0; y < ApprovedArtHeight; y++)
                for (var x = 0; x < ApprovedArtSize; x++)
                {
                    var source32 = source[y * ApprovedArtSize + x];
                    var dx = x - 739.5f;
                    var dy = y - 560.5f;
                    var radius = Mathf.Sqrt(dx * dx + dy * dy);
                    var painted = source32.r > 80 && source32.g > 55 &&
                                  source32.r > source32.b * 1.15f;
                    var darkBoltInk = source32.r < 26 && source32.g < 26 &&
                                      source32.b < 28 && x >= 330 && x <= 850 && y >= 295 && y <= 970;
                    // Keeps only opaque-enough warm pixels, or dark pixels inside the fixed box,
                    // that lie at or beyond the halo radius from the fixed centre. Alpha ramps up
                    // over the first pixel past the halo, so 0.5 px beyond it halves the alpha.
                    if (source32.a > 32 && radius >= haloRadius && (painted || darkBoltInk))
                    {
                        source32.a = (byte)(source32.a * Mathf.Clamp01(radius - haloRadius));
                        pixels[y * ApprovedArtSize + x] = source32;
                    }
                }
            Destroy(approved);

            // The glint frames are built from the cut-out pixels before the bolt texture exists.
            BuildEnergyShine(pixels);

            var texture = new Texture2D(ApprovedArtSize, ApprovedArtHeight, TextureFormat.RGBA32, false);
            texture.SetPixels32(pixels);
            // The first Apply keeps the texture readable so BoltPaintedUV can scan it, and the
            // second then releases the CPU copy.
            texture.Apply(false, false);
            boltInkUV = BoltPaintedUV(texture);
            texture.Apply(false, true);
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            boltTexture = texture;
            // Resets the stored signature so the next ring build is not skipped on a match made
            // before this art loaded.
            ringTextureSignature = -1;
        }
    }
}
