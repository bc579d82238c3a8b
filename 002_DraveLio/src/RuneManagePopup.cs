/*
 * Drives a popup that lists the player's unequipped runes and rune upgrade materials in two scroll
 * lists. From it the player can open a rune's detail popup, pick up to ten entries for a bulk
 * sell, or expand rune inventory slots for cash. Each list is rebuilt from the inventory into a
 * visible list, sorted, and fed to a ScrollController whose create and update callbacks bind rows
 * by index. Selection lives in selectedList as pairs shared by both tabs, so switching tabs or
 * eras clears it first. Sell and expansion responses reapply resources and inventory, log before
 * and after values, then refresh the current tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RuneManagePopup : BasePopup
{
    [SerializeField]
    private RuneListItem itemRuneListPrefab;
    [SerializeField]
    private RuneListItem itemMaterialListPrefab;

    [Header("첫번쨰 리스트 Rune")]
    [SerializeField]
    private UIScrollView listAreaScroll_Rune;
    [SerializeField]
    private UIPanel listAreaPanel_Rune;
    [SerializeField]
    private Transform listAreaParent_Rune;
    /// <summary>
    /// Binds rune rows by index into visibleRuneList; Awake wires its create and update callbacks
    /// before any list is built.
    /// </summary>
    private ScrollController<RuneListItem> listScrollCtrl = new ScrollController<RuneListItem>();
    /// <summary>
    /// Unequipped runes that pass the sort filter, in the order rows are shown; rebuilt on every
    /// rune list refresh.
    /// </summary>
    private List<EquipInventory.ItemRune> visibleRuneList = new List<EquipInventory.ItemRune>();
    [Header("두번쨰 리스트 Matrial")]
    [SerializeField]
    private UIScrollView listAreaScroll_Material;
    [SerializeField]
    private UIPanel listAreaPanel_Material;
    [SerializeField]
    private Transform listAreaParent_Material;
    private ScrollController<RuneListItem> listMatrialScrollCtrl = new ScrollController<RuneListItem>();
    /// <summary>
    /// Material codes built as slot key * 1000 + position, e.g. key 5 with three entries gives
    /// 5000, 5001 and 5002; kept sorted descending.
    /// </summary>
    private List<int> visibleMaterialList = new List<int>();

    [SerializeField]
    private RuneEraSortFilter sortFilter;

    /// <summary>
    /// Keyed by rune ISN; true when the rune alarm for that ISN is nonzero. An entry is removed
    /// once its row is clicked, so that row's new icon goes away.
    /// </summary>
    private Dictionary<long, bool> runeNewIconList = new Dictionary<long, bool>();
    /// <summary>
    /// Holds only codes marked new; a code is added when its position is below the alarm count for
    /// its slot key.
    /// </summary>
    private Dictionary<int, bool> materialNewIconList = new Dictionary<int, bool>();

    /// <summary>
    /// Invoked by UpdateCurrentTab with false and the redraw flag, after the tab has been
    /// refreshed.
    /// </summary>
    public Action<bool, bool> WillUpdate;

    enum Tab
    {
        None = -1,
        Rune,
        Material,
    };

    /// <summary>
    /// Starts at None so the first ChangeView always rebuilds a list.
    /// </summary>
    private Tab currentTab = Tab.None;
    /// <summary>
    /// When true, runes are ordered by grade ascending; when false, descending.
    /// </summary>
    private bool sortByRank = true;

    [Header("하단 선택된 데이터 카드 선택 텍스트")]
    [SerializeField]
    private UILabel[] selectedRuneLabel;

    /// <summary>
    /// Selected entries as (id, key). Runes use (ID, ISN) and materials use (code / 1000, code). A
    /// row counts as selected only when the whole pair matches, and SelectItem caps the list at
    /// ten.
    /// </summary>
    private List<KeyValuePair<int, long>> selectedList = new List<KeyValuePair<int, long>>();

    /// <summary>
    /// In multi-select mode shows the formatted selection count, or an empty text at zero
    /// selections; otherwise shows the fixed sell hint on every label.
    /// </summary>
    private void SetSelectedRuneLabel()
    {
        if (selectedRuneLabel == null)
            return;

        if (isMultiSelectMode)
        {
            int count = selectedList.Count;
            for (int i = 0, max = selectedRuneLabel.Length; i < max; ++i)
                selectedRuneLabel[i].text = count == 0 ? string.Empty : string.Format(StringTable.Get("RUNE_TEXT_SELL_NOTICE_NOW"), count);
        }
        else
        {
            for (int i = 0, max = selectedRuneLabel.Length; i < max; ++i)
                selectedRuneLabel[i].text = StringTable.Get("RUNE_TEXT_SELL_NOTICE");
        }
    }

    [Header("탭")]
    [SerializeField]
    private UIToggle[] tabAreaToggle;

    [Header("시대 탭")]
    [SerializeField]
    private UIButton[] btnEra;

    [SerializeField]
    [Header("리스트 Toggle")]
    private UIToggle runeListToggle;
    [SerializeField]
    private UIToggle materialListToggle;

    /// <summary>
    /// UpdateUI compares this against each era button's array index, but OnClickEraIcon sets it
    /// from the button's name.
    /// </summary>
    private int currentEraID = 0;

    /// <summary>
    /// When true, runes of equal grade are ordered by OPTION_DATA ascending; when false,
    /// descending.
    /// </summary>
    bool sortByType = false;
    /// <summary>
    /// Registers row create and bind callbacks with both scroll controllers before anything is
    /// shown. The sort filter starts hidden, and its changes rebuild only the rune list.
    /// </summary>
    protected void Awake()
    {
        listScrollCtrl.Initialize(listAreaParent_Rune, listAreaPanel_Rune, listAreaScroll_Rune, 10.0f);
        listScrollCtrl.CreateItem += CreateRuneList;
        listScrollCtrl.UpdateItem += UpdateRuneItemList;

        listMatrialScrollCtrl.Initialize(listAreaParent_Material, listAreaPanel_Material, listAreaScroll_Material, 10.0f);
        listMatrialScrollCtrl.CreateItem += CreateMaterialList;
        listMatrialScrollCtrl.UpdateItem += UpdateMaterialItemList;

        sortFilter.SetActive(false);
        sortFilter.Initialize(UpdateSortingEvent);

        // Sets the labels before the first refresh; isMultiSelectMode is still false at this
        // point.
        SetSelectedRuneLabel();
    }

    private void UpdateSortingEvent()
    {
        UpdateRuneListUI();
    }

    protected void OnEnable()
    {
        UpdateUI();
    }

    /// <summary>
    /// Runs on every enable. ChangeView rebuilds the list only if the current tab is not already
    /// Rune, and the last call leaves multi-select mode without clearing the selection.
    /// </summary>
    public void UpdateUI()
    {
        sortFilter.UpdateSortUI();

        //선택된 시대 업데이트
        for (int i = 0, max = btnEra.Length; i < max; ++i)
        {
            UIButton button = btnEra[i];
            bool enable = true;
            if (i == currentEraID)
                enable = false;
            btnEra[i].isEnabled = enable;
        }

        //기본 탭은 무조건 Rune
        ChangeView(Tab.Rune);

        UpdateSlotCountLabel();

        DisableMultiSelectMode(false);
    }

    /// <summary>
    /// Rows from both tabs report clicks to SelectItem and start unselected; the scroll controller
    /// reuses them for other indices.
    /// </summary>
    private RuneListItem CreateRuneList()
    {
        var listItem = ResourceManager.Instantiate<RuneListItem>(itemRuneListPrefab);
        listItem.OnClickEvent += SelectItem;
        listItem.UpdateUI_Selected(false);
        return listItem;
    }

    private RuneListItem CreateMaterialList()
    {
        var listItem = ResourceManager.Instantiate<RuneListItem>(itemMaterialListPrefab);
        listItem.OnClickEvent += SelectItem;
        listItem.UpdateUI_Selected(false);
        return listItem;
    }

    /// <summary>
    /// Out-of-range indices leave the row untouched. The selected highlight is recomputed from
    /// selectedList on every bind, because rows are reused for other indices.
    /// </summary>
    private void UpdateRuneItemList(int _index, RuneListItem _item)
    {
        if (_index >= 0 && _index < visibleRuneList.Count)
        {
            var item = visibleRuneList[_index];
            bool isNew = (runeNewIconList.ContainsKey(item.ISN) && runeNewIconList[item.ISN]);
            _item.UpdateRuneUI(item, isNew);

            var pair = new KeyValuePair<int, long>(item.ID, item.ISN);
            _item.UpdateUI_Selected(selectedList.Contains(pair));
        }
    }

    private void UpdateMaterialItemList(int _index, RuneListItem _item)
    {
        if (_index >= 0 && _index < visibleMaterialList.Count)
        {
            int item = visibleMaterialList[_index];
            bool isNew = (materialNewIconList.ContainsKey(item) && materialNewIconList[item]);
            _item.UpdateMaterialUI_WithIndex(item, isNew);

            // Must equal the pair stored on selection for the row to show as selected; for
            // example, code 5002 gives (5, 5002).
            var pair = new KeyValuePair<int, long>(item / 1000, item);
            _item.UpdateUI_Selected(selectedList.Contains(pair));
        }
    }

    /// <summary>
    /// Rebuilds visibleRuneList and the new flags from the rune equipment inventory. With _isRedraw
    /// it only redraws the existing rows. Otherwise it clears the controller, reinitializes it and
    /// sets the new count.
    /// </summary>
    private void UpdateRuneListUI(bool _isRedraw = false)
    {
        var runeDic = InventorySystem.Equip[EquipInventory.Type.Rune].GetEnumerator();
        visibleRuneList.Clear();
        while (runeDic.MoveNext())
        {
            var item = runeDic.Current.Value as EquipInventory.ItemRune;

            // Equipped runes are never listed; era filtering is done through sortFilter.
            if (sortFilter.IsViewbyFilter(item.EQUIP_ERA) && (item.IS_EQUIP == false))
                visibleRuneList.Add(item);
        }

        // Orders by grade, then OPTION_DATA, then ISN ascending. With sortByRank true, grades 3
        // and 5 give (3 - 5) * 1 = -2, so grade 3 comes first; flipping the flag reverses only
        // that key.
        visibleRuneList.Sort((_a, _b) =>
        {
            int ret = (_a.GRADE - _b.GRADE) * (sortByRank ? 1 : -1);
            if (ret == 0) ret = (_a.OPTION_DATA - _b.OPTION_DATA) * (sortByType ? 1 : -1);
            //가장 최근 획득 순
            if (ret == 0) ret = (int)(_a.ISN - _b.ISN);

            return ret;
        });

        // The list toggle is on only while at least one rune is visible.
        runeListToggle.value = visibleRuneList.Count > 0;

        // Rebuilt after filtering, so flags exist only for runes currently shown.
        runeNewIconList.Clear();
        for (int i = 0; i < visibleRuneList.Count; ++i)
            runeNewIconList.Add(visibleRuneList[i].ISN, MainSystem.alarm.Rune.GetByIsn(visibleRuneList[i].ISN) != 0);

        if (_isRedraw)
        {
            listScrollCtrl.Redraw();
        }
        else
        {
            listScrollCtrl.Clear();
            //초기화를 한뒤
            //다시 초기화 해줘야 다른 곳을 가도 다시 UI 가 정상 표시 된다.
            listScrollCtrl.Initialize(listAreaParent_Rune, listAreaPanel_Rune, listAreaScroll_Rune, 0);
            listScrollCtrl.SetDataCount(visibleRuneList.Count);
            listScrollCtrl.Update(null);
        }
    }

    /// <summary>
    /// Adds one row for each entry of every RuneUpgrade inventory slot with a nonzero count; each
    /// row's code encodes the slot key and the entry's position.
    /// </summary>
    private void UpdateMaterialListUI(bool _isRedraw = false)
    {
        var materialDic = InventorySystem.Common[CommonInventory.Type.RuneUpgrade].GetEnumerator();
        visibleMaterialList.Clear();
        materialNewIconList.Clear();
        while (materialDic.MoveNext())
        {
            if (materialDic.Current.Value.Count > 0)
            {
                // Read here before ChangeView clears the material alarms, so the first visit after
                // new materials still shows their icons.
                int alarmCount = MainSystem.alarm.Rune.GetById(materialDic.Current.Key);

                for (int i = 0, imax = materialDic.Current.Value.Count; i < imax; ++i)
                {
                    // material id * 1000 + grade
                    int combination = materialDic.Current.Key * 1000 + i;
                    visibleMaterialList.Add(combination);

                    // The first alarmCount positions are marked new: with an alarm count of 2 and
                    // four entries, positions 0 and 1 get icons.
                    if (i < alarmCount)
                        materialNewIconList.Add(combination, true);
                }
            }
        }

        // Descending by code, so higher keys come first and, within one key, higher positions come
        // first.
        visibleMaterialList.Sort((_a, _b) =>
        {
            return _b - _a;
        });

        materialListToggle.value = visibleMaterialList.Count > 0;

        if (_isRedraw)
        {
            listMatrialScrollCtrl.Redraw();
        }
        else
        {
            listMatrialScrollCtrl.Clear();
            //초기화를 한뒤
            //다시 초기화 해줘야 다른 곳을 가도 다시 UI 가 정상 표시 된다.
            listMatrialScrollCtrl.Initialize(listAreaParent_Material, listAreaPanel_Material, listAreaScroll_Material, 0);
            listMatrialScrollCtrl.SetDataCount(visibleMaterialList.Count);
            listMatrialScrollCtrl.Update(null);
        }
    }

    /// <summary>
    /// Tab toggles are always synced. The list is rebuilt only when the tab changes or force is
    /// set, and the selection is cleared before that rebuild on both tabs.
    /// </summary>
    private void ChangeView(Tab selectTab, bool force = false)
    {
        //토글 상태 설정
        for (int i = 0; i < tabAreaToggle.Length; ++i)
            tabAreaToggle[i].Set(i == (int)selectTab);

        if (force || (selectTab != currentTab))
        {
            currentTab = selectTab;
            switch (selectTab)
            {
                case Tab.Rune:              
                    DisableMultiSelectMode(true);
                    UpdateRuneListUI(false);
                    break;
                case Tab.Material:
                    DisableMultiSelectMode(true);
                    UpdateMaterialListUI(false);
                    // Clearing runs after UpdateMaterialListUI has read the alarm counts; deck
                    // news is rechecked afterwards.
                    MainSystem.alarm.Rune.ClearByIdAll();
                    MainSystem.alarm.CheckDeckNews();
                    break;
            }

            UpdateSlotCountLabel();
        }

        return;
    }

    /// <summary>
    /// Callback handed to the rune detail popup and also used after sells. It rebuilds the current
    /// list and leaves multi-select mode, clearing the selection when tf is true. It then updates
    /// the slot label and notifies WillUpdate.
    /// </summary>
    private void UpdateCurrentTab(bool tf, bool _isRedraw)
    {
        switch (currentTab)
        {
            case Tab.Rune:
                UpdateRuneListUI(_isRedraw);
                DisableMultiSelectMode(tf);
                break;

            case Tab.Material:
                UpdateMaterialListUI(_isRedraw);
                DisableMultiSelectMode(tf);
                break;
        }

        UpdateSlotCountLabel();

        if (WillUpdate != null)
            WillUpdate(false, _isRedraw);
    }

    #region Click_Event
    public void OnClickRuneTab()
    {
        ChangeView(Tab.Rune);
    }

    public void OnClickMaterialTab()
    {
        ChangeView(Tab.Material);
    }

    /// <summary>
    /// Disables the clicked button to mark it as the current era and parses its name as the era id;
    /// a name that is not numeric makes Convert.ToInt32 throw a FormatException.
    /// </summary>
    public void OnClickEraIcon(UIButton _selectBtn)
    {
        for (int i = 0, max = btnEra.Length; i < max; ++i)
        {
            UIButton button = btnEra[i];
            bool enable = true;
            if (button == _selectBtn)
            {
                currentEraID = Convert.ToInt32(_selectBtn.name);
                enable = false;
            }
            btnEra[i].isEnabled = enable;
        }

        // The selection is cleared before the list changes; alarms for the new era are cleared
        // afterwards.
        DisableMultiSelectMode(true);
        UpdateRuneListUI(false);
        MainSystem.alarm.Rune.ClearByEra(currentEraID);
        MainSystem.alarm.CheckDeckNews();
    }

    /// <summary>
    /// Flips the direction and rebuilds the rune list from scratch; this also runs while the
    /// material tab is shown.
    /// </summary>
    public void OnClickSortByRank()
    {
        sortByRank = !sortByRank;
        UpdateRuneListUI(false);
    }

    public void OnClickSortByType()
    {
        sortByType = !sortByType;
        UpdateRuneListUI(false);
    }

    /// <summary>
    /// A click clears the row's new flag, trying the key as a rune ISN first and then as a material
    /// code. In multi-select mode it toggles the pair and ignores additions past ten. Otherwise a
    /// rune click opens the detail popup, whose callbacks refresh this popup, and a material click
    /// does nothing more.
    /// </summary>
    private void SelectItem(int _id, long _isn)
    {
        if (runeNewIconList.ContainsKey(_isn))
            runeNewIconList.Remove(_isn);
        else if (materialNewIconList.ContainsKey((int)_isn))
            materialNewIconList.Remove((int)_isn);

        if (isMultiSelectMode)
        {
            var pair = new KeyValuePair<int, long>(_id, _isn);
            if (selectedList.Contains(pair))
                selectedList.Remove(pair);
            else if (selectedList.Count < 10)
                selectedList.Add(pair);

            SetSelectedRuneLabel();
        }            
        else
        {
            switch (currentTab)
            {
                case Tab.Rune:
                    MainSystem.ui.main.Popup.CreatePopup<RuneSlotInfoPopup>().UpdateUI(_isn, -1, -1, -1, null, UpdateCurrentTab, UpdateCurrentTab);
                    break;

            }
        }

        // Rebinds the visible rows so highlights and new icons reflect the changes above.
        UpdateCurrentList(currentTab);
    }

    private void UpdateCurrentList(Tab _tab)
    {
        switch (_tab)
        {
            case Tab.Rune:
                listScrollCtrl.UpdateCurrent();
                break;

            case Tab.Material:
                listMatrialScrollCtrl.UpdateCurrent();
                break;
        }
    }

    [Header("일괄 판매")]
    [SerializeField]
    private GameObject[] selectCancelBtn;

    [SerializeField]
    private UILabel[] sellBtnLabel;

    bool isMultiSelectMode = false;
    public void OnClickSelectCancelBtn()
    {
        DisableMultiSelectMode(true);
    }

    /// <summary>
    /// The first press enters multi-select mode. Later presses sell the selection for the current
    /// tab, or show a toast when nothing is selected.
    /// </summary>
    public void OnClickSellBtn()
    {
        if (isMultiSelectMode == false)
        {
            EnableMultiSelectMode(true);
            return;
        }
        else if (0 < selectedList.Count)
        {
            switch (currentTab)
            {
                case Tab.Rune:      SellRune();     break;
                // Any tab other than Rune sells materials.
                default:            SellMaterial(); break;
            }
            return;
        }

        MainSystem.ui.main.Popup.CreateToast(StringTable.Get("RUNE_NOTICE_SELECT_NONE"));
    }

    /// <summary>
    /// Shows a confirm popup that lists the selection with its summed price; the array is sent to
    /// the server only on confirm.
    /// </summary>
    private void SellRune()
    {
        var popup = MainSystem.ui.main.Popup.CreatePopup<RuneMultiSellPopup>();
        // Copied to an array, so the request keeps its contents even after the refresh clears
        // selectedList.
        var sellList = selectedList.ToArray();
        popup.UpdateUI_Rune(sellList);
        int _price = popup.SellPrice;
        var tempStr = StringTable.GetNumber("N0", _price);
        popup.UpdateUI(string.Empty, string.Empty, ProductPriceEnum.Gold, tempStr, () =>
        {
            WWWHelper.RuneSell(sellList, (_response) =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    // Gold and slot counts are captured before ApplyResource so that the log gets
                    // both before and after values.
                    long originalGold = MainSystem.user.Gold;
                    var curCount = InventorySystem.RuneCurCount;
                    var maxCount = InventorySystem.RuneMaxCount;

                    MainSystem.user.ApplyResource(_response, 0, 0, 0);
                    InventorySystem.InitEquip(_response.equipment_inventory);

                    // selectedList is still intact here, because UpdateCurrentTab, which clears
                    // it, runs after the logging.
                    NMLogSender.CombatdataSell(selectedList, originalGold, _response.Gold - originalGold, 0, MainSystem.user.Gold,
                        curCount, maxCount);

                    // true leaves multi-select mode and clears the selection; false rebuilds the
                    // list from the new inventory instead of only redrawing it.
                    UpdateCurrentTab(true, false);

                    // The toast shows the price summed by the popup, while the log uses the gold
                    // difference taken from the response.
                    var currency = MainSystem.ui.main.Popup.toastMission;

                    // 재화 획득 토스트(획득한 재화, 획득량)
                    currency.ShowMessage(CurrencyToastType.Get, _price, 0, false, () =>
                    {
                        MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Gold, Util.ToFloating(Util.ToCopy(currency.rewardRoot)));
                    });

                    return true;
                }
                else if (WWWError.IsError(_response, WWWError.Lack))
                {
                    // A Lack error shows an alert whose OK returns to the title. Returning true
                    // marks the response as handled; any other response returns false.
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "에러 처리 : 재료 없음.", false, MainSystem.ReturnToTitle);
                    return true;
                }

                return false;
            });
        });
    }

    /// <summary>
    /// Follows the same flow as SellRune, but UpdateUI_Material sorts sellList in place before it
    /// is sent, and the common inventory is replaced instead of the equipment one.
    /// </summary>
    private void SellMaterial()
    {
        var popup = MainSystem.ui.main.Popup.CreatePopup<RuneMultiSellPopup>();
        var sellList = selectedList.ToArray();
        popup.UpdateUI_Material(sellList);
        int _price = popup.SellPrice;
        var tempStr = StringTable.GetNumber("N0", _price);
        popup.UpdateUI(string.Empty, string.Empty, ProductPriceEnum.Gold, tempStr, () =>
        {
            WWWHelper.RuneMaterialSell(sellList, (_response) =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    long originalGold = MainSystem.user.Gold;
                    // These are rune inventory counts, logged the same way as in SellRune.
                    var curCount = InventorySystem.RuneCurCount;
                    var maxCount = InventorySystem.RuneMaxCount;

                    MainSystem.user.ApplyResource(_response, 0, 0, 0);
                    InventorySystem.InitCommon(_response.inventory);

                    NMLogSender.CombatdataMaterialSell(selectedList, originalGold, _response.Gold - originalGold, 0, MainSystem.user.Gold,
                        curCount, maxCount);

                    UpdateCurrentTab(true, false);

                    var currency = MainSystem.ui.main.Popup.toastMission;

                    // 재화 획득 토스트(획득한 재화, 획득량)
                    currency.ShowMessage(CurrencyToastType.Get, _price, 0, false, () =>
                    {
                        MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Gold, Util.ToFloating(Util.ToCopy(currency.rewardRoot)));
                    });

                    return true;
                }
                else if (WWWError.IsError(_response, WWWError.Lack))
                {
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "에러 처리 : 재료 없음.", false, MainSystem.ReturnToTitle);
                    return true;
                }

                return false;
            });
        });
    }

    /// <summary>
    /// With isClear the selection restarts empty. The cancel buttons appear and the sell buttons
    /// switch to the single-sell text.
    /// </summary>
    private void EnableMultiSelectMode(bool isClear)
    {
        if (isClear)
            selectedList.Clear();

        isMultiSelectMode = true;

        for (int i = 0, max = selectCancelBtn.Length; i < max; ++i)
            NGUITools.SetActiveSelf(selectCancelBtn[i], true);

        for (int i = 0, max = sellBtnLabel.Length; i < max; ++i)
            sellBtnLabel[i].text = StringTable.Get("RUNE_BTN_SELL");

        SetSelectedRuneLabel();
    }

    /// <summary>
    /// With isClear the selection is emptied and the visible rows are rebound to drop their
    /// highlights; false keeps the selection, as in UpdateUI.
    /// </summary>
    private void DisableMultiSelectMode(bool isClear)
    {
        if (isClear)
        {
            selectedList.Clear();
            UpdateCurrentList(currentTab);
        }

        isMultiSelectMode = false;

        for (int i = 0, max = selectCancelBtn.Length; i < max; ++i)
            NGUITools.SetActiveSelf(selectCancelBtn[i], false);

        for (int i = 0, max = sellBtnLabel.Length; i < max; ++i)
            sellBtnLabel[i].text = StringTable.Get("RUNE_BTN_SELL_BUNDLE");

        SetSelectedRuneLabel();
    }

    /// <summary>
    /// Checks the slot limit before asking. The cash cost is confirmed and checked for
    /// affordability, and only then is the expansion requested from the server.
    /// </summary>
    public void OnClickSlotExpendBtn()
    {
        if (InventorySystem.RuneMaxCount < GameBridge.Setting.RUNE_INVENTORY_SIZE_MAX)
        {
            var cost = GameBridge.Setting.RUNE_INVENTORY_ADD_PRICE;

            MainSystem.ui.main.Popup.CreatePopup<AlertPricePopup>().UpdateUI(
                StringTable.Get("RUNE_TITLE_INVENTORY_ADD"),
                StringTable.Get("RUNE_TEXT_INVENTORY_ADD"),
                ProductPriceEnum.Cash,
                StringTable.GetNumber("N0", cost),
                () =>
                {
                    MainSystem.user.IsPurchasable(ProductPriceEnum.Cash, cost, () =>
                    {
                        WWWHelper.RuneInventorySlotExpend((_response) =>
                        {
                            if (WWWError.IsSuccess(_response))
                            {
                                // Cash is read before ApplyResource, and slot counts are read
                                // before RuneMaxCount is overwritten, so the log pairs the old
                                // values with the new cash.
                                long originalCash = MainSystem.user.Cash;

                                MainSystem.user.ApplyResource(_response, 0, 0, 0);

                                var curCount = InventorySystem.RuneCurCount;
                                var maxCount = InventorySystem.RuneMaxCount;

                                // The new maximum is taken from the response rather than computed
                                // here.
                                InventorySystem.RuneMaxCount = _response.current_max_equipment_slots;

                                NMLogSender.EquipmentInventoryExpansion(originalCash, _response.Cash - originalCash, cost, MainSystem.user.Cash,
                                    curCount, maxCount);

                                UpdateSlotCountLabel();

                                MainSystem.ui.main.Popup.CreateToastEx(StringTable.Get("RUNE_NOTICE_INVENTORY_EXTEND")).SetEnableRewardIcon(false);
                                return true;
                            }
                            else if (WWWError.IsError(_response, WWWError.NotExpendSlot))
                            {
                                // The server refusing further expansion shows the same toast as
                                // the limit check below.
                                MainSystem.ui.main.Popup.CreateToast("에러 처러 : 더 이상 확장 할 수 없습니다.");
                                return true;
                            }

                            return false;
                        });
                    });
                }
                );
        }
        else
        {
            MainSystem.ui.main.Popup.CreateToast("에러 처러 : 더 이상 확장 할 수 없습니다.");
        }
    }

    [Header("룬 슬롯 확장 버튼")]
    [SerializeField]
    private UILabel[] slotNumLabel;
    [SerializeField]
    private UIToggle slotExpendBtnToggle;

    /// <summary>
    /// Shows counts as "current / max", e.g. "12 / 50", and turns the expand toggle off once the
    /// maximum reaches the configured limit.
    /// </summary>
    private void UpdateSlotCountLabel()
    {
        for (int i = 0, max = slotNumLabel.Length; i < max; ++i)
            slotNumLabel[i].text = string.Format("{0} / {1}", InventorySystem.RuneCurCount, InventorySystem.RuneMaxCount);

        slotExpendBtnToggle.value = (InventorySystem.RuneMaxCount < GameBridge.Setting.RUNE_INVENTORY_SIZE_MAX);
    }
    #endregion

    #region BasePopup

    /// <summary>
    /// Back handling works in layers: an open sort menu closes first, then multi-select mode exits,
    /// and only then does the popup close. Returning true means the close was consumed.
    /// </summary>
    public override bool Close()
    {
        if(sortFilter.IsActive)
        {
            OnClick_SortMenu();
            return true;
        }
        else if (isMultiSelectMode == true)
        {
            DisableMultiSelectMode(true);
            return true;
        }

        return base.Close();
    }

    /// <summary>
    /// Removes the parent popup from the popup stack directly, without the layered checks in Close.
    /// </summary>
    public override void OnCloseClick()
    {
        MainSystem.ui.main.Popup.PopPopup(parent);
    }

    /// <summary>
    /// Toggles the sort menu; Close uses this to hide the menu when it is open.
    /// </summary>
    public void OnClick_SortMenu()
    {
        sortFilter.SetActive(!sortFilter.IsActive);
    }

    #endregion
}
