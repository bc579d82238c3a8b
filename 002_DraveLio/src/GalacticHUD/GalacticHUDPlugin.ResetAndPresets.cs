/*
 * Resets HUD element layouts, saves and loads named layout presets as tab-separated text files,
 * and copies the current edits into config entries. It also writes a diagnostic hierarchy report
 * and provides small IMGUI drawing and image-loading helpers. Edits live on HudPart objects, tray
 * children and the loose-ability, rotation and spacing fields, and SaveSettings copies all of them
 * into config entries before saving. LoadPreset parses and validates rows into temporary
 * dictionaries before assigning parts and children, then ends with SaveSettings(false). SavePreset
 * writes the same row layout and then rescans the preset directory so the new file becomes the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using System.Runtime.InteropServices;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Builds the whole report in memory and writes it in one call; any exception, including
        /// directory or write failures, is caught and logged as a warning. Sections cover part
        /// match status, card-tray objects (capped at 240), widgets near a bottom-left screen point
        /// (capped at 40), the name-button capture state, and name-like transforms (capped at 90).
        /// </summary>
        private void WriteScanReport()
        {
            try
            {
                string path = ScanReportPath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("GALACTIC HUD v0.5.8 NAMED-NGUI REPORT");
                sb.AppendLine("Unity screen: " + Screen.width + "x" + Screen.height);
                sb.AppendLine("Uses NGUI named hierarchy, not v0.3 geometric matches");
                sb.AppendLine("Connections: " + _connectionSummary);
                foreach (HudPart p in _parts) sb.AppendLine("PART " + p.Label + ": " + p.MatchStatus + " " + p.Path);
                // FindObjectsOfTypeAll also returns inactive objects and assets, so each loop
                // below filters on activeInHierarchy and a valid scene to keep live scene objects
                // only.
                Transform[] all = Resources.FindObjectsOfTypeAll<Transform>();
                sb.AppendLine("=== CARD GROUP HIERARCHY (for complete tray binding) ===");
                int cardTrayCount = 0;
                foreach (Transform t in all)
                {
                    if (t == null || !t.gameObject.activeInHierarchy || !t.gameObject.scene.IsValid()) continue;
                    Transform walk = t;
                    bool inTray = false;
                    // A transform counts as tray content when it or any ancestor is named
                    // CardGroupContainer and its root is named UI Root.
                    for (; walk != null; walk = walk.parent)
                        if (walk.name == "CardGroupContainer" && walk.root.name == "UI Root") { inTray = true; break; }
                    if (!inTray) continue;
                    sb.AppendLine(ObjectPath(t) + BoundsForNode(t));
                    // Only written objects count toward the cap; the 240th adds a marker line and
                    // ends the loop.
                    if (++cardTrayCount >= 240) { sb.AppendLine("... report capped at 240 objects"); break; }
                }
                sb.AppendLine("=== BOTTOM-LEFT NGUI BUTTON CANDIDATES (read-only) ===");
                // Target point scales with the screen: on 1920x1080 it is about (59.5, 58.2), and
                // the radius check below allows 0.13 × 1080 = 140.4 pixels.
                float targetX = Screen.width * 0.03100586f;
                float targetY = Screen.height * 0.053866204f;
                int candidateCount = 0;
                foreach (UIWidget w in Resources.FindObjectsOfTypeAll<UIWidget>())
                {
                    if (w == null || !w.gameObject.activeInHierarchy || !w.gameObject.scene.IsValid() || w.transform.root.name != "UI Root") continue;
                    Camera cam = FindUICamera(w.gameObject.layer);
                    if (cam == null) continue;
                    if (!TryGetWidgetCenter(w, cam, out Vector2 center)) continue;
                    if (Vector2.Distance(center, new Vector2(targetX, targetY)) > Mathf.Min(Screen.width, Screen.height) * 0.13f) continue;
                    sb.AppendLine(center.ToString("F1") + " " + ObjectPath(w.transform));
                    // This loop stops at 40 candidates without writing a cap marker.
                    if (++candidateCount >= 40) break;
                }

                // Exact identification result for Display Player Names.
                sb.AppendLine("=== DISPLAY PLAYER NAMES EXACT RUNTIME IDENTIFICATION ===");
                // An empty learned path prints a placeholder instead of a blank value.
                sb.AppendLine("Learned path: " + (_learnedNamePath.Length > 0 ? _learnedNamePath : "not yet captured"));
                sb.AppendLine("Capture state: " + (_captureNameButton ? "awaiting click" : "inactive"));
                sb.AppendLine("Last capture result: " + _captureResult);
                sb.AppendLine(_nameButtonDiagnostics);
                // Only the census file path is listed here; its contents are not written by this
                // method.
                sb.AppendLine("Screen-area census: " + Path.Combine(Path.Combine(Paths.ConfigPath, "GalacticHUD"), "HUD-Button-Census.txt"));
                sb.AppendLine("=== OTHER NAME / LABEL / CAMERA BUTTON CANDIDATES ===");
                int generic = 0;
                foreach (Transform t in all)
                {
                    if (t == null || !t.gameObject.activeInHierarchy || !t.gameObject.scene.IsValid() || t.root.name != "UI Root") continue;
                    string lower = t.name.ToLowerInvariant();
                    // Lowercasing first makes the substring match case-insensitive, so
                    // "PlayerName" and "NAMETAG" both qualify.
                    if (lower.IndexOf("name") < 0 && lower.IndexOf("label") < 0 &&
                        lower.IndexOf("nick") < 0 && lower.IndexOf("show") < 0) continue;
                    sb.AppendLine(ObjectPath(t) + BoundsForNode(t));
                    if (++generic >= 90) { sb.AppendLine("... report capped at 90 objects"); break; }
                }
                // WriteAllText replaces any earlier report at the same path.
                File.WriteAllText(path, sb.ToString());
                Logger.LogInfo("Galactic HUD hierarchy report saved to " + path);
            }
            catch (Exception e) { Logger.LogWarning("Cannot save scan report: " + e.Message); }
        }
        /// <summary>
        /// Resets the part at index _selected, which must be a valid index into _parts. It calls
        /// Restore, clears offsets, scale, visibility and orientation, and finishes with
        /// SaveSettings(), which also shows the draft message.
        /// </summary>
        private void ResetSelected(bool unbind)
        {
            HudPart p = _parts[_selected]; Restore(p); p.DX = p.DY = 0; p.Scale = 1f; p.Hidden = false; p.Visibility = HudVisibility.Default; p.Orientation = 0;
            // The card tray owns the loose ability, card spacing and every tray child, so
            // resetting the tray resets all of them too.
            if (p.Id == "CardTrayGroup") { _looseAbility = false; _looseAbilityX = -0.88f; _looseAbilityY = -0.02f; _looseAbilityScale = 1f; _cardVerticalSpacing = 1.08f; RestoreTrayChildren(); foreach (TrayChild c in _trayChildren) ResetTrayChild(c); }
            if (p.Id == "Score") _scoreVerticalSpacing = 1f;
            if (p.Id == "Minimap") _minimapAngleTrim = 0f;
            // Horizontal slots return to zero offset; the vertical slots below become target
            // points minus the part's center, e.g. Score with CenterX 0.5 gets VerticalX 0.92 −
            // 0.5 = 0.42.
            p.HorizontalX.Value = 0f; p.HorizontalY.Value = 0f; p.HorizontalScale.Value = 1f;
            // Restore this element's own vertical default.
            p.VerticalX.Value = (p.Id == "Score" ? 0.92f : 0.085f) - p.CenterX; p.VerticalY.Value = (p.Id == "Score" ? 0.47f : 0.52f) - p.CenterY; p.VerticalScale.Value = 1f;
            // Unbinding empties nodes, target and path so the next refresh has to match the part
            // again; for QuickCommand it also clears the learned name-button path in memory and in
            // config.
            if (unbind) { p.Nodes.Clear(); p.Target = null; p.Path = ""; p.MatchStatus = "Waiting for next refresh"; if (p.Id == "QuickCommand") { _learnedNamePath = ""; _learnedNameButtonPath.Value = ""; p.RuntimeStatus = "Not identified; click Identify Button"; } }
            SaveSettings();
        }

        /// <summary>
        /// Original-position reset. This does not re-run NGUI matching.
        /// </summary>
        private void ResetAllToDefault()
        {
            // Applies the per-part reset from ResetSelected to every part without unbinding, then
            // the global tray, loose-ability, rotation and spacing defaults.
            editorLayoutDirty = false;
            // In test mode clear the packing caches too.
            if (UsesLocalHudTestDefaults)
            {
                lastPacked.Clear();
                lastPackedChildren.Clear();
            }
            // Circular placement is switched off only when that config entry exists.
            if (circularPlacementSetting != null) circularPlacementSetting.Value = false;
            foreach (HudPart p in _parts)
            {
                Restore(p);
                p.DX = p.DY = 0f;
                p.Scale = 1f;
                p.Hidden = false;
                p.Visibility = HudVisibility.Default;
                p.Orientation = 0;
                p.HorizontalX.Value = 0f; p.HorizontalY.Value = 0f; p.HorizontalScale.Value = 1f;
                p.VerticalX.Value = (p.Id == "Score" ? 0.92f : 0.085f) - p.CenterX; p.VerticalY.Value = (p.Id == "Score" ? 0.47f : 0.52f) - p.CenterY; p.VerticalScale.Value = 1f;
            }
            _looseAbility = false;
            _looseAbilityX = -0.88f;
            _looseAbilityY = -0.02f;
            _looseAbilityScale = 1f;
            _minimapAngleTrim = 0f;
            _cardVerticalSpacing = 1.08f;
            _scoreVerticalSpacing = 1f;
            // Tray children are restored before each one is reset to its defaults.
            RestoreTrayChildren();
            RestoreVisualBackdrop();
            foreach (TrayChild c in _trayChildren) ResetTrayChild(c);
            _confirmResetAll = false;
            // Saves without the draft message; the reset message is set on the next line.
            SaveSettings(false);
            _message = "All HUD elements reset to original game positions, sizes and visibility.";
        }

        /// <summary>
        /// Keeps letters, digits, spaces, hyphens and underscores, trims, and truncates to 36
        /// characters, e.g. "  My/Layout: v2 " becomes "MyLayout v2". Null or empty input returns
        /// "", and input made only of stripped characters also ends up empty, which SavePreset
        /// rejects.
        /// </summary>
        private static string SafePresetName(string name)
        {
            if (string.IsNullOrEmpty(name)) return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in name.Trim())
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '-' || c == '_') sb.Append(c);
            string clean = sb.ToString().Trim();
            return clean.Substring(0, Math.Min(36, clean.Length));
        }

        /// <summary>
        /// Rescans *.hudlayout files in case-insensitive order and keeps the previous selection by
        /// file name. Otherwise it selects index 0, or −1 when no files exist. It does nothing
        /// while the directory is unset.
        /// </summary>
        private void RefreshPresets()
        {
            if (string.IsNullOrEmpty(_presetDirectory)) return;
            try
            {
                Directory.CreateDirectory(_presetDirectory);
                // The selected name is captured before the list is cleared, because the old index
                // is meaningless afterwards.
                string selectedName = _presetIndex >= 0 && _presetIndex < _presetFiles.Count ? Path.GetFileNameWithoutExtension(_presetFiles[_presetIndex]) : "";
                _presetFiles.Clear();
                _presetFiles.AddRange(Directory.GetFiles(_presetDirectory, "*.hudlayout"));
                _presetFiles.Sort(StringComparer.OrdinalIgnoreCase);
                _presetIndex = _presetFiles.Count == 0 ? -1 : 0;
                for (int i = 0; i < _presetFiles.Count; i++)
                    if (string.Equals(Path.GetFileNameWithoutExtension(_presetFiles[i]), selectedName, StringComparison.OrdinalIgnoreCase)) _presetIndex = i;
            }
            catch (Exception e) { _message = "Cannot read presets: " + e.Message; }
        }

        /// <summary>
        /// Writes a header line and then rows of six tab-separated fields keyed by the first field:
        /// one row per part, _ABILITY_LOOSE, _MAP_FINE_ROTATION, and a _CHILD_/_SIZE_ pair for each
        /// tray child. Floats use "R" with the invariant culture so LoadPreset can read them back
        /// under any locale. Saving under an existing name overwrites that file.
        /// </summary>
        private void SavePreset()
        {
            string clean = SafePresetName(_presetName);
            if (clean.Length == 0) { _message = "Enter a preset name first."; return; }
            try
            {
                Directory.CreateDirectory(_presetDirectory);
                StringBuilder text = new StringBuilder("GALACTIC_HUD_LAYOUT_V4\n");
                foreach (HudPart p in _parts)
                    text.AppendLine(p.Id + "\t" + p.DX.ToString("R", CultureInfo.InvariantCulture) + "\t" + p.DY.ToString("R", CultureInfo.InvariantCulture) + "\t" + p.Scale.ToString("R", CultureInfo.InvariantCulture) + "\t" + (p.Hidden ? "1" : "0") + "\t" + p.Orientation);
                text.AppendLine("_ABILITY_LOOSE\t" + (_looseAbility ? "1" : "0") + "\t" + _looseAbilityX.ToString("R", CultureInfo.InvariantCulture) + "\t" + _looseAbilityY.ToString("R", CultureInfo.InvariantCulture) + "\t" + _looseAbilityScale.ToString("R", CultureInfo.InvariantCulture) + "\t0");
                text.AppendLine("_MAP_FINE_ROTATION\t" + _minimapAngleTrim.ToString("R", CultureInfo.InvariantCulture) + "\t" + _cardVerticalSpacing.ToString("R", CultureInfo.InvariantCulture) + "\t" + _scoreVerticalSpacing.ToString("R", CultureInfo.InvariantCulture) + "\t0\t0");
                foreach (TrayChild c in _trayChildren)
                {
                    HudPart tray = FindPart("CardTrayGroup");
                    // An unlocked Ability child is exported as an absolute offset, e.g. tray DX
                    // 0.2 + child X 0.3 = 0.5, clamped to [−1, 1]; LoadPreset subtracts the tray
                    // offset again.
                    float exportedX = c.Key == "Ability" && c.Unlocked && tray != null ? Mathf.Clamp(tray.DX + c.X, -1f, 1f) : c.X;
                    float exportedY = c.Key == "Ability" && c.Unlocked && tray != null ? Mathf.Clamp(tray.DY + c.Y, -1f, 1f) : c.Y;
                    text.AppendLine("_CHILD_" + c.Key + "\t" + (c.Unlocked ? "1" : "0") + "\t" + (c.Hidden ? "1" : "0") + "\t" + (c.Detached ? "1" : "0") + "\t" + exportedX.ToString("R", CultureInfo.InvariantCulture) + "\t" + exportedY.ToString("R", CultureInfo.InvariantCulture));
                    text.AppendLine("_SIZE_" + c.Key + "\t" + c.ScaleX.ToString("R", CultureInfo.InvariantCulture) + "\t" + c.ScaleY.ToString("R", CultureInfo.InvariantCulture) + "\t0\t0\t0");
                }
                // SaveLivePresetSettings adds its rows to the same text before the file is
                // written.
                SaveLivePresetSettings(text);
                string file = Path.Combine(_presetDirectory, clean + ".hudlayout");
                File.WriteAllText(file, text.ToString());
                SaveSettings(false); RefreshPresets();
                // After the rescan, the new file is selected by comparing full paths
                // case-insensitively.
                for (int i = 0; i < _presetFiles.Count; i++) if (string.Equals(_presetFiles[i], file, StringComparison.OrdinalIgnoreCase)) _presetIndex = i;
                _message = "Saved named preset: " + clean;
            }
            catch (Exception e) { _message = "Preset save failed: " + e.Message; }
        }

        /// <summary>
        /// Accepts V1–V4 headers. Lines with 5 or 6 tab fields go into a dictionary keyed by the
        /// first field, so a repeated key keeps its last row and other lines are ignored. Parse or
        /// range failures throw into the catch, which only reports the error in _message.
        /// </summary>
        private void LoadPreset()
        {
            if (_presetIndex < 0 || _presetIndex >= _presetFiles.Count) { _message = "No saved preset selected."; return; }
            try
            {
                string[] lines = File.ReadAllLines(_presetFiles[_presetIndex]);
                if (lines.Length == 0 || (lines[0] != "GALACTIC_HUD_LAYOUT_V1" && lines[0] != "GALACTIC_HUD_LAYOUT_V2" && lines[0] != "GALACTIC_HUD_LAYOUT_V3" && lines[0] != "GALACTIC_HUD_LAYOUT_V4")) throw new InvalidDataException("Unsupported preset format");
                // Parse and validate every HUD row and every Card Tray row before
                // committing anything. A partial or corrupt preset must not visibly
                // move one part while rejecting the rest as invalid.
                Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] v = lines[i].Split('\t');
                    if (v.Length == 5 || v.Length == 6) rows[v[0]] = v;
                }
                // ReadLivePresetSettings runs here with false and again with true at the end,
                // after the other values are committed.
                ReadLivePresetSettings(rows, false);
                Dictionary<string, float[]> parsedParts = new Dictionary<string, float[]>();
                Dictionary<string, bool> parsedHidden = new Dictionary<string, bool>();
                Dictionary<string, int> parsedOrientations = new Dictionary<string, int>();
                foreach (HudPart p in _parts)
                {
                    string[] v;
                    // A MinimapZoom part without its own row falls back to the Minimap row.
                    if (!rows.TryGetValue(p.Id, out v) && (p.Id != "MinimapZoom" || !rows.TryGetValue("Minimap", out v))) continue;
                    float px = float.Parse(v[1], CultureInfo.InvariantCulture), py = float.Parse(v[2], CultureInfo.InvariantCulture), ps = float.Parse(v[3], CultureInfo.InvariantCulture);
                    // Offsets must be finite and within [−1, 1], and scale must be within [0.5,
                    // 2].
                    if (float.IsNaN(px) || float.IsNaN(py) || float.IsNaN(ps) || float.IsInfinity(px) || float.IsInfinity(py) || float.IsInfinity(ps) || Mathf.Abs(px) > 1f || Mathf.Abs(py) > 1f || ps < 0.5f || ps > 2f) throw new InvalidDataException("Invalid position or scale for " + p.Label);
                    parsedParts[p.Id] = new[] { px, py, ps };
                    parsedHidden[p.Id] = v[4] == "1";
                    // Orientation is read only from a six-field row that belongs to this part, so
                    // a MinimapZoom using the Minimap row gets 0.
                    int parsedOrientation = v.Length > 5 && v[0] == p.Id ? int.Parse(v[5], CultureInfo.InvariantCulture) : 0;
                    // The highest allowed orientation is 2 for Minimap, 1 for Score and
                    // CardTrayGroup, and 0 for every other part.
                    if (parsedOrientation < 0 || parsedOrientation > (p.Id == "Minimap" ? 2 : (p.Id == "Score" || p.Id == "CardTrayGroup") ? 1 : 0)) throw new InvalidDataException("Invalid orientation for " + p.Label);
                    parsedOrientations[p.Id] = parsedOrientation;
                }
                // These defaults match ResetAllToDefault and apply when the matching rows are
                // absent.
                bool pLoose = false; float pX = -.88f, pY = -.02f, pScale = 1f, pRotate = 0f, pSpacing = 1.08f, pScoreSpacing = 1f;
                if (rows.TryGetValue("_ABILITY_LOOSE", out string[] loose)) { pLoose = loose[1] == "1"; pX = float.Parse(loose[2], CultureInfo.InvariantCulture); pY = float.Parse(loose[3], CultureInfo.InvariantCulture); pScale = float.Parse(loose[4], CultureInfo.InvariantCulture); if (float.IsNaN(pX) || float.IsNaN(pY) || float.IsNaN(pScale) || Mathf.Abs(pX) > 1f || Mathf.Abs(pY) > 1f || pScale < 0.5f || pScale > 2f) throw new InvalidDataException("Invalid detached ability values"); }
                // V1-V3 presets store the rotation including the neutral angle.
                if (rows.TryGetValue("_MAP_FINE_ROTATION", out loose)) { pRotate = float.Parse(loose[1], CultureInfo.InvariantCulture); pSpacing = float.Parse(loose[2], CultureInfo.InvariantCulture); pScoreSpacing = float.Parse(loose[3], CultureInfo.InvariantCulture); if (float.IsNaN(pRotate) || Mathf.Abs(pRotate) > 180f || float.IsNaN(pSpacing) || float.IsNaN(pScoreSpacing) || pSpacing < .75f || pSpacing > 1.25f || pScoreSpacing < .75f || pScoreSpacing > 1.25f) throw new InvalidDataException("Invalid rotation/spacing values"); }
                // Commit Card Tray children only after all of their rows validate.
                Dictionary<string, float[]> parsedChildren = new Dictionary<string, float[]>();
                // A child is used only when both its _CHILD_ and _SIZE_ rows exist. Its values are
                // stored as unlocked, hidden, detached, x, y, scaleX, scaleY, and sizes must lie
                // within [0.3, 3].
                foreach (TrayChild c in _trayChildren)
                    if (rows.TryGetValue("_CHILD_" + c.Key, out string[] child) && rows.TryGetValue("_SIZE_" + c.Key, out string[] size))
                    {
                        float px=float.Parse(child[1]),py=float.Parse(child[2]),pd=float.Parse(child[3]),cxPos=float.Parse(child[4],CultureInfo.InvariantCulture),cyPos=float.Parse(child[5],CultureInfo.InvariantCulture),cw=float.Parse(size[1],CultureInfo.InvariantCulture),ch=float.Parse(size[2],CultureInfo.InvariantCulture);
                        if (Mathf.Abs(cxPos)>1f||Mathf.Abs(cyPos)>1f||cw<.3f||cw>3f||ch<.3f||ch>3f||float.IsNaN(cxPos)||float.IsNaN(cyPos)||float.IsNaN(cw)||float.IsNaN(ch)) throw new InvalidDataException("Invalid Card Tray child values: " + c.Label);
                        parsedChildren[c.Key] = new[]{px,py,pd,cxPos,cyPos,cw,ch};
                    }
                foreach (TrayChild c in _trayChildren)
                {
                    // Children without rows in the preset go back to their defaults rather than
                    // keeping current values.
                    if (!parsedChildren.TryGetValue(c.Key, out float[] child)) { RestoreTrayVisibility(c); ResetTrayChild(c); continue; }
                    RestoreTrayVisibility(c);
                    // Flags were parsed as floats, so any value above zero, as in "1", means true.
                    c.Unlocked = child[0]>0; c.Hidden = child[1]>0; c.Detached = child[2]>0; c.X = child[3]; c.Y = child[4]; c.ScaleX = child[5]; c.ScaleY = child[6]; SyncTrayInputs(c);
                }
                // Commit ordinary HUD rows only after their Card Tray children validated.
                foreach (HudPart p in _parts)
                    if (parsedParts.TryGetValue(p.Id, out float[] v))
                    {
                        Restore(p); p.DX=v[0]; p.DY=v[1]; p.Scale=v[2]; p.Hidden=parsedHidden[p.Id]; p.Visibility=p.Hidden?2:0; p.Orientation=parsedOrientations[p.Id];
                    }
                _looseAbility=pLoose; _looseAbilityX=pX; _looseAbilityY=pY; _looseAbilityScale=pScale;
                // Without an Ability child row, the child takes the loose-ability values. With
                // one, the loose values come from the child, and an unlocked child's absolute
                // offset becomes tray-relative again, e.g. 0.5 − tray DX 0.2 = 0.3.
                if (!parsedChildren.ContainsKey("Ability")) { TrayChild c = Tray("Ability"); if (c != null) { c.Unlocked=pLoose;c.X=pX;c.Y=pY;c.ScaleX=pScale;c.ScaleY=pScale; SyncTrayInputs(c);} }
                else { TrayChild c=Tray("Ability"); if(c!=null){_looseAbility=c.Unlocked;_looseAbilityX=c.X;_looseAbilityY=c.Y;_looseAbilityScale=c.ScaleX; HudPart t=FindPart("CardTrayGroup"); if(t!=null && c.Unlocked){ c.X=Mathf.Clamp(c.X-t.DX,-1,1); c.Y=Mathf.Clamp(c.Y-t.DY,-1,1); SyncTrayInputs(c);} } }
                // Presets older than V4 are normalized by subtracting the neutral angle.
                _minimapAngleTrim = Mathf.Clamp(pRotate - (lines[0]=="GALACTIC_HUD_LAYOUT_V4"?0f:MinimapNeutralAngleDeg), -180f, 180f); _cardVerticalSpacing = pSpacing; _scoreVerticalSpacing = pScoreSpacing;
                // Apply live settings after the validated rows.
                ReadLivePresetSettings(rows, true);
                // The editor layout is flagged dirty only while the editor is open.
                if (_open) editorLayoutDirty = true;
                // Typed fields show pixels and percent: X −0.88 on a 1920-wide screen gives
                // "-1690", and scale 1 gives "100".
                _typedLooseX = Mathf.RoundToInt(_looseAbilityX * Screen.width).ToString(); _typedLooseY = Mathf.RoundToInt(_looseAbilityY * Screen.height).ToString(); _typedLooseSize = Mathf.RoundToInt(_looseAbilityScale*100f).ToString();
                SaveSettings(false);
                _presetName = Path.GetFileNameWithoutExtension(_presetFiles[_presetIndex]); _message = "Loaded preset: " + _presetName;
            }
            catch (Exception e) { _message = "Preset load failed: " + e.Message; }
        }

        /// <summary>
        /// Shorthand that saves and shows the draft message.
        /// </summary>
        private void SaveSettings()
        {
            SaveSettings(true);
        }

        // SaveSettings(false) persists the draft to the config file without
        // showing the draft message.
        private void SaveSettings(bool showMessage)
        {
            foreach (HudPart p in _parts)
            {
                // For QuickCommand a learned name-button path takes precedence over the matched
                // path.
                p.BoundPath.Value = p.Id == "QuickCommand" && _learnedNamePath.Length > 0 ? _learnedNamePath : p.Path;
                p.OffsetX.Value = p.DX; p.OffsetY.Value = p.DY; p.Zoom.Value = p.Scale;
                // A hidden part always stores visibility 2, whatever its Visibility value.
                p.HiddenSetting.Value = p.Hidden; p.VisibilitySetting.Value = p.Hidden ? 2 : p.Visibility; p.OrientationSetting.Value = p.Orientation;
                // The live offsets are also stored in the slot for the current orientation;
                // Minimap in orientation 1 and any part in orientation 2 update neither slot.
                if (p.Orientation == 0) { p.HorizontalX.Value = p.DX; p.HorizontalY.Value = p.DY; p.HorizontalScale.Value = p.Scale; }
                else if (p.Orientation == 1 && p.Id != "Minimap") { p.VerticalX.Value = p.DX; p.VerticalY.Value = p.DY; p.VerticalScale.Value = p.Scale; }
            }
            SaveTraySettings();
            _liveEnabledConfig.Value = _liveEnabled; _looseAbilitySetting.Value=_looseAbility;_looseAbilityXSetting.Value=_looseAbilityX; _looseAbilityYSetting.Value=_looseAbilityY; _looseAbilityScaleSetting.Value=_looseAbilityScale;_minimapAngleSetting.Value=_minimapAngleTrim;_cardVerticalSpacingSetting.Value=_cardVerticalSpacing;_scoreVerticalSpacingSetting.Value=_scoreVerticalSpacing;
            // Config.Save writes the config file, and every save also writes the movement report.
            Config.Save(); WriteMovementReport();
            if (showMessage) _message = "Draft updated. Choose Save and return to keep these changes.";
        }

        /// <summary>
        /// Uses reflection: first ImageConversion.LoadImage with markNonReadable false, which keeps
        /// the pixels readable, then the two-argument overload, then a Texture2D instance
        /// LoadImage. If none is found it throws MissingMethodException, and the type lookup passes
        /// false so a missing module yields null instead of throwing.
        /// </summary>
        private static bool TryLoadImageWithoutSpanDependency(Texture2D texture, byte[] png)
        {
            Type imageConversionType = Type.GetType("UnityEngine.ImageConversion, UnityEngine.ImageConversionModule", false);
            if (imageConversionType != null)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
                MethodInfo loadWithMarkNonReadable = imageConversionType.GetMethod("LoadImage", flags, null, new[] { typeof(Texture2D), typeof(byte[]), typeof(bool) }, null);
                if (loadWithMarkNonReadable != null) return (bool)loadWithMarkNonReadable.Invoke(null, new object[] { texture, png, false });
                MethodInfo load = imageConversionType.GetMethod("LoadImage", flags, null, new[] { typeof(Texture2D), typeof(byte[]) }, null);
                if (load != null) return (bool)load.Invoke(null, new object[] { texture, png });
            }

            // Fall back to the instance method exposed by older Unity builds.
            MethodInfo extension = typeof(Texture2D).GetMethod("LoadImage", new[] { typeof(byte[]) });
            if (extension != null) return (bool)extension.Invoke(texture, new object[] { png });
            throw new MissingMethodException("Unity PNG loading method not found (ImageConversion.LoadImage with byte[])");
        }

        /// <summary>
        /// A missing file only logs a warning. On success the new texture replaces _image and the
        /// previous one is destroyed; on a false result the new texture is destroyed and _image
        /// stays unchanged.
        /// </summary>
        private void LoadImage()
        {
            if (!File.Exists(_imagePath)) { Logger.LogWarning("No battle image found: " + _imagePath); return; }
            try
            {
                // The 2x2 size is a placeholder; a successful LoadImage resizes the texture to the
                // PNG's dimensions.
                Texture2D t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                if (TryLoadImageWithoutSpanDependency(t, File.ReadAllBytes(_imagePath)))
                {
                    if (_image != null) Destroy(_image);
                    _image = t;
                    Logger.LogInfo("Loaded supplied battle screenshot " + _image.width + "x" + _image.height);
                }
                else Destroy(t);
            }
            catch (Exception e) { Logger.LogWarning("Image load failed: " + e.Message); }
        }

        /// <summary>
        /// Centers a window of at most 1650x1050 with at least 8 pixels on each side, e.g. 1280x720
        /// gives 1264x704 at (8, 8).
        /// </summary>
        private Rect CreateWindow()
        {
            float width = Mathf.Min(1650f, Screen.width - 16f);
            float height = Mathf.Min(1050f, Screen.height - 16f);
            return new Rect((Screen.width - width) * 0.5f, (Screen.height - height) * 0.5f, width, height);
        }

        private static void Fill(Rect area, Color c)
        {
            // Tints the white texture through GUI.color and restores the previous color so later
            // GUI drawing is unaffected.
            Color old = GUI.color; GUI.color = c; GUI.DrawTexture(area, Texture2D.whiteTexture); GUI.color = old;
        }
        private static void Outline(Rect r, Color c, float width)
        {
            // Draws four strips inside the rect bounds, so the outline never extends outside r.
            Fill(new Rect(r.x,r.y,r.width,width),c); Fill(new Rect(r.x,r.yMax-width,r.width,width),c); Fill(new Rect(r.x,r.y,width,r.height),c); Fill(new Rect(r.xMax-width,r.y,width,r.height),c);
        }
        private static Texture2D FagmeColorTexture(Color color)
        {
            // Apply(false, true) uploads the texture without mipmaps and makes it non-readable;
            // the caller owns the texture and must destroy it.
            Texture2D texture=new Texture2D(1,1,TextureFormat.RGBA32,false); texture.SetPixel(0,0,color); texture.Apply(false,true); return texture;
        }
        private void BeginAbilityChildEditing(TrayChild child)
        {
            // Needs a tray bound with at least two nodes, because node 1 stands in for the ability
            // widget; otherwise loose editing is cancelled with a message.
            HudPart tray=FindPart("CardTrayGroup"); if(tray==null||tray.Nodes.Count<2){ _looseAbility=false; _message="Ability not bound yet; enter a training battle."; return;}
            HudNode node=tray.Nodes[1]; Vector2 center; float currentX=tray.DX, currentY=tray.DY;
            // Derives the current absolute offset from the widget's screen displacement, e.g. 192
            // pixels right on 1920 gives 0.1. Y is negated because positive offsets point the
            // opposite way to the screen y here. Without a center, the tray offset is used.
            if(CurrentRepresentativeCenter(node,out center)&&node.HasOriginalWidgetCenter){ currentX=Mathf.Clamp((center.x-node.OriginalWidgetCenter.x)/Mathf.Max(1,Screen.width),-1,1); currentY=Mathf.Clamp(-(center.y-node.OriginalWidgetCenter.y)/Mathf.Max(1,Screen.height),-1,1);}
            // The child keeps its offset relative to the tray, while the loose fields hold the
            // absolute values; scale is tray scale times child scale, clamped to [0.5, 2].
            child.X=Mathf.Clamp(currentX-tray.DX,-1,1); child.Y=Mathf.Clamp(currentY-tray.DY,-1,1); _looseAbilityX=currentX; _looseAbilityY=currentY; _looseAbilityScale=Mathf.Clamp(tray.Scale*child.ScaleX,.5f,2); _looseAbility=true; SyncTrayInputs(child);
        }
        private void SyncLooseAbilityFromChild(TrayChild child)
        {
            // Converts the child's tray-relative offset to absolute, e.g. tray DX 0.2 + child X
            // 0.3 = 0.5, and leaves everything unchanged when no tray part exists.
            HudPart tray=FindPart("CardTrayGroup"); if(tray==null)return; _looseAbility=child.Unlocked;_looseAbilityX=Mathf.Clamp(tray.DX+child.X,-1,1);_looseAbilityY=Mathf.Clamp(tray.DY+child.Y,-1,1);_looseAbilityScale=Mathf.Clamp(tray.Scale*child.ScaleX,.5f,2);
        }
    }
}
