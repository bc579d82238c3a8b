/*
 * Serializable holder of a usn, card ID array and foil ID.
 */
using System;

[Serializable]
public class DeckSettingInfo
{
    public long usn;
    public int[] cards;
    public int foil_id;
}
