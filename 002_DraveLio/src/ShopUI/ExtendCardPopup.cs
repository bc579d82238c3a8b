/*
 * Shows a stepped card product: the user's current step, the steps after it, and the price of the
 * current product. UpdateUI(goodsId) resolves the user's step record. The private UpdateUI loads
 * the chart's step list and the product, then draws both. A buy runs a purchasability check, then
 * the server request. On success the response handler applies resources and shop data, refreshes
 * the Shop screen if it is open, and reloads the step record by chart id to redraw. The popup
 * closes itself when no step record exists or the step is 0.
 */
using System.Collections.Generic;
using LeaderTraining;
using UnityEngine;

namespace ShopUI
{
    public class ExtendCardPopup : BasePopup
    {
        [SerializeField] private UIPanel panel;

        [SerializeField] private UIScrollView scroll;

        [SerializeField] private ExtendCardPopupItem currentItem;
        [SerializeField] private ExtendCardPopupItem nextPrefab;
        [SerializeField] private UITable nextTable;
        [SerializeField] private Transform nextParent;

        [SerializeField] private UISprite priceSprite;
        [SerializeField] private GameObject originalToggle;
        [SerializeField] private UILabel originalLabel;
        [SerializeField] private UILabel priceLabel;
        [SerializeField] private UITable priceTable;

        private ExtendCardUserData currentStepData;
        private ProductData currentProduct;
        private List<ExtendCardProperty> stepDataList;

        /// <summary>
        /// Pool of next-step items; it only grows, and items are reused across redraws and hidden
        /// when not needed.
        /// </summary>
        private readonly List<ExtendCardPopupItem> nextItemList = new List<ExtendCardPopupItem>();

        public void UpdateUI(int _goodsId)
        {
            // The list panel draws one depth above the popup's own panel.
            panel.depth = parent.Depth + 1;
            currentStepData = MainSystem.shop.GetExtendCardUserByGoodsId(_goodsId);
            UpdateUI();
        }

        private void UpdateUI()
        {
            // A missing record or step 0 closes the popup; after a purchase this also covers
            // reaching a state with no remaining step.
            if (currentStepData == null || currentStepData.Step == 0)
            {
                Close();
                return;
            }
            stepDataList = MainSystem.shop.GetExtendCardDataList(currentStepData.ChartId);
            currentProduct = MainSystem.shop.GetProductData(currentStepData.GoodsId);
            UpdateListUI();
            UpdatePriceUI();
        }

        private void UpdateListUI()
        {
            if (null == stepDataList) return;

            // Every item is hidden first, so items from a longer previous list do not stay
            // visible.
            currentItem.gameObject.SetActive(false);
            for (int i = 0; i < nextItemList.Count; i++)
                nextItemList[i].gameObject.SetActive(false);

            var index = 0;
            for (int i = 0; i < stepDataList.Count; i++)
            {
                var item = stepDataList[i];
                // Steps before the current one are skipped. With current step 2 and steps 1 to 5,
                // step 1 is skipped, step 2 fills currentItem, and steps 3, 4 and 5 fill pool
                // slots 0, 1 and 2.
                if (item.STEP >= currentStepData.Step)
                {
                    if (item.STEP == currentStepData.Step)
                    {
                        currentItem.gameObject.SetActive(true);
                        currentItem.UpdateUI(item);
                    }
                    else
                    {
                        ExtendCardPopupItem nextItem;
                        if (index < nextItemList.Count)
                        {
                            nextItem = nextItemList[index];
                        }
                        else
                        {
                            // New items are created only when the pool has no slot at this index.
                            nextItem = ResourceManager.Instantiate(nextPrefab);
                            nextItem.transform.parent = nextParent;
                            nextItem.transform.localPosition = Vector3.zero;
                            nextItem.transform.localRotation = Quaternion.identity;
                            nextItem.transform.localScale = Vector3.one;
                            nextItemList.Add(nextItem);
                        }
                        nextItem.gameObject.SetActive(true);
                        nextItem.UpdateUI(item);
                        index++;
                    }
                }
            }
            // The table is repositioned after all items are set, and the scroll returns to its
            // start.
            nextTable.Reposition();
            scroll.ResetPosition();
        }

