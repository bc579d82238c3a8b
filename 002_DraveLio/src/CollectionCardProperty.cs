/*
 * Table row linking a mission group to a card and a character mission, keyed by MISSION_GROUP_ID.
 */
using UnityEngine;


public class CollectionCardProperty : IProperty<int>
{
    public int MISSION_GROUP_ID;
    public int CARD_ID;
    public int CHARACTER_MISSION_ID;

    public int GetKey() { return MISSION_GROUP_ID; }
}
