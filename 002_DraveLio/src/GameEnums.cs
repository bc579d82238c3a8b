/*
 * Declares the shared enumerations and callback delegate signatures used across the game: menu
 * alarm categories and divisions, ability and trigger kinds, battle modes, card eras, grades and
 * display flags, entity states and types, error groups and UI options. Every enum member has an
 * explicit value, so adding or reordering declarations never shifts an existing number. Many enums
 * group their values by hundreds or by name prefix and leave gaps between groups. Several enums
 * give no member the value 0, or give 0 to a real option, so an unassigned field does not read as
 * "none" in those enums. The delegates take only numbers and IntPtr arguments.
 */
using System;

/// <summary>
/// The default value 0 is None; All is 1, a separate option rather than a combination of the other
/// members.
/// </summary>
public enum ALARM_CATEGORY
{
    None = 0,
    All = 1,
    Deck = 2,
    Reward = 3,
    LadderReward = 4,
    FactionReward = 5,
    Notice = 6,
    Inbox = 7,
    Mission = 8,
    Clan = 9,
    SubMenu = 201,
    Shop = 202,
    BoardGameMission = 204,
    MenuGuideMission = 205,
    Event = 206,
}

/// <summary>
/// Declaration order is not numeric order. Guide_* (10, 11) is declared before Mission_* (4–7). The
/// SubMenu_* and Shop_* members carry their ALARM_CATEGORY number (201, 202) as their leading three
/// digits, for example SubMenu_Notice 20101.
/// </summary>
public enum ALARM_DIVISION
{
    Default = 0,
    Max = 9,
    Guide_Login = 10,
    Guide_Complte = 11,
    Mission_Daily = 4,
    Mission_Limited = 5,
    Mission_Dark = 6,
    Mission_Light = 7,
    SubMenu_Notice = 20101,
    SubMenu_Inbox = 20102,
    SubMenu_EventList = 20103,
    Shop_Recommand = 20201,
    Shop_NewPackage = 20202,
    Shop_Package = 20203,
    Shop_Card = 20204,
    /// <summary>
    /// Seven digits: the value is Shop_Card's 20204 followed by 01, one level below it.
    /// </summary>
    Shop_Card_BonusProduct = 2020401,
    Shop_Total = 20205,
    Shop_Pack = 20206,
    Shop_Mileage = 20207,
    Shop_Gold = 20208,
    Shop_Cash = 20209,
    Clan_Mission = 20401,
    Clan_Chat = 20402,
    Clan_Donation_Require = 20403,
    Clan_Donation_Cooltime = 20404,
    Clan_Applicant = 20405,
    Rune_Era1 = 20406,
    Rune_Era2 = 20407,
    Rune_Era3 = 20408,
    Rune_Era4 = 20409,
    Rune_Era5 = 20410,
    Rune_Era6 = 20411,
    Rune_Material = 20412,
    Collection_NewFoilCard = 30101,
    CharacterGallery_CompleteMission = 30201,
    PickWinner_Reward = 30301,
    Event_Consumption = 30401,
    Event_BoardGame = 30402,
    Friends_IncomingRequests = 30501,
}

/// <summary>
/// Count (11) equals the number of real triggers 0–10, so it can size a per-trigger array.
/// </summary>
public enum AbilityTriggerType
{
    None = 0,
    EntityDie = 1,
    EntityHP = 2,
    EntityLive = 3,
    Score = 4,
    EntityCreate = 5,
    EntityAttacked = 6,
    EntitySkill = 7,
    EntitySecondHP = 8,
    EntityDestroyShield = 9,
    EntityDieMoment = 10,
    Count = 11,
}

