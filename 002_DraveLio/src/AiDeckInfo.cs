/*
 * LeaderID returns the first deck entry, or 0 when the array is empty.
 */
using System;

[Serializable]
public class AiDeckInfo
{
    public int aiId;
    public int[] deckIds;

    public int LeaderID => deckIds.Length > 0 ? deckIds[0] : 0;
}
