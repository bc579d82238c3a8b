/*
 * Wraps a shop goods resource record as product data for the shop UI, combining static resource
 * fields with per-user state such as buy count, stock and preview time. Prices are built in two
 * steps: GetPriceOriginal adds a capped per-purchase increment to the base price for a given buy
 * count, and Price or GetTotalPrice then apply the sale rate with upward rounding. Display times
 * are parsed from resource strings into Unix seconds. GetRefreshTime and GetPeriodTime together
 * find the next moment after a sync time when the product's visibility or rotation may change.
 */
using System;
using DraveLio.IAP;
using ShopUI;
using WWWResponse;
using WWWResponse.Shop;
using UnityEngine;

public class LocalProductData : IProductData
{
	#region Constructor

	public LocalProductData(int _goodsId, Resource_ShopGoods _resource)
	{
		goodsId.Value = _goodsId;
		resource = _resource;
	}

	public LocalProductData(Resource_GoodsPreview _response, Resource_ShopGoods _resource)
	{
		goodsId.Value = _response.goods_id;
		previewTime.Value = _response.preview_start_time;
		resource = _resource;
	}

	#endregion Constructor

	#region Member (Encrypt)

	/// <summary>
	/// Kept in NmInt/NmInt64 wrappers rather than plain fields; ProductId and PreviewTime read them
	/// through implicit conversion.
	/// </summary>
	private NmInt goodsId = new NmInt(0);
	private NmInt64 previewTime = new NmInt64(0);

	#endregion Member (Encrypt)

	#region Member

	protected Resource_ShopGoods resource;

	#endregion Member

	#region Common Property

	public string StoreId
	{
		get
		{
			return resource.google_id;
		}
	}

	public int PackageShowText
	{
		get
		{
			return resource.package_show_text;
		}
	}

	public int PrefabFormat
	{
		get
		{
			return resource.display_form;
		}
	}

	public ProductCategoryEnum CategoryId
	{
		get
		{
			// Raw resource integers are cast straight to the enum, so an unknown code yields an
			// unnamed enum value rather than an error.
			return (ProductCategoryEnum)resource.category;
		}
	}

	public int ProductId
	{
		get
		{
			return goodsId;
		}
	}

	public virtual int ProductValue
	{
		get
		{
			return resource.goods_value;
		}
	}

	public virtual int ProductCount
	{
		get
		{
			return resource.goods_count;
		}
	}

	public virtual string ProductName
	{
		get
		{
			return StringTable.GetGoods(TextKey);
		}
	}

	public virtual string ProductImage
	{
		get
		{
			return resource.spr_url;
		}
	}

	public virtual ProductPriceEnum PriceType
	{
		get
		{
			return (ProductPriceEnum)resource.price_type;
		}
	}

	public int EmptyDisplayOption
	{
		get
		{
			return resource.empty_display_option;
		}
	}

	public virtual int PriceOriginal
	{
		get
		{
			return GetPriceOriginal(BuyCount);
		}
	}

	public virtual int Price
	{
		get
		{
			int priceOriginal = PriceOriginal;
			// The sale rate is added as a signed fraction: original 99 with price_sale -0.25 gives
			// 99 + ceil(-24.75) = 99 - 24 = 75, so discounts round in the buyer's disfavour by at
			// most one unit.
			return priceOriginal + Mathf.CeilToInt(priceOriginal * resource.price_sale);
		}
	}

	public string Money
	{
		get
		{
			// Prefers the localized price from the store SKU; without one it falls back to
			// price_value in hundredths with a dollar sign, e.g. 499 becomes "$ 4.99".
			IAPSku iapSku = MainSystem.shop.GetSKUData(StoreId);
			if (iapSku != null)
			{
				return string.Format("{0} {1}", iapSku.getCurrencySymbol(), iapSku.getAmount());
			}
			float num = resource.price_value / 100f;
			return string.Format("{0} {1}", "$", StringTable.GetNumber("F2", num));
		}
	}

	public bool Promotion
	{
		get
		{
			return resource.new_goods_notice != 0;
		}
	}

	public int Recommand
	{
		get
		{
			return resource.recommend;
		}
	}

