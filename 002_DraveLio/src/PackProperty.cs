using UnityEngine;

/// <summary>
/// A card pack (PACK_LIST.csv): what it holds - gold and cash ranges, the number of cards, and up
/// to five fixed-grade card amounts - and how it is shown.
/// </summary>
public class PackProperty : IProperty<int>
{
    public NmIntImpl PACK_ID;
    public NmIntImpl PACK_TYPE;
    public NmIntImpl PACK_TIER;
    public NmIntImpl GOLD_MIN;
    public NmIntImpl GOLD_MAX;
    public NmIntImpl CASH_MIN;
    public NmIntImpl CASH_MAX;
    public NmIntImpl CARD_AMOUNT;
    public NmIntImpl FIX_AMOUNT_MAX;
    public NmIntImpl[] FIX_AMOUNT_LIST = new NmIntImpl[5];
    public NmIntImpl FIX_AMOUNT_1 { get { return FIX_AMOUNT_LIST[0]; } set { FIX_AMOUNT_LIST[0] = value; } }
    public NmIntImpl FIX_AMOUNT_2 { get { return FIX_AMOUNT_LIST[1]; } set { FIX_AMOUNT_LIST[1] = value; } }
    public NmIntImpl FIX_AMOUNT_3 { get { return FIX_AMOUNT_LIST[2]; } set { FIX_AMOUNT_LIST[2] = value; } }
    public NmIntImpl FIX_AMOUNT_4 { get { return FIX_AMOUNT_LIST[3]; } set { FIX_AMOUNT_LIST[3] = value; } }
    public NmIntImpl FIX_AMOUNT_5 { get { return FIX_AMOUNT_LIST[4]; } set { FIX_AMOUNT_LIST[4] = value; } }
    /// <summary>Above 0 when the pack can hold a wildcard, which its description notes.</summary>
    public NmIntImpl WILDCARD_NOTICE;
    public global::PACK_TYPE Type { get { return (global::PACK_TYPE)PACK_TYPE.Value; } }
    public string RESOURCE = default;
    public string EFFECT = default;
    public string RESOURCE_OPEN_SCENE = default;

    public int GetKey()
    {
        return PACK_ID;
    }

    /// <summary>
    /// The coins this pack drops in the running token event; null when no token event runs.
    /// </summary>
    public TokenEventDropData TokenDropData
    {
        get
        {
            if (!MainSystem.user.GameEvent.Token.IsOngoing())
                return null;
            return GameBridge.GetTokenEventDropData(MainSystem.user.GameEvent.Token.CurrentEvent.CoinId, PACK_ID);
        }
    }

    /// <summary>
    /// Returns the grade (one-based slot) of the index-th positive fixed amount. With amounts
    /// {0,3,0,2,0}, index 0 gives 2 and index 1 gives 4; 0 means there is no such grade.
    /// </summary>
    public int GetFixCardGrade(int index)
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
    /// The amount of the index-th positive fixed amount, matching GetFixCardGrade; 0 when there
    /// is none.
    /// </summary>
    public int GetFixCardAmount(int index)
    {
        int grade = GetFixCardGrade(index);
        return grade > 0 ? (int)FIX_AMOUNT_LIST[grade - 1] : 0;
    }
}
