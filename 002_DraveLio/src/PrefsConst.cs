/// <summary>
/// Constant key strings grouped by feature headings. Several are composite format strings filled in
/// with string.Format, and one integer is kept alongside the draft keys.
/// </summary>
public class PrefsConst
{
    // 시스템
    public const string System_UDID = "System.UDID";
    public const string System_LastUpdatePopupDate = "System.LastUpdatePopupDate";


    // CDN
    public const string Cdn_PatchCount  = "NMLog.PatchCount";


    // 신규 튜토리얼
    public const string Tutorial_ClearState     = "Tutorial.ClearState";
    /// <summary>
    /// Only the string value identifies the entry, and it reads "Tutorial.UnitID" while the name
    /// says card id; changing the value selects a different entry.
    /// </summary>
    public const string Tutorial_SelectCardId   = "Tutorial.UnitID";
    public const string Tutorial_InGameStep     = "Tutorial.InGameStep";
    /// <summary>
    /// One key per argument; for example, 3 gives "Tutorial.Training_3".
    /// </summary>
    public const string Tutorial_Training       = "Tutorial.Training_{0}";


    // 메뉴 가이드
    public const string MenuGuide_FirstPvp      = "MenuGuide.FirstPvp";           // 최초 PVP 진입 (v0.92_2015/02/13)
    /// <summary>
    /// This value uses an underscore where its neighbour uses a dot, and the two spellings are
    /// distinct keys.
    /// </summary>
    public const string MenuGuide_PlayCountPvp  = "MenuGuide_PlayCountPvp";       // PvP <n><npc>회 이상 플레이 (v1.14.0_2015/12/16)


    // 유저
    public const string User_LastDeckId         = "User.DeckId2";                 // 마지막 사용 덱(v0.93.1_2015/03/06)
    public const string User_DarkLastDeckId     = "User.DarkDeckId2";             // 다크 마지막 사용 덱(v0.93.2_2015/03/18)
    public const string User_LightLastDeckId    = "User.LightDeckId2";            // 라이트 마지막 사용 덱(v0.93.2_2015/03/18)

    /// <summary>
    /// This value has no group prefix, unlike most keys in this class.
    /// </summary>
    public const string Shop_RemainTransactionCount = "NotApplyCount";            // 결제 실패한 횟수 (v0.92_2015/02/13)
    public const string Shop_FirstEnter = "NMLog.FirstShop";                      // 상점 최초 진입(단계별튜토리얼v0.96)
    public const string Shop_IsLvupPackageInvoked = "Shop.IsLvupPackageShown2";   // 레벨업팩 사용 여부 (v0.95.1_2015/Apr/24)
    /// <summary>
    /// Filled with one argument; for example, 7 gives "Shop.7.DisplayEndTime".
    /// </summary>
    public const string Shop_DisplayEndTime = "Shop.{0}.DisplayEndTime";          // 이벤트 팩 구매 기한 (v.1.11.0_2015/Oct/23)


    // 대전
    public const string Match_LastTipIndex = "Tip_Last";

    // 래더랭킹
    public const string LadderRanking_LastResetTime = "User.LastLadderResetTime";
    /// <summary>
    /// This key sits beside the reset-time key but uses its own "LadderRanking." prefix.
    /// </summary>
    public const string LadderRanking_LastSeasonKey = "LadderRanking.LastSeasonKey";


    // 길드
    public const string Clan_ID = "Clan_Id";


    // 카드 기부
    public const string Donation_LastCardId = "LAST_DONATION_ID";
    /// <summary>
    /// The donation keys are upper-case with underscores, so they must be matched exactly as
    /// written.
    /// </summary>
    public const string Donation_LastTime   = "LAST_DONATION_TIMESTAMP";
    public const string Donation_LastMaximum= "LAST_DONATION_MAXIMUM";


    // 길드 미션
    public const string ClanMission_LastWeek    = "ClanMission.LastWeek";
    public const string ClanMission_LastStep    = "ClanMission.LastStep";
    public const string ClanMission_LastValue   = "ClanMission.LastValue";


    // 프리미엄 부스터
    public const string PremiumBooster_IsExtendPopupShown = "PremiumBooster.IsExtendPopupShown";

    // 계정
    public const string Account_IsAutoConnectingTried = "Account.IsAutoConnectingTried";

