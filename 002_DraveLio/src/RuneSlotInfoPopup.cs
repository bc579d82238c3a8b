/*
 * Shows one rune, picked by its inventory number, and offers upgrade, option change, unequip and
 * sell actions. UpdateUI must run first: it stores the era, page and slot context and the caller's
 * callbacks, then reads the rune from the equipment inventory. Each action opens a confirmation or
 * upgrade popup and sends a server request. The response is applied to the user's resources and
 * inventory, and then this popup is refreshed, or closed with a report back through the matching
 * callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class RuneSlotInfoPopup : BasePopup
{
    /// <summary>
    /// Inventory number of the shown rune, kept so the entry can be looked up again after the
    /// inventory is rebuilt.
    /// </summary>
    long _isn;
    int _curEra = -1;
    int _curPageNo = -1;
    int _equipSlotNo = -1;
    EquipInventory.ItemRune _data;
    Action<bool, bool> onUnEquip;
    Action<bool, bool> onModify;
    Action<bool, bool> onSell;
    Action<int> onUpgrade;
    Action onOpenManage;
    [SerializeField] RuneListItem _runeItem;
    [SerializeField] UIButton _UpgradeBtn;
    [SerializeField] UILabel _Sell_EquipBtnLabel;

    /// <summary>
    /// onUpgrade is handed on to the upgrade popup rather than called here.
    /// </summary>
    public void UpdateUI(long isn, int _curEra = -1, int _curPageNo = -1, int _equipSlotNo = -1, Action<bool, bool> _onUnEquip = null, Action<bool, bool> _onModify = null, Action<bool, bool> _onSell = null, Action _onOpenManage = null, Action<int> _onUpgrade = null)
    {
        this.onUnEquip = _onUnEquip;
        this.onModify = _onModify;
        this.onSell = _onSell;
        this.onOpenManage = _onOpenManage;
        this.onUpgrade = _onUpgrade;
        this._isn = isn;
        this._curEra = _curEra;
        this._curPageNo = _curPageNo;
        this._equipSlotNo = _equipSlotNo;
        // The cast yields null if the item is missing or is not a rune; the preview is only
        // redrawn when it succeeds.
        _data = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, isn) as EquipInventory.ItemRune;
        if (_data != null)
        {
            _runeItem.UpdateRuneUI(_data, false);
        }

        _UpgradeBtn.isEnabled = _data.GRADE<5; //룬은 5강까지 가능
        // For an equipped rune the second button unequips it; for any other rune it sells it.
        // OnClickSell_EquipBtn branches on the same flag.
        if (_data.IS_EQUIP)
        {
            _Sell_EquipBtnLabel.text = StringTable.Get("RUNE_BTN_UNEQUIP");
        }
        else
        {
            _Sell_EquipBtnLabel.text = StringTable.Get("RUNE_BTN_SELL");
        }
    }

    #region 룬 강화
    public void OnClickUpgradeBtn()
    {
        var PopUp = MainSystem.ui.main.Popup.CreatePopup<RuneUpgradePopup>();
        // UpdateSlot_N_GrowScene becomes the upgrade popup's refresh callback, and onUpgrade is
        // passed through untouched.
        PopUp.UpdateUI(_curEra, _curPageNo, _equipSlotNo, _data.ISN, UpdateSlot_N_GrowScene, onUpgrade);
    }

    void UpdateSlot_N_GrowScene(bool tf, bool _isRedraw)
    {
        // Looked up again by the stored number because the change may have replaced the inventory
        // entry held in _data.
        _data = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, _isn) as EquipInventory.ItemRune;
        if (_data != null)
        {
            _runeItem.UpdateRuneUI(_data, false);
        }

        _UpgradeBtn.isEnabled = _data.GRADE < 5; //룬은 5강까지 가능
        // The refresh flags are forwarded unchanged to the opener.
        if (null != onModify)
        {
            onModify(tf, _isRedraw);
        }
    }
    #endregion

    #region 룬 옵션 개편비용 완납 처리
    public void OnClickModifyBtn() {
        var PopUp = MainSystem.ui.main.Popup.CreatePopup<RuneSlotOneAlertPopup>();
        // The number is copied before the closures so the request and the inventory update use the
        // rune chosen at click time.
        var ISN = _data.ISN;
        PopUp.UpdateUI(ISN, StringTable.Get("RUNE_TITLE_OPTION_CHANGE"), StringTable.Get("RUNE_TEXT_OPTION_CHANGE"), ProductPriceEnum.Gold, StringTable.GetNumber("N0", _data.ModifyCost),
        () => {
            // The request is sent from the callback given to IsPurchasable, which is checked
            // against ModifyCost in gold.
            MainSystem.user.IsPurchasable(ProductPriceEnum.Gold, _data.ModifyCost, () => {
                WWWHelper.RuneOptionModify(ISN, (WWWResponse.RuneOptionModify _response) => {
                    if (WWWError.IsSuccess(_response)) {
                        MainSystem.user.ApplyResource(_response);
                        // Modify swaps the rune to the new item id from the response; the popup
                        // refreshes only when that swap succeeds.
                        if (InventorySystem.Equip.Modify(EquipInventory.Type.Rune, ISN, _response.new_equip_item_id)) {
                            UpdateSlot_N_GrowScene(true, true);
                            //룬 상태가 변하면 버튼의 상태를 바꾸는 코드를 슬롯으로 추가해준다.
                            if (_data.IS_EQUIP) {
                                _Sell_EquipBtnLabel.text = StringTable.Get("RUNE_BTN_UNEQUIP");
                            }
                            else {
                                _Sell_EquipBtnLabel.text = StringTable.Get("RUNE_BTN_SELL");
                            }
                        }
                        // Returning true marks the response as handled here; other error codes
                        // return false.
                        return true;
                    }
                    else if (WWWError.IsError(_response, ErrorCode.NOT_ENOUGH_CONSUMED_ITEM)) {
                       // A missing-material error shows an OK alert with MainSystem.ReturnToTitle
                       // as its callback.
                       MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "에러 처리 : 재료 없음.", false, MainSystem.ReturnToTitle);
                        return true;
                    }
                    return false;
                });
            });
        }, null);
    }
    #endregion

    #region 룬 장착 해제 혹은 판매
    public void OnClickSell_EquipBtn() {
        // Unequipping needs free room in the rune inventory; when it is full the manage alert
        // opens instead and nothing is sent.
        if (_data.IS_EQUIP)
        {
            if (!InventorySystem.isRuneInventoryFull())
            {
                UnEquip();
            }
            else
            {
                InventorySystem.GotoRuneManageAlertPopup();
            }
        }
        else
        {
            Sell();
        }
    }
    #endregion

    #region 룬 장착 해제
    void UnEquip() {
        var PopUp = MainSystem.ui.main.Popup.CreatePopup<RuneSlotOneAlertPopup>();
        var ISN = _data.ISN;
        // The cost and its currency come from the game settings, not from the rune.
        var unEquipCost = GameBridge.Setting.RUNE_UNEQUIP_PRICE;
        var unEquipCostType = (ProductPriceEnum)GameBridge.Setting.RUNE_UNEQUIP_PRICE_TYPE.Value;
        PopUp.UpdateUI(ISN, StringTable.Get("RUNE_TITLE_UNEQUIP"), StringTable.Get("RUNE_TEXT_UNEQUIP"),
            unEquipCostType, StringTable.GetNumber("N0", unEquipCost),
        () => {
            MainSystem.user.IsPurchasable(unEquipCostType, unEquipCost, () => {
                // Only the last digit of the slot number is sent, so slot 23 goes as 3.
                WWWHelper.RuneUnEquip(ISN, _curEra, _curPageNo, _equipSlotNo % 10, (WWWResponse.RuneUnEuqip _response) => {
                    if (WWWError.IsSuccess(_response)) {
                        //전투데이터 로그
                        var gold = MainSystem.user.Cash;
                        var era = MainSystem.user.EraSkillData.info[_curEra];
                        if (era == null)
                        {
                            UnityEngine.Debug.LogError("Era 정보가 없습니다.");
                        }
                        List<KeyValuePair<int, long>> changeRunes = new List<KeyValuePair<int, long>>();
                        changeRunes.AddRange(era.CurPage.EquipISNList);
                        var current = InventorySystem.RuneCurCount;
                        var max = InventorySystem.RuneMaxCount;

                        MainSystem.user.ApplyResource(_response);
                        // Era data and the equipment inventory are rebuilt from the response, so
                        // the era entry is read again for the after list.
                        MainSystem.user.EraSkillData.Init(_response.era_info);
                        InventorySystem.InitEquip(_response.equipment_inventory);

                        era = MainSystem.user.EraSkillData.info[_curEra];
                        List<KeyValuePair<int, long>> afterRunes = era.CurPage.EquipISNList;

                        NMLogSender.CombatdataUnequip(_curEra, era.CurPageNo, _equipSlotNo, ISN, changeRunes, afterRunes,
                            gold, (MainSystem.user.Cash - gold), unEquipCost, MainSystem.user.Cash, current, max);

                        // The opener is told before the popup closes.
                        if (null != onUnEquip) {
                            onUnEquip(true, false);
                        }
                        OnCloseClick();
                        return true;
                    }
                    else if (WWWError.IsError(_response, ErrorCode.NOT_ENOUGH_CONSUMED_ITEM)) {
                        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "에러 처리 : 재료 없음.", false, MainSystem.ReturnToTitle);
                        return true;
                    }
                    return false;
                });

            });
        }, null);
    }
    #endregion

    #region 룬 판매
    void Sell() {
        var PopUp = MainSystem.ui.main.Popup.CreatePopup<RuneSlotOneAlertPopup>();
        var ISN = _data.ISN;
        // The price is read before the sale because the inventory is rebuilt from the response
        // before the toast shows it.
        int _price = _data.SellPrice;

         PopUp.UpdateUI_Rune_SellEquip(ISN, StringTable.Get("RUNE_TITLE_SELL"), StringTable.Get("RUNE_TEXT_SELL"),
            ProductPriceEnum.Gold, StringTable.GetNumber("N0", _data.SellPrice), () => {

            // The sale request takes a list of (item id, inventory number) pairs; here it holds
            // just this rune.
            List<KeyValuePair<int, long>> _sellList = new List<KeyValuePair<int, long>>() { new KeyValuePair<int, long>(_data.ID, ISN) };

            WWWHelper.RuneSell(_sellList.ToArray(), (WWWResponse.RuneSell _response) => {
                if (WWWError.IsSuccess(_response)) {
                    //전투데이터 로그
                    var gold = MainSystem.user.Gold;
                    var current = InventorySystem.RuneCurCount;
                    var max = InventorySystem.RuneMaxCount;

                    MainSystem.user.ApplyResource(_response);
                    InventorySystem.InitEquip(_response.equipment_inventory);

                    // The gold change is the response's gold minus the amount read before applying
                    // it.
                    NMLogSender.CombatdataSell(_sellList, gold, (_response.Gold - gold), 0, MainSystem.user.Gold, current, max);

                    if (null != onSell) {
                        onSell(true, false);
                    }

                    OnCloseClick();

                    // 토스트 표시
                    var toast = MainSystem.ui.main.Popup.toastMission;
                    // The toast's callback plays the gold reward effect from a copy of the toast's
                    // reward root.
                    toast.ShowMessage(1, _price, 0, false, () => {
                        MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Gold, Util.ToFloating(Util.ToCopy(toast.rewardRoot)));
                    });
                    return true;
                }
                else if (WWWError.IsError(_response, ErrorCode.NOT_ENOUGH_CONSUMED_ITEM)) {
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "에러 처리 : 재료 없음.", false, MainSystem.ReturnToTitle);
                    return true;
                }
                return false;
            });

        }, null);
    }
    #endregion
}
