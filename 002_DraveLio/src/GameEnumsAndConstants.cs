using System;

/// <summary>
/// Result codes of a bundle download (BundleManager); 0 is success.
/// </summary>
public static class BundleProcessCode
{
    public const int SUCCESS = 0;
}

/// <summary>
/// Compared with a card property's TYPE.
/// </summary>
public enum CARD_TYPE
{
    LEADER = 1,
    MELEE = 2,
    RANGED = 3,
}

/// <summary>
/// Compared with a card property's TYPE.
/// </summary>
public enum CardTypeEnum
{
    CHARACTER = 2,
}

/// <summary>
/// Toast types for MissionToast.ShowMessage, which reads its type as a ProductEnum: Get shows gold received.
/// </summary>
public static class CurrencyToastType
{
    public const int Get = (int)ProductEnum.Gold;
}

public enum EntityStatusType
{
    EntityStatus_Shield = 1,
    EntityStatus_Hacked = 2,
}

/// <summary>
/// The world id that ReplaySystem passes when it replays the engine's entity callbacks.
/// </summary>
public static class EntityTypeEnum
{
    public const int Ai = 0;
}

/// <summary>
/// Web result codes beside the WWWError ones, compared through WWWError.IsError (below 1000).
/// </summary>
public static class ErrorCode
{
    public const int ITEM_INVALID_AMOUNT = 201;
    public const int NOT_ENOUGH_CONSUMED_ITEM = 202;
    public const int RUNE_OPTION_MODIFY_COST_LACK = 203;
}

/// <summary>
/// Sources of composed web result codes (WWWError.Make / IsSource); source 1 is the game server.
/// </summary>
public static class ErrorSourceEnum
{
    public const int NMS = 2;
}

/// <summary>
/// Term ids for UserData.GetTermExpireTime; the premium booster term is 1 (UserData.IsTermActivated).
/// </summary>
public static class ExpireTermType
{
    public const int Package = 1;
}

public enum FactionEnumValue
{
    RED = 0,
    BLUE = 1,
}

/// <summary>
/// A card keeps its major type in the hundreds digit of CARD_ID ((CARD_ID / 100) % 10, see
/// SelectCardSystem), so every type a card can have lies in 0 to 9.
/// </summary>
public enum GameEntityMajorType
{
    None = -1,
    Entity_Unknown = 0,
    Entity_Leader = 1,
    Entity_Squad = 2,
    Entity_UniqueSquad = 3,
    Entity_Support = 4,
    Entity_UniqueSupport = 5,
    Entity_Spell = 6,
    Entity_SingleSpell = 7,
    Entity_Structure = 8,
    Entity_Object = 9,
    Entity_Tower = 10,
    Entity_Nexus = 11,
    Entity_Soldier = 12,
    Entity_UserMinion = 13,
}

public enum GameMissionType
{
    Weekly = 2,
}

public delegate void GameOverDelegate(int worldId, IntPtr gameData, IntPtr leaderData);

public enum GameTimeMode
{
    Boost_BattlePoint = 1,
    SuddenDeath = 2,
}

/// <summary>
/// Indexes Menu.menuAreaList. None lies past the menu areas, so Menu.ShowGuideHand skips it.
/// </summary>
public enum GlobalMenuEnum
{
    Lobby = 0,
    DeckEdit = 1,
    Shop = 2,
    Mission = 3,
    Reward = 4,
    Clan = 5,
    More = 6,
    None = 7,
}

/// <summary>
/// A drop's GOODS_TYPE, which holds ProductEnum values.
/// </summary>
public enum GoodsType
{
    EQUIP = (int)ProductEnum.EQUIPMENT,
}

public enum GradeType
{
    SR = 1,
    EX = 2,
}

public enum IndicatorTransitionMode
{
    None = 0,
    ActiveSkill = 1,
    DeactiveSkill = 2,
}

public enum IntersectType
{
}

/// <summary>
/// Values of the login answer's user_state: Join marks a newly created account.
/// </summary>
public static class JoinFlagEnum
{
    public const int Join = 1;
}

