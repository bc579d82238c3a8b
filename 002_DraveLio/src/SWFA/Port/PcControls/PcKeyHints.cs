/*
 * Puts shortcut-key labels on the player's card slots and skill button during a battle,
 * re-checking at most every half second. The first Update borrows a font from an existing UILabel
 * under the game. Each check then creates a child label named PcKeyHint on each slot, or updates
 * its text from the keymap. Reset clears the cached font and timer so the next Update searches for
 * a font again.
 */
using UnityEngine;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// 카드·스킬 슬롯 위의 단축키 숫자/글자 표시.
    /// </summary>
    public sealed class PcKeyHints
    {
        public const string HintName = "PcKeyHint";

        UIFont bitmapFont;
        Font trueTypeFont;
        bool fontSearched;
        float nextCheck;

        public void Reset() { bitmapFont = null; trueTypeFont = null; fontSearched = false; nextCheck = 0f; }

        /// <summary>
        /// 전투 중 슬롯을 찾아 표시를 붙인다 — 게임이 만든 슬롯이 파괴되면 같이 사라진다.
        /// 폰트는 게임 UI 의 기존 UILabel 에서 가져온다.
        /// </summary>
        public void Update(SingleModeGame game, PcKeymap map)
        {
            if (Time.unscaledTime < nextCheck) return;
            nextCheck = Time.unscaledTime + 0.5f;

            if (!fontSearched) FindFont(game);
            // If no font was found, no labels appear. Because fontSearched stays true, the search
            // is only repeated after Reset.
            if (bitmapFont == null && trueTypeFont == null) return;

            var selectCard = game.GetSelectCardSystem(UnitManager.playerEntityID);
            var list = selectCard != null ? selectCard.GetSlotList : null;
            if (list != null)
            {
                // Only slots 0–3 get hints, even when the list is longer.
                for (int i = 0; i < list.Length && i <= 3; i++)
                {
                    var unit = list[i];
                    if (unit != null && unit.GetWidget != null)
                        Ensure(unit.gameObject, unit.GetWidget, map.Hint(i));
                }
            }

            var skillControl = game.GetSkillControlSystem(UnitManager.playerEntityID);
            var skill = skillControl != null ? skillControl.PcSkillUnit : null;
            // The ability hint is skipped while MainSystem.level.mode.IsNoLeader() returns true.
            if (skill != null && skill.defaultIconSprite != null && !MainSystem.level.mode.IsNoLeader())
                Ensure(skill.gameObject, skill.defaultIconSprite, map.Hint(PcKeymap.Ability));
        }

        void FindFont(SingleModeGame game)
        {
            // The search includes inactive labels. The first TrueType font wins. Failing that, the
            // first dynamic bitmap font wins, and failing that, the first bitmap font of any kind.
            fontSearched = true;
            UILabel fallback = null;
            foreach (var l in game.GetComponentsInChildren<UILabel>(true))
            {
                if (l.trueTypeFont != null) { trueTypeFont = l.trueTypeFont; return; }
                if (l.bitmapFont != null && l.bitmapFont.isDynamic) { bitmapFont = l.bitmapFont; return; }
                if (fallback == null && l.bitmapFont != null) fallback = l;
            }
            if (fallback != null) bitmapFont = fallback.bitmapFont;
        }

        void Ensure(GameObject host, UIWidget frame, string text)
        {
            var existing = host.transform.Find(HintName);
            // An existing label only has its text refreshed, so keymap changes show up. An empty
            // text is applied to an existing label, but it never creates a new one.
            if (existing != null)
            {
                var label = existing.GetComponent<UILabel>();
                if (label != null && label.text != text) label.text = text;
                return;
            }
            if (string.IsNullOrEmpty(text)) return;

            // Ten above the host's next free depth, so the label draws over the slot's own
            // widgets.
            var hint = NGUITools.AddWidget<UILabel>(host, NGUITools.CalculateNextDepth(host) + 10);
            hint.name = HintName;
            if (trueTypeFont != null) hint.trueTypeFont = trueTypeFont;
            else hint.bitmapFont = bitmapFont;
            hint.fontSize = 22;
            hint.overflowMethod = UILabel.Overflow.ResizeFreely;
            hint.pivot = UIWidget.Pivot.TopLeft;
            hint.color = new Color(1f, 0.92f, 0.55f);
            hint.effectStyle = UILabel.Effect.Outline8;
            hint.effectColor = new Color(0f, 0f, 0f, 0.9f);
            hint.text = text;

            // 슬롯 프레임의 왼쪽 위 모서리에 붙인다(프레임 크기를 건드리지 않는다).
            var corners = frame.worldCorners;     // world: BL, TL, TR, BR
            var local = host.transform.InverseTransformPoint(corners[1]);
            // corners[1] is the frame's top-left corner. The offset puts the label 6 units right
            // of it and 4 units below it.
            hint.transform.localPosition = local + new Vector3(6f, -4f, 0f);
            hint.transform.localScale = Vector3.one;
        }
    }
}
