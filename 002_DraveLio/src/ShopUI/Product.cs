/*
 * Shop product cards for an NGUI/Unity shop screen, all drawn from the `curData` held by
 * `BaseProduct`. `ProductCard` calls `Clear` first to reset every toggle and stop any running
 * countdown. It then draws a series of sections in order: image, price, one type-specific state,
 * icons, personal card, token drop, text, badge, spot title, decoration and background. Countdown
 * coroutines write their label once per frame and call `UpdateUI` when they finish, so the card
 * redraws itself into its next state. `ProductExtendCard` does the same for stepped extend-card
 * goods, with a wait stage when the user's step is 0. `ProductDetailPopup` only puts a text into a
 * label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace ShopUI
{

	public class ProductCard : BaseProduct
	{
		[SerializeField]
		GameObject		tokenIcon;
		[SerializeField]
		UILabel			tokenText;
		[SerializeField]
		UISprite		tokenImg;

		[SerializeField]
		private GameObject badgeToggle;
		[SerializeField]
		private UILabel badgeLabel;

		[SerializeField]
		GameObject		myStockToggle;
		[SerializeField]
		UILabel			myStockLabel;
		
		[SerializeField]
		UILabel			infoNameLabel;
		[SerializeField]
		UILabel			infoExplain1Label;
		[SerializeField]
		UILabel			infoExplain2Label;
		[SerializeField]
		GameObject		infoExplainBonusToggle;
		[SerializeField]
		UILabel			infoExplainBonusLabel;
		[SerializeField]
		UITable			infoTable;

		[SerializeField]
		UITable			timeTable;

		[SerializeField]
		UILabel			cardCountLabel = null;

		[SerializeField]
		CardProductDefaultBody		ProductIcon_Default = null;

		[SerializeField]
		SpecificProbCorrectionUI	Product_SpecialProb = null;

		[SerializeField]
		UITexture	ProductIcon_Event = null;
		[SerializeField]
		TextureDownloader	textureDownloader = null;

		[SerializeField]
		GameObject		normalButtonToggle = null;
		[SerializeField]
		UILabel			normalButtonLabel = null;

		[SerializeField]
		GameObject		cooltimeToggle = null;
		[SerializeField]
		UILabel			cooltime1Label = null;
		[SerializeField]
		[FormerlySerializedAs( "cooltimeLabel" )]
		UILabel			cooltime2Label = null;

		[SerializeField]
		GameObject		activateToggle = null;
		[SerializeField]
		UISprite		activateSprite = null;
		[SerializeField]
		[ColorUsageAttribute( true, true )]
		private Color	activatePremiumBoosterColor;
		[SerializeField]
		[ColorUsageAttribute( true, true )]
		private Color	activateSupplyColor;
		[SerializeField]
		[ColorUsageAttribute( true, true )]
		private Color	activateLvupColor;

		[SerializeField]
		GameObject		dailyToggle = null;
		[SerializeField]
		GameObject		lvupImgToggle = null;
		[SerializeField]
		UILabel[]		lvupImgLevelLabel = null;
		[SerializeField]
		GameObject		lvupCooltimeToggle = null;

		[SerializeField]
		GameObject		spotTitleToggle = null;
		[SerializeField]
		UILabel			spotTitleLabel = null;

		[SerializeField]
		GameObject		personalToggle = null;
		[SerializeField]
		Transform		personalCardPivot = null;
		[SerializeField]
		UILabel			personalExplain = null;
		[SerializeField]
		UILabel			personalCardName = null;
		/// <summary>
		/// Not serialized; holds the card icon most recently instantiated by `UpdatePersonalCard`.
		/// </summary>
		CardItem		personalCardIcon = null;
		[SerializeField]
		PackImgSetting		personalCardPackIcon = null;

		[SerializeField]
		ProductCard_TierInfo	_tierInfo = null;

		[SerializeField]
		private Transform openEffectParent = null;

		//애님폰 대응
		[SerializeField]
		private GameObject cardToggle = null;
		[SerializeField]
		private GameObject[] arrBackground = null;
		
		public bool isFocusScroll;
		
		/// <summary>
		/// Picks the component that shows the product image: the card item for a `Card` product
		/// with no image URL, the default body for other types without a URL, and the downloaded
		/// event texture whenever a URL is set.
		/// </summary>
		public MonoBehaviour Prefab
		{
			get
			{
				if (string.IsNullOrEmpty(curData.GetImageUrl()) == true)
				{
					switch (curData.ProductType)
					{
					case ProductEnum.Card:
						return this.cardItem;
					default:
						return ProductIcon_Default;
					}
				}
	
				return ProductIcon_Event;
			}
		}

		/// <summary>
		/// Handle of whichever countdown was started last; each new start overwrites it, and
		/// `Clear` stops it.
		/// </summary>
		Coroutine updateCooltimeCoroutine = null;

		/// <summary>
		/// Returns null unless a token event is ongoing and the product is a `Pack`. Otherwise the
		/// drop data is looked up by the current event's coin id and the product's `ProductValue`.
		/// </summary>
		TokenEventDropData GetTokenDropData()
		{
			var IsTokenEvent = MainSystem.user.GameEvent.Token.IsOngoing();
			if (IsTokenEvent == false)
				return null;

			if (curData.ProductType != ProductEnum.Pack)
				return null;

			return GameBridge.GetTokenEventDropData(MainSystem.user.GameEvent.Token.CurrentEvent.CoinId, curData.ProductValue);
		}

		void Awake()
		{
			// `UpdateBadgeUI` ignores its int argument; it takes one only to match the
			// `Action<int>` signature the alarm expects.
			MainSystem.alarm.AddEvent(ALARM_CATEGORY.Shop, new Action<int>(UpdateBadgeUI));
		}

		/// <summary>
		/// Removes spawned open effects and hides their parent, so a card that is re-enabled starts
		/// without leftover effects.
		/// </summary>
		public void OnDisable()
		{
			if( null != openEffectParent )
			{
				NGUITools.DestroyChildren( openEffectParent );
				openEffectParent.gameObject.SetActive( false );
			}
		}
		
		/// <summary>
		/// Resets to a neutral state: buy button shown, its label hidden, card shown, and every
		/// optional overlay hidden behind a null check. `normalButtonToggle`, `normalButtonLabel`
		/// and `arrBackground` are used unchecked, so they must be assigned.
		/// </summary>
		protected override void Clear()
		{
			normalButtonToggle.SetActive( true );
			normalButtonLabel.gameObject.SetActive( false );

			if( null != cardToggle )
			{
				cardToggle.SetActive( true );
			}

			if( null != _tierInfo )
			{
				_tierInfo.gameObject.SetActive( false );
			}

			if (cooltimeToggle != null)
				cooltimeToggle.SetActive(false);

			if (activateToggle != null)
				activateToggle.SetActive(false);

			if (dailyToggle != null)
				dailyToggle.SetActive(false);

			if (lvupImgToggle != null)
				lvupImgToggle.SetActive(false);

			if (lvupCooltimeToggle != null)
				lvupCooltimeToggle.SetActive(false);

			if (spotTitleToggle != null)
				spotTitleToggle.SetActive(false);

			if (cardCountLabel != null)
				cardCountLabel.gameObject.SetActive(false);

			if (Product_SpecialProb != null)
				Product_SpecialProb.gameObject.SetActive(false);

			if (infoExplain1Label != null)
				infoExplain1Label.gameObject.SetActive(false);
			if (infoExplain2Label != null)
				infoExplain2Label.gameObject.SetActive(false);
			if (infoExplainBonusToggle != null)
				infoExplainBonusToggle.SetActive(false);

			if (tokenIcon != null)
				tokenIcon.SetActive(false);
			
			// 배지 토글 끄기
			if(badgeToggle != null)
				badgeToggle.SetActive(false);
			

			// `ShowBackground` turns the one matching background back on later.
			for (int i = 0; i < arrBackground.Length; i++)
			{
				arrBackground[i].SetActive(false);
			}

			base.Clear();

			// Stopping the old countdown keeps it from writing labels or calling `UpdateUI` after
			// the card has been redrawn for other data.
			if (updateCooltimeCoroutine != null)
				StopCoroutine(updateCooltimeCoroutine);
		}

		/// <summary>
		/// Draws a smaller set of sections for token-event products: no type-specific state, token
		/// drop, badge, spot title, decoration or background.
		/// </summary>
		public override void UpdateTokenEventUI()
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null, so
			// this returns early when called on a card that no longer exists.
			if (this == null)
				return;

			var tokenEvent = this.curData as TokenEventProductData;
			if (tokenEvent == null)
				return;

			Clear();

			UpdateImageUI();
			UpdatePriceUI(tokenEvent);
			UpdateIconUI(curData);

			UpdatePersonalCard();
			UpdateExplainUI();
		}

		/// <summary>
		/// A card product whose slot is not open shows tier info instead of its content. If that
		/// slot matches the pending `UnlockCardTabSlot`, the pending value is consumed by setting
		/// it to -1, and `isFocusScroll` is set so the unlock animation plays once. When the
		/// animation finishes it clears the flag and draws the slot. If `cardToggle` or `_tierInfo`
		/// is missing, drawing falls through to `UpdateSlotUI`.
		/// </summary>
		public override void UpdateUI()
		{
			if (this == null)
				return;

			var card = this.curData as CardProductData;

			// 슬롯 미오픈일 때
			if (card != null && ShopData.CheckOpenSlot(card.SlotNo) == false)
			{
				if (card.SlotNo == MainSystem.user.Delayed.UnlockCardTabSlot)
				{
					MainSystem.user.Delayed.UnlockCardTabSlot = -1;
					isFocusScroll = true;
				}

				if (null != cardToggle
					&& null != _tierInfo)
				{
					cardToggle.SetActive(false);
					_tierInfo.UpdateUI(card.SlotNo);

					if( true == isFocusScroll )
					{
						_tierInfo.OpenEvent(()=> 
						{
							this.isFocusScroll = false;
							this.UpdateSlotUI();
						} );
					}
					return;
				}
			}

			// 슬롯 오픈시
			UpdateSlotUI();
		}

		/// <summary>
		/// Draws nothing unless the data is `LocalProductData`. Only the first matching
		/// type-specific branch runs; preview is the fallback when `PreviewTime` &gt; 0.
		/// `UpdatePersonalCard` must come after `UpdateImageUI` because it hides the default icon
		/// that the image step may have shown.
		/// </summary>
		void UpdateSlotUI()
		{
			LocalProductData localData = this.curData as LocalProductData;
			if (localData == null)
				return;

			Clear();

			UpdateImageUI();
			UpdatePriceUI(localData);

			if (this.curData.ProductType == ProductEnum.DailySupply)
				UpdateDailySupplyUI();
			else if (this.curData.ProductType == ProductEnum.LevelUpPackage)
				UpdateLvupPackageUI();
			else if (this.curData.ProductType == ProductEnum.PremiumBoosterDisplay)
				UpdatePremiumBoosterDisplayUI();
			else if (this.curData.PreviewTime > 0)
				UpdatePreviewUI();

			UpdateIconUI(curData);

			UpdatePersonalCard();
			UpdateTokenDropUI();

			UpdateExplainUI();

			UpdateBadgeUI(0);
			UpdateSpotUI();

			UpdateDecoUI(localData);

			ShowBackground(this.curData.ProductType);

			this.gameObject.SetActive(true);
		}

		/// <summary>
		/// Array slot 0 is the Gold background and slot 1 the Cash background. Lengths are checked,
		/// so a shorter array simply shows nothing for that type.
		/// </summary>
		void ShowBackground(ProductEnum type)
		{
			for (int i = 0; i < arrBackground.Length; i++)
			{
				arrBackground[i].SetActive(false);
			}

			// 골드, 캐쉬는 배경 세팅
			switch (type)
			{
			case ProductEnum.Gold:
				if (arrBackground.Length > 0)
					arrBackground[0].SetActive(true);
				break;
			case ProductEnum.Cash:
				if (arrBackground.Length > 1)
					arrBackground[1].SetActive(true);
				break;
			}
		}
		
		/// <summary>
		/// With no URL, both `Card` and `ExtendCard` show the card item, greyed out when out of
		/// stock, with a count label; for example a `ProductCount` of 3 reads "X3". Other types
		/// show either the special-probability view or the default body. With a URL, both local
		/// views are hidden and the texture is downloaded into the event texture.
		/// </summary>
		void UpdateImageUI()
		{
			if (string.IsNullOrEmpty(curData.GetImageUrl()) == true)
			{
				bool isCard = (curData.ProductType == ProductEnum.Card || curData.ProductType == ProductEnum.ExtendCard);
				this.ProductIcon_Default.gameObject.SetActive(isCard == false);
				this.cardParent.gameObject.SetActive(isCard == true);

				this.textureDownloader.gameObject.SetActive(false);

				if (isCard == true)
				{
					UpdateCardUI(this.curData);

					this.cardItem.UpdateGrayUI(this.curData.IsOutOfStock, true);

					if (null != this.cardCountLabel)
					{
						this.cardCountLabel.text = String.Format("X{0}", this.curData.ProductCount);
						this.cardCountLabel.gameObject.SetActive(true);
					}
				}
				else
				{
					// 카드OF카드팩의 스페셜 확률 이미지
					if ( this.curData.IsProbCorrectionItem() == true && Product_SpecialProb != null)
					{
						this.ProductIcon_Default.gameObject.SetActive(false);
						this.Product_SpecialProb.gameObject.SetActive(true);
						this.Product_SpecialProb.UpdateUI(this.curData);
					}
					else
						this.ProductIcon_Default.UpdateUI(this.curData);
				}
				return;
			}

			this.cardParent.gameObject.SetActive(false);
			this.ProductIcon_Default.gameObject.SetActive(false);

			this.textureDownloader.gameObject.SetActive(true);
			this.textureDownloader.Download(this.ProductIcon_Event, curData.GetImageUrl());
		}

		/// <summary>
		/// An active term hides the buy button and shows the in-progress message, the activate
		/// overlay in the supply colour, and a countdown to the term's expiry. An inactive term
		/// leaves the buy button visible. The daily mark shows in both cases.
		/// </summary>
		void UpdateDailySupplyUI()
		{
			bool isActivate = MainSystem.user.IsTermActivated(curData);
			dailyToggle.SetActive(true);
			normalButtonToggle.SetActive(!isActivate);
			cooltimeToggle.SetActive(isActivate);
			cooltime1Label.text = StringTable.Get("DAILY_PACKAGE_MSG_ING");
			activateToggle.SetActive(isActivate);
			activateSprite.color = activateSupplyColor;

			if (isActivate == true)
			{
				LeftTimer nextShowTime = MainSystem.user.GetTermExpireTime(curData.ProductId);
				updateCooltimeCoroutine = StartCoroutine(UpdateCooltimeAsync(nextShowTime));
			}
		}

		/// <summary>
		/// Labels are filled from the end of the package list: label i shows entry Count-1-i. With
		/// 5 entries and 3 labels, the labels show entries 4, 3 and 2. With 2 entries, the third
		/// label is left empty.
		/// </summary>
		void UpdateLvupPackageUI()
		{
			lvupImgToggle.SetActive(true);
			List<WWWResponse.Shop.Resource_LvupPackage> lvupPackage = MainSystem.shop.GetLvupPackage(curData.ProductValue);

			for (int i = 0; i < lvupImgLevelLabel.Length; i++)
			{
				int index = lvupPackage.Count - 1 - i;

				if (index >= 0 && index < lvupPackage.Count)
					lvupImgLevelLabel[i].text = String.Format(StringTable.Get("LEVEL_2"), lvupPackage[index].level);
				else
					lvupImgLevelLabel[i].text = String.Empty;
			}

			// No countdown coroutine runs here; an active term shows the level-up cooldown toggle
			// and the activate overlay in the level-up colour.
			bool isActivate = MainSystem.user.IsTermActivated(curData);
			normalButtonToggle.SetActive(!isActivate);
			lvupCooltimeToggle.SetActive(isActivate);
			activateToggle.SetActive(isActivate);
			activateSprite.color = activateLvupColor;
		}

		/// <summary>
		/// The buy toggle is always hidden for this type. When the booster term is inactive, the
		/// group button label is shown instead; when it is active, a countdown runs on the term
		/// timer.
		/// </summary>
		void UpdatePremiumBoosterDisplayUI()
		{
			normalButtonToggle.SetActive(false);

			bool isActivate = MainSystem.user.IsTermActivated(1);
			cooltimeToggle.SetActive(isActivate);
			cooltime1Label.text = StringTable.Get("DAILY_PACKAGE_MSG_ING");
			activateToggle.SetActive(isActivate);
			activateSprite.color = activatePremiumBoosterColor;

			normalButtonLabel.gameObject.SetActive(!isActivate);
			normalButtonLabel.text = StringTable.Get("GOODS_GROUP_BTN");

			if (isActivate == true)
			{
				LeftTimer termTimer = MainSystem.user.GetTermExpireTime(1);
				updateCooltimeCoroutine = StartCoroutine(UpdatePremiumBoosterCooltimeAsync(termTimer));
			}
		}

		/// <summary>
		/// Compares server time with `DisplayStartTime`. Before that moment the buy button is
		/// swapped for an arrival countdown; the `Int64` start time is accepted where a `LeftTimer`
		/// parameter is declared.
		/// </summary>
		void UpdatePreviewUI()
		{
			Int64 nowTime = TimerManager.currServerTime;
			bool isPreview = nowTime < curData.DisplayStartTime;

			normalButtonToggle.SetActive(!isPreview);

			cooltimeToggle.SetActive(isPreview);
			cooltime1Label.text = StringTable.Get("SHOP_BTN_ARRIVAL_BEFORE_TIME");
			if (isPreview == true)
			{
				updateCooltimeCoroutine = StartCoroutine(UpdateCooltimeAsync(curData.DisplayStartTime));
			}
		}

		/// <summary>
		/// Only applies to `Pack` products flagged as personal-card items whose pack can be found.
		/// A `CardItem` is created under the pivot with position and scale reset, and every
		/// `BoxCollider2D` under the pivot is disabled so the preview card takes no touches. The
		/// first entry of `PersonalCard` supplies the icon and name, and the pack's minimum amount
		/// fills the explanation.
		/// </summary>
		void UpdatePersonalCard()
		{
			if (personalToggle != null)
				personalToggle.SetActive(false);

			if (curData.ProductType != ProductEnum.Pack)
				return;

			var packProductData = this.curData as LocalProductData;
			if (packProductData == null || !packProductData.IsPersonalCardItem())
				return;

			var pack = GameBridge.GetPack(packProductData.ProductValue, true);
			if (pack != null)
			{
				ProductIcon_Default.gameObject.SetActive(false);

				personalToggle.SetActive(true);

				personalCardIcon = ResourceManager.Instantiate<CardItem>(cardPrefab);
				personalCardIcon.transform.parent = personalCardPivot;
				personalCardIcon.transform.localPosition = Vector3.zero;
				personalCardIcon.transform.localScale = Vector3.one;

				var colliderList = personalCardPivot.GetComponentsInChildren<BoxCollider2D>();
				foreach (var item in colliderList)
					item.enabled = false;

				this.personalCardIcon.UpdateUI(packProductData.PersonalCard[0], 0, CardInfoEnum.NONE);
				personalCardName.text = StringTable.GetCardName(packProductData.PersonalCard[0]);

				int baseValue = GameBridge.GetPersonalCardMinAmount(pack.PACK_ID);
				personalExplain.text = string.Format(StringTable.Get("SHOP_CARDPACK_PERSONALIZE_AMOUNT"), baseValue);

				personalCardPackIcon.gameObject.SetActive(true);
				personalCardPackIcon.Set(pack.RESOURCE, pack.EFFECT);
			}
		}

		/// <summary>
		/// Only switches the token row on; `Clear` has already hidden it for products without drop
		/// data.
		/// </summary>
		void UpdateTokenDropUI()
		{
			var dropData = GetTokenDropData();
			if (dropData != null)
			{
				tokenIcon.SetActive(true);
				tokenText.text = dropData.Explain;
				tokenImg.spriteName = MainSystem.user.GameEvent.Token.CurrentEvent.GetEventTokenSprite_A;
			}
		}

		/// <summary>
		/// The bonus row appears only when the goods resource has `goods_bonus_count` &gt; 0. A
		/// positive `TotalStock` shows either the sold-out text or the remaining total. Otherwise
		/// the sub-text is shown, hidden when it is empty.
		/// </summary>
		void UpdateExplainUI()
		{
			// set bonus
			WWWResponse.Shop.Resource_ShopGoods goods = MainSystem.shop.GetResource(curData.ProductId);
			if (goods != null)
			{
				int bonusValue = goods.goods_bonus_count;
				string productName = StringTable.GetProductName(curData.ProductType, 0);
				if (infoExplainBonusToggle != null)
					infoExplainBonusToggle.SetActive(bonusValue > 0);
				if (infoExplainBonusLabel != null)
					infoExplainBonusLabel.text = string.Format(StringTable.Get("SHOP_TEXT_GOODS_BONUS_COUNT"), productName, bonusValue.ToString());
			}

			infoNameLabel.text = StringTable.Get(this.curData.ProductName);
			if (curData.TotalStock > 0)
			{
				infoExplain2Label.gameObject.SetActive(true);

				// 전량매진
				if (curData.TotalStockCurrent <= 0)
					infoExplain2Label.text = StringTable.Get("SHOP_TEXT_ARRIVAL_NONE_STOCK");
				// 잔여 횟수 표시
				else
					infoExplain2Label.text = string.Format(StringTable.Get("SHOP_TEXT_ARRIVAL_TOTAL_STOCK"), curData.TotalStockCurrent);
			}
			else
			{
				string explain = StringTable.GetGoodsSub(this.curData.TextKey);
				infoExplain1Label.gameObject.SetActive(!string.IsNullOrEmpty(explain));
				infoExplain1Label.text = explain;
			}

			// Personal stock left is `Stock - BuyCount`; for example a stock of 5 with 2 bought
			// shows 3.
			myStockToggle.SetActive(curData.StockType == ProductStockEnum.Limited);
			myStockLabel.text = String.Format(StringTable.Get("SHOP_STOCK_VALUE"), curData.Stock - curData.BuyCount);

			// Tables are repositioned after the labels change so the layout follows the new text
			// sizes and visibility.
			if (this.infoTable != null)
				this.infoTable.Reposition();
			if (this.timeTable != null)
				this.timeTable.Reposition();

			// Limited products get a remaining-time countdown toward `DisplayEndTime`.
			this.remainTimeText.gameObject.SetActive(curData.IsLimited);
			if (curData.IsLimited == true)
			{
				Int64 remainTime = this.curData.DisplayEndTime;
				this.updateRemainTimeCoroutine = StartCoroutine(UpdateRemainTimeAsync(remainTime));
			}
		}

		/// <summary>
		/// The spot title shows only for `SpotCondition` values 1 and 2; `Clear` hid it for the
		/// rest.
		/// </summary>
		void UpdateSpotUI()
		{
			if (curData.SpotCondition == 1 || curData.SpotCondition == 2)
			{
				spotTitleToggle.SetActive(true);
				spotTitleLabel.text = StringTable.GetSpotTitle(curData.TextKey);
			}
		}

		/// <summary>
		/// The count is 1 only for a `LevelUpPackage` with a reward available, otherwise 0. The
		/// label caps at "99+" for 100 or more. `badgeToggle` and `badgeLabel` are used unchecked
		/// here.
		/// </summary>
		void UpdateBadgeUI(int _arg0 = 0)
		{
			if (curData != null)
			{
				int badgeCount = 0;

				if (curData.ProductType == ProductEnum.LevelUpPackage)
					badgeCount = MainSystem.shop.IsLvupPackageRewardAvailable(curData) == true ? 1 : 0;

				badgeToggle.SetActive(badgeCount > 0);
				badgeLabel.text = badgeCount < 100 ? badgeCount.ToString() : "99+";
			}
		}

		void OnDestroy()
		{
			MainSystem.alarm.RemoveEvent(ALARM_CATEGORY.Shop, new Action<int>(UpdateBadgeUI));
		}


		#region EventHandler

		internal bool IsSeasonSelector => this.curData is ProductData d && d.IsSeasonSelector;


		/// <summary>
		/// Stock checks depend on the data kind. Local and token products are blocked when out of
		/// stock unless `IsEachBuy` is set. A token product is also refused when the event has
		/// ended or its coin id differs from the current event; OK on that popup backs out of an
		/// `EventTokenShop` if one is open. Every other kind is checked only on `IsOutOfStock`.
		/// </summary>
		public override void OnBuyClick()
		{
			// 품절 체크
			if (this.curData is LocalProductData)
			{
				var localData = this.curData as LocalProductData;
				if (localData.IsEachBuy == false && localData.IsOutOfStock == true)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_STOCK_FAIL");
					return;
				}
			}
			else if (this.curData is TokenEventProductData)
			{
				var tokenEvent = this.curData as TokenEventProductData;
				if (MainSystem.user.GameEvent.Token.IsOngoing() == false
					|| tokenEvent.CoinId != MainSystem.user.GameEvent.Token.CurrentEvent.CoinId)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_END_POP", true, () =>
					{
						var shop = MainSystem.ui.current as EventTokenShop;
						if (shop != null)
							shop.OnClickBackBtn();
					});
					return;
				}
				// 품절 체크
				else if (tokenEvent.IsEachBuy == false && tokenEvent.IsOutOfStock == true)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_STOCK_FAIL");
					return;
				}
			}
			else if (this.curData.IsOutOfStock == true)
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_STOCK_FAIL");
				return;
			}

			// A season selector opens a card picker, then a confirmation priced for one purchase.
			// The confirm callback buys only if this card still exists, still shows the same data,
			// and `SelectSeasonCard` accepts the chosen card.
			ProductData selector = this.curData as ProductData;
			if (selector != null && selector.IsSeasonSelector)
			{
				var missionButton = MainSystem.ui.main.Popup.CreatePopup<MissionSelectCardPack>();
				missionButton.UpdateUI(selector.PersonalCard, selector.ProductCount);
				missionButton.UpdateTitleUI(selector.ProductName);
				missionButton.UpdateDescUI("CHOICE_CARD_MSG");
				missionButton.OnReceiveClickEvent = (MissionSelectCardItem selected) =>
				{
					CardInfoPopup.Show(selected.currentCardID, CardInfoEnum.SELECT_CARD_KNOWN).UpdateSeasonCardConfirmationUI(selector.ProductCount, selector.GetTotalPrice(1), (cardId) =>
					{
						if (this == null || this.curData != selector || !selector.SelectSeasonCard(cardId))
							return;
						missionButton.Close();
						base.OnBuyClick();
					});
				};
			}
			else
			{
				base.OnBuyClick();
			}
		}
		
		public void OnUnlockItemClick()
		{
			MainSystem.ui.main.Popup.CreateToast("CARD_SHOP_NOTICE_TIER_LIMIT");
		}

		#endregion

		/// <summary>
		/// The do-while writes the label at least once even for a timer that is already complete.
		/// Once the timer completes, `UpdateUI` redraws the card out of its cooldown state.
		/// </summary>
		IEnumerator UpdateCooltimeAsync(LeftTimer _timer)
		{
			do
			{
				cooltime2Label.text = _timer.LeftTimeText;
				yield return null;
			} while (_timer.IsComplete == false);

			UpdateUI();
		}

		/// <summary>
		/// Runs only while the time left is at least `PREMIUM_EXTEND_ALERT` × 3600. For example, a
		/// setting of 24 gives a threshold of 86400; once the time left drops below that, the card
		/// redraws.
		/// </summary>
		IEnumerator UpdatePremiumBoosterCooltimeAsync(LeftTimer _timer)
		{
			do
			{
				cooltime2Label.text = _timer.LeftTimeText;
				yield return null;
			} while (_timer.LeftTime >= GameBridge.Setting.PREMIUM_EXTEND_ALERT * 3600);   // MCT에 설정된 시간 동안만

			UpdateUI();
		}
	}

	public class ProductDetailPopup : BasePopup
	{
		[SerializeField]
		private UILabel detailLabel;
		
		public void UpdateUI(string _text)
		{
			detailLabel.text = _text;
		}
	}

	/// <summary>
	/// Card product sold in steps, drawn from the user's step data for this goods id rather than
	/// from `curData` alone.
	/// </summary>
	public class ProductExtendCard : BaseProduct
	{
		[SerializeField]
		UILabel			infoStepLabel;
		[SerializeField]
		UILabel			infoNameLabel;
		[SerializeField]
		UILabel			infoExplainLabel;

		[SerializeField]
		UITable			infoTable;
		
		[SerializeField]
		GameObject[]	infoDarkToggle;
		[SerializeField]
		GameObject[]	infoLightToggle;
		
		[SerializeField]
		UILabel			cardCountLabel;

		[SerializeField]
		GameObject		cardEffectToggle;

		[SerializeField]
		GameObject		defaultToggle;
		[SerializeField]
		GameObject		cooltimeToggle;
		[SerializeField]
		UILabel			cooltimeExplainLabel;
		[SerializeField]
		UILabel			cooltimeTimeLabel;

		/// <summary>
		/// Refreshed on every `UpdateUI`; while it is null, nothing is drawn and buying does
		/// nothing.
		/// </summary>
		ExtendCardUserData	currentStepData;

		private Coroutine updateCooltimeCoroutine = null;

		protected override void Clear()
		{
			if (updateCooltimeCoroutine != null)
				StopCoroutine(updateCooltimeCoroutine);

			base.Clear();
		}

		/// <summary>
		/// Draws nothing for token events.
		/// </summary>
		public override void UpdateTokenEventUI()
		{
		}

		/// <summary>
		/// Draws only when the data is `ProductData` and step data exists. The cast to
		/// `LocalProductData` throws if the data is a `ProductData` of another kind.
		/// </summary>
		public override void UpdateUI()
		{
			currentStepData = MainSystem.shop.GetExtendCardUserByGoodsId(curData.ProductId);
			ProductData productData = this.curData as ProductData;

			if (productData != null && currentStepData != null)
			{
				Clear();

				UpdatePriceUI((LocalProductData)productData);
				UpdateDecoUI(productData);

				UpdateExtendCardUI();
			}
		}

		private void UpdateExtendCardUI()
		{
			// Step 0 is the waiting stage: a countdown replaces the default view and the card
			// effect.
			bool isWaitStage = (currentStepData.Step == 0);

			defaultToggle.SetActive(!isWaitStage);
			cooltimeToggle.SetActive(isWaitStage);
			
			// Dark and light decorations follow the step data's `FactionId`; for any other value
			// both sets stay hidden.
			for(int i=0; i<infoDarkToggle.Length; i++)
			{
				infoDarkToggle[i].SetActive(currentStepData.FactionId == TeamType.Dark.ToInt());
			}
			for (int i = 0; i < infoLightToggle.Length; i++)
			{
				infoLightToggle[i].SetActive(currentStepData.FactionId == TeamType.Light.ToInt());
			}
			
			cardEffectToggle.SetActive(!isWaitStage);

			if (isWaitStage)
			{
				// While waiting, the card shown is the next goods for this faction and chart,
				// wrapped in a new `LocalProductData`. If that resource is missing, the card, info
				// and icon keep their previous content.
				int nextGoodsId = MainSystem.shop.FindNextExtendCardGoodsId(currentStepData.FactionId, currentStepData.ChartId);
				WWWResponse.Shop.Resource_ShopGoods resource = MainSystem.shop.GetResource(nextGoodsId);

				if(resource != null)
				{
					LocalProductData localData = new LocalProductData(nextGoodsId, resource);

					UpdateCardUI(localData);
					UpdateInfoUI(localData);
					UpdateIconUI(localData);
				}

				infoStepLabel.text = StringTable.Get("EXTEND_CARD_NEW_CARD");
				infoExplainLabel.text = StringTable.Get("EXTEND_CARD_WAIT_EXPLAIN_TEXT");

				cooltimeExplainLabel.text = StringTable.Get("EXTEND_CARD_WAIT");
				updateCooltimeCoroutine = StartCoroutine(UpdateCooltimeAsync(currentStepData.ExpireTime));
			}
			else
			{
				infoStepLabel.text = string.Format(StringTable.Get("EXTEND_CARD_STEP"), currentStepData.Step);
				infoExplainLabel.text = StringTable.Get("EXTEND_CARD_EXPLAIN_TEXT");

				UpdateCardUI(this.curData);
				UpdateInfoUI(this.curData);
				UpdateIconUI(this.curData);
			}

			// Repositions after the step and explanation labels change so the table fits their new
			// contents.
			infoTable.Reposition();
		}

		/// <summary>
		/// `ProductValue` is read as a card id for the name; the count shows as, for example, "X2".
		/// </summary>
		private void UpdateInfoUI(IProductData _data)
		{
			cardCountLabel.text = string.Format("X{0}", _data.ProductCount);
			infoNameLabel.text = StringTable.GetCardName(_data.ProductValue);
		}

		/// <summary>
		/// With no step data the click does nothing; in the waiting stage it shows the out-of-stock
		/// popup instead of buying.
		/// </summary>
		public override void OnBuyClick()
		{
			if (currentStepData != null)
			{
				if (currentStepData.Step == 0)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_STOCK_FAIL");
					return;
				}

				base.OnBuyClick();
			}
		}

		/// <summary>
		/// `IsComplete` is read before the yield, so the loop stops the frame after completion.
		/// Unlike `ProductCard`'s countdown, this one does not redraw the card when it ends.
		/// </summary>
		IEnumerator UpdateCooltimeAsync(LeftTimer _timer)
		{
			bool isComplete;
			do
			{
				cooltimeTimeLabel.text = _timer.LeftTimeText;
				isComplete = _timer.IsComplete;
				yield return null;
			} while (isComplete == false);
		}
	}
}
