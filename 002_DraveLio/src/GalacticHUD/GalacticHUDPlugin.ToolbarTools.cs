/*
 * Builds and draws the toolbar art for the HUD editor's concept controller, and runs its tools,
 * menu actions and camera and zoom lock settings. LoadConceptStates builds each state texture once
 * from regions of a shared skin, pasting in icon variants and a camera glyph. MakeDisabledArt
 * makes a greyed copy of each state, masked to its button shape. The skin pixel buffer is cleared
 * afterwards, so the builders only work inside that call. The draw methods choose art from
 * autoZoom, desiredZoom, autoCamera and lockedCamera, which UseConceptTool cycles and saves to
 * config. ApplyControlStates then pushes those flags onto the active follow camera and minimap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Crops one toolbar state from the skin: the zoom region when zoom is true, otherwise the
        /// camera region. Parts of it are replaced with the variant icon, and a glyph disc is drawn
        /// on the camera state. Its disabled copy is stored at conceptDisabledStates[index], so
        /// index must be inside that 7-slot array.
        /// </summary>
        Texture2D BuildConceptState(Texture2D variant, bool zoom, bool unlocked, int index)
        {
            Rect source = conceptStateRects[zoom ? 0 : 1];
            Rect tool = conceptButtons[zoom ? 3 : 4];
            var width = (int)source.width;
            var height = (int)source.height;
            Texture2D art = new Texture2D(width, height, TextureFormat.RGBA32, false);
            var output = new Color32[width * height];
            Color32[] pixels = variant.GetPixels32();
            // These points and rects use skin pixel coordinates with y growing downward, the same
            // space as localX and localY.
            Vector2 iconCenter = zoom ? new Vector2(834f, 130f) : new Vector2(1031f, 129f);
            // The caption strip spans the tool's button inset by 10 px on each side, from y 184 to
            // 220.
            var shown = new Rect(tool.x + 10f, 184f, tool.width - 20f, 36f);
            Rect cameraType = zoom ? new Rect(884f, 66f, 27f, 30f) : new Rect(1085f, 66f, 27f, 30f);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int localX = (int)source.x + x;
                    int localY = (int)source.y + y;
                    // Skin pixels are stored bottom row first, so the top-down localY is flipped
                    // to find the row.
                    Color32 back = conceptSkinPixels[(conceptSkin.height - 1 - localY) * conceptSkin.width + localX];
                    Color32 color = back;
                    var concept = new Vector2(localX, localY);
                    // A pixel takes the variant's art if it falls in the 43 px icon disc (zoom art
                    // only), in the caption strip (skipped for the fixed camera state, index 6),
                    // or in the camera-type box when unlocked.
                    if ((zoom && (concept - iconCenter).sqrMagnitude < 43f * 43f) ||
                        (shown.Contains(concept) && (zoom || index != 6)) ||
                        (unlocked && cameraType.Contains(concept)))
                    {
                        // Scales skin coordinates into the variant's size, so variants of any
                        // resolution line up. With a variant half the skin's width, localX 834
                        // maps to u 417. The clamp keeps edge rounding inside the array.
                        var u = Mathf.Clamp(Mathf.RoundToInt(localX * variant.width / (float)conceptSkin.width), 0, variant.width - 1);
                        var v = Mathf.Clamp(Mathf.RoundToInt(localY * variant.height / (float)conceptSkin.height), 0, variant.height - 1);
                        color = pixels[(variant.height - 1 - v) * variant.width + u];
                        // Keeps the skin's alpha so the pasted art takes the skin's outline.
                        color.a = back.a;
                    }
                    // Camera art gets its own 40 px disc, which overwrites any variant art inside
                    // it.
                    if (!zoom && (concept - iconCenter).sqrMagnitude < 40f * 40f)
                    {
                        // Shades the disc from top to bottom. At 40 px above the centre the
                        // fraction is 0, so fill is 0.11. At 40 px below it is 1, so fill is
                        // 0.025.
                        float fill = Mathf.Lerp(0.11f, 0.025f, Mathf.Clamp01((localY - iconCenter.y + 40f) / 80f));
                        Color discColor = new Color(fill, fill, fill, back.a / 255f);
                        // The glyph texture holds two glyphs side by side in 142 px, each about 71
                        // px wide. Mode 0 is the left one, and the fixed camera state (index 6)
                        // uses the right one.
                        int cameraMode = index == 6 ? 1 : 0;
                        // Across the disc's ±40 px, gx runs from about 0.035 to 0.965. At the
                        // centre (gx 0.5), the sample u is 35.5/142 = 0.25 in mode 0 and 106.5/142
                        // = 0.75 in mode 1.
                        float gx = Mathf.Clamp01((localX - iconCenter.x) / 86f + 0.5f);
                        float gy = Mathf.Clamp01(0.5f - (localY - iconCenter.y) / 86f);
                        Color glyph = nativeCameraGlyphs.GetPixelBilinear((cameraMode * 71f + gx * 70f + .5f) / 142f, gy);
                        // The glyph's own alpha blends it over the shaded disc, while the disc
                        // keeps the skin's alpha.
                        discColor = Color.Lerp(discColor, new Color(glyph.r, glyph.g, glyph.b, discColor.a), glyph.a);
                        color = discColor;
                    }
                    // Writes the row bottom first again, matching the layout SetPixels32 expects.
                    output[(height - 1 - y) * width + x] = color;
                }
            }
            // Built from the finished buffer before upload. MakeDisabledArt writes a new array, so
            // output is left untouched.
            conceptDisabledStates[index] = MakeDisabledArt(output, width, height, source);
            art.SetPixels32(output);
            // Uploads without mipmaps and drops the CPU-side copy, so these textures cannot be
            // read back afterwards.
            art.Apply(false, true);
            art.filterMode = FilterMode.Bilinear;
            art.wrapMode = TextureWrapMode.Clamp;
            art.hideFlags = HideFlags.HideAndDontSave;
            return art;
        }
        void LoadConceptStates()
        {
            // Runs only once; a built array short-circuits every later call from the draw methods.
            if (conceptStateArt != null) { return; }
            LoadConceptSkin();
            nativeCameraGlyphs = LoadConceptStateSource("native-camera-glyphs.png", "NativeCameraGlyphs");
            Texture2D lockedIcon = LoadConceptStateSource("toggle-locked.png", "ToggleLocked");
            Texture2D unlockedIcon = LoadConceptStateSource("toggle-unlocked.png", "ToggleUnlocked");
            Texture2D showIcon = LoadConceptStateSource("toggle-show.png", "ToggleShow");
            // Slots match conceptStateArt. The builders fill slots 0–4 and 6 as they run.
            conceptDisabledStates = new Texture2D[7];
            try
            {
                // Order sets the index every caller uses: 0 zoom in, 1 auto free camera, 2 zoom
                // unlocked, 3 camera unlocked, 4 show, 5 transparent, 6 fixed camera.
                conceptStateArt = new Texture2D[] {
                    BuildConceptState(lockedIcon, true, false, 0),
                    BuildConceptState(lockedIcon, false, false, 1),
                    BuildConceptState(unlockedIcon, true, true, 2),
                    BuildConceptState(unlockedIcon, false, true, 3),
                    BuildConceptShow(showIcon),
                    BuildConceptTransparent(),
                    BuildConceptState(lockedIcon, false, false, 6)
                };
            }
            finally
            {
                // Runs even if a build throws. It frees the temporary icon textures and releases
                // the skin buffer, which the build methods read.
                UnityEngine.Object.Destroy(lockedIcon);
                UnityEngine.Object.Destroy(unlockedIcon);
                UnityEngine.Object.Destroy(showIcon);
                conceptSkinPixels = null;
            }
        }
        /// <summary>
        /// Maps a tool index to where its art is drawn. Tool 2 uses the show area, 3 the zoom state
        /// area and 4 the camera state area; the rest use their own button rect.
        /// </summary>
        static Rect ConceptToolArtRect(int index)
        {
            if (index == 2) { return conceptShowRect; }
            if (index == 3) { return conceptStateRects[0]; }
            return index == 4 ? conceptStateRects[1] : conceptButtons[index];
        }
        /// <summary>
        /// Tests a point against a rectangle with rounded corners. The point is clamped into the
        /// rect shrunk by radius, and the distance to that clamped point must be within radius.
        /// With rect (0,0,100,50) and radius 13, point (2,2) clamps to (13,13), and 242 &gt; 169
        /// puts it outside. Point (50,2) clamps to (50,13), and 121 ≤ 169 puts it inside.
        /// </summary>
        static bool RoundedConceptButton(Vector2 point, Rect rect, float radius)
        {
            if (!rect.Contains(point)) { return false; }
            float clampedX = Mathf.Clamp(point.x, rect.xMin + radius, rect.xMax - radius);
            float clampedY = Mathf.Clamp(point.y, rect.yMin + radius, rect.yMax - radius);
            return (point - new Vector2(clampedX, clampedY)).sqrMagnitude <= radius * radius;
        }
        /// <summary>
        /// Makes a greyed copy of a state texture whose pixels are ordered bottom row first. region
        /// must equal one of the tool art rects for the button mask to fit.
        /// </summary>
        static Texture2D MakeDisabledArt(Color32[] pixels, int width, int height, Rect region)
        {
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            var output = new Color32[pixels.Length];
            for (int index = 0; index < pixels.Length; index++)
            {
                Color32 value = pixels[index];
                // Uses luminance weights, then darkens to 53%. White (255,255,255) becomes gray
                // 135.
                byte gray = (byte)((value.r * 0.2126f + value.g * 0.7152f + value.b * 0.0722f) * 0.53f);
                float localX = region.x + index % width;
                // Undoes the bottom-first row order: index / width counts rows from the bottom.
                float localY = region.y + height - 1f - index / width;
                Rect buttonRect = conceptButtons[0];
                // Finds the button whose art rect equals region. If none match, conceptButtons[0]
                // stays, and if several match, the last one wins.
                for (int tool = 0; tool < 7; tool++)
                {
                    if (ConceptToolArtRect(tool) == region) { buttonRect = conceptButtons[tool]; }
                }
                bool visible = RoundedConceptButton(
                    new Vector2(localX, localY), buttonRect, 13f);
                // The two toggle state areas also keep a chamfered box around their camera-type or
                // mode marker visible.
                if (region == conceptStateRects[0])
                    visible |= ChamferContains(localX, localY, new Rect(872f, 55, 51f, 57f), 13f);
                if (region == conceptStateRects[1])
                    visible |= ChamferContains(localX, localY, new Rect(1076f, 55, 51f, 57f), 13f);
                // Pixels outside the button shape become fully transparent, and those inside keep
                // their original alpha.
                output[index] = new Color32(gray, gray, gray, visible ? value.a : (byte)0);
            }
            texture.SetPixels32(output);
            texture.Apply(false, true);
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.hideFlags = HideFlags.HideAndDontSave;
            return texture;
        }
        /// <summary>
        /// Builds the "show" state the same way as BuildConceptState, from the show area of the
        /// skin. Variant art fills a 43 px disc around (654,130) and the motif strip beneath it.
        /// </summary>
        Texture2D BuildConceptShow(Texture2D variant)
        {
            Rect s = conceptShowRect;
            int w = (int)s.width, h = (int)s.height;
            var output = new Color32[w * h];
            Color32[] pixels = variant.GetPixels32();
            var motif = new Rect(584f, 184f, 142f, 36f);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int lx = (int)s.x + x, ly = (int)s.y + y;
                    Color32 back = conceptSkinPixels[(conceptSkin.height - 1 - ly) * conceptSkin.width + lx];
                    Color32 c = back;
                    var p = new Vector2(lx, ly);
                    if ((p - new Vector2(654f, 130f)).sqrMagnitude < 43f * 43f || motif.Contains(p))
                    {
                        int u = Mathf.Clamp(Mathf.RoundToInt(lx * variant.width / (float)conceptSkin.width), 0, variant.width - 1);
                        int v = Mathf.Clamp(Mathf.RoundToInt(ly * variant.height / (float)conceptSkin.height), 0, variant.height - 1);
                        c = pixels[(variant.height - 1 - v) * variant.width + u];
                        c.a = back.a;
                    }
                    output[(h - 1 - y) * w + x] = c;
                }
            // Stores an independent copy of the finished pixels, since the texture below is made
            // unreadable and output is reused.
            conceptShowPixels = (Color32[])output.Clone();
            conceptDisabledStates[4] = MakeDisabledArt(output, w, h, s);
            var art = new Texture2D(w, h, TextureFormat.RGBA32, false);
            art.SetPixels32(output);
            art.Apply(false, true);
            art.filterMode = FilterMode.Bilinear;
            art.wrapMode = TextureWrapMode.Clamp;
            art.hideFlags = HideFlags.HideAndDontSave;
            return art;
        }
        /// <summary>
        /// Draws the greyed art for a tool. The state tools 2, 3 and 4 follow the current
        /// visibility, zoom and camera flags, so the disabled art matches what the enabled art
        /// would show.
        /// </summary>
        void DrawConceptDisabledTool(int index)
        {
            LoadConceptStates();
            Texture2D art = conceptDisabledTools[index];
            if (index == 2 && !SelectionHidden)
            {
                art = conceptDisabledStates[Selected.Visibility == Vis.Faded ? 5 : 4];
            }
            if (index == 3)
            {
                // With auto zoom on and desiredZoom 1 or 2, the art stays conceptDisabledTools[3].
                if (!autoZoom) { art = conceptDisabledStates[2]; }
                else if (desiredZoom == 0) { art = conceptDisabledStates[0]; }
            }
            if (index == 4) { art = conceptDisabledStates[CameraConceptStateIndex(autoCamera, lockedCamera)]; }
            GUI.DrawTexture(ConceptToolArtRect(index), art);
            if (index == 2 && !SelectionHidden && Selected.Visibility == Vis.Faded) { ConceptStateCaption(conceptButtons[2], "TRANSPARENT"); }
        }
        /// <summary>
        /// Callers pass (autoCamera, lockedCamera). Auto on with lockedCamera gives 6 (fixed), auto
        /// on without it gives 1, and auto off gives 3 (unlocked).
        /// </summary>
        static int CameraConceptStateIndex(bool locked, bool fixedCamera)
        {
            if (locked) { return fixedCamera ? 6 : 1; }
            return 3;
        }
        /// <summary>
        /// Overlays state art onto the enabled toolbar. The zoom area is only drawn for unlocked or
        /// zoom-in, and the other zoom modes leave the base skin showing.
        /// </summary>
        void DrawConceptToggleStates()
        {
            LoadConceptStates();
            if (!autoZoom) { GUI.DrawTexture(conceptStateRects[0], conceptStateArt[2]); }
            else if (desiredZoom == 0) { GUI.DrawTexture(conceptStateRects[0], conceptStateArt[0]); }
            GUI.DrawTexture(conceptStateRects[1], conceptStateArt[CameraConceptStateIndex(autoCamera, lockedCamera)]);
        }
        /// <summary>
        /// Picks the controller's top-left origin. It tries a centred position, then positions
        /// shifted up and down, and keeps the one with the least overlap with the occupied rects.
        /// </summary>
        static Vector2 ChooseConceptOrigin(Rect safe, float scale, List<Rect> occupied)
        {
            // Centres a 1670×376 layout in safe, then raises it by 37 units; every size is
            // multiplied by scale.
            var native = new Vector2(safe.x + (safe.width - 1670f * scale) * .5f,
                safe.y + (safe.height - 376f * scale) * .5f - 37f * scale);
            var best = native;
            float bestScore = float.PositiveInfinity;
            for (int i = 0; i <= 14; i++)
            {
                // Tries 15 offsets, in steps of 4% of safe height, alternating down and up: i 1
                // gives +1 step, 2 gives −1, 3 gives +2, up to 14 at −7. With a 1000 px safe
                // height a step is 40 px, so i 3 tries +80.
                float gap = i == 0 ? 0f : ((i + 1) / 2) * (i % 2 == 1 ? 1 : -1) * safe.height * .04f;
                // The clamp keeps the 413-unit-tall footprint inside safe vertically, so far
                // offsets can collapse onto the same spot.
                var origin = new Vector2(native.x, Mathf.Clamp(native.y + gap, safe.y - 37f * scale, safe.yMax - 413f * scale));
                float overlap = 0f;
                // These three rects are the controller's solid parts. Overlap is counted only
                // against them, not its whole bounding box.
                foreach (var candidate in new[] {
                     new Rect(origin.x + 170f * scale, origin.y + 37f * scale, 1334f * scale, 219f * scale),
                     new Rect(origin.x + 180f * scale, origin.y + 277f * scale, 880f * scale, 136f * scale),
                     new Rect(origin.x + 1089f * scale, origin.y + 290f * scale, 411f * scale, 96f * scale) })
                    foreach (var rect in occupied)
                        if (candidate.Overlaps(rect)) {
                            overlap += Mathf.Max(0f, Mathf.Min(candidate.xMax, rect.xMax) - Mathf.Max(candidate.xMin, rect.xMin)) *
                                       Mathf.Max(0f, Mathf.Min(candidate.yMax, rect.yMax) - Mathf.Max(candidate.yMin, rect.yMin));
                        }
                // Each square pixel of overlap costs 1000, which outweighs any shift when safe
                // height is under about 3570 px (max shift 0.28 × height). Strict < keeps the
                // earliest, smaller offset on ties.
                float score = overlap * 1000f + Mathf.Abs(origin.y - native.y);
                if (score < bestScore) { bestScore = score; best = origin; }
            }
            return best;
        }
        /// <summary>
        /// Positions the controller and caches the result for the current screen size. Cached
        /// placement is reused until the screen width or height changes.
        /// </summary>
        void PositionConceptController(Rect safe, float scale)
        {
            if (UsesLocalHudTestDefaults) { return; }
            // Re-anchor only for a newly visible HUD or a changed native viewport.
            if (conceptPositioned && conceptPlacementWidth == Screen.width &&
                conceptPlacementHeight == Screen.height) { conceptOrigin = conceptPlacedOrigin; return; }
            var occupied = new List<Rect>();
            foreach (var part in _parts)
            {
                // Parts without nodes, or whose bounds cannot be measured, are not treated as
                // obstacles.
                if (part.Nodes.Count > 0 && PrecisePartBounds(part, out Rect actual))
                    occupied.Add(actual);
            }
            // Flips safe's y from bottom-origin to top-origin so it matches the GUI coordinates of
            // the part bounds.
            conceptOrigin = ChooseConceptOrigin(new Rect(safe.x, Screen.height - safe.yMax, safe.width, safe.height), scale, occupied);
            // The placement is cached only when some part was measured. Otherwise it is recomputed
            // on the next call, once parts exist.
            if (occupied.Count > 0)
            {
                conceptPlacedOrigin = conceptOrigin;
                conceptPlacementWidth = Screen.width;
                conceptPlacementHeight = Screen.height;
                conceptPositioned = true;
            }
        }
        void UseConceptTool(int index)
        {
            // Availability is only checked once parts exist. With no parts every tool runs.
            if (_parts.Count > 0 && !CanUseConceptTool(index)) { return; }
            // Save (5) and exit (6) skip the click sound.
            if (_open && index != 5 && index != 6) { GalacticDisplay.SettingsTheme.Click(false); }
            if (index == 0) { defaultConfirmation = true; conceptMenuOpen = false; SetConceptTip("DEFAULT", "Restore the original HUD after confirmation."); }
            else if (index == 1) { RotateSelection(); SetConceptTip("ROTATE", "Cycle horizontal / vertical layout."); }
            else if (index == 2) { HideSelection(); SetConceptTip(Selected.Hidden ? "HIDE" : (Selected.Visibility == Vis.Faded ? "TRANSPARENT" : "SHOW"), Selected.Hidden ? "Hidden and non-interactive. Select Show to restore." : (Selected.Visibility == Vis.Faded ? "This HUD item is semi-transparent in battle." : "This HUD item is fully visible in battle.")); }
            else if (index == 3)
            {
                var zoom = FindPart("MinimapZoom");
                // When the zoom button is hidden, the tool forces auto zoom with mode 1. Otherwise
                // it cycles unlocked → zoom in (0) → zoom out (1) → unlocked. An auto mode of 2
                // also goes to unlocked.
                if (zoom != null && zoom.Hidden) { autoZoom = true; desiredZoom = 1; }
                else if (!autoZoom) { autoZoom = true; desiredZoom = 0; }
                else if (desiredZoom == 0) { desiredZoom = 1; }
                else { autoZoom = false; }
                // Saved before applying, so the config and the live camera agree.
                autoZoomConfig.Value = autoZoom; zoomModeConfig.Value = desiredZoom;
                ApplyControlStates();
                SetConceptTip(!autoZoom ? "ZOOM UNLOCKED" : (desiredZoom == 1 ? "ZOOM OUT" : "ZOOM IN"),
                    autoZoom ? "Keep this zoom state locked." : "Use the HUD zoom button normally.");
            }
            else if (index == 4)
            {
                var camera = FindPart("Command");
                // When the camera button is hidden, the tool only flips lockedCamera. Otherwise it
                // cycles unlocked → fixed → free → unlocked.
                if (camera != null && camera.Hidden)
                {
                    SetPicturedCamera(!lockedCamera);
                }
                else if (!autoCamera) { SetPicturedCamera(true); }
                else if (lockedCamera) { SetPicturedCamera(false); }
                else { autoCamera = false; autoCameraConfig.Value = false; ApplyControlStates(); }
                SetConceptTip(!autoCamera ? "CAMERA UNLOCKED" : (lockedCamera ? "FIXED CAMERA" : "FREE CAMERA"),
                    !autoCamera ? "Use the HUD camera button normally." : (lockedCamera ? "Keep the camera following your leader." : "Keep the camera free to pan."));
            }
            else if (index == 5) { SetConceptTip("SAVE", "Save the layout and return to the pause menu."); RequestExperimentalExit(true); }
            else if (index == 6) { RequestExperimentalExit(false); }
        }
        /// <summary>
        /// Labels for the item menu. Each position is the index ExecuteConceptAction handles, so
        /// the two must be edited in step (31 entries, 0–30).
        /// </summary>
        string[] ConceptMenuActions()
        {
            return new[] { "Circular energy", "Level energy bar", "Group / free piece", "Keep proportions",
                "Detach backing", "Tighter rows", "Wider rows", "Snap left", "Snap right",
                "Snap top", "Snap bottom", "Center X", "Center Y", "Smaller", "Larger",
                "Reset selected", "Exact values", "Save named layout", "Load named layout",
                "Previous layout", "Next layout", "Refresh layouts", "Preview late items",
                "Reconnect HUD", "Calibrate / export", "Export diagnostics", "Select tray pieces",
                "Select HUD groups", "Minimap angle -", "Minimap angle +", "Reset minimap angle" };
        }
        /// <summary>
        /// Runs one item-menu action by its label index. Actions that need a tray group, a child or
        /// the minimap do nothing when the selection does not fit.
        /// </summary>
        void ExecuteConceptAction(int index)
        {
            if (!CanUseConceptAction(index)) { return; }
            TrayChild child = SelectedChild; bool group = Selected.Id == "CardTrayGroup";
            // The menu closes before acting; Exact values (16) reopens it to show the numeric
            // panel.
            conceptMenuOpen = false;
            SetConceptTip("ITEM ACTION", ConceptMenuActions()[index]);
            // Turning circular energy on also clears the horizontal energy lock, and both changes
            // are saved.
            if (index == 0 && group) { circularEnergy = !circularEnergy; circularEnergySetting.Value = circularEnergy; if (circularEnergy) { _energyHorizontalLock = false; _energyHorizontalLockSetting.Value = false; } }
            else if (index == 1 && group) { _energyHorizontalLock = !_energyHorizontalLock; _energyHorizontalLockSetting.Value = _energyHorizontalLock; }
            else if (index == 2 && child != null) UnlockChild();
            else if (index == 3) independentResize = !independentResize;
            else if (index == 4 && child != null && child.Key == "Backdrop") child.Detached = !child.Detached;
            else if (index == 5) ChangeSpacing(-.025f);
            else if (index == 6) ChangeSpacing(.025f);
            else if (index >= 7 && index <= 12) SnapSelection(index - 7);
            else if (index == 13) ScaleLiveSelection(-.05f);
            else if (index == 14) ScaleLiveSelection(.05f);
            else if (index == 15) ResetIntegratedSelected();
            else if (index == 16) { conceptMenuOpen = true; if (child != null) SyncTrayInputs(child); else EnsureNumericFields(); }
            else if (index == 17) { if (string.IsNullOrEmpty(_presetName)) _presetName = "HUD " + DateTime.Now.ToString("yyyy-MM-dd HH-mm"); SavePreset(); SetConceptTip("SAVE LAYOUT", _message); }
            else if (index == 18) { LoadPreset(); SetConceptTip("LOAD LAYOUT", _message); }
            else if (index == 19) { if (_presetFiles.Count > 0) _presetIndex = (_presetIndex + _presetFiles.Count - 1) % _presetFiles.Count; SetConceptTip("LAYOUT", _presetFiles.Count > 0 ? System.IO.Path.GetFileNameWithoutExtension(_presetFiles[_presetIndex]) : "No saved layouts."); }
            else if (index == 20) { if (_presetFiles.Count > 0) _presetIndex = (_presetIndex + 1) % _presetFiles.Count; SetConceptTip("LAYOUT", _presetFiles.Count > 0 ? System.IO.Path.GetFileNameWithoutExtension(_presetFiles[_presetIndex]) : "No saved layouts."); }
            else if (index == 21) RefreshPresets();
            else if (index == 22) previewLate = !previewLate;
            else if (index == 23) ConnectKnownBattleHud(false, true);
            else if (index == 24) RecalibrateAndReport();
            else if (index == 25) ExportExactUiResearch();
            else if (index == 26) { childrenList = true; SelectChild(0); }
            else if (index == 27) { childrenList = false; SelectPart(_parts.IndexOf(FindPart("CardTrayGroup"))); }
            else if (index == 28 && Selected.Id == "Minimap") _minimapAngleTrim = Mathf.Max(-180f, _minimapAngleTrim - 1f);
            else if (index == 29 && Selected.Id == "Minimap") _minimapAngleTrim = Mathf.Min(180f, _minimapAngleTrim + 1f);
            else if (index == 30 && Selected.Id == "Minimap") _minimapAngleTrim = 0f;
        }
        /// <summary>
        /// Draws the exact-value panel for the selected tray child, or for the selected part when
        /// no child is selected.
        /// </summary>
        void DrawConceptValues()
        {
            TrayChild child = SelectedChild;
            StableHudLabel(new Rect(18, 72, 470, 35), "X px                  Y px", ConceptText(24, TextAnchor.MiddleLeft));
            if (child != null)
            {
                child.TypedX = GUI.TextField(new Rect(18, 112, 226, 50), child.TypedX, 12);
                child.TypedY = GUI.TextField(new Rect(260, 112, 230, 50), child.TypedY, 12);
                StableHudLabel(new Rect(18, 180, 470, 35), "Width %             Height %", ConceptText(24, TextAnchor.MiddleLeft));
                child.TypedSX = GUI.TextField(new Rect(18, 220, 226, 50), child.TypedSX, 8);
                child.TypedSY = GUI.TextField(new Rect(260, 220, 230, 50), child.TypedSY, 8);
                // Values apply only to an unlocked child whose fields all parse, with both scales
                // from 30% to 300%. Otherwise nothing changes and the panel stays open.
                if (Action(new Rect(18, 294, 472, 54), "Apply values", false))
                {
                    int x, y; float sx, sy; var culture = CultureInfo.InvariantCulture;
                    if (child.Unlocked && int.TryParse(child.TypedX, out x) && int.TryParse(child.TypedY, out y) &&
                        float.TryParse(child.TypedSX, NumberStyles.Float, culture, out sx) &&
                        float.TryParse(child.TypedSY, NumberStyles.Float, culture, out sy) &&
                        sx >= 30 && sx <= 300 && sy >= 30 && sy <= 300)
                    {
                        // Pixels are stored as a fraction of the screen, clamped to ±1. On a 1920
                        // px wide screen, X 960 becomes 0.5. A scale of 150 becomes 1.5.
                        child.X = Mathf.Clamp(x / (float)Screen.width, -1, 1);
                        child.Y = Mathf.Clamp(y / (float)Screen.height, -1, 1);
                        child.ScaleX = sx * .01f; child.ScaleY = sy * .01f;
                        // Rewrites the typed fields from the stored values.
                        SyncTrayInputs(child);
                        if (child.Key == "Ability") SyncLooseAbilityFromChild(child);
                        conceptMenuOpen = false;
                    }
                }
            }
            else
            {
                EnsureNumericFields();
                _typedX = GUI.TextField(new Rect(18, 112, 226, 50), _typedX, 12);
                _typedY = GUI.TextField(new Rect(260, 112, 230, 50), _typedY, 12);
                StableHudLabel(new Rect(18, 180, 470, 35), "Scale %", ConceptText(24, TextAnchor.MiddleLeft));
                _typedSize = GUI.TextField(new Rect(18, 220, 472, 50), _typedSize, 8);
                if (Action(new Rect(18, 294, 472, 54), "Apply values", false)) { ApplyNumericFields(Selected); conceptMenuOpen = false; }
            }
        }
        void FinishConceptDrag()
        {
            // Only the drag kinds 1 and 2 on an editable selection are pulled back. The selection
            // is nudged by the difference between its rect and that rect clamped into the viewport
            // with an 18-unit scaled margin.
            if ((pointerKind != 1 && pointerKind != 2) || !Editable) return;
            Rect r = SelectionRect(), safe = ClampHudRect(r, HudEditViewport(), 18f * EditorScale());
            Nudge(safe.x - r.x, safe.y - r.y);
        }
        /// <summary>
        /// Both report false when no plugin instance exists.
        /// </summary>
        public static bool CameraStateLocked { get { return instance != null && instance.autoCamera; } }
        public static bool ZoomStateLocked { get { return instance != null && instance.autoZoom; } }
        /// <summary>
        /// Binds the four persisted camera and zoom settings, then loads them into the working
        /// fields.
        /// </summary>
        void InitControlSettings()
        {
            autoCameraConfig = Config.Bind("Command", "AutoSetAndLock", false,
                "Keep the chosen gameplay camera-lock state, including when its HUD button is hidden.");
            lockedCameraConfig = Config.Bind("Command", "CameraLocked", true,
                "Follow the leader when auto-set is enabled.");
            autoZoomConfig = Config.Bind("MinimapZoom", "AutoSetAndLock", false,
                "Keep the selected gameplay zoom state, including when its HUD button is hidden.");
            zoomModeConfig = Config.Bind("MinimapZoom", "ZoomMode", 0,
                "0 close, 1 wide, 2 full map.");
            ReadControlSettings();
        }
        void ReadControlSettings()
        {
            autoCamera = autoCameraConfig.Value;
            lockedCamera = lockedCameraConfig.Value;
            autoZoom = autoZoomConfig.Value;
            // An out-of-range saved zoom mode is clamped to 0–2.
            desiredZoom = Mathf.Clamp(zoomModeConfig.Value, 0, 2);
        }
        /// <summary>
        /// Returns the minimap component on the Minimap part's target, or null when the part or
        /// target is missing.
        /// </summary>
        MinimapHandler ControlMap()
        {
            HudPart target = FindPart("Minimap");
            return target != null && target.Target != null ? target.Target.GetComponent<MinimapHandler>() : null;
        }
        void CaptureControlStates()
        {
            FollowCamera camera = FollowCamera.Active;
            // Saves the active camera's follow and zoom state. havePriorCamera records whether
            // there was anything to save.
            havePriorCamera = camera != null; if (havePriorCamera) { priorFollow = camera.IsFollowTarget(); priorZoom = (int)camera.ZoomMode; }
        }
        void RestoreControlStates()
        {
            FollowCamera camera = FollowCamera.Active;
            // Restores at most once per capture, since the flag is cleared at the end.
            if (!havePriorCamera || camera == null) return;
            if (camera.IsFollowTarget() != priorFollow)
            {
                camera.ChangeFollowState();
                // Going through the minimap keeps its button icons in step with the camera. The
                // camera is set directly only when no minimap is found.
                MinimapHandler map = ControlMap(); if (map != null) map.SyncFollowCameraIconImg();
            }
            if ((int)camera.ZoomMode != priorZoom)
            {
                MinimapHandler map = ControlMap();
                if (map != null) map.SetZoomMode((FollowCamera.eMode)priorZoom);
                else camera.SetZoomMode((FollowCamera.eMode)priorZoom);
            }
            havePriorCamera = false;
        }
        /// <summary>
        /// Pushes the lock flags onto the live camera and minimap. It does nothing without both, or
        /// while the camera's event zoom lock is set.
        /// </summary>
        void ApplyControlStates()
        {
            FollowCamera camera = FollowCamera.Active;
            MinimapHandler map = ControlMap();
            if (camera == null || map == null || camera.EventCameraZoomLock) return;
            HudPart commandTarget = FindPart("Command"), zoomTarget = FindPart("MinimapZoom");
            // A hidden button cannot be pressed, so its control is forced to a locked state first.
            // The checks below then apply that state within the same call.
            if (commandTarget != null && commandTarget.Hidden && !autoCamera) LockHiddenControl(commandTarget);
            if (zoomTarget != null && zoomTarget.Hidden && (!autoZoom || desiredZoom != 1)) LockHiddenControl(zoomTarget);
            if (autoCamera && camera.IsFollowTarget() != lockedCamera)
            {
                camera.ChangeFollowState(); map.SyncFollowCameraIconImg();
            }
            if (autoZoom && (int)camera.ZoomMode != desiredZoom) map.SetZoomMode((FollowCamera.eMode)desiredZoom);
            if (autoCamera) map.SyncFollowCameraIconImg();
            if (autoZoom)
            {
                // The zoom icon sprite is read through zoomIconField and overridden to match the
                // locked mode: 0 zoom in, 1 zoom out, 2 view all.
                UISprite icon = zoomIconField != null ? zoomIconField.GetValue(map) as UISprite : null;
                if (icon != null) icon.spriteName = desiredZoom == 0 ? "Ingame_BTN_ZoomIn" : (desiredZoom == 1 ? "Ingame_BTN_ZoomOut" : "Ingame_BTN_ViewAll");
                // Remembers the overridden minimap so its icon is resynced once auto zoom is
                // turned off.
                overriddenZoomMap = map;
            }
            else if (overriddenZoomMap != null) { overriddenZoomMap.SyncZoomIcon(); overriddenZoomMap = null; }
            // Logs the passed check once per camera instance, and only after both locked states
            // actually match.
            if (checkedCamera != camera.GetInstanceID() &&
                (!autoCamera || camera.IsFollowTarget() == lockedCamera) &&
                (!autoZoom || (int)camera.ZoomMode == desiredZoom))
            {
                checkedCamera = camera.GetInstanceID();
                Logger.LogInfo("Match-start button state check passed: camera=" +
                    (autoCamera ? (lockedCamera ? "locked" : "free") : "manual") +
                    ", zoom=" + (autoZoom ? desiredZoom.ToString() : "manual"));
            }
        }
        /// <summary>
        /// Locks the control of a hidden button and saves it. A hidden camera becomes auto free
        /// camera (not following). A hidden zoom becomes auto zoom mode 1.
        /// </summary>
        void LockHiddenControl(HudPart part)
        {
            FollowCamera camera = FollowCamera.Active;
            if (part.Id == "Command")
            {
                lockedCamera = false; autoCamera = true;
                autoCameraConfig.Value = true; lockedCameraConfig.Value = lockedCamera;
                _message = "Camera button hidden; its chosen camera state is locked.";
            }
            if (part.Id == "MinimapZoom")
            {
                desiredZoom = 1; autoZoom = true;
                autoZoomConfig.Value = true; zoomModeConfig.Value = desiredZoom;
                _message = "Zoom button hidden; its chosen zoom state is locked.";
            }
        }
    }
}
