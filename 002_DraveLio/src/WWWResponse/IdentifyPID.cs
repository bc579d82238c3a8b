/*
 * Identifies a player by usn and nick and returns a ContentsOff block with one int per game
 * feature, from tutorials and ranked modes to shop, clan, mission and inbox. RefreshInfo carries
 * the same ContentsOff as contents_status, so both responses share this per-feature layout.
 */
using System;

namespace WWWResponse
{

    public class IdentifyPID : Empty
    {
        /// <summary>
        /// Eight fixed slot fields rather than an array, so a deck here always has exactly eight
        /// card positions.
        /// </summary>
        [Serializable]
        public struct Deck
        {
            public int deckid;
            public int slot1cardid;
            public int slot2cardid;
            public int slot3cardid;
            public int slot4cardid;
            public int slot5cardid;
            public int slot6cardid;
            public int slot7cardid;
            public int slot8cardid;
        }

        [Serializable]
        public struct Card
        {
            public int cardlevel;
            public int cardqty;
            public int cardid;
        }

        /// <summary>
        /// Each member is a plain int per feature; nothing here constrains or interprets the
        /// values.
        /// </summary>
        [Serializable]
        public struct ContentsOff
        {
            public int IngameTutorial;
            public int OutgameTutorial;
            public int Rank1Vs1;
            public int Normal2Vs2;
            public int CardTrading;
            public int Clan;
            public int ClanFriendshipBattle;
            public int Reward;
            public int Shop;
            public int Friend;
            public int TvArena;
            public int Mission;
            public int Inbox;
        }

        #region LOAD_PARAM
        public long   usn;
        public string nick;
        public ContentsOff contents_status;
        #endregion
    }
}
