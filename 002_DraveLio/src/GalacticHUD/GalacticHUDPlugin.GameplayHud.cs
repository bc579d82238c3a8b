/*
 * Draws and wires the gameplay-side HUD pieces: an IMGUI energy meter painted only on repaint
 * events, and an NGUI Stop button created beside the card tray once the tray part is bound.
 * UpdateGameplayHudButtons runs the Stop button's lifecycle, creating it through CreateNativeStop
 * and LoadStopButtonArt, hiding it while the battle report is open, and switching its colliders
 * off in the editor, during pause or when the Stop part is hidden. RebuildDefaultStop tears the
 * button down and delays re-creation by two frames. HudPassActive, HudWorkNeeded and
 * HudScanAllowed decide each frame whether HUD work and part scanning run, and LinkTrayForStop
 * rebinds the tray that Stop is placed against.
 */
using System;
using System.IO;
using DG.Tweening;
using GalacticDisplay;
using UnityEngine;
using UnityEngine.UI;

namespace GalacticHUD {
public sealed partial class GalacticHUDPlugin : MonoBehaviour {
        /// <summary>
        /// Paints the energy meter in layers, back to front: a glow at ten energy, the bolt icon
        /// with its glint frames, the ring texture, a late meter flicker, then the count label. It
        /// reads ringRect, ringCount and the pulse values, which must already be set before
        /// drawing.
        /// </summary>
        private void DrawCircularEnergyInGame() {
            // Layout and input events return early, so the meter is painted once per frame. When
            // Event.current is null the condition is false and drawing still proceeds.
            if (!ringActive || Event.current != null && Event.current.type != EventType.Repaint)
                return;
            // Matrix, color and depth are global IMGUI state, so they are saved here and restored
            // in finally; later GUI code is not drawn with this tint or identity matrix, even if a
            // draw throws.
            Matrix4x4 previousMatrix = GUI.matrix;
            Color previousColor = GUI.color;
            int previousDepth = GUI.depth;
            try {
                // With the identity matrix, ringRect is in raw screen pixels, and any editor scale
                // set by the caller is ignored.
                GUI.matrix = Matrix4x4.identity;
                // A gameplay HUD, not a pause or dialog layer; keep native game overlays ahead of it.
                GUI.depth = -115;
                // The ring and bolt textures are prepared before ringTexture and boltTexture are
                // read further down.
                BuildEnergyRingTexture(ringCount);
                EnsureEnergyBoltTexture();
                // Fall back to the card tray's settings when the meter has no part of its own.
                HudPart ringPart = FindPart("CircularEnergy") ?? FindPart("CardTrayGroup");
                // While the editor is open, a hidden meter (or hidden Energy tray) still draws at
                // 0.32 alpha so it can be edited; otherwise a Faded part draws at 0.7 and the rest
                // at 1. Example: editor closed, part Faded gives 0.7.
                float itemAlpha = _open && (ringPart.Hidden || Tray("Energy").Hidden) ? 0.32f : ringPart.Visibility == Vis.Faded ? 0.7f : 1f;
                // A hidden part is also darkened to 45% by scaling the RGB of GUI.color, while its
                // alpha still comes from itemAlpha.
                float customTint = ringPart.Hidden ? 0.45f : 1f;
                // At tenth energy a glow is drawn behind the meter.
                if (ringCount >= 10 && ringGlow != null) {
                    // The glow's alpha follows ringMaxPulse: pulse 0 gives 0.35 times itemAlpha,
                    // and pulse 1 gives 0.6 times itemAlpha.
                    GUI.color = new Color(customTint, customTint, customTint,
                        itemAlpha * (0.35f + 0.25f * ringMaxPulse));
                    // The glow is 1.25 times the ring on each axis, shifted by an eighth of the
                    // size so it stays centered: a 100×100 ring at (200,300) gets a 125×125 glow
                    // at (187.5,287.5).
                    GUI.DrawTexture(new Rect(ringRect.x - ringRect.width * 0.125f,
                        ringRect.y - ringRect.height * 0.125f,
                        ringRect.width * 1.25f, ringRect.height * 1.25f), ringGlow);
                }
                GUI.color = new Color(customTint, customTint, customTint, itemAlpha);
                // The bolt is drawn before the ring, so the ring stroke lies over it.
                if (boltTexture != null) GUI.DrawTexture(CircularEnergyBoltCanvas(), boltTexture);
                if (ringCount >= 10 && boltGlintFrames != null) {
                    // EnergyGlintFrame gives a negative index when no glint frame applies, and
                    // only non-negative results are used as an index.
                    int boltFrame = EnergyGlintFrame(ringFullElapsed);
                    if (boltFrame >= 0) GUI.DrawTexture(CircularEnergyBoltCanvas(), boltGlintFrames[boltFrame]);
                }
                // Both pulses raise brightness above 1; with each pulse at 1, lightness is 1.31,
                // so a visible part's RGB becomes 1.31 and a hidden one's 0.59.
                float lightness = 1f + ringMaxPulse * 0.16f + ringBonusPulse * 0.15f;
                float visualTint = customTint * lightness;
                GUI.color = new Color(visualTint, visualTint, visualTint, itemAlpha);
                GUI.DrawTexture(ringRect, ringTexture);
                // A second small pass lets only the meter stroke receive the final tenth-gauge flicker.
                if (ringCount >= 10 && meterGlintFrames != null && ringFullElapsed >= 0.24f) {
                    // Feeding the same frame function a time shifted by 0.24 seconds makes the
                    // meter flicker replay the bolt glint that much later.
                    int meterFrame = EnergyGlintFrame(ringFullElapsed - 0.24f);
                    if (meterFrame >= 0) {
                        // Plain white, so the flicker frames ignore the hidden-part darkening and
                        // are only faded by itemAlpha.
                        GUI.color = new Color(1f, 1f, 1f, itemAlpha);
                        GUI.DrawTexture(ringRect, meterGlintFrames[meterFrame]);
                    }
                }
                // The style is built once on first draw and kept; later frames only update its
                // size, font and color.
                if (ringNumberStyle == null) {
                    ringNumberStyle = new GUIStyle(GUI.skin.label) {
                        alignment = TextAnchor.MiddleCenter,
                        fontStyle = FontStyle.Bold
                    };
                }
                GUIStyle numberStyle = this.ringNumberStyle;
                // The font size is 34% of the ring height, growing by 1.2% per unit of
                // ringMaxPulse, and clamped to 1–512: a 120-pixel ring at pulse 0 gives
                // round(40.8) = 41.
                numberStyle.fontSize = Mathf.Clamp(Mathf.RoundToInt(ringRect.height * (0.34f + ringMaxPulse * 0.012f)), 1, 512);
                if (ringLabel != null && ringLabel.trueTypeFont != null)
                    numberStyle.font = ringLabel.trueTypeFont;
                // Only the RGB of ringNumberTint is used, with alpha forced to 1; fading of the
                // number comes through GUI.color on the next line.
                numberStyle.normal.textColor = new Color(ringNumberTint.r, ringNumberTint.g, ringNumberTint.b, 1f);
                GUI.color = new Color(customTint, customTint, customTint, itemAlpha);
                // The label spans the whole ring rect and is centered by the MiddleCenter
                // alignment.
                StableHudLabel(new Rect(ringRect.x, ringRect.y, ringRect.width, ringRect.height), ringCount.ToString(), numberStyle);
            } finally {
                GUI.matrix = previousMatrix;
                GUI.color = previousColor;
                GUI.depth = previousDepth;
            }
        }