/// <summary>
/// There is no member with value 0, so default(AbilityType) is an unnamed value. Values are grouped
/// by hundreds: 1xx plain abilities, 2xx, Leader_ 3xx, DeckSkill_ 4xx, Equip_ 5xx, 6xx, and 901.
/// Numbers such as 108 and 165 are unused.
/// </summary>
public enum AbilityType
{
    Berserker = 101,
    Barrier = 102,
    Summon = 103,
    BeamDeffence = 104,
    CostUp = 105,
    SelfPushPull = 106,
    Dash = 107,
    Heal = 109,
    Invincible = 110,
    TargetOff = 111,
    Immune = 112,
    Provocation = 113,
    Stealth = 114,
    FastApproach = 115,
    CardShuffle = 116,
    Critical = 117,
    AtkRangeUp = 118,
    CostSpeedUp = 119,
    DamageUp = 120,
    DecreaseDamage = 121,
    DecreaseCooltime = 122,
    RandomSummon = 123,
    AtkUp = 124,
    SafeFastApproach = 125,
    AiMode = 126,
    CostCooltimeSpeedUp = 127,
    InheritTarget = 128,
    BeamShield = 129,
    Immotal = 130,
    Clear = 131,
    Decoy = 132,
    TargetMove = 133,
    Avoidance = 134,
    Cancel = 135,
    Heal2 = 136,
    Oribit = 137,
    MovePosition = 138,
    CreateShield = 139,
    DoHeal = 140,
    Dmg_TargetIsSpecificState = 141,
    DoHack = 142,
    SetTarget = 143,
    Teleport = 144,
    ReduceDebuffTime = 145,
    FixedPosParent = 146,
    Defence = 147,
    DamageLinkParent = 148,
    BindSkill = 149,
    TargetLink = 150,
    SetCooltime = 151,
    CantChangeTarget = 152,
    SkillCharge = 153,
    Avoidance2 = 154,
    SetAttackStack = 155,
    BoostHeal = 156,
    IncreaseDamagePerHp = 157,
    IncreaseDamagePerHp2 = 158,
    IncreaseLifeTime = 159,
    DamageCorrenction = 160,
    DamageUpDistance = 161,
    SkillSyncAbility = 162,
    CancelImmune = 163,
    Fly = 164,
    TeleportEx = 166,
    UseSkill = 167,
    Immune2 = 168,
    Berserker2 = 169,
    EnergyUp2 = 170,
    TargetOff2 = 171,
    Slow = 201,
    FireDot = 202,
    Stun = 203,
    LightningDot = 204,
    PoisonDot = 205,
    Pulling2 = 206,
    Snare = 207,
    KnockBack = 208,
    Pulling = 209,
    Blind = 210,
    Freeze = 211,
    MindConrtrol = 212,
    Snare2 = 213,
    IncreaseDamage = 214,
    AtkDown = 215,
    SlowAddible = 216,
    AirBorne = 217,
    MaxHpDot = 218,
    BlindSight = 219,
    Silence = 220,
    MaxHpDot2 = 221,
    StackCount = 222,
    Silence2 = 223,
    Leader_Berserker = 301,
    Leader_CostUp = 302,
    Leader_Critical = 303,
    Leader_DamageUp = 304,
    Leader_DecreaseDamage = 305,
    Leader_AtkUp = 306,
    Leader_IncreaseDamage = 307,
    Leader_Heal = 308,
    Leader_AtkRangeUp = 309,
    Leader_CostSpeedUp = 310,
    Leader_AtkUp2 = 311,
    Leader_Summon = 312,
    Leader_PetSummon = 313,
    Leader_DamageUpDef = 314,
    Leader_MaxHpUp = 315,
    Leader_ReduceCostByType = 316,
    Leader_ReduceDebuffTime = 317,
    Leader_DamageUp2 = 318,
    DeckSkill_CostCooltimeSpeedUp = 401,
    DeckSkill_AtkUp = 402,
    DeckSkill_DecreaseDamage = 403,
    DeckSkill_DecreaseReviveTime = 404,
    Equip_AtkUp = 501,
    Equip_Berserker = 502,
    Equip_RangeAtkSpeedUp = 503,
    Equip_DamageCorrenction = 504,
    Equip_MaxHpUp = 505,
    Equip_IncreaseLifeTime = 506,
    Equip_CostSpeedUp = 507,
    Equip_DecreaseRespawn = 508,
    Equip_IncreaseAbilTime = 509,
    Equip_DecreaseAbilTime = 510,
    Equip_HealUp = 511,
    Equip_DecreaseCreateTime = 512,
    Equip_DecreaseCreateTime2 = 513,
    Equip_RangeTypeAtkUp = 514,
    Equip_RangeTypeDecreaseDamage = 515,
    MaxHpUp = 602,
    StructLifeUp = 605,
    HpRegenUp = 606,
    Dummy = 901,
}

