/*
 * Adapts a token-event shop goods record from the server to the shop's IProductData view. Most
 * members read straight from the record or return fixed defaults. Each unit costs the coin value
 * no matter how many have been bought. The product is tied to the current token event only while
 * that event is ongoing and uses the same coin.
 */
using UnityEngine;

public class TokenEventProductData : IProductData
{
	private WWWResponse.Shop.Resource_TokenEventGoods resource;

	/// <summary>
	/// Purchase counts are stored as NmInt and read back as int through the getters.
	/// </summary>
	private NmInt buyCount = new NmInt(0);

	private NmInt curBuyCount = new NmInt(0);

	public TokenEventProperty TOKEN_PROPERTY => GameBridge.GetTokenEventProperty(resource.coin_id);

	public int CoinId => resource.coin_id;

	public int CoinValue => resource.coin_value;

	public string StoreId => string.Empty;

	public int PackageShowText => 0;

	public int PrefabFormat => resource.prefab_type;

	public ProductCategoryEnum CategoryId => ProductCategoryEnum.TokenEvent;

	public int ProductId => resource.goods_id;

	public ProductEnum ProductType => (ProductEnum)resource.goods_type;

	public int ProductValue => resource.goods_value;

	public int ProductCount => resource.goods_count;

	public string ProductName
	{
		get
		{
			switch (ProductType)
			{
			case ProductEnum.Gold:
			case ProductEnum.Cash:
				return $"{StringTable.GetNumber("N0", ProductCount)} {StringTable.Get($"ITEM_{(int)ProductType}")}";
			case ProductEnum.Card:
			case ProductEnum.ExtendCard:
				return StringTable.GetGrade(GameBridge.GetCardGrade(ProductValue));
			case ProductEnum.Pack:
				return StringTable.GetCardPackName(ProductValue);
			default:
				return string.Empty;
			}
		}
	}

	public string ProductImage
	{
		get
		{
			if (ProductType == ProductEnum.Gold)
			{
				return StringTable.GetGoldSprite(ProductValue);
			}
			if (ProductType == ProductEnum.Cash)
			{
				return StringTable.GetCashSprite(ProductValue);
			}
			return resource.spr_url;
		}
	}

	public ProductPriceEnum PriceType => ProductPriceEnum.Token;

	/// <summary>
	/// The price does not depend on the purchase count, because GetPriceOriginal ignores its
	/// argument.
	/// </summary>
	public int PriceOriginal => GetPriceOriginal(BuyCount);

	public int Price => PriceOriginal;

	public string Money => string.Empty;

	public int Recommand => 0;

	public bool IsSale => Sale != 0f;

	public float Sale => 0f;

	public string SaleText => string.Empty;

	public float Bonus => 0f;

	public int Ribbon => 0;

	public ProductStockEnum StockType
	{
		get
		{
			// A stock of zero or below means unlimited, and then IsOutOfStock is false.
			if (Stock <= 0)
			{
				return ProductStockEnum.Unlimited;
			}
			return ProductStockEnum.Limited;
		}
	}

	public int Stock => resource.goods_stock;

	public int BuyCount
	{
		get
		{
			return buyCount;
		}
		set
		{
			buyCount.Value = value;
		}
	}

	public int BuyCountCurrent
	{
		get
		{
			return curBuyCount;
		}
		set
		{
			curBuyCount.Value = value;
		}
	}

	public bool IsOutOfStock
	{
		get
		{
			if (StockType != ProductStockEnum.Limited)
			{
				return false;
			}
			return BuyCount >= Stock;
		}
	}

	public int TotalStock => 0;

	public int TotalStockCurrent { get; set; }

	public int TierMin => resource.display_tier_min;

	public int TierMax => int.MaxValue;

	public int FactionId => 0;

	public long PreviewTime => 0L;

	public long DisplayStartTime => 0L;

	public long DisplayEndTime
	{
		get
		{
			if (Event == null)
			{
				return 0L;
			}
			return Event.EndTime;
		}
	}

	public long RefreshTime
	{
		get
		{
			if (Event == null)
			{
				return 0L;
			}
			return Event.EndTime;
		}
	}

	public bool IsLimited => false;

	public bool IsEachBuy => ProductType == ProductEnum.ScratchPackage;

	public string DetailsInfo => resource.details_info;

	public bool IsMessageBox => false;

	public int TextKey => ProductId;

	public WWWResponse.Shop.SpecificCorrection SpecificCorrection => null;

	public int SpotCondition => 0;

	public int EmptyDisplayOption => resource.empty_display_option;

	public int Sort => resource.sort;

	/// <summary>
	/// Returns null unless the user's token event is ongoing and its coin matches this product's
	/// coin. In the null case the display and refresh end times fall back to 0.
	/// </summary>
	public GameEventData.TokenEvent Event
	{
		get
		{
			if (!MainSystem.user.GameEvent.Token.IsOngoing())
			{
				return null;
			}
			if (MainSystem.user.GameEvent.Token.CurrentEvent.CoinId == resource.coin_id)
			{
				return MainSystem.user.GameEvent.Token.CurrentEvent;
			}
			return null;
		}
	}

	public TokenEventProductData(WWWResponse.Shop.Resource_TokenEventGoods _response)
	{
		resource = _response;
	}

	public int GetTotalPriceOriginal(int cnt)
	{
		int num = 0;
		// Sums the unit prices for purchases BuyCount through BuyCount + cnt - 1. With coin_value
		// 50 and cnt 3 the total is 150, and a cnt of zero or less gives 0.
		for (int i = BuyCount; i < BuyCount + cnt; i++)
		{
			num += GetPriceOriginal(i);
		}
		return num;
	}

	public int GetTotalPrice(int cnt)
	{
		return GetTotalPriceOriginal(cnt);
	}

	public int GetPriceOriginal(int _buyCount)
	{
		return resource.coin_value;
	}

	public string GetImageUrl()
	{
		switch (ProductType)
		{
		case ProductEnum.Gold:
		case ProductEnum.Cash:
		case ProductEnum.PremiumBooster:
			return string.Empty;
		default:
			// If img_url is null, empty or "0", the result is "shop/<spr_url>", or empty when
			// spr_url is also missing. Otherwise the result is "shop/<img_url>/<spr_url>".
			if (string.IsNullOrEmpty(resource.img_url) || string.Equals(resource.img_url, "0"))
			{
				if (string.IsNullOrEmpty(resource.spr_url) || string.Equals(resource.spr_url, "0"))
				{
					return string.Empty;
				}
				return string.Format("shop/{0}", resource.spr_url);
			}
			return string.Format("shop/{0}/{1}", resource.img_url, resource.spr_url);
		}
	}

	public void GetRefreshTime(long _syncTime, bool _isServer, ref long _result)
	{
		long displayEndTime = DisplayEndTime;
		// Lowers _result to this product's event end time when that time is earlier. An end time
		// of 0, meaning no matching event, leaves _result unchanged.
		if (displayEndTime != 0L && displayEndTime < _result)
		{
			_result = displayEndTime;
		}
	}

	public bool IsProbCorrectionItem()
	{
		return false;
	}

	public bool IsPersonalCardItem()
	{
		return false;
	}
}
