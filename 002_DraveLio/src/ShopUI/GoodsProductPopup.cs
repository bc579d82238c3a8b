/*
 * Popup listing cash or gold products in shop order, with out-of-stock items hidden when their
 * display option is 0. UpdateUI sets the title and news check for the category, loads and sorts
 * the list, and wires the product page's purchase event. That event redraws the list and then
 * forwards OnPurchaseCompleteEvent. ShowGold and ShowCash create the popup and call UpdateUI.
 */
using System;
using UnityEngine;

namespace ShopUI
{
    public class GoodsProductPopup : BasePopup
    {
        [SerializeField] private ProductPage productPage;
        [SerializeField] private UILabel pageTitle;
        [SerializeField] private UIPanel scrollViewPanel;

        public event Action OnPurchaseCompleteEvent;

        private System.Collections.Generic.List<LocalProductData> dataList;

        public void UpdateUI(ProductCategoryEnum type)
        {
            // Only Cash and Gold set a title and a news check; other categories keep the prefab
            // title.
            switch (type)
            {
                case ProductCategoryEnum.Cash:
                    pageTitle.text = StringTable.Get("SHOP_TITLE_BUY_CASH");
                    MainSystem.alarm.CheckShopCashNews(true);
                    break;
                case ProductCategoryEnum.Gold:
                    pageTitle.text = StringTable.Get("SHOP_TITLE_BUY_GOLD");
                    MainSystem.alarm.CheckShopGoldNews(true);
                    break;
            }

            scrollViewPanel.depth = parent.Depth + 1;
            dataList = MainSystem.shop.GetProductList(type);
            dataList.Sort(ShopData.CompareForShop);

            // A handler is added on each UpdateUI call; it redraws the list and then notifies the
            // popup's own listeners.
            productPage.OnPurchaseCompleteEvent += () =>
            {
                UpdateListUI();

                if(OnPurchaseCompleteEvent != null)
                    OnPurchaseCompleteEvent();
            };

            UpdateListUI();
        }

        private void UpdateListUI()
        {
            productPage.UpdateUI(dataList, false, false, IsProductInvisible);
        }

        private bool IsProductInvisible(LocalProductData _data)
        {
            // Hides a product only when it is out of stock and its empty-display option is 0.
            return _data.IsOutOfStock && _data.EmptyDisplayOption == 0;
        }

        public static void ShowGold()
        {
            MainSystem.ui.main.Popup.CreatePopup<GoodsProductPopup>().UpdateUI(ProductCategoryEnum.Gold);
        }

        public static void ShowCash()
        {
            MainSystem.ui.main.Popup.CreatePopup<GoodsProductPopup>().UpdateUI(ProductCategoryEnum.Cash);
        }
    }
}