public enum LINK_ID
{
    PAGE = 1,
    URL = 2,
}

/// <summary>
/// Values of a leadership ability's TEXT_DISPLAY_TYPE.
/// </summary>
public static class LeaderShipAbilityTextType
{
    public const int Mound = 1;
    public const int Half_Mound = 2;
}

public enum LeaderShipUIType
{
    Instant = 0,
    Cooltime = 1,
    Accumulate = 2,
    LimitTimeBuff = 3,
    DurationLimitTimeBuff = 4,
    InfiniteBuff = 5,
    InfiniteBuffWithInstant = 6,
}

public enum LevelResourceType
{
    ResourceImage = 0,
    ResourceNavi = 1,
    ResourceBitmap = 2,
    ResourceProbs = 3,
    ResourceMinimapRGB = 4,
    ResourceMinimapA = 5,
}

public enum LocalNotificationEnum
{
    NON_CONNECT = 0,
    FREE_PACK = 1,
    DONATION_REQUIRE = 2,
    PICK_WINNER = 3,
    LADDER_NEW_SEASON = 4,
    PREMIUM_EXPIRED = 5,
    RESET_REWARD_BOARD = 6,
    TRADING = 7,
}

public enum LogFilter
{
    SYSTEM = 0,
    NETWORK = 1,
    PVP = 2,
    ALL = 3,
}

public enum MANAGED_CONTENTS
{
    NONE = 0,
    PVP_RANK_1vs1 = 1,
    PVP_NORMAL_2vs2 = 2,
    ARCADE = 3,
    GUILD = 4,
    GUILD_FRIENDSHIP = 5,
    FRIEND = 6,
    TRADING = 7,
    SHOP = 8,
    REWARD = 9,
    MISSION = 10,
    NOTICE = 11,
    BATTLE_LOG = 12,
    IN_GAME_TUTORIAL = 13,
    OUT_GAME_TUTORIAL = 14,
}

public enum MinimapIcon
{
    None = 0,
    Leader = 1,
    Hero = 2,
    Squad = 3,
    Tower = 4,
    TowerNormal = 5,
    TowerAttacked = 6,
    Nexus = 7,
    Healing = 8,
    BattlePoint = 9,
    Speed = 10,
}

public enum MinimapIconState
{
    Active = 0,
    Deactive = 1,
    Hide = 2,
    Unhide = 3,
}

/// <summary>
/// A reward's reward_item_type, which holds ProductEnum values.
/// </summary>
public enum NMItemType
{
    Pack = (int)ProductEnum.Pack,
}

/// <summary>
/// Premium booster term ids; SKill_Booster_Token is the premium booster term (UserData.IsTermActivated).
/// They also pick the PACKSLOT_PREMIUM_MSG_EXTEND_{0} text.
/// </summary>
public static class NMPremium
{
    public const int SKill_Booster_Token = 1;
    public const int General_Booster_Token = 2;
}

/// <summary>
/// Update kinds the client sends through GameBridge.UpdateEntity beside EntityUpdateStateType.
/// </summary>
public enum NetAction
{
    CommandEntityKilled = 100,
}

public enum NetworkError
{
    Unknown = 0,
    LostConnection = 1,
}

/// <summary>
/// LatencyLow1 to LatencyLow4 must stay consecutive: NetworkLatencyMonitor counts from LatencyLow1.
/// </summary>
public enum NetworkLatencyState
{
    LatencyGood = 0,
    LatencyLow1 = 1,
    LatencyLow2 = 2,
    LatencyLow3 = 3,
    LatencyLow4 = 4,
    LatencyBad = 5,
}

public enum NoticePosition
{
    Start = 0,
    Middle = 1,
    Bottom = 2,
    Revive = 3,
    Thema = 4,
}

public static class NumberUtil
{
    public const int SEC_OF_1_HOUR = 3600;
}

public delegate bool OnRelaseDelegate();