public enum AiFunctionType
{
    Default = 0,
    Training = 1,
    Disconnect = 2,
    MentalCare = 3,
    Commander = 4,
    Tutorial = 5,
    PVE = 6,
    MatchingAid = 7,
    UserComeback = 8,
    TrainingTutorial = 9,
}

public enum AiMode
{
    Idle = 0,
    Attack = 2,
    Move = 4,
}

/// <summary>
/// The values fall into two separate groups, 1–2 and 101–103.
/// </summary>
public enum AlertEnum
{
    OK = 1,
    RETRY = 2,
    YES_NO = 101,
    RETRY_NO = 102,
    YES_LATER = 103,
}

public enum AttackType
{
    AttackType_Normal = 1,
    AttackType_Beam = 2,
    AttackType_Explosive = 3,
    AttackType_Pierce = 4,
    /// <summary>
    /// AttackType_Count is one past the last real type (4). It is not an attack type itself.
    /// </summary>
    AttackType_Count = 5,
}

public enum AudioLoopType
{
    NonLoop = 0,
    Loop = 1,
    Previous = 2,
}

public enum AutoApplySchedule
{
    OnStart = 0,
    OnAwake = 1,
    Never = 2,
}

public enum BannerState
{
    None = 0,
    Invalid = 1,
    Waiting = 2,
    Progression = 3,
}

public enum BarrierType
{
    BarrierType_Unknown = 0,
    BarrierType_All = 1,
    BarrierType_BeamLightSaber = 2,
}

/// <summary>
/// The default 0 is not a member, and "no battle" is Off_None (-1). The first digit groups the
/// modes: 1xx On_, 2xx Arcade_, 3xx Clan_, 4xx Off_, 5xx Competition_, 6xx arenas. Replay sits
/// apart at 9999.
/// </summary>
public enum BattleEnum
{
    Off_None = -1,
    On_1vs1 = 101,
    On_2vs2 = 102,
    Observer = 106,
    Arcade_1vs1 = 201,
    Arcade_2vs2 = 202,
    Arcade_Draft = 203,
    Arcade_FreeMatch = 204,
    Arcade_EnergyBoost = 205,
    Arcade_AI_3vs3 = 206,
    Arcade_TotalWar = 207,
    Clan_Friendly_1vs1 = 301,
    Clan_Friendly_2vs2 = 302,
    Clan_Other_2vs2 = 303,
    Off_Tutorial = 401,
    Off_Training = 402,
    Off_PreviewUnit = 403,
    Off_PVE_Mode = 405,
    Off_Rune = 406,
    Off_Rune_AT = 407,
    Replay = 9999,
    /// <summary>
    /// Modes the callers name that have no number of their own in this build; each takes a free
    /// slot of its group.
    /// </summary>
    On_3vs3 = 103,
    On_4vs4 = 104,
    On_6vs6 = 105,
    On_GlobalLeagueVersus = 107,
    On_ChaosVersus = 108,
    On_RankedMatch = 109,
    Arcade_LeaderBattle = 210,
    Arcade_LeaderBattle_2vs2 = 211,
    Competition_1vs1 = 501,
    Competition_2vs2 = 502,
    TeamArena = 601,
    RandomTeamArena = 602,
    DoubleRulesArena = 603,
}

/// <summary>
/// Undefined is -1, so a field left at default(CONTENTS_STATE) reads as OPEN, not Undefined.
/// </summary>
public enum CONTENTS_STATE
{
    Undefined = -1,
    OPEN = 0,
    CLOSE = 1,
    ANDROID_CLOSE = 2,
    IOS_CLOSE = 3,
}

public enum CallMessageType
{
    Enter = 0,
    Update = 1,
    Exit = 2,
}

