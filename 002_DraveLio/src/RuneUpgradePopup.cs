/*
 * Runs a popup where the player feeds spare runes and upgrade materials into one target rune to
 * try to raise its grade. UpdateUI loads the target by ISN and fills two scroll lists: unequipped
 * runes, and materials the player holds. Clicking a list item goes through SelectItem, and
 * clicking a filled slot goes through SelectSlotItem. Both record per-key counts in selected_List,
 * which UpdateResourceList turns into up to 12 slot views, a feed total, a success probability and
 * a gold cost. A selected material is taken out of the common inventory at once and given back by
 * Close. OnClickUpgrade sends the selection to the server, applies the result locally, logs it and
 * closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RuneUpgradePopup : BasePopup
{
    /// <summary>
    /// Values double as indexes into tabAreaToggle, which ChangeView compares with (int)selectTab.
    /// None (-1) matches no toggle and differs from every real tab, so the first ChangeView always
    /// builds a list.
    /// </summary>
    private enum Tab
    {
        None = -1,
        Rune,
        Material,
    }

    #region variable(Inspector)
    [SerializeField]
    private RuneListItem itemPrefab = null;

    [Header("첫번쨰 리스트 Rune")]
    [SerializeField]
    private UIScrollView listAreaScroll_Rune = null;
    [SerializeField]
    private UIPanel listAreaPanel_Rune = null;
    [SerializeField]
    private Transform listAreaParent_Rune = null;
    [SerializeField]
    private RuneEraSortFilter sortFilter = null;

    [Header("두번쨰 리스트 Matrial")]
    [SerializeField]
    private UIScrollView listAreaScroll_Material = null;
    [SerializeField]
    private UIPanel listAreaPanel_Material = null;
    [SerializeField]
    private Transform listAreaParent_Material = null;

    [SerializeField]
    [Header("시대 탭")]
    private UIButton[] btnEra = null;

    /// <summary>
    /// Set by OnClickEraIcon from the clicked button's name parsed as an int. UpdateRuneSlot
    /// disables the era button whose array index equals this value.
    /// </summary>
    private int currentEarID;

    [SerializeField]
    [Header("리스트 Toggle")]
    private UIToggle runeListToggle = null;
    [SerializeField]
    private UIToggle materialListToggle = null;

    private int era;
    private int curPage;
    private int slotNo;
    private System.Action<bool, bool> onUpdateGrowScene = null;
    private System.Action<int> onUpgrade = null;

    private ScrollController<RuneListItem> listScrollCtrl = new ScrollController<RuneListItem>();
    private List<EquipInventory.ItemRune> visibleRuneList = new List<EquipInventory.ItemRune>();

    private ScrollController<RuneListItem> listMatrialScrollCtrl = new ScrollController<RuneListItem>();
    private List<int> visibleMaterialList = new List<int>();

    private Tab currentTab = Tab.None;

    [SerializeField]
    [Header("탭")]
    private UIToggle[] tabAreaToggle = null;

    [SerializeField]
    [Header("타겟 슬롯")]
    private RuneListItem targetRuneSlot = null;

    private EquipInventory.ItemRune _target_Rune = null;

    [SerializeField]
    private UISlider upgradeSlider = null;
    [SerializeField]
    private UILabel upgradeLabel = null;

    [SerializeField]
    [Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
    [Header("선택된 룬들")]
    private RuneItem runeItemPrefab = null;
    [SerializeField]
    [Header("동적 생성된 Prefab의 Parent Transform")]
    private Transform prefabParent = null;

    [SerializeField]
    private AudioClip audioClip = null;
    #endregion

    #region variable(Runtime)
    private Dictionary<int, int> selected_Material_List = new Dictionary<int, int>();
    /// <summary>
    /// Counts per selected key: a rune is stored under its ISN and a material under its item id.
    /// Entries hold only positive counts, because SubSelectedList removes a key when its count
    /// would reach zero.
    /// </summary>
    private Dictionary<long, int> selected_List = new Dictionary<long, int>();

    /// <summary>
    /// Rebuilt from selected_List by UpdateResourceList as (rune ID, ISN) pairs and sent in the
    /// upgrade request.
    /// </summary>
    private List<KeyValuePair<int, long>> _selected_rune_list = new List<KeyValuePair<int, long>>();
    /// <summary>
    /// Material ids, repeated once per selected unit. For example, material 7 with count 3 gives
    /// [7, 7, 7]. Close uses it to return units to the inventory.
    /// </summary>
    private List<int> _selected_runeUpgrade_list = new List<int>();

    private List<RuneItem> _resource_Rune_List = null;
    /// <summary>
    /// Built on first access only. Awake touches it, so the 12 slots exist before any selection is
    /// shown.
    /// </summary>
    private List<RuneItem> Resource_Rune_List
    {
        get
        {
            if (null == _resource_Rune_List)
            {
                _resource_Rune_List = new List<RuneItem>();
                // 12 slots, named Rune_Item_00 to Rune_Item_11, which is the same limit SelectItem
                // enforces through GetResourceCount() >= 12.
                for (int i = 0; i < 12; ++i)
                {
                    var prefab = UnityEngine.Object.Instantiate(runeItemPrefab, prefabParent);
                    prefab.name = string.Format("Rune_Item_{0:D2}", i);

                    //정렬을 위해 Depth조정
                    const int depth = 100;

                    // The true argument includes inactive children, so hidden widgets get the
                    // depth offset as well.
                    UIWidget[] tmpWidgets = prefab.GetComponentsInChildren<UIWidget>(true);
                    for (int j = 0, cached = tmpWidgets.Length; j < cached; ++j)
                    {
                        tmpWidgets[j].depth += depth;
                    }
                    _resource_Rune_List.Add(prefab);
                }
            }

            return _resource_Rune_List;
        }
    }

    /// <summary>
    /// Sum of RUNE_FEED_EXP over every filled slot. It is recomputed from zero on each
    /// UpdateResourceList.
    /// </summary>
    private int totalFeedPoint = 0;
    private int totalCost = 0;
    /// <summary>
    /// Not reset when the target is missing or its RUNE_NEED_EXP is 0, so it then keeps its
    /// previous value.
    /// </summary>
    private float upgradeProbability = 0.0f;
    #endregion

    #region variable(Inspector)
    [SerializeField]
    [Header("업그레이드 버튼")]
    private UIButton upgradeBtn = null;
    [SerializeField]
    private UILabel upgradeCost = null;
    #endregion

    #region RuneListUI
    /// <summary>
    /// Each scroll controller builds rows through its CreateItem handler and fills them through its
    /// UpdateItem handler. The slot click handlers are hooked here, so clicking a filled slot
    /// deselects it.
    /// </summary>
    protected void Awake()
    {
        listScrollCtrl.Initialize(listAreaParent_Rune, listAreaPanel_Rune, listAreaScroll_Rune, 10.0f);
        listScrollCtrl.CreateItem += CreateItemList;
        listScrollCtrl.UpdateItem += UpdateRuneItemList;

        listMatrialScrollCtrl.Initialize(listAreaParent_Material, listAreaPanel_Material, listAreaScroll_Material, 10.0f);
        listMatrialScrollCtrl.CreateItem += CreateItemMaterialList;
        listMatrialScrollCtrl.UpdateItem += UpdateMaterialItemList;

        for (int i = 0, icached = this.Resource_Rune_List.Count; i < icached; ++i)
        {
            Resource_Rune_List[i].onClickEvent += SelectSlotItem;
        }

        // Nothing is selected yet, so this hides all 12 slots and shows a zero cost.
        UpdateResourceList();
        sortFilter.SetActive(false);
        // Changing the sort filter rebuilds the rune list through UpdateRuneListUI.
        sortFilter.Initialize(UpdateRuneListUI);
    }

    /// <summary>
    /// Entry point after the popup opens. UpdateRuneSlot must run before ChangeView, because
    /// building the rune list reads _target_Rune.ISN. ChangeView only rebuilds when the tab
    /// actually changes, so a repeat call while already on the rune tab keeps the old list.
    /// </summary>
    public void UpdateUI(int _era, int _curPage, int _slotNo, long _isn, Action<bool, bool> _onUpdateGrowScene, Action<int> _onUpgrade = null)
    {
        sortFilter.UpdateSortUI();
        this.era = _era;
        this.curPage = _curPage;
        this.slotNo = _slotNo;
        this.onUpdateGrowScene = _onUpdateGrowScene;
        this.onUpgrade = _onUpgrade;
        UpdateRuneSlot(_isn);
        ChangeView(Tab.Rune);
        UpdateResourceList();
    }

    /// <summary>
    /// If the ISN is not a rune in the inventory, _target_Rune keeps whatever it held before.
    /// </summary>
    private void UpdateRuneSlot(long _isn)
    {
        var target = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, _isn);
        if (target != null)
        {
            _target_Rune = target as EquipInventory.ItemRune;

            // At grade 5 or above it calls OnCloseClick but does not return, so the slot below is
            // still filled.
            if (5 <= _target_Rune.GRADE)
            {
                OnCloseClick();
            }

            this.targetRuneSlot.UpdateRuneUI(_target_Rune, false);
        }

        for (int i = 0, cached = btnEra.Length; i < cached; i++)
        {
            var isable = true;

            if (i == currentEarID)
            {
                isable = false;
            }

            btnEra[i].isEnabled = isable;
        }
    }

    /// <summary>
    /// Every toggle is set on each call. The list behind a tab is only rebuilt when currentTab
    /// changes.
    /// </summary>
    private void ChangeView(Tab selectTab)
    {
        for (int i = 0; i < tabAreaToggle.Length; i++)
        {
            tabAreaToggle[i].Set(i == (int)selectTab);
        }

        if (selectTab != currentTab)
        {
            currentTab = selectTab;
            UpdateTabList(selectTab);
        }
    }

    private void UpdateTabList(Tab _tab)
    {
        switch (_tab)
        {
            case Tab.Rune: UpdateRuneListUI(); break;
            case Tab.Material: UpdateMaterialListUI(); break;
        }
    }

    #region Tab
    public void OnClickRuneTab() { ChangeView(Tab.Rune); }
    public void OnClickMaterialTab() { ChangeView(Tab.Material); }
    #endregion

    private RuneListItem CreateItemList()
    {
        var item = ResourceManager.Instantiate(itemPrefab);
        item.OnClickEvent = SelectItem;
        return item;
    }

    /// <summary>
    /// Points the row's drag handler at the material scroll view, so dragging a material row
    /// scrolls the material list rather than the scroll view the prefab was set up with.
    /// </summary>
    private RuneListItem CreateItemMaterialList()
    {
        var item = CreateItemList();
        var t = item.GetComponent<UIDragScrollView>();
        if (null != t)
        {
            t.scrollView = listAreaScroll_Material;
        }
        return item;
    }

    /// <summary>
    /// Called by the scroll controller for each visible row. Indexes outside the list leave the row
    /// untouched.
    /// </summary>
    private void UpdateRuneItemList(int _index, RuneListItem _item)
    {
        if (_index >= 0 && _index < visibleRuneList.Count)
        {
            var data = visibleRuneList[_index];
            _item.UpdateRuneUI(data, false);

            var is_selected = selected_List.ContainsKey(data.ISN);
            _item.UpdateUI_Selected(is_selected);
        }
    }

    private void UpdateMaterialItemList(int _index, RuneListItem _item)
    {
        if (_index >= 0 && _index < visibleMaterialList.Count)
        {
            var materialID = visibleMaterialList[_index];
            _item.UpdateMaterialUI(materialID);

            var is_selected = selected_Material_List.ContainsKey(materialID);
            _item.UpdateUI_Selected(is_selected);
        }
    }
    #endregion

    #region Era Filter
    /// <summary>
    /// Disables the clicked button and enables all the others, then rebuilds the rune list.
    /// Convert.ToInt32 throws a FormatException if the button's name is not numeric.
    /// </summary>
    public void OnClickEraIcon(UIButton _selectBtn)
    {
        for (int i = 0, btnCached = btnEra.Length; i < btnCached; ++i)
        {
            var testEraBtn = btnEra[i];

            var isable = true;

            if (testEraBtn == _selectBtn)
            {
                currentEarID = Convert.ToInt32(_selectBtn.name);
                isable = false;
            }

            testEraBtn.isEnabled = isable;
        }
        UpdateRuneListUI();
    }
    #endregion

    /// <summary>
    /// Needs _target_Rune to be set, because every rune is compared with it. The target itself,
    /// runes hidden by the era filter, and equipped runes are all left out.
    /// </summary>
    private void UpdateRuneListUI()
    {
        var items = InventorySystem.Equip[EquipInventory.Type.Rune].GetEnumerator();

        visibleRuneList.Clear();
        while (items.MoveNext())
        {
            var data = items.Current.Value as EquipInventory.ItemRune;
            if (data.ISN == _target_Rune.ISN) { continue; }
            if (false == sortFilter.IsViewbyFilter(data.EQUIP_ERA)) { continue; }
            if (data.IS_EQUIP) { continue; }
            visibleRuneList.Add(data);
        }

        // Orders by grade descending, then OPTION_DATA ascending, then ISN ascending. For example,
        // grades (3, 4, 4) with OPTION_DATA 2 and 1 on the grade-4 runes sort as grade 4/option 1,
        // grade 4/option 2, grade 3.
        visibleRuneList.Sort((EquipInventory.ItemRune _a, EquipInventory.ItemRune _b) =>
        {
            var retVal = _b.GRADE - _a.GRADE;
            if (0 == retVal)
            {
                retVal = _a.OPTION_DATA - _b.OPTION_DATA;
            }

            if (0 == retVal)
            {
                retVal = (int)(_a.ISN - _b.ISN);
            }

            return retVal;
        });

        // The toggle is on only when at least one rune can be shown.
        runeListToggle.value = (0 != visibleRuneList.Count);

        // The controller is cleared, re-initialised, given the new count and then updated, in that
        // order, so that rows are rebuilt for the new data.
        listScrollCtrl.Clear(true);
        listScrollCtrl.Initialize(listAreaParent_Rune, listAreaPanel_Rune, listAreaScroll_Rune, 10.0f);
        listScrollCtrl.SetDataCount(visibleRuneList.Count);
        listScrollCtrl.Update();
    }

    /// <summary>
    /// Lists only material ids that have a count above zero. Materials already moved into the slots
    /// have been deducted from the inventory, so a material disappears once all of its units are
    /// selected.
    /// </summary>
    private void UpdateMaterialListUI()
    {
        //재료
        var items = InventorySystem.Common[CommonInventory.Type.RuneUpgrade].GetEnumerator();

        visibleMaterialList.Clear();
        while (items.MoveNext())
        {
            if (0 < items.Current.Value.Count)
            {
                visibleMaterialList.Add(items.Current.Key);
            }
        }

        // Ids in descending order. For example, 101, 103, 102 becomes 103, 102, 101.
        visibleMaterialList.Sort((int _a, int _b) =>
        {
            return (int)(_b - _a);
        });

        materialListToggle.value = (0 != visibleMaterialList.Count);
        listMatrialScrollCtrl.Clear(true);
        listMatrialScrollCtrl.Initialize(listAreaParent_Material, listAreaPanel_Material, listAreaScroll_Material, 10.0f);
        listMatrialScrollCtrl.SetDataCount(visibleMaterialList.Count);
        listMatrialScrollCtrl.Update();
    }

    /// <summary>
    /// Total units across all selected keys, which equals the number of slots in use. For example,
    /// one rune plus a material with count 3 gives 4.
    /// </summary>
    private int GetResourceCount()
    {
        int count = 0;
        var resourceValues = selected_List.Values.GetEnumerator();
        while (resourceValues.MoveNext())
        {
            count += resourceValues.Current;
        }
        return count;
    }

    private void AddSelectedList(long _key)
    {
        if (selected_List.ContainsKey(_key))
        {
            ++selected_List[_key];
        }
        else
        {
            selected_List.Add(_key, 1);
        }
    }

    /// <summary>
    /// Decrements the count, or removes the key when the count is 1. A key that is not present is
    /// ignored.
    /// </summary>
    private void SubSelectedList(long _key)
    {
        if (selected_List.ContainsKey(_key))
        {
            if (1 < selected_List[_key])
            {
                --selected_List[_key];
            }
            else
            {
                selected_List.Remove(_key);
            }
        }
    }

    /// <summary>
    /// The probability cap and the 12-slot cap are checked against the totalFeedPoint and counts
    /// from the last UpdateResourceList, which runs again at the end of this method. For example,
    /// with RUNE_NEED_EXP 100 and 100 already fed, any new selection is refused with a toast.
    /// </summary>
    private void SelectItem(int _id, long _key)
    {
        // Clicking an already-selected material adds another unit under the same caps, while
        // clicking an already-selected rune deselects it without checking any cap.
        if (selected_List.ContainsKey(_key))
        {
            if (CommonInventory.GetItemType((int)_key) == CommonInventory.Type.RuneUpgrade)
            {
                //룬 확률 100% 투입 불가 
                if (_target_Rune.InfoProperty.RUNE_NEED_EXP <= totalFeedPoint)
                {
                    MainSystem.ui.main.Popup.CreateToast("RUNE_NOTICE_SELECT_MAX_PROB");
                }
                //강화 슬롯 조건
                else if (GetResourceCount() >= 12)
                {
                    MainSystem.ui.main.Popup.CreateToast("RUNE_NOTICE_SELECT_MAX_SLOT");
                }
                else
                {
                    AddSelectedList(_key);
                    // The unit is deducted from the common inventory at once, so the material list
                    // count drops. Close or SelectSlotItem adds it back.
                    InventorySystem.Common.Add((int)_key, -1);
                    UpdateMaterialListUI();
                }
            }
            else
            {
                SubSelectedList(_key);

                listScrollCtrl.UpdateCurrent();
            }
        }
        else
        {
            //룬 확률 100% 투입 불가 
            if (_target_Rune.InfoProperty.RUNE_NEED_EXP <= totalFeedPoint)
            {
                MainSystem.ui.main.Popup.CreateToast("RUNE_NOTICE_SELECT_MAX_PROB");
            }
            //강화 슬롯 조건
            else if (GetResourceCount() >= 12)
            {
                MainSystem.ui.main.Popup.CreateToast("RUNE_NOTICE_SELECT_MAX_SLOT");
            }
            else if (CommonInventory.GetItemType((int)_key) == CommonInventory.Type.RuneUpgrade)
            {
                AddSelectedList(_key);
                InventorySystem.Common.Add((int)_key, -1);
                UpdateMaterialListUI();
            }
            else
            {
                AddSelectedList(_key);

                listScrollCtrl.UpdateCurrent();
            }
        }
        UpdateResourceList();
    }

    /// <summary>
    /// Removes one unit of the clicked slot's key. A material unit is returned to the common
    /// inventory and the material list is rebuilt, while a rune only refreshes the visible rune
    /// rows.
    /// </summary>
    private void SelectSlotItem(long _key)
    {
        if (CommonInventory.GetItemType((int)_key) == CommonInventory.Type.RuneUpgrade)
        {
            SubSelectedList(_key);
            InventorySystem.Common.Add((int)_key, 1);
            UpdateMaterialListUI();
        }
        else
        {
            SubSelectedList(_key);
            listScrollCtrl.UpdateCurrent();
        }
        AudioManager.PlaySFX2D(this.audioClip);
        UpdateResourceList();
    }

    /// <summary>
    /// Rebuilds the slot views and all derived totals from selected_List. The upgrade button is
    /// enabled only when totalFeedPoint is above zero.
    /// </summary>
    private void UpdateResourceList()
    {
        this.totalFeedPoint = 0;

        _selected_rune_list.Clear();
        _selected_runeUpgrade_list.Clear();
        var enumerator = selected_List.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var data = enumerator.Current;
            var key = data.Key;
            var count = data.Value;

            // Keys above 30000000 are treated as rune ISNs, and smaller keys are treated as
            // material ids expanded once per unit.
            if (key > 30000000L)
            {
                var rune = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, key) as EquipInventory.ItemRune;
                if (null != rune)
                {
                    this._selected_rune_list.Add(new KeyValuePair<int, long>(rune.ID, rune.ISN));
                }
            }
            else
            {
                for (var i = 0; i < count; ++i)
                {
                    this._selected_runeUpgrade_list.Add((int)key);
                }
            }
        }

        // Runes fill slots from index 0 and materials follow. For example, 2 runes and material 5
        // with count 3 fill slots 0–1 with runes, slots 2–4 with material 5, and hide slots 5–11.
        int slotIndex = 0;
        int count1 = _selected_rune_list.Count;
        for (; slotIndex < count1; ++slotIndex)
        {
            var pair = this._selected_rune_list[slotIndex];
            var item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, pair.Value);
            // A rune that is no longer in the inventory is skipped, but slotIndex still advances
            // past its slot.
            if (null == item) { continue; }

            var runeItem = this.Resource_Rune_List[slotIndex];
            var rune = item as EquipInventory.ItemRune;

            //경험치 합계
            this.totalFeedPoint += rune.InfoProperty.RUNE_FEED_EXP;

            //뷰 업데이트
            runeItem.UpdateNormal(rune, false);
            NGUITools.SetActiveSelf(runeItem.gameObject, true);
        }

        var count2 = _selected_runeUpgrade_list.Count;
        for (var i = slotIndex; i < Resource_Rune_List.Count; ++i)
        {
            var runeItem = this.Resource_Rune_List[i];

            if (i - slotIndex < count2)
            {
                var key = this._selected_runeUpgrade_list[i - slotIndex];
                var rune = InventorySystem.Common.GetItem(key);
                if (null != rune)
                {
                    this.totalFeedPoint += rune.InfoProperty.RUNE_FEED_EXP;
                    runeItem.UpdateMaterial(rune.Property.ICON_RESOURCE, key % 10, key, false);
                }
                NGUITools.SetActiveSelf(runeItem.gameObject, true);
            }
            else
            {
                NGUITools.SetActiveSelf(runeItem.gameObject, false);
            }
        }

        //확률 계산
        int needFeedPoint = int.MaxValue;
        this.totalCost = 0;
        if (_target_Rune != null)
        {
            needFeedPoint = _target_Rune.InfoProperty.RUNE_NEED_EXP;
            if (0 != needFeedPoint)
            {
                // Probability is totalFeedPoint / RUNE_NEED_EXP, capped at 1. For example, 30 fed
                // against 120 needed gives 0.25, which the label shows as 25%.
                this.upgradeProbability = Mathf.Min(1f, (float)this.totalFeedPoint / needFeedPoint);
                // Cost scales with the number of slots in use. For example, a price of 500 with 4
                // units gives 2000 gold.
                this.totalCost = _target_Rune.InfoProperty.RUNE_PROMOTION_PRICE * GetResourceCount();
            }
        }

        //UI 업데이트
        upgradeSlider.value = this.upgradeProbability;
        upgradeLabel.text = string.Format("{0}%", Convert.ToInt32(this.upgradeProbability * 100.0f));

        //업그레이드 버튼 활성화
        upgradeBtn.isEnabled = false == (0 == this.totalFeedPoint);
        //업그레이드 비용
        upgradeCost.text = StringTable.GetNumber("N0", this.totalCost);
    }

    /// <summary>
    /// The gold check receives totalCost, and the server request is sent from its callback. Target
    /// ID, ISN, gold and rune counts are captured before ApplyResource so the log can compare
    /// values before and after.
    /// </summary>
    public void OnClickUpgrade()
    {
        MainSystem.user.IsPurchasable(ProductPriceEnum.Gold, totalCost, () =>
        {
            WWWHelper.RuneUpgrade(_target_Rune.ISN, _selected_rune_list.ToArray(), _selected_runeUpgrade_list.ToArray(), (_response) =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    int mineRuneId = _target_Rune.ID;
                    long mineRuneISN = _target_Rune.ISN;
                    var currentGold = MainSystem.user.Gold;
                    var curCount = InventorySystem.RuneCurCount;
                    var maxCount = InventorySystem.RuneMaxCount;

                    MainSystem.user.ApplyResource(_response);
                    MainSystem.user.EraSkillData.Init(_response.era_info);

                    EquipInventory.ItemRune resultRune = null;

                    if (_response.upgrade_success_flag)
                    {
                        // On success the target keeps its ISN but gets new_equip_id, and it is
                        // read back so the result popup and the log see the upgraded rune.
                        InventorySystem.Equip.Modify(EquipInventory.Type.Rune, _target_Rune.ISN, _response.new_equip_id);
                        resultRune = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, _target_Rune.ISN) as EquipInventory.ItemRune;
                        MainSystem.ui.main.Popup.CreatePopup<RuneUpgradeResultPopup>().UpdateUI_Success(_target_Rune, resultRune);
                    }
                    else
                    {
                        // On failure the target itself is reported as the result rune.
                        MainSystem.ui.main.Popup.CreatePopup<RuneUpgradeResultPopup>().UpdateUI_Fail(_target_Rune);
                        resultRune = _target_Rune;
                    }


                    // Holds each material id once per unit still in the inventory, taken before
                    // the consumed items are removed. afterList is built the same way after
                    // removal.
                    List<int> beforeList = new List<int>{};
                    var materialItems = InventorySystem.Common[CommonInventory.Type.RuneUpgrade].GetEnumerator();
                    while (materialItems.MoveNext())
                    {
                        for(int i = 0; i < materialItems.Current.Value.Count; i++)
                        {
                            beforeList.Add(materialItems.Current.Key);
                        }                          
                    }

                    // The consumed runes and materials are removed locally to match what the
                    // server consumed.
                    for (int i = 0; i < _selected_rune_list.Count; ++i)
                    {
                        InventorySystem.Equip.Remove(EquipInventory.Type.Rune, _selected_rune_list[i].Value);
                    }

                    for (int i = 0; i < _selected_runeUpgrade_list.Count; ++i)
                    {
                        InventorySystem.Common.Remove(_selected_runeUpgrade_list[i]);
                    }


                    List<int> afterList = new List<int>{};
                    materialItems = InventorySystem.Common[CommonInventory.Type.RuneUpgrade].GetEnumerator();
                    while (materialItems.MoveNext())
                    {
                        for(int i = 0; i < materialItems.Current.Value.Count; i ++)
                        {
                            afterList.Add(materialItems.Current.Key);
                        }
                    }
                    

                    //NMLogsender CombatdataUpgrade로 서버에 로그 요청
                    NMLogSender.CombatdataUpgrade(
                        era, 
                        curPage, 
                        slotNo, 
                        mineRuneId, 
                        mineRuneISN, 
                        resultRune.ID,
                        resultRune.ISN, 
                        Convert.ToInt32(this.upgradeProbability * 100.0f),
                        currentGold, 
                        _response.Gold - currentGold, 
                        totalCost, 
                        MainSystem.user.Gold, 
                        beforeList, 
                        _selected_runeUpgrade_list, 
                        afterList,
                        _selected_rune_list,
                        curCount,
                        maxCount);
               
                    if (null != this.onUpdateGrowScene)
                    {
                        this.onUpdateGrowScene(true, false);
                    }

                    // 첫 룬 업그레이드 연출 확인.
                    if (null != onUpgrade)
                    {
                        // slotNo % 10 is what gets passed to onUpgrade.
                        onUpgrade(slotNo % 10);
                    }
                    
                    // Closes the sort filter if it is open, then closes the popup.
                    CloseAll();

                    // The response handler returns true only when the server reported success.
                    return true;
                }
                return false;
            });
        });
      
    }

    /// <summary>
    /// Close on its own would only close an open sort filter, so the filter is closed first so that
    /// Close then closes the popup.
    /// </summary>
    public bool CloseAll()
    {
        if(sortFilter.IsActive)
        {
            OnClick_SortMenu();
        }
        return Close();
    }

    /// <summary>
    /// If the sort filter is open, only the filter closes and the popup stays. Otherwise every
    /// selected material unit is added back to the common inventory before the base close.
    /// </summary>
    public override bool Close()
    {
        if(sortFilter.IsActive)
        {
            OnClick_SortMenu();
            return true;
        }

        if(this._selected_runeUpgrade_list.Count != 0)
        {
            for(int i = 0; i < this._selected_runeUpgrade_list.Count; ++i)
            {
                InventorySystem.Common.Add(_selected_runeUpgrade_list[i], 1);
            }
        }
        return base.Close();
    }

    public void OnClick_SortMenu()
    {
        sortFilter.SetActive(!sortFilter.IsActive);
    }
}