public enum PACK_TYPE
{
    Normal = 1,
    Foil = 2,
    SingleGrade = 3,
    SingleCard = 4,
    Normal_Personal = 5,
    SingleGrade_Personal = 6,
    SingleCard_Personal = 7,
}

/// <summary>
/// Web result codes WWWHelper handles for every request, compared through WWWError.IsError (below 1000).
/// </summary>
public static class PacketEnum
{
    public const int InvalidTicket = 101;
    public const int TooManyAccess = 102;
    public const int TooManyBadAccess = 103;
    public const int CertificationFailed = 104;
    public const int NeedUpdate = 105;
    public const int NeedMaintenance = 106;
    public const int OfflineMatching = 107;
    public const int HashParseError = 108;
    public const int CheckSwordMasterRuneManageSlot = 109;
    public const int NMSTokenInvalid = 110;
}

public enum PopupItemType
{
    AccountLoadPopup = 0,
    AlertPopup = 1,
    CardInfoPopup = 2,
    CardLevelUpPopup = 3,
    CardOpenPopup = 4,
    CardPackPopup = 5,
    ChargePopup = 6,
    ClanInfoPopup = 7,
    ClanManagePopup = 8,
    CouponRewardPopup = 9,
    DonationCardPopup = 10,
    EventPopup = 11,
    ExchangePopup = 12,
    ICTierPopup = 13,
    NoticePopup = 14,
    OpenPopup = 15,
    OptionPopup = 16,
    PlayerInfoPopup = 17,
    PlayerLevelUpPopup = 18,
    RankingInfo = 19,
    RevocatPopup = 20,
    RuneDungeonUseClearticketPopup = 21,
    ScratchCardOpenPopup = 22,
    ScratchItemBuyPopup = 23,
    ScratchPopup = 24,
    SingleCardPopup = 25,
    StarterPackagePopup = 26,
    SupportPopup = 27,
}

public enum PresetEnum
{
    LOBBY = 0,
    DECKEDIT = 1,
    MODEL_VIEW = 2,
    SCRATCH_POPUP = 3,
    CONSUMPTION = 4,
    FADEOUT = 5,
}

public enum PriorityEnum
{
    HIGH = 0,
    BACKGROUND = 1,
}

/// <summary>
/// Shop categories; each shop alarm division is 20200 plus its category (ALARM_DIVISION.Shop_Package
/// to Shop_Cash).
/// </summary>
public enum ProductCategoryEnum
{
    None = 0,
    Package = 3,
    Card = 4,
    CardPack = 6,
    Mileage = 7,
    Gold = 8,
    Cash = 9,
    TokenEvent = 10,
}

public enum ProductEnum
{
    None = 0,
    Gold = 1,
    Cash = 2,
    Mileage = 3,
    PremiumBooster = 4,
    Card = 5,
    Pack = 6,
    Package = 7,
    CardSelect = 8,
    EventToken = 9,
    Rune = 10,
    RuneMaterial = 11,
    ETC_Material = 12,
    RunePack = 13,
    OneGradeCard = 14,
    FoilCard = 15,
    ExtendCard = 16,
    Exp = 17,
    DarkExp = 18,
    LightExp = 19,
    Leader = 20,
    DailySupply = 21,
    LevelUpPackage = 22,
    ScratchPackage = 23,
    PremiumBoosterDisplay = 24,
    PremiumBoosterExtend = 25,
    CardBooster = 26,
    CardBoosterExtend = 27,
    CardTicket = 28,
    Ticket = 29,
    TicketPiece = 30,
    DailyTicket = 31,
    MissionToken = 32,
    MileageShop = 33,
    CategoryRefresh = 34,
    CommonItem = 35,
    Crystal = 36,
    Enhance = 37,
    Fuel = 38,
    EventFuel = 39,
    RandomGacha = 40,
    RandomPack = 41,
    Resupply = 42,
    Attendance = 43,
    Time = 44,
    BUNDLE = 45,
    BUNDLEPACK = 46,
    PACK_CARD = 47,
    PERSONAL_CARD = 48,
    CARD_PACK = 49,
    WILD_CARD_PACK = 50,
    CARD_ENHANCE_TICKET = 51,
    DAILY_MISSION_TICKET = 52,
    MISSION_TICKET = 53,
    CHAMP_FISH_TICKET = 54,
    COIN = 55,
    DIAMOND = 56,
    SILVER = 57,
    LEAF = 58,
    BLUE_CRYSTAL = 59,
    MYSTERIUM = 60,
    ENERGY = 61,
    EQUIPMENT = 62,
    ETC_INVENTORY = 63,
    RUNE_FIELD_COLLECTION = 64,
    RUNE_PIECE = 65,
    RUNE_STONE = 66,
}

