/*
 * Drives one shop product entry. A caller passes local or token-event data to an UpdateUI
 * overload, which stores it as curData and calls the matching abstract refresh that a subclass
 * implements. The protected helpers set price, card, decoration and icon visuals and run the
 * remaining-time countdown. They only switch objects on or write labels, so Clear is what hides
 * decorations and the timer and stops the countdown between refreshes. Taps go out through
 * OnBuyClickEvent, and ShowProductPopup opens the popup that fits curData's product type, so it
 * needs an UpdateUI call first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
    public abstract class BaseProduct : MonoBehaviour
    {
        /// <summary>
        /// Raised by OnBuyClick with this product as the argument; nothing is raised when no
        /// handler is attached.
        /// </summary>
        public event System.Action<BaseProduct> OnBuyClickEvent;

        [SerializeField]
        private UITable[] priceTable;
        /// <summary>
        /// Indexed as 0 for the regular price, 1 for the sale price and 2 for out of stock; both
        /// UpdatePriceUI overloads write all three slots.
        /// </summary>
        [SerializeField]
        private GameObject[] priceToggle;
        [SerializeField]
        private UILabel[] priceLabel;
        [SerializeField]
        private GameObject priceOnceToggle;
        /// <summary>
        /// Slot 0 holds the currency icon of the current price, slot 1 that of the original price
        /// shown beside a sale.
        /// </summary>
        [SerializeField]
        private UISprite[] priceSprite;
        [SerializeField]
        private UILabel priceOriginalLabel;
        [SerializeField]
        private BoxCollider2D boundary;

        [SerializeField]
        private GameObject[] decoToggle;

        [SerializeField]
        private GameObject ribbonIcon;
        [SerializeField]
        private UILabel ribbonLabel;
        [SerializeField]
        private GameObject bonusIcon;
        [SerializeField]
        private UILabel bonusPercent;
        [SerializeField]
        private GameObject saleIcon;
        [SerializeField]
        private UILabel salePercent;
        [SerializeField]
        private UIPanel eventIconPanel;
        [SerializeField]
        private UITable eventIconTable;

        [SerializeField]
        protected UILabel remainTimeText;

        [SerializeField]
        protected CardItem cardPrefab;
        [SerializeField]
        protected Transform cardParent;

        /// <summary>
        /// Set only by the two UpdateUI overloads, so helpers and ShowProductPopup read whatever
        /// data was passed in last.
        /// </summary>
        protected IProductData curData { get; private set; }
        /// <summary>
        /// Instantiated once by UpdateCardUI and reused by every later refresh of this entry.
        /// </summary>
        protected CardItem cardItem;
        /// <summary>
        /// Clear stops this handle, but this class never assigns it, so a subclass has to store the
        /// UpdateRemainTimeAsync coroutine here for Clear to stop it.
        /// </summary>
        protected Coroutine updateRemainTimeCoroutine;

        public abstract void UpdateUI();

        public abstract void UpdateTokenEventUI();

        /// <summary>
        /// Each overload stores the data before calling the abstract refresh, so the subclass's
        /// refresh can read curData.
        /// </summary>
        public void UpdateUI(LocalProductData _data)
        {
            curData = _data;
            UpdateUI();
        }

        public void UpdateUI(TokenEventProductData _data)
        {
            curData = _data;
            UpdateTokenEventUI();
        }

        /// <summary>
        /// Resets what the helpers only switch on: UpdateDecoUI enables one decoration and never
        /// disables the others, so without this a decoration from earlier data would stay visible.
        /// </summary>
        protected virtual void Clear()
        {
            for (int i = 0; i < decoToggle.Length; ++i)
            {
                decoToggle[i].SetActive(false);
            }

            remainTimeText.gameObject.SetActive(false);
            if (null != updateRemainTimeCoroutine)
            {
                StopCoroutine(updateRemainTimeCoroutine);
            }
        }

        /// <summary>
        /// Token prices never use the sale slot: slot 0 shows while in stock, slot 2 when out of
        /// stock. The coin sprite changes only when TOKEN_PROPERTY exists; otherwise the previous
        /// sprite stays.
        /// </summary>
        protected void UpdatePriceUI(TokenEventProductData _data)
        {
            priceToggle[0].SetActive(!_data.IsOutOfStock);
            priceToggle[1].SetActive(false);
            priceToggle[2].SetActive(_data.IsOutOfStock);

            if(_data.IsOutOfStock == false)
            {
                if (_data.TOKEN_PROPERTY != null)
                {
                    Util.SetSpriteName(priceSprite[0], _data.TOKEN_PROPERTY.COIN_IMG_BIG);
                }

                priceLabel[0].text = StringTable.GetNumber("N0", _data.CoinValue);
                priceLabel[1].text = StringTable.GetNumber("N0", _data.CoinValue);
            }
        }

        protected void UpdatePriceUI(LocalProductData _data)
        {
            // The regular and sale slots are exclusive, and both stay off while out of stock.
            priceToggle[0].SetActive(!_data.IsSale && !_data.IsOutOfStock);
            // SALE 태그 여부
            priceToggle[1].SetActive(_data.IsSale && !_data.IsOutOfStock);
            // OutOfStock 여부
            priceToggle[2].SetActive(_data.IsOutOfStock);

            if (null != priceOnceToggle)
            {
                priceOnceToggle.SetActive(_data.IsEachBuy);
            }

            // Returns before any label is written or any table repositioned, so the labels keep
            // the previous refresh's text behind the out-of-stock slot.
            if (_data.IsOutOfStock == true)
            {
                return;
            }

            // Real-money products show their Money string as given, with no currency sprite.
            if (_data.PriceType == ProductPriceEnum.Money)
            {
                priceSprite[0].gameObject.SetActive(false);
                priceLabel[0].text = _data.Money;
                priceLabel[1].text = _data.Money;
            }
            else
            {
                int price = _data.Price;
                // A price of 0 in an in-game currency shows the free text instead of a number and
                // hides the sprite.
                bool isFree = (price == 0);
                priceSprite[0].gameObject.SetActive(!isFree);

                if (isFree)
                {
                    priceLabel[0].text = StringTable.Get("SPECIALPACKAGE_FREE");
                    priceLabel[1].text = StringTable.Get("SPECIALPACKAGE_FREE");
                }                
                else
                {
                    Util.SetSpriteName(priceSprite[0], StringTable.GetPriceSprite(_data.PriceType));
                    priceLabel[0].text = StringTable.GetNumber("N0", _data.Price);
                    priceLabel[1].text = StringTable.GetNumber("N0", _data.Price);
                }
            }

            // This block fills the original-price label and its sprite (slot 1 of priceSprite)
            // that sit beside the sale price.
            if (priceToggle.Length >= 2)
            {
                bool isMoney = (_data.PriceType == ProductPriceEnum.Money);
                priceSprite[1].gameObject.SetActive(!isMoney);

                if (isMoney)
                {
                    priceOriginalLabel.text = _data.Money;
                }
                else
                {
                    // A sale whose price equals the original is shown as a regular price,
                    // overriding the toggles set above; money-priced products never reach this
                    // check.
                    if (_data.Price == _data.PriceOriginal)
                    {
                        priceToggle[0].SetActive(true);
                        priceToggle[1].SetActive(false);
                    }

                    Util.SetSpriteName(priceSprite[1], StringTable.GetPriceSprite(_data.PriceType));
                    priceOriginalLabel.text = StringTable.GetNumber("N0", _data.PriceOriginal);
                }
            }

            // Tables are repositioned last, after every label and sprite change, so their layout
            // fits the final text widths.
            for (int i = 0; i < priceTable.Length; ++i)
            {
                priceTable[i].Reposition();
            }
        }

        /// <summary>
        /// Builds the preview card on first use under cardParent with zero local position and unit
        /// scale, then refreshes it for either a season-selector preview or a card the user may
        /// own.
        /// </summary>
        protected void UpdateCardUI(IProductData _data)
        {
            if (null == cardItem)
            {
                cardItem = ResourceManager.Instantiate(cardPrefab);
                cardItem.transform.parent = cardParent;
                cardItem.transform.localPosition = Vector3.zero;
                cardItem.transform.localScale = Vector3.one;

                // Every BoxCollider2D under cardParent is disabled, not only the new card's, so
                // none there receives touches.
                BoxCollider2D[] cols = cardParent.GetComponentsInChildren<BoxCollider2D>();
                for (int i = 0; i < cols.Length; ++i)
                {
                    cols[i].enabled = false;
                }
            }

            var productData = _data as ProductData;
            // A season selector shows its preview card id with count 0 and info NONE, and the
            // not-found overlay is turned off.
            if (null != productData && productData.IsSeasonSelector == true)
            {
                cardItem.UpdateUI(productData.SeasonSelectorPreviewCardId, 0, CardInfoEnum.NONE);
                cardItem.UpdateNotFoundUI(false, false);
            }
            else
            {
                // The owned-card lookup uses ProductValue as the card id, and its result feeds the
                // level and count display.
                var cardData = MainSystem.user.GetCard(_data.ProductValue);

                cardItem.UpdateUI(_data.ProductValue, 0, CardInfoEnum.COUNT);
                cardItem.UpdateLevelUI(cardData);
                cardItem.UpdateCountUI(cardData);
            }
        }

        protected void UpdateDecoUI(LocalProductData productData)
        {
            // Only the last two decimal digits select a decoration, counting from 1: PrefabFormat
            // 203 gives 3 - 1 = index 2, while 200 gives -1 and shows none. Indices outside
            // decoToggle are ignored.
            int index = (productData.PrefabFormat % 100) - 1;

            if (0 <= index && index < decoToggle.Length)
            {
                decoToggle[index].SetActive(true);
            }
        }

        protected void UpdateIconUI(IProductData _data)
        {
            saleIcon.SetActive(_data.IsSale);
            salePercent.text = _data.SaleText;

            // Ribbon and bonus icons show only for a nonzero value; the ribbon label text is still
            // written when its icon is hidden.
            ribbonIcon.SetActive(_data.Ribbon != 0);
            ribbonLabel.text = StringTable.GetRibbonString(_data.Ribbon);

            bonusIcon.SetActive(_data.Bonus != 0);

            // Gold and Cash products format the bonus with a different string-table key than other
            // types; both insert Bonus as the first argument.
            if(_data.ProductType == ProductEnum.Gold || _data.ProductType == ProductEnum.Cash)
            {
                if (null != bonusPercent)
                {
                    bonusPercent.text = string.Format(StringTable.Get("SHOP_RIBBON_BONUS_NEW"), _data.Bonus);
                }
            }
            else
            {
                if (null != bonusPercent)
                {
                    bonusPercent.text = string.Format(StringTable.Get("SHOP_RIBBON_BONUS"), _data.Bonus);
                }
            }

            if (eventIconTable != null)
            {
                eventIconTable.Reposition();
            }

            // Puts the event icon panel one depth above the nearest UIPanel found from this
            // entry's transform, so the icons draw over the entry.
            if (null != eventIconPanel)
            {
                UIPanel panel = UIPanel.Find(transform);
                if (null != panel)
                {
                    eventIconPanel.depth = panel.depth + 1;
                }
            }
        }

        public virtual void OnBuyClick()
        {
            if (null != OnBuyClickEvent)
            {
                OnBuyClickEvent(this);
            }
        }

        /// <summary>
        /// Creates and fills the popup for curData's product type and returns it, or null where no
        /// popup object is returned.
        /// </summary>
        public BaseProductPopup ShowProductPopup()
        {
            ProductEnum productType = curData.ProductType;
            switch (productType)
            {
                case ProductEnum.Gold:
                case ProductEnum.Cash:
                    {
                        NewSingleCardPopup popup = MainSystem.ui.main.Popup.CreatePopup<NewSingleCardPopup>();
                        // Gold, Cash and Card branches expect this component to be a ProductCard,
                        // whose Prefab becomes the popup body.
                        popup.CreateBody((this as ProductCard).Prefab);
                        popup.UpdateUI(this.curData);
                        return popup;
                    }

                case ProductEnum.Card:
                    {
                        SingleCardPopup popup = MainSystem.ui.main.Popup.CreatePopup<SingleCardPopup>();
                        popup.CreateBody((this as ProductCard).Prefab);
                        popup.UpdateUI(this.curData);
                        return popup;
                    }

                case ProductEnum.Pack:
                    {
                        BaseProductPopup popup = null;

                        // Packs with probability correction take priority, then personal-card
                        // packs, then Foil packs looked up by ProductValue.
                        if (curData.IsProbCorrectionItem())
                        {
                            popup = MainSystem.ui.main.Popup.CreatePopup<CardPackProbUpPopup>();
                        }
                        else if(curData.ProductType == ProductEnum.Pack)
                        {
                            if (curData.IsPersonalCardItem())
                            {
                                popup = MainSystem.ui.main.Popup.CreatePopup<CardPackPersonalPopup>();
                            }
                            else
                            {
                                var pack = GameBridge.GetPack(curData.ProductValue, true);
                                if (pack != null && pack.Type == PACK_TYPE.Foil)
                                {
                                    popup = MainSystem.ui.main.Popup.CreatePopup<CardPackFoilPopup>();
                                }
                            }                            
                        }

                        // Any pack that matched no special case falls back to the plain card pack
                        // popup.
                        if (popup == null)
                        {
                            popup = MainSystem.ui.main.Popup.CreatePopup<CardPackPopup>();
                        }

                        popup.UpdateUI(curData);

                        return popup;
                    }

                case ProductEnum.RunePack:
                    {
                        BaseProductPopup popup = null;

                        if (curData.IsProbCorrectionItem())
                        {
                            popup = MainSystem.ui.main.Popup.CreatePopup<CardPackProbUpPopup>();
                        }
                        else if (curData.ProductType == ProductEnum.Pack && curData.IsPersonalCardItem())
                        {
                            popup = MainSystem.ui.main.Popup.CreatePopup<CardPackPersonalPopup>();
                        }

                        if (popup == null)
                        {
                            popup = MainSystem.ui.main.Popup.CreatePopup<CardPackPopup>();
                        }

                        popup.UpdateUI(curData);

                        return popup;
                    }

                case ProductEnum.Package:
                case ProductEnum.LevelUpPackage:
                case ProductEnum.DailySupply:
                    {
                        EventPopup popup = MainSystem.ui.main.Popup.CreatePopup<EventPopup>();
                        popup.UpdateUI(curData);
                        return popup;
                    }

                case ProductEnum.ScratchPackage:
                    {
                        // The lock is taken before the coroutine starts; the popup itself is
                        // created a frame later by OpenScratchPackage.
                        DisableCameraEventScope.Lock();

                        StartCoroutine(OpenScratchPackage());
                    }
                    break;

                case ProductEnum.PremiumBoosterDisplay:
                    {
                        // Users with an active booster term get the extend popup filled with the
                        // booster token; others get the normal popup.
                        if (MainSystem.user.IsTermActivated(PREMIUM_CARD_CATEGORY.BOOSTER) == true)
                        {
                            MainSystem.ui.main.Popup.CreatePopup<DisplayBoosterExtendPopup>().UpdateUI(NMPremium.General_Booster_Token);
                        }
                        else
                        {
                            MainSystem.ui.main.Popup.CreatePopup<DisplayBoosterNormalPopup>().UpdateUI();
                        }
                    }
                    break;

                case ProductEnum.ExtendCard:
                    {
                        MainSystem.ui.main.Popup.CreatePopup<ExtendCardPopup>().UpdateUI(curData.ProductId);
                    }
                    break;
            }
            // Scratch, booster-display and extend-card products, and any type not listed, end here
            // with null.
            return null;
        }

        /// <summary>
        /// Loads the scratch preset model for the product's main character and snaps it to its
        /// frame. It waits one frame after that before creating ScratchPopup, which receives this
        /// product.
        /// </summary>
        private IEnumerator OpenScratchPackage()
        {
            var scratchResourceData = MainSystem.shop.GetScratchResourceGroupData(curData.ProductId);
            MainSystem.ui.main.Model.Load(PresetEnum.SCRATCH_POPUP, scratchResourceData.MAIN_CHARACTER_ID, 0);
            MainSystem.ui.main.Model.MoveToFrameImmediate(PresetEnum.SCRATCH_POPUP);
            yield return null;
            MainSystem.ui.main.Popup.CreatePopup<ScratchPopup>().UpdateUI(curData, this);
        }

        /// <summary>
        /// Writes the timer text every frame and checks completion only after writing, so the final
        /// text is shown before the loop ends. It does not show remainTimeText itself.
        /// </summary>
        protected IEnumerator UpdateRemainTimeAsync(LeftTimer _timer)
        {
            while (true)
            {
                remainTimeText.text = _timer.LeftTimeText;

                if (_timer.IsComplete == true)
                    break;

                yield return null;
            }
        }

        /// <summary>
        /// BoxCollider2D.size is in the collider's local units, so this width ignores any transform
        /// scale.
        /// </summary>
        public float getWidth()
        {
            return boundary.size.x;
        }
    }
}
