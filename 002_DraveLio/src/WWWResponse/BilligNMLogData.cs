/*
 * Declares the shapes that server replies are parsed into, along with the numeric result codes
 * those replies return. The structs are plain serializable fields with nested arrays and structs,
 * so a reply's JSON object maps onto them field by field. BillingVerify in ResponsesAToG carries
 * BilligNMLogData entries, GetBuddyList carries BuddyRemoveState, and ClanCreate and ClanJoin
 * carry Server_Info_Detail. IAttendanceData lets a fresh attendance reward reply and a history
 * entry be read the same way. Code holds only constants and has no state.
 */
namespace WWWResponse {
	/// <summary>
	/// Unity's JsonUtility matches serializable fields by name. Renaming a field, or changing its
	/// case, leaves it at its default value after parsing.
	/// </summary>
	[global::System.Serializable]
	public struct BilligNMLogData {
		public int goods_id;
		public string tid;
		public string market_tid;
		public long gold;
		public long cash;
		public long mileage;
		/// <summary>
		/// This is a time value kept as a long, like the gold, cash and coin amounts.
		/// </summary>
		public long expire_time;
		public int promotediap;
		public long coin;
		public long coin_id;
		/// <summary>
		/// AddedCard is the class from ResponsesAToG, so each entry exposes its card id, count and
		/// foil id through IRewardCard, and Set can fill an entry from code.
		/// </summary>
		public WWWResponse.AddedCard[] card_list;
		public IRewardEquipItem[] rune_list;
		public WWWResponse.CommonMaterial[] common_material_list;
	}
	
	/// <summary>
	/// GetBuddyList.remove_state carries this struct next to the buddy list.
	/// </summary>
	[global::System.Serializable]
	public struct BuddyRemoveState {
		/// <summary> 적 친구 삭제 시간 값</summary>
		public long next_refresh_time;
		
		/// <summary>적 친구 삭제 하루 최대 횟수 1~20회+그이후</summary>
		public int count;
	}
	
