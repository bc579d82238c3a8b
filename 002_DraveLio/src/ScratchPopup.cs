/*
 * Drives the scratch-card popup for one shop product: a 16-slot board, five prize summary cards, a
 * price button and the gold, cash and mileage labels. UpdateUI is the entry point; it loads the
 * product's scratch data and resource group from MainSystem.shop and then rebuilds every section.
 * Each card's onUpdatePopup points back to UpdateAfterBuyItem, so a purchase reloads the data,
 * refreshes the board and plays either the bonus banner or the last-bonus roulette. The static
 * isBonus flag carries the current free-pick state between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using TordeVia;

public class ScratchPopup : BasePopup
{
    /// <summary>
    /// Handed to the main menu while the popup is enabled and cleared again in OnDisable.
    /// </summary>
    [SerializeField] Collider2D goldCollider;
    [SerializeField] Collider2D cashCollider;

    /// <summary>
    /// Holds the five prize summary cards created by AddPrizeInfoUI, in PRODUCT1_ITEM to
    /// PRODUCT5_ITEM order.
    /// </summary>
    List<PrizeCard> scratchPrizeInfoList = new List<PrizeCard>();

    public IProductData _productData;
    public ScratchProductData _scratchProductData;
    public ScratchResourceGroupData _resourceGroupData;
    /// <summary>
    /// Scratch buffers: both lists are cleared before each fill in UpdatePrizeInfoUI and are not
    /// used elsewhere.
    /// </summary>
    List<int> productIdList = new List<int>();
    List<ScratchResourceItemData> resourceItemList = new List<ScratchResourceItemData>();
    /// <summary>
    /// One card per board slot; the list position equals the slot index used by
    /// ScratchProductData.GetItemData and by the roulette.
    /// </summary>
    List<ScratchCardItem> scratchCardList = new List<ScratchCardItem>();

    /// <summary>
    /// True while the next pick is free. Because it is static, every instance shares it. UpdateUI
    /// resets it, and the purchase response overwrites it.
    /// </summary>
    public static bool isBonus;

    #region -------------------- Unity_Callback

    void Awake()
    {
        // Puts the mileage tooltip tween at its start before anything can play it.
        mileageTooltipTween.tweenFactor = 0;
        mileageTooltipTween.Sample(0, true);
    }

    /// <summary>
    /// Links the currency labels to the user's live values and hides the main menu and the shop
    /// root while this popup is shown.
    /// </summary>
    public void OnEnable()
    {
        MainSystem.user.ConnectGoldLabel(creditLabel);
        MainSystem.user.ConnectCashLabel(cashLabel);
        MainSystem.user.ConnectMileagehLabel(mileageLabel);
        MainSystem.ui.main.Menu.GoldCollider = goldCollider;
        MainSystem.ui.main.Menu.CashCollider = cashCollider;
        MainSystem.ui.main.Menu.Hide(true);

        var element = MainSystem.ui.Get<ShopUI.Shop>();
        element.Hide(true);
        element.ShowRoot(false);
    }

    /// <summary>
    /// Reverses OnEnable: reloads the lobby model, unlinks the labels, clears the menu colliders
    /// and shows the menu again. The shop is null-checked here, but not in OnEnable.
    /// </summary>
    public void OnDisable()
    {
        int leaderId;
        int uniqueCardId;
        MainSystem.user.GetLeaderAndUniqueCardIdForLobby(out leaderId, out uniqueCardId);

        MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
        MainSystem.ui.main.Model.Load(PresetEnum.FADEOUT, leaderId, uniqueCardId);

        MainSystem.user.DisconnectGoldLabel(creditLabel);
        MainSystem.user.DisconnectCashLabel(cashLabel);
        MainSystem.user.DisconnectMileageLabel(mileageLabel);
        MainSystem.ui.main.Menu.GoldCollider = null;
        MainSystem.ui.main.Menu.CashCollider = null;

        BackButtonScope.Use = true;
        MainSystem.ui.main.Menu.Hide(false);

        var element = MainSystem.ui.Get<ShopUI.Shop>();
        if (null != element)
        {
            element.Hide(false);
            element.ShowRoot(true);
        }
    }

    #endregion //Unity_Callback

    /// <summary>
    /// Shifts every child panel, including inactive ones, above the parent panel's depth so the
    /// popup draws on top. For example, with a parent depth of 10, a child at depth 2 becomes 13.
    /// </summary>
    void InitializeUI()
    {
        int minimumDepth = GetComponentInParent<UIPanel>().depth;

        foreach (var panel in GetComponentsInChildren<UIPanel>(true))
        {
            panel.depth += minimumDepth + 1;
        }
    }

    /// <summary>
    /// Reports sold out only when the product has at least 16 slot entries and none of them has
    /// Buy_State 0. A null product, or fewer than 16 entries, counts as still in stock.
    /// </summary>
    private bool CheckOutOfStock()
    {
        if (null != _scratchProductData && _scratchProductData.ItemList.Count >= 16)
        {
            foreach (var item in _scratchProductData.ItemList.Values)
            {
                if (item.Buy_State == 0)
                {
                    return false;
                }
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    #region -------------------- Update_UI

    private ShopUI.BaseProduct _productItem;
    /// <summary>
    /// Main refresh entry. _product is kept so the shop list item can be refreshed after the last
    /// bonus.
    /// </summary>
    public void UpdateUI(IProductData _data, ShopUI.BaseProduct _product)
    {
        _productItem = _product;

        InitializeUI();

        _productData = _data;
        int productId = _productData.ProductId;
        _scratchProductData = MainSystem.shop.GetScratchProductData(productId);
        _resourceGroupData = MainSystem.shop.GetScratchResourceGroupData(productId);

        // Computed before the UI updates because the price, the board and the bonus state all
        // depend on it.
        var isSoldOut = CheckOutOfStock();

        UpdateTopUI();
        UpdateTitleUI();
        UpdateBonusUI();

        AddPrizeInfoUI();
        UpdatePrizeInfoUI();

        isBonus = false;
        // ScratchProductData stores the server flag inverted, so IsBonus == 0 means the bonus is
        // active.
        if (_scratchProductData != null && _scratchProductData.IsBonus == 0 && !isSoldOut) // 지급 기간중이거나 소진 완료되기 전인 경우
        {
            isBonus = true;
        }

        UpdatePriceUI(isBonus, isSoldOut);
        UpdateScratchCardItemUI(isSoldOut);
        // A sold-out board keeps its dimmed or last-bonus look instead of the bonus highlight.
        if (!isSoldOut)
        {
            UpdateScratchCardItemUI_BonusState(isBonus);
        }

        parent.UpdateBackgroundUI(false);

        DisableCameraEventScope.Release();
    }

    /// <summary>
    /// Reached through each card's onUpdatePopup after a purchase. It reloads the product data
    /// first so the coroutine sees the new buy states.
    /// </summary>
    public void UpdateAfterBuyItem(WWWResponse.BuySpecialPackageItem _response, ScratchResourceItemData _resourceItemData)
    {
        _scratchProductData = MainSystem.shop.GetScratchProductData(_productData.ProductId);
        StartCoroutine(UpdateAfterBuyItemCoroutine(_response, _resourceItemData));
    }

    IEnumerator UpdateAfterBuyItemCoroutine(WWWResponse.BuySpecialPackageItem _response, ScratchResourceItemData _resourceItemData)
    {
        // The server response decides the new bonus state and whether a last bonus was awarded (an
        // index other than -1).
        WWWResponse.Shop.Product_SpecialPackage _packageData = _response.special_package_list;

        isBonus = _packageData.is_bonus;

        // Drops any free-pick presentation before the board is redrawn with the new buy states.
        UpdateScratchCardItemUI_BonusState(false);
        UpdatePriceUI(false);

        UpdatePrizeInfoUI();
        UpdateScratchCardItemUI();

		// A bought item of type 6 opens a ScratchCardOpenPopup, so this waits until that popup is
		// no longer on top before playing any bonus effect.
		if (_resourceItemData.ITEM_TYPE == 6)
		{
			var popup = MainSystem.ui.main.Popup.GetPeekPopup();
			if (null != popup)
			{
				while (popup.Popup is ScratchCardOpenPopup)
				{
					yield return null;
					popup = MainSystem.ui.main.Popup.GetPeekPopup();
				}
			}
		}

		int goldValue = 0;
        int mileageValue = 0;

        // For a last bonus, the reward is read from the slot it landed on: type 1 fills goldValue
        // and type 14 fills mileageValue. Both are passed to ApplyResource and then to
        // DirectionLastBonus.
        int _last_bonus_index = _packageData.last_bonus_index;
        if (_last_bonus_index != -1)
        {
            ScratchProductItemData itemData = _scratchProductData == null ? null : _scratchProductData.GetItemData(_last_bonus_index);
            if (itemData != null)
            {
                ScratchResourceItemData resourceItemData = MainSystem.shop.GetScratchResourceItemData(itemData.ProductID);
                if (resourceItemData != null)
                {
                    if (resourceItemData.ITEM_TYPE == 1)
                    {
                        goldValue = (int)resourceItemData.ITEM_COUNT;
                    }
                    else if (resourceItemData.ITEM_TYPE == 14)
                    {
                        mileageValue = (int)resourceItemData.ITEM_COUNT;
                    }
                }
            }
        }

        MainSystem.user.ApplyResource(_response, goldValue, 0, mileageValue);
        MainSystem.user.InitTermList(_response.term_list);

        // Camera events and the back button stay locked until this block finishes, so the
        // animations cannot be interrupted by input.
        using (var scope = DisableCameraEventScope.Lock())
        using (var backButtonScope = BackButtonScope.Lock())
        {
            // A newly granted free pick, without a last bonus, plays the bonus banner.
            if (isBonus && _last_bonus_index == -1)
            {
                // The "same product" effect plays only when both the group and the bought item
                // enable it. It pulses every card carrying the bought item's ITEM_VALUE and then
                // pauses for 0.4 seconds.
                if (_resourceGroupData.SAME_PRODUCT_BONUS != 0 && _resourceItemData.SAME_PRODUCT_CHECK != 0)
                {
                    for (int i = 0; i < scratchCardList.Count; i++)
                    {
                        scratchCardList[i].PlayEffect(_resourceItemData.ITEM_VALUE);
                    }
                    AudioManager.PlaySFX2D(sameBonusAudioClip, AudioLoopType.NonLoop);

                    yield return SWCoroutineManager.WaitForSeconds(0.4f);
                }

                UpdatePriceUI(isBonus);
                UpdateScratchCardItemUI_BonusState(isBonus);

                NGUITools.SetActiveSelf(bonusObject, true);
                AudioManager.PlaySFX2D(bonusAudioClip, AudioLoopType.NonLoop);

                bonusLabel.text = StringTable.Get("SPECIALPACKAGE_BONUS_NOTICE");
                bonusPlayTween.Play(true);

                GraphicsUtil.EffectUtil.PlayRecursive(ResourceManager.Instantiate(bonusEffect, bonusPlayTween.transform));

                yield return SWCoroutineManager.WaitForSeconds(bonusLabelTweener.duration);

                NGUITools.SetActiveSelf(bonusObject, false);
            }
            else if (_last_bonus_index != -1)
            {
                yield return StartCoroutine(DirectionLastBonus(_last_bonus_index, goldValue, mileageValue));
            }
        }
    }

    /// <summary>
    /// Lets the roulette be tried from the inspector, with slot 5 and 10 gold and 10 mileage.
    /// </summary>
    [ContextMenu("StartLastBonus")]
    public void StartLastBonus()
    {
        StartCoroutine(DirectionLastBonus(5, 10, 10));
    }

    /// <summary>
    /// The roulette runs one phase per entry. Each phase steps a random count in [min, max),
    /// because the int Random.Range excludes max, and waits its delay per step. lastBonusIndexs_max
    /// and lastBonusIndexs_delay need at least as many entries as lastBonusIndexs_min.
    /// </summary>
    [Header("룰렛 랜덤 값")]
    [SerializeField]
    int[] lastBonusIndexs_min;
    [SerializeField]
    int[] lastBonusIndexs_max;
    [SerializeField]
    float[] lastBonusIndexs_delay;

    [Header("보너스 획득 연출")]
    [SerializeField]
    GameObject bonusObject;
    [SerializeField]
    UITweener bonusTweener;
    [SerializeField]
    UILabel bonusLabel;
    [SerializeField]
    UITweener bonusLabelTweener;
    [SerializeField]
    UIPlayTween bonusPlayTween;
    [SerializeField]
    GameObject bonusEffect;
    [SerializeField]
    AudioClip bonusAudioClip;
    [SerializeField]
    AudioClip sameBonusAudioClip;
    [SerializeField]
    GameObject lastBonusEffect;
    [SerializeField]
    GameObject lastBonusEffectRoot;
    [SerializeField]
    AudioClip lastBonusAudioClip;
    [SerializeField]
    AudioClip lastBonusCardItemAudioClip;
    [SerializeField]
    AudioClip lastBonusEndAudioClip;

    public void OnFinishSameCardBuy()
    {
        NGUITools.SetActiveSelf(bonusObject, false);
    }

    /// <summary>
    /// Last-bonus roulette. It shows the banner, blinds the board and then moves a highlight across
    /// the 16 slots so that it stops on _lastBonusIndex. After that it applies the reward and opens
    /// the card popup when the reward is of type 6.
    /// </summary>
    IEnumerator DirectionLastBonus(int _lastBonusIndex, int _lastBonusGold = 0, int _lastBonusMileage = 0)
    {
        NGUITools.SetActiveSelf(bonusObject, true);
        AudioManager.PlaySFX2D(lastBonusAudioClip, AudioLoopType.NonLoop);

        bonusLabel.text = StringTable.Get("SPECIALPACKAGE_LAST_BONUS_POPUP");
        bonusPlayTween.Play(true);

        GraphicsUtil.EffectUtil.PlayRecursive(ResourceManager.Instantiate(bonusEffect, bonusPlayTween.transform));

        // The price button is blinded as sold out while the roulette runs.
        UpdatePriceUI(false, true);
        SetAllCardStateBlind();

        yield return SWCoroutineManager.WaitForSeconds(bonusTweener.duration);

        NGUITools.SetActiveSelf(bonusObject, false);

        // Picks the random step count for each phase.
        int[] index = new int[lastBonusIndexs_min.Length];

        for (int i = 0; i < index.Length; i++)
        {
            index[i] = Random.Range(lastBonusIndexs_min[i], lastBonusIndexs_max[i]);
        }

        // Walks back from the target by the total step count, so that stepping forward ends on the
        // target. For example, a target of 5 with phases of 3 and 2 steps starts at 0.
        int _index = _lastBonusIndex;

        for (int i = 0; i < index.Length; i++)
        {
            _index -= index[i];
        }

        // Wraps a negative start into 0..15. Adding whole turns of 16 does not change the slot
        // reached modulo 16.
        while (_index < 0)
        {
            _index += 16;
        }

        // _i is the slot currently highlighted; -1 means none yet, so the first step has nothing
        // to switch off.
        int _i = -1;
        float _nextDelay = 0;
        float _delay = 0;

        for (int i = 0; i < index.Length; i++)
        {
            _delay = lastBonusIndexs_delay[i];
            // The last phase has no next delay, so it reuses its own delay.
            _nextDelay = lastBonusIndexs_delay.Valid(i + 1) ? lastBonusIndexs_delay[i + 1] : _delay;

            for (int j = 0; j < index[i]; j++)
            {
                if (_i != -1)
                {
                    scratchCardList[_i].PlayLastBonusEffect(false, i >= 1);
                }

                _i = _index % 16;
                scratchCardList[_i].PlayLastBonusEffect(true, i >= 1);

                AudioManager.PlaySFX2D(lastBonusCardItemAudioClip, AudioLoopType.NonLoop);

                float delay = _delay;
                // The final step of a phase waits halfway to the next phase's delay, which smooths
                // the change of speed. For example, 0.05 and 0.15 give a wait of 0.1.
                if (j == index[i] - 1)
                {
                    delay = _delay + (_nextDelay - _delay) / 2;
                }

                yield return SWCoroutineManager.WaitForSeconds(delay);
                ++_index;
            }
        }

        // The loop leaves _index one past the last highlighted slot, which is the target itself.
        // In the example above, slots 0 to 4 flash and slot 5 receives the end effect.
        scratchCardList[_i].PlayLastBonusEffect(false, _i >= 1);
        _i = _index % 16;
        scratchCardList[_i].PlayLastBonusEffectEnd();
        AudioManager.PlaySFX2D(lastBonusEndAudioClip, AudioLoopType.NonLoop);

        GraphicsUtil.EffectUtil.PlayRecursive(ResourceManager.Instantiate(lastBonusEffect, lastBonusEffectRoot.transform));

        // The local buy count is bumped so the title reflects the last bonus without another
        // server read.
        _productData.BuyCount++;
        UpdateTitleUI();

        if (_lastBonusGold != 0)
        {
            MainSystem.user.Gold += _lastBonusGold;
        }

        if (_lastBonusMileage != 0)
        {
            MainSystem.user.Mileage += _lastBonusMileage;
        }

        // Waits one frame before reading the landed card's resource data.
        yield return null;

        ScratchResourceItemData resourceItemData = scratchCardList[_i].resourceData;

        // A type 6 reward opens the card reveal popup at the landed card's position. The coroutine
        // holds until that popup reports IsEnd, so the caller's locks stay in place until then.
        if (resourceItemData.ITEM_TYPE == 6)
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<ScratchCardOpenPopup>();
            popup.Init(scratchCardList[_i].transform.position, resourceItemData.ITEM_VALUE, resourceItemData.ITEM_COUNT);
            
            if(_productItem)
            {
                _productItem.UpdateUI();
            }

            while (popup.IsEnd == false)
            {
                yield return null;
            }
            
        }
        else
        {
            if(_productItem)
            {
                _productItem.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Switches every card's last-bonus highlight off, so the board starts dark before the
    /// roulette.
    /// </summary>
    void SetAllCardStateBlind()
    {
        for (int i = 0; i < scratchCardList.Count; i++)
        {
            scratchCardList[i].PlayLastBonusEffect(false);
        }
    }

    #region Update_Top_UI

    [Header("탑 메뉴")]
    [SerializeField]
    UILabel timeLabel;
    [SerializeField]
    UILabel mileageLabel;
    [SerializeField]
    UITweener mileageTooltipTween;
    [SerializeField]
    UILabel cashLabel;
    [SerializeField]
    UILabel creditLabel;

    /// <summary>
    /// Kept so that a repeated UpdateTopUI stops the old countdown before it starts a new one.
    /// </summary>
    Coroutine updateRemainTimeCoroutine;

    void UpdateTopUI()
    {
        if (null != timeLabel)
        {
            timeLabel.text = StringTable.Get("SPECIALPACKAGE_REMAINTIME");
        }
        if (null != mileageLabel)
        {
            mileageLabel.text = StringTable.GetNumber("N0", MainSystem.user.Mileage);
        }
        if (null != cashLabel)
        {
            cashLabel.text = StringTable.GetNumber("N0", MainSystem.user.Cash);
        }
        if (null != creditLabel)
        {
            creditLabel.text = StringTable.GetNumber("N0", MainSystem.user.Gold);
        }

        var endTime = _productData.DisplayEndTime;
        if (null != updateRemainTimeCoroutine)
        {
            StopCoroutine(updateRemainTimeCoroutine);
        }
        updateRemainTimeCoroutine = StartCoroutine(UpdateRemainTimeAsync(endTime));
    }

    /// <summary>
    /// Rewrites the label every frame and stops once the timer completes, leaving the final text
    /// shown.
    /// </summary>
    IEnumerator UpdateRemainTimeAsync(LeftTimer _timer)
    {
        while (true)
        {
            timeLabel.text = string.Format("{0} {1}", StringTable.Get("SPECIALPACKAGE_REMAINTIME"), _timer.LeftTimeText);
            if (_timer.IsComplete)
            {
                break;
            }
            yield return null;
        }
    }

    #region -------------------- Button_Event

    /// <summary>
    /// When the shop content is closed, shows a toast instead; otherwise opens the gold products
    /// through the battle-status check.
    /// </summary>
    public void OnChargeGoldClick()
    {
        if (false == MainSystem.contents.GetContentsState(MANAGED_CONTENTS.SHOP))
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }

        PopupManager.OpenPopupWithCheckBattleStatus(
            () => { ShopUI.GoodsProductPopup.ShowGold(); });
    }

    public void OnChargeCashClick()
    {
        if (false == MainSystem.contents.GetContentsState(MANAGED_CONTENTS.SHOP))
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }

        PopupManager.OpenPopupWithCheckBattleStatus(
            () => { ShopUI.GoodsProductPopup.ShowCash(); });
    }

    /// <summary>
    /// Restarts the tooltip tween from its beginning on every click.
    /// </summary>
    public void OnClickMileage()
    {
        mileageTooltipTween.tweenFactor = 0;
        mileageTooltipTween.Play(true);
    }

    #endregion //Button_Event

    #endregion //Update_Top_UI

    #region Update_Main_UI

    [Header("패키지 이름")]
    [SerializeField]
    UILabel packageNameLabel;
    [SerializeField]
    GameObject stockOutObject;
    [SerializeField]
    UILabel stockOutLabel;

    [Header("보너스 영역")]
    [SerializeField]
    GameObject bonusObejct;
    [SerializeField]
    UILabel bonusDesc1Label;
    [SerializeField]
    UILabel bonusDesc2Label;

    [Header("상품 구정 정보")]
    [SerializeField]
    UIGrid prizeInfoGrid;
    [SerializeField]
    PrizeCard prizeInfoPrefab;

    [Header("스크래치 부분")]
    [SerializeField]
    ScratchCardItem scratchCardItemPrefab;
    [SerializeField]
    GameObject priceBlindObject;
    [SerializeField]
    UISprite priceSprite;
    [SerializeField]
    UILabel priceLabel;
    [SerializeField]
    UIGrid scratchCardGrid;
    [SerializeField]
    GameObject scratchBounsObject;

    #endregion //Update_Main_UI

    /// <summary>
    /// The stock-out marker follows the product's own IsOutOfStock flag, not CheckOutOfStock.
    /// </summary>
    void UpdateTitleUI()
    {
        packageNameLabel.text = StringTable.GetGoodsSub(_productData.TextKey);
        NGUITools.SetActiveSelf(packageNameLabel.gameObject, true);
        NGUITools.SetActiveSelf(stockOutObject, _productData.IsOutOfStock);
    }

    void UpdateBonusUI()
    {
        if (null != bonusDesc1Label)
        {
            bonusDesc1Label.text = StringTable.Get(_resourceGroupData.TEXT_KEY);
        }
        if (null != bonusDesc2Label)
        {
            bonusDesc2Label.text = StringTable.Get("SPECIALPACKAGE_LAST_BONUS_NOTICE");
        }
    }

    /// <summary>
    /// 보상 변경 정보 UI
    /// </summary>
    void AddPrizeInfoUI()
    {
        // Creates five hidden prize cards, one for each PRODUCTn_ITEM of the resource group.
        // UpdatePrizeInfoUI fills them and shows them.
        for (int i = 1; i <= 5; i++)
        {
            var card = Object.Instantiate(prizeInfoPrefab, prizeInfoGrid.transform);
            NGUITools.SetActiveSelf(card.gameObject, false);
            scratchPrizeInfoList.Add(card);
        }

        prizeInfoGrid.repositionNow = true;
    }

    /// <summary>
    /// For each prize tier, the remaining count is the number of resource items with the tier's
    /// ITEM_VALUE minus the slots already bought with one of the tier's product ids. For example, 3
    /// matching items with 1 bought shows 2.
    /// </summary>
    void UpdatePrizeInfoUI()
    {
        resourceItemList.Clear();
        MainSystem.shop.GetScratchResourceItemList(_productData.ProductId, ref resourceItemList);

        for (int i = 0; i < scratchPrizeInfoList.Count; i++)
        {
            PrizeCard card = scratchPrizeInfoList[i];

            // Prize cards are 0-based, while GetPRODUCT_ITEM is 1-based.
            ScratchResourceItemData resourceItemData = MainSystem.shop.GetScratchResourceItemData(_resourceGroupData.GetPRODUCT_ITEM(i + 1));

            productIdList.Clear();
            MainSystem.shop.GetScratchResourceItemProductIdList(resourceItemData, ref productIdList);

            /// 테이블에 등록된 경우 구매 상태를 체크합니다
            int _buc_count = 0;
            // Without product data nothing counts as bought, so the full remaining count is shown.
            if (_scratchProductData != null)
            {
                for (int j = 0; j < productIdList.Count; j++)
                {
                    ScratchProductItemData itemData = _scratchProductData.GetItemDataByProductId(productIdList[j]);
                    if (itemData != null && itemData.Buy_State == 1)
                    {
                        _buc_count++;
                    }
                }
            }

            int _remain_count = resourceItemList.Where(s => s.ITEM_VALUE == resourceItemData.ITEM_VALUE).Count();

            card.UpdateUI(resourceItemData, resourceItemData.ITEM_COUNT, _remain_count - _buc_count);
            NGUITools.SetActiveSelf(card.gameObject, true);
        }
    }

    /// <summary>
    /// 보너스 여부에 따른 버튼 표시 설정
    /// </summary>
    void UpdatePriceUI(bool _isBonus, bool isOutOfStock = false)
    {
        Util.SetSpriteName(priceSprite, StringTable.GetPriceSprite(_productData.PriceType));

        if (_isBonus)
        {
            priceLabel.text = StringTable.Get("SPECIALPACKAGE_FREE");
        }
        else
        {
            priceLabel.text = StringTable.GetNumber("N0", _productData.Price);
        }

        NGUITools.SetActiveSelf(scratchBounsObject, _isBonus);
        priceLabel.applyGradient = _isBonus;
        NGUITools.SetActiveSelf(priceBlindObject, isOutOfStock);
    }

    /// <summary>
    /// 스크래치 카드 아이템들 갱신
    /// </summary>
    void UpdateScratchCardItemUI(bool isOutOfStock = false)
    {
        for (int i = 0; i < 16; i++)
        {
            ScratchCardItem card = null;
            if (scratchCardList.Valid(i))
            {
                card = scratchCardList[i];
            }
            else
            {
                card = Object.Instantiate(scratchCardItemPrefab, scratchCardGrid.transform);
                scratchCardList.Add(card);
            }
            card.name = i.ToString("ScratchCardItem0");
            // Links each card's purchase result back to this popup.
            card.onUpdatePopup = UpdateAfterBuyItem;

            ScratchProductItemData itemData = _scratchProductData == null ? null : _scratchProductData.GetItemData(i);
            card.Init(_productData, i);
            if (itemData != null)
            {
                if (itemData.Buy_State == 1)
                {
                    card.UpdateSelectState(itemData.ProductID);
                }
                else
                {
                    card.UpdateUI_back();
                }
            }
            else
            {
                card.UpdateUI_back();
            }

            // Only reached when CheckOutOfStock returned true, which guarantees
            // _scratchProductData is not null. The last-bonus slot keeps its end effect and the
            // other slots are dimmed.
            if(isOutOfStock)
            {
                if(i == _scratchProductData.Last_bonus_index)
                {
                    card.PlayLastBonusEffectEnd(false);
                }
                else
                {
                    card.PlayLastBonusEffect(false);
                }
            }
        }

        scratchCardGrid.repositionNow = true;
    }

    /// <summary>
    /// Applies the free-pick highlight state to every existing card.
    /// </summary>
    void UpdateScratchCardItemUI_BonusState(bool _enable)
    {
        for (int i = 0; i < scratchCardList.Count; i++)
        {
            scratchCardList[i].UpdateUI_BonusState(_enable);
        }
    }

    #endregion //Update_UI
}