	public virtual bool IsSale
	{
		get
		{
			return Sale != 0f;
		}
	}

	public virtual float Sale
	{
		get
		{
			return resource.price_sale;
		}
	}

	public string SaleText
	{
		get
		{
			// A sale of 100% or more, or a final price of zero or less, shows the free ribbon
			// instead of a percentage.
			if (Sale >= 1f || Price <= 0)
			{
				return StringTable.Get("CARD_SHOP_RIBBON_FREE");
			}
			// Abs turns a discount such as -0.3 into 30 for the percent text.
			return string.Format(StringTable.Get("SHOP_RIBBON_SALE"), Mathf.RoundToInt(Mathf.Abs(Sale) * 100f));
		}
	}

	public float Bonus
	{
		get
		{
			return resource.bonus_rate;
		}
	}

	public virtual int Ribbon
	{
		get
		{
			return resource.ribbon;
		}
	}

	public ProductStockEnum StockType
	{
		get
		{
			if (Stock > 0)
			{
				return ProductStockEnum.Limited;
			}
			return ProductStockEnum.Unlimited;
		}
	}

	public bool IsOutOfStock
	{
		get
		{
			// Out of stock when a positive shared total stock has run out, or when a per-user
			// limit exists and BuyCount has reached it.
			return (TotalStock > 0 && TotalStockCurrent <= 0) || (StockType == ProductStockEnum.Limited && BuyCount >= Stock);
		}
	}

	public int TierMin
	{
		get
		{
			return resource.display_tier;
		}
	}

	public int TierMax
	{
		get
		{
			return Mathf.Max(TierMin, resource.display_tier_max);
		}
	}

	public int FactionId
	{
		get
		{
			return resource.display_faction;
		}
	}

	public long PreviewTime
	{
		get
		{
			return previewTime;
		}
	}

	public long DisplayStartTime
	{
		get
		{
			DateTime value;
			// If parsing fails, value stays DateTime.MinValue, so the result is a large negative
			// number and never counts as a future time.
			DateTime.TryParse(resource.display_start, out value);
			return Convert.ToInt64((value - new DateTime(1970, 1, 1)).TotalSeconds);
		}
	}

	public virtual long DisplayEndTime
	{
		get
		{
			DateTime value;
			DateTime.TryParse(resource.display_end, out value);
			return Convert.ToInt64((value - new DateTime(1970, 1, 1)).TotalSeconds);
		}
	}

	public bool IsLimited
	{
		get
		{
			return resource.is_limitted;
		}
	}

	public string DetailsInfo
	{
		get
		{
			return resource.details_Info;
		}
	}

	public bool IsMessageBox
	{
		get
		{
			return resource.goods_mail_send == 1;
		}
	}

	public int TextKey
	{
		get
		{
			return resource.resource_text_key;
		}
	}

	public virtual ProductEnum ProductType
	{
		get
		{
			return (ProductEnum)resource.goods_type;
		}
	}

	public virtual int Stock
	{
		get
		{
			return resource.stock;
		}
	}

	public virtual int BuyCount { get; set; }

	public virtual int BuyCountCurrent { get; set; }

	public virtual int TotalStock
	{
		get
		{
			return resource.total_stock;
		}
	}

	public virtual int TotalStockCurrent
	{
		get
		{
			return resource.total_stock;
		}
		set
		{
			// nop
		}
	}

	public virtual int SpotCondition { get; set; }

	public virtual long RefreshTime { get; set; }

	public int Sort
	{
		get
		{
			return resource.sort;
		}
	}

	#endregion Common Property

	public int[] PersonalCard { get; protected set; }

	#region CardPackage Property

	public bool IsEachBuy
	{
		get
		{
			return ProductType == ProductEnum.ScratchPackage;
		}
	}

	#endregion CardPackage Property

	#region Common Function

	public virtual int GetTotalPriceOriginal(int cnt)
	{
		int num = 0;
		// Sums per-unit prices for buy counts BuyCount through BuyCount + cnt - 1; with BuyCount 2
		// and cnt 3, units at counts 2, 3 and 4 are added, so escalating prices apply to each
		// further unit.
		for (int i = BuyCount; i < BuyCount + cnt; i++)
		{
			num += GetPriceOriginal(i);
		}
		return num;
	}