public enum ProductPriceEnum
{
    None = 0,
    Gold = 1,
    Cash = 2,
    Mileage = 3,
    Money = 4,
    Token = 5,
}

public enum ProductStockEnum
{
    Unlimited = 0,
    Limited = 1,
}

public enum ProjectileChainType
{
    CHAIN = 0,
    REFLECT = 1,
}

/// <summary>
/// Read from the last two digits of a skill's SKILLTRIGGER_ID.
/// </summary>
public enum ProjectileType
{
    Pierce = 0,
    Arrival = 1,
    MultiTarget = 2,
    SequentialMultiTarget = 3,
    ChainLightning = 4,
    Cushion1 = 5,
    Cushion2 = 6,
    Variable = 7,
}

public enum PvEMissionEnum
{
    LEADER_HEALTH_POINT = 1,
    ATTACKED_MY_LEADER = 2,
    MY_LEADER_DEATH_COUNT = 3,
    TOWER_HEALTH_POINT = 4,
    MY_TOWER_COUNT = 5,
    ENEMY_TOWER_COUNT = 6,
    USING_BP = 7,
    USING_CARD_COUNT = 8,
}

public enum PvPMatchingSequence
{
    LoadedField = 1,
    ConstructedField = 2,
}

public delegate void RequestResourceStreamDelegate(StreamResource enumStream, string resourceName);

/// <summary>
/// Content sent as the mode of gamestartforpve, beside TrainingPvE.BattleMode.
/// </summary>
public enum RewardContents
{
    Rune_Dungeon = 3,
}

/// <summary>
/// String table keys.
/// </summary>
public static class STRING_CATEGORY
{
    public const string BATTLELOG_MSG_ERROR_1 = "BATTLELOG_MSG_ERROR_1";
    public const string BATTLELOG_MSG_ERROR_4 = "BATTLELOG_MSG_ERROR_4";
    public const string BATTLELOG_REPLAY_SHARE_2 = "BATTLELOG_REPLAY_SHARE_2";
    public const string BATTLELOG_REPLAY_SHARE_3 = "BATTLELOG_REPLAY_SHARE_3";
    public const string CLAN_NOT = "CLAN_NOT";
    public const string CONTENT_CLOSE_MSG_1 = "CONTENT_CLOSE_MSG_1";
    public const string DUNGEON_TITLE_INGAME_RUNE = "DUNGEON_TITLE_INGAME_RUNE";
    public const string DUNGEON_TITLE_INGAME_SET_EFFECT = "DUNGEON_TITLE_INGAME_SET_EFFECT";
    public const string DUNGEON_TITLE_INGAME_SET_EFFECT_NONE = "DUNGEON_TITLE_INGAME_SET_EFFECT_NONE";
    public const string DUNGEON_TITLE_INGAME_SET_EFFECT_OFF = "DUNGEON_TITLE_INGAME_SET_EFFECT_OFF";
    public const string LEADER_TRAINING_EFFECT_NONE = "LEADER_TRAINING_EFFECT_NONE";
    public const string LEADER_TRAINING_EFFECT_OFF = "LEADER_TRAINING_EFFECT_OFF";
    public const string RESULT_DEFEAT = "RESULT_DEFEAT";
    public const string RESULT_DRAW = "RESULT_DRAW";
    public const string RESULT_VICTORY = "RESULT_VICTORY";
}

public enum ServerType
{
    MatchingServer = 0,
    GameroomServer = 1,
    ClanServer = 2,
}

