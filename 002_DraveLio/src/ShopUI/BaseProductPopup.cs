/*
 * Shared base for shop product popups. UpdateUI stores the product, computes its refresh deadline
 * and fills the price, sale, bonus, ribbon and countdown widgets. It leaves product-specific
 * layout to the subclass's UpdateProductUI. OnBuyButtonClick checks stock, event state and
 * deadline, then routes to store billing, a direct balance check for gold/cash exchanges, or the
 * user's purchasability check. Server replies reach OnBillingComplete or an OnBuyItemResponse
 * overload, which apply resources, send logs and call ProcessReward to update counts and close or
 * redraw the popup. UpdateUI must run before any purchase method, since they all read data and
 * refreshTime.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace ShopUI
{
	public abstract class BaseProductPopup : BasePopup
	{
		[SerializeField]
		private UIGrid eventlabelGrid;

		[SerializeField]
		private GameObject saleIcon;

		[SerializeField]
		private UILabel salePercent;

		[SerializeField]
		private GameObject ribbonIcon;

		[SerializeField]
		private UILabel ribbonLabel;

		[SerializeField]
		private GameObject bonusIcon;

		[SerializeField]
		private UILabel bonusPercent;

		[SerializeField]
		private UITable eventIconTable;

		[SerializeField]
		private UILabel timeLabel;

		[SerializeField]
		protected GameObject priceNormalToggle;

		[SerializeField]
		protected UILabel priceNormalLabel;

		[SerializeField]
		protected UISprite priceNormalSprite;

		[SerializeField]
		protected UITable priceNormalTable;

		[SerializeField]
		protected GameObject[] priceSaleToggle;

		[SerializeField]
		protected UILabel[] priceSaleLabel;

		[SerializeField]
		protected UISprite priceSaleSprite;

		[SerializeField]
		protected GameObject noticeToggle;

		[SerializeField]
		protected UILabel noticeLabel;

		/// <summary>
		/// Countdown started by UpdateUI. It is kept so the next UpdateUI can stop it first;
		/// otherwise two loops would write to timeLabel.
		/// </summary>
		private Coroutine timerCoroutine;

		/// <summary>
		/// Deadline after which a purchase counts as stale. It is passed by reference to
		/// GetRefreshTime and starts at long.MaxValue, so if GetRefreshTime leaves it untouched the
		/// deadline checks in OnBuyButtonClick never trigger.
		/// </summary>
		private long refreshTime;

		/// <summary>
		/// Raised after a successful purchase, or straight from the buy button for exchange
		/// products.
		/// </summary>
		public event Action OnPurchaseCompleteEvent;

		/// <summary>
		/// Subclass hook for product-specific widgets. It is called from UpdateUI after the prices
		/// are drawn, and again from ProcessReward when the popup stays open after a purchase.
		/// </summary>
		protected abstract void UpdateProductUI();

		/// <summary>
		/// Set only by UpdateUI. ProcessReward changes its BuyCount and BuyCountCurrent after each
		/// purchase.
		/// </summary>
		protected IProductData data { get; private set; }

		public void UpdateUI(IProductData _data)
		{
			refreshTime = long.MaxValue;
			data = _data;
			// Must run before any purchase path, because those paths compare refreshTime with
			// server time.
			data.GetRefreshTime(MainSystem.shop.SyncTime, true, ref refreshTime);
			UpdatePriceUI();
			UpdateProductUI();
			if (null != saleIcon)
			{
				saleIcon.SetActive(data.IsSale);
			}
			if (null != salePercent)
			{
				salePercent.text = data.SaleText;
			}
			if (null != bonusIcon)
			{
				// Bonus is compared with exactly 0, so any nonzero value, even a negative one,
				// shows the badge.
				bonusIcon.SetActive(data.Bonus != 0f);
			}
			// Gold and cash products use a different bonus format string from all other types;
			// both pass data.Bonus as argument {0}.
			if (data.ProductType == ProductEnum.Gold || data.ProductType == ProductEnum.Cash)
			{
				if (null != bonusPercent)
				{
					bonusPercent.text = string.Format(StringTable.Get("SHOP_RIBBON_BONUS_NEW"), data.Bonus);
				}
			}
			else if (null != bonusPercent)
			{
				bonusPercent.text = string.Format(StringTable.Get("SHOP_RIBBON_BONUS"), data.Bonus);
			}
			if (null != ribbonIcon)
			{
				ribbonIcon.SetActive(data.Ribbon != 0);
				// Text is set only for a nonzero ribbon; a hidden ribbon keeps its old text.
				if (null != ribbonLabel && data.Ribbon != 0)
				{
					ribbonLabel.text = StringTable.GetRibbonString(data.Ribbon);
				}
			}
			// Repositioning after the toggles above lets the table and grid close the gaps left by
			// hidden badges.
			if (null != eventIconTable)
			{
				eventIconTable.Reposition();
			}
			if (eventlabelGrid != null)
			{
				eventlabelGrid.Reposition();
			}
			// The previous countdown is stopped even when timeLabel is null or the new product is
			// not limited.
			if (timerCoroutine != null)
			{
				StopCoroutine(timerCoroutine);
			}
			if (null != timeLabel)
			{
				timeLabel.gameObject.SetActive(data.IsLimited);
				if (data.IsLimited)
				{
					long displayEndTime = data.DisplayEndTime;
					timerCoroutine = StartCoroutine(TimerAsync((LeftTimer)displayEndTime));
				}
			}
		}

		/// <summary>
		/// Rewrites timeLabel every frame and stops after writing the final text once the timer is
		/// complete. UpdateUI starts it only inside the timeLabel null check.
		/// </summary>
		private IEnumerator TimerAsync(LeftTimer _timer)
		{
			while (true)
			{
				timeLabel.text = _timer.LeftTimeText;
				if (_timer.IsComplete)
				{
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Hides every price widget, then shows one layout. Nothing is shown when out of stock;
		/// otherwise it is a plain money price, a token price with the coin icon, an
		/// original-and-sale pair, or a price with a currency icon. Unlike the badges, these
		/// widgets are not null-checked, so each subclass prefab needs all of them assigned.
		/// </summary>
		protected virtual void UpdatePriceUI()
		{
			priceNormalToggle.SetActive(false);
			for (int i = 0; i < priceSaleToggle.Length; i++)
			{
				priceSaleToggle[i].SetActive(false);
			}
			if (null != noticeToggle)
			{
				// The buy notice shows only while stock remains.
				noticeToggle.SetActive(!data.IsOutOfStock);
			}
			if (null != noticeLabel)
			{
				noticeLabel.text = StringTable.Get("SHOP_MSG_BUY");
			}
			if (!data.IsOutOfStock)
			{
				// Money is tested before the sale branch, so a real-money product never uses the
				// two-label sale layout; data.Money is shown as text without a currency icon.
				if (data.PriceType == ProductPriceEnum.Money)
				{
					priceNormalToggle.SetActive(true);
					priceNormalSprite.gameObject.SetActive(false);
					priceNormalLabel.text = data.Money;
				}
				else if (data.PriceType == ProductPriceEnum.Token)
				{
					priceNormalToggle.SetActive(true);
					priceNormalSprite.gameObject.SetActive(true);
					priceNormalLabel.text = StringTable.GetNumber("N0", data.Price);
					TokenEventProductData tokenEventProductData = data as TokenEventProductData;
					// Without a token property the coin sprite keeps whatever name it had before.
					if (tokenEventProductData.TOKEN_PROPERTY != null)
					{
						Util.SetSpriteName(priceNormalSprite, tokenEventProductData.TOKEN_PROPERTY.COIN_IMG_BIG);
					}
				}
				else if (data.IsSale && data.PriceOriginal != data.Price)
				{
					for (int j = 0; j < priceSaleToggle.Length; j++)
					{
						priceSaleToggle[j].SetActive(true);
					}
					// Index 0 gets the original price and index 1 the sale price, for example
					// 1,000 and 800, so the array needs at least two labels.
					priceSaleLabel[0].text = StringTable.GetNumber("N0", data.PriceOriginal);
					priceSaleLabel[1].text = StringTable.GetNumber("N0", data.Price);
					Util.SetSpriteName(priceSaleSprite, StringTable.GetPriceSprite(data.PriceType));
				}
				else
				{
					priceNormalToggle.SetActive(true);
					priceNormalSprite.gameObject.SetActive(true);
					// A price of 0 shows the free text and hides the currency icon that was just
					// switched on.
					if (data.Price == 0L)
					{
						priceNormalLabel.text = StringTable.Get("SPECIALPACKAGE_FREE");
						priceNormalSprite.gameObject.SetActive(false);
					}
					else
					{
						priceNormalLabel.text = StringTable.GetNumber("N0", data.Price);
						Util.SetSpriteName(priceNormalSprite, StringTable.GetPriceSprite(data.PriceType));
						priceNormalSprite.gameObject.SetActive(true);
					}
				}
			}
			// The relayout runs even when every price widget is hidden.
			priceNormalTable.Reposition();
		}

		/// <summary>
		/// Reply goes to the BuyItem overload of OnBuyItemResponse.
		/// </summary>
		protected virtual void BuyItem()
		{
			WWWHelper.BuyItem(data.ProductId, (int)data.ProductType, data.ProductValue, data.ProductCount, data.BuyCountCurrent, data.RefreshTime, OnBuyItemResponse);
		}

		/// <summary>
		/// Repeats the event-and-coin check from OnBuyButtonClick at send time; if the check fails,
		/// no request is sent.
		/// </summary>
		protected virtual void BuyTokenItem()
		{
			TokenEventProductData tokenEventProductData = data as TokenEventProductData;
			if (MainSystem.user.GameEvent.Token.IsOngoing() && MainSystem.user.GameEvent.Token.CurrentEvent.CoinId == tokenEventProductData.CoinId)
			{
				WWWHelper.BuyItemIncoineventShop(MainSystem.user.GameEvent.Token.CurrentEvent.EventNo, data.ProductId, data.BuyCountCurrent, MainSystem.shop.Hash, OnBuyItemResponse);
			}
		}

		/// <summary>
		/// The billing result returns through OnBillingComplete.
		/// </summary>
		private void BillingItem()
		{
			MainSystem.IAP.BillingStart(data, OnBillingComplete);
		}

		/// <summary>
		/// Common success path for all purchase routes. It records the purchase, then, depending on
		/// product type, shows an effect, closes the popup, opens a result popup or redraws in
		/// place.
		/// </summary>
		private void ProcessReward(WWWResponse.Reward _reward)
		{
			// BuyCountCurrent is the chosen quantity, and 0 means one unit. For example, BuyCount
			// 2 becomes 3 with BuyCountCurrent 0, or 7 with BuyCountCurrent 5; the chosen quantity
			// is then cleared.
			if (data.BuyCountCurrent == 0)
			{
				data.BuyCount++;
			}
			else
			{
				data.BuyCount += data.BuyCountCurrent;
			}
			data.BuyCountCurrent = 0;
			if (data.ProductType == ProductEnum.Gold)
			{
				ShowPurchaseCompleteEffect();
				Close();
			}
			else if (data.ProductType == ProductEnum.Cash)
			{
				ShowPurchaseCompleteEffect();
				Close();
			}
			else if (data.ProductType == ProductEnum.Card)
			{
				MainSystem.user.AddCardList(((IRewardCardPack)_reward).RewardCardList);
				// Wild cards open their own popup instead of the generic effect.
				if (GameBridge.GetCardProperty(data.ProductValue).IsWildCard)
				{
					StartCoroutine(WildCardPopup.ShowAsync(data.ProductValue));
				}
				else
				{
					ShowPurchaseCompleteEffect();
				}
				// The popup stays open while stock remains, redrawn with the updated counts.
				if (data.IsOutOfStock)
				{
					Close();
				}
				else
				{
					UpdatePriceUI();
					UpdateProductUI();
				}
			}
			else if (data.ProductType == ProductEnum.Pack || data.ProductType == ProductEnum.RunePack)
			{
				// If a correction exists with a chart list and a start time, and the current
				// window has both a begin and an end time, that window's card list is passed to
				// the result popup.
				Close();
				WWWResponse.Shop.SpecificCorrection specificCorrection = MainSystem.shop.GetSpecificCorrection(data.ProductValue);
				if (specificCorrection != null && specificCorrection.update_chart_list != null && specificCorrection.start_time != 0L)
				{
					SpecificCorrectionChart nowTimeCorrectionInfo = CardPackProbUpPopup.GetNowTimeCorrectionInfo(data.ProductValue);
					if (nowTimeCorrectionInfo.BeginTime != 0L && nowTimeCorrectionInfo.EndTime != 0L)
					{
						OpenPopup.PersonalCardPackShow(data as ProductData, data.ProductValue, _reward, data.ProductType, nowTimeCorrectionInfo.chartInfo.cards);
					}
					else
					{
						OpenPopup.PersonalCardPackShow(data as ProductData, data.ProductValue, _reward, data.ProductType);
					}
				}
				else
				{
					OpenPopup.PersonalCardPackShow(data as ProductData, data.ProductValue, _reward, data.ProductType);
				}
			}
			else if (data.ProductType == ProductEnum.Package)
			{
				Close();
				// Message-box packages get only the effect; other packages open the result popup.
				if (!data.IsMessageBox)
				{
					OpenPopup.Show(data.ProductValue, _reward, data.ProductType);
				}
				else
				{
					ShowPurchaseCompleteEffect();
				}
			}
			else if (data.ProductType == ProductEnum.PremiumBooster)
			{
				Close();
			}
			else if (data.ProductType == ProductEnum.PremiumBoosterExtend)
			{
				ShowPurchaseCompleteEffect();
				Close();
			}
			else if (data.ProductType == ProductEnum.DailySupply)
			{
				ShowPurchaseCompleteEffect();
				UpdatePriceUI();
				UpdateProductUI();
			}
			else if (data.ProductType == ProductEnum.LevelUpPackage)
			{
				UpdatePriceUI();
				UpdateProductUI();
			}
			else if (data.ProductType == ProductEnum.Rune)
			{
				UpdatePriceUI();
				UpdateProductUI();
			}
			// Runs for every product type, including types no branch above handles, which only get
			// the count update.
			MainSystem.alarm.CheckShopNews();
		}

		/// <summary>
		/// Does nothing if no Shop screen exists. Listed types always refresh the list; other types
		/// refresh only when their stock is limited. Whether TotalStock is still above 0 is passed
		/// as the second argument.
		/// </summary>
		private void RefreshShop()
		{
			Shop shop = MainSystem.ui.Get<Shop>();
			if (shop == null)
			{
				return;
			}
			switch (data.ProductType)
			{
			case ProductEnum.Card:
			case ProductEnum.PremiumBooster:
			case ProductEnum.Package:
			case ProductEnum.PremiumBoosterExtend:
			case ProductEnum.LevelUpPackage:
			case ProductEnum.DailySupply:
				shop.UpdateListUI(false, data.TotalStock > 0);
				break;
			default:
				if (data.StockType == ProductStockEnum.Limited)
				{
					shop.UpdateListUI(false, data.TotalStock > 0);
				}
				break;
			}
		}

		/// <summary>
		/// Empty by default; subclasses override it to play a reward animation.
		/// </summary>
		protected virtual void ShowPurchaseCompleteEffect()
		{
		}

		private void OnPurchaseComplete()
		{
			if (this.OnPurchaseCompleteEvent != null)
			{
				this.OnPurchaseCompleteEvent();
			}
		}

		/// <summary>
		/// True when cash is bought with gold or gold with cash. These purchases check the local
		/// balance directly, and a shortage reply shows a toast instead of the charge popup.
		/// </summary>
		private bool IsCurrencyExchange
		{
			get
			{
				return (data.ProductType == ProductEnum.Cash && data.PriceType == ProductPriceEnum.Gold) || (data.ProductType == ProductEnum.Gold && data.PriceType == ProductPriceEnum.Cash);
			}
		}

		private void ShowCurrencyShortage()
		{
			// Gold prices report a lack of gold; any other price type reports a lack of cash.
			MainSystem.ui.main.Popup.CreateToast((data.PriceType == ProductPriceEnum.Gold) ? "SHOP_MSG_LACK_OF_GOLD" : "SHOP_MSG_LACK_OF_CASH");
		}

		/// <summary>
		/// Checks run in order, and each failure returns early. Exchange products only close and
		/// fire the completion event. Token products check the event, stock and deadline; all
		/// others check stock and deadline, total the price and pick a payment route.
		/// </summary>
		public virtual void OnBuyButtonClick()
		{
			if (data is ExchangeProductData)
			{
				Close();
				OnPurchaseComplete();
				return;
			}
			if (data is TokenEventProductData)
			{
				TokenEventProductData tokenEventProductData = data as TokenEventProductData;
				if (!MainSystem.user.GameEvent.Token.IsOngoing() || MainSystem.user.GameEvent.Token.CurrentEvent.CoinId != tokenEventProductData.CoinId)
				{
					MainSystem.ui.main.Popup.CreateToast("COIN_EVENT_END_POP");
					return;
				}
				if (tokenEventProductData.IsOutOfStock)
				{
					MainSystem.ui.main.Popup.CreateToast("SHOP_MSG_STOCK_FAIL");
					return;
				}
				// Past the deadline the token popup closes without a toast; the regular path below
				// shows one.
				if (refreshTime <= TimerManager.currServerTime)
				{
					Close();
					return;
				}
				// Uses the total for a multi-unit order, or the unit price when no quantity was
				// chosen.
				long price = tokenEventProductData.Price;
				if (tokenEventProductData.BuyCountCurrent != 0)
				{
					price = tokenEventProductData.GetTotalPrice(tokenEventProductData.BuyCountCurrent);
				}
				MainSystem.user.IsTokenPurchasable(tokenEventProductData.CoinId, price, BuyTokenItem);
				return;
			}
			if (data.IsOutOfStock)
			{
				MainSystem.ui.main.Popup.CreateToast("SHOP_MSG_STOCK_FAIL");
				return;
			}
			if (refreshTime <= TimerManager.currServerTime)
			{
				MainSystem.ui.main.Popup.CreateToast("SHOP_SALES_END");
				Close();
				return;
			}
			// Only LocalProductData computes a multi-unit total; other data keeps the unit price
			// even when a quantity is set.
			long price2 = data.Price;
			if (data.BuyCountCurrent != 0)
			{
				LocalProductData localProductData = data as LocalProductData;
				if (localProductData != null)
				{
					price2 = localProductData.GetTotalPrice(data.BuyCountCurrent);
				}
			}
			if (data.PriceType == ProductPriceEnum.Money)
			{
				// Guest accounts get a yes/no warning first. Yes starts billing, and both other
				// callbacks close the popup.
				if (DraveLioDK.Channel == ChannelEnum.Guest)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "SHOP_MSG_ACCOUNT_NOT", true, delegate
					{
						BillingItem();
					}, delegate
					{
						Close();
					}, delegate
					{
						Close();
					});
				}
				else
				{
					BillingItem();
				}
			}
			else if (IsCurrencyExchange)
			{
				// Compares the paying currency's balance with the total. For example, cash 50
				// against a price of 100 shows the shortage toast and sends nothing.
				if (((data.PriceType == ProductPriceEnum.Gold) ? MainSystem.user.Gold : MainSystem.user.Cash) < price2)
				{
					ShowCurrencyShortage();
				}
				else
				{
					BuyItem();
				}
			}
			else
			{
				// BuyItem is passed as the continuation for all other currencies.
				MainSystem.user.IsPurchasable(data.PriceType, price2, BuyItem);
			}
		}

		/// <summary>
		/// On success it applies the verified balances, terms, level-up packages and inbox counts,
		/// plus the event coin balance when coins were added. A failed result changes nothing here.
		/// </summary>
		private void OnBillingComplete(WWWResponse.BillingVerify _response)
		{
			if (WWWError.IsSuccess(_response))
			{
				MainSystem.user.Gold = _response.gold;
				MainSystem.user.Cash = _response.cash;
				MainSystem.user.InitTermList(_response.item.term_list);
				MainSystem.shop.ReadFromResponse(_response.item.packages.levelup_package_list, false);
				MainSystem.alarm.CheckInboxNews(_response.item.message_count.new_message_count, _response.item.message_count.old_message_count);
				if (_response.coin_id != 0 && _response.added_coin > 0)
				{
					MainSystem.user.SetEventCoin(_response.coin_id, _response.balance_coin);
				}
				// Unity's overloaded equality makes this false once the popup is destroyed. User
				// data is still updated, but the popup-bound reward and refresh steps are skipped.
				if (!(this == null))
				{
					ProcessReward(_response.item);
					OnPurchaseComplete();
					RefreshShop();
				}
			}
		}

		/// <summary>
		/// Handles token-shop replies. On success it records balances before applying the response
		/// so the logs can report before and after values. It then processes the reward and
		/// refreshes an open event token shop. Each listed error shows a popup and returns true;
		/// any other failure returns false.
		/// </summary>
		private bool OnBuyItemResponse(WWWResponse.BuyItemIncoineventShop _response)
		{
			if (WWWError.IsSuccess(_response))
			{
				long gold = MainSystem.user.Gold;
				long cash = MainSystem.user.Cash;
				long mileage = MainSystem.user.Mileage;
				// Coin balance before the purchase, or 0 when no token event is running.
				long num = 0L;
				if (MainSystem.user.GameEvent.Token.IsOngoing())
				{
					num = MainSystem.user.GameEvent.Token.CurrentEvent.BalanceCoin;
				}
				long termExpireTime = MainSystem.user.GetTermExpireTime(1);
				MainSystem.user.ApplyResource(_response);
				MainSystem.user.InitTermList(_response.term_list);
				MainSystem.user.SetEventCoin(_response.coin_id, _response.balance_coin);
				// Only gold, card, pack and package purchases are logged here.
				switch (data.ProductType)
				{
				case ProductEnum.Gold:
					NMLogSender.CashExchange(data.ProductId, cash, gold, num, _response);
					break;
				case ProductEnum.Card:
					NMLogSender.CardBuy(data.ProductId, cash, gold, mileage, num, _response);
					break;
				case ProductEnum.Pack:
					NMLogSender.OpenCardPack(data.ProductId, data.ProductValue, cash, gold, mileage, 0, 0, num, _response);
					break;
				case ProductEnum.Package:
					NMLogSender.PackageBuy(data, cash, MainSystem.user.Cash, gold, MainSystem.user.Gold, mileage, MainSystem.user.Mileage, termExpireTime, MainSystem.user.GetTermExpireTime(1), _response.added_coin_id, num, _response.added_coin, _response.balance_coin, _response);
					break;
				}
				ProcessReward(_response);
				OnPurchaseComplete();
				EventTokenShop eventTokenShop = MainSystem.ui.Get<EventTokenShop>();
				if (eventTokenShop != null)
				{
					eventTokenShop.UpdateEventData();
					eventTokenShop.UpdateListUI();
				}
				return true;
			}
			if (WWWError.IsError(_response, 13))
			{
				MainSystem.ui.main.Popup.CreateErrorPopup(_response);
				return true;
			}
			if (WWWError.IsError(_response, 27))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_END_POP", true, delegate
				{
					// Closing this alert leaves the token shop if it is the current screen.
					EventTokenShop eventTokenShop = MainSystem.ui.current as EventTokenShop;
					if (eventTokenShop != null)
					{
						eventTokenShop.OnClickBackBtn();
					}
				});
				return true;
			}
			if (WWWError.IsError(_response, 29))
			{
				MainSystem.ui.main.Popup.CreateErrorPopup(_response);
				return true;
			}
			if (WWWError.IsError(_response, 4))
			{
				MainSystem.ui.main.Popup.CreateErrorPopup(_response);
				return true;
			}
			if (WWWError.IsError(_response, 3))
			{
				MainSystem.ui.main.Popup.CreateErrorPopup(_response);
				return true;
			}
			if (WWWError.IsError(_response, 63))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_STOCK_FAIL");
				return true;
			}
			if (WWWError.IsError(_response, 20))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_PURCHASE_FAIL");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Regular purchase replies follow the same pattern. This overload also syncs server time,
		/// level-up packages and inbox counts, and refreshes the shop list instead of the token
		/// shop.
		/// </summary>
		private bool OnBuyItemResponse(WWWResponse.BuyItem _response)
		{
			if (WWWError.IsSuccess(_response))
			{
				long gold = MainSystem.user.Gold;
				long cash = MainSystem.user.Cash;
				long mileage = MainSystem.user.Mileage;
				long termExpireTime = MainSystem.user.GetTermExpireTime(1);
				long num = 0L;
				if (MainSystem.user.GameEvent.Token.IsOngoing())
				{
					num = MainSystem.user.GameEvent.Token.CurrentEvent.BalanceCoin;
				}
				TimerManager.lastServerTime = _response.now;
				MainSystem.user.ApplyResource(_response);
				MainSystem.user.InitTermList(_response.term_list);
				MainSystem.shop.ReadFromResponse(_response.packages.levelup_package_list, false);
				MainSystem.alarm.CheckInboxNews(_response.message_count.new_message_count, _response.message_count.old_message_count);
				MainSystem.user.SetEventCoin(_response.added_coin_id, _response.balance_coin);
				switch (data.ProductType)
				{
				case ProductEnum.Gold:
					NMLogSender.CashExchange(data.ProductId, cash, gold, 0L, _response);
					break;
				case ProductEnum.Card:
					NMLogSender.CardBuy(data.ProductId, cash, gold, mileage, 0L, _response);
					break;
				case ProductEnum.Cash:
					NMLogSender.CashBuy(data.ProductId, cash, gold, _response);
					break;
				case ProductEnum.Pack:
				{
					// Pack and rune pack logs also carry the correction group and chart from the
					// reply.
					int correction_group_id = _response.correction_group_id;
					int update_chart = _response.update_chart;
					NMLogSender.OpenCardPack(data.ProductId, data.ProductValue, cash, gold, mileage, correction_group_id, update_chart, 0L, _response);
					break;
				}
				case ProductEnum.RunePack:
				{
					int correction_group_id = _response.correction_group_id;
					int update_chart = _response.update_chart;
					NMLogSender.OpenRunePack(data.ProductId, data.ProductValue, cash, gold, mileage, correction_group_id, update_chart, 0L, _response);
					break;
				}
				case ProductEnum.Package:
					NMLogSender.PackageBuy(data, cash, MainSystem.user.Cash, gold, MainSystem.user.Gold, mileage, MainSystem.user.Mileage, termExpireTime, MainSystem.user.GetTermExpireTime(1), _response.added_coin_id, num, _response.added_coin, _response.balance_coin, _response);
					break;
				}
				ProcessReward(_response);
				OnPurchaseComplete();
				RefreshShop();
				return true;
			}
			if (WWWError.IsError(_response, 5))
			{
				MainSystem.ui.main.Popup.CreateErrorPopup(_response);
				return true;
			}
			if (WWWError.IsError(_response, 20))
			{
				// A shortage shows the toast for currency exchanges and the charge popup for every
				// other currency.
				if (IsCurrencyExchange)
				{
					ShowCurrencyShortage();
				}
				else
				{
					ChargePopup.Show(data.PriceType);
				}
				return true;
			}
			if (WWWError.IsError(_response, 21))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MILEAGESHOP_RM_SHORTAGE_POPUP_SUB");
				Close();
				return true;
			}
			if (WWWError.IsError(_response, 63))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_FAIL_5");
				return true;
			}
			if (WWWError.IsError(_response, 73))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_TEXT_ARRIVAL_ALERT_PURCHASE_FAIL");
				RefreshShop();
				Close();
				return true;
			}
			if (WWWError.IsError(_response, 40))
			{
				// This code is treated as handled without showing anything.
				return true;
			}
			if (WWWError.IsError(_response, 2))
			{
				// Shows the result code; confirming clears all popups and returns to the title
				// screen.
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_6"), _response.resultCode), false, delegate
				{
					MainSystem.ui.main.Popup.ClearPopup();
					MainSystem.ReturnToTitle();
				});
				return true;
			}
			return false;
		}
	}
}
