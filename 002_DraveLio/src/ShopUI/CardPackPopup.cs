/*
 * Fills a shop popup that describes a card pack or rune pack and handles its buy, open, reserve
 * and detail buttons. Shop products come in through the inherited UpdateProductUI, which sets the
 * name and stock and then passes the product's value, details key and type to UpdatePackUI. Owned
 * packs come in through UpdateUI(PackItem), which stores the item in pack, shows a cash price and
 * subscribes to the item's status-change event. UpdatePackUI chooses a layout from the pack type
 * and fills the credit range, count area, per-slot grade rows and notice toggles through the
 * private helpers. Once pack is set, it controls OnBuyButtonClick, OnOpenClick, OnReserveClick and
 * InitVictorypackUi, and RegisterPremiumTimer calls InitVictorypackUi again when the premium
 * booster term runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using DraveLio;
using UnityEngine;

namespace ShopUI
{
    public class CardPackPopup : BaseProductPopup
    {
        [SerializeField] protected PackImgSetting infoPackSprite;

        [SerializeField] protected UILabel infoNameLabel;

        [SerializeField] [Header("크레딧")]
        protected GameObject AddedGoldToggle;
        [SerializeField] protected GameObject EmptyGoldToggle;
        [SerializeField] protected UILabel infoGoldLabel;

        [SerializeField] [Header("카드_룬_개수")]
        protected UILabel infoCountTitleLabel;
        [SerializeField] protected UILabel infoCountLabel;

        [Header("등급")]
        [SerializeField] protected UIToggle infoTierToggle;

        [SerializeField] [Header("  룬")]
        protected GameObject[] infoRuneGradeToggle;

        [SerializeField]
        private GameObject[] infoRuneGradeEffectToggle;
        [SerializeField] protected UILabel[] infoRuneGradeNameLabel;
        [SerializeField] protected UISprite[] infoRuneGradeSprite;
        [SerializeField] protected UILabel[]  infoRuneGradeCountLabel;
        [SerializeField] protected UILabel    runeGuideText;
        
        [SerializeField] [Header("  카드")]
        protected GameObject[] infoGradeToggle;

        [SerializeField] private GameObject[] infoGradeEffectToggle;
        [SerializeField] protected UIPanel infoEffectPanel;
        [SerializeField] protected UILabel guideText;
        [SerializeField] protected UILabel[] infoGradeNameLabel;
        [SerializeField] protected UISprite[] infoGradeSprite;
        [SerializeField] protected UILabel[] infoGradeCountLabel;

        [SerializeField] protected UITable infoAreaCenterTable;
        [SerializeField] protected GameObject infoWildcardNoticeToggle;
        [SerializeField] protected GameObject infoGuaranteedToggle;
        [SerializeField] protected UILabel   infoGuaranteedLabel;
        [SerializeField] protected GameObject infoTimerToggle;
        [SerializeField] protected UILabel infoTimerLabel;
        [SerializeField] protected GameObject infoStockToggle;
        [SerializeField] protected UILabel infoStockLabel;
        [SerializeField] protected GameObject infoProbabilityToggle;

        [SerializeField] protected GameObject buttonOpenToggle;
        [SerializeField] protected UILabel    buttonOpenLabel;

        [SerializeField] protected UITable  buttonGrid;
        [SerializeField] protected UIButton btnReserveOk;
        [SerializeField] protected UIButton btnReserveCancel;

        [SerializeField] protected GameObject detailBtnObj;
        [SerializeField] protected GameObject detailInfoObj;
        [SerializeField] protected UILabel detailLabel;

        #region Pack
        /// <summary>
        /// Shown for SingleGrade card packs and hidden for Normal card packs and Normal rune packs.
        /// </summary>
        [SerializeField] public GameObject SingleCardPackEffect;
        /// <summary>
        /// Turned on for SingleCard card packs.
        /// </summary>
        [SerializeField] public GameObject SingleCardPackEffect2;
        #endregion

        /// <summary>
        /// Set only in the ProductEnum.Pack branch of UpdatePackUI. The rune branch declares a
        /// local of the same name, so this field keeps the last card pack's data.
        /// </summary>
        protected PackProperty packProp;
        /// <summary>
        /// Stays null when the popup shows a shop product. UpdateUI(PackItem) sets it. OnOpenClick,
        /// OnReserveClick and InitVictorypackUi read it without a null check, so UpdateUI must run
        /// before them.
        /// </summary>
        protected PackItem pack;

        //toast 메시지 적용용
        protected Coroutine updateTimeCoroutine;
        protected Coroutine premiumBoosterExpireCoroutine;

        /// <summary>
        /// Holds the reserve-OK button's colours as read in InitVictorypackUi, and whether
        /// confirming a reservation is allowed. OnReserveClick reads ReserveOkEnable.
        /// </summary>
        protected BtnDefaultState defaultBtn = new BtnDefaultState();

        /// <summary>
        /// Stops the premium expiry watcher and clears its handle, so a later RegisterPremiumTimer
        /// starts from a clean state.
        /// </summary>
        public void OnDisable()
        {
            if(premiumBoosterExpireCoroutine != null)
            {
                StopCoroutine(premiumBoosterExpireCoroutine);
                premiumBoosterExpireCoroutine = null;
            }
        }

        /// <summary>
        /// Starts a watcher only while the premium booster term is active, and stops any earlier
        /// watcher first so only one runs. When the term is inactive, nothing starts and an
        /// existing watcher is left running.
        /// </summary>
        public void RegisterPremiumTimer()
        {
            if(MainSystem.user.IsTermActivated(eProductType.PREMIUM_BOOSTER_20_DAY))
            {
                if(premiumBoosterExpireCoroutine != null)
                {
                    StopCoroutine(premiumBoosterExpireCoroutine);
                    premiumBoosterExpireCoroutine = null;
                }

                premiumBoosterExpireCoroutine = StartCoroutine(ExpirePremiumTimerAsync(MainSystem.user.GetTermExpireTime(eProductType.PREMIUM_BOOSTER_20_DAY)));
            }
        }

        /// <summary>
        /// Single-row layout used by SingleCard packs: every grade row is hidden and only row 0 is
        /// filled. A positive _max shows a range and zero shows one count, e.g. (grade, 3, 5) gives
        /// "3 - 5" and (grade, 3, 0) gives " x3".
        /// </summary>
        protected void UpdateGradeUI(int _grade, int _min, int _max)
        {
            for (int i = 0; i < infoGradeToggle.Length; ++i)
            {
                infoGradeToggle[i].SetActive(false);
            }

            infoGradeToggle[0].SetActive(true);

            infoGradeSprite[0].spriteName = StringTable.GetGradeIconSprite(_grade);
            infoGradeSprite[0].color      = MainSystem.config.GetGradeColor(_grade).Basic;

            infoGradeNameLabel[0].text = StringTable.GetGrade(_grade);

            if(_max > 0)
            {
                infoGradeCountLabel[0].text = string.Format("{0} - {1}", _min, _max);
            }
            else
            {
                infoGradeCountLabel[0].text = string.Format(" x{0}", _min);
            }
        }

        /// <summary>
        /// Row _index shows tier _index + 1, so row 0 is tier 1. An index past the row array is
        /// ignored, and an amount of 0 hides the row.
        /// </summary>
        protected void UpdateRuneGradeUI(int _index, int _amount, PACK_TYPE type)
        {
            if(infoRuneGradeToggle.Length <= _index)
                return;

            if(_amount == 0)
            {
                infoRuneGradeToggle[_index].SetActive(false);
                return;
            }

            infoRuneGradeToggle[_index].SetActive(true);

            infoRuneGradeNameLabel[_index].text  = StringTable.GetTier(_index + 1);
            infoRuneGradeCountLabel[_index].text = string.Format("x{0}", _amount);
        }

        /// <summary>
        /// Fills grade row _index from a fixed-slot grade and amount. Grade 0 means the slot is
        /// empty, and the row is hidden.
        /// </summary>
        protected void UpdateGradeUI(int _index, int _grade, int _amount, PACK_TYPE type)
        {
            if(infoGradeToggle.Length <= _index)
                return;

            if(_grade == 0)
            {
                // 빈 슬롯으로 표시하지 않고 비워둠
                infoGradeToggle[_index].SetActive(false);
                return;
            }

            infoGradeToggle[_index].SetActive(true);

            infoGradeSprite[_index].spriteName = StringTable.GetGradeIconSprite(_grade);
            infoGradeSprite[_index].color      = MainSystem.config.GetGradeColor(_grade).Basic;
            infoGradeNameLabel[_index].text    = StringTable.GetGrade(_grade);
            infoGradeCountLabel[_index].text   = string.Format("x{0}", _amount);

            // The effect array must line up with infoGradeToggle by index. For Normal and Foil
            // packs a grade of 8 or more turns the effect on (grade 8 is on, grade 7 is off).
            // SingleGrade packs always turn it off, and other types leave it as it was.
            if (null != infoGradeEffectToggle && infoGradeEffectToggle.Length > 0)
            {
                switch (type)
                {
                    case PACK_TYPE.SingleGrade: //리뉴얼 후 이펙트 on / off
                        infoGradeEffectToggle[_index].SetActive(false);
                        break;
                    case PACK_TYPE.Normal:
                    case PACK_TYPE.Foil: //foil
                        infoGradeEffectToggle[_index].SetActive(_grade >= 8);
                        break;
                }
            }
        }

        public virtual void UpdatePackUI(int _packId, string details_info = "0", ProductEnum _packType = ProductEnum.Pack)
        {
            // Puts the effect panel one depth above the parent popup so the pack effects draw over
            // it.
            infoEffectPanel.depth = parent.Depth + 1;

            // The tier toggle is on only for card packs and off for rune packs.
            infoTierToggle.value  = _packType == ProductEnum.Pack;

            switch (_packType)
            {
                case ProductEnum.Pack:
                {
                    packProp = GameBridge.GetPack(_packId);

                    infoPackSprite.Set(packProp.RESOURCE, packProp.EFFECT);

                    if(packProp.Type == PACK_TYPE.Normal)
                    {
                        UpdateGoldArea(packProp.GOLD_MIN, packProp.GOLD_MAX);
                        UpdateCountArea(StringTable.Get("ITEM_6"), string.Format(" x{0}", packProp.CARD_AMOUNT));

                        guideText.text = StringTable.Get("PACKSLOT_FIX");

                        // Each row is hidden first, then UpdateGradeUI shows it again only when
                        // its slot has a non-zero grade.
                        for(int i = 0; i < infoGradeToggle.Length; ++i)
                        {
                            infoGradeToggle[i].SetActive(false);
                            UpdateGradeUI(i, packProp.GetFixCardGrade(i), packProp.GetFixCardAmount(i), packProp.Type);
                        }

                        infoWildcardNoticeToggle.SetActive(packProp.WILDCARD_NOTICE > 0);
                        infoGuaranteedToggle.SetActive(false);

                        SingleCardPackEffect.SetActive(false);

                        if(null != infoAreaCenterTable)
                        {
                            // Repositioned after the toggles change so the table lays out the rows
                            // that are now visible.
                            infoAreaCenterTable.Reposition();
                        }

                        infoProbabilityToggle.SetActive(true);

                        if(null != buttonGrid)
                        {
                            buttonGrid.Reposition();
                        }
                    }
                    else if(packProp.Type == PACK_TYPE.SingleGrade)
                    {
                        UpdateGoldArea(packProp.GOLD_MIN, packProp.GOLD_MAX);

                        // Starts from int.MaxValue and 0 so the first non-zero amount sets both
                        // bounds. Zero entries are skipped. Example: amounts [0, 2, 5] give min 2
                        // and max 5, shown as "2 - 5"; [3, 3] gives " x3".
                        int amountMin = int.MaxValue;
                        int amountMax = 0;

                        for(int i = 0; i < packProp.FIX_AMOUNT_LIST.Length; ++i)
                        {
                            NmIntImpl value = packProp.FIX_AMOUNT_LIST[i];

                            if(value != 0)
                            {
                                if(value < amountMin)
                                    amountMin = value;

                                if(value > amountMax)
                                    amountMax = value;
                            }
                        }

                        if (amountMin == amountMax)
                        {
                            UpdateCountArea(StringTable.Get("ITEM_6"), string.Format(" x{0}", amountMin));
                        }
                        else
                        {
                            UpdateCountArea(StringTable.Get("ITEM_6"), string.Format("{0} - {1}", amountMin, amountMax));
                        }

                        guideText.text = StringTable.Get("SHOP_CARDPACK_SINGLE_CAUTION");

                        for(int i = 0; i < infoGradeToggle.Length; ++i)
                        {
                            infoGradeToggle[i].SetActive(false);
                            UpdateGradeUI(i, packProp.GetFixCardGrade(i), packProp.GetFixCardAmount(i), packProp.Type);
                        }

                        if(null != infoTimerToggle)
                        {
                            infoTimerToggle.SetActive(false);
                        }

                        if(null != buttonGrid)
                        {
                            buttonGrid.Reposition();
                        }

                        infoWildcardNoticeToggle.SetActive(packProp.WILDCARD_NOTICE > 0);
                        infoGuaranteedToggle.SetActive(true);
                        infoGuaranteedLabel.text = StringTable.Get("SHOP_CARDPACK_SINGLE_NOTICE");

                        // 카드의 기본 등급(희귀, 영웅, 전설, 신화)에 이펙트 on
                        SingleCardPackEffect.SetActive(true);
                    }
                    else if(packProp.Type == PACK_TYPE.SingleCard)
                    {
                        UpdateGoldArea(packProp.GOLD_MIN, packProp.GOLD_MAX);

                        // The low bound comes from slot 0's amount and the high bound from
                        // FIX_AMOUNT_MAX. A positive max shows a range.
                        int amountMin = packProp.GetFixCardAmount(0);
                        int amountMax = packProp.FIX_AMOUNT_MAX;

                        int cardGrade = packProp.GetFixCardGrade(0);

                        if(amountMax > 0)
                        {
                            UpdateCountArea(StringTable.Get("ITEM_6"), string.Format("{0} - {1}", amountMin, amountMax));
                        }
                        else
                        {
                            UpdateCountArea(StringTable.Get("ITEM_6"), string.Format(" x{0}", amountMin));
                        }

                        guideText.text = StringTable.Get("SHOP_CARDPACK_SINGLE_RANDOM");

                        // Calls the three-argument overload, which fills only row 0 with slot 0's
                        // grade.
                        UpdateGradeUI(packProp.GetFixCardGrade(0), amountMin, amountMax);

                        infoWildcardNoticeToggle.SetActive(packProp.WILDCARD_NOTICE > 0);
                        infoGuaranteedToggle.SetActive(true);
                        infoGuaranteedLabel.text = StringTable.Get("SHOP_CARDPACK_SINGLE_AMOUNT");

                        SingleCardPackEffect2.SetActive(true);
                    }
                }
                    break;
                case ProductEnum.RunePack:
                    {
                        // This local shadows the packProp field, so the field is not updated for
                        // rune packs.
                        RunePackProperty packProp = GameBridge.GetRunePack(_packId);
                        
                        infoPackSprite.Set(packProp.RESOURCE, packProp.RESOURCE_EFFECT);
                        
                        if (packProp.Type == PACK_TYPE.Normal)
                        {
                            UpdateGoldArea(packProp.GOLD_MIN, packProp.GOLD_MAX);
                            
                            int amountMin = packProp.RUNE_AMOUNT;
                            int amountMax  = packProp.FIX_AMOUNT_MAX;
                            
                            // A range is shown only when RUNE_AMOUNT is below FIX_AMOUNT_MAX.
                            // Example: 3 and 5 give "3 - 5"; 3 and 0 give " x3".
                            if(amountMin < amountMax)
                            {
                                UpdateCountArea(StringTable.Get("RUNE_TEXT_RUNE"), string.Format("{0} - {1}", amountMin, amountMax));
                            }
                            else
                            {
                                UpdateCountArea(StringTable.Get("RUNE_TEXT_RUNE"), string.Format(" x{0}", amountMin));
                            }
                            
                            runeGuideText.text = StringTable.Get("SHOP_DATACARDPACK_SINGLE_CAUTION");
                            
                            // 아이템에 표시되는 데이터를 기준으로 개수만큼 보여줌.
                            for(int i = 0; i < infoRuneGradeToggle.Length; ++i)
                            {
                                infoRuneGradeToggle[i].SetActive(false);
                                // Each row is indexed by tier, and a tier with a fixed amount of 0
                                // stays hidden.
                                UpdateRuneGradeUI(i, packProp.GetFixAmount(i), PACK_TYPE.Normal);
                            }
                            
                            infoWildcardNoticeToggle.SetActive(false);
                            
                            SingleCardPackEffect.SetActive(false);
                            
                            infoGuaranteedToggle.SetActive(true);
                            infoGuaranteedLabel.text = StringTable.Get("SHOP_DATACARDPACK_SINGLE_NOTICE");
                            
                            if(null != infoAreaCenterTable)
                            {
                                infoAreaCenterTable.Reposition();
                            }
                            
                            infoProbabilityToggle.SetActive(true);
                            
                            if(null != buttonGrid)
                            {
                                buttonGrid.Reposition();
                            }
                        }
                    }
                    break;
            }
            
            // Runs for every product type, including types that match no branch above.
            UpdateDetailInfo(details_info);
        }
        
        /// <summary>
        /// Shows the empty-credit toggle only when both bounds are 0. The label is still written
        /// with both values in the N0 number format, joined by a hyphen.
        /// </summary>
        private void UpdateGoldArea(int _gold_min, int _gold_max)
        {
            bool isZero = (_gold_min == 0 && _gold_max == 0);
            AddedGoldToggle.SetActive(isZero == false);
            EmptyGoldToggle.SetActive(isZero);

            infoGoldLabel.text = string.Format("{0}-{1}", StringTable.GetNumber("N0", _gold_min), StringTable.GetNumber("N0", _gold_max));
        }

        private void UpdateCountArea(string _title, string _count)
        {
            infoCountTitleLabel.text = _title;
            infoCountLabel.text      = _count;
        }

        public void UpdateDetailInfo(string details_info)
        {
            // Null, empty and "0" all hide the detail button. Because of that, "0" is the default
            // for callers that have no details key.
            bool enabled = (false == string.IsNullOrEmpty(details_info)) && (details_info != "0");
            if (enabled)
            {
                // The label is set only when the button will be visible, so a hidden button can
                // keep older text.
                detailLabel.text = StringTable.Get(details_info);
            }
            NGUITools.SetActiveSelf(detailBtnObj, enabled);
        }

        /// <summary>
        /// Shop-product entry point. It sets the name, purchase notice and stock line, then passes
        /// the product's value, details key and type to UpdatePackUI.
        /// </summary>
        protected override void UpdateProductUI()
        {
            infoNameLabel.text = data.ProductName;
            noticeLabel.text = StringTable.Get("SHOP_MSG_BUY");
            if (buttonOpenToggle != null)
            {
                buttonOpenToggle.SetActive(false);
            }

            if(null != infoStockToggle)
            {
                if(data.StockType == ProductStockEnum.Unlimited)
                {
                    infoStockToggle.SetActive(false);
                }
                else
                {
                    // Remaining stock is the limit minus purchases, e.g. Stock 5 and BuyCount 2
                    // show 3. Zero or below shows the sold-out message.
                    int leftStock = data.Stock - data.BuyCount;

                    infoStockToggle.SetActive(true);

                    if(leftStock > 0)
                    {
                        infoStockLabel.text = string.Format(StringTable.Get("SHOP_STOCK_VALUE"), leftStock);
                    }
                    else
                    {
                        infoStockLabel.text = StringTable.Get("SHOP_MSG_STOCK_FAIL");
                    }
                }
            }

            UpdatePackUI(data.ProductValue, data.DetailsInfo, data.ProductType);
        }

        /// <summary>
        /// Sets the reserve buttons for one of three states. While the pack is opening, both
        /// buttons are hidden. Without premium, OK is shown greyed out and reservation is disabled.
        /// With premium, only Cancel is shown.
        /// </summary>
        public void InitVictorypackUi()
        {
            bool premiumActivated = MainSystem.user.IsTermActivated(eProductType.PREMIUM_BOOSTER_20_DAY);
            
            // set default color
            defaultBtn.DefaultColor      = btnReserveOk.defaultColor;
            defaultBtn.HoverColor        = btnReserveOk.hover;
            defaultBtn.ReserveOkEnable   = true;

            if (pack.StateType == PackStateEnum.Opening)
            {
                defaultBtn.ReserveOkEnable = false;
                btnReserveCancel.gameObject.SetActive(false);
                btnReserveOk.gameObject.SetActive(false);
            }
            else if (premiumActivated == false)
            {
                defaultBtn.ReserveOkEnable = false;
                // Using disabledColor for both default and hover makes the button look inactive
                // while it can still be clicked. That click is what lets OnReserveClick show the
                // premium toast.
                btnReserveOk.defaultColor  = btnReserveOk.disabledColor;
                btnReserveOk.hover         = btnReserveOk.defaultColor;
                btnReserveOk.transform.GetComponent<SwButtonScale>().enabled = false;
                btnReserveOk.gameObject.SetActive(true);
                btnReserveCancel.gameObject.SetActive(false);
            }
            else
            {
                btnReserveOk.gameObject.SetActive(false);
                btnReserveCancel.gameObject.SetActive(true);
            }

            if(null != buttonGrid)
            {
                buttonGrid.Reposition();
            }

            if(btnReserveOk.gameObject.activeSelf)
            {
                UITweener[] tweeners = btnReserveOk.GetComponents<UITweener>();

                for(int i = 0; i < tweeners.Length; ++i)
                {
                    // A zero duration makes each tween on the visible OK button jump straight to
                    // its end state.
                    tweeners[i].duration = 0.0f;
                }
            }
        }

        /// <summary>
        /// Entry point for an owned pack. It takes a cash price, hides all sale price toggles and
        /// fills the pack layout with the defaults for details and type.
        /// </summary>
        public void UpdateUI(PackItem _pack)
        {
            pack = _pack;

            infoNameLabel.text = StringTable.GetCardPackName(pack.PackId);

            priceNormalSprite.gameObject.SetActive(true);
            Util.SetSpriteName(priceNormalSprite, StringTable.GetPriceSprite(ProductPriceEnum.Cash));

            for(int i = 0; i < priceSaleToggle.Length; ++i)
            {
                priceSaleToggle[i].SetActive(false);
            }

            UpdatePackUI(pack.PackId);

            // Removing the handler before adding it keeps a single subscription when UpdateUI is
            // called again with the same pack.
            pack.OnStatusChangeEvent -= UpdatePackStatusUI;
            pack.OnStatusChangeEvent += UpdatePackStatusUI;

            UpdatePackStatusUI(pack);
        }

        /// <summary>
        /// Status-change handler. It also runs once directly from UpdateUI, stops any running timer
        /// coroutine and re-lays out the buttons.
        /// </summary>
        private void UpdatePackStatusUI(PackItem _pack)
        {
            // toast 메세지 코루틴 숨김
            if(updateTimeCoroutine != null)
            {
                StopCoroutine(updateTimeCoroutine);
            }

            if(null != buttonGrid)
            {
                buttonGrid.Reposition();
            }
        }

        /// <summary>
        /// Opens the pack only after the cash purchase check calls back.
        /// </summary>
        void OpenPack()
        {
            MainSystem.user.IsPurchasable(ProductPriceEnum.Cash, pack.Price, () =>
            {
                // Unity's overloaded == reports a destroyed object as null, so the callback does
                // nothing if the popup was destroyed before the check finished.
                if (this == null)
                    return;

                Close();
                pack.Open();
            });
        }

        /// <summary>
        /// With no pack the base shop purchase runs. A pack in the Locked, Opening or Opened state
        /// goes through the paid open, and any other state does nothing.
        /// </summary>
        public override void OnBuyButtonClick()
        {
            if (null == pack)
            {
                base.OnBuyButtonClick();
                return;
            }

            if (pack.StateType == PackStateEnum.Locked ||
                pack.StateType == PackStateEnum.Opening ||
                pack.StateType == PackStateEnum.Opened)
            {
                OpenPack();
            }
        }

        /// <summary>
        /// A Locked pack only closes the popup, while Opening and Opened go through the paid open.
        /// </summary>
        public void OnOpenClick()
        {
            if (pack.StateType == PackStateEnum.Locked)
            {
                Close();
            }
            else if (pack.StateType == PackStateEnum.Opening ||
                     pack.StateType == PackStateEnum.Opened)
            {
                OpenPack();
            }
        }

        public void OnReserveClick()
        {
            // When reservation is disabled, the premium-required toast is shown unless the pack is
            // already opening.
            if (!defaultBtn.ReserveOkEnable)
            {   
                if(pack.StateType != PackStateEnum.Opening)
                    MainSystem.ui.main.Popup.CreateToast(StringTable.Get("PACKSLOT_PREMIUM_MSG_BOOK_OFF"));
            }
            else
            {
                Close();
            }
        }

        public void OnProbabilityClick()
        {
            // The probability page address depends on the client language. An empty address does
            // nothing, and the web view result is ignored.
            string url = MainSystem.server.GetProbabilityUrl(DraveLioDK.Language);
            if(!string.IsNullOrEmpty(url))
            {
                CommonWebView.ShowDimed(url, delegate(UIViewState _result) { });
            }
        }

        /// <summary>
        /// Unsubscribes so the pack item does not keep calling into a destroyed popup.
        /// </summary>
        void OnDestroy()
        {
            if(pack != null)
                pack.OnStatusChangeEvent -= UpdatePackStatusUI;
        }

        /// <summary>
        /// Rewrites the unlock time and price every frame. The label is written before the
        /// completion check, so the last frame still shows the final text.
        /// </summary>
        IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            while(true)
            {
                infoTimerLabel.text = string.Format("{0} {1}", StringTable.Get("PACKSLOT_UNLOCK_TIME"), _timer.LeftTimeText);

                priceNormalLabel.text = StringTable.GetNumber("N0", pack.Price);
                priceNormalTable.Reposition();

                if(_timer.IsComplete)
                    break;

                yield return null;
            }
        }

        /// <summary>
        /// Polls once per frame until the term timer completes, then rebuilds the reserve buttons
        /// so they match the current premium state.
        /// </summary>
        IEnumerator ExpirePremiumTimerAsync(LeftTimer _timer)
        {
            while(!_timer.IsComplete)
            {
                yield return null;
            }

            InitVictorypackUi();
        }

        public void OnDetailBtnClick() {
            NGUITools.SetActive(detailInfoObj, true);
        }

        public void OnDetailBtnCloseClick() {
            NGUITools.SetActive(detailInfoObj, false);
        }

        /// <summary>
        /// While the detail panel is open, Close hides only that panel and reports true. OpenPack
        /// and OnOpenClick also call this override, so with the panel open they close only the
        /// panel.
        /// </summary>
        public override bool Close()
        {
            if (detailInfoObj != null && detailInfoObj.activeSelf)
            {
                OnDetailBtnCloseClick();
                return true;
            }

            return base.Close();
        }
    }
}
