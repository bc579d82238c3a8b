using TordeVia;
using System;
using UnityEngine;

#region Resource_ExtendCard

/// <summary>
/// 확장 카드 정보, 리소스 정보
///     - API_Shop_ResourceList
/// </summary>
public struct ExtendCardProperty : IComparable<ExtendCardProperty>
{
    /// <summary>
    /// Fields are copied one to one from the shop resource list response.
    /// </summary>
    public int CHART_ID;            // (int) 차려지 고유 ID.
    public int FACTION_TYPE;        // (int) 계승진영타입.
    public int GOODS_ID;            // (int) 상품 고유 ID.
    public int STEP;                // (int) 재료 유닛의 카드 레벨.

    #region Methods

    public ExtendCardProperty(WWWResponse.Shop.Resource_ExtendCard _data)
    {
        CHART_ID = _data.chartID;
        FACTION_TYPE = _data.factionType;
        GOODS_ID = _data.goodsID;
        STEP = _data.step;
    }

    /// <summary>
    /// Orders by STEP only, so sorting puts lower material card levels first and entries with equal
    /// steps are left in any order.
    /// </summary>
    public int CompareTo(ExtendCardProperty _r)
    {
        return STEP.CompareTo(_r.STEP);
    }

    #endregion
}
#endregion


#region Product_ExtendCard

/// <summary>
/// 확장 카드 정보, 상품 확장 소재 정보
///     - API_Product_ExtendCardList
/// </summary>
public class ExtendCardUserData
{
    public int ChartId
    {
        get;
        private set;
    }                               // (int) 차려지 고유 ID.

    public int FactionId
    {
        get;
        private set;
    }                               // (int) 계승진영타입.

    public int Step
    {
        get;
        private set;
    }                               // (int) 재료 유닛의 카드 레벨.

    public int GoodsId
    {
        get;
        set;
    }                               // (int) 상품 고유 ID.

    public long ExpireTime
    {
        get;
        private set;
    }                               // (long) 재료 유닛 만료 시간.

    public ExtendCardUserData(WWWResponse.Shop.Product_ExtendCard _data)
    {
        ChartId = _data.chart_id;
        FactionId = _data.faction_type;
        Step = _data.step;
        ExpireTime = _data.expire_time;

        // GoodsId is left at -1, meaning not assigned yet, because the response does not carry it;
        // it is the only property with a public setter.
        GoodsId = -1;
    }
}
#endregion
