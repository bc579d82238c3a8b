/*
 * Fills the three rune set rows for one era and page. Each row's set group id is built from the
 * era and the grade the page reports for sets 3, 6 and 9.
 */
using UnityEngine;

public class RuneSetManagePopup : BasePopup
{
    [SerializeField, Header("셋트효과 리스트")] private UIScrollView listAreaScroll;
    [SerializeField] private UIPanel listAreaPanel;
    [SerializeField] private Transform listAreaParent;
    [SerializeField] private RuneSetListItem[] list_item;

    int currentEraID = 0;
    EraSkill.EarSetPageInfo curPageInfo;
    
    public void UpdateUI(int _currentEarID, EraSkill.EarSetPageInfo _curPageInfo) {
        curPageInfo = _curPageInfo;
        currentEraID = _currentEarID;

        // Ids take the form era * 10000 + set * 100 + grade, with the grade raised to at least 1.
        // For era 2 with grade 0 on set 3 the id is 20301 and the row shows inactive; grade 4
        // gives 20304, shown active.
        int _id = currentEraID * 10000;
        
        int _equipGrade = curPageInfo.GetGroupGrade(3, 0, 0);
        int _id2 = _id + 300 + Mathf.Max(1, _equipGrade);
        if (null != list_item[0])
            list_item[0].UpdateUI(GameBridge.GetRuneSetGroup(_id2), curPageInfo, _equipGrade != 0);
        
        _equipGrade = curPageInfo.GetGroupGrade(6, 0, 0);
        _id2 = _id + 600 + Mathf.Max(1, _equipGrade);
        if (null != list_item[1])
            list_item[1].UpdateUI(GameBridge.GetRuneSetGroup(_id2), curPageInfo, _equipGrade != 0);

        _equipGrade = curPageInfo.GetGroupGrade(9, 0, 0);
        _id2 = _id + 900 + Mathf.Max(1, _equipGrade);
        if (null != list_item[2])
            list_item[2].UpdateUI(GameBridge.GetRuneSetGroup(_id2), curPageInfo, _equipGrade != 0);
    }
}