	public virtual int GetTotalPrice(int cnt)
	{
		int totalPriceOriginal = GetTotalPriceOriginal(cnt);
		return totalPriceOriginal + Mathf.CeilToInt(totalPriceOriginal * resource.price_sale);
	}

	public int GetPriceOriginal(int _buyCount)
	{
		int num = 0;
		if (resource.price_add != 0)
		{
			num += resource.price_add * _buyCount;
		}
		// price_add_limit caps the increment in its own sign direction; zero means uncapped. With
		// price_value 100, price_add 10, limit 30 and buy count 5, the increment 50 is capped to
		// 30, giving 130.
		if (resource.price_add_limit < 0 && num < resource.price_add_limit)
		{
			num = resource.price_add_limit;
		}
		else if (resource.price_add_limit > 0 && num > resource.price_add_limit)
		{
			num = resource.price_add_limit;
		}
		return resource.price_value + num;
	}

	public string GetImageUrl()
	{
		ProductEnum productType = ProductType;
		// Currency and booster goods use no remote image, so an empty path is returned.
		if (productType == ProductEnum.Gold || productType == ProductEnum.Cash || productType == ProductEnum.PremiumBooster)
		{
			return string.Empty;
		}
		// A value of "0" is treated the same as a missing url.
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

	/// <summary>
	/// Lowers _result to the earliest of display start, display end and the next period boundary
	/// that lies strictly after _syncTime; the caller seeds _result, so repeated calls across
	/// products leave the soonest refresh moment.
	/// </summary>
	public virtual void GetRefreshTime(long _syncTime, bool _isServer, ref long _result)
	{
		long displayStartTime = DisplayStartTime;
		long displayEndTime = DisplayEndTime;
		long periodTime = GetPeriodTime(_syncTime, resource.refresh_time);
		if (displayStartTime > _syncTime && displayStartTime < _result)
		{
			_result = displayStartTime;
		}
		if (displayEndTime > _syncTime && displayEndTime < _result)
		{
			_result = displayEndTime;
		}
		if (periodTime > _syncTime && periodTime < _result)
		{
			_result = periodTime;
		}
	}

	public long GetPeriodTime(long _syncTime, int _interval)
	{
		// An interval of 0 means one refresh per day, at the following midnight.
		if (_interval == 0)
		{
			_interval = 24;
		}
		DateTime dateTime = new DateTime(1970, 1, 1);
		DateTime dateTime2 = dateTime.AddSeconds(_syncTime);
		DateTime date = dateTime2.Date;
		int num = _interval;
		// Steps through multiples of the interval in hours from midnight of the sync day and
		// returns the first one not before the sync time: sync at 10:30 with interval 6 checks
		// 06:00 then returns 12:00. An interval over 24 never enters the loop and yields 0.
		while (num <= 24)
		{
			DateTime dateTime3 = date.AddHours(num);
			if (dateTime3 >= dateTime2)
			{
				return Convert.ToInt64((dateTime3 - dateTime).TotalSeconds);
			}
			num += _interval;
		}
		return 0L;
	}

	#endregion Common Function

	public bool IsProbCorrectionItem()
	{
		SpecificCorrectionChart nowTimeCorrectionInfo = CardPackProbUpPopup.GetNowTimeCorrectionInfo(ProductValue);
		// A zero begin or end time means no correction window is active for this product value.
		if (nowTimeCorrectionInfo.BeginTime == 0L || nowTimeCorrectionInfo.EndTime == 0L)
		{
			return false;
		}
		SpecificCorrection specificCorrection = MainSystem.shop.GetSpecificCorrection(ProductValue);
		return specificCorrection != null && specificCorrection.update_chart_list != null && specificCorrection.update_chart_list.Length != 0;
	}

	public bool IsPersonalCardItem()
	{
		// Mileage-priced card products never count as personal-card items, whatever PersonalCard
		// holds.
		return !(PriceType == ProductPriceEnum.Mileage && ProductType == ProductEnum.Card) && PersonalCard != null && PersonalCard.Length != 0;
	}
}