	/// <summary>
	/// Several codes share one value: -1 is both CommonInvalidParam and BillingCannotGetPID, and
	/// -999 is CommonDbErr and four billing errors. A code only has meaning for the request that
	/// returned it. A switch over this whole class cannot list two names with the same value as
	/// separate case labels.
	/// </summary>
	public static class Code {
		public const int CommonInvalidParam = -1;
		public const int CommonDbErr = -999;
		public const int CommonNotEnoughMoney = -5;
		public const int ChannelChangedUndefined1 = -101;
		public const int UnpardonedIP = -995;
		public const int BillingCannotGetPID = -1;
		public const int BillingInvalidPurchasesFormat = -998;
		public const int BillingInvalidPurchases = -999;
		public const int BillingConsumeError = -999;
		public const int BillingRegistError = -999;
		public const int BillingVerifyError = -999;
		public const int BuyItemNoShopInfo = -2;
		public const int BuyItemInvalidGoodsType = -3;
		public const int BuyItemCountLimit = -4;
		public const int BuyItemNeedRefresh = -6;
		public const int BuyItemBoosterMaxTimeOver = -7;
		public const int BuyItemNotEnoughtStock = -8;
		/// <summary>
		/// The card level-up codes -1 to -4 reuse the values of CommonInvalidParam and of the
		/// buy-item codes -2 to -4, so the same number means a different failure for each request.
		/// </summary>
		public const int CardLevelUpNoCard = -1;
		public const int CardLevelUpError = -2;
		public const int CardLevelUpNotEnoughGold = -3;
		public const int CardLevelUpNotEnoughCard = -4;
		public const int LadderNoReward = -2;
		/// <summary>
		/// -10 is shared by NoticeAlreadyReward, MissionEmpty and RewardCashNGold, and -11 and -12
		/// also recur among the mission, reward and clan codes.
		/// </summary>
		public const int NoticeAlreadyReward = -10;
		public const int MissionEmpty = -10;
		public const int MissionNotFound = -11;
		public const int MissionNotMatch = -12;
		public const int MissionDoNotReward = -13;
		public const int MissionAleadyReward = -14;
		public const int MissionTierReward = -15;
		public const int MissionNoReward = -16;
		public const int MissionDailyTicketFull = -18;
		public const int RewardCashNGold = -10;
		public const int RewardAddPremiumService = -11;
		/// <summary>
		/// NotSupportMessage is the lowest value here, far below every other code.
		/// </summary>
		public const int NotSupportMessage = -10000;
		public const int InsufficiencyMissionPoint = -21;
		public const int OverlapClanName = -11;
		public const int BelongToClan = -12;
		public const int NotEnoughGoldForCreateClan = -100;
		public const int NotEnoughTierForCreateClan = -110;
		public const int NoMoreClanList = -120;
		public const int CannotJoinClan = -130;
		public const int alreadyJoinReqClan = -140;
		public const int maxCurrentUser = -141;
		public const int notExistClanJoinReq = -142;
		public const int lackCurrentTier = -143;
		public const int permissionDenied = -150;
		public const int remainJoinCooltime = -151;
		public const int notClanUser = -152;
		public const int NotExistClan = -153;
		public const int TargetUsnEqualExecuteUser = -154;
		public const int NotEnougCashForCreateClan = -155;
		public const int ExistClanName = -156;
		public const int AlreadyJoinedClan = -157;
		public const int DBClanInformationUpdateError = -158;
		public const int DBClanMemberUpdateError = -159;
		public const int ExistMemberForDisband = -160;
		public const int ExistKickedHistory = -161;
		public const int ClanJoinCountFull = -163;
		public const int ClanJoinAlready = -164;
		public const int ClanNotKickedLeader = -165;			
		/// <summary>
		/// The attendance codes begin at -100, the same value as NotEnoughGoldForCreateClan, and
		/// skip -101.
		/// </summary>
		public const int AttendanceInfomationNotExist = -100;
		public const int AttendanceRewardAlreadyReceive = -102;
		public const int AttendanceEventExpired = -103;
		public const int AttendanceRewardNoMore = -104;
		public const int AttendanceRewardReaminTime = -105;
		/// <summary>
		/// This is the only positive value here. Every other code is negative.
		/// </summary>
		public const int CdnNewVersionAvailable = 5034;
		public const int ClanCardRequireNotFindCard = -50;
		public const int ClanCardRequireNotYetTime = -51;
		public const int ClanCardRequireNotFindClan = -52;
		public const int ClanCardRequireWrongMaxCard = -54;
		public const int ClanCardDonationNotFindCard = -60;
		public const int ClanCardDonationNotFindClan = -61;
		public const int ClanCardDonationNotFindTierCode = -62;
		public const int ClanCardDonationUserLimitExceed = -63;
		public const int ClanCardDonationInitialDate = -64;
		public const int ClanCardDonationRequireLimitExceed = -65;
		public const int ClanCardDonationWrongCard = -66;
		public const int ClanCardDonationNotFindUser = -67;
		public const int ClanCardDonationLackCard = -68;
		public const int ClanCardDonationDayLimitExceed = -69;
		public const int ReplayTvArenaNotFound = -201;
		/// <summary>
		/// The wild card and inbox codes start again at -100, so each of -100 to -103 names several
		/// failures across the clan, channel, attendance, wild card and inbox codes.
		/// </summary>
		public const int WildCardFailedChange = -100;
		public const int WildCardNotFildCardData = -101;
		public const int WildCardMissingData = -102;
		public const int InBoxNotExistMessageNo = -100;
		public const int InBoxEmpty = -101;
		public const int InBoxNotExistWealthMessage = -102;
		public const int InBoxExpireMessage = -103;
		/// <summary>
		/// The buddy codes are grouped in tens by action: search in the -300s, accept in the -310s,
		/// apply in the -320s, reject in the -330s and remove in the -340s.
		/// </summary>
		public const int BUDDY_SEARCH_NOT_FIND_NICK = -300;
		public const int BUDDY_SEARCH_NOT_FIND_USER = -301;
		public const int BUDDY_SEARCH_MYSELF = -302;
		public const int BUDDY_ACCEPT_MYSELF = -310;
		public const int BUDDY_ACCEPT_GOOD_BUDDY = -311;
		public const int BUDDY_ACCEPT_NOT_APPLY = -312;
		public const int BUDDY_APPLY_MYSELF = -320;
		public const int BUDDY_APPLY_GOOD_BUDDY = -321;
		public const int BUDDY_APPLY_ALREADY = -322;
		public const int BUDDY_REJECT_MYSELF = -330;
		public const int BUDDY_REJECT_NOT_APPLY = -331;
		public const int BUDDY_REMOVE_MYSELF = -340;
		public const int BUDDY_REMOVE_NOT_FIND_BUDDY = -341;
	}
	
