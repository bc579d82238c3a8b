/*
 * Holds values that are set during play and kept until they are read and reset: faction level-ups
 * keyed by team, a battle reward, a tier move, a first-promotion reward and a card tab slot to
 * unlock. The constructor runs Clear. A new instance therefore starts with both faction entries at
 * -1, an empty reward, no tier move, no promotion reward and a slot of -1. The nested types
 * describe the reward contents and the kinds of tier move.
 */
using System.Collections.Generic;

public class DelayedData
{
    /// <summary>
    /// Keyed by TeamType.ToInt(). Clear writes the Dark and Light keys, so both keys exist from
    /// construction on.
    /// </summary>
    public Dictionary<int, int> FactionLevelUp = new Dictionary<int, int>();

    public bool LadderFinished;

    public BattleRewardData BattleReward = new BattleRewardData();

    /// <summary>
    /// Starts at -1, and Clear sets it back to -1.
    /// </summary>
    private int _unlockCardTabSlot = -1;

    public TIER_MOVE TierMove;

    private FirstPromotionReward _first_promotion_reward;

    public FirstPromotionReward First_promotion_reward
    {
        get { return _first_promotion_reward; }
        set { _first_promotion_reward = value; }
    }

    public int UnlockCardTabSlot
    {
        get { return _unlockCardTabSlot; }
        set { _unlockCardTabSlot = value; }
    }

    public DelayedData()
    {
        Clear();
    }

    public void Clear()
    {
        // Indexer assignment adds the key or overwrites it, so calling Clear again does not fail
        // on existing keys, as Add would.
        FactionLevelUp[TeamType.Dark.ToInt()] = -1;
        FactionLevelUp[TeamType.Light.ToInt()] = -1;
        BattleReward.Clear();
        TierMove = TIER_MOVE.NONE;
        _first_promotion_reward = null;
        UnlockCardTabSlot = -1;
    }

    /// <summary>
    /// Serializable. Its card_list starts null, unlike BattleReward's list, which is created empty.
    /// </summary>
    [System.Serializable]
    public class FirstPromotionReward
    {
        public int pack_id;
        public int added_cash;
        public int added_gold;
        public List<WWWResponse.AddedCard> card_list;
    }
    
    public enum TIER_MOVE
    {
        /// <summary>
        /// NONE is 0, so default(TIER_MOVE) equals NONE.
        /// </summary>
        NONE = 0,
        TIER_UP = 1,
        GRADE_UP = 2,
        TIER_DOWN = 3,
        GRADE_DOWN = 4,
    }
    public class BattleRewardData
    {
        public int PackId;
        public int SlotId;
        public BattleEnum BattleType;
        public int Gold;
        public int Cash;
        public int EventToken;
        public int EventTokenId;

        public List<CardInfo> CardList = new List<CardInfo>();

        public struct CardInfo
        {
            public int Id;
            public int Count;
        }

        /// <summary>
        /// Stores the caller's list reference without copying its items, so a later Clear empties
        /// that same list. PackId and SlotId are left as they were.
        /// </summary>
        public void SetReward(int _gold, int _cash, int _eventToken, int _eventTokenId, List<CardInfo> _cardList, BattleEnum _battleType)
        {
            Gold = _gold;
            Cash = _cash;
            EventToken = _eventToken;
            EventTokenId = _eventTokenId;
            CardList = _cardList;
            BattleType = _battleType;
        }

        public void Clear()
        {
            PackId = 0;
            SlotId = 0;
            BattleType = BattleEnum.Off_None;
            Gold = 0;
            Cash = 0;
            EventToken = 0;
            EventTokenId = 0;
            // Empties the current list in place rather than replacing it.
            CardList.Clear();
        }
    }
}
