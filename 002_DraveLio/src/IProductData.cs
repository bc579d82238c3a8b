/// <summary>
/// A shop product as the shop screens see it, whether it comes from the shop table
/// (LocalProductData), the token event shop (TokenEventProductData) or the exchange shop
/// (ExchangeProductData).
/// </summary>
public interface IProductData
{
    int ProductId { get; }
    ProductEnum ProductType { get; }
    int ProductValue { get; }
    int ProductCount { get; }
    string ProductName { get; }
    string ProductImage { get; }
    string StoreId { get; }
    int TextKey { get; }
    string DetailsInfo { get; }
    int Sort { get; }
    int Ribbon { get; }
    float Bonus { get; }
    ProductPriceEnum PriceType { get; }
    int Price { get; }
    int PriceOriginal { get; }
    string Money { get; }
    bool IsSale { get; }
    string SaleText { get; }
    int PackageShowText { get; }
    bool IsMessageBox { get; }
    ProductStockEnum StockType { get; }
    int Stock { get; }
    int TotalStock { get; }
    int TotalStockCurrent { get; }
    int BuyCount { get; set; }
    int BuyCountCurrent { get; set; }
    bool IsLimited { get; }
    bool IsOutOfStock { get; }
    long DisplayStartTime { get; }
    long DisplayEndTime { get; }
    long PreviewTime { get; }
    long RefreshTime { get; }
    int SpotCondition { get; }
    string GetImageUrl();
    void GetRefreshTime(long _syncTime, bool _isServer, ref long _result);
    bool IsPersonalCardItem();
    bool IsProbCorrectionItem();
}
