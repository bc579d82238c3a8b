/*
 * An AI user's level and deck card ids; deckinfo starts as an empty list.
 */
using System.Collections.Generic;

public class PktAiLevelInfo
{
    public long usn;
    public int level;
    public List<int> deckinfo;

    public PktAiLevelInfo()
    {
        deckinfo = new List<int>();
    }
}
