/*
 * Extends the price alert with a preview of one rune from the equipment inventory. UpdateUI shows
 * the price on the button with its currency icon and hides the sale info. UpdateUI_Rune_SellEquip
 * turns the button into a plain OK button, moves the price text into the sale info block and shows
 * that block.
 */
using System;
using UnityEngine;

public class RuneSlotOneAlertPopup : AlertPricePopup
{
    [SerializeField] RuneListItem _runeItem;
    [SerializeField] UISprite _additional_btnIconSprite;

    // 룬 판매, 장착해제 용 추가정보
    [SerializeField] GameObject _SellInfo;              // 판매시 보여줄 정보
    [SerializeField] protected UISprite _SellInfoIcon;
    [SerializeField] protected UILabel _SellInfoLabel;

    public void UpdateUI(long isn, string title, string desc, ProductPriceEnum _priceType, string btnText, Action _onOkEvent = null, Action _onCloseEvent = null)
    {
        base.UpdateUI(title, desc, _priceType, btnText, _onOkEvent, _onCloseEvent);

        if (null != _additional_btnIconSprite) {
            // The icon sprite changes only for a real currency, and the icon is hidden when the
            // type is None.
            if (_priceType != ProductPriceEnum.None) {
                _additional_btnIconSprite.spriteName = StringTable.GetPriceSprite(_priceType);
            }
            _additional_btnIconSprite.gameObject.SetActive(ProductPriceEnum.None != _priceType);
        }
       
        NGUITools.SetActive(_SellInfo, false);


        var Equip = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, isn);
        if (Equip != null)
        {
            _runeItem.UpdateRuneUI(Equip as EquipInventory.ItemRune, false);            
        }
    }

    #region 룬 판매할때 표시 UI 안내 Text 넣어주기
    public void UpdateUI_Rune_SellEquip(long isn, string title, string desc, ProductPriceEnum _priceType, string btnText, Action _onOkEvent = null, Action _onCloseEvent = null)
    {
        base.UpdateUI(title, desc, _priceType, StringTable.Get("BTN_OK"), _onOkEvent, _onCloseEvent);
        
        // As in UpdateUI, the sale icon is left as it was when no currency is given.
        if (_priceType != ProductPriceEnum.None) {
            _SellInfoIcon.spriteName = StringTable.GetPriceSprite(_priceType);
        }
        _SellInfoLabel.text = btnText;
        NGUITools.SetActive(_SellInfo, true);
        
        _btnToggle.Set(false, true);


        // The preview is drawn only when the number still matches an inventory item.
        var Equip = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, isn);
        if (Equip != null) {
            _runeItem.UpdateRuneUI(Equip as EquipInventory.ItemRune, false);
        }
    }
    #endregion

}