public enum SettingGroup
{
    Normal = 0,
    Unique = 1,
}

public enum SkillCastTargetType
{
    Position = 5,
    PositionCount = 9,
}

public enum SkillSubType
{
    PASSIVE = 0,
    TOGGLE = 1,
    HOLD1 = 2,
    SKILL_CHARGE = 3,
    SKILL_COUNT = 4,
    DETECTOR = 5,
    DETECTOR_POS = 6,
    SkillSubType_UserDoubleTab_Run = 7,
    SkillSubType_UserDoubleTab_Dash = 8,
    SkillSubType_UserDoubleTab_Skill = 9,
}

public enum SkillType
{
    NORMAL = 0,
    DashSkill = 1,
}

public enum StaticItemEnum
{
    LT_CORE = 1,
}

/// <summary>
/// Numbered as replays carry the tables (GameBridge.BeginImportedReplay, ZrplHistory.Read); GameBridge
/// re-sends enumSR_CardTable..enumSR_EquipmentSkillTable when a replay is imported.
/// </summary>
public enum StreamResource
{
    enumSR_NaviConfig = 0,
    enumSR_StageConfig = 13,
    enumSR_CardTable = 1,
    enumSR_UnitTable = 2,
    enumSR_SkillTable = 3,
    enumSR_EraSkillTable = 11,
    enumSR_AbilityTable = 4,
    enumSR_UnitSpawnTable = 5,
    enumSR_AiInfoTable = 9,
    enumSR_StageTable = 12,
    enumSR_AiTrainingTable = 14,
    enumSR_WaveSpawnTable = 15,
    enumSR_EquipmentSkillTable = 16,
    enumSR_BehaviorUnitTable = 6,
    enumSR_BehaviorLeaderTable = 7,
    enumSR_BehaviorCardTable = 8,
    enumSR_BehaviorModuleTable = 10,
}

/// <summary>
/// Callers compare by order: at or below TCP_NONE_STATE no attempt is in progress (TCPClient_.IsConnecting);
/// idle states below DontLogin are cleared (MatchingClient.Update); only states below TryConnecting may
/// start a new attempt (ClanClient.ConnectProc).
/// </summary>
public enum TCPClientConnectState
{
    NotConnect = 0,
    Disconnected = 1,
    Error = 2,
    Exception = 3,
    LeftServer = 4,
    DontConnect = 5,
    NoServerList = 6,
    FailGetServerList = 7,
    DontLogin = 8,
    TCP_NONE_STATE = 9,
    WaitServerList = 10,
    Connected = 11,
    TryConnecting = 12,
    TryLogin = 13,
    Login = 14,
}

/// <summary>
/// The TowerDamageAlert setting; 0, the default, alerts for the player's own towers.
/// </summary>
public enum TowerDamageAlertType
{
    Friendly = 0,
    Enemy = 1,
    Nothing = 2,
}

public delegate void UpdateAiEntityDelegate(int worldId, int entityId, int updateState, IntPtr data, long usn);

public enum VersionResultType
{
    OK = 0,
    NeedUpdate = 1,
    ForceNeedUpdate = 2,
}

