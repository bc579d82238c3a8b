/// <summary>
/// Holds one term reward from a server response. The goods ID, type and value are copied in, while
/// TermTime and ExpireTime stay zero here.
/// </summary>
public class TermData
{
    public ProductEnum GoodsType;
    public NmInt GoodsId = new NmInt(0);
    public NmInt GoodsValue = new NmInt(0);
    public NmInt64 TermTime = new NmInt64(0);
    public NmInt64 ExpireTime = new NmInt64(0);

    public TermData(WWWResponse.Reward.Term _response)
    {
        this.GoodsId.Value = _response.term_id;
        this.GoodsType = (ProductEnum)_response.goods_type;
        this.GoodsValue.Value = _response.term_value;
    }
}