public enum CardEraEnum
{
    None = 0,
    Galactic_Empire = 1,
    Rebel_Alliance = 2,
    Separatists = 3,
    Galactic_Republic = 4,
    First_Order = 5,
    Resistance = 6,
    Dark_Side = 7,
    Light_Side = 8,
}

/// <summary>
/// None is -1 and no member has the value 0. The grades skip 4–7, so UNIQUE is 8 and LEADER is 9.
/// </summary>
public enum CardGradeEnum
{
    None = -1,
    COMMON = 1,
    RARE = 2,
    EPIC = 3,
    UNIQUE = 8,
    LEADER = 9,
}

/// <summary>
/// The single-bit members COST through TRAINING (1 to 1024) are the building blocks, and the
/// remaining members are ORs of them. For example, DECKEDIT_CARD_KNOWN 1287 = TRAINING 1024 | FOIL
/// 256 | COUNT 4 | LEVEL 2 | COST 1.
/// </summary>
[Flags]
public enum CardInfoEnum
{
    NONE = 0,
    COST = 1,
    LEVEL = 2,
    COUNT = 4,
    UPGRADE = 8,
    SELECT_BTN = 16,
    WILD_BTN = 32,
    DONATION_BTN = 64,
    LOCK_TIER = 128,
    FOIL = 256,
    CARD_BOOK = 512,
    TRAINING = 1024,
    /// <summary>
    /// Several names share a value: 1287 twice, 259 three times, and 1 five times. Enum.ToString
    /// can return only one name for such a value.
    /// </summary>
    DECKEDIT_CARD_KNOWN = 1287,
    DECKEDIT_CARD_UNKNOWN = 1,
    /// <summary>
    /// 1295 is DECKEDIT_CARD_KNOWN (1287) plus UPGRADE (8).
    /// </summary>
    DECKEDIT_CARDINFO_KNOWN = 1295,
    DECKEDIT_CARDINFO_UNKNOWN = 7,
    DECKEDIT_UPGRADECOMPLETE = 263,
    SHOP_CARD = 4,
    SHOP_CARDINFO = 3,
    SHOP_PROBUP = 128,
    PLAYERINFO_CARD = 258,
    PLAYERINFO_CARDINFO_MY = 259,
    PLAYERINFO_CARDINFO_OTHER = 259,
    UNLOCK_CARD = 1,
    UNLOCK_CARDINFO = 1,
    BATTLELOG_CARDINFO = 3,
    /// <summary>
    /// 70 = DONATION_BTN 64 | COUNT 4 | LEVEL 2, and WILD_CARD 38 follows the same pattern with
    /// WILD_BTN 32.
    /// </summary>
    DONATION_SELECT = 70,
    WILD_CARD = 38,
    SELECT_CARD_KNOWN = 22,
    /// <summary>
    /// SELECT_CARD_UNKNOWN (18) is SELECT_BTN | LEVEL. It is SELECT_CARD_KNOWN (22) without COUNT.
    /// </summary>
    SELECT_CARD_UNKNOWN = 18,
    TRAINING_DECKEDIT = 259,
    DRAFT_DECK_EDIT = 1,
    RUNEDUNGEON_MISSION = 2,
    RUNEDUNGEON_DECKEDIT = 1287,
    /// <summary>
    /// 1030 = TRAINING 1024 | COUNT 4 | LEVEL 2.
    /// </summary>
    LEADERTRAINING_DECOMPOSE = 1030,
}

/// <summary>
/// The values are powers of two (0, 1, 2, 4), but the enum has no [Flags] attribute.
/// </summary>
public enum ChannelEnum
{
    Guest = 0,
    Facebook = 1,
    Google = 2,
    Apple = 4,
}

/// <summary>
/// None is -1, so an unassigned value reads as Open (0).
/// </summary>
public enum ClanInduceEnum
{
    None = -1,
    Open = 0,
    Hand_Guide = 1,
    End = 2,
}

