/*
 * Adds a battlefield picker to the training deck-edit menu, offering stage ids in a fixed range
 * that pass Valid. Start waits two frames, collects the valid stages and seeds the static
 * selection through Stage. It then finds the menu's existing buttons by their click-handler names,
 * re-anchors and resizes them, and adds previous/next arrow buttons beside the battle button. The
 * static selected field outlives any one menu, so Stage can resolve the battlefield for callers
 * elsewhere. Previous and Next go through Cycle, which drops stages that no longer validate, steps
 * with wraparound and rewrites the battle label in Refresh.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace SWFA.Port
{
    public sealed class TrainingBattlefieldSelector : MonoBehaviour
    {
        /// <summary>
        /// Static, so the choice carries over between menu instances; it starts at zero, which
        /// fails Valid and makes Stage fall back.
        /// </summary>
        private static int selected;
        private TrainingDeckEdit menu; private UILabel label;
        /// <summary>
        /// Filled once in Start in ascending id order; Cycle removes entries that have stopped
        /// validating.
        /// </summary>
        private readonly List<int> stages = new List<int>();

        /// <summary>
        /// Adds the component only when the menu has none, so repeated calls leave one selector
        /// bound to that menu.
        /// </summary>
        public static void Install(TrainingDeckEdit owner)
        {
            if (owner.GetComponent<TrainingBattlefieldSelector>() == null)
                owner.gameObject.AddComponent<TrainingBattlefieldSelector>().menu = owner;
        }

        private static bool Valid(int id)
        {
            // The range check runs first so out-of-range ids never reach the stage lookup.
            if (id < 40202 || id > 40213) return false;
            // A stage qualifies only if its record exists with a matching id, uses the 1vs1 config
            // and nav files, has a wait image and has a theme for its resource level.
            StageListProperty s = GameBridge.GetStageList(id);
            return s != null && (int)s.STAGE_ID == id && s.GAME_CONFIG == "1vs1.Config.json" && s.NAVIDATA == "1vs1.Level" && !string.IsNullOrEmpty(s.WAIT_IMG) && GameBridge.GetStageTheme((int)s.RESOURCE_LEVEL) != null;
        }

        /// <summary>
        /// Resolution order: keep the current selection if it still validates, else adopt
        /// nativeStage, else take the first valid id in the range, else throw. For example, with
        /// selected 0 and a valid nativeStage of 40205, it stores and returns 40205.
        /// </summary>
        public static int Stage(int nativeStage) { if (Valid(selected)) return selected; if (Valid(nativeStage)) return selected = nativeStage; for (int id = 40202; id <= 40213; id++) if (Valid(id)) return selected = id; throw new System.InvalidOperationException("No supported Training battlefield is available"); }

        private UIButton Button(string handler)
        {
            // Searches inactive children too, and matches the button whose onClick delegate
            // targets the menu and names the given handler method.
            foreach (UIButton candidate in menu.GetComponentsInChildren<UIButton>(true))
                foreach (EventDelegate e in candidate.onClick) if (e.target == menu && e.methodName == handler) return candidate;
            // Throws rather than returning null, so Start stops before laying out a partial menu.
            throw new System.InvalidOperationException("Missing Training button: " + handler);
        }

        private static UIWidget Widget(GameObject obj) { UIWidget w = obj.GetComponent<UIWidget>(); return w != null ? w : obj.AddComponent<UIWidget>(); }
        /// <summary>
        /// Anchors all four edges to the target's edges, left and bottom at relative 0 and right
        /// and top at relative 1, with pixel offsets; Rect(w, t, 8, 8, -8, -8) insets w by 8 px on
        /// every side.
        /// </summary>
        private static void Rect(UIWidget w, GameObject target, int l, int b, int r, int t)
        {
            w.transform.localScale = Vector3.one; w.pivot = UIWidget.Pivot.Center;
            w.SetAnchor(target, 0f, l, 0f, b, 1f, r, 1f, t);
        }
        private static void Hit(UIButton button, UIWidget visual)
        {
            // The button must already carry a BoxCollider2D, or the assignments below throw.
            BoxCollider2D hit = button.GetComponent<BoxCollider2D>();
            Vector3[] c = visual.worldCorners;
            // Corners 0 and 2 are the visual's bottom-left and top-right; once in the button's
            // local space their midpoint and difference give the collider's offset and size.
            Vector3 a = button.transform.InverseTransformPoint(c[0]), z = button.transform.InverseTransformPoint(c[2]);
            hit.offset = new Vector2((a.x + z.x) / 2f, (a.y + z.y) / 2f); hit.size = new Vector2(Mathf.Abs(z.x - a.x), Mathf.Abs(z.y - a.y));
        }

        private System.Collections.IEnumerator Start()
        {
            // Two yields defer the work two frames, so setup the menu does in its own first frames
            // is in place before its widgets are read and moved.
            yield return null; yield return null;
            for (int id = 40202; id <= 40213; id++) if (Valid(id)) stages.Add(id);
            // Only the returned id is used. Stage seeds selected and throws when no stage
            // validates, which ends the coroutine before any layout.
            int nativeStage; Stage(GameBridge.FindStageId(BattleEnum.Off_Training, TimerManager.currServerTime, out nativeStage));

            UIButton battle = Button("OnClick_Training"), switchButton = Button("OnClick_SwitchDeck"), sortButton = Button("OnClick_SortMenu");
            UIWidget battleWidget = battle.GetComponent<UIWidget>();
            // Every control below is anchored to this same root, so they share one frame of
            // reference.
            GameObject root = battleWidget.leftAnchor.target.gameObject;
            battleWidget.transform.localScale = Vector3.one;
            // Horizontal offsets are measured from root's right edge, giving a 260 px wide button;
            // vertical offsets from root's middle place it 128 px tall, between 410 and 282 px
            // below centre.
            battleWidget.SetAnchor(root, 1f, -345, 0.50f, -410, 1f, -85, 0.50f, -282);
            foreach (UISprite sprite in battle.GetComponentsInChildren<UISprite>(true))
            {
                // The "box" sprite fills the whole button; every other sprite leaves the bottom 60
                // px clear.
                if (sprite.spriteName == "box") Rect(sprite, battleWidget.gameObject, 0, 0, 0, 0);
                else Rect(sprite, battleWidget.gameObject, 0, 60, 0, 0);
            }
            label = battle.GetComponentInChildren<UILabel>(true);
            // Localisation is turned off so it cannot overwrite the text written by Refresh.
            foreach (UILocalize loc in label.GetComponents<UILocalize>()) loc.enabled = false;
            Rect(label, battleWidget.gameObject, 8, 8, -8, -8);
            label.fontSize = 30; label.maxLineCount = 2; label.overflowMethod = UILabel.Overflow.ShrinkContent; label.alignment = NGUIText.Alignment.Center;
            // The hit area follows the first UISprite found on the button or its children.
            Hit(battle, battle.GetComponentInChildren<UISprite>(true));

            UIWidget switchWidget = switchButton.GetComponent<UIWidget>();
            switchWidget.transform.localScale = Vector3.one;
            // Same 260 px width as the battle button, placed 247 to 375 px above root's middle.
            switchWidget.SetAnchor(root, 1f, -345, 0.50f, 247, 1f, -85, 0.50f, 375);
            foreach (UISprite sprite in switchButton.GetComponentsInChildren<UISprite>(true))
            {
                // The icon keeps a 44 px wide strip on the left (260 − 18 − 198) and is 38 px tall
                // (128 − 45 − 45); the label starts at 65 px to clear it.
                if (sprite.spriteName == "training_button_icon") Rect(sprite, switchWidget.gameObject, 18, 45, -198, -45);
                else Rect(sprite, switchWidget.gameObject, 0, 0, 0, 0);
            }
            UILabel switchLabel = switchButton.GetComponentInChildren<UILabel>(true);
            Rect(switchLabel, switchWidget.gameObject, 65, 12, -8, -12);
            switchLabel.fontSize = 28; switchLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            Hit(switchButton, switchWidget);

            UISprite texture = null, arrow = null;
            foreach (UISprite sprite in sortButton.GetComponentsInChildren<UISprite>(true))
            {
                if (sprite.spriteName == "box_black") texture = sprite;
                if (sprite.spriteName == "Arrow_Flat") arrow = sprite;
            }
            // Both the background and the arrow sprite are required because the layout below
            // anchors to them.
            if (texture == null || arrow == null) throw new System.InvalidOperationException("Training filter visual missing");
            Transform filterRoot = sortButton.transform.parent;
            // The sort button's parent is given a widget if it lacks one, so it can be anchored as
            // a 52 px tall strip.
            UIWidget filter = Widget(filterRoot.gameObject);
            filter.transform.localScale = Vector3.one;
            filter.SetAnchor(root, 1f, -345, 0.50f, 164, 1f, -85, 0.50f, 216);
            // The button is reset to its parent's origin so its anchored children line up with the
            // filter strip.
            sortButton.transform.localPosition = Vector3.zero;
            sortButton.transform.localScale = Vector3.one;
            Rect(texture, filter.gameObject, 0, 0, 0, 0);
            UILabel deckLabel = sortButton.GetComponentInChildren<UILabel>(true);
            Rect(deckLabel, filter.gameObject, 16, 2, -40, -2);
            deckLabel.fontSize = 30;
            // The arrow takes a 24 px wide, 16 px tall slot at the strip's right end.
            Rect(arrow, filter.gameObject, 220, 18, -16, -18);
            Hit(sortButton, texture);
            // Every other child row is shrunk by a fixed factor and shifted so its widgets'
            // top-right extent lands at (130, −34) in filterRoot space; a row whose maximum x is
            // 100 moves right by 30.
            foreach (Transform row in filterRoot)
            {
                if (row == sortButton.transform) continue;
                row.localScale = Vector3.one * 0.74285716f;
                row.localPosition = new Vector3(0f, -26f, row.localPosition.z);
                float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;
                foreach (UIWidget w in row.GetComponentsInChildren<UIWidget>(true))
                    foreach (Vector3 c in w.worldCorners)
                    {
                        Vector3 local = filterRoot.InverseTransformPoint(c);
                        maxX = Mathf.Max(maxX, local.x); maxY = Mathf.Max(maxY, local.y);
                    }
                // A row with no widgets leaves the maxima infinite and keeps only the first
                // placement.
                if (!float.IsInfinity(maxX)) row.localPosition += new Vector3(130f - maxX, -34f - maxY, 0f);
            }
            CreateArrow(battleWidget, arrow, -1); CreateArrow(battleWidget, arrow, 1);
            Refresh();
        }

        private void CreateArrow(UIWidget host, UISprite source, int direction)
        {
            // The object name also tells FillTriangle which way to point.
            GameObject root = new GameObject(direction < 0 ? "Previous Training battlefield" : "Next Training battlefield");
            // A sibling of the host on its layer, so it renders in the same parent; depth +2 draws
            // it above the host.
            root.layer = host.gameObject.layer; root.transform.SetParent(host.transform.parent, false);
            UIWidget w = Widget(root);
            w.depth = host.depth + 2;
            // The previous arrow spans 74 to 10 px left of the host's left edge, the next arrow 10
            // to 74 px right of its right edge; both are 64 px wide and match the host's height.
            w.SetAnchor(host.gameObject, direction < 0 ? 0f : 1f, direction < 0 ? -74 : 0 + 10, 0f, 0,
                direction < 0 ? 0f : 1f, direction < 0 ? -10 : 74 + 0, 1f, 0);
            GameObject tri = new GameObject("Triangle");
            tri.layer = root.layer; tri.transform.SetParent(root.transform, false);
            UITexture t = tri.AddComponent<UITexture>();
            // A tinted white texture is inset 6 px on each side, leaving a 52 px shape that the
            // post-fill hook reshapes into a triangle.
            t.mainTexture = Texture2D.whiteTexture; t.width = 52; t.height = host.height; t.depth = 10; t.color = new Color(0.23f, 0.36f, 0.49f, 1f);
            Rect(t, root, 6, 0, -6, 0); t.onPostFill = FillTriangle;
            root.AddComponent<BoxCollider2D>().size = new Vector2(64, host.height);
            // The collider starts at the strip size and then follows the widget's size.
            w.autoResizeBoxCollider = true;
            UIButton b = root.AddComponent<UIButton>();
            // Colour tweens act on the triangle; hover equals the default, so only pressing
            // darkens it.
            b.tweenTarget = tri; b.defaultColor = t.color; b.hover = t.color; b.pressed = new Color(.18f, .29f, .40f, 1f);
            // The host's click sound, if any, is copied so the arrows sound like the battle
            // button.
            UIPlaySound sound = host.GetComponent<UIPlaySound>();
            if (sound != null)
            {
                UIPlaySound copy = root.AddComponent<UIPlaySound>();
                copy.audioClip = sound.audioClip; copy.trigger = sound.trigger; copy.volume = sound.volume; copy.pitch = sound.pitch;
            }
            EventDelegate.Add(b.onClick, direction < 0 ? new EventDelegate.Callback(Previous) : new EventDelegate.Callback(Next));
        }
        /// <summary>
        /// drawingDimensions holds (left, bottom, right, top). The quad's first three vertices
        /// become a triangle pointing left for Previous and right otherwise, and the fourth
        /// collapses onto the third.
        /// </summary>
        private static void FillTriangle(UIWidget widget, int offset, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> colors)
        {
            Vector4 r = widget.drawingDimensions; float middleY = (r.y + r.w) * .5f;
            if (widget.transform.parent.name.StartsWith("Previous"))
            {
                verts[offset] = new Vector3(r.z, r.y, 0); verts[offset + 1] = new Vector3(r.x, middleY, 0); verts[offset + 2] = new Vector3(r.z, r.w, 0);
            }
            else
            {
                verts[offset] = new Vector3(r.x, r.y, 0); verts[offset + 1] = new Vector3(r.x, r.w, 0); verts[offset + 2] = new Vector3(r.z, middleY, 0);
            }
            verts[offset + 3] = verts[offset + 2];
        }

        public void Previous() { Cycle(-1); }
        public void Next() { Cycle(1); }
        private void Cycle(int direction)
        {
            // Clicks are ignored while BackButtonScope.Use is false, while loading is shown, or
            // when no stages remain.
            if (!BackButtonScope.Use || Loading.IsVisibleCachedGameObject || stages.Count == 0) return;
            stages.RemoveAll(id => !Valid(id));
            if (stages.Count == 0) return;
            // IndexOf gives −1 when selected is absent. With 5 stages, index 4 and direction 1
            // give (4 + 1 + 5) % 5 = 0; index −1 and direction 1 give the first stage.
            int index = stages.IndexOf(selected); selected = stages[(index + direction + stages.Count) % stages.Count]; Refresh();
        }
        private void Refresh()
        {
            // Stage re-resolves the selection first, so the lookup uses a stage that passes Valid,
            // and it throws if none does.
            StageListProperty stage = GameBridge.GetStageList(Stage(selected));
            // Resource level 9 shows the fixed name "ENDOR"; every other level reads MAP_TITLE_
            // followed by the level number from the string table.
            string name = (int)stage.RESOURCE_LEVEL == 9 ? "ENDOR" : StringTable.Get("MAP_TITLE_" + ((int)stage.RESOURCE_LEVEL).ToString());
            label.fontSize = 30; label.maxLineCount = 2; label.text = StringTable.Get("TRAINING_START") + " On\n" + name;
        }
    }
}
