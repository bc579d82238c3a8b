/*
 * Draws one row of the rune set effect list: the set title, the linked skill's description and
 * value, and the next grade condition. Colors and the active marker follow whether the set is
 * active. RuneSetManagePopup calls UpdateUI for each row, and Awake hides the marker until then.
 */
using UnityEngine;

public class RuneSetListItem : MonoBehaviour, IScrollContollerItem
{
    [SerializeField] private Color EnableTextColor;
    [SerializeField] private Color DisableTextColor;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel optionNameLabel;
    [SerializeField] private UILabel optionValueLabel;
    [SerializeField] private UILabel nextConditionLabel;
    [SerializeField] private GameObject activeToggle;

    EraSkill.EarSetPageInfo curPageInfo;
    RuneSetGroup data;

    /// <summary>
    /// Each row reports a fixed height of 355 to the scroll controller.
    /// </summary>
    public float GetSize() { return 355; }

    public void Awake() {
        NGUITools.SetActiveSelf(activeToggle, false);
    }

    public void UpdateUI(RuneSetGroup _data, EraSkill.EarSetPageInfo _curPageInfo, bool _isEnable = false) {
        curPageInfo = _curPageInfo;
        data = _data;
        if (_data != null) {
            titleLabel.text = StringTable.Get(_data.RUNE_SET_TEXT_KEY);
            EquipSkillProperty _equipSkillProperty = GameBridge.GetEquipSkill(_data.RUNE_SET_SKILL_ID);
            if (_equipSkillProperty != null) {
                SetText(optionNameLabel, _equipSkillProperty.GetDescString, _isEnable ? EnableTextColor : DisableTextColor);
                SetText(optionValueLabel, _equipSkillProperty.Abil1ParamString, _isEnable ? EnableTextColor : DisableTextColor);
            }

            // The hundreds digit divided by 3 picks the grade text: for id 20604, 20604 % 1000 /
            // 100 = 6, and 6 / 3 = 2.
            int _grade = _data.RUNE_SET_GROUP_ID % 1000 / 100 / 3; // 영웅등급(3단계마다 변경)
            string _gradeStr = StringTable.Get(string.Format("DUNGEON_TEXT_GRADE_{0}", _grade));

            // For id 20604 the step is 4, so an active row shows 5 and an inactive one shows 4;
            // steps of 5 or more show the maximum-tier text instead.
            int _gradeRank = _data.RUNE_SET_GROUP_ID % 10; // 영웅등급 단계
            string _gradeRankStr = string.Format(StringTable.Get("RUNE_TEXT_SET_TERMS"), _isEnable ? (_gradeRank + 1) : _gradeRank );

            if(_gradeRank < 5)
                nextConditionLabel.text = string.Format("{0} - {1}", _gradeStr, _gradeRankStr);
            else
                nextConditionLabel.text = StringTable.Get("TIER_MSG_NEXT_TIER_MAX");

            NGUITools.SetActiveSelf(activeToggle, _isEnable);
        }
    }

    private void SetText(UILabel _label, string _text, Color _color) {
        _label.text = _text;
        _label.color = _color;
    }
}