        /// <summary>
        /// Resolves the Transform used as the emote launcher in the current single-mode game, or
        /// null when there is no such game, emotion controller or chat button image.
        /// </summary>
        private static Transform FindEmoteLauncher() {
            SingleModeGame game = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            if (game == null || game.emotionController == null || game.emotionController.ChatBtnImage == null)
                return null;
            Transform root = game.emotionController.ChatBtnImage.transform;
            // With local test defaults the launcher is the ChatBTN ancestor, wherever it sits.
            if (UsesLocalHudTestDefaults) for (Transform transform = root; transform != null; transform = transform.parent)
                if (transform.name == "ChatBTN") return transform;
            // Some builds expose ChatBtnImage on a child whose own Transform is full screen.
            // The editable launcher is the nearest concrete button below the controller,
            // otherwise the chat button image itself.
            for (Transform transform = root; transform != null && transform != game.emotionController.transform;
                 transform = transform.parent) {
                // The walk stops before the controller's own Transform, so that Transform is never
                // returned; a ChatBTN name, a UIButton or any 2D or 3D collider marks a button.
                if (transform.name == "ChatBTN" || transform.GetComponent<UIButton>() != null ||
                    transform.GetComponent<Collider2D>() != null || transform.GetComponent<UnityEngine.Collider>() != null)
                    return transform;
            }
            // If nothing between the image and the controller qualifies, the chat button image's
            // own Transform is used.
            return root;
        }
        /// <summary>
        /// Only the Emotes, EnergyBoost and QuickCommand parts can take local icon defaults, and
        /// only when UsesLocalHudTestDefaults is set.
        /// </summary>
        private static bool UsesLocalIconDefault(HudPart part) {
            return UsesLocalHudTestDefaults && (part.Id == "Emotes" || part.Id == "EnergyBoost" || part.Id == "QuickCommand");
        }
        /// <summary>
        /// Gives a fixed local position for certain parts under UsesLocalHudTestDefaults. When it
        /// returns false, position stays the node's original local position. EnergyBoost passes the
        /// first check but has no branch below, so it ends at false.
        /// </summary>
        private static bool TryLocalIconDefault(HudPart part, HudNode node, out Vector3 position) {
            position = node.OriginalLocalPosition;
            Transform target = node.Target;
            if (!UsesLocalIconDefault(part) || target == null || target.parent == null)
                return false;
            if (part.Id == "QuickCommand") {
                // Only the battle-report button inside its Root gets the local default.
                if (target.name != "Battlelog_Button" || target.parent.name != "Root" ||
                    target.parent.parent == null || target.parent.parent.name != "IngameBattleReport")
                    return false;
                // A fixed position local to the Root parent, used only for the battle-report
                // button.
                position = new Vector3(34f, 126f, 0f);
                return true;
            }
            if (part.Id == "Emotes") {
                // Only ChatBTN inside EmotionContainer gets the local default.
                if (target.name != "ChatBTN" || target.parent.name != "EmotionContainer")
                    return false;
                // A fixed position local to EmotionContainer.
                position = new Vector3(37f, -300f, 0f);
                return true;
            }
            return false;
        }
        private static bool IsParkedEnergyIcon(HudPart part, HudNode node) {
            return false;
        }
        /// <summary>
        /// Keeps the Stop button in step with the current game: it destroys the button outside
        /// games the player controls, replaces it when the game changes, hides it after game over,
        /// creates it once the tray is bound, and then sets its visibility and collider state.
        /// </summary>
        private void UpdateGameplayHudButtons() {
            SingleModeGame game = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            // Replays, observers and leaderless modes get no Stop button. nativeStopGame is
            // cleared too, so a later game is never matched against the old one.
            if (game == null || game is Replay || MainSystem.IsObserver ||
                BattleEnumExtension.IsNoLeader(MainSystem.level.mode)) {
                if (nativeStop != null) Destroy(nativeStop);
                nativeStop = null;
                nativeStopGame = null;
                return;
            }
            // A button made for a previous game is destroyed here, and CreateNativeStop below
            // makes a new one for this game.
            if (nativeStop != null && nativeStopGame != game) {
                Destroy(nativeStop);
                nativeStop = null;
            }
            if (game.isGameOver) {
                // The native battle UI can remain initialized after retirement/victory. Keep Stop
                // gone without disturbing its original lifecycle logic above.
                if (nativeStop != null && nativeStop.activeSelf) nativeStop.SetActive(false);
                return;
            }
            HudPart tray = FindPart("CardTrayGroup");
            HudPart configurableStop = FindPart("Stop");
            // Creation waits for stopCreateAfterFrame, which RebuildDefaultStop sets two frames
            // ahead, and for the tray part to have bound nodes and a target, because
            // CreateNativeStop places the button from the tray's first node and bounds.
            if (nativeStop == null && Time.frameCount >= stopCreateAfterFrame && tray != null && tray.Nodes.Count > 0 && tray.Target != null)
                CreateNativeStop(game, tray);
            if (nativeStop == null) return;
            // Keep the panel beside native report controls, but remove it completely
            // while the report itself is visibly open.
            bool uiShouldShow = _open || game.ingameBattleReport == null || !game.ingameBattleReport.IsInfoOpen;
            if (nativeStop.activeSelf != uiShouldShow) nativeStop.SetActive(uiShouldShow);
            // While the editor is open, blocking the real Stop interaction prevents accidental presses.
            bool stopCanPress = uiShouldShow && !_open && !TimerManager.IsPause &&
                                (configurableStop == null || !configurableStop.Hidden);
            // Either collider kind may be on the button, so both are switched; the GameObject
            // stays active, so the button remains drawn while it cannot be clicked.
            UnityEngine.Collider collider = nativeStop.GetComponent<UnityEngine.Collider>();
            if (collider != null) collider.enabled = stopCanPress;
            Collider2D collider2D = nativeStop.GetComponent<Collider2D>();
            if (collider2D != null) collider2D.enabled = stopCanPress;
        }
        /// <summary>
        /// Builds the Stop button texture once and caches it in stopButtonArt. It returns null when
        /// no source art is found or when decoding fails, and CreateNativeStop then gives up for
        /// that call.
        /// </summary>
        private static Texture2D LoadStopButtonArt() {
            if (stopButtonArt != null) return stopButtonArt;
            // A file under StreamingAssets takes precedence; the Resources asset is read only when
            // that file is absent.
            string path = Path.Combine(Application.streamingAssetsPath, "CustomHUD", "stop-button.png");
            byte[] bytes = null;
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else {
                TextAsset asset = Resources.Load<TextAsset>("CustomHUD/StopButton");
                if (asset != null) bytes = asset.bytes;
            }
            if (bytes == null) return null;
            // The 2×2 size is only an initial size; LoadImage resizes the texture to the decoded
            // image.
            Texture2D source = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            // On decode failure the temporary texture is destroyed and null is returned, so
            // stopButtonArt stays null and the next call tries again.
            if (!ImageConversion.LoadImage(source, bytes)) {
                Destroy(source);
                return null;
            }
            // The embedded mask supplies the ring and backing; inside the inner circle the
            // bright symbol of the source art is blended over it.
            Texture2D mask = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            ImageConversion.LoadImage(mask, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAEcAAABHCAYAAABVsFofAAAJJElEQVR4nO1cXWxTyRW+sRNj" +
                "XxKwjbGdKHcd/+DgS4RCWbCT9GGVFpVoW6SVqLSsVN4qVX1fddulFatCVXXfq770ZZFgRd9o" +
                "V6FiG61QQ2x5QRao18JNfHGucBxjTP7sEENw9Q0Zd3ydXzY/js0nTe7MvfHPfD5z5sw5Z6aB" +
                "2ybodLpmnuetJpPJbbFYRIvFYuc4bsBkMpHnBw4c6MA1l8uR9vT09H9xVRTl77hmMpmRdDo9" +
                "Ojc3J2/Xd27Y6g/o7OzsAwkul6vT6/WeAU+439TUtOrrtFptqT43N8c1Njai+jwWiw1mMplg" +
                "JpNRZFm+tuvIcTqdP9bpdKLH4zkviuIR3CsUCmX/8+zZs1LHgZcvX5Y937NnD7k2NzdzPM9T" +
                "csogSdJNjuPio6OjX8iyHKpqcpxO5888Hs9PRFH8qfrZ1NQUhgaXzWZJm14p1ORQMkAOoNPp" +
                "OLPZzFksFtI2Go0VRC2RdK2qyGlvb+/3+Xy/FkXxh+x9SgauIIeFRqNZFzkUr169KtVBEMjB" +
                "FYSxSCQSoWAw+Ekqlfpmx8kJBAK/6+3t/YztnKIoXDqdJqRsForF4rLkUmnq6CD6nCJ/9+7d" +
                "PwwPD1/eEXKcTufPBwYGzuv1+u+jDXJASjKZJNeWlhZuM7ESORT79+/n2traOEEQSHt+fh6X" +
                "2I0bNy5OTk5e2zZyenp6Pj127Ngl1PV6PZGQ8fFxQsxOgxIEsihCodBH4XD42paS09LSInR1" +
                "dZ0PBAKXFhYWyD2QwiraaoHP5ytJEXDv3r0/RSKRv+TzeXnTybHb7aLf7/9cEIQBtHO5XEMs" +
                "FivpFbXY7zQaGhqILvJ6vaQNYzMSiXwJZY12Pp9PrPUe5QN3BRiNRjdLDMASU63A98P3pOju" +
                "7v4wEAj8cVMl59SpU1dFUTzHfuD09DRXzYDkUMBWOnz4cMlGisVi/7x9+/aHuVyu3L7YqOSc" +
                "WoaY3QZY4ayke73eH2EkfCfJ8fl85/r7+68u9wG7DYuLi0SCjh8/Ttp79+5dcxbTrIcYYDcT" +
                "Q0F/YAq/33/VZrORUbFucrRareno0aO/NxgMHMr9+/d3PTEUatVw5syZixsix+/3/0IQBDfq" +
                "sHZRagkgiOmTt6+v79N16Zy2tjb/2bNng1gF4w2i0ShsAq6WgKUO+uf3+4n9A4/K9evX30ul" +
                "UiOrSo7f7y/ZAclksuaIYVf8jPToAoFAxexVRo7b7T4nCMJ7tTqc1KCLZMDhcPTBSbciOaIo" +
                "nmdfWA9g+wnP5bLk2O32HzgcjtNwKiUSCfIi+HGxZqrlggXz2NgY4QAeTKfT6a8gh1031YvU" +
                "ULAeBVZ6CDkGg6HV5XL1wjfz5MkTUmodGCG0wGvJEOQqI8disXQLgtBTj1JDQY1cURRPO51O" +
                "YjWTOc1kMrlevHhRFjIpVpl/ZqtA+zk6OspZrVbquBdkWX4tOVTfgD0aR6pnWCyWQFNT016Q" +
                "867L5XofN6vN1bndYFwap3met2kcDkfFw3pF9v/CYTCbzWKj1WrtQZgDQTc2kFasE51D8fz5" +
                "cxKynpmZIeFng8Hwjgbji/5DvUvO3JK+hVMMvKzLwV6PBFmtVpfGbDZ3o1HvUgOoPRCNWq22" +
                "hebK4CGtF+tM52AdCZ2DMDL6bjKZPBqe51/HK96iAm91zgrQarX6t+SsgsZ8Pp/ied6JFTmi" +
                "hDTPRsvk5NUDsDqnfQYHuVxu8q3krAJNNpsdRQXWMVvqEbCMaRpdOp2+q8lkMtJOf6lqReP0" +
                "9HR0YWFh1m63txw8eJCbmJhYNq2s1gHbBtFdxLEQV89ms6H6YmADwIjSRKPRQSolNH8FKFZB" +
                "ZGA7C8Ck7RYymcwYYUWSpEHVw7oEk9x0I5/Pp0HO+MzMzLf0IdZWa+1LqAWoJae1tZUUxNDj" +
                "8fjDxcXFHJEcdsbyeDxcPcLCqBSO4zCSisSgSaVS346Pj48gPANHD9JoNXU2W1GVIknSfx4+" +
                "fDiMOmFgfn5+MplMDqGO3F02f7cegJAMlRxsLqH3S+KRTqeDNAMTWeCvmIgguymjVsD2jQ0y" +
                "FAoFqYIcWZb/IUnS31CH5FjKx2DNgh0p6D94oM/KFAsrUm43yXoroRbtGjpKmP6TLZPLkgPW" +
                "FEX5Ws1onUjN17IsX2GfV0xJd+7cuQA/qk6nI3uYalXnqKVGkqSKvVkV5ExOToYkSfoz6mAV" +
                "SYW1CPSLSk0oFPrt48ePK3b2LWvMhMPhXymKEmVFTz177bTO2GjBSpsWSAysYXj8UEKhENk7" +
                "ti5yCoXCXCgU+phluVbWXerRMDg4WMpoU2NFM/jRo0dfDQ8PX6Brra6uLrKdmZbdBvjIUVwu" +
                "V1Gv15PpKhKJXEgkEjdXWg2sukYYGRm5HAwGL9SK/mH1DIgJBoOrbpBd01kcjUa/bG1tPe5y" +
                "uT5gFFjFDMbub6oGQLdQwKA9dOgQB08nsikURRmMRCJ/XWsWXpOcqampsaGhoY+bmpqaBUE4" +
                "RQl68ODBrkh2olsZ29vbSRvEQJ8iJLXWa9f9cxuNRnd/f//nDofjA7SRQwgJWinLfbslibV6" +
                "KfBDnjx5ktQRUZEk6Uo4HP4MP/h63nNDPTAajW6fz4d9kpdogiXIAUnVRA7cLkeOHCHk0Pux" +
                "WOzKrVu3yjLUt2xfeV9fX8k2AEHxeLxMinaKHBDCbr7H/aGhoY+i0ejW7itn0dHR8f7SjmEf" +
                "2kuKDuszkvS83eRAp7CkAIqixGKx2MU3IQb4Tj3Q6XTGEydOXBZF8ZeI+TBfqmxHCvCm67Ol" +
                "Yxcq/NpY+y0nKRThcPg32GQ/Pz//OrH6DbApP6/NZvP39vZeEgSh7BQUlqTNJAczkPrsCuYz" +
                "vwmFQp8kk8lQ1Z6fU1TNHk+fPi0dFwOoZzmq4CkoGdTpBsmkR8Lgqn5/WZZvSpL0xdjYWHWd" +
                "n6MGNnVZrdZjbW1tA3RPBauDQBDtHD2ja6Xzcyg59JAhCrxeUZR/Q0JguySTyX9xm4wt1Zo8" +
                "z7fabLbv4QCzffv2vSuK4gDWN8Di4mLZGTLq9Y16GFLJisfjX4GM2dnZeDqdjuRyudfB/S3A" +
                "dk4p7+BPZ2cnWQWbTCYfSDObzSRQxvM8Tn8jyOfzGHuz2Ww2sjQMgxMTEyPYJMdxHAlAbgf+" +
                "B7FXBHHdyMNjAAAAAElFTkSuQmCC"));
            // The output is always 96×96, whatever the source and mask sizes are, because both are
            // sampled bilinearly in normalized UV.
            Texture2D art = new Texture2D(96, 96, TextureFormat.RGBA32, false);
            Color[] pixels = new Color[96 * 96];
            for (int y = 0; y < 96; y++)
                for (int x = 0; x < 96; x++) {
                    // Each pixel is sampled at its center: x = 0 maps to u ≈ 0.0052 and x = 95 to
                    // u ≈ 0.9948.
                    float u = (x + 0.5f) / 96f;
                    float v = (y + 0.5f) / 96f;
                    Color ring = mask.GetPixelBilinear(u, v);
                    Vector2 centered = new Vector2(u - 0.5f, v - 0.5f);
                    // Only pixels within a UV radius of 0.36 of the center (about 34.6 of the 96
                    // pixels) take the symbol; outside that circle the mask color is kept.
                    if (centered.sqrMagnitude < 0.36f * 0.36f) {
                        Color symbol = source.GetPixelBilinear(u, v);
                        // The weight ramps from 0 at grayscale 0.16 to 1 at 0.6, so dark source
                        // pixels leave the mask unchanged; grayscale 0.38 gives a weight of 0.5.
                        float symbolWeight = Mathf.InverseLerp(0.16f, 0.6f, symbol.grayscale);
                        ring.r = Mathf.Lerp(ring.r, symbol.r, symbolWeight);
                        ring.g = Mathf.Lerp(ring.g, symbol.g, symbolWeight);
                        ring.b = Mathf.Lerp(ring.b, symbol.b, symbolWeight);
                    }
                    // Color is premultiplied by the mask's alpha to suit the Unlit/Premultiplied
                    // Colored shader set in CreateNativeStop; the symbol never changes alpha.
                    ring.r *= ring.a;
                    ring.g *= ring.a;
                    ring.b *= ring.a;
                    pixels[y * 96 + x] = ring;
                }
            art.SetPixels(pixels);
            // No mipmaps are built, and the texture is marked no longer readable, which drops its
            // CPU-side copy.
            art.Apply(false, true);
            Destroy(source);
            Destroy(mask);
            art.name = "CustomHUD_StopButton_NativeDensity";
            art.wrapMode = TextureWrapMode.Clamp;
            art.filterMode = FilterMode.Bilinear;
            return stopButtonArt = art;
        }
        /// <summary>
        /// Creates the Stop button as an NGUI object under the tray's UIRoot. It is sized and
        /// placed in screen pixels, converted to the root's space, and then bound to the Stop part.
        /// Missing art, root, camera or tray bounds abort before anything is created, so nativeStop
        /// stays null and the next update retries.
        /// </summary>
        private void CreateNativeStop(SingleModeGame game, HudPart tray) {
            Texture2D art = LoadStopButtonArt();
            if (art == null) return;
            UIRoot root = tray.Nodes[0].Root;
            Camera camera = tray.Nodes[0].Camera;
            if (root == null || camera == null) return;
            const float ClickDiameter = 147.2f;
            // The diameter scales with screen height from 147.2 px at a 900 px reference, clamped
            // to at least 48 px and at most 18% of the height: a 1080 px screen gives 176.64,
            // under its 194.4 limit.
            float diameter = Mathf.Clamp(ClickDiameter * Screen.height / 900f, 48f, Screen.height * 0.18f);
            Rect bounds;
            if (!PrecisePartBounds(tray, out bounds)) return;
            // Keep the tray's native layout and panel. Place only this child beside it,
            // leaving the tray's authoritative node position and size unchanged.
            float gap = 10f * EditorScale();
            // The center sits one gap plus a radius left of the tray's left edge and is clamped so
            // the whole circle stays on screen; y is one gap above the bottom, measured from the
            // top, which is why Screen.height - y is used when converting.
            float x = Mathf.Clamp(bounds.xMin - gap - diameter * 0.5f, diameter * 0.5f + gap,
                Screen.width - diameter * 0.5f - gap);
            float y = Screen.height - diameter * 0.5f - gap;
            nativeStop = new GameObject("CustomHUD_Stop");
            nativeStopGame = game;
            // The layer is copied from the tray's first widget, or from its target when the node
            // has no widgets, so the button shares the tray's layer.
            nativeStop.layer = tray.Nodes[0].Widgets.Length > 0
                ? tray.Nodes[0].Widgets[0].gameObject.layer : tray.Target.gameObject.layer;
            nativeStop.transform.SetParent(root.transform, false);
            // The root's screen depth is reused, so the new position lies at the same depth as the
            // UI root.
            Vector3 center = camera.WorldToScreenPoint(root.transform.position);
            nativeStop.transform.position = camera.ScreenToWorldPoint(new Vector3(x, Screen.height - y, center.z));
            // The pixel diameter goes through ProjectedWorldDelta at the button's position and
            // then into the root's local space; the absolute components of that vector become the
            // widget size.
            Vector3 previewLocal = root.transform.InverseTransformVector(ProjectedWorldDelta(camera,
                nativeStop.transform.position, new Vector2(diameter, diameter)));
            UITexture widget = nativeStop.AddComponent<UITexture>();
            widget.shader = Shader.Find("Unlit/Premultiplied Colored");
            widget.mainTexture = art;
            widget.pivot = UIWidget.Pivot.Center;
            // Neither axis of the widget drops below 24 units.
            widget.width = Mathf.Max(24, Mathf.RoundToInt(Mathf.Abs(previewLocal.x)));
            widget.height = Mathf.Max(24, Mathf.RoundToInt(Mathf.Abs(previewLocal.y)));
            widget.depth = 20;
            widget.color = Color.white;
            widget.autoResizeBoxCollider = true;
            UIPanel local = nativeStop.AddComponent<UIPanel>();
            int topDepth = 0;
            // The button's own panel is given a depth one above every other panel under the root,
            // inactive ones included, so it draws over the existing UI.
            foreach (UIPanel panel in root.GetComponentsInChildren<UIPanel>(true))
                if (panel != local) topDepth = Mathf.Max(topDepth, panel.depth);
            local.depth = topDepth + 1;
            // Give the widget a collider so it receives clicks.
            NGUITools.AddWidgetCollider(nativeStop);
            HudGroundStopButton binding = nativeStop.AddComponent<HudGroundStopButton>();
            UIButton button = nativeStop.AddComponent<UIButton>();
            button.tweenTarget = nativeStop;
            // Hover uses the widget's own color, so hovering does not change the tint.
            button.hover = widget.color;
            // EventDelegate binds InvokeStop by method name on the HudGroundStopButton component,
            // so renaming that method breaks the click without a compile error.
            button.onClick.Add(new EventDelegate(binding, "InvokeStop"));
            // Bind the preview at its true live position/size.
            HudPart part = FindPart("Stop");
            // Binding the Stop part to the new transform lets the editor move and preview the live
            // button.
            if (part != null) BindPart(part, new[] { nativeStop.transform });
        }
        /// <summary>
        /// Discards the current Stop button and the Stop part's binding, so
        /// UpdateGameplayHudButtons recreates the button two frames later at its default placement
        /// and binds it again.
        /// </summary>
        private void RebuildDefaultStop() {
            if (nativeStop != null) {
                // Enforce old Stop defaults without depending on Destroy's next-frame timing.
                // Deactivation makes an old per-frame preview disappear in this same transition.
                nativeStop.SetActive(false);
                Destroy(nativeStop);
            }
            nativeStop = null;
            // Creation is held back until two frames later; UpdateGameplayHudButtons compares
            // Time.frameCount with this value.
            stopCreateAfterFrame = Time.frameCount + 2;
            // Release the retained preview so the next created button binds afresh.
            HudPart part = FindPart("Stop");
            if (part != null) {
                part.Nodes.Clear(); part.Target = null; part.HasGroupPivot = false;
                part.HasLiveBounds = false;
            }
        }
        /// <summary>
        /// Draws the restore-defaults modal. Its 760×300 layout is written in unscaled units and
        /// scaled by EditorScale from the modal's top-left corner. Either dismiss action clears
        /// defaultConfirmation. Restoring resets all parts, rebuilds Stop and forces several
        /// settings to fixed values.
        /// </summary>
        private void DrawDefaultConfirmation() {
            Matrix4x4 previous = GUI.matrix;
            float s = EditorScale();
            // The modal is centered at its scaled size: at scale 1 on a 1920×1080 screen it sits
            // at (580, 390).
            Rect modal = new Rect((Screen.width - 760f * s) * 0.5f,
                                  (Screen.height - 300f * s) * 0.5f,
                                  760f * s, 300f * s);
            GUI.matrix = Matrix4x4.identity;
            // The dimming overlay is drawn under the identity matrix, so it covers the full screen
            // whatever the scale.
            SettingsTheme.Fill(new Rect(0, 0, Screen.width, Screen.height), new Color(0, 0, 0, 0.5f));
            GUI.matrix = Matrix4x4.TRS(new Vector3(modal.x, modal.y, 0f), Quaternion.identity, Vector3.one * s);
            SettingsTheme.ConceptFrame(new Rect(0f, 0f, 760f, 300f));
            // The X button only clears the flag, so nothing is changed.
            if (Action(new Rect(678f, 16f, 58f, 42f), "X", false)) defaultConfirmation = false;
            StableHudLabel(new Rect(28f, 18f, 640f, 54f), "Restore default HUD?",
                new GUIStyle(SettingsTheme.Title) { fontSize = 34 });
            StableHudLabel(new Rect(30f, 92f, 700f, 80f),
                "Reset positions, sizes and visibility to default? Your saved named layouts will remain available.", liveLabel);
            if (Action(new Rect(30f, 215f, 330f, 54f), "Keep editing", false)) defaultConfirmation = false;
            // Each setting is written both to its field and to its config entry's Value, so the
            // two agree after the restore; the message notes the draft still has to be saved.
            if (Action(new Rect(398f, 215f, 330f, 54f), "Restore defaults", true)) {
                ResetAllToDefault();
                RebuildDefaultStop();
                stopDefaultsRebuilt = true;
                autoCamera = false;
                autoZoom = false;
                autoCameraConfig.Value = false;
                autoZoomConfig.Value = false;
                circularEnergy = true;
                circularEnergySetting.Value = true;
                _energyHorizontalLock = false;
                _energyHorizontalLockSetting.Value = false;
                defaultConfirmation = false;
                pointerKind = 0;
                _message = "Defaults restored in this draft. Save and return to keep them.";
            }
            GUI.matrix = previous;
        }
        /// <summary>
        /// Decides once per frame whether HUD work runs and caches the answer in hudPassRun for
        /// later calls in that frame. hudPassNeeded carries the previous frame's result, so one
        /// extra pass follows the last frame that needed work: if work is true on frame 10, then
        /// false on frames 11 and 12, passes run on 10 and 11 but not 12.
        /// </summary>
        internal bool HudPassActive() {
            // Permit exactly one logical pass per rendered frame.
            if (hudPassFrame != Time.frameCount) {
                hudPassFrame = Time.frameCount;
                bool work = HudWorkNeeded();
                hudPassRun = work || hudPassNeeded;
                hudPassNeeded = work;
            }
            return hudPassRun;
        }
        /// <summary>
        /// Work is needed while the editor, the entry warning, a training transition or the meter
        /// is active; while auto camera, auto zoom or the horizontal lock is on; or while any part
        /// is hidden, not Always visible or needs a transform. Failing all of these, it is still
        /// needed when emotes are disabled.
        /// </summary>
        private bool HudWorkNeeded() {
            if (_open || experimentalEntryWarning || settingsTrainingPending != null ||
                settingsTrainingTransition != null || ringActive)
                return true;
            if (autoCamera || autoZoom || _energyHorizontalLock) return true;
            foreach (HudPart part in _parts) {
                if (part.Hidden || part.Visibility != Vis.Always ||
                    PartNeedsTransform(part)) return true;
            }
            return !SettingsController.EmotesEnabled;
        }
        /// <summary>
        /// False when no instance exists; otherwise true only while the editor, the entry warning
        /// or the meter is active.
        /// </summary>
        internal static bool NeedsGui {
            get { return instance != null && (instance._open || instance.experimentalEntryWarning ||
                instance.ringActive); }
        }
        /// <summary>
        /// Throttles searches for unbound parts. Scanning is always allowed with the editor or the
        /// warning open. In a battle, once unbound parts are seen, scans run freely for 30 seconds,
        /// then every 10 seconds up to 180 seconds, and then stop.
        /// </summary>
        private bool HudScanAllowed() {
            if (_open || experimentalEntryWarning) return true;
            SingleModeGame game = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            if (game == null) return false;
            // A new battle resets the timer, the slow-scan schedule and the link count.
            if (game != scanBattle) { scanBattle = game; scanStart = -1f; nextSlowScan = 0f; scanLinked = 0; }
            int linked = 0, pending = 0;
            // The meter and Stop parts are left out of the count, since this file draws the meter
            // itself and creates Stop.
            foreach (HudPart part in _parts) if (part.Id != "CircularEnergy" && part.Id != "Stop") {
                if (IsStillBound(part)) linked++; else pending++;
            }
            // If a part has lost its binding since the last call, the 30-second free window starts
            // over.
            if (linked < scanLinked) { scanStart = -1f; nextSlowScan = 0f; }
            scanLinked = linked;
            // No scan happens when every counted part is bound, or while
            // Loading.IsVisibleCachedGameObject is true.
            if (pending == 0 || Loading.IsVisibleCachedGameObject) return false;
            float now = Time.unscaledTime;
            if (scanStart < 0f) scanStart = now;
            if (now - scanStart <= 30f) return true;
            // Example: at 45 seconds a scan is allowed and the next one waits until 55; after 180
            // seconds none run until a binding is lost or the battle changes.
            if (now - scanStart > 180f || now < nextSlowScan) return false;
            nextSlowScan = now + 10f;
            return true;
        }
        /// <summary>
        /// Rebinds the CardTrayGroup part to the player's SelectCardGroup and SkillBtnGroup
        /// transforms when its binding has gone stale. It runs at most every 2 unscaled seconds and
        /// not while _captureNameButton is set.
        /// </summary>
        private void LinkTrayForStop() {
            if (_captureNameButton) return;
            if (Time.unscaledTime < _nextLookup) return;
            _nextLookup = Time.unscaledTime + 2f;
            HudPart part = FindPart("CardTrayGroup");
            if (part == null || IsStillBound(part)) return;
            // A stale group may have meaningful attribute overrides; restore them before
            // replacing/rebinding, then rebind exactly the original logical tray.
            if (part.Nodes.Count > 0) {
                Restore(part);
                // The path is cleared along with the nodes, so the part binds afresh from the two
                // transforms below.
                part.Nodes.Clear(); part.Target = null; part.HasLiveBounds = false; part.Path = "";
            }
            SingleModeGame game = MainSystem.ui != null ? MainSystem.ui.current as SingleModeGame : null;
            if (game == null) return;
            SelectCardSystem select = game.GetSelectCardSystem(UnitManager.playerEntityID);
            SkillControlSystem skills = game.GetSkillControlSystem(UnitManager.playerEntityID);
            Transform selectTransform = select != null ? select.transform : null;
            Transform skillTransform = skills != null ? skills.transform : null;
            // Both transforms must pass IsTrayGroup before BindPart is tried, and the status is
            // set only if binding succeeds.
            if (IsTrayGroup(selectTransform, "SelectCardGroup") &&
                IsTrayGroup(skillTransform, "SkillBtnGroup") &&
                BindPart(part, new[] { selectTransform, skillTransform })) {
                part.RuntimeStatus = "Found; movement not yet verified";
            }
        }
        /// <summary>
        /// Accepts a transform only if it is active in the hierarchy, in a valid scene, has the
        /// expected name, sits under a root named "UI Root" and has a CardGroupContainer ancestor.
        /// </summary>
        private static bool IsTrayGroup(Transform t, string name) {
            if (t == null || !t.gameObject.activeInHierarchy || !t.gameObject.scene.IsValid() ||
                t.name != name || t.root.name != "UI Root") return false;
            for (Transform p = t.parent; p != null; p = p.parent)
                if (p.name == "CardGroupContainer") return true;
            return false;
        }
        /// <summary>
        /// Turns off all input on an enabled UICamera. Its original flags and event mask are stored
        /// in nativeInputStates only the first time that camera is seen, so repeated calls keep the
        /// earliest recorded state instead of the already-disabled one.
        /// </summary>
        private void ShieldNativeCamera(UICamera input) {
            if (input == null || !input.enabled) return;
            if (!nativeInputStates.ContainsKey(input)) {
                nativeInputStates[input] = new NativeInputState {
                    Mouse = input.useMouse, Touch = input.useTouch,
                    Keyboard = input.useKeyboard, Controller = input.useController,
                    Mask = (int)input.eventReceiverMask
                };
            }
            input.useMouse = input.useTouch = input.useKeyboard = input.useController = false;
            // A zero mask makes the camera's event checks match no layer.
            input.eventReceiverMask = 0;
        }
    }
}