        private void UpdatePriceUI()
        {
            if (currentProduct != null)
            {
                Util.SetSpriteName(priceSprite, StringTable.GetPriceSprite(currentProduct.PriceType));
                // The original price is shown only while the product is on sale.
                originalToggle.SetActive(currentProduct.IsSale);
                originalLabel.text = StringTable.GetNumber("N0", currentProduct.PriceOriginal);
                priceLabel.text = StringTable.GetNumber("N0", currentProduct.Price);
                priceTable.Reposition();
            }
        }

        private void BuyItem()
        {
            // Sends the purchase with the product's current fields; OnBuyItemResponse handles the
            // reply.
            WWWHelper.BuyItem(currentProduct.ProductId, (int)currentProduct.ProductType, currentProduct.ProductValue,
                currentProduct.ProductCount, currentProduct.BuyCountCurrent, currentProduct.RefreshTime, OnBuyItemResponse);
        }

        public void OnBuyClick()
        {
            // Out-of-stock products stop at a toast before any purchasability check or request.
            if (currentProduct != null)
            {
                if (currentProduct.IsOutOfStock)
                {
                    MainSystem.ui.main.Popup.CreateToast("SHOP_MSG_STOCK_FAIL");
                    return;
                }
                MainSystem.user.IsPurchasable(currentProduct.PriceType, currentProduct.Price, BuyItem);
            }
        }

        private bool OnBuyItemResponse(WWWResponse.BuyItem _response)
        {
            if (WWWError.IsSuccess(_response))
            {
                TimerManager.lastServerTime = _response.now;
                // Adds the pending count, or 1 when none is pending, then clears it:
                // BuyCountCurrent 0 adds 1, and 3 adds 3.
                currentProduct.BuyCount += (currentProduct.BuyCountCurrent == 0 ? 1 : currentProduct.BuyCountCurrent);
                currentProduct.BuyCountCurrent = 0;

                // Cash and gold are captured before ApplyResource, so the log gets both before and
                // after values.
                var _pCash = MainSystem.user.Cash;
                var _pGold = MainSystem.user.Gold;

                MainSystem.user.ApplyResource(_response);

                NMLogSender.ExtendCardBuy(currentProduct.ProductId, _pCash, MainSystem.user.Cash, _pGold,
                    MainSystem.user.Gold, _response.RewardCardList, currentStepData.ChartId, currentStepData.FactionId,
                    currentStepData.Step);

                MainSystem.shop.ReadFromResponse(_response.extend_card);
                MainSystem.user.AddCardList(_response.RewardCardList);
                currentItem.ShowPurchaseCompleteEffect();
                MainSystem.alarm.CheckShopNews();

                // The Shop screen's list is refreshed only if that screen exists.
                var shop = MainSystem.ui.Get<Shop>();
                if (null != shop)
                {
                    shop.UpdateListUI(false);
                }

                // Reloads the record by chart id, not by the goods id just bought, and redraws for
                // the new step.
                currentStepData = MainSystem.shop.GetExtendCardUserByChartId(currentStepData.ChartId);
                UpdateUI();
                return true;
            }

            // Each handled error code returns true. Only the cash shortage also closes the popup.
            // A full card list is handled with no UI here. Codes not listed return false.
            if (WWWError.IsError(_response, ResultCode.DATA_STATUS_ERROR))
            {
                MainSystem.ui.main.Popup.CreateErrorPopup(_response);
                return true;
            }

            if (WWWError.IsError(_response, ResultCode.USER_FEATHER_SHORT))
            {
                ChargePopup.Show(currentProduct.PriceType, null);
                return true;
            }

            if (WWWError.IsError(_response, ResultCode.USER_CASH_RM_BALANCE_SHORT))
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MILEAGESHOP_RM_SHORTAGE_POPUP_SUB");
                Close();
                return true;
            }

            if (WWWError.IsError(_response, ResultCode.EXTEND_CARD_ALREADY_TARGET_STEP)) //뽑기상품 구매 시 이미 최종 STEP
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_FAIL_5");
                return true;
            }

            if (WWWError.IsError(_response, ResultCode.USER_CARD_LIST_IS_FULL))
            {
                return true;
            }

            if (WWWError.IsError(_response, ResultCode.CHART_DATA_NOT_EXSIT))
            {
                // After OK, this clears all popups and returns to the title screen.
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_6"), _response.resultCode), false, () =>
                {
                    MainSystem.ui.main.Popup.ClearPopup();
                    MainSystem.ReturnToTitle();
                });
                return true;
            }

            return false;
        }
    }
}
