/*
 * Ladder ranking page: a single my_info entry, list and top_user as Player arrays, and
 * season_info. Player adds computed helpers over its raw fields, and RewardLadderRanking reuses
 * the same Player struct.
 */
using System;

namespace WWWResponse
{
    using UnityEngine;

    public class LadderRankingList : Empty
    {
        [Serializable]
        public struct Player
        {
            public long   Usn       { get { return id; } }
            /// <summary>
            /// Built again on every read: nick_name goes through WWWHelper.UrlDecode, then
            /// Util.NickName.WithoutGuestWord. Nothing is cached, and PartyPerson.GetUserName uses
            /// the same chain.
            /// </summary>
            public string Name      { get { return Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(nick_name)); } }

            public long   id;
            public int    card_id;
            public int    foil_id;
            public string clan_name;
            public string nick_name;
            public int    lv;
            public int    rank;
            public float  percentage;
            public int    country_emblem;
            public int    old_rank;
            public int    score;
            public int    tier;
            public int    tier_grade;

            /// <summary>
            /// Rounds up, then clamps to 0..100. 37.2 gives 38, 0.3 gives 1, 100.4 gives 101 and
            /// then 100, and -2.5 gives -2 and then 0.
            /// </summary>
            public int GetReadablePercentage()
            {
                return Mathf.Clamp(Mathf.CeilToInt(percentage), 0, 100);
            }
        }

        #region LOAD_PARAM
        public Player   my_info;
        public Player[] list;
        public Player[] top_user;
        public LadderRankingSeasonInfo season_info;        
        #endregion
    }
}
