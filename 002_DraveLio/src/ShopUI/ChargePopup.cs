/*
 * Popup telling the user they lack gold or cash and offering to buy more. Show creates it, and
 * UpdateUI stores the price type that OnChargeButtonClick later uses to open the matching goods
 * popup.
 */
using System;
using UnityEngine;

namespace ShopUI
{
	public class ChargePopup : BasePopup
	{
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel descLabel;
		[SerializeField]
		private UISprite priceSprite;

		public event Action OnCloseEvent;

		private ProductPriceEnum priceType;

		public void UpdateUI(ProductPriceEnum _priceType, Action _onCloseEvent = null)
		{
			priceType = _priceType;

			// Only Gold and Cash set the texts; other price types leave the labels as they are.
			if (priceType == ProductPriceEnum.Gold)
			{
				nameLabel.text = StringTable.Get("SHOP_TITLE_BUY_GOLD");
				descLabel.text = StringTable.Get("SHOP_MSG_BUY_GOLD");
			}
			else if (priceType == ProductPriceEnum.Cash)
			{
				nameLabel.text = StringTable.Get("SHOP_MSG_LACK_OF_CASH");
				descLabel.text = StringTable.Get("SHOP_MSG_BUY_CASH");
			}

			Util.SetSpriteName(priceSprite, StringTable.GetPriceSprite(priceType));

			if (_onCloseEvent != null)
			{
				// Handlers are added, not replaced, so each UpdateUI call with a callback adds one
				// more call on close.
				OnCloseEvent += _onCloseEvent;
			}
		}

		public void OnChargeButtonClick()
		{
			if (this.priceType == ProductPriceEnum.Gold)
			{
				GoodsProductPopup.ShowGold();
			}
			else if (this.priceType == ProductPriceEnum.Cash)
			{
				GoodsProductPopup.ShowCash();
			}
		}

		public override void OnCloseClick()
		{
			// The popup closes before the close callbacks run.
			base.OnCloseClick();

			if (OnCloseEvent != null)
			{
				OnCloseEvent();
			}
		}


		public static void Show(ProductPriceEnum _priceType, Action _onCloseEvent = null)
		{
			var popup = MainSystem.ui.main.Popup.CreatePopup<ChargePopup>();
			popup.UpdateUI(_priceType, _onCloseEvent);
		}
	}
}
