/*
 * Card pack popup for personalised packs: it fills the name, notice and stock, adds a featured
 * personal card icon when the product carries one, then draws the pack details according to the
 * pack's type. Normal packs show a gold range and a card count. Single-grade packs show the
 * smallest and largest fixed amount, and single-card packs show the first fixed amount against the
 * maximum. Detail info is applied last for every type.
 */
using UnityEngine;

namespace ShopUI
{
	public class CardPackPersonalPopup : CardPackPopup
	{
		[SerializeField]
		private CardItem CardIconPrefab = null;

		[SerializeField]
		private Transform personalCardPivot = null;

		private CardItem personalCardIcon = null;

		[SerializeField]
		private UILabel personalExplain = null;

		[SerializeField]
		private UILabel personalCardName = null;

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
					// A zero or negative remainder shows the sold-out text.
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
			UpdateProbUpCard();
			UpdatePackUI(data.ProductValue, data.DetailsInfo, ProductEnum.Pack);
		}

		private void UpdateProbUpCard()
		{
			// Only pack products can carry a personal card, and the cast further limits this to
			// LocalProductData; other data types get no icon.
			if (data.ProductType != ProductEnum.Pack)
			{
				return;
			}
			LocalProductData localProductData = data as LocalProductData;
			if (localProductData != null && localProductData.IsPersonalCardItem())
			{
				PackProperty pack = GameBridge.GetPack(localProductData.ProductValue, true);
				if (pack != null)
				{
					personalCardIcon = ResourceManager.Instantiate<CardItem>(CardIconPrefab);
					personalCardIcon.transform.parent = personalCardPivot;
					personalCardIcon.transform.localPosition = Vector3.zero;
					personalCardIcon.transform.localScale = Vector3.one;
					// Disabling colliders under the pivot keeps the icon from taking clicks.
					BoxCollider2D[] colliders = personalCardPivot.GetComponentsInChildren<BoxCollider2D>();
					foreach (BoxCollider2D boxCollider2D in colliders)
					{
						boxCollider2D.enabled = false;
					}
					// Only the first PersonalCard entry is shown, with foil id 0.
					personalCardIcon.UpdateUI(localProductData.PersonalCard[0], 0, CardInfoEnum.NONE);
					personalCardName.text = StringTable.GetCardName(localProductData.PersonalCard[0]);
					// The explanation text is filled with this pack's minimum personal card
					// amount.
					personalExplain.text = string.Format(StringTable.Get("SHOP_CARDPACK_PERSONALIZE_AMOUNT"), GameBridge.GetPersonalCardMinAmount(pack.PACK_ID));
				}
			}
		}

		public override void UpdatePackUI(int _packId, string details_info = "0", ProductEnum _packType = ProductEnum.Pack)
		{
			infoEffectPanel.depth = parent.Depth + 1;
			infoTimerToggle.SetActive(false);
			packProp = GameBridge.GetPack(_packId, true);
			infoPackSprite.Set(packProp.RESOURCE, packProp.EFFECT);
			PACK_TYPE type = packProp.Type;
			if (type == PACK_TYPE.Normal || type == PACK_TYPE.Normal_Personal)
			{
				AddedGoldToggle.SetActive(true);
				EmptyGoldToggle.SetActive(false);
				guideText.text = StringTable.Get("PACKSLOT_FIX");
				infoGoldLabel.text = string.Format("{0}-{1}", StringTable.GetNumber("N0", packProp.GOLD_MIN), StringTable.GetNumber("N0", packProp.GOLD_MAX));
				infoCountLabel.text = string.Format("x{0}", packProp.CARD_AMOUNT);
				// Each grade row is hidden first, then UpdateGradeUI gets that index's fixed grade
				// and amount along with the pack type.
				for (int i = 0; i < infoGradeToggle.Length; i++)
				{
					infoGradeToggle[i].SetActive(false);
					UpdateGradeUI(i, packProp.GetFixCardGrade(i), packProp.GetFixCardAmount(i), packProp.Type);
				}
				infoWildcardNoticeToggle.SetActive(packProp.WILDCARD_NOTICE > 0);
				infoGuaranteedToggle.SetActive(false);
				infoAreaCenterTable.Reposition();
				infoProbabilityToggle.SetActive(true);
				buttonGrid.Reposition();
			}
			else if (type == PACK_TYPE.SingleGrade || type == PACK_TYPE.SingleGrade_Personal)
			{
				AddedGoldToggle.SetActive(false);
				EmptyGoldToggle.SetActive(true);
				guideText.text = StringTable.Get("SHOP_CARDPACK_SINGLE_CAUTION");
				for (int i = 0; i < infoGradeToggle.Length; i++)
				{
					infoGradeToggle[i].SetActive(false);
					UpdateGradeUI(i, packProp.GetFixCardGrade(i), packProp.GetFixCardAmount(i), packProp.Type);
				}
				// minAmount starts at int.MaxValue so that any entry lowers it; for example,
				// FIX_AMOUNT_LIST {1, 3} gives 1 - 3. If the list is empty, maxAmount stays 0 and
				// minAmount stays int.MaxValue.
				int minAmount = int.MaxValue;
				int maxAmount = 0;
				for (int i = 0; i < packProp.FIX_AMOUNT_LIST.Length; i++)
				{
					if (packProp.FIX_AMOUNT_LIST[i] < minAmount)
					{
						minAmount = packProp.FIX_AMOUNT_LIST[i];
					}
					if (packProp.FIX_AMOUNT_LIST[i] > maxAmount)
					{
						maxAmount = packProp.FIX_AMOUNT_LIST[i];
					}
				}
				// A zero maximum means every entry is zero or the list is empty, so a single count
				// is shown.
				if (maxAmount > 0)
				{
					infoCountLabel.text = string.Format("{0} - {1}", minAmount, maxAmount);
				}
				else
				{
					infoCountLabel.text = string.Format(" x{0}", minAmount);
				}
				infoTimerToggle.SetActive(false);
				buttonGrid.Reposition();
				infoGuaranteedToggle.SetActive(true);
				infoWildcardNoticeToggle.SetActive(packProp.WILDCARD_NOTICE > 0);
				infoGuaranteedLabel.text = StringTable.Get("SHOP_CARDPACK_SINGLE_NOTICE");
			}
			else if (type == PACK_TYPE.SingleCard || type == PACK_TYPE.SingleCard_Personal)
			{
				AddedGoldToggle.SetActive(false);
				EmptyGoldToggle.SetActive(true);
				guideText.text = StringTable.Get("SHOP_CARDPACK_SINGLE_CAUTION");
				int fixCardAmount = packProp.GetFixCardAmount(0);
				int fixAmountMax = packProp.FIX_AMOUNT_MAX;
				packProp.GetFixCardGrade(0);
				// This branch always shows a range, e.g. 1 - 3, even when FIX_AMOUNT_MAX is 0.
				infoCountLabel.text = string.Format("{0} - {1}", fixCardAmount, fixAmountMax);
				infoWildcardNoticeToggle.SetActive(packProp.WILDCARD_NOTICE > 0);
				infoGuaranteedToggle.SetActive(true);
				infoGuaranteedLabel.text = StringTable.Get("SHOP_CARDPACK_SINGLE_NOTICE");
				// This UpdateGradeUI overload takes a grade, an amount and a maximum instead of a
				// row index.
				UpdateGradeUI(packProp.GetFixCardGrade(0), fixCardAmount, fixAmountMax);
			}
			// Pack types outside the three handled pairs skip the type-specific drawing but still
			// get detail info.
			UpdateDetailInfo(details_info);
		}
	}
}
