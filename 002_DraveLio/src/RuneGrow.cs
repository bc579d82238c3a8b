/*
 * Runs a rune equipment screen: an era chosen in a dropdown selects one era's set info, whose
 * current page fills the equip slots, while a scrolling list shows that era's unequipped runes
 * filtered by tab. A rune is equipped by selecting it and tapping a highlighted slot, or by
 * long-pressing or dragging a list item onto a slot; both paths end in OnClickEquipSlot while
 * isEquipMode is set. Every read of EraSetInfo looks up selectedEraID, so that ID must be set
 * before slots, pages or the list are refreshed. Server calls for page change, page purchase,
 * option change and equip update local data in their success callbacks and then redraw slots and
 * list, mostly through Update_Slot_N_List. Active set effects of the page are gathered into
 * enableSkillList, and when there is more than one, a coroutine flips the description label
 * between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

public class RuneGrow : SceneUIRoot
{
    [SerializeField]
    private UIScrollView listAreaScroll;
    [SerializeField]
    private UIPanel listAreaPanel;
    [SerializeField]
    private Transform listAreaParent;

    [SerializeField]
    private RuneListItem itemPrefab;

    [SerializeField, Header("룬 슬롯")]
    private RuneEquipSlot[] slotList;
    [SerializeField, Header("드랍다운")]
    private DropdownItem dropDownItem;
    [SerializeField]
    private DropdownOptionItem[] dropDownOptionItems;

    [SerializeField]
    private UILabel dropDownLabel;
    [SerializeField]
    private UISprite dropDownSprite;

    [SerializeField, Header("페이지")]
    private UIGrid pageBtnGrid;
    [SerializeField]
    private List<RuneGrowPageBtn> pageBtnList = new List<RuneGrowPageBtn>();
    [SerializeField]
    private GameObject[] pageExpendBtn;

    [SerializeField, Header("세트 효과 오브젝트")]
    private UILabel[] setNumLabel;
    [SerializeField]
    private Color[] setNumColor;

    [SerializeField]
    private UIToggle[] setLineSetToggle;
    [SerializeField]
    private GameObject[] setLineSetEffect;

    [SerializeField]
    private UIToggle setCenterSetToggle;
    [SerializeField]
    private GameObject setCenterEffect;

    [SerializeField]
    private AudioClip setCenterSFX;

    [SerializeField, Header("세트 효과 텍스트 회전")]
    private float rotateDescTime = 3.0f;
    [SerializeField]
    private float rotationSpeed = 3.0f;
    [SerializeField]
    private UIToggle setBoxToggle;

    [SerializeField, Header("[슬롯 언락 테스트]")]
    private bool _debugUnlockSlot;

    /// <summary>
    /// When this is not zero, LoadingProcess waits after the fade until it returns to zero, then
    /// pauses 1.2 seconds before opening the manage popup.
    /// </summary>
    public static int isUnlockEffect = 0;

    /// <summary>
    /// Holds the positive entries of the current page's apply_set_skill, rebuilt by
    /// UpdateSetEffectGroup; rotateIndex points into it.
    /// </summary>
    private List<int> enableSkillList = new List<int>();

    /// <summary>
    /// Reset to 0 on each rebuild of enableSkillList and advanced cyclically by RotateDescSetLabel.
    /// </summary>
    private int rotateIndex = 0;

    /// <summary>
    /// Kept so each refresh can stop the running flip before starting a new one; two running copies
    /// would both rotate and rewrite the same label.
    /// </summary>
    private Coroutine CoRotateDescSetLabel;

    [SerializeField, Header("탭")]
    private UIToggle[] tabAreaToggle;

    [SerializeField]
    private RuneItem draggingPrefab;
    [SerializeField, Header("동적 생성된 Prefab의 Parent Transform")]
    private Transform prefabParent;

    /// <summary>
    /// Lazily created through the Dragging property; use the property, not this field, so the
    /// instance exists.
    /// </summary>
    private RuneItem dragging;
    private bool isPressed;
    /// <summary>
    /// Pixel offset added to the touch position when placing the ghost and when raycasting on
    /// release, computed in Awake from dragging_offset_Ratio.
    /// </summary>
    private Vector2 dragging_offset;
    private bool isDrag;

    /// <summary>
    /// Passed to Util.CardDrag.IsDragThreshold_LeftRight; a drag from a list item starts only after
    /// sideways movement passes this ratio.
    /// </summary>
    [SerializeField]
    private float dragThreshold_Ratio = 0.13f;
    [SerializeField]
    private Vector2 dragging_offset_Ratio = Vector2.zero;

    [SerializeField, Header("리스트 Toggle")]
    private UIToggle listToggle;

    [SerializeField, Header("업그레이드, 옵션 변경, 장착 버튼")]
    private GameObject[] btnUpgrade;
    [SerializeField]
    private GameObject[] btnChangeOption;
    [SerializeField]
    private GameObject[] btnEquip;

    /// <summary>
    /// While true, slots that accept the selected rune are highlighted and slot clicks mean "equip
    /// here" instead of opening info popups; it also changes what the back action does in
    /// PrevLoadLevel.
    /// </summary>
    private bool isEquipMode;

    [SerializeField, Header("Manage")]
    private UIToggle manageDescToggle;
    [SerializeField]
    private UILabel manageDescSetLabel;
    [SerializeField]
    private UILabel manageDescLabel;

    private ScrollController<RuneListItem> listScrollCtrl = new ScrollController<RuneListItem>();
    /// <summary>
    /// Data source of listScrollCtrl: the index passed to UpdateItem is an index into this list, so
    /// it must be rebuilt before the controller count is set.
    /// </summary>
    private List<EquipInventory.ItemRune> visibleList = new List<EquipInventory.ItemRune>();

    /// <summary>
    /// -1 means no rune is selected.
    /// </summary>
    private long _selected_Isn = -1;

    /// <summary>
    /// Looked up on every access, so it reflects the newest data after EraSkillData.Init replaces
    /// the era info; several callers check it for null before use.
    /// </summary>
    private EraSkill.EraSetInfo EraSetInfo { get { return MainSystem.user.EraSkillData.GetEarSetInfo(selectedEraID); } }


    /// <summary>
    /// One base page plus purchased pages, capped at RUNE_PAGE_MAX; for example, with
    /// add_slot_count 1 and a cap of 3 this gives 2, and add_slot_count 5 still gives 3.
    /// </summary>
    private int EnablePageNo { get { return Mathf.Min(1 + EraSetInfo.add_slot_count, GameBridge.Setting.RUNE_PAGE_MAX); } }

    private string CurEquipRuneList { get { return EraSetInfo.CurPage.equipment_list; } }

    /// <summary>
    /// Gives 0 when rotateIndex is past the end, so an empty list yields 0, which
    /// UpdateSetEffectGroup treats as "no set active".
    /// </summary>
    private int CurEnableSkillID { get { return enableSkillList.Count > rotateIndex ? enableSkillList[rotateIndex] : 0; } }

    /// <summary>
    /// The setter writes through to the era info, so the increment in OnExpendPage raises
    /// EnablePageNo at once.
    /// </summary>
    private int CurAddSlotCnt { get { return EraSetInfo.add_slot_count; } set { EraSetInfo.add_slot_count = value; } }

    /// <summary>
    /// Creates the drag ghost on first use under prefabParent, inactive and with its collider off,
    /// so the raycast in OnRelease, aimed at the point where the ghost sits, can reach the slot
    /// underneath it.
    /// </summary>
    private RuneItem Dragging
    {
        get
        {
            if (null == dragging)
            {
                dragging = Instantiate(draggingPrefab, prefabParent);
                dragging.EnableCollider(false);
                NGUITools.SetActiveSelf(dragging.gameObject, false);
            }

            return dragging;
        }
    }

    /// <summary>
    /// Every assignment, even of the same value, refreshes the upgrade, option change and equip
    /// buttons.
    /// </summary>
    private long SelectedISN
    {
        get { return _selected_Isn; }
        set
        {
            _selected_Isn = value;
            SetBtnState_Upgrade_ChangeOption_Equip(_selected_Isn);
        }
    }

    /// <summary>
    /// Attack, Deffence and Support are 1 to 3 and are compared with RuneType in UpdateListUI; a
    /// value also indexes tabAreaToggle. None and All both leave the list unfiltered, and None
    /// makes the first tab click always count as a change.
    /// </summary>
    private enum Tab
    {
        None = -1,
        All = 0,
        Attack,
        Deffence,
        Support
    }

    private Tab currentTab = Tab.None;

    /// <summary>
    /// One-based: Start selects dropdownOptionItems[startEraID - 1].
    /// </summary>
    public static int startEraID = 1;
    private int selectedEraID = -1;
    /// <summary>
    /// Era whose rune alarms are cleared when the dropdown switches to another era; -1 until the
    /// first choice.
    /// </summary>
    private int prevEraID = -1;

    /// <summary>
    /// Page numbers are one-based; the local page and slots change before the server answers, and
    /// equip mode is switched off only when the request succeeds.
    /// </summary>
    public void OnClickPageBtn(int _no)
    {
        EraSetInfo.CurPageNo = _no;
        pageBtnList[EraSetInfo.CurPageNo - 1].toggle.value = true;
        UpdateEquipSlot();

        WWWHelper.RuneChangeCurrentPageNo(EraSetInfo.era_id, EraSetInfo.CurPageNo, (WWWResponse.RuneChangeCurrentPageNo _response) =>
        {
            if (WWWError.IsSuccess(_response))
            {
                DisableEquipMode();
                return true;
            }

            return false;
        });
    }

    /// <summary>
    /// Unchecks every page toggle, shows the first EnablePageNo page buttons and the expand button
    /// in each remaining position, then checks the current page. For example, with three buttons
    /// and EnablePageNo 2, buttons 0 and 1 are shown and expand button 2 is shown. pageExpendBtn
    /// needs at least as many entries as pageBtnList.
    /// </summary>
    private void UpdatePageBtn()
    {
        if (EraSetInfo != null)
        {
            for (int i = 0, max = pageBtnList.Count; i < max; i++)
            {
                pageBtnList[i].toggle.Set(false, true);
                bool _isEnablePage = i < EnablePageNo;
                NGUITools.SetActiveSelf(pageBtnList[i].gameObject, _isEnablePage);
                NGUITools.SetActiveSelf(pageExpendBtn[i], !_isEnablePage);
            }

            // Reposition after the visibility changes so the grid closes the gaps left by hidden
            // buttons.
            pageBtnGrid.Reposition();

            pageBtnList[EraSetInfo.CurPageNo - 1].toggle.value = true;
        }
    }

    /// <summary>
    /// Chains a price popup, a cash check and the server call; only a successful response changes
    /// local state.
    /// </summary>
    public void OnExpendPage()
    {
        NmIntImpl expendCost = GameBridge.Setting.RUNE_PAGE_ADD_PRICE;
        MainSystem.ui.main.Popup.CreatePopup<AlertPricePopup>().UpdateUI(StringTable.Get("RUNE_TITLE_PAGE_ADD"), StringTable.Get("RUNE_TEXT_PAGE_ADD"), ProductPriceEnum.Cash, StringTable.GetNumber("N0", expendCost), () =>
        {
            MainSystem.user.IsPurchasable(ProductPriceEnum.Cash, expendCost, () =>
            {
                WWWHelper.RuneSlotInfoOpen(selectedEraID, (WWWResponse.RuneSlotInfoOpen _response) =>
                {
                    if (WWWError.IsSuccess(_response))
                    {
                        // Cash is read before ApplyResource so the log gets the amount before and
                        // after the purchase.
                        long cashBefore = MainSystem.user.Cash;
                        MainSystem.user.ApplyResource(_response);
                        ++CurAddSlotCnt;
                        // The newly opened page becomes the current one, so the slots shown next
                        // are the empty ones of that page.
                        EraSetInfo.CurPageNo = _response.open_slot_info_no;

                        UpdatePageBtn();
                        Update_Slot_N_List(true, true);

                        MainSystem.ui.main.Popup.CreateToastEx(StringTable.Get("RUNE_NOTICE_PAGE_EXTEND")).SetEnableRewardIcon(false);
                        NMLogSender.CombatdataEquipPageExpansion(selectedEraID, EraSetInfo.CurPageNo, cashBefore, 0, expendCost, MainSystem.user.Cash);

                        return true;
                    }

                    return false;
                });
            });
        });
    }

    /// <summary>
    /// Stops the running label flip before UpdateSetEffectGroup resets rotateIndex and the list,
    /// and restarts it only when more than one set is active.
    /// </summary>
    public void UpdateEquipSlot()
    {
        if (EraSetInfo != null)
        {
            if (CoRotateDescSetLabel != null)
                StopCoroutine(CoRotateDescSetLabel);

            UpdateCurrentEquipSlot();

            UpdateSetEffectGroup();

            if (enableSkillList.Count > 1)
                CoRotateDescSetLabel = StartCoroutine(RotateDescSetLabel());
        }
    }

    /// <summary>
    /// Each slot shows, in this order of priority: its equipped rune, a one-time unlock effect, an
    /// empty open slot, or a lock. The argument i / 3 groups slots in threes, so slot index 4 gives
    /// group 1.
    /// </summary>
    private void UpdateCurrentEquipSlot()
    {
        EraSkill.EarSetPageInfo setPageInfo = EraSetInfo.page[EraSetInfo.CurPageNo - 1];

        for (int i = 0, max = slotList.Length; i < max; i++)
        {
            RuneEquipSlot slot = slotList[i];
            int slotNum = slot.slotNum;
            bool isOpenSlot = EraSetInfo.IsOpenSlot(slotNum);

            bool isUnlockRuneSlot = false;
            // Key per era and slot; it defaults to true, so an open slot shows the unlock effect
            // the first time it is drawn, and the flag is cleared at the end of this pass.
            string unlockRuneKey = string.Format("RuneGrow.Unlock.Slot.{0}.{1}", EraSetInfo.era_id, slotNum);
            // Slots whose number ends in 1 never show the unlock effect; for example, 21 is
            // skipped while 22 reads its key.
            if (slotNum % 10 != 1 && isOpenSlot)
                isUnlockRuneSlot = DraveLioDK.GetBool(unlockRuneKey, true);
         
            // The rune is read by list position i, not by slotNum, so slotList must be ordered
            // like the page's slot data.
            long slotISN = setPageInfo.GetSlotISN(i);
            if (slotISN != 0)
                slot.UpdateRuneUI(slotISN);
            else if (isUnlockRuneSlot)      // 추가된 슬롯이지만 첫 입장 상태.
                slot.Update_UnlockUI_Effect(isUnlockRuneSlot, i / 3);
            else if (isOpenSlot)
                slot.Update_AddUI(i / 3);
            else
                slot.Update_LockUI(i / 3);

            // Clears any highlight on each redraw; EnableEquipMode sets it again when needed.
            slot.DisableEquipState(true);

            if (isUnlockRuneSlot)
                DraveLioDK.SetBool(unlockRuneKey, false);
        }
    }

    /// <summary>
    /// Rebuilds enableSkillList from the page and shows the first active set's text with the
    /// label's rotation reset to zero, so a flip stopped midway does not leave the label tilted.
    /// </summary>
    private void UpdateSetEffectGroup()
    {
        rotateIndex = 0;
        enableSkillList.Clear();

        for (int i = 0; i < EraSetInfo.CurPage.apply_set_skill.Length; ++i)
        {
            if (EraSetInfo.CurPage.apply_set_skill[i] > 0)
            {
                enableSkillList.Add(EraSetInfo.CurPage.apply_set_skill[i]);
            }
        }

        // Only the first active set's text is written here; the others are reached through
        // RotateDescSetLabel.
        bool isEnableSet = CurEnableSkillID != 0;

        if (isEnableSet)
        {
            RuneSetGroup info = GameBridge.GetSetGroupBySkillID(CurEnableSkillID);
            if (info != null)
            {
                manageDescLabel.cachedTransform.eulerAngles = Vector3.zero;
                manageDescLabel.text = string.Format("[c][FFBB00]{0}[-][/c]", StringTable.Get(info.RUNE_SET_TEXT_KEY));
            }
        }

        NGUITools.SetActiveSelf(manageDescLabel.gameObject, true);

        manageDescToggle.value = isEnableSet;
        setBoxToggle.value = isEnableSet;

        // setNumLabel and setLineSetToggle must have at least as many entries as apply_set_skill,
        // and setNumColor needs two: index 1 for a line with a set, index 0 without.
        for (int i = 0, max = EraSetInfo.CurPage.apply_set_skill.Length; i < max; ++i)
        {
            bool isEnableSetLine = EraSetInfo.CurPage.apply_set_skill[i] != 0;
            setNumLabel[i].color = setNumColor[isEnableSetLine ? 1 : 0];
            setLineSetToggle[i].value = isEnableSetLine;
        }

        setCenterSetToggle.value = enableSkillList.Count > 0;
    }

    /// <summary>
    /// Lets callbacks that take an int, such as the one passed to RuneSlotInfoPopup, start
    /// UpdateEquip as a coroutine.
    /// </summary>
    public void UpdateEquipRoutine(int _group)
    {
        StartCoroutine(UpdateEquip(_group));
    }

    public IEnumerator UpdateEquip(int _group)
    {
        if (EraSetInfo != null)
        {
            if (CoRotateDescSetLabel != null)
                StopCoroutine(CoRotateDescSetLabel);

            UpdateCurrentEquipSlot();

            int index = Mathf.Max(0, _group - 1);

            bool isEffect = (EraSetInfo.CurPage.apply_set_skill[index] != 0);
            // The effect and sound are skipped while any popup is open.
            if (!MainSystem.ui.main.Popup.IsEmpty)
                isEffect = false;

            NGUITools.SetActiveSelf(setLineSetEffect[index], isEffect);
            NGUITools.SetActiveSelf(setCenterEffect, isEffect);

            yield return new WaitForSeconds(1.0f);
            if (isEffect)
                AudioManager.PlaySFX2D(setCenterSFX);

            UpdateSetEffectGroup();

            if (enableSkillList.Count > 1)
                CoRotateDescSetLabel = StartCoroutine(RotateDescSetLabel());

            yield return new WaitForSeconds(1.0f);

            if (isEffect)
            {
                NGUITools.SetActiveSelf(setLineSetEffect[index], false);
                NGUITools.SetActiveSelf(setCenterEffect, false);
            }
        }
    }

    /// <summary>
    /// Forces the set box and description on, then every rotateDescTime seconds advances cyclically
    /// to the next set (with 3 sets: 0, 1, 2, 0) and flips the label to show its text. The loop
    /// ends once a refresh leaves one or no set.
    /// </summary>
    private IEnumerator RotateDescSetLabel()
    {
        manageDescToggle.value = true;
        setBoxToggle.value = true;

        NGUITools.SetActiveSelf(manageDescLabel.gameObject, true);

        while (enableSkillList.Count > 1)
        {

            yield return new WaitForSeconds(rotateDescTime);

            if (rotateIndex + 1 >= enableSkillList.Count)
                rotateIndex = 0;
            else
                rotateIndex++;

            RuneSetGroup _setInfo = GameBridge.GetSetGroupBySkillID(CurEnableSkillID);

            if (_setInfo != null)
            {
                int _index = (int)_setInfo.RUNE_SET_GROUP_ID % 1000 / 100;

                // The label turns on its X axis from 0 to 90 degrees, edge-on; each frame moves 90
                // * deltaTime * rotationSpeed degrees, so with rotationSpeed 3 each half of the
                // flip takes about a third of a second.
                float rotatingZ = 90f;
                float currentZ = 0f;
                while (!currentZ.Approximately(rotatingZ))
                {
                    currentZ = Mathf.MoveTowardsAngle(currentZ, rotatingZ, 90f * TimerManager.deltaTime * rotationSpeed);
                    manageDescLabel.cachedTransform.eulerAngles = new Vector3(currentZ, 0, 0);
                    yield return null;
                }

                // -270 is the same edge-on pose as 90, so the text can be swapped here without a
                // visible jump.
                manageDescLabel.cachedTransform.eulerAngles = new Vector3(-270, 0, 0);
                manageDescLabel.text = string.Format("[c][FFBB00]{0}[-][/c]", StringTable.Get(_setInfo.RUNE_SET_TEXT_KEY));

                rotatingZ = 0f;
                currentZ = -270f;
                // MoveTowardsAngle takes the 90-degree short way from -270 and returns exactly 0
                // on its last step, which ends this loop.
                while (!currentZ.Approximately(rotatingZ))
                {
                    currentZ = Mathf.MoveTowardsAngle(currentZ, rotatingZ, 90f * TimerManager.deltaTime * rotationSpeed);
                    manageDescLabel.cachedTransform.eulerAngles = new Vector3(currentZ, 0, 0);
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// SetBtnState with false shows the second object of each button pair. The dropdown label and
    /// sprite stay hidden until an era is chosen, and the drag offset is converted from screen
    /// ratios to pixels; for example, a ratio y of 0.1 on a screen 1080 high gives 108.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        SetBtnState(btnUpgrade, false);
        SetBtnState(btnChangeOption, false);
        SetBtnState(btnEquip, false);

        NGUITools.SetActiveSelf(dropDownLabel.gameObject, false);
        NGUITools.SetActiveSelf(dropDownSprite.gameObject, false);
        NGUITools.SetActiveSelf(manageDescLabel.gameObject, false);

        dragging_offset.x = dragging_offset_Ratio.x * Screen.width;
        dragging_offset.y = dragging_offset_Ratio.y * Screen.height;
    }

    /// <summary>
    /// Clears the rune alarms of the era being left before switching. selectedEraID must be set
    /// before Update_Slot_N_List and UpdatePageBtn, because both read EraSetInfo through it.
    /// </summary>
    private void DropDownItem_OnOptionSelectedEvent(DropdownOptionItem obj)
    {
        RuneGrowSelectEraDropdownItem item = obj as RuneGrowSelectEraDropdownItem;
        if (null != item)
        {
            DisableEquipMode();

            if (prevEraID != -1)
            {
                MainSystem.alarm.Rune.ClearByEra(prevEraID);
                MainSystem.alarm.CheckDeckNews();
            }
            prevEraID = item.Value;

            selectedEraID = item.Value;
            Update_Slot_N_List(true, false);
            UpdatePageBtn();

            dropDownLabel.text = item.Text;
            dropDownSprite.spriteName = item.SpriteName;

            if (!dropDownLabel.gameObject.activeSelf)
                NGUITools.SetActiveSelf(dropDownLabel.gameObject, true);

            if (!dropDownSprite.gameObject.activeSelf)
                NGUITools.SetActiveSelf(dropDownSprite.gameObject, true);
        }
    }

    /// <summary>
    /// Without a button press, a back action while in equip mode only leaves equip mode; otherwise
    /// it fades to the previous scene.
    /// </summary>
    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        if (!isClickBtn && isEquipMode)
        {
            DisableEquipMode();
        }
        else
        {
            yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(MainSystem.GetPrevScene()));
        }
    }

    /// <summary>
    /// Waits for the era info request when one is returned, then hooks the list, dropdown and slot
    /// events, selects the starting era and draws the page buttons before the base start runs.
    /// </summary>
    protected override IEnumerator Start()
    {
        MainSystem.ui.main.Model.Hide();

        WWWRequest _request = MainSystem.user.EraSkillData.RequestEarInfo();
        if (_request != null)
        {
            while (!_request.IsDone)
                yield return null;
        }

        listScrollCtrl.Initialize(listAreaParent, listAreaPanel, listAreaScroll);
        listScrollCtrl.CreateItem += CreateItem;
        listScrollCtrl.UpdateItem += UpdateItem;
        dropDownItem.OnOptionSelectedEvent += DropDownItem_OnOptionSelectedEvent;
        for (int i = 0, max = slotList.Length; i < max; i++)
        {
            slotList[i].onClickEvent += OnClickEquipSlot;
        }

        selectedEraID = startEraID;
        dropDownItem.Select(dropDownOptionItems[selectedEraID - 1]);
        UpdatePageBtn();

        yield return StartCoroutine(base.Start());
    }

    /// <summary>
    /// Factory for listScrollCtrl: each item it builds subscribes to click, press and long press
    /// once, at creation.
    /// </summary>
    private RuneListItem CreateItem()
    {
        RuneListItem item = ResourceManager.Instantiate(itemPrefab);
        item.OnClickEvent += SelectItem;
        item.OnPressEvent += OnPress;
        item.OnLongPressEvent += OnLongPress;

        return item;
    }

    /// <summary>
    /// Unsubscribing before subscribing keeps repeated presses from stacking duplicate drag and
    /// release handlers; OnRelease removes them again.
    /// </summary>
    private void OnPress(RuneListItem _item)
    {
        _item.OnDragEvent -= OnDrag;
        _item.OnDragEvent += OnDrag;
        _item.OnReleaseEvent -= OnRelease;
        _item.OnReleaseEvent += OnRelease;

        isPressed = true;
    }

    /// <summary>
    /// Selects the pressed rune only if it is not already selected, since SelectItem would
    /// otherwise deselect it. It then enters equip mode, shows the ghost at the press point plus
    /// the offset, and disables scrolling so finger movement moves the ghost.
    /// </summary>
    private void OnLongPress(RuneListItem _item, long _isn, Vector2 _pos)
    {
        if (_isn != SelectedISN)
            SelectItem(-1, _isn);

        EnableEquipMode();

        Dragging.UpdateNormal(InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, _isn) as EquipInventory.ItemRune, false);
        NGUITools.SetActiveSelf(Dragging.gameObject, true);
        GameBridge.GenerateLightFeedback();
        listAreaScroll.enabled = false;

        isDrag = true;
        if (isDrag)
            Dragging.transform.position = UICamera.currentCamera.ScreenToWorldPoint(_pos + dragging_offset);
    }

    /// <summary>
    /// Until the ghost is shown, only sideways movement past the threshold starts a drag, so
    /// vertical movement keeps scrolling the list; once dragging, each call moves the ghost to the
    /// touch point plus the offset.
    /// </summary>
    private void OnDrag(Vector2 _delta, long _isn)
    {
        if (false == NGUITools.GetActive(Dragging))
        {
            if (Util.CardDrag.IsDragThreshold_LeftRight(dragThreshold_Ratio))
            {
                if (_isn != SelectedISN)
                    SelectItem(-1, _isn);

                EnableEquipMode();
                Dragging.UpdateNormal(InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, _isn) as EquipInventory.ItemRune, false);
                NGUITools.SetActiveSelf(Dragging.gameObject, true);
                GameBridge.GenerateLightFeedback();
                listAreaScroll.enabled = false;

                isDrag = true;
            }
        }

        if (isDrag)
            Dragging.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos + dragging_offset);
    }

    /// <summary>
    /// A press without a drag ends here. The raycast uses the same offset point as the ghost, and
    /// it happens before DisableEquipMode below, so isEquipMode is still set while the slot's click
    /// is handled.
    /// </summary>
    private void OnRelease(RuneListItem _item, long _isn)
    {
        _item.OnDragEvent -= OnDrag;
        _item.OnReleaseEvent -= OnRelease;

        if (!isDrag)
            return;

        if (UICamera.Raycast(UICamera.currentTouch.pos + dragging_offset))
        {
            GameObject _selected = UICamera.LastRayHitObject;
            if (null != _selected)
            {
                RuneEquipSlot _slot = _selected.GetComponent<RuneEquipSlot>();
                if (null != _slot && _slot.isEquipEnable)
                    _slot.OnClick();
            }
        }

        isDrag = false;
        DisableEquipMode();
        NGUITools.SetActiveSelf(Dragging.gameObject, false);

        // Momentum is cleared so the list does not drift from movement that built up before
        // scrolling was turned off.
        listAreaScroll.currentMomentum = Vector3.zero;
        listAreaScroll.enabled = true;

    }

    /// <summary>
    /// Tapping the selected rune again deselects it and leaves equip mode. A different rune is
    /// selected, its alarm is cleared, and if equip mode is on, the slots are highlighted again for
    /// the new rune. UpdateCurrent redraws the visible items so the selection mark follows.
    /// </summary>
    private void SelectItem(int _id, long _isn)
    {
        if (SelectedISN == _isn)
        {
            SelectedISN = -1;

            if (isEquipMode)
                DisableEquipMode();
        }
        else
        {
            SelectedISN = _isn;

            MainSystem.alarm.Rune.ClearByIsn(_isn);
            MainSystem.alarm.CheckDeckNews();

            if (isEquipMode)
                EnableEquipMode();
        }

        listScrollCtrl.UpdateCurrent();
    }

    /// <summary>
    /// Indices outside visibleList leave the item unchanged; a nonzero alarm for the rune's ISN
    /// marks it as new.
    /// </summary>
    private void UpdateItem(int _index, RuneListItem _item)
    {
        if (_index >= 0 && _index < visibleList.Count)
        {
            var data = visibleList[_index];
            _item.UpdateRuneUI(data, MainSystem.alarm.Rune.GetByIsn(data.ISN) != 0);

            bool isSelected = false;

            isSelected = data.ISN == SelectedISN;

            _item.UpdateUI_Selected(isSelected);
        }
    }

    /// <summary>
    /// Lists runes of the current era that match the tab and are not equipped, sorted by grade from
    /// high to low, then by OPTION_DATA ascending, then by ISN. For example, grades 5 and 3 give 3
    /// - 5 = -2, so the grade 5 rune comes first. With _isRedraw only Redraw runs; otherwise the
    /// controller is cleared, set up again and given the new count.
    /// </summary>
    private void UpdateListUI(bool _isRedraw = false)
    {
        if (EraSetInfo == null)
            return;

        var _dic = InventorySystem.Equip[EquipInventory.Type.Rune];

        if (_dic == null)
            return;

        var enu = _dic.GetEnumerator();
        visibleList.Clear();

        int _curEnableEra = EraSetInfo.era_id;
        while (enu.MoveNext())
        {
            // Every entry of the rune table is read as an ItemRune.
            EquipInventory.ItemRune _data = enu.Current.Value as EquipInventory.ItemRune;
            if (_data.EQUIP_ERA != _curEnableEra)
                continue;

            switch (currentTab)
            {
                case Tab.Attack:
                case Tab.Deffence:
                case Tab.Support:
                    if (_data.RuneType != (int)currentTab)
                        continue;
                    break;
            }

            if (_data.IS_EQUIP)
                continue;

            visibleList.Add(_data);
        }

        // listToggle goes off when the filtered list is empty.
        listToggle.value = visibleList.Count != 0;

        visibleList.Sort((EquipInventory.ItemRune _a, EquipInventory.ItemRune _b) =>
        {
            int val = _b.GRADE - _a.GRADE;

            if (val == 0)
                val = _a.OPTION_DATA - _b.OPTION_DATA;

            if (val == 0)
                val = (int)(_a.ISN - _b.ISN);

            return val;
        });

        if (_isRedraw)
        {
            listScrollCtrl.Redraw();
            return;
        }

        listScrollCtrl.Clear();
        listScrollCtrl.Initialize(listAreaParent, listAreaPanel, listAreaScroll);
        listScrollCtrl.SetDataCount(visibleList.Count);
        listScrollCtrl.Update();
    }

    public void OnClickAllTab()
    {
        ChangeView(Tab.All);
    }

    public void OnClickAttackTab()
    {
        ChangeView(Tab.Attack);
    }

    public void OnClickDefenceTab()
    {
        ChangeView(Tab.Deffence);
    }

    public void OnClickSupportTab()
    {
        ChangeView(Tab.Support);
    }

    /// <summary>
    /// The toggles are set on every click, but the list reloads only when the tab changes. The
    /// selection and equip mode are cleared first, because the selected rune may not appear in the
    /// new list. Toggle index equals the tab value, so toggle 0 is All.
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

            SelectedISN = -1;
            DisableEquipMode();
            UpdateListUI();
        }
    }

    /// <summary>
    /// Each array is a pair: element 0 is shown when _tf is true, element 1 when it is false; both
    /// positions must exist, though either may be null.
    /// </summary>
    private void SetBtnState(GameObject[] _btn, bool _tf)
    {
        if (_btn != null)
        {
            if (null != _btn[0])
                NGUITools.SetActiveSelf(_btn[0], _tf);

            if (null != _btn[1])
                NGUITools.SetActiveSelf(_btn[1], !_tf);
        }
    }

    /// <summary>
    /// Upgrade is enabled only for an existing rune below grade 5; option change and equip are
    /// enabled whenever an ISN other than -1 is set, even if the lookup finds no item.
    /// </summary>
    private void SetBtnState_Upgrade_ChangeOption_Equip(long _isn)
    {
        bool upgrade = false;
        bool others = _isn != -1;

        var _item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, _isn);
        if (_item != null && _item.GRADE < 5)
        {
            upgrade = true;
        }

        SetBtnState(btnUpgrade, upgrade);
        SetBtnState(btnChangeOption, others);
        SetBtnState(btnEquip, others);
    }

    /// <summary>
    /// Update_Slot_N_List is passed as the refresh callback after an upgrade.
    /// </summary>
    public void OnClickUpgradeBtn()
    {
        MainSystem.ui.main.Popup.CreatePopup<RuneUpgradePopup>().UpdateUI(0, 0, 0, SelectedISN, Update_Slot_N_List, null);
    }

    /// <summary>
    /// The cost shown and checked is the rune's ModifyCost in gold. On success, resources are
    /// applied and the rune's item ID is replaced in place under the same ISN before the result
    /// popup and a list redraw. A cost-lack error shows a popup whose OK returns to the title.
    /// </summary>
    public void OnClickChangeOptionBtn()
    {
        var item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, SelectedISN) as EquipInventory.ItemRune;
        MainSystem.ui.main.Popup.CreatePopup<RuneSlotOneAlertPopup>().UpdateUI(SelectedISN, StringTable.Get("RUNE_TITLE_OPTION_CHANGE"), StringTable.Get("RUNE_TEXT_OPTION_CHANGE"), ProductPriceEnum.Gold, StringTable.GetNumber("N0", item.ModifyCost), () =>
        {
            MainSystem.user.IsPurchasable(ProductPriceEnum.Gold, item.ModifyCost, () =>
            {
                WWWHelper.RuneOptionModify(SelectedISN, (WWWResponse.RuneOptionModify _response) =>
                {
                    if (WWWError.IsSuccess(_response))
                    {
                        MainSystem.user.ApplyResource(_response);

                        if (InventorySystem.Equip.Modify(EquipInventory.Type.Rune, SelectedISN, _response.new_equip_item_id))
                        {
                            var newItem = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, SelectedISN) as EquipInventory.ItemRune;
                            if (newItem != null)
                                MainSystem.ui.main.Popup.CreatePopup<RuneSwapResultPopup>().UpdateUI(newItem);

                            UpdateListUI(true);
                        }
                        return true;
                    }
                    else if (WWWError.IsError(_response, ErrorCode.RUNE_OPTION_MODIFY_COST_LACK))
                    {
                        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "에러 처리 : 재료 없음.",
                           false, MainSystem.ReturnToTitle);
                        return true;
                    }

                    return false;
                });
            });
        });
    }

    public void OnClickEquipBtn()
    {
        if (isEquipMode)
        {
            DisableEquipMode();
            return;
        }

        EnableEquipMode();
    }

    /// <summary>
    /// Gives a toast saying why no action is possible: the selected rune is already grade 5, or no
    /// rune is selected.
    /// </summary>
    public void OnClickDisableBtn()
    {
        EquipInventory.ItemRune item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, SelectedISN) as EquipInventory.ItemRune;
        if (item != null)
        {
            if (item.GRADE == 5)
                MainSystem.ui.main.Popup.CreateToast(StringTable.Get("RUNE_NOTICE_SELECT_MAX_GRADE"));
        }
        else
            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("RUNE_NOTICE_SELECT_NONE"));
    }

    /// <summary>
    /// Sets the flag even when no rune is selected. Slots are highlighted when the tens part of
    /// their number equals the rune's EQUIP_VALUE and the slot is open; for example, EQUIP_VALUE 2
    /// matches open slots 21 to 29.
    /// </summary>
    private void EnableEquipMode()
    {
        isEquipMode = true;

        EquipInventory.ItemRune _item = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, SelectedISN) as EquipInventory.ItemRune;

        if (_item == null)
            return;

        for (int i = 0, max = slotList.Length; i < max; i++)
        {
            RuneEquipSlot _slot = slotList[i];
            int _slotNum = _slot.slotNum;

            if (_slotNum / 10 == _item.EQUIP_VALUE && EraSetInfo.IsOpenSlot(_slotNum))
                _slot.EnableEquipState();
            else
                _slot.DisableEquipState(false);
        }
    }

    private void DisableEquipMode()
    {
        isEquipMode = false;

        for (int i = 0, max = slotList.Length; i < max; i++)
        {
            slotList[i].DisableEquipState(true);
        }
    }

    /// <summary>
    /// Outside equip mode, an occupied slot opens its info popup and a locked slot opens the unlock
    /// popup; other states do nothing. In equip mode, an occupied slot asks to replace its rune and
    /// an empty open slot asks to equip; both leave equip mode before the popup and send the slot
    /// position slotNum % 10.
    /// </summary>
    public void OnClickEquipSlot(int _slotNum, long _isn, RuneItem.State _state)
    {
        if (!isEquipMode)
        {
            switch ((RuneItem.State)_state)
            {
                case RuneItem.State.Normal:
                    {
                        MainSystem.ui.main.Popup.CreatePopup<RuneSlotInfoPopup>().UpdateUI(_isn, EraSetInfo.era_id, EraSetInfo.CurPageNo, _slotNum, Update_Slot_N_List, Update_Slot_N_List, null, OnClickManageBtn, UpdateEquipRoutine);
                    }
                    break;
                case RuneItem.State.Lock:
                    {
                        MainSystem.ui.main.Popup.CreatePopup<RuneSlotOpenPopup>().UpdateUI(EraSetInfo.era_id, _slotNum);
                    }
                    break;
            }
            return;
        }

        switch ((RuneItem.State)_state)
        {
            case RuneItem.State.Normal:

                DisableEquipMode();

                MainSystem.ui.main.Popup.CreatePopup<RuneEquipPopup>().UpdateUI(_isn, SelectedISN,
                    () =>
                    {
                        // Skill IDs are computed from the page before the request, since the
                        // response replaces the era data.
                        List<int> _skillIDList = EraSetInfo.GetEraSkillIDList(SelectedISN, _slotNum);

                        WWWHelper.RuneEquip(SelectedISN, EraSetInfo.era_id, EraSetInfo.CurPageNo, _slotNum % 10, _skillIDList, (WWWResponse.RuneEquip _response) =>
                        {
                            if (WWWError.IsSuccess(_response))
                            {
                                // The equipped list and rune counts are copied before Init and
                                // InitEquip replace them, so the log gets states from before and
                                // after.
                                List<KeyValuePair<int, long>> _beforeEquip = new List<KeyValuePair<int, long>>();
                                _beforeEquip.AddRange(EraSetInfo.CurPage.EquipISNList);

                                int _beforeCount = InventorySystem.RuneCurCount;
                                int _beforeMaximum = InventorySystem.RuneMaxCount;

                                MainSystem.user.EraSkillData.Init(_response.era_info);

                                InventorySystem.InitEquip(_response.equipment_inventory);

                                List<KeyValuePair<int, long>> _equip = EraSetInfo.CurPage.EquipISNList;

                                NMLogSender.CombatdataEquip(EraSetInfo.era_id, EraSetInfo.CurPageNo, _slotNum, _beforeEquip, _equip, _beforeCount, _beforeMaximum);

                                // Clears the selection, plays the set animation for the slot's
                                // position and rebuilds the list, where the newly equipped rune no
                                // longer appears.
                                SelectedISN = -1;
                                UpdateEquipRoutine(_slotNum % 10);
                                UpdateListUI(false);

                                return true;
                            }

                            return false;
                        });
                    }
                );

                break;
            case RuneItem.State.Add:

                DisableEquipMode();

                MainSystem.ui.main.Popup.CreatePopup<RuneSlotOneAlertPopup>().UpdateUI(SelectedISN, StringTable.Get("RUNE_TITLE_EQUIP"), StringTable.Get("RUNE_TEXT_EQUIP"), ProductPriceEnum.None, StringTable.Get("RUNE_BTN_EQUIP"),
                     () =>
                     {
                         List<int> _skillIDList = EraSetInfo.GetEraSkillIDList(SelectedISN, _slotNum);

                         WWWHelper.RuneEquip(SelectedISN, EraSetInfo.era_id, EraSetInfo.CurPageNo, _slotNum % 10, _skillIDList, (WWWResponse.RuneEquip _response) =>
                         {
                             if (WWWError.IsSuccess(_response))
                             {
                                 List<KeyValuePair<int, long>> _beforeEquip = new List<KeyValuePair<int, long>>();
                                 _beforeEquip.AddRange(EraSetInfo.CurPage.EquipISNList);

                                 int _beforeCount = InventorySystem.RuneCurCount;
                                 int _beforeMaximum = InventorySystem.RuneMaxCount;

                                 MainSystem.user.EraSkillData.Init(_response.era_info);

                                 InventorySystem.InitEquip(_response.equipment_inventory);

                                 List<KeyValuePair<int, long>> _equip = EraSetInfo.CurPage.EquipISNList;

                                 NMLogSender.CombatdataEquip(EraSetInfo.era_id, EraSetInfo.CurPageNo, _slotNum, _beforeEquip, _equip, _beforeCount, _beforeMaximum);

                                 SelectedISN = -1;
                                 UpdateEquipRoutine(_slotNum % 10);
                                 UpdateListUI(false);

                                 return true;
                             }

                             return false;
                         });
                     }
                );
                break;
        }
    }

    /// <summary>
    /// Clears the selection, then refreshes slots, set effects and the list; its signature matches
    /// the refresh callbacks the popups take.
    /// </summary>
    public void Update_Slot_N_List(bool _eraInfoUpdate, bool _isRedraw)
    {
        SelectedISN = -1;
        UpdateEquipSlot();
        UpdateListUI(_isRedraw);
    }

    /// <summary>
    /// Leaves equip mode and redraws the list before opening the popup; the popup's WillUpdate is
    /// set to refresh this screen.
    /// </summary>
    public void OnClickManageBtn()
    {
        DisableEquipMode();
        UpdateListUI(true);
        MainSystem.ui.main.Popup.CreatePopup<RuneManagePopup>().WillUpdate = Update_Slot_N_List;
    }

    public void OnClickInfoBtn()
    {
        MainSystem.ui.main.Popup.CreatePopup<RuneEquipInfoPopup>().UpdateUI(EraSetInfo.page[EraSetInfo.CurPageNo - 1]);
    }

    public void OnClickSetManageBtn()
    {
        MainSystem.ui.main.Popup.CreatePopup<RuneSetManagePopup>().UpdateUI(EraSetInfo.era_id, EraSetInfo.page[EraSetInfo.CurPageNo - 1]);
    }

    /// <summary>
    /// Fetches era info and waits for it. With no unlock effect pending, a "RuneManage" parameter
    /// opens the manage popup before the fade; otherwise it waits after the fade for the flag to
    /// clear and 1.2 more seconds, then opens the popup.
    /// </summary>
    public override IEnumerator LoadingProcess(string parameter)
    {
        WWWRequest _request = WWWHelper.GetEraInfo((WWWResponse.EraInfo _response) =>
        {
            if (WWWError.IsSuccess(_response))
            {
                MainSystem.user.EraSkillData.Init(_response.era_info);
                return true;
            }

            return false;
        });

        while (!_request.IsDone)
            yield return null;

        if (isUnlockEffect == 0 && parameter.Equals("RuneManage"))
            OnClickManageBtn();

        yield return Loading.FadeOutTransition(0, 0.5f);

        if (isUnlockEffect != 0)
        {
            while (isUnlockEffect != 0)
                yield return null;

            yield return SWCoroutineManager.WaitForSeconds(1.2f);

            if (parameter.Equals("RuneManage"))
                OnClickManageBtn();
        }
    }
}
