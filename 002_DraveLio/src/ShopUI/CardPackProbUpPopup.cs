/*
 * Shows a card pack popup that lists the cards whose draw rate is raised during the current
 * correction window and counts down to that window's end. GetNowTimeCorrectionInfo finds the
 * window that covers the server time. UpdateProbUpCardList runs after the base product refresh,
 * rebuilds the card grid from that window and starts UpdateRemainTime. That coroutine keeps
 * RemainTime current so OnBuyButtonClick can refuse a purchase once the window ends. UpdatePackUI
 * fills the pack info panel, and CardProductDefaultBody, in the same namespace, picks a product
 * image by product type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
	public class CardPackProbUpPopup : CardPackPopup
	{
		[SerializeField]
		private CardItem CardPrefab;
		[SerializeField]
		private UIGrid ProbUpCardList;
		[SerializeField]
		private UILabel TimerLabel;

		/// <summary>
		/// Window found by the last card list refresh; its times read as zero when no window covers
		/// the current server time.
		/// </summary>
		private SpecificCorrectionChart SpecificCorrection;
		/// <summary>
		/// Set each frame by UpdateRemainTime and read by OnBuyButtonClick to decide whether buying
		/// is still allowed.
		/// </summary>
		private LeftTimer RemainTime;

		protected override void UpdateProductUI()
		{
			base.UpdateProductUI();
			// Runs after the base refresh so the card grid reflects the current product data.
			UpdateProbUpCardList();
		}

		private void UpdateProbUpCardList()
		{
			if (ProbUpCardList == null)
			{
				return;
			}

			// Old cards are cleared first, so an early return below leaves an empty grid rather
			// than a stale one.
			Util.DestroyChild(ProbUpCardList.transform, false);

			SpecificCorrection = GetNowTimeCorrectionInfo(data.ProductValue);
			// A zero begin or end time means no window covers the current server time, so no cards
			// and no timer are shown.
			if (SpecificCorrection.BeginTime == 0 || SpecificCorrection.EndTime == 0)
			{
				return;
			}

			for (int i = 0; i < SpecificCorrection.chartInfo.cards.Length; i++)
			{
				CardItem item = ResourceManager.Instantiate<CardItem>(CardPrefab);
				item.OnClickEvent += OnCardClick;
				Util.SetDefaultAttach(ProbUpCardList.gameObject, item.gameObject);
				// Each card shows its lock tier; a card whose unlock tier is above the pack's tier
				// gets the lock overlay, e.g. unlock tier 3 in a tier 2 pack.
				item.UpdateUI(SpecificCorrection.chartInfo.cards[i], 0, CardInfoEnum.LOCK_TIER);

				PackProperty packProp = GameBridge.GetPack(data.ProductValue);
				if (packProp != null)
				{
					bool isWithinRange = item.UnlockTier > packProp.PACK_TIER.Value;
					item.UpdateLockUI(isWithinRange);
					if (isWithinRange)
					{
						item.UpdateGrayUI(!isWithinRange, true);
						item.UpdateGrayLeaderUI(!isWithinRange);
					}
				}
			}
			ProbUpCardList.Reposition();

			var endTime = SpecificCorrection.EndTime;
			// The end time is converted to a LeftTimer and redrawn every frame by the coroutine.
			StartCoroutine(UpdateRemainTime((LeftTimer)endTime));
		}

		public override void UpdatePackUI(int _packId, string details_info = "0", ProductEnum _packType = ProductEnum.Pack)
		{
			// Keeps the info effect panel drawn one depth above its parent.
			this.infoEffectPanel.depth = this.parent.Depth + 1;
			this.packProp = GameBridge.GetPack(_packId);
			this.infoPackSprite.Set(this.packProp.RESOURCE, this.packProp.EFFECT);

			// Gold range, card count and fixed grade slots are filled only for Normal packs; e.g.
			// a gold minimum of 100 and maximum of 500 show as "100-500" with N0 number
			// formatting.
			if (this.packProp.Type == PACK_TYPE.Normal)
			{
				this.infoGoldLabel.text = string.Format("{0}-{1}", StringTable.GetNumber("N0", this.packProp.GOLD_MIN), StringTable.GetNumber("N0", this.packProp.GOLD_MAX));
				this.infoCountLabel.text = string.Format("x{0}", this.packProp.CARD_AMOUNT);

				for (int i = 0; i < this.infoGradeToggle.Length; ++i)
				{
					// Each grade slot is hidden first, and UpdateGradeUI then decides whether to
					// show it for that index.
					this.infoGradeToggle[i].SetActive(false);
					this.UpdateGradeUI(i, this.packProp.GetFixCardGrade(i), this.packProp.GetFixCardAmount(i), this.packProp.Type);
				}
				this.infoWildcardNoticeToggle.SetActive(this.packProp.WILDCARD_NOTICE > 0);

				if (SingleCardPackEffect != null)
				{
					SingleCardPackEffect.SetActive(false);
				}

				infoGuaranteedToggle.SetActive(false);

				this.infoAreaCenterTable.Reposition();
				this.buttonGrid.Reposition();
			}
			// The probability toggle is shown for every pack type.
			this.infoProbabilityToggle.SetActive(true);

			UpdateDetailInfo(details_info);
		}

		private IEnumerator UpdateRemainTime(LeftTimer _timer)
		{
			// Reassigns and redraws every frame until the timer reports complete, then ends; the
			// label keeps its last text.
			while (true)
			{
				RemainTime = _timer;
				TimerLabel.text = RemainTime.LeftTimeText;

				if (RemainTime.IsComplete)
				{
					break;
				}

				yield return null;
			}
		}

		public void OnCardClick(CardItem _cardItem)
		{
			CardInfoPopup.Show(_cardItem.CardId, CardInfoEnum.SHOP_CARDINFO);
		}

		public void OnClickSchedule()
		{
			var popup = MainSystem.ui.main.Popup.CreatePopup<CardPackProbSchedulePopup>();

			if (popup != null)
			{
				popup.UpdateUI(data as LocalProductData);
			}
		}

		/// <summary>
		/// Treats update_chart_list as back-to-back windows starting at start_time, each
		/// update_frequency long, and returns the first window that contains the server time. For
		/// example, start_time 1000 with frequencies 60 and 120 gives [1000,1060) and [1060,1180);
		/// at server time 1100 it returns BeginTime 1060, EndTime 1180 and the second chart. Null
		/// entries are skipped without advancing the offset. With no match, or no data, the default
		/// value is returned.
		/// </summary>
		public static SpecificCorrectionChart GetNowTimeCorrectionInfo(int packId)
		{
			var correctionInfo = MainSystem.shop.GetSpecificCorrection(packId);

			SpecificCorrectionChart correctionResult = default(SpecificCorrectionChart);

			if (correctionInfo != null && correctionInfo.update_chart_list != null)
			{
				int currContTIme = 0;

				for (int i = 0; i < correctionInfo.update_chart_list.Length; i++)
				{
					var updateChartInfo = correctionInfo.update_chart_list[i];

					if (updateChartInfo != null)
					{
						var beginTime = correctionInfo.start_time + currContTIme;
						var endTime = beginTime + updateChartInfo.update_frequency;
						currContTIme += updateChartInfo.update_frequency;

						if (TimerManager.currServerTime >= beginTime && TimerManager.currServerTime < endTime)
						{
							correctionResult.BeginTime = beginTime;
							correctionResult.EndTime = endTime;
							correctionResult.chartInfo = updateChartInfo;

							return correctionResult;
						}
					}
				}
			}

			return correctionResult;
		}

		public override void OnBuyButtonClick()
		{
			// After the raised-rate window ends, an OK alert is shown instead of buying.
			if (RemainTime.IsComplete)
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CARD_INFO_IMPROPRIETY_POPUP_TEXT_01", true);
			}
			else
			{
				base.OnBuyButtonClick();
			}
		}
	}
}

namespace ShopUI
{
	public class CardProductDefaultBody : MonoBehaviour {
		[SerializeField]
		public UISprite resourceSprite;

		[SerializeField]
		public PackImgSetting defaultSprite;

		public void UpdateUI(IProductData _data)
		{
			// Both images are hidden and the default one cleared first, so each type below shows
			// at most one of them.
			resourceSprite.gameObject.SetActive(false);
			defaultSprite.gameObject.SetActive(false);
			defaultSprite.Set(string.Empty, string.Empty);

			if (_data.ProductType == ProductEnum.Gold)
			{
				resourceSprite.gameObject.SetActive(true);
				Util.SetSpriteName(resourceSprite, _data.ProductImage);
			}
			else if (_data.ProductType == ProductEnum.Cash)
			{
				resourceSprite.gameObject.SetActive(true);
				Util.SetSpriteName(resourceSprite, _data.ProductImage);
			}
			else if (_data.ProductType == ProductEnum.Pack)
			{
				// Pack and rune pack branches show their pack art only when the property lookup
				// finds it; otherwise nothing stays visible.
				var pack = GameBridge.GetPack(_data.ProductValue);
				if (pack != null)
				{
					defaultSprite.gameObject.SetActive(true);
					defaultSprite.Set(pack.RESOURCE, pack.EFFECT);
				}
			}
			else if (_data.ProductType == ProductEnum.Card)
			{
			}
			else if (_data.ProductType == ProductEnum.RunePack)
			{
				RunePackProperty runePackProp = GameBridge.GetRunePack(_data.ProductValue);
				if (runePackProp != null)
				{
					defaultSprite.gameObject.SetActive(true);
					defaultSprite.Set(runePackProp.RESOURCE, runePackProp.RESOURCE_EFFECT);
				}
			}
			else
			{
				// Any other type shows ProductImage through the default sprite without an effect;
				// Card products leave both images hidden.
				defaultSprite.gameObject.SetActive(true);
				defaultSprite.Set(_data.ProductImage, string.Empty);
			}
		}
	}
}