/// <summary>
/// Each member's name is the path of its web request.
/// </summary>
public enum WWWPacket
{
    acceptbuddy = 0,
    arcadereward = 1,
    arcadestart = 2,
    attendancerewardget = 3,
    attendancerewardhistory = 4,
    billingstart = 5,
    billingverify = 6,
    buyitem = 7,
    buyitemincoineventshop = 8,
    buyspecialpackageitem = 9,
    cardlevelup = 10,
    changenickname = 11,
    checkrm = 12,
    clancarddonation = 13,
    clancardrequire = 14,
    clancreate = 15,
    clanexit = 16,
    claninfodetail = 17,
    claninfomodify = 18,
    clanjoin = 19,
    clanjoinaccept = 20,
    clanjoincancel = 21,
    clanjoinreject = 22,
    clanjoinreqview = 23,
    clanlist = 24,
    clanmembergrademodify = 25,
    clanmissionreward = 26,
    clanmissionstate = 27,
    countryemblemmod = 28,
    deckexpansion = 29,
    deletemessage = 30,
    draftdeckpickcomplete = 31,
    dungeonablecountadd = 32,
    dungeonbuyplayticket = 33,
    dungeonclearpass = 34,
    dungeongetbonus = 35,
    dungeonplaydeckupdate = 36,
    enterboardgame = 37,
    eventattendancerewardget = 38,
    gameoverforpve = 39,
    gamestartforpve = 40,
    getbattlelist = 41,
    getbuddylist = 42,
    getdraftdeck = 43,
    getdraftpicklist = 44,
    getdungeoninfo = 45,
    geterainfo = 46,
    getgameinfo = 47,
    getleadertoprank = 48,
    getlimitedgoodsstock = 49,
    getmessagelist = 50,
    getnotice = 51,
    getopenedruneslotlist = 52,
    getpvedata = 53,
    getrequestedbuddylist = 54,
    gettotalwardecklist = 55,
    getuserinfo = 56,
    identifypid = 57,
    leadertraining = 58,
    leveluppackagereward = 59,
    login = 60,
    matchingserverlist = 61,
    missiondailyrewardall = 62,
    missionreward = 63,
    nmchannelchanged = 64,
    nmstoken = 65,
    nmsverify = 66,
    noticereward = 67,
    opencardslot = 68,
    openfreeslot = 69,
    openmissionslot = 70,
    openslot = 71,
    partyaccept = 72,
    partycancelinvite = 73,
    partydecline = 74,
    partyinfo = 75,
    partyinvite = 76,
    partyleave = 77,
    partysearch = 78,
    pickwinnerchoose = 79,
    pickwinnerlist = 80,
    pickwinnerreward = 81,
    playboardgame = 82,
    playpackreward = 83,
    practicestart = 84,
    rankinglist = 85,
    receiptmessage = 86,
    receiptmessageall = 87,
    refreshinfo = 88,
    refreshrollingbanner = 89,
    refreshshop = 90,
    rejectbuddy = 91,
    removebuddy = 92,
    replaysharing = 93,
    replayview = 94,
    requestbuddy = 95,
    rewardboardgame = 96,
    rewardfreepack = 97,
    rewardladderranking = 98,
    roomdeck = 99,
    roomequal = 100,
    roomready = 101,
    runechangecurrentslotinfono = 102,
    runeequip = 103,
    runematerialsell = 104,
    runeoptionmodify = 105,
    runesell = 106,
    runeslotinfoopen = 107,
    runeunequip = 108,
    runeupgrade = 109,
    searchplayerbynick = 110,
    tutorialstep = 111,
    tvarenagood = 112,
    tvarenalist = 113,
    tvarenasharing = 114,
    tvarenaview = 115,
    unlockslot = 116,
    updateaidecklist = 117,
    updateclientcsv = 118,
    updatedecklist = 119,
    updatemaxequipment = 120,
    updatetotalwardecklist = 121,
    usercarddecompose = 122,
    usewildcard = 123,
}

/// <summary>
/// Web result codes of the arcade requests, compared through WWWError.IsError (below 1000).
/// </summary>
public static class WWW_ERROR_CODE
{
    public const int NotEquip = 301;
    public const int ArcadeDraftInvalidPlayerId = 302;
    public const int ArcadeDraftNotHaveData = 303;
}

/// <summary>
/// Parsed from DayOfWeek names, so names and values follow System.DayOfWeek.
/// </summary>
public enum WeeklyType
{
    Sunday = 0,
    Monday = 1,
    Tuesday = 2,
    Wednesday = 3,
    Thursday = 4,
    Friday = 5,
    Saturday = 6,
}

public enum eAfterTreatmen
{
    SendMessage = 0,
    TeamColor = 1,
}

public enum eAiMatchType
{
    None = 0,
}

