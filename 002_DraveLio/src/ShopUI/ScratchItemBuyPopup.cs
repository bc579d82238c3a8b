/*
 * Product buy popup used from the scratch flow. When ScratchPopup.isBonus is set, it draws the
 * price as free, refuses out-of-stock items with a toast, and buys through the special package
 * request with the stored index. Otherwise price drawing and buying fall back to the base popup. A
 * successful special package response is handed, together with this popup, to the callback given
 * to Init.
 */
using System;

namespace ShopUI
{
    public class ScratchItemBuyPopup : BaseProductPopup
    {
        private Func<WWWResponse.BuySpecialPackageItem, BaseProductPopup, bool> OnBuyItemResponse;
        /// <summary>
        /// Index sent with the special package request; it stays -1 unless Init or BuyIndex sets
        /// it.
        /// </summary>
        private int _buyIndex = -1;

        public int BuyIndex
        {
            set { _buyIndex = value; }
        }

        /// <summary>
        /// Empty override, so this popup redraws no product detail and the base version is not run.
        /// </summary>
        protected override void UpdateProductUI()
        {
        }

        public void Init(int buyIndex, Func<WWWResponse.BuySpecialPackageItem, BaseProductPopup, bool> _onBuyItemResponse)
        {
            _buyIndex = buyIndex;
            OnBuyItemResponse = _onBuyItemResponse;
        }

        protected override void UpdatePriceUI()
        {

            // In bonus mode every sale price toggle is hidden, and the normal price slot shows the
            // free label instead of a number.
            if (ScratchPopup.isBonus)
            {
                priceNormalToggle.SetActive(false);

                for (int i = 0; i < priceSaleToggle.Length; ++i)
                {
                    priceSaleToggle[i].SetActive(false);
                }

                if (null != noticeToggle)
                {
                    noticeToggle.SetActive(false == data.IsOutOfStock); // 구매 수량이 0 아님 (false)
                }

                if (null != noticeLabel)
                {
                    noticeLabel.text = StringTable.Get("SHOP_MSG_BUY");
                }

                if (false == data.IsOutOfStock)
                {
                    // Money-priced items show the free label with no currency sprite; other price
                    // types keep the sprite for their currency.
                    if (data.PriceType == ProductPriceEnum.Money)
                    {
                        priceNormalToggle.SetActive(true);
                        priceNormalSprite.gameObject.SetActive(false);
                        priceNormalLabel.text = StringTable.Get("SPECIALPACKAGE_FREE");
                    }
                    else
                    {
                        priceNormalToggle.SetActive(true);
                        priceNormalSprite.gameObject.SetActive(true);
                        priceNormalLabel.text = StringTable.Get("SPECIALPACKAGE_FREE");
                        Util.SetSpriteName(priceNormalSprite, StringTable.GetPriceSprite(data.PriceType));
                    }
                }

                priceNormalTable.Reposition();
            }
            else
            {
                base.UpdatePriceUI();
            }
        }
        public override void OnBuyButtonClick()
        {
            if (ScratchPopup.isBonus)
            {
                if (data.IsOutOfStock)
                {
                    MainSystem.ui.main.Popup.CreateToast("SHOP_MSG_STOCK_FAIL");
                    return;
                }

                BuyItem();
            }
            else
            {
                base.OnBuyButtonClick();
            }
        }

        protected override void BuyItem()
        {
            BackButtonScope.Use = false;
            // Sends the stored _buyIndex. OnResponse passes only successful responses on and
            // returns false for the others.
            WWWHelper.BuySpecialPackageItem(data.ProductId, (int)data.ProductType, data.ProductValue, _buyIndex, OnResponse);
        }
        private bool OnResponse(WWWResponse.BuySpecialPackageItem _response)
        {
            if (WWWError.IsSuccess(_response))
            {
                OnBuyItemResponse(_response, this);
                return true;
            }

            return false;
        }
    }
}