    // 알람
    public const string Alarm_Notice                = "Alarm.NoticeAlarm";
    public const string Alarm_Shop                  = "Alarm.ShopAlarm";
    public const string Alarm_DeckEdit              = "Alarm.DeckEditAlarm";
    public const string Alarm_Card                  = "Alarm.CardAlarm";
    public const string Alarm_Rune                  = "Alarm.RuneAlarm";
    public const string Alarm_EventList             = "Alarm.EventList";
    public const string Alarm_ShopGold              = "Alarm.ShopGoldAlarm";
    public const string Alarm_ShopCash              = "Alarm.ShopCashAlarm";
    public const string Alarm_Shop_CardTab_BonusCheck= "Alarm.Shop.CardTabBonusCheck";

    // 리플레이
    public const string Replay_ViewsManager = "ReplayViewManager";

    // 알림
    public const string Notification_Manager = "Notification";

    // 굿리뷰
    public const string PickWinner_NotiTime = "PickWinner.NotiTime";

    // 전투
    public const string Battle_GameKey = "BATTLLE_GAMEKEY";
    public const string Battle_MinimapZoom  = "ingame_minimap_zoom";
    /// <summary>
    /// The {0:0000} format pads an integer to at least four digits: 12 gives
    /// "NMLog.CardUseCount.0012", while 12345 stays five digits.
    /// </summary>
    public const string Battle_CardUsedCount = "NMLog.CardUseCount.{0:0000}";


    // 옵션
    public const string Option_Language         = "Option.Language";
    public const string Option_MatchedVibrate   = "MatchedVibrate";
    public const string Option_AlertVibrate     = "AlertVibrate";
    public const string Option_TowerDamageAlert = "TowerDamageAlert";
    public const string Option_AutoCard         = "Option.AutoCard";
    public const string Option_AlwaysShowHUD    = "Option.AlwaysShowHUD";
    /// <summary>
    /// This value and the one below use an "eOption_" prefix rather than "Option.".
    /// </summary>
    public const string Option_Quality          = "eOption_Quality";
    public const string Option_TargetFrameRate  = "eOption_TargetFrameRate";
    /// <summary>
    /// The value "SkillAutoState" differs from the constant name, and only the value is the key.
    /// </summary>
    public const string Option_UseSkillAutomatically  = "SkillAutoState";
    public const string Option_Recording        = "Option.Recording";
    public const string Option_FreeMatching     = "Option.FreeMatching";

    // 굿리뷰
    public const string GoodReview_IsTriggered  = "GoodReview.IsTriggered";

    // 드래프트
    public const string DRAFT_SAVE_UNIQUE_ID = "draft_unique_id";
    public const string DRAFT_SAVE_USER_PID = "draft_user_pid";
    /// <summary>
    /// Takes three arguments; for example, (1, 2, 3) gives "draft_pickcard_1_2_3".
    /// </summary>
    public const string DRAFT_SAVE_PICK_CARD = "draft_pickcard_{0}_{1}_{2}";
    /// <summary>
    /// Takes one argument; for example, 4 gives "draft_selectcard_4".
    /// </summary>
    public const string DRAFT_SAVE_SELECT_CARD = "draft_selectcard_{0}";
    /// <summary>
    /// This is the only integer constant in the class, placed with the draft keys.
    /// </summary>
    public const int CARD_DIV = 2;

    // 카메라
    public const string Camera_Tip_FollowCam = "Camera.TipFollowCam";
    public const string Camera_Tip_ZoomBtn = "Camera.TipZoomBtn";
    public const string Camera_FollowState = "Camera.FollowState";

    public const string Clan_Join_Induction = "Clan.JoinInduction";
    public const string Contents_Induction = "Contents.Induction";
    public const string TotalWarCheckDeck = "TotalWar.CheckDeck";

    /// <summary>
    /// The win and lose counters share the "Arcade." prefix with the reward, tier and challenge
    /// keys below.
    /// </summary>
    public const string Arcade_WinCount = "Arcade.Win";
    public const string Arcade_LoseCount = "Arcade.Lose";
    // /브롤관련
    public const string Arcade_RewardId = "Arcade.RewardId";
    public const string Arcade_UserTier = "Arcade.UserTier";

    public const string Arcade_IsChallenge = "Arcade.IsChallenge";

    public const string CharacterGallery_LatestMissionId = "CharacterGallery.LatestMissionId";

    /// <summary>
    /// Filled with one argument per entry, as in "Collection.NewFoilCard.5".
    /// </summary>
    public const string Collection_NewFoilCard = "Collection.NewFoilCard.{0}";

    /// <summary>
    /// Filled with one argument per entry, as in "InduceChangeLeader.2".
    /// </summary>
    public const string Induce_Change_Leader = "InduceChangeLeader.{0}";
    
    //룬 승급 관련
    public const string RuneGrow_Unlock_Slot = "RuneGrow.Unlock.Slot.{0}.{1}";

    //오토 글러브 관련
    public const string AutoPlay_Index = "AutoPlay.Index";
}
