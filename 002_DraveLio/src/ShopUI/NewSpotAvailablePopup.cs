/*
 * Shows a timed shop promotion. UpdateUI fills the image, title, stock and bonus, then starts a
 * coroutine that rewrites the remaining-time label every frame and closes the popup once the timer
 * completes. However the popup is closed, whether by the shop button or by the timer, it stores
 * the product's DisplayEndTime under a per-product key.
 */
using UnityEngine;

namespace ShopUI
{
    public class NewSpotAvailablePopup : BasePopup
    {
        [SerializeField]
        UITexture productSprite;
        [SerializeField]
        TextureDownloader textureDownloader;
        [SerializeField]
        UILabel spotLabel;
        [SerializeField]
        GameObject stockToggle;
        [SerializeField]
        UILabel stockLabel;
        [SerializeField]
        GameObject bonusToggle;
        [SerializeField]
        UILabel bonusLabel;
        [SerializeField]
        UILabel timeLabel;

        /// <summary>
        /// Set by UpdateUI; while it is null, Close stores nothing.
        /// </summary>
        IProductData product;
        public void UpdateUI(IProductData _product)
        {
            product = _product;

            // 초기화
            textureDownloader.Download(productSprite, product.GetImageUrl());

            spotLabel.text = StringTable.GetSpotTitle(product.TextKey);


            //재고
            stockToggle.SetActive(product.StockType == ProductStockEnum.Limited);
            // Remaining stock is written even when the toggle hides it.
            stockLabel.text = string.Format(StringTable.Get("SHOP_STOCK_VALUE"), product.Stock - product.BuyCount);

            // Any nonzero bonus shows the ribbon.
            bonusToggle.SetActive(product.Bonus != 0.0f);
            bonusLabel.text = string.Format(StringTable.Get("SHOP_RIBBON_BONUS"), product.Bonus);

            // DisplayEndTime is cast to LeftTimer, which supplies the label text and the
            // completion flag.
            StartCoroutine(UpdateRemainTimeAsync((LeftTimer)product.DisplayEndTime));
        }
        public void OnShopClick()
        {
            MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Shop);
            Close();
        }

        public override bool Close()
        {
            if(product != null)
            {
                // The key embeds ProductId, e.g. id 7 gives "Shop.7.DisplayEndTime".
                DraveLioDK.SetLong(string.Format("Shop.{0}.DisplayEndTime", product.ProductId), product.DisplayEndTime);
            }

            return base.Close();
        }
        System.Collections.IEnumerator UpdateRemainTimeAsync(LeftTimer _timer)
        {
            bool isComplete = false;
            while (!isComplete)
            {
                timeLabel.text = _timer.LeftTimeText;
                isComplete = _timer.IsComplete;

                // Waits one frame between updates.
                yield return null;
            }

            Close();
        }
    }
}
