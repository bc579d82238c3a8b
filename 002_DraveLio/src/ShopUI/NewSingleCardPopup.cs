/*
 * Fills a shop product popup from the base popup's data, which may be a card, gold, cash or
 * exchange product. CreateBody must run first: it clones a body prefab under bodyRoot.
 * UpdateProductUI then refreshes that body according to its type, along with the name, stock,
 * bonus, detail button and background. The stored body and buyCount are later read by the buy
 * handler and by the purchase-complete effect, which floats copies of the body into the menu's
 * reward effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
    public class NewSingleCardPopup : BaseProductPopup
    {
        [SerializeField]
        UILabel nameLabel;
        [SerializeField]
        Transform bodyRoot;
        [SerializeField]
        GameObject revocat;
        [SerializeField]
        GameObject stockRoot;
        [SerializeField]
        UILabel stockLabel;
        [SerializeField]
        GameObject goodsCountToggle;
        [SerializeField]
        UILabel goodsCountLabel;
        [SerializeField]
        GameObject detailBtnObj;
        [SerializeField]
        [Tooltip("상품 구매 연출 딜레이")]
        float purchaseCompleteEffectDelay = 0.0f;
        [SerializeField]
        GameObject[] arrBackground;    // 0 : 골드, 1 : 현금

        [SerializeField]
        GameObject infoExplainBonusToggle;
        [SerializeField]
        UILabel infoExplainBonusLabel;

        /// <summary>
        /// Cloned by CreateBody; whether it is a CardProductDefaultBody or a CardItem decides which
        /// refresh and effect path runs.
        /// </summary>
        private MonoBehaviour body;
        /// <summary>
        /// Quantity copied into BuyCountCurrent on buy; it starts at -1, is set to 1 for non-card
        /// products, and a value of 0 blocks the purchase.
        /// </summary>
        int buyCount = -1;
        private float time;

        /// <summary>
        /// Floating copies built by ShowPurchaseCompleteEffect, emptied at the start of each call.
        /// </summary>
        List<GameObject> _floatingList = new List<GameObject>();
        protected override void UpdateProductUI()
        {
            // Non-card products hide the count badge and always buy one unit; exchange products
            // are named by their formatted value plus a fixed item string.
            if (data.ProductType != ProductEnum.Card)
            {
                goodsCountToggle.SetActive(false);
                if(data is ExchangeProductData)
                {
                    nameLabel.text = string.Format("{0} {1}",StringTable.GetNumber("N0", data.ProductValue), StringTable.Get("ITEM_1"));
                }
                else
                {
                    nameLabel.text = data.ProductName;
                }
                buyCount = 1;
            }
            else
            {
                // Cards show the pack size, e.g. a ProductCount of 3 gives "X3", and leave
                // buyCount unchanged.
                goodsCountToggle.SetActive(true);
                goodsCountLabel.text = string.Format("X{0}", data.ProductCount);
                nameLabel.text = StringTable.GetCardName(data.ProductValue);
            }

            /// stock
            if (data.StockType == ProductStockEnum.Unlimited || data.Stock == 1) // 무제한이거나 stock 이 1개면 숨김
            {
                stockRoot.SetActive(false);
            }
            else
            {
                stockRoot.SetActive(true);

                // Remaining stock, e.g. Stock 5 with BuyCount 2 shows 3; zero or less shows the
                // sold-out message instead.
                int stock = data.Stock - data.BuyCount;
                if (stock > 0)
                {
                    stockLabel.text = string.Format(StringTable.Get("SHOP_STOCK_VALUE"), stock);
                }
                else
                {
                    stockLabel.text = StringTable.Get("SHOP_MSG_STOCK_FAIL");
                }
            }

            // Hidden by default, so only money-priced products in the two listed languages show
            // it.
            revocat.SetActive(false);
            if (data.PriceType == ProductPriceEnum.Money)
            {
                revocat.SetActive(DraveLioDK.Language == DraveLio.Language.Japanese || DraveLioDK.Language == DraveLio.Language.Korean); //규제...ㅜ.,ㅜ
            }

            string detailInfo = data.DetailsInfo;
            // True only when DetailsInfo is non-empty and not "0"; the same string is the table
            // key that OnDetailBtnClick looks up.
            bool isNotDetailFalse = !(string.IsNullOrEmpty(detailInfo) || detailInfo == "0");
            NGUITools.SetActiveSelf(detailBtnObj, isNotDetailFalse);

            /// body
            if (body is CardProductDefaultBody)
            {
                (body as CardProductDefaultBody).UpdateUI(data);
            }
            else if (body is CardItem)
            {
                CardItem card = body as CardItem;
                // The user's own copy of the card supplies the level and owned count shown on the
                // item.
                CardData cardData = MainSystem.user.GetCard(data.ProductValue);
                card.UpdateUI(data.ProductValue, 0, CardInfoEnum.COUNT);
                card.UpdateLevelUI(cardData);
                card.UpdateCountUI(cardData);
            }

            // Reset first so that products without a shop resource do not keep a bonus badge from
            // an earlier refresh.
            infoExplainBonusToggle.SetActive(false);
            WWWResponse.Shop.Resource_ShopGoods goodsData =  MainSystem.shop.GetResource(data.ProductId);
            if(goodsData != null)
            {                
                int bonusCount = goodsData.goods_bonus_count;
                string explainType = StringTable.GetProductName(data.ProductType);

                // The badge shows only for a positive bonus; the label combines the product type
                // name with the bonus count.
                if (null != infoExplainBonusToggle) { infoExplainBonusToggle.SetActive(0 < bonusCount); }
                if (null != infoExplainBonusLabel) { infoExplainBonusLabel.text = string.Format(StringTable.Get("SHOP_TEXT_GOODS_BONUS_COUNT"), explainType, bonusCount); }
            }
            ShowBackground(data.ProductType);
        }

        /// <summary>
        /// Hides every background, then shows index 0 for Gold or index 1 for Cash when the array
        /// is long enough; other product types get no background.
        /// </summary>
        private void ShowBackground(ProductEnum type)
        {
            for (int i = 0; i < arrBackground.Length; i++)
            {
                arrBackground[i].SetActive(false);
            }

            switch (type)
            {
                case ProductEnum.Gold:
                    if (arrBackground.Length > 0) arrBackground[0].SetActive(true);
                    break;
                case ProductEnum.Cash:
                    if (arrBackground.Length > 1) arrBackground[1].SetActive(true);
                    break;
            }
        }
        public void CreateBody(MonoBehaviour _target)
        {
            // Clones the prefab rather than reusing it, then centres the clone under bodyRoot at
            // unit scale.
            body = ResourceManager.Instantiate<MonoBehaviour>(_target);
            body.transform.parent = bodyRoot;
            body.transform.localPosition = Vector3.zero;
            body.transform.localScale = Vector3.one;

            if (body is CardItem)
            {
                (body as CardItem).OnClickEvent += OnCardClick;
            }

            // Raises every non-label widget, inactive ones included, by 10 depth; labels keep
            // their original depth.
            foreach (UIWidget widget in body.GetComponentsInChildren<UIWidget>(true))
            {
                if (!(widget is UILabel))
                    widget.depth += 10;
            }
        }
        void OnCardClick(CardItem _card)
        {
            // Wild cards open no info popup.
            if (_card.IsWildCard) return;

            CardInfoPopup.Show(_card, CardInfoEnum.SHOP_CARDINFO);
        }

        public void OnRevocatButtonClick()
        {
            RevocatPopup.Show();
        }        

        public override void OnBuyButtonClick()
        {
            // A zero quantity returns before base.OnBuyButtonClick is reached.
            if(buyCount == 0)
            {
                return;
            }

            data.BuyCountCurrent = buyCount;

            base.OnBuyButtonClick();
        }

        protected override void ShowPurchaseCompleteEffect()
        {
            _floatingList.Clear();
            //보상 물건 이펙트 띄우기 !!
            if (data.ProductType == ProductEnum.Cash)
            {
                // Gold and cash both float a copy of the default body's resource sprite.
                UISprite sprite = (body as CardProductDefaultBody).resourceSprite;
                _floatingList.Add(sprite.ToCopy().ToFloating());
            }
            else if (data.ProductType == ProductEnum.Gold)
            {
                UISprite sprite = (body as CardProductDefaultBody).resourceSprite;
                _floatingList.Add(sprite.ToCopy().ToFloating());
            }
            else if (data.ProductType == ProductEnum.Card)
            {
                //여러장 나오도록?
                for (int i = 0, length = Mathf.Min(data.ProductCount, 5); i < length; ++i)
                {
                    // At most five copies float, e.g. a ProductCount of 8 gives 5; each copy is
                    // switched to its drag look before floating.
                    CardItem copyCard = (body as CardItem).ToCopy();
                    copyCard.UpdateDragUI(true);

                    _floatingList.Add(copyCard.ToFloating());
                }

                time = Time.unscaledTime;
            }

            if(_floatingList.Count > 0)
            {
                // Effects are staggered by index, e.g. a delay of 0.2 starts them at 0, 0.2 and
                // 0.4 seconds.
                for (int i = 0, length = _floatingList.Count; i < length; i++)
                {
                    MainSystem.ui.main.Menu.ShowRewardEffect(data.ProductType, _floatingList[i], 0L, purchaseCompleteEffectDelay * i, 1.0f);
                }
            }
        }
        public void OnDetailBtnClick()
        {
            // DetailsInfo is used as a string table key for the detail text.
            MainSystem.ui.main.Popup.CreatePopup<ProductDetailPopup>().UpdateUI(StringTable.Get(data.DetailsInfo));
        }
    }
}
