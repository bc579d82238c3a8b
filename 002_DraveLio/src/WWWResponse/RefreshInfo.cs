using System;

namespace WWWResponse
{   
    /// <summary>
    /// Periodic refresh of player state. It extends Mission, so it also carries mission progress.
    /// </summary>
    public class RefreshInfo : Mission
    {
        #region LOAD_PARAM
        [Serializable]
        public struct InboxCount
        {
            public int new_message_count;
            public int old_message_count;
        }

        /// <summary>
        /// Dark and light pairs, as in Login.
        /// </summary>
        [Serializable]
        public struct LadderRanking
        {
            public int dark_tier_code;
            public int light_tier_code;
            public int dark_ranking_point;
            public int light_ranking_point;
            public int dark_mental_point;
            public int light_mental_point;
            public int ranking;
            public int dark_ranking;
            public int light_ranking;
        }

        [Serializable]
        public struct PlayCount
        {
            public int dark_play_count;
            public int light_play_count;
        }

        /// <summary>
        /// A class, not a struct, so missing entries in an array are null.
        /// </summary>
        [Serializable]
        public class CardDecomposeInfo
        {
            public int  card_grade;
            public int  count;
            /// <summary>
            /// Time until which decomposing cards of this grade is not available.
            /// </summary>
            public long next_available_time;
        }

        /// <summary>
        /// Level caps per tier, one limit per card grade.
        /// </summary>
        [Serializable] // Frontier & Competitive caps policy
        public class RankedTierCaps
        {
            public int tier;
            public int common;
            public int rare;
            public int epic;
            public int unique;
            public int legendary;
            public int towers;
        }

        /// <summary>
        /// Read the tiers only when enabled is true.
        /// </summary>
        [Serializable]
        public class RankedCapsPolicy
        {
            public bool enabled;
            /// <summary>
            /// Tiers from this value upward have no caps.
            /// </summary>
            public int uncapped_from_tier;
            public RankedTierCaps[] tiers;
        }

        /// <summary>
        /// One arcade mode window between dt_start and dt_end.
        /// </summary>
        [Serializable]
        public struct ArcadeMode
        {
            /// <summary>
            /// Pass this back when settling results so that the reward is matched to this mode.
            /// </summary>
            public int  unique_id;          //  이번 모드의 유니크 아이디, 이 값은 결과 정산 시 리워드 쪽으로 넘어가게 되는 값    
            public int  mode_id;            //  어떤 모드인지 식별하기 위한 값
            
            public long dt_start;           //  모드 시작 시간
            public long dt_end;             //  모드 종료 시간

            // 아래부터 정보 없을 경우 -1 값으로 내려옴
            public int normal_complate_chk; //  비챌린지 모드 결과 체크 시 해당 결과가 내려옴
            public int challenge_complate_chk; //  챌린지 모드 결과 체크 시 해당 결과가 내려옴
            public int normal_reward;       //  클리어 보상 사용 여부 [ 0 - 이벤트 보상 내려가지 않은 상태(결과 정보 업데이트 필요), 1 - 이벤트 보상 내려온 상태]
            public int challenge_reward;    //  챌린지 클리어 보상 사용 여부 [ 0 - 이벤트 보상 내려가지 않은 상태(결과 정보 업데이트 필요), 1 - 이벤트 보상 내려온 상태]
            public int free_matching_group_id;  //  모드의 최초 진입점이 되는 free matching 인덱스 값
            /// <summary>
            /// Only values 1 to 4 are listed.
            /// </summary>
            public int open_type;           // 열림 조건 1 : 기본 열림 조건, 2 : 클리어 동시 열림, 3 : 클리어 기준 시간이 지난 후 열기, 4 : 지정된 미션을 깼을때
        }

        /// <summary>
        /// The player's result for one arcade mode.
        /// </summary>
        [Serializable]
        public struct ArcadeState
        {
            /// <summary>
            /// A negative value marks a placeholder entry and not a real result, so skip those
            /// entries.
            /// </summary>
            public int  unique_id;          //  게임의 유니크 아이디와 일치 해당 값이 음수일 경우는 구조체 값 자체가 없을 때의 더미값
            public int  mode_id;            //  게임의 모드 아이디와 일치
            public bool is_challenge;       //  이번 결과가 챌린지 모드인지 검증하기 위한 값
            public int  win_count;          //  이 모드의 승리 횟수 검증용
            public int  lose_count;         //  이 모드의 패배 횟수 검증용
            public int  draw_count;         //  이 모드의 무승부 횟수 검증용
            public int  is_reward;          //  보상을 챙겼는지 확인하는 값 ( 0 = 보상 못챙김, 1 = 보상 챙김 )
            public long dt_reward;          //  챙겨간 보상 시각
            public int  user_tier;          //  유저의 티어
        }

        /// <summary>
        /// Term mission groups, each with a display window.
        /// </summary>
        [Serializable]
        public struct Term_mission_info
        {
            [Serializable]
            public struct Mission_info
            {
                public int mission_id;           //  임무 id
                /// <summary>
                /// A non-zero value chains this mission to a follow-up mission.
                /// </summary>
                public int next_mission_id;      //  다혐 임무가 있을 경우 후속 임무
                public int mission_group_id;     //  상위 활성화 조건
                public int mission_sort;         //  목록 표시 순서
                public int mission_type;         //  임무 타입
                public int condition1;           //  임무수행조건1
                public int condition2;           //  임무수행조건2
                public int condition3;           //  임무수행조건3
                public int mission_value;        //  목표 수치/값
                public int reward_type;          //  보상 타입
                public int reward_id;            //  보상 아이템 id
                public int reward_value;         //  보상 수치/값
                /// <summary>
                /// 0 means claimed once, 1 means claimed on success, and 2 means it repeats.
                /// </summary>
                public int mission_reward_type;  //  임무 보상 타입 ( 0 : 단일 수령, 1 : 성공시 수령, 2 : 반복 수령 )
                /// <summary>
                /// 0 shows the reward only once it has been paid, 1 shows it once the mission
                /// occurs, and 2 always shows it.
                /// </summary>
                public int reward_display_option; //  보상 지급 옵션 ( 0 : 지급한 경우에만 display, 1 : 미션 자체가 occur된 경우에만 display -> 완료되지 않아도 표시, 2 : 미션 occur와 상관없이 항상 display)
            }

