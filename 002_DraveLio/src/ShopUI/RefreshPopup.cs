/*
 * Shows the price of a category refresh product and, on confirm, asks the user module whether that
 * price can be paid, then sends a buy request for it. The response handler applies resources and
 * the returned shop list, logs currency before and after, redraws the open Shop list and closes
 * the popup. Result codes 5, 20 and 2 each get their own popup. UpdateUI must run before
 * OnConfirmClick, or confirm just closes the popup.
 */
using UnityEngine;

namespace ShopUI
{
	public class RefreshPopup : BasePopup
	{
		// 상품 정보 UI
		[SerializeField]
		private UISprite priceSprite = null;
		[SerializeField]
		private UILabel priceLabel = null;

		/// <summary>
		/// Set by UpdateUI and null until then.
		/// </summary>
		private ProductData data = null;

		public void UpdateUI(ProductData _data)
		{
			data = _data;

			// 상품 가격
			Util.SetSpriteName(priceSprite, StringTable.GetPriceSprite(data.PriceType));
			priceLabel.text = StringTable.GetNumber("N0", data.Price);
		}

		public void OnConfirmClick()
		{
			if (null == data)
			{
				Close();
				return;
			}

			MainSystem.user.IsPurchasable(data.PriceType, data.Price, () =>
			{
				// Unity's overloaded null check: if the purchasability callback runs after this
				// popup was destroyed, no request is sent.
				if (null != this)
				{
					WWWHelper.BuyItem(data.ProductId, (int)data.ProductType, data.ProductValue, data.ProductCount, data.BuyCountCurrent, data.RefreshTime, OnBuyItemResponse);
				}
			});
		}

		private bool OnBuyItemResponse(WWWResponse.BuyItem _response)
		{
			if (WWWError.IsSuccess(_response))
			{
				// 서버 시간 갱신
				TimerManager.lastServerTime = _response.now;

				// Balances are captured before ApplyResource changes them, so the log gets before,
				// added and after values.
				long goldTemp = MainSystem.user.Gold;
				long cashTemp = MainSystem.user.Cash;
				long mileageTemp = MainSystem.user.Mileage;
				MainSystem.user.ApplyResource(_response, 0, 0, 0);

				// 기간 목록 갱신
				MainSystem.user.InitTermList(_response.term_list, null);

				// 액션로그
				NMLogSender.MileageCardRefresh(data.ProductId, goldTemp, _response.added_gold, MainSystem.user.Gold, cashTemp, _response.added_cash,
					MainSystem.user.Cash, mileageTemp, _response.added_mileage, MainSystem.user.Mileage);

				// 적용
				MainSystem.shop.ReplaceFromResponse((ProductCategoryEnum)data.ProductValue, _response.shop_list);
				
				// 뉴스 현황 업데이트
				MainSystem.alarm.CheckShopNews();

				// 상점 갱신
				Shop shop = MainSystem.ui.Get<Shop>();
				if (null != shop)
				{
					shop.UpdateListUI(true, false);
				}

				Close();
				return true;
			}
			// 오류
			else if (WWWError.IsError(_response, 5))
			{
				MainSystem.ui.main.Popup.CreateErrorPopup(_response);
				return true;
			}
			// 화폐부족
			else if (WWWError.IsError(_response, 20))
			{
				ChargePopup.Show(data.PriceType);
				return true;
			}
			// 시스템 오류
			else if (WWWError.IsError(_response, 2))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_6"), _response.resultCode),false, () =>
				{
					MainSystem.ui.main.Popup.ClearPopup();
					MainSystem.ReturnToTitle();
				});
				return true;
			}
			// False leaves any other result code unhandled by this popup.
			return false;
		}
	}
}
