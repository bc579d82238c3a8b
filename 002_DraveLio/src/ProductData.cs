/*
 * Wraps one server shop product, keeping its type, value, stock, timing and buy counts in NmInt
 * and NmInt64 fields and exposing them through LocalProductData overrides. A mileage-priced card
 * product with a non-empty PersonalCard list is a season selector. For a selector,
 * SelectSeasonCard changes the card id that ProductValue returns, which also drives the preview
 * id. GetRefreshTime lets this product pull the shared next-refresh time earlier.
 */
using UnityEngine;
using System;

public class ProductData : LocalProductData
{
    /// <summary>
    /// The raw server goods_type is cast to ProductEnum without range checks.
    /// </summary>
    public override ProductEnum ProductType { get { return (ProductEnum)goodsType.Value; } }
    public override int ProductValue { get { return goodsValue; } }
    /// <summary>
    /// 시즌 상품 (분양상품) 선택형 여부
    /// </summary>
    public bool IsSeasonSelector
    {
        get
        {
            // All three conditions must hold; a null or empty PersonalCard disables selection.
            return
                PriceType == ProductPriceEnum.Mileage &&
                ProductType == ProductEnum.Card &&
                PersonalCard != null && PersonalCard.Length > 0;
        }
    }
    public override string ProductName
    {
        get
        {
            // Selectors get a "Select: " prefix on the base name.
            return IsSeasonSelector
                ? $"Select: {base.ProductName}"
                : base.ProductName;
        }
    }
    /// <summary>
    /// 시즌 상품 (분양상품) 획득 카드 선택
    /// </summary>
    /// <param name="cardId">카드 아이디</param>
    public bool SelectSeasonCard(int cardId)
    {
        // Rejects ids not in PersonalCard, and every id when the product is not a selector;
        // goodsValue then stays unchanged.
        if (!IsSeasonSelector || Array.IndexOf(PersonalCard, cardId) < 0)
        {
            return false;
        }
        // Overwrites the server goods value, so later ProductValue reads return the chosen card.
        goodsValue.Value = cardId;
        return true;
    }
    /// <summary>
    /// 시즌 상품 (분양상품) 미리보기는
    /// 별6 카드가 포함되므로 전용 카드 일러스트 사용
    /// </summary>
    public int SeasonSelectorPreviewCardId
    {
        get
        {
            if (!IsSeasonSelector)
            {
                // pass through
                return 0;
            }
            CardProperty card = GameBridge.GetCardProperty(ProductValue);
            if (card == null)
            {
                // pass through
                return 0;
            }
            // EX and SR map to fixed ids. Any other grade is added to 10000, so grade 3 gives
            // 10003. A zero return means there is no preview card.
            switch ((GradeType)(int)card.GRADE)
            {
                case GradeType.EX:
                    return 10005;
                case GradeType.SR:
                    return 10004;
                default:
                    return 10000 + (int)card.GRADE;
            }
        }
    }
    public override int Stock { get { return stock; } }
    public override int BuyCount { get { return buyCount; } set { buyCount.Value = value; } }
    public override int BuyCountCurrent { get { return curBuyCount; } set { curBuyCount.Value = value; } }
    /// <summary>
    /// A nonzero spot condition uses the server expire time instead of the base end time.
    /// </summary>
    public override long DisplayEndTime { get { return (SpotCondition != 0) ? (long)expireTime : base.DisplayEndTime; } }
    public override long RefreshTime { get { return refreshTime; } }
    public override int SpotCondition { get { return spotCondition; } }

    /// <summary>
    /// Not filled from the response; callers set it.
    /// </summary>
    public override int TotalStockCurrent { get; set; }

    NmInt goodsType = new NmInt(0);
    NmInt goodsValue = new NmInt(0);
    NmInt goodsCount = new NmInt(0);

    NmInt stock = new NmInt(0);
    NmInt64 refreshTime = new NmInt64(0L);
    NmInt buyCount = new NmInt(0);
    NmInt curBuyCount = new NmInt(0);
    NmInt spotCondition = new NmInt(0);
    NmInt64 expireTime = new NmInt64(0L);

    /// <summary>
    /// The goods id and resource go to the base class. Each field is copied from the matching
    /// response field, and PersonalCard is assigned directly.
    /// </summary>
    public ProductData(WWWResponse.Shop.Product _response, WWWResponse.Shop.Resource_ShopGoods _resource) : base(_response.goods_id, _resource)
    {
        goodsType.Value = _response.goods_type;
        goodsValue.Value = _response.goods_value;
        goodsCount.Value = _response.goods_count;

        stock.Value = _response.stock;
        refreshTime.Value = _response.next_refresh_time;
        buyCount.Value = _response.buy_cnt;
        spotCondition.Value = _response.spot_condition;
        expireTime.Value = _response.expire_time;

        PersonalCard = _response.personal_card;
    }

    public override void GetRefreshTime(long _syncTime, bool _isServer, ref long _result)
    {
        base.GetRefreshTime(_syncTime, _isServer, ref _result);

        // Narrows _result only for server syncs where this product refreshes after the sync time
        // but sooner than the current result. For example, sync 100, result 500 and refreshTime
        // 300 give 300. A refreshTime of 100 or less leaves 500.
        if (_isServer &&
            refreshTime > _syncTime &&
            refreshTime < _result)
        {
            _result = refreshTime;
        }
    }
}
