/*
 * Shows what opening a rune slot requires and how many of the user's cards meet it.
 */
using UnityEngine;

public class RuneSlotOpenPopup : BasePopup
{
    [SerializeField] private UILabel openConditionLabel;    // 테이블로 인한 수치 및 가공 정보
    [SerializeField] private UILabel achievement_title;     // 달성도

    #region 오픈 조건
    public void UpdateUI(int _era, int _slotNo) {
        var slotOpne = GameBridge.GetRuneSlotOpen(_era, _slotNo);
        var Req_Card_Grade = slotOpne.NEED_CARD_GRADE;
        var Req_Card_Level = slotOpne.NEED_CARD_LEVEL;
        string _eraStr = StringTable.GetEra(slotOpne.RUNE_SLOT_ERA);
        string _gradeStr = StringTable.Get(string.Format("CARD_GRADE_{0}", Req_Card_Grade));
        openConditionLabel.text = string.Format(StringTable.Get("RUNE_TEXT_SLOT_OPEN_TERMS_NEW"), Req_Card_Level, _eraStr, _gradeStr, slotOpne.NEED_CARD_AMOUNT);

        // A card counts when its era matches, its grade equals the required grade exactly and its
        // level is at least the required level; a higher-grade card does not count.
        int currCardNum = 0;
        var _cardEnumerator = MainSystem.user.CardList.GetValueEnumerator();
        while (_cardEnumerator.MoveNext()) {
            var value = _cardEnumerator.Current;
            if ((_era == value.CardProp.ERA.Value) && (Req_Card_Grade.Value == value.CardProp.GRADE.Value) && (Req_Card_Level.Value <= value.GetLevel()))
                ++currCardNum;
        }
        // Uses the same argument order as the condition text, with the count of qualifying cards
        // last.
        achievement_title.text = string.Format(StringTable.Get("RUNE_TEXT_SLOT_OPEN_ACHIEVEMENT_NEW"), Req_Card_Level, _eraStr, _gradeStr, currCardNum);
    }
    #endregion
}
