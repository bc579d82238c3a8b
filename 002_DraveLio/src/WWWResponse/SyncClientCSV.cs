/*
 * Client table sync. result is one ClientCSV whose fields are all strings named after tables. They
 * cover missions and guild missions, stages, cards and units, tiers, packs, arcade and board game
 * events, pick-winner and coin events, AI settings, exchange and level-up data. No string is
 * parsed here.
 */
using System;

namespace WWWResponse
{

    public class SyncClientCSV : Empty
    {
        /// <summary>
        /// Thirty-five string fields, one per table; adding a table means adding a field here.
        /// </summary>
        [Serializable]
        public class ClientCSV
        {
            public string FREE_MATCHING_EVENT;
            public string PLAYPACK_REWARD;
            public string STAGE_LIST;
            public string MISSION_LIST;
            public string MISSION_GUILD_SCHEDULE;
            public string MISSION_GUILD;
            public string MISSION_DAILY_LIST;
            public string MISSION_DAILY_GROUP;
            public string MISSION_GROUP;
            public string ARCADE_MODE_SUCCESS_FAIL_CHECK;
            public string AI_INFO;
            public string CARD_MATERIAL;
            public string CARD_LIST;
            public string PICK_WINNER_CONFIG;
            public string PICK_WINNER_EVENT;
            public string UPGRADE_TYPE_CSV;
            public string PVE_TACTICAL_LIST;
            public string PACK_LIST;
            public string TIER_REWARD;
            public string TIER_LIST;
            public string UNIT_LIST;
            public string EXCHANGE;
            public string LEVEL_UP;
            public string AI_BIAS_LEVEL;
            public string ARCADE_MODE_REWARD;
            public string COIN_EVENT_CONFIG;
            public string COIN_EVENT_DROP;
            public string DRAFT_TABLES;
            public string INBOX_LIST;
            public string MISSION_GUILD_REWARD;
            public string PICK_LIST;
            public string STAGE_ROTATION;
            public string BOARDGAME_EVENT_PLAY;
            public string BOARDGAME_EVENT_REWARD;
            public string BOARDGAME_EVENT_COMPLETE;

        }

        public ClientCSV result;
    }
}