            public int group_id;
            public int next_group_id;
            public int mission_start_id;
            public int group_type;
            /// <summary>
            /// display_start and display_end bound when the group is shown.
            /// </summary>
            public long display_start;
            public long display_end;
            public Mission_info[] mission_info;
            public string resource_url;
            public string resource;
        }

        /// <summary>
        /// Event state blocks. As structs, they are always present even when the server omits them.
        /// </summary>
        [Serializable]
        public struct Event
        {
            [Serializable]
            public struct CreditBooster
            {
                public int event_no;
                public int credit_booster_on;
                public long event_end_time;
                public int item_type;
                public int item_value_1;
                public int item_value_2;
            }

            [Serializable]
            public struct Attendance
            {
                public int event_value;
                public long event_end_time;
                public long next_receive_time;
                public int exist_event;
                /// <summary>
                /// Sent as an int flag.
                /// </summary>
                public int can_receive;
                public string title_text;
                public string event_msg;
            }

            [Serializable]
            public struct AttendanceCommon
            {
                public int attendance_type;
                public int reward_effect;
                public int reward_day;
                public int can_receive;
                public long attendance_end_time;
                public long next_receive_time;
            }

            [Serializable]
            public struct TokenEvent
            {
                public int event_no;
                public string title;
                public long event_start_time;
                public long event_end_time;
                public int coin_id;
                public int balance_coin;
            }

            /// <summary>
            /// The current and next coin events, so the client can change over when the current one
            /// ends.
            /// </summary>
            [Serializable]
            public struct TokenEventGroup
            {
                public TokenEvent current;
                public TokenEvent next;
            }

            [Serializable]
            public struct BoardGameEvent
            {
                public int event_id;                                //  활성화 된 이벤트 id
                public string event_title;                          //  이벤트 제목 텍스트
                public long event_end_time;                         //  이벤트 종료 시각
                public int board_game_on;                           //  이벤트 진행 가능 여부
            }

            [Serializable]
            public struct ConsumeGoods
            {
                public int event_id;
                public int consume_event_on;
                public long event_end_time;
                public string event_title;
            }

            /// <summary>
            /// Credit booster on/off and its end time.
            /// </summary>
            public CreditBooster    event_credit_booster;
            // attendance 조금 다른 구조라 임시로 추가..
            public Attendance       event_7day_attendance;
            public Attendance       event_new_user_attendance;
            public Attendance       event_return_user_attendance;
            public AttendanceCommon attendace_info;
            public TokenEventGroup  coin_event;
            public BoardGameEvent   board_game_event;
            public ConsumeGoods     consume_goods_event;
            /// <summary>
            /// Applies an event correction to a specific card.
            /// </summary>
            public int              event_specific_correction; // 이벤트 보정 특정 카드 변경.
        }

        /// <summary>
        /// Server-side counts and flags shown in the UI.
        /// </summary>
        public int      friend_request_count;
        /// <summary>
        /// Hash of the data, compared to decide whether a new fetch is needed.
        /// </summary>
        public string   data_hash;
        public long     clan_no;
        public int clan_member_grade;        
        public string   clan_name;
        public int clan_mission_reward;
        /// <summary>
        /// Server time that the other time fields are measured against.
        /// </summary>
        public long     now;
        public long     gold;
        public long     cash;
        public int highest_tier_id;
        public ServerInfo server_info;
        public LadderRanking ladder_ranking;
        public bool is_ladder_ranking_reward;
        public LadderRankingSeasonInfo season_info;
        public PlayCount play_count_faction;
        public Notice[] notice;
        /// <summary>
        /// Bundle version reported by the server.
        /// </summary>
        public int bundle_version;
        public Event event_info;        
        public InboxCount message_count;
        public int pick_winner_reward_count;
        /// <summary>
        /// Same switch set as IdentifyPID, so features can be turned off during play.
        /// </summary>
        public IdentifyPID.ContentsOff contents_status;
        public ArcadeMode[] arcade_mode;
        public ArcadeState[] arcade_state;
        public bool personal_spotted;
        
        public Term_mission_info[] term_mission_info;         //  term mission 정보
        public CardDecomposeInfo[] card_decompose_info;
        public RewardInfo[] reward_info;
        public RewardItem reward_item;
        public Reward.Term[] term_service;
        /// <summary>
        /// Compared with RefreshRollingBanner.checksum to decide whether to fetch the banners
        /// again.
        /// </summary>
        public string rolling_banner_checksum;
        /// <summary>
        /// Switches for the team features.
        /// </summary>
        public TeamPlayFeatures teamplay;
        public Ladder2v2Standing ladder_2v2;
        /// <summary>
        /// One policy covers Frontier, Party and Competitive play.
        /// </summary>
        public RankedCapsPolicy ranked_level_caps; // Unified Frontier + Party Mode + Competitive caps
        #endregion LOAD_PARAM
    }
}
