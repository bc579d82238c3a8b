/*
 * Login response. It carries identity fields (sid, usn, hash, timestamp, nick), clan data,
 * balances, per-faction experience, tiers, wins and ranking points, and the full card, deck,
 * inventory and equipment lists. Several nested structs defined here are reused across the
 * response set: Mission, DailyMissionInfo and WeeklyMissionInfo in Mission, Item in
 * RuneMaterialSell, EquipItem in RuneEquip and RuneSell, TutorialInfo and Deck in TutorialStep,
 * and MissionPack in OpenFreeSlot and PlayPackReward. Changing a field here changes those payloads
 * too.
 */
using System;

namespace WWWResponse
{

    public class Login : Empty
    {
        #region LOAD_PARAM
        /// <summary>
        /// Owned card stack: count in cnt, level, foil_id and training step for one card_id.
        /// </summary>
        [Serializable]
        public struct Card
        {
            public int cnt;
            public int lv;
            public int card_id;
            public int foil_id;
            public int training_step;
        }

        [Serializable]
        public struct Item
        {
            public int item_id;
            public int item_qty;
        }

        [Serializable]
        public struct Ladder
        {
            public int ladder_reward;
            public int dark_ranking;
            public int light_ranking;
        }

        /// <summary>
        /// Flat deck layout. Each entry is one card in one slot of one deck group, so a full deck
        /// spans several entries that share deck_group, unlike IdentifyPID.Deck with its eight slot
        /// fields.
        /// </summary>
        [Serializable]
        public struct Deck
        {
            public int deck_group;
            public int slot_id;
            public int card_id;
        }

        /// <summary>
        /// Mission progress entry. reward_pick nests a PickList, so each entry carries its own pick
        /// counts and card list.
        /// </summary>
        [Serializable]
        public struct Mission
        {
            public int group_id;
            public int reward_state;
            public int mission_id;
            public int group_type;
            public int mission_type;
            public int current_value;
            public PickList reward_pick;
        }

        /// <summary>
        /// reward_pick_card_list is an array inside a struct. Copying a PickList copies only the
        /// array reference, so both copies share the same card list.
        /// </summary>
        [Serializable]
        public struct PickList
        {
            public int reward_pick_count;
            public int reward_cash;
            public int reward_gold;
            public int[] reward_pick_card_list;
        }

        /// <summary>
        /// Shared by mission_daily and board_mission_daily in Mission: an open time, the current
        /// day-of-week value and the DailyMission entries.
        /// </summary>
        [Serializable]
        public struct DailyMissionInfo
        {
            public long   mission_open_time;
            public int    mission_current_dayofweek;
            public DailyMission[] mission_daily_list;
        }

        /// <summary>
        /// This one entry type serves both the daily and the weekly lists; WeeklyMissionInfo reuses
        /// it with next_reset_time in place of an open time.
        /// </summary>
        [Serializable]
        public struct DailyMission
        {
            public int    condition1;
            public int    condition2;
            public int    condition_value;
            public int    mission_type;
            public int    reward_point;
            public int    reward_state;
            public int    mission_id;
            public int    current_value;
            public long   update_time;
            public long   reward_time;
        }

        [Serializable]
        public struct WeeklyMissionInfo
        {
            public long   next_reset_time;            
            public DailyMission[] mission_weekly_list;
        }

        [Serializable]
        public struct TutorialInfo
        {
            public int type;
            public int step;
        }

        /// <summary>
        /// Unlike the int flag fields elsewhere, lock_yn and equip_yn are bools; isn is a long
        /// beside the int equip_item_id.
        /// </summary>
        [Serializable]
        public struct EquipItem
        {
            public long isn;
            public int equip_item_id;
            public bool lock_yn;
            public bool equip_yn;
        }

        /// <summary>
        /// Slot state; OpenFreeSlot and PlayPackReward both return one as open_slot_info.
        /// </summary>
        [Serializable]
        public struct MissionPack
        {
            public int slot_id;
            public int complete_cnt;
            public int acc_Count;
            public long open_time;
            public int play_point;
        }

        //-----------------------------------------

        public int open_start;
        public string   sid;
        public long     usn;
        public string   hash;
        public string   timestamp;
        public string   nick;
        public long     clan_no;
        public int clan_member_grade;        
        public long     gold;
        public long     cash;
        public long     mileage;
        /// <summary>
        /// Most progression stats come in dark_ and light_ pairs, one per faction;
        /// RefreshInfo.LadderRanking and UserInfo use the same split.
        /// </summary>
        public long     dark_exp;
        public long     light_exp;
        public int dark_tier_code;
        public int light_tier_code;
        public int highest_tier_id;
        public int dark_win;
        public int light_win;
        public int dark_mental_point;
        public int light_mental_point;
        public TutorialInfo[] tutorialinfo;
        public int battle_reward_count;
        public int selected_deck_group;
        public Card[] card_list;        
        public Deck[] deck_list;
        public string gameinfo;
        public int light_ranking_point;
        public int dark_ranking_point;        
        public Ladder ladder_ranking;
        public LadderRankingSeasonInfo season_info;
        public Reward.Term[] term_service;
        public Notice[] notice;        
        public long now;
        public int user_state;
        public int attended_day_count;
        public ServerInfo server_info;
        public string clan_name;        
        public int mission_point;
        public Item[] inventory;        
        public EquipItem[] equipment_inventory;
        public int max_equipment_slot;
        public RewardInfo[] reward_info;
        public RewardItem reward_item;
        public RuneDungeon.ClearInfo[] stage_clear;
        public int my_clan_join_req_count;
        public DonationInfo donation_info;
        #endregion LOAD_PARAM
    }
}
