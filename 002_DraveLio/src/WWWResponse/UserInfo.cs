/*
 * Player profile: nick, clan fields, mission_point and an overall ranking, plus one Faction record
 * each for dark and light. Each Faction holds level, leader, a Deck array of lv, card_id and
 * foil_id entries, tier and ranking points, experience, and single and multi play statistics.
 */
using System;

namespace WWWResponse
{

    public class UserInfo : Empty
    {
        [Serializable]
        public struct Deck
        {
            public int lv;
            public int card_id;
            public int foil_id;
        }

        /// <summary>
        /// Faction is a class, so dark_faction or light_faction can be null and needs a check
        /// before use, unlike the struct Deck entries.
        /// </summary>
        [Serializable]
        public class Faction
        {
            public int lv;
            public int leader;
            public Deck[] deck;
            public int tier;
            public int ranking_point;
            public int highest_ranking_point;
            public int top_grade;
            public long exp;
            public int win;
            public int play_count;
            public int highest_ranking;
            public int multi_play_count;
            public int multi_win_count;
            public int multi_draw_count;
            public int multi_lose_count;
            public int multi_win_st;
            public int multi_draw_st;
            public int multi_lose_st;
        }

        #region LOAD_PARAM
        public string   nick;
        public string clan_name;
        public int mission_point;
        public int clan_member_grade;        
        /// <summary>
        /// clan_no is an int here, while Login and RefreshInfo declare it as long.
        /// </summary>
        public int clan_no;
        public Faction dark_faction;
        public Faction light_faction;
        public int      ranking;        
        #endregion
    }
}