public enum eBattleStatus
{
    None = 0,
    CreateRoom = 1,
    JoinWaiting = 2,
    BattleWait = 3,
    BattlePrepare = 4,
    BattleReady = 5,
    BattleReadyMax = 6,
    CountDown = 7,
    BatttleStart = 8,
    BatttleEnd = 9,
    BattleBan = 10,
}

public enum eBuddyStatus
{
    BuddyStatus_Offline = 0,
}

public enum eCameraSignalType
{
    SHAKE = 0,
    ZOOM = 1,
}

public enum eCardDonationType
{
    Card_Require = 0,
    Card_Donation = 1,
    Donation = 2,
    Declaration = 3,
    Secret = 4,
}

public enum eChatType
{
    NORMAL = 0,
    Chat_Normal = 1,
    Chat_Join = 2,
    Chat_Exit = 3,
    Chat_Kick = 4,
    Chat_GradeChange = 5,
    Chat_AutoGradeChange = 6,
    Chat_ClanInfoModify = 7,
    Chat_UserClanJoinReq = 8,
    Chat_UserNickChange = 9,
    Chat_ClanNotAvailable = 10,
    Chat_ClanRedisInit = 11,
}

public enum eClanBattleErrorCode
{
    CBE_NoBattle = 1,
    CBE_AlreadyInBattle = 2,
    CBE_AlreadyStarted = 3,
    CBE_FullBattle = 4,
    CBE_LeaderExist = 5,
}

public enum eClanHistoryType
{
    All = 0,
}

public enum eEffectFollow
{
    None = 0,
    Position = 1,
    Transform = 2,
}

public enum eErrorCode
{
    ErrorCode_Ok = 0,
    ErrorCode_Disconnect_Unknown = 1,
    ErrorCode_CheckServer = 2,
    ErrorCode_NotAvailableContents = 3,
    ErrorCode_ArcadeModeExpire = 4,
    ErrorCode_Login_Session = 5,
    ErrorCode_Login_InvalidVersion = 6,
    ErrorCode_Login_Reconnect = 7,
    ErrorCode_Login_CannotReconnect = 8,
    ErrorCode_Login_GameEnd = 9,
    ErrorCode_Login_CheckDeck_KeepReward = 10,
    ErrorCode_GameRoom_NotExistRoom = 11,
    ErrorCode_GameRoom_GameEnded = 12,
    ErrorCode_GameRoom_ServerFull = 13,
    ErrorCode_GameRoom_CancelMatch = 14,
    ErrorCode_GameRoom_ClanMatchingCancel = 15,
    ErrorCode_ReMatch_MatchCancel = 16,
    ErrorCode_Watch_Full = 17,
    ErrorCode_Watch_RoomDestroy = 18,
}

public enum eFactionType
{
    DARK = 0,
    LIGHT = 1,
}

public enum eHitAreaType
{
    Box = 0,
    Sphere = 1,
}

/// <summary>
/// Values follow BattleEnum: MatchingClient and ClanClient cast the battle mode to a match mode.
/// Replays play MatchingDelayAi and MentalManagement back as mode 101.
/// </summary>
public enum eMatchMode
{
    None = 0,
    MatchingDelayAi = 103,
    MentalManagement = 104,
    Arcade_1vs1 = 201,
    Arcade_2vs2 = 202,
    Arcade_FreeMatch = 204,
    Clan_1vs1 = 301,
    Clan_2vs2 = 302,
    Clan_PvP = 303,
}

public enum eMissionRewardType
{
    NONE = 0,
}

public enum ePacketVersion
{
}

public enum ePlayerDataIndex
{
    PDI_0 = 0,
}

public enum eSignalType
{
    EffectPlay = 0,
    EffectStop = 1,
    EffectStopEmitAndDestroy = 2,
    Sound = 3,
    Material = 4,
    CameraMove = 5,
    TransformPosition = 6,
    Projectile = 7,
    Skill = 8,
    Death = 9,
}

public enum eSkillCalcID
{
    VALUE_100 = 1,
    VALUE_100_DIV3 = 2,
    VALUE_ADD_100 = 3,
    TIME_DIV_TICK = 4,
}