public enum ClientErrorEnum
{
    HTTP_ERROR_GAME = 9010,
    HTTP_ERROR_CDN = 9020,
    CDN_INVALID_MANIFEST = 9030,
    CDN_INVALID_CRC = 9031,
    CDN_INVALID_REQUEST = 9032,
    CDN_CRC_MISMATCHED = 9033,
    CDN_INVALID_SERVERDATA = 9034,
    CDN_DISKFULL = 9035,
    DESCRYPTION_ERROR = 9040,
    NM_SESSION_ERROR = 9050,
}

/// <summary>
/// Indices 0–3 select the R, G, B and A channels, and indices 4–6 select hue, saturation and value.
/// </summary>
public enum ColorValues
{
    R = 0,
    G = 1,
    B = 2,
    A = 3,
    Hue = 4,
    Saturation = 5,
    Value = 6,
}

/// <summary>
/// All fourteen parameters are plain numbers except createData. createData is a raw pointer whose
/// contents are opaque here, so the receiver must know how to read it.
/// </summary>
public delegate void CreateAiEntityDelegate(int worldId, int parentId, int entityId, int entityCount, int entityFlag, float x, float y, float z, float dir_x, float dir_y, float dir_z, long usn, float skillCoolTIme, IntPtr createData);

public delegate void DebugBehaviorTreeDelegate(int entityID, IntPtr nodeStatusData, IntPtr nodeValueData);

public delegate void DestroyAiEntityDelegate(int worldId, int entityId);

public enum EntityActionStateType
{
    Action_Idle = 0,
    Action_Attack_1VS1 = 1,
    Action_MoveFollowPath = 2,
    Action_MoveUser = 3,
    Action_Die = 4,
    Action_Skill = 5,
    Action_StopSkill = 6,
    Action_Revive = 7,
}

public enum EntityAnimEventState
{
    Anim_Attack_One = 0,
    Anim_Attack_Direction = 1,
    Anim_Damaged = 2,
    Anim_Die = 3,
    Anim_Skill = 4,
}

public enum EntityAttackType
{
    Attack_Basic = 0,
    Attack_Skill = 1,
    Attack_Max = 2,
}

public enum EntityBattleReportType
{
    BattleReport_Kill = 0,
    BattleReport_Death = 1,
    BattleReport_Assist = 2,
}

public enum EntityDefSubType
{
    DefSubType_Unknown = 0,
    DefSubType_Placement = 1,
    DefSubType_Vehicle = 2,
    DefSubType_Building = 3,
    DefSubType_Airframe = 4,
    DefSubType_Jedi = 5,
    DefSubType_HeavyArmor = 6,
    DefSubType_DeathTrooper = 7,
    DefSubType_CorellianHound = 8,
    DefSubType_Count = 9,
}

public enum EntityDefType
{
    DefType_Unknown = 0,
    DefType_Bionic = 1,
    DefType_Mechanic = 2,
    DefType_Count = 3,
}

internal enum EntityHpFactor
{
    Attack = 0,
    Heal = 1,
    HpFactorMax = 2,
}

public enum EntityLifeTimeType
{
    LifeTimeType_Unknown = 0,
    LifeTimeType_HP = 1,
    LifeTimeType_TIME = 2,
}

/// <summary>
/// The group bases are exactly 10000 apart, starting at 50000.
/// </summary>
public enum ErrorGroup
{
    ClanServer = 50000,
    Client = 60000,
    MatchServer = 70000,
    PVPServer = 80000,
    WebServer = 90000,
}

/// <summary>
/// The regions are numbered 0–7 in sequence. All is 1000, far outside that range, and is not a
/// combination of them. The default 0 is LeftMenu, not None.
/// </summary>
public enum FadeMenuEnum
{
    None = -1,
    LeftMenu = 0,
    UserStat = 1,
    Cash_N_Gold_Resource = 2,
    MessageBtn = 3,
    Back_N_HomeBtn = 4,
    SettingBtn = 5,
    Mileage_Resource = 6,
    ClearTicket_Resource = 7,
    All = 1000,
}

/// <summary>
/// An IntPtr carries no size, so dataLen travels beside data to give the length of the block it
/// points to.
/// </summary>
public delegate void GameBridgeLoggerDelegate(int worldId, int logType, IntPtr data, int dataLen);
