/*
 * Popup for a package product that lists the package's contents and shows a popup-sized product
 * image. UpdateProductUI builds the content list and then decides whether the revocation button
 * appears for real-money prices. UpdateCardList does nothing for non-package products. For a
 * package with child entries, it creates one list item per entry, lays out the grid, resets the
 * scroll and downloads the image. No purchase effect plays, and buying goes straight to the base
 * popup's flow.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace ShopUI
{
	public class StarterPackagePopup : BaseProductPopup
	{
		[SerializeField]
		UIGrid grid;

		[SerializeField]
		UILabel nameLabel;

		[SerializeField]
		EventPopupItem listPrefab;
		[SerializeField]
		UIScrollView listScroll;
		[SerializeField]
		UIPanel listPanel;
		[SerializeField]
		GameObject listToggle;

		[SerializeField]
		Transform listPivot;
		[SerializeField]
		UIGrid listGrid;

		[SerializeField]
		TextureDownloader productDownloader;
		[SerializeField]
		UITexture productSprite;

		[SerializeField]
		GameObject revocatToggle;

		List<EventPopupItem> listItemList = new List<EventPopupItem>();

		protected override void UpdateProductUI()
		{
			UpdateCardList();
			revocatToggle.SetActive(false);
			if (data.PriceType == ProductPriceEnum.Money)
			{
				revocatToggle.SetActive(DraveLioDK.Language == DraveLio.Language.Japanese
					|| DraveLioDK.Language == DraveLio.Language.Korean);
			}
		}

		void UpdateCardList()
		{
			if (data.ProductType != ProductEnum.Package)
				return;

			// Puts the list panel one depth above the parent popup so the scrolling list draws
			// over it.
			listPanel.depth = parent.Depth + 1;
			nameLabel.text = data.ProductName;
			List<WWWResponse.Shop.Resource_Package> childs = MainSystem.shop.GetPackage(data.ProductValue);

			if (childs != null)
			{
				for (int i = 0; i < childs.Count; i++)
				{
					// Each new item is added to listItemList and never removed here, so calling
					// this again adds more items to the same pivot.
					EventPopupItem item = Instantiate(listPrefab);
					item.transform.parent = listPivot;
					item.transform.localScale = Vector3.one;
					item.transform.localPosition = Vector3.zero;
					item.gameObject.SetActive(true);
					item.UpdateUI(childs[i]);
					listItemList.Add(item);
				}

				listGrid.Reposition();
				listScroll.ResetPosition();

				//스프라이트 다시 다운 받기.
				string url = data.GetImageUrl();
				// Adds "_Popup" before the extension, e.g. "banner.png" becomes
				// "banner_Popup.png". Without an extension, "_Popup" is appended.
				int dot = url.LastIndexOf('.');
				// A dot before the last slash belongs to a folder name, not to an extension. For
				// example, "a.b/banner" gives dot 1 and slash 3, so "_Popup" is appended at the
				// end. With no dot at all, dot is -1, which also passes this test.
				if (dot <= url.LastIndexOf('/'))
					dot = url.Length;
				url = url.Insert(dot, "_Popup");
				productDownloader.Download(productSprite, url);
			}
		}

		public void OnRevocatButtonClick()
		{
			RevocatPopup.Show();
		}

		public override void OnBuyButtonClick()
		{
			base.OnBuyButtonClick();
		}

		/// <summary>
		/// Deliberately empty, so a completed package purchase shows no floating reward effect from
		/// this popup.
		/// </summary>
		protected override void ShowPurchaseCompleteEffect()
		{

		}
	}
}
