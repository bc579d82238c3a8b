/*
 * Shows a shop event or package product: name, summary, downloaded thumbnail, stock, spot title
 * and one of three detail views (level-up reward rows, text detail or reward list).
 * UpdateProductUI resets every toggle and then turns parts back on for the product type, so it can
 * be run again to refresh. It may also start a countdown coroutine that closes the popup when a
 * daily term or preview period ends. For level-up packages, a row's take click goes through
 * OnLvupTakeClick to the server. TakeLvupPackageReward then records the level and either
 * refreshes, or closes and offers the faction's current level-up package.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShopUI
{
	public class EventPopup : BaseProductPopup
	{
		//====================================================================================================
		// 내부 참조

		// 상품 정보
		[SerializeField]
		private UITexture productSprite;
		[SerializeField]
		private TextureDownloader textureDownloader;

		[SerializeField]
		private GameObject priceToggle;
		[SerializeField]
		private UILabel[] infoNameLabel;
		[SerializeField]
		private UILabel infoSummary1Label;
		[SerializeField]
		private UILabel infoSummary2Label;
		[SerializeField]
		private UILabel infoDescLabel;
		[SerializeField]
		private UITable infoTable;

		[SerializeField]
		private GameObject revocatToggle;

		[SerializeField]
		private GameObject myStockToggle;
		[SerializeField]
		private UILabel myStockLabel;

		// 리스트 보상
		[SerializeField]
		private EventPopupItem listPrefab;
		[SerializeField]
		private UIScrollView listScroll;
		[SerializeField]
		private UIPanel listPanel;
		[SerializeField]
		private GameObject listToggle;
		[SerializeField]
		private Transform listPivot;
		[SerializeField]
		private UIGrid listGrid;

		// 상세 정보
		[SerializeField]
		private GameObject detailToggle;
		[SerializeField]
		private UILabel detailLabel;

		// 미판매 상태
		[SerializeField]
		private GameObject cooltimeToggle;
		[SerializeField]
		private UILabel cooltime1Label;
		[SerializeField]
		private UILabel cooltime2Label;

		// 데일리 보상 알림
		[SerializeField]
		private GameObject dailyToggle;

		// 레벨업 패키지 보상 알림
		[SerializeField]
		private GameObject lvupImgToggle;
		[SerializeField]
		private UILabel[] lvupImgLevelLabel;

		[SerializeField]
		private GameObject lvupToggle;
		[SerializeField]
		private EventPopupLevelUpItem lvupPrefab;
		[SerializeField]
		private Transform lvupParent;
		[SerializeField]
		private UIGrid lvupGrid;

		// 스팟캐시 문구
		[SerializeField]
		private GameObject spotTitleToggle;
		[SerializeField]
		private UILabel spotTitleLabel;


		//====================================================================================================
		// 내부 변수
		//==========================================================================================

		private List<EventPopupItem>				listItemList = new List<EventPopupItem>();
		/// <summary>
		/// Pooled level-up rows, reused across refreshes and only grown, never destroyed here.
		/// </summary>
		private List<EventPopupLevelUpItem>			lvupItemList = new List<EventPopupLevelUpItem>();

		/// <summary>
		/// Set after the first sibling sort so later refreshes keep the row order.
		/// </summary>
		private bool								isLvupSorted = false;
		private Coroutine							updateCooltimeCoroutine = null;



		//====================================================================================================
		// 로직
		//==========================================================================================

		private void CreateRewardList(int packageID)
		{
			// 아이템 추가
			List<WWWResponse.Shop.Resource_Package> packageList = MainSystem.shop.GetPackage(packageID);

			for (int i = 0; i < this.listItemList.Count; i++)
			{
				// Items are detached before Destroy, which Unity defers to the end of the frame,
				// so they stop being children straight away.
				this.listItemList[i].transform.parent = null;
				UnityEngine.Object.Destroy(this.listItemList[i].gameObject);
			}
			this.listItemList.Clear();

			if (packageList != null)
			{
				for (int i = 0; i < packageList.Count; i++)
				{
					var item = UnityEngine.Object.Instantiate(listPrefab);
					item.transform.parent = this.listPivot;
					item.transform.localScale = Vector3.one;
					item.transform.localPosition = Vector3.zero;
					item.gameObject.SetActive(true);
					item.UpdateUI(packageList[i]);
					// Lets a drag that starts on a row scroll the reward list.
					item.gameObject.AddComponent<UIDragScrollView>().scrollView = this.listScroll;

					this.listItemList.Add(item);
				}

				this.listGrid.Reposition();
				this.listScroll.ResetPosition();
			}
		}


		// 상품 UI의 갱신
		protected override void UpdateProductUI()
		{
			this.listPanel.depth = this.parent.Depth + 1;

			// Only one countdown runs at a time; a refresh stops the previous one before a branch
			// below may start another.
			if (this.updateCooltimeCoroutine != null)
			{
				this.StopCoroutine(this.updateCooltimeCoroutine);
			}

			// Everything is reset to its default state because this method runs again after a
			// level-up reward is taken.
			this.priceToggle.SetActive(true);
			this.cooltimeToggle.SetActive(false);
			this.dailyToggle.SetActive(false);
			this.lvupImgToggle.SetActive(false);
			this.spotTitleToggle.SetActive(false);
			this.revocatToggle.SetActive(false);
			this.myStockToggle.SetActive(false);
			this.infoSummary1Label.gameObject.SetActive(false);
			this.infoSummary2Label.gameObject.SetActive(false);

			// 상품 정보
			for (int i = 0; i < this.infoNameLabel.Length; i++)
			{
				this.infoNameLabel[i].text = this.data.ProductName;
			}

			this.infoDescLabel.text = StringTable.GetGoodsDesc(this.data.TextKey);

			// 총 재고 상품일 경우
			if (this.data.TotalStock > 0)
			{
				this.infoSummary2Label.gameObject.SetActive(true);

				if (this.data.TotalStockCurrent <= 0)
				{
					this.infoSummary2Label.text = StringTable.Get("SHOP_TEXT_ARRIVAL_NONE_STOCK");
				}
				else
				{
					this.infoSummary2Label.text = string.Format(StringTable.Get("SHOP_TEXT_ARRIVAL_TOTAL_STOCK"), this.data.TotalStockCurrent);
				}
			}
			// 그 외 상품일 경우
			else
			{
				this.infoSummary1Label.gameObject.SetActive(true);
				this.infoSummary1Label.text = StringTable.GetGoodsSub(this.data.TextKey);
			}
			
			// 썸네일
			this.textureDownloader.Download(this.productSprite, this.data.GetImageUrl());

			// 데일리 보상
			if (this.data.ProductType == ProductEnum.DailySupply)
			{
				// While the daily term is active, the price and notice are hidden and the
				// countdown runs to the term's expiry.
				bool flag = MainSystem.user.IsTermActivated(this.data);

				this.dailyToggle.SetActive(true);
				this.priceToggle.SetActive(!flag);
				this.noticeToggle.SetActive(!flag);
				this.cooltimeToggle.SetActive(flag);

				this.cooltime1Label.text = StringTable.Get("DAILY_PACKAGE_MSG_ING");

				if (flag == true)
				{
					this.updateCooltimeCoroutine = StartCoroutine(this.UpdateCooltimeAsync(this.cooltime2Label, MainSystem.user.GetTermExpireTime(this.data.ProductId)));
				}
			}
			// 레벨업 보상
			else if (this.data.ProductType == ProductEnum.LevelUpPackage)
			{
				bool flag = MainSystem.user.IsTermActivated(this.data);
				this.lvupImgToggle.SetActive(true);

				List<WWWResponse.Shop.Resource_LvupPackage> lvupList = MainSystem.shop.GetLvupPackage(this.data.ProductValue);

				for (int i = 0; i < this.lvupImgLevelLabel.Length; i++)
				{
					// Labels are filled from the highest level down: with 3 levels and 2 labels,
					// label 0 gets the level at index 2 and label 1 the level at index 1; labels
					// with no level left are blanked.
					int index = (lvupList.Count - 1) - i;

					if (index >= 0 && index < lvupList.Count)
					{
						this.lvupImgLevelLabel[i].text = string.Format(StringTable.Get("LEVEL_2"), lvupList[index].level);
					}
					else
					{
						this.lvupImgLevelLabel[i].text = string.Empty;
					}
				}

				// Price and notice are hidden once the package term is active.
				this.priceToggle.SetActive(!flag);
				this.noticeToggle.SetActive(!flag);
			}
			// 프리뷰가 존재할 경우
			else if (this.data.PreviewTime > 0)
			{
				// Before DisplayStartTime the product is shown as not yet on sale, with a
				// countdown to the start.
				bool flag = TimerManager.currServerTime < this.data.DisplayStartTime;

				this.priceToggle.SetActive(!flag);
				this.noticeToggle.SetActive(!flag);
				this.cooltimeToggle.SetActive(flag);

				this.cooltime1Label.text = StringTable.Get("SHOP_BTN_ARRIVAL_BEFORE_TIME");

				if (flag == true)
				{
					this.updateCooltimeCoroutine = StartCoroutine(this.UpdateCooltimeAsync(this.cooltime2Label, this.data.DisplayStartTime));
				}
			}
			
			this.infoTable.Reposition();

			// 상세 보상
			this.UpdateDetailUI();
			this.UpdateStockUI();
			this.UpdateSpotUI();

			// 환불 버튼
			if (this.data.PriceType == ProductPriceEnum.Money &&
				(DraveLioDK.Language == DraveLio.Language.Japanese || DraveLioDK.Language == DraveLio.Language.Korean))
			{
				if (this.data.ProductType == ProductEnum.DailySupply || this.data.ProductType == ProductEnum.LevelUpPackage)
				{
					this.revocatToggle.SetActive(MainSystem.user.IsTermActivated(this.data) == false);
				}
				else
				{
					revocatToggle.SetActive(true);
				}
			}
		}

		private void UpdateDetailUI()
		{
			// The three views are exclusive: the level-up list comes first, then the text detail
			// when PackageShowText is nonzero, otherwise the reward list.
			bool lvup = data.ProductType == ProductEnum.LevelUpPackage;
			bool detail = data.PackageShowText != 0;

			lvupToggle.SetActive(lvup);
			detailToggle.SetActive(!lvup && detail);
			listToggle.SetActive(!lvup && !detail);

			if (lvup)
			{
				CreateLvupRewardList();
			}
			else if (detail)
			{
				detailLabel.text = StringTable.GetGoodsDesc2(data.TextKey);
			}
			else
			{
				CreateRewardList(data.ProductValue);
			}
		}

		private void UpdateStockUI()
		{
			myStockToggle.SetActive(data.StockType == ProductStockEnum.Limited);
			// Remaining stock is Stock minus BuyCount, e.g. 5 and 2 show 3; the label is set even
			// when its toggle is hidden.
			myStockLabel.text = string.Format(StringTable.Get("SHOP_STOCK_VALUE"), data.Stock - data.BuyCount);
		}

		private void UpdateSpotUI()
		{
			// 1 : 유저 강조 텍스트, 2 : 자사 강조 텍스트
			if (data.SpotCondition == 1 || data.SpotCondition == 2)
			{
				// The title is only turned on here; UpdateProductUI hides it beforehand for every
				// other condition.
				spotTitleToggle.SetActive(true);
				spotTitleLabel.text = StringTable.GetSpotTitle(data.TextKey);
			}
		}

		private void CreateLvupRewardList()
		{
			List<WWWResponse.Shop.Resource_LvupPackage> propertyList = MainSystem.shop.GetLvupPackage(this.data.ProductValue);

			if (propertyList == null)
			{
				return;
			}

			// Loops over the larger of pooled rows and levels, so pooled rows beyond the level
			// count are hidden and missing rows are created; e.g. 5 pooled rows and 3 levels hide
			// rows 3 and 4.
			int count = Mathf.Max(this.lvupItemList.Count, propertyList.Count);

			var lvupUser = MainSystem.shop.GetLvupPackageUser(this.data.ProductId);
			var purchased = MainSystem.user.IsTermActivated(this.data);

			for (int i = 0; i < count; i++)
			{
				if (i >= propertyList.Count)
				{
					this.lvupItemList[i].gameObject.SetActive(false);
					continue;
				}

				WWWResponse.Shop.Resource_LvupPackage property = propertyList[i];
				EventPopupLevelUpItem item = null;

				if (i < this.lvupItemList.Count)
				{
					item = this.lvupItemList[i];
				}
				else
				{
					item = ResourceManager.Instantiate(lvupPrefab);
					// Only newly created rows subscribe, so reused rows keep a single handler.
					item.OnTakeEvent += OnLvupTakeClick;

					this.lvupItemList.Add(item);
				}

				item.gameObject.SetActive(true);
				item.transform.parent = lvupParent;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector3.zero;
				item.UpdateUI(purchased, lvupUser, property);
			}

			// Sibling order is set once per popup from the first refresh: not-deactivated rows
			// first, then by level; later refreshes keep that order.
			if (isLvupSorted == false)
			{
				List<EventPopupLevelUpItem> resultList = new List<EventPopupLevelUpItem>(lvupItemList);
				resultList.Sort(EventPopupLevelUpItem.Compare);

				for (int i = 0; i < resultList.Count; i++)
				{
					resultList[i].transform.SetSiblingIndex(i);
				}

				isLvupSorted = true;
			}

			this.lvupGrid.Reposition();
		}


		/// <summary>
		/// Called after a successful response or an already-taken error from the reward request.
		/// </summary>
		private void TakeLvupPackageReward(EventPopupLevelUpItem _item)
		{
			var lvupUser = MainSystem.shop.GetLvupPackageUser(this.data.ProductId);

			if (lvupUser != null)
			{
				// Records the level as taken in the local user data before the refresh below.
				lvupUser.Take(_item.Level);
			}

			// While rewards remain, the popup redraws in place. Once all are taken, it closes,
			// refreshes the shop list and passes OpenCurrentLvupPackagePopup as both alert
			// callbacks, which opens the current level-up package of the same faction.
			if (!MainSystem.shop.IsLvupPackageComplete(this.data))
			{
				this.UpdateProductUI();
			}
			else
			{
				Close();

				Shop shop = MainSystem.ui.Get<Shop>();
				if (shop != null)
				{
					shop.UpdateListUI(false, false);
				}

				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "LVUP_PACKAGE_REWARD_COMPLETE_ALL", true, this.OpenCurrentLvupPackagePopup, this.OpenCurrentLvupPackagePopup);
			}

			// Runs on both paths so the shop news alarm reflects the reward.
			MainSystem.alarm.CheckShopNews();
		}

		private void OpenCurrentLvupPackagePopup()
		{
			var factionId = MainSystem.shop.GetLvupPackageFactionId(this.data.ProductValue);
			var productData = MainSystem.shop.GetCurrentLvupPackage(factionId);

			if (productData != null)
			{
				var popup = MainSystem.ui.main.Popup.CreatePopup<EventPopup>();
				popup.UpdateUI(productData);
			}
		}

		protected override void ShowPurchaseCompleteEffect()
		{
			// Package rewards float a copy of each reward row using the DailySupply effect type;
			// daily supply floats a copy of the thumbnail; other types show no effect.
			if (this.data.ProductType == ProductEnum.Package)
			{
				for (int i = 0; i < this.listItemList.Count; i++)
				{
					MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.DailySupply, Util.ToFloating<EventPopupItem>(Util.ToCopy<EventPopupItem>(this.listItemList[i])));
				}
			}
			else if (this.data.ProductType == ProductEnum.DailySupply)
			{
				MainSystem.ui.main.Menu.ShowRewardEffect(this.data.ProductType, Util.ToFloating<UITexture>(Util.ToCopy<UITexture>(this.productSprite)));
			}
		}



		//====================================================================================================
		// 이벤트
		//==========================================================================================

		private void OnLvupTakeClick(EventPopupLevelUpItem _item)
		{
			// Checked locally before any request: the package term must be active and the faction
			// level reached.
			if (MainSystem.user.IsTermActivated(this.data) == false)
			{
				MainSystem.ui.main.Popup.CreateToast("LVUP_PACKAGE_REWARD_MSG_FAIL_2");
				return;
			}

			if (_item.IsLevelPassed == false)
			{
				MainSystem.ui.main.Popup.CreateToast("LVUP_PACKAGE_REWARD_MSG_FAIL_3");
				return;
			}

			WWWHelper.LevelUpPackageReward(this.data.ProductId, this.data.ProductValue, _item.Level, delegate(WWWResponse.LevelUpPackageReward _response)
			{
				// Returns true when the response is handled here; any other response returns
				// false.
				if (WWWError.IsSuccess(_response) == true)
				{
					// 로그용으로 이전 금액 백업
					long beforeCash = MainSystem.user.Cash;
					
					// 리소스 반영
					MainSystem.user.ApplyResource(_response);
					
					// VIP 캐쉬 획득 로그
					NMLogSender.LvupPackageReward(this.data.ProductValue, _item.Level, beforeCash, MainSystem.user.Cash);

					MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("INBOX_MSG_GET_CASH"), StringTable.GetNumber("N0", _response.RewardCash));
					_item.ShowRewardEffect();
					this.TakeLvupPackageReward(_item);
					return true;
				}
				else if (WWWError.IsError(_response, 42) == true)	// REWARD_ALREADY_TAKE
				{
					MainSystem.ui.main.Popup.CreateToast("LVUP_PACKAGE_REWARD_MSG_FAIL");
					// Local state is still updated so the row matches the server after an
					// already-taken error.
					this.TakeLvupPackageReward(_item);
					return true;
				}

				return false;
			});
		}

		public void OnRevocatClick()
		{
			RevocatPopup.Show();
		}

		// 미판매 상태
		private IEnumerator UpdateCooltimeAsync(UILabel _label, LeftTimer _timer)
		{
			// The label is drawn at least once even if the timer has already finished, and the
			// popup closes when the countdown ends.
			do
			{
				_label.text = _timer.LeftTimeText;

				yield return null;
			}
			while (_timer.IsComplete == false);

			this.Close();
		}
	}
}