	/// <summary>
	/// AttendanceRewardGet in ResponsesAToG maps these members onto its reward reply fields.
	/// AttendanceRewardHistory.Attendance maps them onto a history entry whose EndTime depends on
	/// the subclass.
	/// </summary>
	public interface IAttendanceData {
		int CurrentDay { get; }
		AttendanceRewardItem[] RewardList { get; }
		AttendanceRewardDetailItem CurrentReward { get; }
		long EndTime { get; }
		long NextTime { get; }
	}
	
	[global::System.Serializable]
	public struct Notice {
		public int noticeNo;
		public int autoPopupYN;
		public int seqNo;
		public string title;
		public string content;
		public string imageURL;
		public string linkURL;
		public long startTime;
		public long endTime;
		/// <summary>
		/// The rewards arrive as an object holding an array, so the JSON must nest them under a
		/// rewards key inside rewardItemInfo.
		/// </summary>
		public WWWResponse.Notice.RewardList rewardItemInfo;
		public bool isReward;
		[global::System.Serializable]
		public struct CardSelectReward {
			public int[] reward_pick_card_list;
			public int reward_cash;
			public int reward_gold;
			public int reward_pick_count;
		}
		
		
		[global::System.Serializable]
		public struct Reward {
			/// <summary>
			/// These keys start with a capital letter, unlike the lowercase keys of RewardValue,
			/// and the JSON must use the same case.
			/// </summary>
			public int Item_type;
			public int Item_value;
			public int Item_count;
			/// <summary>
			/// reward_pick holds the card ids, cash, gold and pick count of a card selection
			/// reward.
			/// </summary>
			public WWWResponse.Notice.CardSelectReward reward_pick;
		}
		
		[global::System.Serializable]
		public struct RewardList {
			public WWWResponse.Notice.Reward[] rewards;
		}
	}
	
	[global::System.Serializable]
	public struct RewardInfo {
		public int type;
		public int create_count;
		/// <summary>
		/// Times in this struct are ulong, while most other response times are long, so assigning
		/// one to the other needs an explicit cast.
		/// </summary>
		public ulong create_time;
		public int group_id;
		public int tier;
		public int step;
		public ulong possible_time;
	}
	
	[global::System.Serializable]
	public struct RewardItem {
		/// <summary>
		/// Balances and added amounts are int here, while BilligNMLogData keeps gold, cash and coin
		/// as long, so moving values from there needs an explicit cast.
		/// </summary>
		public int balance_gold;
		public int balance_cash;
		public int balance_mileage;
		public int balance_coin;
		public int added_gold;
		public int added_cash;
		public int added_mileage;
		public int added_coin_id;
		public int added_coin;
		public WWWResponse.RewardItem_CardList[] card_list;
		/// <summary>
		/// This array is read from the key term_list, and each entry carries a term id, a value and
		/// a ulong time.
		/// </summary>
		public WWWResponse.RewardItem_ItemList[] term_list;
		public WWWResponse.RewardItem_SlotList[] slot_list;
	}
	
	[global::System.Serializable]
	public struct RewardItem_CardList {
		public int card_id;
		public int added_cnt;
	}
	
	[global::System.Serializable]
	public struct RewardItem_ItemList {
		public int term_id;
		public int term_value;
		public ulong term_time;
	}
	
	[global::System.Serializable]
	public struct RewardItem_SlotList {
		public int slot_id;
		public ulong slot_time;
	}
	
	[global::System.Serializable]
	public struct RewardValue {
		public int reward_item_type;
		public int reward_item_value;
		public int reward_item_count;
	}
	
	[global::System.Serializable]
	public struct ServerInfo {
		/// <summary>
		/// ClanCreate and ClanJoin in ResponsesAToG use the same Server_Info_Detail shape in their
		/// clan field.
		/// </summary>
		public WWWResponse.Server_Info_Detail clan;
		public WWWResponse.Server_Info_Detail buddy;
	}
	
	[global::System.Serializable]
	public struct Server_Info_Detail {
		public string chatting_hash;
		public string server_domain;
		/// <summary>
		/// The port travels as an int next to its domain. The clan and buddy chat servers each get
		/// their own pair.
		/// </summary>
		public int server_port;
		public long timestamp;
	}
}
