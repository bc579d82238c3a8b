using UnityEngine;

/// <summary>
/// 룬 장착 팝업
/// </summary>
public class RuneEquipPopup : AlertPricePopup
{
    /// <summary>
    /// 장착해제될 룬 슬롯 UI 
    /// </summary>
    [SerializeField] RuneListItem _slotOld = null;

    /// <summary>
    /// 새로 장착할 룬 슬롯 UI
    /// </summary>
    [SerializeField] RuneListItem _slotNew = null;

    /// <summary>
    /// 데이터 갱신 및 UI 갱신
    /// </summary>
    /// <param name="oldISN">장착해제될 룬의 isn</param>
    /// <param name="newISN">새로 장착할 룬의 Isn</param>
    /// <param name="_onOkEvent">OK 버튼 클릭 이벤트 함수</param>
    /// <param name="_onCloseEvent">닫기 버튼 클릭 이벤트 함수</param>
    public void UpdateUI(long oldISN, long newISN, System.Action _onOkEvent = null, System.Action _onCloseEvent = null)
    {
        //팝업 내 UI 갱신
        string strTitle = StringTable.Get("RUNE_TITLE_EQUIP");
        string strDesc = StringTable.Get("RUNE_TEXT_EQUIP_DESTRUCTION");
        // The base call runs first with no price, so the popup shows no cost; both callbacks pass
        // straight through to the base popup.
        base.UpdateUI(strTitle, strDesc, ProductPriceEnum.None, string.Empty, _onOkEvent, _onCloseEvent);

        //교체될 룬과 새로운 룬 data
        var oldData = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, oldISN);
        var newData = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, newISN);

        //각각의 슬롯 UI 갱신
        if (oldData != null)
        {
            _slotOld.UpdateRuneUI(oldData as EquipInventory.ItemRune, false);
        }

        // Each slot is filled only when its item exists; on a missing isn't, that slot keeps
        // whatever it last showed.
        if (newData != null)
        {
            _slotNew.UpdateRuneUI(newData as EquipInventory.ItemRune, false);
        }
    }
}
