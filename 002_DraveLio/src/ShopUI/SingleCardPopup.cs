/*
 * Shop popup for one product, mostly single cards, that lets the player pick a purchase quantity
 * before buying. UpdateProductUI fills the labels, stock line, store warnings and body view from
 * the inherited data, and CreateBody must run first because it supplies the body that
 * UpdateProductUI and the purchase effect cast and use. The plus and minus buttons and the slider
 * all end in SetSliderBar, which keeps buyCount, the slider position, the total count label and
 * the price display consistent. OnBuyButtonClick hands buyCount to the base purchase flow, and
 * ShowPurchaseCompleteEffect records a timestamp that CheckCardCountMax uses to block repeat buys.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace ShopUI
{
	public class SingleCardPopup : BaseProductPopup
	{
		//카드 정보.
		[SerializeField]
		GameObject infomation;

		[SerializeField]
		UILabel nameLabel;

		[SerializeField]
		Transform bodyRoot;					//resourcesRoot

		[SerializeField]
		protected UILabel connectedWarning;

		[SerializeField]
		GameObject revocat;

		[SerializeField]
		GameObject stockRoot;
		[SerializeField]
		UILabel stockLabel;

		[SerializeField]
		UISlider amountSlider;
		/// <summary>
		/// Slider distance between two adjacent quantities. With 5 left in stock it is 1/4, so
		/// quantity n sits at (n - 1) * 0.25 and quantity 5 at 1.0.
		/// </summary>
		float amountSliderStepValue;

		[SerializeField]
		UILabel amountCount;

		[SerializeField]
		GameObject goodsCountToggle;

		[SerializeField]
		UILabel goodsCountLabel;

		[SerializeField]
		GameObject detailBtnObj;

		/// <summary>
		/// Quantity to buy. It starts at -1 and is set to 1 for non-card products or through
		/// SetSliderBar for cards; OnBuyButtonClick refuses a value of 0.
		/// </summary>
		int buyCount = -1;

		MonoBehaviour body;

		List<GameObject> _floatingList = new List<GameObject>();

		[SerializeField]
		[Tooltip("상품 구매 연출 딜레이")]
		float purchaseCompleteEffectDelay = 0.0f;

		protected override void UpdateProductUI()
		{
			//카드 정보를 표시할지 말지.
			if (data.ProductType != ProductEnum.Card)
			{
				infomation.SetActive(false);
			}
			else
			{
				CardProperty card = GameBridge.GetCardProperty(data.ProductValue);
				infomation.SetActive(card != null && !card.IsWildCard);
			}

			//여기에 부분을 타입별로 잘라서.
			if (data.ProductType == ProductEnum.Card)
			{
				goodsCountToggle.SetActive(true);
				goodsCountLabel.text = "X" + data.ProductCount;
				nameLabel.text = StringTable.GetCardName(data.ProductValue);
				// Runs before amountSliderStepValue is set further down. This works because a
				// quantity of 1 puts the slider at step * 0 = 0 whenever more than one is left.
				SetSliderBar(data.Stock - data.BuyCount, 1, true);
			}
			else
			{
				goodsCountToggle.SetActive(false);
				if (data is ExchangeProductData)
				{
					nameLabel.text = StringTable.GetNumber("N0", data.ProductValue) + " " + StringTable.Get("ITEM_1");
				}
				else
				{
					nameLabel.text = data.ProductName;
				}
				buyCount = 1;
			}

			//재고부분.
			if (data.PriceType == ProductPriceEnum.Money || data.StockType == ProductStockEnum.Unlimited || data.Stock == 1)
			{
				// The stock line is hidden for real-money prices, unlimited stock, or a stock of
				// exactly 1.
				stockRoot.SetActive(false);
			}
			else
			{
				int value = data.Stock - data.BuyCount;
				stockRoot.SetActive(true);
				if (value > 0 && value >= 1)
				{
					stockLabel.text = string.Format(StringTable.Get("SHOP_STOCK_VALUE"), value);
					// At least 2 steps, since a one-step slider could not move. With 1 left there
					// are 2 steps and a step value of 1/1 = 1.
					amountSlider.numberOfSteps = Mathf.Max(value, 2);
					if (value > 1)
						value--;
					amountSliderStepValue = 1 / (float)value;
				}
				else
				{
					stockLabel.text = StringTable.Get("SHOP_MSG_STOCK_FAIL");
				}
			}

			connectedWarning.gameObject.SetActive(false);
			revocat.SetActive(false);
			// Store notices only apply to real-money prices: the connection warning on the Gpm
			// channel, and the revocation button for Japanese or Korean language settings.
			if (data.PriceType == ProductPriceEnum.Money)
			{
				if (DraveLioDK.Channel == DraveLio.Channel.Gpm)
				{
					connectedWarning.gameObject.SetActive(true);
				}

				revocat.SetActive(DraveLioDK.Language == DraveLio.Language.Japanese
					|| DraveLioDK.Language == DraveLio.Language.Korean);
			}

			//"자세히보기"부분.
			string info = data.DetailsInfo;
			// The detail button shows only when DetailsInfo is neither empty nor "0".
			// OnDetailBtnClick uses this same value as a string table key.
			bool cond = !string.IsNullOrEmpty(info) && info != "0";
			NGUITools.SetActiveSelf(detailBtnObj, cond);

			//body에 따라서 다르게.
			CardProductDefaultBody target = body as CardProductDefaultBody;
			// The body is checked first as CardProductDefaultBody and then as CardItem; a body of
			// any other type gets no update here.
			if (target != null)
			{
				target.UpdateUI(data);
			}
			else
			{
				CardItem item = body as CardItem;
				if (item != null)
				{
					CardData card = MainSystem.user.GetCard(data.ProductValue);
					item.UpdateUI(data.ProductValue, 0, CardInfoEnum.COUNT);
					item.UpdateLevelUI(card);
					item.UpdateCountUI(card);
				}
			}
		}

		//카드 아이템을 생성..여기에 많은 게 달려 있음..
		public void CreateBody(MonoBehaviour _target)
		{
			// Creates the body under bodyRoot with its local position and scale reset. This body
			// is what UpdateProductUI and ShowPurchaseCompleteEffect later cast and read.
			body = ResourceManager.Instantiate(_target);
			body.transform.parent = bodyRoot;
			body.transform.localPosition = Vector3.zero;
			body.transform.localScale = Vector3.one;

			CardItem card = body as CardItem;
			if (card != null)
			{
				card.OnClickEvent += OnCardClick;
			}

			//Depth Increament.
			foreach (UIWidget item in body.GetComponentsInChildren<UIWidget>(true))
			{
				// Every widget in the body except labels gets 10 added to its depth, which moves
				// it up in NGUI draw order relative to the popup's other widgets.
				if (item is UILabel)
					continue;
				item.depth += 10;
			}
		}

		void OnCardClick(CardItem _card)
		{
			if (_card.IsWildCard == false)
				CardInfoPopup.Show(_card, CardInfoEnum.SHOP_CARDINFO);
		}

		public void OnRevocatButtonClick()
		{
			RevocatPopup.Show();
		}

		float time;

		public bool CheckCardCountMax()
		{
			// Returns false for one second after the last card purchase effect stamped time, so a
			// buy tap in that window does nothing. Otherwise it blocks the buy only if the owned
			// card is already at its count limit.
			if (Time.unscaledTime <= time + 1.0f)
				return false;

			if (data.ProductType == ProductEnum.Card)
			{
				CardData card = MainSystem.user.GetCard(data.ProductValue);
				if (card != null
					&& card.IsCountMax)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CARD_MSG_FULL");
					return false;
				}
			}
			return true;
		}

		public override void OnBuyButtonClick()
		{
			if (CheckCardCountMax() == false)
				return;
			if (buyCount == 0)
				return;

			data.BuyCountCurrent = buyCount;
			base.OnBuyButtonClick();
		}

		public void OnClickPlusAount()
		{
			int value = data.Stock - data.BuyCount;
			if (value > 0)
			{
				// The quantity stops at the remaining stock (remain = Stock - BuyCount). Minus
				// below stops at 1. Neither button does anything when nothing is left.
				if (buyCount < value)
					buyCount++;
				SetSliderBar(value, buyCount, true);
			}
		}

		public void OnClickMinusAount()
		{
			int value = data.Stock - data.BuyCount;
			if (value > 0)
			{
				if (buyCount > 1)
					buyCount--;
				SetSliderBar(value, buyCount, true);
			}
		}

		void SetSliderBar(int _remain, int _buyCount, bool isParsePos = false)
		{
			// A quantity above the remaining stock falls back to 1 rather than being clamped to
			// the maximum.
			if (_remain < _buyCount)
				_buyCount = 1;

			buyCount = _buyCount;
			if (isParsePos)
			{
				// With more than one left, the slider is placed from the step value. With one
				// left, or none, it is pinned to the end.
				if (_remain > 1)
					amountSlider.value = amountSliderStepValue * (buyCount - 1);
				else
					amountSlider.value = 1;
			}
			amountCount.text = string.Format(StringTable.Get("SHOP_BTN_MULTICHARGE"), buyCount);
			amountCount.gameObject.SetActive(_remain > 0);

			int priceOrg = 0, price = 0;
			string sprite = string.Empty;
			//토큰.
			if (data.PriceType == ProductPriceEnum.Token)
			{
				var token = data as TokenEventProductData;
				if (token != null)
				{
					priceOrg = token.GetTotalPriceOriginal(buyCount);
					price = token.GetTotalPrice(buyCount);
					if (token.TOKEN_PROPERTY != null)
					{
						sprite = token.TOKEN_PROPERTY.COIN_IMG_BIG;
					}
				}
			}
			else
			{
				//상점.
				var product = data as ProductData;
				priceOrg = product.GetTotalPriceOriginal(buyCount);
				price = product.GetTotalPrice(buyCount);
				sprite = StringTable.GetPriceSprite(product.PriceType);
			}

			// Shows the total item count, for example 3 purchases of a product with ProductCount 2
			// gives "X6".
			goodsCountLabel.text = "X" + (_buyCount * data.ProductCount);
			UpdatePriceIcon(priceOrg, price, data.IsSale, sprite);
		}

		public void UpdatePriceIcon(int _orgPrice, int _price, bool _isSale, string _sprite)
		{
			// The sale layout, showing the original and the reduced price, is used only when the
			// product is on sale and the two totals really differ. Otherwise the normal label
			// shows the price, or the free text with the icon hidden when the price is 0.
			if (_isSale && _orgPrice != _price)
			{
				for (int i = 0; i < priceSaleToggle.Length; i++)
				{
					priceSaleToggle[i].SetActive(true);
				}

				priceSaleLabel[0].text = StringTable.GetNumber("N0", _orgPrice);
				priceSaleLabel[1].text = StringTable.GetNumber("N0", _price);
			}
			else
			{
				priceNormalToggle.SetActive(true);
				priceNormalSprite.gameObject.SetActive(true);

				if (_price == 0)
				{
					priceNormalLabel.text = StringTable.Get("SPECIALPACKAGE_FREE");
					priceNormalSprite.gameObject.SetActive(false);
				}
				else
				{
					priceNormalLabel.text = StringTable.GetNumber("N0", _price);
					Util.SetSpriteName(priceNormalSprite, _sprite);
					priceNormalSprite.gameObject.SetActive(true);
				}
			}

			Util.SetSpriteName(priceSaleSprite, _sprite);
		}

		public void OnChangedBuyCount()
		{
			// Turns the slider position back into a quantity. With a step of 0.25, a value of 0.5
			// gives 0.5 / 0.25 + 1 = 3.
			buyCount = Convert.ToInt32(amountSlider.value / amountSliderStepValue + 1);
			SetSliderBar(data.Stock - data.BuyCount, buyCount, data.Stock - data.BuyCount == 1);
		}

		//구매 완료 연출. 각 타입별.
		protected override void ShowPurchaseCompleteEffect()
		{
			_floatingList.Clear();
			if (data.ProductType == ProductEnum.Cash)
			{
				UISprite target = (body as CardProductDefaultBody).resourceSprite;
				_floatingList.Add(Util.ToCopy(target).ToFloating());
			}
			else if (data.ProductType == ProductEnum.Gold)
			{
				UISprite target = (body as CardProductDefaultBody).resourceSprite;
				_floatingList.Add(Util.ToCopy(target).ToFloating());
			}
			else if (data.ProductType == ProductEnum.Card)
			{
				// Cash and Gold float a copy of the body's resource sprite. Cards float one copy
				// per card, capped at 5 copies.
				int len = Mathf.Min(data.ProductCount, 5);
				for (int i = 0; i < len; i++)
				{
					CardItem item = (body as CardItem).ToCopy();
					item.UpdateDragUI(true);
					_floatingList.Add(item.ToFloating());
				}
				// Marks the moment of the card purchase, which starts the one-second buy block in
				// CheckCardCountMax.
				time = Time.unscaledTime;
			}

			if (_floatingList.Count > 0)
			{
				for (int i = 0, len = _floatingList.Count; i < len; i++)
				{
					// Each floating copy is delayed by its index times
					// purchaseCompleteEffectDelay, so with a delay of 0.1 the copies start at 0,
					// 0.1, 0.2 seconds and so on.
					MainSystem.ui.main.Menu.ShowRewardEffect(data.ProductType, _floatingList[i], 0, purchaseCompleteEffectDelay * i);
				}
			}

		}

		public void OnClickInfomation()
		{
			if (data.ProductType == ProductEnum.Card)
			{
				CardInfoPopup.Show(data.ProductValue, CardInfoEnum.SHOP_CARDINFO);
			}
		}

		public void OnDetailBtnClick()
		{
			MainSystem.ui.main.Popup.CreatePopup<ProductDetailPopup>().UpdateUI(StringTable.Get(data.DetailsInfo));
		}
	}
}
