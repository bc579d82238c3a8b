/*
 * Shows one shop product as an icon, name and price, and on click opens a single-card purchase
 * popup with the same product. After a successful purchase it refreshes any open Reward_v2 screen,
 * then raises its own success event.
 */
using System;
using UnityEngine;

namespace ShopUI
{
	public class BoosterNormalItem : MonoBehaviour
	{
		[SerializeField]
		private UISprite productSprite = null;

		[SerializeField]
		private UILabel nameLabel = null;

		[SerializeField]
		private UILabel priceLabel = null;

		private ProductData data = null;

		public event Action OnPurchaseSucceedEvent;

		/// <summary>
		/// UpdateUI must run before a click, because OnClick hands the stored data to the popup.
		/// </summary>
		public void UpdateUI(ProductData _data)
		{
			data = _data;
			Util.SetSpriteName(productSprite, data.ProductImage);
			nameLabel.text = data.ProductName;
			priceLabel.text = PriceText(data);
		}

		/// <summary>
		/// Gold, Cash and Mileage prices show the price with digit grouping plus that currency's
		/// name; any other price type returns the raw Money string unchanged.
		/// </summary>
		public static string PriceText(ProductData _data)
		{
			string empty = string.Empty;
			switch (_data.PriceType)
			{
			case ProductPriceEnum.Gold:
				empty = StringTable.GetProductName(ProductEnum.Gold, 0);
				break;
			case ProductPriceEnum.Cash:
				empty = StringTable.GetProductName(ProductEnum.Cash, 0);
				break;
			case ProductPriceEnum.Mileage:
				empty = StringTable.GetProductName(ProductEnum.Mileage, 0);
				break;
			default:
				return _data.Money;
			}
			return string.Format("{0} {1}", StringTable.GetNumber("N0", _data.Price), empty);
		}

		private void OnClick()
		{
			SingleCardPopup component = MainSystem.ui.main.Popup.CreatePopup<SingleCardPopup>();
			component.OnPurchaseCompleteEvent += OnPurchaseSucceed;
			component.CreateBody(productSprite);
			component.UpdateUI(data);
		}

		private void OnPurchaseSucceed()
		{
			Reward_v2 reward_v = MainSystem.ui.Get<Reward_v2>();
			if (reward_v != null)
			{
				reward_v.UpdateUI();
			}
			if (this.OnPurchaseSucceedEvent != null)
			{
				this.OnPurchaseSucceedEvent();
			}
		}
	}
}
