/*
 * Shows one booster-extension package in a list. UpdateUI scans the package contents for its cash
 * amount and booster value to pick sprites and labels. A click opens a BoosterExtendPopup for the
 * same product. When that popup reports a purchase, the item refreshes an open Reward_v2 screen
 * and re-raises its own OnPurchaseSucceedEvent.
 */
using System;
using TORRALOR;
using UnityEngine;

namespace ShopUI
{
	public class BoosterExtendItem : MonoBehaviour
	{
		[SerializeField]
		private UISprite boosterSprite;

		[SerializeField]
		private UISprite cashSprite;

		[SerializeField]
		private UILabel cashLabel;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel priceLabel;

		private ProductData data;

		public event Action OnPurchaseSucceedEvent;

		public void UpdateUI(ProductData _data)
		{
			data = _data;
			long item_value = 0L;
			long item_count = 0L;
			// If several entries share a type, the last one wins; a missing type leaves its value
			// at 0.
			foreach (WWWResponse.Shop.Resource_Package package in MainSystem.shop.GetPackage(data.ProductValue))
			{
				switch ((ProductEnum)package.item_type)
				{
				case ProductEnum.Cash:
					item_count = package.item_count;
					break;
				case ProductEnum.PremiumBooster:
					item_value = package.item_value;
					break;
				}
			}
			Util.SetSpriteName(boosterSprite, StringTable.GetPremiumBoosterSprite(item_value));
			Util.SetSpriteName(cashSprite, StringTable.GetCashSprite(item_count));
			cashLabel.text = $"+{StringTable.GetNumber("N0", item_count)} {StringTable.Get("ITEM_2")}";
			nameLabel.text = StringTable.GetGoodsPart(data.TextKey);
			priceLabel.text = BoosterNormalItem.PriceText(data);
		}

		private void OnClick()
		{
			BoosterExtendPopup boosterExtendPopup = MainSystem.ui.main.Popup.CreatePopup<BoosterExtendPopup>();
			// Subscribes before UpdateUI, on a new popup each click.
			boosterExtendPopup.OnPurchaseCompleteEvent += OnPurchaseSucceed;
			boosterExtendPopup.UpdateUI(data);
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
