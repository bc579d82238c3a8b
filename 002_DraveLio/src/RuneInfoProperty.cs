/// <summary>
/// Holds one rune's table values as NmIntImpl fields and gives REFERENCE_KEY, converted to int, as
/// its IProperty key.
/// </summary>
public class RuneInfoProperty : IProperty<int>
{
    public NmIntImpl REFERENCE_KEY;
    public NmIntImpl GOODS_TYPE;
    public NmIntImpl EQUIP_VALUE;
    public NmIntImpl EQUIP_GRADE;
    public NmIntImpl  RUNE_NEED_EXP;
    public NmIntImpl  RUNE_FEED_EXP;
    public NmIntImpl  RUNE_SELL_PRICE;
    public NmIntImpl  RUNE_OPTION_PRICE;
    public NmIntImpl  RUNE_PROMOTION_PRICE;

    public int GetKey()
    {
        return REFERENCE_KEY;
    }
}
