/*
 * Card pack popup for foil packs: it fills the product name, purchase notice and remaining stock,
 * then draws the pack info as a single fixed-grade pack. It also starts a coroutine that shows the
 * pack's foil cards one at a time, every three seconds, each with its unlock state. The coroutine
 * handle is kept so that refreshing the product stops the previous cycle before starting a new
 * one. The preview card instance is created once and reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
	public class CardPackFoilPopup : CardPackPopup
	{
		[SerializeField]
		private CardItem cardPrefab = null;

		[SerializeField]
		private Transform cardParent = null;

		private CardItem cardItem = null;

		[SerializeField]
		private UILabel foilTitleLabel = null;

		[SerializeField]
		private UILabel foilExplaneLabel = null;

		private Coroutine rotateCoroutine = null;

		protected override void UpdateProductUI()
		{
			infoNameLabel.text = data.ProductName;
			noticeLabel.text = StringTable.Get("SHOP_MSG_BUY");
			if (buttonOpenToggle != null)
			{
				buttonOpenToggle.SetActive(false);
			}
			if (null != infoStockToggle)
			{
				if (ProductStockEnum.Unlimited == data.StockType)
				{
					infoStockToggle.SetActive(false);
				}
				else
				{
					// Remaining stock is stock minus purchases; for example, Stock 5 with BuyCount
					// 5 gives 0, which shows the sold-out message instead of a count.
					int remainStock = data.Stock - data.BuyCount;
					infoStockToggle.SetActive(true);
					if (remainStock > 0)
					{
						infoStockLabel.text = string.Format(StringTable.Get("SHOP_STOCK_VALUE"), remainStock);
					}
					else
					{
						infoStockLabel.text = StringTable.Get("SHOP_MSG_STOCK_FAIL");
					}
				}
			}
			UpdatePackUI(data.ProductValue, data.DetailsInfo, ProductEnum.Pack);
			// Stopping the old coroutine first keeps two loops from writing the same labels and
			// card at once.
			if (rotateCoroutine != null)
			{
				StopCoroutine(rotateCoroutine);
				rotateCoroutine = null;
			}
			rotateCoroutine = StartCoroutine(RotateAsync());
		}

		public override void UpdatePackUI(int _packId, string details_info = "0", ProductEnum _packType = ProductEnum.Pack)
		{
			infoEffectPanel.depth = parent.Depth + 1;
			infoTimerToggle.SetActive(false);
			packProp = GameBridge.GetPack(_packId, true);
			infoPackSprite.Set(packProp.RESOURCE, packProp.EFFECT);
			AddedGoldToggle.SetActive(false);
			EmptyGoldToggle.SetActive(true);
			guideText.text = StringTable.Get("SHOP_CARDPACK_SINGLE_CAUTION");
			int fixCardAmount = packProp.GetFixCardAmount(0);
			int fixAmountMax = packProp.FIX_AMOUNT_MAX;
			packProp.GetFixCardGrade(0);
			// A positive maximum shows a range such as 1 - 3; otherwise only the fixed amount is
			// shown, e.g. x1.
			if (fixAmountMax > 0)
			{
				infoCountLabel.text = string.Format("{0} - {1}", fixCardAmount, fixAmountMax);
			}
			else
			{
				infoCountLabel.text = string.Format(" x{0}", fixCardAmount);
			}
			infoWildcardNoticeToggle.SetActive(packProp.WILDCARD_NOTICE > 0);
			infoGuaranteedToggle.SetActive(false);
			SingleCardPackEffect2.SetActive(true);
			UpdateGradeUI(packProp.GetFixCardGrade(0), fixCardAmount, fixAmountMax);
			UpdateDetailInfo(details_info);
		}

		public void OnFoilDetailClick()
		{
			FoilCardListPopup foilCardListPopup = MainSystem.ui.main.Popup.CreatePopup<FoilCardListPopup>();
			foilCardListPopup.UpdateUI(data.ProductValue, packProp.PACK_TIER);
		}

		private IEnumerator RotateAsync()
		{
			List<FoilPackProperty> _foilPackPropList = GameBridge.GetFoilPackList(data.ProductValue);
			// With no foil entries the coroutine ends at once, and the labels keep their previous
			// text.
			if (_foilPackPropList == null || _foilPackPropList.Count <= 0)
			{
				yield break;
			}
			if (cardItem == null)
			{
				cardItem = ResourceManager.Instantiate<CardItem>(cardPrefab);
				cardItem.transform.parent = cardParent;
				cardItem.transform.localPosition = Vector3.zero;
				cardItem.transform.localScale = Vector3.one;
				// Colliders under the card parent are disabled so the preview card takes no
				// clicks.
				BoxCollider2D[] colliders = cardParent.GetComponentsInChildren<BoxCollider2D>();
				foreach (BoxCollider2D boxCollider2D in colliders)
				{
					boxCollider2D.enabled = false;
				}
			}
			int _index = 0;
			while (true)
			{
				FoilPackProperty _foilPackItem = _foilPackPropList[_index];
				CardProperty _cardProp = GameBridge.GetCardProperty(_foilPackItem.CARD_ID);
				foilTitleLabel.text = string.Format(StringTable.Get("FOIL_CARD_PACK_TEXT_FOIL_LABEL"), StringTable.GetCardName(_foilPackItem.CARD_ID));
				int packTier = packProp.PACK_TIER;
				// Pack tier 0 counts as no restriction. Otherwise a card shows as unlocked only
				// when the pack tier reaches the card's unlock tier; for example, a tier 3 pack
				// with a card of unlock tier 5 shows the locked text with 5.
				if (packTier == 0 || packTier >= _cardProp.UNLOCK_TIER)
				{
					foilExplaneLabel.text = StringTable.Get("FOIL_CARD_PACK_TEXT_FOIL_GET_LABEL");
					cardItem.UpdateUI(_foilPackItem.CARD_ID, _foilPackItem.FOIL_ITEM_ID, CardInfoEnum.NONE);
					cardItem.UpdateLockUI(false);
				}
				else
				{
					foilExplaneLabel.text = string.Format(StringTable.Get("FOIL_CARD_PACK_TEXT_TIER_GET_LABEL"), _cardProp.UNLOCK_TIER);
					cardItem.UpdateUI(_foilPackItem.CARD_ID, _foilPackItem.FOIL_ITEM_ID, CardInfoEnum.LOCK_TIER);
					cardItem.UpdateLockUI(true);
				}
				cardItem.UpdateGrayUI(false, true);
				cardItem.UpdateGrayLeaderUI(false);
				yield return new WaitForSeconds(3f);
				// The index wraps around, so the loop keeps running until the coroutine is
				// stopped.
				_index = (_index + 1) % _foilPackPropList.Count;
			}
		}
	}
}
