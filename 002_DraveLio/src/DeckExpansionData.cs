/*
 * Price record for one deck expansion, keyed and slotted by DECK_ID through IProperty<int>.
 */
using UnityEngine;

public class DeckExpansionData : IProperty<int>
{
    public int DECK_ID;
    public int PRICE_TYPE;
    public int PRICE_VALUE;

    public int GetSlot
    {
        get { return DECK_ID; }
    }

    public int GetKey()
    {
        return DECK_ID;
    }
}
