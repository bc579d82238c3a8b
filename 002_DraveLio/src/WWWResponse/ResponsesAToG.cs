/*
 * Defines the response payloads that server calls return, for features such as attendance,
 * battles, billing, buddies, clans, dungeons and drafts. Many of the types extend Empty, which
 * carries the result code, or extend Reward or Mission, and they add public fields that hold
 * values as received. Text fields are stored raw, and properties URL-decode them on each read;
 * nicknames also pass through Util.NickName.WithoutGuestWord. The attendance types implement
 * IAttendanceData, so callers can read the current day, reward list, end time and next time in the
 * same way for every attendance track. BattleLog turns its packed deck values, replay fields and
 * tower counts into card ids, levels, URLs, key bytes and per-team scores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WWWResponse
{
	/// <summary>
	/// Adds no fields to Empty, so this response carries only its result code.
	/// </summary>
	public class AcceptBuddy : Empty
	{
	}
	[Serializable]
	public class AddedCard : IRewardCard
	{
		public int card_id;

		public int added_cnt;

		public int foil_id;

		public int RewardCardId => card_id;

		public int RewardCount => added_cnt;

		public int RewardFoilId => foil_id;

		/// <summary>
		/// Overwrites all three fields in one call; for example, Set(7, 3, 0) yields card 7, count
		/// 3 and foil 0.
		/// </summary>
		public void Set(int cardId, int count, int foilId)
		{
			card_id = cardId;
			added_cnt = count;
			foil_id = foilId;
		}

		public void Apply()
		{
		}
	}
	[Serializable]
	public class ArcadeReward : Empty
	{
		public int balance_cash;

		public int balance_gold;

		public int balance_mileage;

		public AddedCard[] card_list;
	}
	[Serializable]
	public class ArcadeStart : Empty
	{
		public int balance_cash;

		public int balance_gold;

		public int balance_mileage;
	}
	[Serializable]
	public class AttendanceRewardDetailItem : Reward
	{
		public long premium_booster;
	}
	/// <summary>
	/// Maps reward_day, reward_list, receive_reward_detail, attendance_end_time and
	/// next_receive_time onto IAttendanceData. Unlike the history entries, CurrentReward here
	/// returns the received detail instead of null.
	/// </summary>
	public class AttendanceRewardGet : Reward, IAttendanceData
	{
		public int attendance_id;

		public int attendance_type;

		public int reward_day;

		public long next_receive_time;

		public long attendance_end_time;

		public AttendanceRewardItem[] reward_list;

		public AttendanceRewardDetailItem receive_reward_detail;

		public string title_text;

		public int CurrentDay => reward_day;

		public AttendanceRewardItem[] RewardList => reward_list;

		public AttendanceRewardDetailItem CurrentReward => receive_reward_detail;

		public long EndTime => attendance_end_time;

		public long NextTime => next_receive_time;
	}
	/// <summary>
	/// Holds two attendance tracks, a 7-day event and a common one. Each is read through
	/// IAttendanceData, and each reports EndTime from its own end-date field.
	/// </summary>
	public class AttendanceRewardHistory : Empty
	{
		[Serializable]
		public class Attendance : IAttendanceData
		{
			public long next_receive_time;

			public int reward_day;

			public AttendanceRewardItem[] reward_list;

			public int CurrentDay => reward_day;

			public AttendanceRewardItem[] RewardList => reward_list;

			/// <summary>
			/// History entries never carry a current reward, so IAttendanceData callers must handle
			/// a null CurrentReward.
			/// </summary>
			public AttendanceRewardDetailItem CurrentReward => null;

			/// <summary>
			/// The history base type has no end time and reports 0; subtypes with an end time override it.
			/// </summary>
			public virtual long EndTime => 0L;

			public long NextTime => next_receive_time;
		}

		[Serializable]
		public class Attendance7DayEvent : Attendance
		{
			public long event_end_date;

			/// <summary>
			/// This overrides Attendance.EndTime, so IAttendanceData and Attendance references also
			/// see event_end_date.
			/// </summary>
			public override long EndTime => event_end_date;
		}

		[Serializable]
		public class AttendanceCommon : Attendance
		{
			public int attendance_type;

			public long attendance_end_date;

			public int AttendanceType => attendance_type;

			/// <summary>
			/// This also overrides the base member, so interface callers see
			/// attendance_end_date.
			/// </summary>
			public override long EndTime => attendance_end_date;
		}

		public int attendance_id;

		public Attendance7DayEvent reward_7day;

		public AttendanceCommon reward_attendance;
	}
	[Serializable]
	public class AttendanceRewardItem : IComparable<AttendanceRewardItem>
	{
		public int days;

		public int item_type;

		public int item_value;

		public int item_count;

		public int reward_effect;

		/// <summary>
		/// Orders items only by days, so sorting a reward list puts day 1 before day 2. Items on
		/// the same day compare equal whatever their item fields hold. A null _other throws a
		/// NullReferenceException.
		/// </summary>
		public int CompareTo(AttendanceRewardItem _other)
		{
			return days.CompareTo(_other.days);
		}
	}
	public class Authentication : Empty
	{
		public string access_token;

		public string refresh_token;

		public long expires_in;

		public string[] scope;
	}
	public class BattleList : Empty
	{
		public BattleLog[] battle_list;
	}
	[Serializable]
	public class BattleLog
	{
		[Serializable]
		public class Player
		{
			public long usn;

			public string nick;

			public string clan_name;

			/// <summary>
			/// Each entry packs a card id and a level as id * 100 + level, which GetCardId and
			/// GetCardLevel split apart; for example, 1205 gives card 12 at level 5. The split only
			/// holds while levels stay below 100.
			/// </summary>
			public int[] cardDeck;

			public int foil_id;

			public int kill_leader;

			public int broken_tower;

			public int tierCode;

			public int ranking;

			public int faction;

			/// <summary>
			/// Computed on every read: the nick is URL-decoded first, then the guest word is
			/// removed.
			/// </summary>
			public string NickName => Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(nick));

			public string ClanName
			{
				// A null or empty clan name falls back to the localized "CLAN_NOT" string-table
				// entry instead of an empty name.
				get
				{
					if (string.IsNullOrEmpty(clan_name))
					{
						return StringTable.Get("CLAN_NOT");
					}
					return WWWHelper.UrlDecode(clan_name);
				}
			}

			/// <summary>
			/// With the default index this reads the first card in the deck. An index outside
			/// cardDeck throws an IndexOutOfRangeException.
			/// </summary>
			public int GetCardId(int _index = 0)
			{
				return cardDeck[_index] / 100;
			}

			public int GetCardLevel(int _index)
			{
				return cardDeck[_index] % 100;
			}
		}

		public Player[] battle_detail;

		public string replay_id;

		public int map_id;

		public int win_faction;

		public int broken_tower_dark;

		public int broken_tower_light;

		public int add_point;

		public long play_utc_time;

		public string replay_path;

		public string replay_file;

		public string replay_key;

		public string replay_iv;

		public int view_count;

		public int good_count;

		public int mode;

		public int score;

		/// <summary>
		/// Tower counts are capped at 4 for display; 6 broken light towers reports 4, and 2 stays
		/// 2.
		/// </summary>
		public int LightScore => Mathf.Min(broken_tower_light, 4);

		public int DarkScore => Mathf.Min(broken_tower_dark, 4);

		/// <summary>
		/// Any battle with two or fewer player entries counts as 1vs1. A null battle_detail throws
		/// here.
		/// </summary>
		public bool Is1vs1 => battle_detail.Length <= 2;

		public string ReplayPath => WWWHelper.UrlDecode(replay_path);

		public string ReplayFile => WWWHelper.UrlDecode(replay_file);

		/// <summary>
		/// Joins the decoded path and file with no separator between them, so the path must already
		/// end with any separator the URL needs.
		/// </summary>
		public string ReplayUrl => $"{ReplayPath}{ReplayFile}";

		/// <summary>
		/// URL-decodes and then Base64-decodes the key. Any failure is logged, reported to NMCrash
		/// and turned into null, so callers must check for null before using the bytes.
		/// </summary>
		public byte[] ReplayKey
		{
			get
			{
				try
				{
					return Convert.FromBase64String(WWWHelper.UrlDecode(replay_key));
				}
				catch (Exception ex)
				{
					Debug.LogError(ex.ToString());
					NMCrash.LogHandledException(ex);
					return null;
				}
			}
		}

		/// <summary>
		/// Decoded the same way as ReplayKey; on failure it is logged, reported and returned as
		/// null.
		/// </summary>
		public byte[] ReplayIV
		{
			get
			{
				try
				{
					return Convert.FromBase64String(WWWHelper.UrlDecode(replay_iv));
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					NMCrash.LogHandledException(e);
					return null;
				}
			}
		}

		/// <summary>
		/// Chooses the faction from the parity of play_utc_time: an even value gives Dark and an
		/// odd one gives Light. For example, 1001 gives Light.
		/// </summary>
		public int GetFactionIdOfDate()
		{
			if (play_utc_time % 2 == 0L)
			{
				return TeamType.Dark.ToInt();
			}
			return TeamType.Light.ToInt();
		}

		/// <summary>
		/// Linear search that returns the faction of the first player whose usn matches, or -1 when
		/// no player matches.
		/// </summary>
		public int GetFactionIdOfUsn(long _usn)
		{
			for (int i = 0; i < battle_detail.Length; i++)
			{
				Player player = battle_detail[i];
				if (player.usn == _usn)
				{
					return player.faction;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the usn of the first player in the requested faction. If no player is in that
		/// faction, it returns the first player's usn, and it returns 0 for an empty list.
		/// </summary>
		public long GetFirstUsnOfTeam(int _factionId)
		{
			int num = battle_detail.Length;
			if (num > 0)
			{
				for (int i = 0; i < num; i++)
				{
					Player player = battle_detail[i];
					if (player.faction == _factionId)
					{
						return player.usn;
					}
				}
				return battle_detail[0].usn;
			}
			return 0L;
		}

		/// <summary>
		/// Reports the two scores with the given player's own team first. For a Light player with 2
		/// light and 5 dark broken towers, _score0 is 2 and _score1 is 4 because of the cap. If the
		/// player is not found, _factionId stays Neutral and neither score is written, so callers
		/// should initialize both refs.
		/// </summary>
		public void GetTeamScore(long _usn, ref int _factionId, ref int _score0, ref int _score1)
		{
			_factionId = TeamType.Neutral.ToInt();
			for (int i = 0; i < battle_detail.Length; i++)
			{
				Player player = battle_detail[i];
				if (player.usn == _usn)
				{
					_factionId = player.faction;
					break;
				}
			}
			if (_factionId == TeamType.Dark.ToInt())
			{
				_score0 = DarkScore;
				_score1 = LightScore;
			}
			else if (_factionId == TeamType.Light.ToInt())
			{
				_score0 = LightScore;
				_score1 = DarkScore;
			}
		}
	}
	[Serializable]
	public class BillingItem : Reward
	{
		public WWWResponse.Shop.PackagesGroup packages;

		public RefreshInfo.InboxCount message_count;
	}
	public class BillingStart : Empty
	{
		public int amount;

		public string productId;

		public int resCode;

		public string applicationId;

		public string transactionId;

		public string productName;

		public string currencyUnit;
	}
	public class BillingVerify : Mission
	{
		public long cash;

		public long gold;

		public int coin_id;

		public int balance_coin;

		public int added_coin_id;

		public int added_coin;

		public BillingItem item;

		public string billing_result;

		public BilligNMLogData[] nm_log_list;
	}
	public class BoardGameEnter : Empty
	{
		public int event_id;

		public int location;

		public int fuel_count;

		public int completion_count;

		public int[] complete_reward_list;
	}
	public class BoardGamePlay : Reward
	{
		public int play_count;

		public int location;

		public int move_count;

		public int completion_count;
	}
	public class BoardGameReward : Reward
	{
	}
	[Serializable]
	public struct BuddyPlayer
	{
		[Serializable]
		public struct Card
		{
			public int card_id;

			public int foil_id;
		}

		public long usn;

		public string nick;

		public string clan_name;

		public long clan_no;

		public int tier_code;

		public int ranking_point;

		public int lv;

		public long exp;

		public Card leader;

		public int online;

		public long last_login_time;

		public int busy;

		public string relation;

		public string GetUserName()
		{
			return Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(nick));
		}

		/// <summary>
		/// The clan name is URL-decoded and also passed through the guest-word filter, just like
		/// the nickname.
		/// </summary>
		public string GetClanName()
		{
			return Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(clan_name));
		}
	}
	public class BuyItem : Reward
	{
		public long now;

		public int correction_group_id;

		public int update_chart;

		public WWWResponse.Shop.Product[] shop_list;

		public WWWResponse.Shop.PackagesGroup packages;

		public RefreshInfo.InboxCount message_count;

		public WWWResponse.Shop.Product_ExtendCard[] extend_card;
	}
	public class BuyItemIncoineventShop : Reward
	{
		public int coin_id;
	}
	public class BuySpecialPackageItem : Reward
	{
		public long now;

		public WWWResponse.Shop.Product_SpecialPackage special_package_list;
	}
	public class CardLevelUp : Mission
	{
		public long gold;

		public long cash;

		public int level;

		public int count;

		public long dark_exp;

		public long light_exp;
	}
	public class ChangeNickname : Empty
	{
	}
	public class ClanCardDonation : Reward
	{
		public int card_id;

		public int card_cnt;

		public int added_stack_value;

		public int balance_stack_value;

		public int day_limit;

		public long init_time;

		public int ranking_type;

		public int ranking_score;

		public int ranking_score_prev;

		public List<DonationInfo.Donation_List> donation_list;
	}
	public class ClanCardRequire : Mission
	{
		public int card_id;

		public int card_cnt;

		public int max_card;

		public long init_time;
	}
	public class ClanCreate : Reward
	{
		public ClanList.ClanInfo clan_info;

		public Server_Info_Detail clan;
	}
	public class ClanExit : Empty
	{
		public int disband;

		public long next_usn;
	}
	public class ClanInfoDetail : Mission
	{
		[Serializable]
		public struct MasterChange
		{
			public int master_modify_flag;

			public int prev_master_usn;

			public int next_master_usn;
		}

		public ClanList.ClanInfo clan_info;

		public ClanJoinAccept.Member[] member_list;

		public MasterChange master_modify_result;

		public int clan_mission_yearweek;

		public long total_donation_expiretime;

		public DonationInfo donation_info;
	}
	public class ClanInfoModify : Empty
	{
		public ClanList.ClanInfo clan_info;
	}
	public class ClanJoin : Empty
	{
		public int status;

		public Server_Info_Detail clan;

		public string clan_join_cooltime;
	}
	public class ClanJoinAccept : Empty
	{
		[Serializable]
		public struct Member
		{
			public long clan_no;

			public int grade;

			public long last_update_time;

			public long last_access_time;

			public long exp;

			public long user_no;

			public string nick;

			public int tier_code;

			public int ranking;

			public int total_donation_stack;

			public int clan_mission_yearweek;

			public int ranking_point;

			/// <summary>
			/// Computed on each read from the raw nick, through URL-decoding and guest-word
			/// removal.
			/// </summary>
			public string Nick => Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(nick));
		}

		public Member add_member;
	}
	public class ClanJoinCancel : Empty
	{
	}
	public class ClanJoinReject : Empty
	{
	}
	public class ClanJoinReqView : Empty
	{
		public ClanList.ClanInfo[] request_clan_list;

		public ClanJoinAccept.Member[] request_user_list;
	}
	public class ClanList : Empty
	{
		[Serializable]
		public struct ClanInfo
		{
			public long clan_no;

			public string clan_name;

			public int level;

			public int auto_join_yn;

			public long point;

			public string nick;

			public string country_code;

			public int auto_entrust_yn;

			public long master_user_no;

			public long reg_time;

			public int state;

			public long exp;

			public int member_count;

			public string emblem;

			public string notice;

			public int limit_tier;

			public int max_user;

			/// <summary>
			/// These properties decode on every read and leave the raw fields untouched. Only Nick
			/// also strips the guest word.
			/// </summary>
			public string ClanName => WWWHelper.UrlDecode(clan_name);

			public string Nick => Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(nick));

			public string CountryCode => WWWHelper.UrlDecode(country_code);

			public string Emblem => WWWHelper.UrlDecode(emblem);

			public string Notice => WWWHelper.UrlDecode(notice);
		}

		public ClanInfo[] clan_list;

		public long[] join_attempt_list;

		public int total_count;

		public int page;
	}
	public class ClanMemberGradeModify : Empty
	{
		public ClanJoinAccept.Member target_user_info;

		public int max_staff;
	}
	public class ClanMissionReward : Reward
	{
		public long user_exp;
	}
	public class ClanMissionState : Empty
	{
		[Serializable]
		public struct ClanMission
		{
			public long expireTime;

			public int week;

			public int value;

			public MemberState[] member;
		}

		[Serializable]
		public struct MemberState
		{
			public long usn;

			public int is_reward;

			public int value;
		}

		public long clanNo;

		public int group_id;

		public int mission_id;

		public ClanMission state_cur;

		public ClanMission state_prev;
	}
	[Serializable]
	public class ClanRankingList : Empty
	{
		[Serializable]
		public class Player
		{
			public long id;

			public int score;

			public int rank;

			public int old_rank;

			public string clan_name;

			public string master_name;

			public string country_code;

			public int member_count;

			public int max_user;

			public long ClanId => id;

			public string ClanName => WWWHelper.UrlDecode(clan_name);

			/// <summary>
			/// Only the master's name is filtered for the guest word; the clan name is just
			/// URL-decoded.
			/// </summary>
			public string ClanMasterName => Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(master_name));
		}

		public Player my_info;

		public Player[] list;

		public long expire_time;
	}
	[Serializable]
	public class CommonMaterial : IRewardCommonItem
	{
		public int item_id;

		public int item_count;

		public int RewardID => item_id;

		public int RewardCount => item_count;
	}
	public class CountryEmblemMod : Empty
	{
		public string token;
	}
	public class CouponReward : Empty
	{
		[Serializable]
		public struct CouponRewardItem
		{
			public long added_gold;

			public long added_cash;

			public long cash;

			public long gold;

			public AddedCard[] card_list;
		}

		public CouponRewardItem item;

		/// <summary>
		/// CouponRewardItem is a struct, so the getter returns a copy. Changing fields on that copy
		/// leaves item unchanged; assign a whole value through the setter instead.
		/// </summary>
		public CouponRewardItem rewardItem
		{
			get
			{
				return item;
			}
			set
			{
				item = value;
			}
		}
	}
	[Serializable]
	public class DeckExpansion : Mission
	{
		public long balance_gold;

		public long balance_cash;

		public long balance_mileage;

		public Login.Deck[] deck_list;
	}
	public class DeleteMessage : Empty
	{
	}
	[Serializable]
	public class DraftDeckPickComplete : Empty
	{
		public int faction_type;

		public int[] deck_list;
	}
	public class DungeonAbleCountAdd : Empty
	{
	}
	public class DungeonAttandanceReward : Empty
	{
		/// <summary>
		/// Holds a single Reward object, not an array.
		/// </summary>
		public Reward bonus_reward_list;

		public int dungeon_group_id;

		public int play_count;

		public int add_reward_play_count;

		public int use_cash_count;
	}
	public class DungeonClearPass : Empty
	{
		public int item_id;

		public int before_item_qty;

		public int after_item_qty;

		public int balance_cash;

		public int balance_gold;

		public int balance_mileage;

		public Reward reward_list;

		public Reward mission_reward_list;

		public Reward bonus_reward_list;
	}
	public class DungeonPlayDeckUpdate : Empty
	{
		public RuneDungeon.DeckInfo dungeon_deck_info;
	}
	public class Dungeonbuyplayticket : Empty
	{
		public RuneDungeon.PlayInfo play_info;

		public int balance_gold;

		public int balance_cash;

		public int balance_mileage;
	}
	[Serializable]
	public class Empty
	{
		[SerializeField]
		private int code;

		public int resultCode
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}
	}
	public class EraInfo : Empty
	{
		public EraSkill.EraSetInfo[] era_info;
	}
	[Serializable]
	public class GameoverForPve : Reward_Pve
	{
		public int playtime;
	}
	[Serializable]
	public class GamestartForPve : Empty
	{
		public int balance_cash;

		public int balance_gold;

		public int balance_ticket;
	}
	public class GetArcadeDeckList : Empty
	{
		public int mode;

		public int[] dark_list;

		public int[] light_list;
	}
	public class GetBuddyList : Empty
	{
		public BuddyRemoveState remove_state;

		public BuddyPlayer[] buddy_list;
	}
	[Serializable]
	public class GetDraftDeck : Empty
	{
		public int faction_type;

		public int[] deck_list;
	}
	[Serializable]
	public class GetDraftPickList : Empty
	{
		[Serializable]
		public struct Card
		{
			public int card1;

			public int card2;
		}

		public Card turn1;

		public Card turn2_1;

		public Card turn2_2;

		public Card turn3;

		public Card turn4;

		public Card turn5;

		public Card turn6;

		public Card turn7;

		public Card turn8;
	}
	public class GetDungeonInfo : Empty
	{
		public RuneDungeon.PlayInfo play_info;

		public RuneDungeon.DeckInfo dungeon_deck_info;

		public RuneDungeon.DungeonInfo dungeon_info;

		public List<RuneDungeon.ScheduleInfo> schedule_info;
	}
	public class GetGameInfo : Empty
	{
		public string gameinfo;
	}
	public class GetLeaderTopRank : Empty
	{
		[Serializable]
		public class Player
		{
			public int rank;

			public long usn;

			public string nick;

			public long clan_no;

			public string clan_name;

			/// <summary>
			/// Unlike BattleLog.Player.cardDeck, each card here keeps its id, level and foil in
			/// separate fields instead of one packed number.
			/// </summary>
			public Card[] card_list;

			public int win_count;

			public int lose_count;

			/// <summary>
			/// Links each ranked player to a BattleLog, so that player's deck, replay and score
			/// helpers apply to this entry.
			/// </summary>
			public BattleLog battle_info;

			public int training_step;
		}

		[Serializable]
		public struct Card
		{
			public int card_id;

			public int lv;

			public int foil_id;
		}

		public Player[] player_list;

		public long next_refresh_time;
	}
	public class GetLimitedGoodsStock : Empty
	{
		[Serializable]
		public struct Item
		{
			public int goods_id;

			public int stock;
		}

		public Item[] stock_list;
	}
}
