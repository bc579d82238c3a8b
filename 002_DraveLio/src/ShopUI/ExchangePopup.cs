/*
 * Lets the player turn a gold amount into its cash equivalent, and suggests up to three gold
 * products beyond that amount. UpdateUI must run first, because it stores the gold and cash values
 * that the exchange uses. Buying a suggested product and completing the exchange both lead to
 * Proceed. Proceed closes the popup and raises OnExchangeEvent.
 */
using System;
using UnityEngine;

namespace ShopUI
{
    public class ExchangePopup : BasePopup
    {
        [SerializeField] private UILabel exchangeAreaValueLabel;
        [SerializeField] private UISprite exchangeAreaPriceSprite;
        [SerializeField] private UILabel exchangeAreaPriceLabel;

        [SerializeField] private ProductCard goodsAreaPrefab;
        [SerializeField] private UIGrid goodsAreaGrid;
        [SerializeField] private GameObject goodsAreaEmptyToggle;

        /// <summary>
        /// Raised after a suggested gold product is bought or the exchange purchase completes, once
        /// the popup has closed.
        /// </summary>
        public event Action OnExchangeEvent;

        private long gold;
        private long cash;

        /// <summary>
        /// Builds the product cards on each call without removing earlier ones, so it is meant to
        /// run once per popup instance.
        /// </summary>
        public void UpdateUI(long _gold)
        {
            gold = _gold;
            cash = GameBridge.ExchangeGoldToCash(gold);

            exchangeAreaValueLabel.text = string.Format("{0} {1}", StringTable.GetNumber("N0", gold), StringTable.Get("ITEM_1"));
            Util.SetSpriteName(exchangeAreaPriceSprite, StringTable.GetGoldSprite(gold));
            exchangeAreaPriceLabel.text = StringTable.GetNumber("N0", cash);

            var productList = MainSystem.shop.GetProductList(ProductEnum.Gold);
            productList.Sort(ShopData.CompareForShop);

            // Finds the first product, in CompareForShop order, whose count exceeds the gold being
            // exchanged. With counts 100, 500, 1000 and 5000 and gold 300, firstIndex is 1, and
            // the cards show 500, 1000 and 5000.
            int firstIndex = -1;
            for (int i = 0; i < productList.Count; i++)
            {
                var item = productList[i];
                if (gold < item.ProductCount)
                {
                    firstIndex = i;
                    break;
                }
            }

            // When no product exceeds the gold amount, only the empty placeholder is shown.
            goodsAreaEmptyToggle.SetActive(firstIndex == -1);

            if (goodsAreaEmptyToggle.activeSelf == false)
            {
                // Mathf.Min caps the range at three cards and at the end of the list.
                for (int i = firstIndex; i < Mathf.Min(firstIndex + 3, productList.Count); i++)
                {
                    var item = productList[i];
                    var prefab = ResourceManager.Instantiate(goodsAreaPrefab);
                    prefab.gameObject.SetActive(true);
                    prefab.transform.parent = goodsAreaGrid.transform;
                    prefab.transform.localScale = Vector3.one;
                    prefab.OnBuyClickEvent += OnProductClick;
                    prefab.UpdateUI(item);
                }
                goodsAreaGrid.Reposition();
            }
        }

        private void Proceed()
        {
            // Purchase callbacks can arrive after the popup is destroyed; Unity's null check skips
            // them.
            if (this == null)
                return;

                Close();

                if(OnExchangeEvent != null)
                    OnExchangeEvent();
        }

        private void OnProductClick(BaseProduct _product)
        {
            var popup = _product.ShowProductPopup();
            if (popup != null)
            {
                // The popup is null when the product opens no popup, and then nothing is
                // subscribed.
                popup.OnPurchaseCompleteEvent += Proceed;
            }
        }

        public void OnGotoShopClick()
        {
            // Clearing closes this popup as well before the gold shop popup opens.
            MainSystem.ui.main.Popup.ClearPopup();

            GoodsProductPopup.ShowGold();
        }

        public void OnExchangeClick()
        {
            // The confirmation card is built only after the user is found able to pay the cash
            // amount.
            MainSystem.user.IsPurchasable(ProductPriceEnum.Cash, cash, () =>
            {
                if (this == null)
                    return;

                var popup = MainSystem.ui.main.Popup.CreatePopup<SingleCardPopup>();
                var data = new ExchangeProductData();
                // The long gold and cash values are cast to int for the exchange product data.
                data.ProductValue = (int)gold;
                data.PriceOriginal = (int)cash;
                popup.OnPurchaseCompleteEvent += Proceed;
                popup.CreateBody(exchangeAreaPriceSprite);
                popup.UpdateUI(data);
            });
        }
    }
}
