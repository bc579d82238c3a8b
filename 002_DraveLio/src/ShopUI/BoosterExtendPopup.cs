/*
 * Booster-extension popup built on BaseProductPopup. It sets the cash and booster sprites from the
 * package contents and sets the name. For real-money prices it shows a warning to guest accounts
 * and a revocation notice for Japanese or Korean. Its purchase effect floats a copy of the cash
 * sprite to the menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
	public class BoosterExtendPopup : BaseProductPopup
	{
		[SerializeField]
		private UISprite boosterSprite;

		[SerializeField]
		private UISprite cashSprite;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private GameObject warningToggle;

		[SerializeField]
		private GameObject revocatToggle;

		protected override void UpdateProductUI()
		{
			List<WWWResponse.Shop.Resource_Package> package = MainSystem.shop.GetPackage(data.ProductValue);
			for (int i = 0; i < package.Count; i++)
			{
				// Entries with item_type 2 set the cash sprite and entries with 8 set the booster
				// sprite, each from item_value.
				if (package[i].item_type == 2)
				{
					Util.SetSpriteName(cashSprite, StringTable.GetCashSprite(package[i].item_value));
				}
				else if (package[i].item_type == 8)
				{
					Util.SetSpriteName(boosterSprite, StringTable.GetPremiumBoosterSprite(package[i].item_value));
				}
			}
			nameLabel.text = data.ProductName;
			// Both notices are hidden first, so non-money prices never show them.
			warningToggle.SetActive(false);
			revocatToggle.SetActive(false);
			if (data.PriceType == ProductPriceEnum.Money)
			{
				warningToggle.SetActive(DraveLioDK.Channel == ChannelEnum.Guest);
				revocatToggle.SetActive(DraveLioDK.Language == DraveLio.Language.Japanese || DraveLioDK.Language == DraveLio.Language.Korean);
			}
		}

		protected override void ShowPurchaseCompleteEffect()
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Cash, Util.ToFloating(Util.ToCopy(cashSprite)));
		}

		public void OnRevocatClick()
		{
			RevocatPopup.Show();
		}
	}
}
