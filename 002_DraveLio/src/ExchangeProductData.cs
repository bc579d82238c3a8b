/*
 * Describes an exchange offer as product data whose type is fixed to Gold and whose price is paid
 * in Cash. Most fields are plain settable values. The rest are constants: no sale, unlimited
 * stock, no preview or refresh, a display window from 0 to long.MaxValue, no image URL and no
 * specific correction. GetRefreshTime leaves its ref result unchanged.
 */
using UnityEngine;

public class ExchangeProductData : IProductData
{
    #region Inspector

    public string StoreId               { get; set; }

    public ProductCategoryEnum CategoryId    { get; set; }
    public int ProductId                { get; set; }
    public ProductEnum ProductType      { get { return ProductEnum.Gold; } }
    public int ProductValue             { get; set; }
    public string ProductName           { get; set; }
    public string ProductImage          { get; set; }

    public ProductPriceEnum PriceType   { get { return ProductPriceEnum.Cash; } }
    public int PriceOriginal             { get; set; }
    public string Money                 { get; set; }
    public bool IsLimited               { get; set; }
    public int ProductCount             { get; set; }
    public int PackageShowText          { get { return 0; } }
    #endregion

    #region IProductData
    /// <summary>
    /// Adds the sale share, rounded up, to the original price. Since Sale is always 0, a
    /// PriceOriginal of 500 gives 500 + CeilToInt(0) = 500.
    /// </summary>
    public int Price
    {
        get
        {
            int price = PriceOriginal;

            return price + Mathf.CeilToInt(price * Sale);
        }
    }

    public bool IsSale          { get { return false; } }
    public float Sale           { get { return 0.0f; } }
    /// <summary>
    /// With Sale fixed at 0 the first test always holds, so the text is the sale ribbon formatted
    /// with 0 when Price is above 0, and the free ribbon otherwise.
    /// </summary>
    public string SaleText      { get { return Sale < 1.0f && Price > 0 ? string.Format(StringTable.Get("SHOP_RIBBON_SALE"), Mathf.RoundToInt(Mathf.Abs(Sale) * 100)) : StringTable.Get("CARD_SHOP_RIBBON_FREE"); } }
    public float Bonus          { get; set; }
    public int Ribbon           { get; set; }

    public ProductStockEnum StockType   { get { return ProductStockEnum.Unlimited; } }
    public int Stock                    { get; set; }
    public int BuyCount                 { get; set; }
    public int BuyCountCurrent          { get; set; }
    /// <summary>
    /// StockType is always Unlimited here, so this is always false whatever Stock and BuyCount
    /// hold.
    /// </summary>
    public bool IsOutOfStock            { get { return StockType == ProductStockEnum.Limited && BuyCount >= Stock; } }

    public int TotalStock               { get; set; }
    public int TotalStockCurrent        { get; set; }

    public long PreviewTime             { get { return 0L; } }
    public long DisplayStartTime        { get { return 0L; } }
    public long DisplayEndTime          { get { return long.MaxValue; } }
    public long RefreshTime             { get { return long.MaxValue; } }

    public string DetailsInfo           { get; set; }
    public bool IsMessageBox            { get; set; }
    public WWWResponse.Shop.SpecificCorrection SpecificCorrection { get { return null; } }

    public int SpotCondition            { get; set; }

    public string GetImageUrl()
    {
        return string.Empty;
    }

    /// <summary>
    /// Has an empty body, so _result keeps the caller's value.
    /// </summary>
    public void GetRefreshTime( long _syncTime, bool _isServer, ref long _result )
    {
    }

    public int TextKey       { get; set; }
    public int Sort          { get; set; }
    #endregion

    #region Public

    public bool IsProbCorrectionItem()
    {
        return false;
    }

    public bool IsPersonalCardItem()
    {
        return false;
    }
    #endregion
}
