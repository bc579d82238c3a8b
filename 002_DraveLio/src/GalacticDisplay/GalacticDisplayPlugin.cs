/*
 * Builds and shows parts of an IMGUI settings screen: a health-bar preview cloned from the game's
 * NGUI HUD prefab, and a key-mapping window that edits a copy of the PC keymap.
 * NativeHealthPreview.Draw creates a hidden NGUI panel on its own layer, fills it through
 * CreateInline, renders it once per change into a RenderTexture with a private camera, and blits
 * that texture with GUI.DrawTexture. PcKeymapWindow is opened with Open and drawn each OnGUI pass
 * through DrawActive; it captures key presses into a draft and hands the edits to PcKeymapEdits.
 * Save writes the draft to a ".pending" file, swaps it into place, then applies it to the running
 * driver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GalacticDisplay
{
    /// <summary>
    /// Bridges Unity's OnGUI callback to the plugin; nothing is drawn until Plugin is assigned.
    /// </summary>
    public sealed class DisplayOptionsGuiHost : MonoBehaviour
    {
        internal GalacticDisplayPlugin Plugin;
        void OnGUI()
        {
            if (Plugin != null) Plugin.DrawGui();
        }
    }

    public static class NativeHealthPreview
    {
        /// <summary>
        /// Cached state for one rendered preview; Alpha runs parallel to Sprites and keeps each
        /// sprite's original alpha so tinting changes only the RGB channels.
        /// </summary>
        sealed class Preview
        {
            public GameObject Root;
            public Camera Camera;
            public UIPanel Panel;
            public HUDItem Hud;
            public RenderTexture Texture;
            public Color Color;
            public bool Drawn;
            public int Frame;
            public readonly List<UISprite> Sprites = new List<UISprite>();
            public readonly List<float> Alpha = new List<float>();
        }

        /// <summary>
        /// Holds at most two previews, keyed 0 for fractions above 0.7 and 1 otherwise.
        /// </summary>
        static readonly Dictionary<int, Preview> previews = new Dictionary<int, Preview>();

        /// <summary>
        /// Clones the leader HUD card under parent, freezes it as a static picture at the given
        /// fill fraction, fits it into a 205 by 36 box, and adds a caption label 31 units above it.
        /// The tintable sprites are appended to the caller's list. If the prefab or its HUDItem is
        /// missing, nothing is added.
        /// </summary>
        public static void CreateInline(Transform parent, float x, string caption, float fraction, List<UISprite> sprites)
        {
            GameObject prefab = ResourceManager.Load("UI/HUD Item_Leader.prefab", false);
            if (prefab == null) return;

            GameObject previewRoot = new GameObject(caption + " native HUD preview");
            previewRoot.layer = parent.gameObject.layer;
            previewRoot.transform.SetParent(parent, false);
            // The root stays inactive while the clone is stripped and set up, and is activated
            // only right before it is measured.
            previewRoot.SetActive(false);
            previewRoot.transform.localPosition = new Vector3(x, -8f, 0f);

            GameObject copy = UnityEngine.Object.Instantiate(prefab, previewRoot.transform, false);
            copy.name = "Native HUD Item_Leader";
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localRotation = Quaternion.identity;
            copy.transform.localScale = Vector3.one;
            HUDItem hud = copy.GetComponentInChildren<HUDItem>(true);
            if (hud == null) { UnityEngine.Object.Destroy(previewRoot); return; }

            // Each child takes the parent's layer so that a camera whose culling mask holds only
            // that layer sees the whole card.
            foreach (Transform transform in copy.GetComponentsInChildren<Transform>(true))
                transform.gameObject.layer = parent.gameObject.layer;
            foreach (MonoBehaviour behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // NGUI's anchoring lives in UIRect subclasses; the HUD script and
                // its Update/OnDisable lifecycle are disabled on the clone only.
                if (!(behaviour is UIRect)) behaviour.enabled = false;
            }
            // Colliders are turned off so the copy never receives clicks or touches.
            foreach (Collider collider in copy.GetComponentsInChildren<Collider>(true)) collider.enabled = false;
            foreach (Collider2D collider in copy.GetComponentsInChildren<Collider2D>(true)) collider.enabled = false;
            // Clearing the anchor targets stops the clone's rects from following whatever the
            // prefab was anchored to, so its position is set only by the code below.
            foreach (UIRect anchor in copy.GetComponentsInChildren<UIRect>(true))
                anchor.leftAnchor.target = anchor.rightAnchor.target = anchor.topAnchor.target = anchor.bottomAnchor.target = null;
            hud.ShowHp(true);
            hud.ShowAbility(false);
            if (hud.Shield != null) hud.Shield.SetActive(false);
            if (hud.ShieldSlider != null) hud.ShieldSlider.gameObject.SetActive(false);
            if (hud.lifeTimeSlider != null) hud.lifeTimeSlider.gameObject.SetActive(false);
            if (hud.abilityStaminaObject != null) hud.abilityStaminaObject.SetActive(false);
            if (hud.killBonus != null) hud.killBonus.SetActive(false);
            if (hud.MoveSkillFillEffect != null) hud.MoveSkillFillEffect.gameObject.SetActive(false);
            // A fixed pretend maximum HP lays out the segment marks; the bar's fill then comes
            // only from fraction.
            hud.SetHpData(2500f, 0f);
            hud.InitHpSegment(2500f);
            if (hud.slider != null)
            {
                hud.slider.foregroundWidget = hud.gauge;
                hud.slider.value = fraction;
                hud.slider.ForceUpdate();
            }
            hud.gauge.enabled = true;
            hud.gauge.drawRegion = new Vector4(0, 0, fraction, 1);
            if (hud.gauge.type == UIBasicSprite.Type.Filled) hud.gauge.fillAmount = fraction;
            hud.DamageValue = fraction;
            if (hud.entituLevel != null) hud.entituLevel.text = "12";
            UIWidget[] widgets = copy.GetComponentsInChildren<UIWidget>(true);
            List<int> originalDepths = new List<int>();
            // Collects the distinct depths in ascending order. For example, depths 5, 10, 10 and
            // 40 give the list [5, 10, 40], which the next loop maps to 2, 3, 3 and 4.
            foreach (UIWidget original in widgets)
                if (!originalDepths.Contains(original.depth)) originalDepths.Add(original.depth);
            originalDepths.Sort();
            int maximumDepth = 0;
            foreach (UIWidget original in widgets)
            {
                // NGUI sorting is panel-wide. Preserve the HUD's internal order
                // while compacting the depths into a small range.
                original.depth = 2 + originalDepths.IndexOf(original.depth);
                maximumDepth = Mathf.Max(maximumDepth, original.depth);
            }
            // One above the highest compacted depth; the caption uses labelDepth + 1, so with the
            // example above it lands at 6, above every HUD widget.
            int labelDepth = maximumDepth + 1;

            foreach (UISprite sprite in new UISprite[] { hud.BG, hud.levelBG, hud.gauge, hud.OutCircle })
                if (sprite != null) sprites.Add(sprite);
            // Activation must come first because RenderedBounds looks only at active children.
            previewRoot.SetActive(true);
            Bounds cardBounds = RenderedBounds(copy.transform, copy.transform);
            // Uniform scale that fits the card in 205 by 36 units. A 410 by 60 card gives min(0.5,
            // 0.6) = 0.5. Empty bounds have size zero, and the Max(1f, …) guards keep that from
            // dividing by zero, yielding min(205, 36) = 36.
            float scale = Mathf.Min(205f / Mathf.Max(1f, cardBounds.size.x), 36f / Mathf.Max(1f, cardBounds.size.y));
            copy.transform.localScale = Vector3.one * scale;
            // Offsets the scaled card so the center of its visible bounds sits at the preview
            // root's origin.
            copy.transform.localPosition = new Vector3(-cardBounds.center.x * scale, -cardBounds.center.y * scale, 0f);
            UILabel preview = NGUITools.AddWidget<UILabel>(previewRoot, labelDepth + 1);
            if (hud.entituLevel != null)
            {
                preview.bitmapFont = hud.entituLevel.bitmapFont;
                preview.trueTypeFont = hud.entituLevel.trueTypeFont;
            }
            preview.text = caption;
            preview.fontSize = 18;
            preview.width = 205;
            preview.height = 22;
            preview.pivot = UIWidget.Pivot.Center;
            preview.alignment = NGUIText.Alignment.Center;
            preview.transform.localPosition = new Vector3(0f, 31f, 0f);
            Debug.Log("[Native Display] Actual in-game HUD prefab preview: " + caption + ", size=" + cardBounds.size + ", scale=" + scale);
        }

        /// <summary>
        /// Returns the box, in relativeTo's local space, around the corners of every enabled,
        /// visible sprite, texture and non-empty label under content. When no widget qualifies, the
        /// default Bounds (zero center, zero size) is returned.
        /// </summary>
        public static Bounds RenderedBounds(Transform relativeTo, Transform content)
        {
            Bounds bounds = new Bounds();
            bool found = false;
            foreach (UIWidget widget in content.GetComponentsInChildren<UIWidget>(false))
            {
                if (!widget.enabled || widget.alpha <= 0.001f) continue;
                if (!(widget is UISprite) && !(widget is UILabel) && !(widget is UITexture)) continue;
                if (widget is UILabel && string.IsNullOrEmpty(((UILabel)widget).text)) continue;
                foreach (Vector3 world in widget.worldCorners)
                {
                    Vector3 local = relativeTo.InverseTransformPoint(world);
                    if (!found) { bounds = new Bounds(local, Vector3.zero); found = true; }
                    else bounds.Encapsulate(local);
                }
            }
            return bounds;
        }

        /// <summary>
        /// Destroys every cached preview's texture and GameObject and empties the cache, so the
        /// next Draw rebuilds from scratch.
        /// </summary>
        public static void ReleaseRendered()
        {
            foreach (Preview preview in previews.Values)
            {
                if (preview.Camera != null) { preview.Camera.enabled = false; preview.Camera.targetTexture = null; }
                if (preview.Texture != null) { preview.Texture.Release(); UnityEngine.Object.Destroy(preview.Texture); }
                if (preview.Root != null) UnityEngine.Object.Destroy(preview.Root);
            }
            previews.Clear();
        }

        // Draws a health bar preview rendered by its own orthographic camera
        // into a transparent texture.
        public static bool Draw(Rect area, Color color, float fraction)
        {
            // Two bands share one cached card each; Draw never rebuilds a card whose fraction
            // changes within a band, so the fill shown is the one from that band's first call.
            int key = fraction > 0.7f ? 0 : 1;
            Preview preview;
            if (!previews.TryGetValue(key, out preview))
            {
                // Layers 30 and 31 plus a culling mask of only that layer keep each preview camera
                // from seeing the other preview or the game scene.
                int layer = 30 + key;
                GameObject root = new GameObject("Settings native HUD preview " + key);
                root.layer = layer;
                // Places each root far from the scene and 2000 units apart from its sibling.
                root.transform.position = new Vector3(10000f + key * 2000f, 10000f, 0f);
                preview = new Preview { Root = root, Panel = root.AddComponent<UIPanel>(), Frame = Time.frameCount };
                previews[key] = preview;
                GameObject cameraObject = new GameObject("Isolated preview camera");
                cameraObject.layer = layer;
                cameraObject.transform.SetParent(root.transform, false);
                preview.Camera = cameraObject.AddComponent<Camera>();
                // The camera stays disabled and renders only through the explicit Render call
                // below, so it costs nothing on frames where the preview is unchanged.
                preview.Camera.enabled = false;
                preview.Camera.orthographic = true;
                preview.Camera.depth = -10000f;
                preview.Camera.cullingMask = 1 << layer;
                preview.Camera.clearFlags = CameraClearFlags.SolidColor;
                preview.Camera.backgroundColor = Color.clear;
                preview.Camera.nearClipPlane = .1f;
                preview.Camera.farClipPlane = 100f;
                UICamera ui = cameraObject.AddComponent<UICamera>();
                ui.eventType = UICamera.EventType.UI_2D;
                // A zero receiver mask and every input source off make the UICamera ignore all
                // input.
                ui.eventReceiverMask = 0;
                ui.useMouse = ui.useTouch = ui.useKeyboard = ui.useController = false;
                preview.Panel.ResetAnchors();
                preview.Texture = new RenderTexture(750, 168, 24, RenderTextureFormat.ARGB32);
                preview.Texture.name = "Transparent native HUD " + key;
                preview.Texture.Create();
                preview.Camera.targetTexture = preview.Texture;
                // An empty caption makes RenderedBounds skip the label, so the camera frames just
                // the card.
                CreateInline(root.transform, 0f, "", fraction, preview.Sprites);
                preview.Hud = root.GetComponentInChildren<HUDItem>(true);
                foreach (UISprite sprite in preview.Sprites) preview.Alpha.Add(sprite.color.a);
                // A failed build releases every cached preview, not only this one, and reports
                // false so the caller can fall back.
                if (preview.Hud == null) { ReleaseRendered(); return false; }
            }
            Event current = Event.current;
            // Re-renders when nothing has been drawn yet, when the tint changes, and also during
            // the creation frame and the two frames after it.
            bool update = !preview.Drawn || preview.Color != color ||
                Time.frameCount <= preview.Frame + 2;
            // Rendering happens only on Repaint, because OnGUI also runs for layout and input
            // events in the same frame.
            if (current.type == EventType.Repaint && update)
            {
                for (int i = 0; i < preview.Sprites.Count; i++)
                {
                    Color next = color;
                    next.a = preview.Alpha[i];
                    preview.Sprites[i].color = next;
                }
                preview.Panel.Refresh();
                Bounds bounds = RenderedBounds(preview.Root.transform, preview.Hud.transform);
                // The bounds are relative to the preview root; their center
                // becomes the camera target so the card fills the viewport.
                preview.Camera.transform.localPosition = new Vector3(bounds.center.x, bounds.center.y, -10f);
                // Matches the texture's 750 / 168 ≈ 4.464286 shape so the rendered image is not
                // stretched.
                preview.Camera.aspect = 4.464286f;
                // Picks the larger of the half-heights needed to fit height and width, plus a 2.5%
                // margin. A 205 by 36 card gives max(18, 205 / 8.93 ≈ 22.96) × 1.025 ≈ 23.53, so
                // here the width decides.
                preview.Camera.orthographicSize = Mathf.Max(bounds.size.y / 2f,
                    bounds.size.x / (2f * preview.Camera.aspect)) * 1.025f;
                preview.Camera.Render();
                preview.Color = color;
                preview.Drawn = true;
            }
            GUI.DrawTexture(area, preview.Texture, ScaleMode.ScaleToFit, true);
            return true;
        }
    }

    public sealed class PcKeymapWindow : MonoBehaviour
    {
        /// <summary>
        /// Display names indexed by action; the order must match the draft's Keys array, and the 14
        /// entries are laid out as two columns of 7.
        /// </summary>
        static readonly string[] Labels = { "Card 1", "Card 2", "Card 3", "Card 4",
            "Leader ability", "Cancel action", "Camera lock", "Pan up", "Pan down", "Pan left", "Pan right",
            "Emotes", "Attack move", "Stop" };
        /// <summary>
        /// The single open window; Open refuses a second one, and Release clears this field.
        /// </summary>
        private static PcKeymapWindow active;
        public static bool IsOpen { get { return active != null; } }
        public static void DrawActive() { if (active != null) active.DrawWindow(); }

        SWFA.Port.PcControls.PcKeymap draft;
        /// <summary>
        /// Index of the action waiting for a key, or -1 when none is; slot selects 0 for Primary or
        /// 1 for Alternate.
        /// </summary>
        int capture = -1;
        int slot;
        string status = "Select a binding, then press a key. Esc cancels capture; Delete clears it.";
        BackButtonScope backScope;
        bool closing;
        bool scopeLocked;
        bool drawLogged;

        /// <summary>
        /// Adds the window to owner and builds the draft as a JSON round trip of the live map (or
        /// of the saved file when no driver exists), so edits do not reach the driver until Save.
        /// On any failure the component closes itself, which also releases the back-button scope.
        /// </summary>
        public static void Open(GameObject owner)
        {
            if (IsOpen) return;
            PcKeymapWindow window = owner.AddComponent<PcKeymapWindow>();
            try
            {
                SWFA.Port.PcControls.PcControlsDriver driver = SWFA.Port.PcControls.PcControlsDriver.Instance;
                SWFA.Port.PcControls.PcKeymap current = driver != null ? driver.Map :
                    SWFA.Port.PcControls.PcControlsDriver.LoadKeymap(SWFA.Port.PcControls.PcControlsDriver.KeymapPath);
                window.draft = SWFA.Port.PcControls.PcKeymap.FromJson(current.ToJson(),
                    SWFA.Port.PcControls.PcControlsDriver.CanonicalKey, new List<string>());
                window.backScope = BackButtonScope.Lock();
                window.scopeLocked = true;
                active = window;
                // Reset the battle input state so keys held while the window
                // opens do not trigger actions.
                if (driver != null) driver.ResetBattleState("key mapping opened");
            }
            catch (Exception exception)
            {
                Debug.LogError("[Key mapping] Could not load: " + exception.Message);
                window.Close();
            }
        }

        /// <summary>
        /// Shortens key names for display: "Alpha1" becomes "1" and "UpArrow" becomes "Up arrow".
        /// </summary>
        static string KeyName(string name)
        {
            return name.StartsWith("Alpha", StringComparison.Ordinal) ? name.Substring(5) : name.Replace("Arrow", " arrow");
        }

        string Binding(int action, int index)
        {
            if (capture == action && slot == index) return "Press a key…";
            return draft.Keys[action].Count > index ? KeyName(draft.Keys[action][index]) : "Unbound";
        }

        /// <summary>
        /// Acts only while a binding is being captured, and only for key presses or for mouse
        /// buttons 3 and up, which map to KeyCode.Mouse3 onward. Escape cancels and Delete clears
        /// the slot. Any other key is canonicalized, rejected if unsupported or already used
        /// elsewhere, and otherwise assigned.
        /// </summary>
        void Capture(Event ev)
        {
            if (capture < 0 || ev.type != EventType.KeyDown &&
                (ev.type != EventType.MouseDown || ev.button < 3)) return;
            KeyCode keyCode = ev.type == EventType.MouseDown ? KeyCode.Mouse0 + ev.button : ev.keyCode;
            // The event is consumed before any check, so the key that ends a capture never also
            // reaches the buttons drawn afterwards.
            ev.Use();
            if (keyCode == KeyCode.Escape) { capture = -1; status = "Binding change cancelled."; return; }
            if (keyCode == KeyCode.Delete) { PcKeymapEdits.Clear(draft, capture, slot); capture = -1; status = "Binding cleared. Save to apply."; return; }
            string canonical = SWFA.Port.PcControls.PcControlsDriver.CanonicalKey(keyCode.ToString());
            if (canonical == null || keyCode == KeyCode.Mouse0 || keyCode == KeyCode.Mouse1 || keyCode == KeyCode.Mouse2)
            {
                status = "That key is reserved or unsupported. Choose another key.";
                return;
            }
            int conflict = PcKeymapEdits.Conflict(draft, capture, slot, canonical);
            if (conflict >= 0) { status = KeyName(canonical) + " is already assigned to " + Labels[conflict] + ". Choose another key or clear that binding first."; return; }
            PcKeymapEdits.Assign(draft, capture, slot, canonical);
            capture = -1;
            status = "Binding updated. Save to apply.";
            SettingsTheme.Click(false);
        }

        /// <summary>
        /// On success the running driver is reset and given the draft, and the window closes; on
        /// failure it stays open with the error and removes any leftover ".pending" file.
        /// </summary>
        void Save()
        {
            string path = SWFA.Port.PcControls.PcControlsDriver.KeymapPath;
            string pending = path + ".pending";
            try
            {
                PcKeymapEdits.Save(draft, path);
                SWFA.Port.PcControls.PcControlsDriver driver =
                    SWFA.Port.PcControls.PcControlsDriver.Instance;
                if (driver != null)
                {
                    driver.ResetBattleState("key mappings changed");
                    driver.Apply(draft);
                }
                Close();
            }
            catch (Exception exception)
            {
                status = "Could not save: " + exception.Message;
                if (System.IO.File.Exists(pending)) System.IO.File.Delete(pending);
            }
        }

        void Defaults()
        {
            PcKeymapEdits.DefaultKeys(draft);
            capture = -1;
            status = "Default bindings restored in this window. Save to apply.";
        }

        /// <summary>
        /// Waits until Escape is released, then one more frame, before closing, so the same press
        /// is not seen again after the window is gone.
        /// </summary>
        IEnumerator CloseOnEscape()
        {
            closing = true;
            while (Input.GetKey(KeyCode.Escape)) yield return null;
            yield return null;
            Close();
        }

        public void DrawWindow()
        {
            if (draft == null) return;
            if (!drawLogged)
            {
                Debug.Log("[Key mapping] Window renderer active");
                drawLogged = true;
            }
            Event current = Event.current;
            // Captured before Capture runs, so an Escape that only cancels a capture does not also
            // close the window.
            bool wasCapturing = capture >= 0;
            Capture(current);
            if (!wasCapturing && !closing && current.type == EventType.KeyDown && current.keyCode == KeyCode.Escape)
            {
                current.Use();
                SettingsTheme.Click(true);
                StartCoroutine(CloseOnEscape());
            }
            // GUI state is saved here and restored in the finally block, including on the early
            // returns after Close.
            Matrix4x4 matrix = GUI.matrix;
            Color color = GUI.color;
            bool enabled = GUI.enabled;
            int depth = GUI.depth;
            try
            {
                Rect viewport = GalacticDisplayPlugin.SettingsViewport;
                // Fits the fixed 1672 by 941 canvas uniformly into the settings viewport and
                // centers it. A 1920 by 1080 viewport gives min(1.148, 1.148) ≈ 1.148 and nearly
                // no offset. The y term maps the viewport's bottom edge into GUI space, whose
                // origin is at the top.
                float scale = Mathf.Max(.001f, Mathf.Min(viewport.width / 1672f, viewport.height / 941f));
                GUI.matrix = Matrix4x4.TRS(new Vector3(viewport.x + (viewport.width - 1672f * scale) * .5f,
                    Screen.height - viewport.yMax + (viewport.height - 941f * scale) * .5f, 0), Quaternion.identity, Vector3.one * scale);
                GUI.color = Color.white;
                GUI.enabled = !closing;
                GUI.depth = -21000;
                SettingsTheme.Ready();
                SettingsTheme.Fill(new Rect(0, 0, 1672, 941), new Color(0, 0, 0, .65f));
                SettingsTheme.ConceptFrame(new Rect(164, 39, 1344, 799), false, true);
                GUI.Label(new Rect(200, 57, 1100, 58), "Key mapping", SettingsTheme.Title);
                if (SettingsTheme.Button(new Rect(1400, 49, 104, 88), "X", SettingsTheme.Close, true)) { Close(); return; }
                GUIStyle label = new GUIStyle(SettingsTheme.Label) { fontSize = 27 };
                GUIStyle binding = new GUIStyle(SettingsTheme.Blue) { fontSize = 25 };
                for (int c = 0; c < 2; c++)
                {
                    float x = c == 0 ? 205 : 870;
                    GUI.Label(new Rect(x + 250, 133, 160, 30), "Primary", SettingsTheme.Note);
                    GUI.Label(new Rect(x + 425, 133, 160, 30), "Alternate", SettingsTheme.Note);
                }
                for (int i = 0; i < Labels.Length; i++)
                {
                    // Items 0 to 6 fill the left column and 7 to 13 the right, with 72 units
                    // between rows.
                    int column = i / 7, row = i % 7;
                    float x = column == 0 ? 205 : 870, y = 172 + row * 72;
                    SettingsTheme.ConceptRow(new Rect(x, y, 600, 64));
                    GUI.Label(new Rect(x + 16, y, 225, 64), Labels[i], label);
                    for (int j = 0; j < 2; j++)
                        if (SettingsTheme.Button(new Rect(x + 245 + j * 172, y + 8, 160, 48), Binding(i, j), binding, true))
                        { capture = i; slot = j; status = "Press a key for " + Labels[i] + ". Esc cancels; Delete clears."; }
                }
                GUIStyle note = new GUIStyle(SettingsTheme.Note) { fontSize = 23, wordWrap = true };
                GUI.Label(new Rect(205, 690, 1260, 52), status, note);
                GUI.Label(new Rect(205, 740, 1260, 30), "Mouse buttons and wheel keep their existing functions. Changes apply when saved.", note);
                GUI.enabled = !closing;
                if (SettingsTheme.Button(new Rect(205, 780, 330, 44), "Restore defaults", SettingsTheme.Gray, true)) Defaults();
                if (SettingsTheme.Button(new Rect(900, 780, 250, 44), "Cancel", SettingsTheme.Gray, true)) { Close(); return; }
                // Save is disabled while a capture is pending, so a half-finished edit is never
                // written.
                GUI.enabled = !closing && capture < 0;
                if (SettingsTheme.Button(new Rect(1170, 780, 295, 44), "Save", SettingsTheme.Blue, true)) Save();
            }
            finally
            {
                GUI.matrix = matrix; GUI.color = color; GUI.enabled = enabled; GUI.depth = depth;
            }
        }

        /// <summary>
        /// Safe to call twice: scopeLocked guards the dispose, and only the active window clears
        /// the static field, because Close and then OnDestroy both call it.
        /// </summary>
        void Release()
        {
            if (scopeLocked) { backScope.Dispose(); scopeLocked = false; }
            if (active == this) active = null;
        }

        void Close()
        {
            Release();
            Destroy(this);
        }

        void OnDestroy() { Release(); }
    }

    internal static class PcKeymapEdits
    {
        /// <summary>
        /// Returns the first action, in index order, holding key in any slot other than the one
        /// being edited, compared without case; -1 means the key is free. It can return action
        /// itself when the key sits in that action's other slot.
        /// </summary>
        internal static int Conflict(SWFA.Port.PcControls.PcKeymap map, int action, int slot, string key)
        {
            for (int other = 0; other < map.Keys.Length; other++)
                for (int existing = 0; existing < map.Keys[other].Count; existing++)
                    if ((other != action || existing != slot) && string.Equals(map.Keys[other][existing], key, StringComparison.OrdinalIgnoreCase))
                        return other;
            return -1;
        }

        /// <summary>
        /// Replaces the slot if it exists and appends otherwise, so a key picked for the Alternate
        /// slot of an action with no bindings is stored at index 0 and then shows as Primary.
        /// </summary>
        internal static void Assign(SWFA.Port.PcControls.PcKeymap map, int action, int slot, string key)
        {
            if (map.Keys[action].Count > slot) map.Keys[action][slot] = key;
            else map.Keys[action].Add(key);
        }

        /// <summary>
        /// Removing a slot shifts later keys forward, so clearing Primary moves the Alternate key
        /// into Primary.
        /// </summary>
        internal static void Clear(SWFA.Port.PcControls.PcKeymap map, int action, int slot)
        {
            if (map.Keys[action].Count > slot) map.Keys[action].RemoveAt(slot);
        }

        /// <summary>
        /// Copies the default keys into the existing lists in place rather than replacing the
        /// draft, relying on both maps having the same number of actions.
        /// </summary>
        internal static void DefaultKeys(SWFA.Port.PcControls.PcKeymap map)
        {
            SWFA.Port.PcControls.PcKeymap defaults = SWFA.Port.PcControls.PcKeymap.Defaults();
            for (int i = 0; i < map.Keys.Length; i++) { map.Keys[i].Clear(); map.Keys[i].AddRange(defaults.Keys[i]); }
        }

        /// <summary>
        /// Writes the whole JSON to the ".pending" file first and then swaps it into place with
        /// File.Replace, or moves it into place when no file exists yet. A failed write therefore
        /// leaves the previous keymap file as it was.
        /// </summary>
        internal static void Save(SWFA.Port.PcControls.PcKeymap map, string path)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            string pending = path + ".pending";
            File.WriteAllText(pending, map.ToJson());
            if (File.Exists(path)) File.Replace(pending, path, null);
            else File.Move(pending, path);
        }
    }
}