public enum eSkillRefID
{
    DAMAGE = 1,
    TOTAL_DAMAGE = 2,
    HIT_COUNT = 3,
    LENGTH = 4,
    SKILL_RANGE = 5,
    TIME_0 = 6,
    TIME_7 = 7,
    TIME_8 = 8,
    TICK_0 = 9,
    TICK_7 = 10,
    TICK_8 = 11,
    PARAM1_0 = 12,
    PARAM1_7 = 13,
    PARAM1_8 = 14,
    PARAM2_0 = 15,
    PARAM2_7 = 16,
    PARAM2_8 = 17,
    PARAM3_0 = 18,
    PARAM3_7 = 19,
    PARAM3_8 = 20,
    PARAM4_0 = 21,
    PARAM4_7 = 22,
    PARAM4_8 = 23,
    PARAM5_0 = 24,
    PARAM5_7 = 25,
    PARAM5_8 = 26,
    PARAM1_ATK_LV_0 = 27,
    PARAM1_ATK_LV_7 = 28,
    PARAM1_ATK_LV_8 = 29,
    PARAM1_UNIT_COUNT_0 = 30,
    PARAM1_UNIT_COUNT_7 = 31,
    PARAM1_UNIT_COUNT_8 = 32,
    COND1_0 = 33,
    COND1_7 = 34,
    COND1_8 = 35,
    COND2_0 = 36,
    COND2_7 = 37,
    COND2_8 = 38,
    COND3_0 = 39,
    COND3_7 = 40,
    COND3_8 = 41,
}

public enum eSkillSubType
{
    SUMMON_DEATH = 1,
    DISPEL_DEATH = 2,
    IGNORE_SHIELD = 3,
}

public enum eSkillType
{
    CLASS_1 = 1,
    CLASS_2 = 2,
    CLASS_3 = 3,
    CLASS_4 = 4,
}

public enum eTierGradeType
{
    NORMAL_1 = 1,
    NORMAL_2 = 2,
    NORMAL_3 = 3,
    BRONZE_1 = 4,
    BRONZE_2 = 5,
    SILVER_1 = 6,
    SILVER_2 = 7,
    GOLD_1 = 8,
    GOLD_2 = 9,
    PLATINUM_1 = 10,
    PLATINUM_2 = 11,
    DIAMOND_1 = 12,
    DIAMOND_2 = 13,
    DIAMOND_MASTER = 14,
}

public enum eTierLineNumber
{
    GOLD_1 = 1,
    GOLD_2 = 2,
    PLATINUM_1 = 3,
    PLATINUM_2 = 4,
}

/// <summary>
/// Web result code of changenickname, compared through WWWError.IsError (below 1000).
/// </summary>
public static class eWWWError
{
    public const int ALREADY_EXIST_NICK_NAME = 401;
}

public enum enumGameEntityProperty
{
    enumGP_EntityMaxHp = 0,
    enumGP_EntityMaxSecondHp = 1,
    enumGP_AttackDamageUnit = 2,
    enumGP_AttackDamageStructure = 3,
    enumGP_BaseAtkSpeedUp = 4,
    enumGP_BaseAtkSpeedUp_Melee = 5,
    enumGP_BaseAtkSpeedUp_Range = 6,
    enumGP_MoveSpeedUp = 7,
    enumGP_DetectRange = 8,
    enumGP_EntityLifeTime = 9,
    enumGP_EntityCreateTimeRatio = 10,
    enumGP_EntityCreateTimeRatio2 = 11,
}

/// <summary>
/// Client-side status ids, set apart from the engine's; CardStatusAction finds them by name.
/// </summary>
public enum enumGameEntityStatus_onlyClient
{
    AiMode_Tutorial = 1000,
    Skill_CoolTime_Block = 1001,
}

public enum enumLevelBiasRarity
{
    LevelBiasCommon = 0,
    LevelBiasRare = 1,
    LevelBiasEpic = 2,
    LevelBiasUnique = 3,
    LevelBiasLeader = 4,
    LevelBiasAccount = 5,
}
