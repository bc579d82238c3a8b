/*
 * Holds one rune pack definition row: pack id and type, gold and cash ranges, rune amount, and
 * five fixed amounts kept in an array. The FIX_AMOUNT_1 to FIX_AMOUNT_5 properties alias that
 * array.
 */
using UnityEngine;

public class RunePackProperty : IProperty<int>
{
    public NmIntImpl RUNE_PACK_ID;
    public NmIntImpl RUNE_PACK_TYPE;
    public NmIntImpl GOLD_MIN;
    public NmIntImpl GOLD_MAX;
    public NmIntImpl CASH_MIN;
    public NmIntImpl CASH_MAX;
    public NmIntImpl RUNE_AMOUNT;
    public NmIntImpl FIX_AMOUNT_MAX;
    public NmIntImpl[] FIX_AMOUNT_LIST = new NmIntImpl[5];
    /// <summary>
    /// Each property reads and writes its matching array slot, so loaders and GetFixGrade see the
    /// same values.
    /// </summary>
    public NmIntImpl FIX_AMOUNT_1 { get { return FIX_AMOUNT_LIST[0]; } set { FIX_AMOUNT_LIST[0] = value; } }
    public NmIntImpl FIX_AMOUNT_2 { get { return FIX_AMOUNT_LIST[1]; } set { FIX_AMOUNT_LIST[1] = value; } }
    public NmIntImpl FIX_AMOUNT_3 { get { return FIX_AMOUNT_LIST[2]; } set { FIX_AMOUNT_LIST[2] = value; } }
    public NmIntImpl FIX_AMOUNT_4 { get { return FIX_AMOUNT_LIST[3]; } set { FIX_AMOUNT_LIST[3] = value; } }
    public NmIntImpl FIX_AMOUNT_5 { get { return FIX_AMOUNT_LIST[4]; } set { FIX_AMOUNT_LIST[4] = value; } }
    public PACK_TYPE Type { get { return (PACK_TYPE)RUNE_PACK_TYPE.Value; } }
    public string RESOURCE = default;
    public string RESOURCE_EFFECT = default;
    public string RESOURCE_SMALL = default;

    public int GetKey()
    {
        return RUNE_PACK_ID;
    }

    /// <summary>
    /// Returns the 1-based slot of the index-th positive fixed amount, or 0 when there is none.
    /// Amounts 0, 3, 0, 2, 0 give 2 for index 0, 4 for index 1 and 0 for index 2.
    /// </summary>
    public int GetFixGrade(int index)
    {
        if (index >= FIX_AMOUNT_LIST.Length || index < 0)
            return 0;

        int inx = -1;
        for (int i = 0; i < FIX_AMOUNT_LIST.Length; i++)
        {
            if (FIX_AMOUNT_LIST[i] > 0)
            {
                inx++;
                if (inx == index)
                    return (i+1);
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the raw amount at that slot, or 0 for an index outside 0 to 4.
    /// </summary>
    public int GetFixAmount(int index)
    {
        if (index >= FIX_AMOUNT_LIST.Length || index < 0)
            return 0;

        return FIX_AMOUNT_LIST[index];
    }
}
