/*
 * Table row describing one AI opponent: its identity, difficulty, revive cooldown tuning and deck.
 * The nine deck properties all read and write one eight-slot array, so loaded values land in decks
 * even though the array itself is not serialized.
 */
using System;
using UnityEngine;

public class AiInfoProperty : IProperty<int>
{
    public NmIntImpl AI_ID;
    public int FUNCTION_TYPE;
    public string NAME;
    public int FACTION;
    public int DIFFICULTY;
    public int AI_TIER_ID;
    public string AI_CONTROL;
    public string LEADER_AI;

    public float REVIVECOOLTIME_START;
    public float REVIVECOOLTIME_INCREASE;
    public float REVIVECOOLTIME_MAX;

    /// <summary>
    /// Slot 0 holds the leader and slots 1 to 7 hold the remaining deck cards.
    /// </summary>
    [NonSerialized] public readonly int[] decks;

    public AiInfoProperty()
    {
        decks = new int[8];
    }

    // 리더
    public int LEADERCARD_ID
    {
        set { decks[0] = value; }
        get { return decks[0]; }
    }

    public int DECK_1
    {
        set { decks[1] = value; }
        get { return decks[1]; }
    }

    public int DECK_2
    {
        set { decks[2] = value; }
        get { return decks[2]; }
    }

    public int DECK_3
    {
        set { decks[3] = value; }
        get { return decks[3]; }
    }

    public int DECK_4
    {
        set { decks[4] = value; }
        get { return decks[4]; }
    }

    public int DECK_5
    {
        set { decks[5] = value; }
        get { return decks[5]; }
    }

    public int DECK_6
    {
        set { decks[6] = value; }
        get { return decks[6]; }
    }

    public int DECK_7
    {
        set { decks[7] = value; }
        get { return decks[7]; }
    }

    public float BP_CONTROL;
    /// <summary>
    /// Counts only the seven non-leader slots; the decks array itself has eight entries.
    /// </summary>
    public readonly int DECK_LENGTH = 7;

    /// <summary>
    /// Uses AI_ID as the key through its conversion to int.
    /// </summary>
    public int GetKey() => AI_ID;
}
