/*
 * A Unity component that hosts one popup. It owns a panel, a root transform the popup is placed
 * under, a tweener and a background texture. A static table maps each popup type to a PopupEnum
 * holding its prefab path, a lookup name and an optional check. CreatePopup, called by type or by
 * name, sets the panel depth and instantiates the prefab through ResourceManager, or builds
 * OptionPopup standalone. It then parents the result under popupRoot, links it back to this item
 * and anchors the popup and the background to the given parent. Close, Popup and the sorting
 * setters all act on what CreatePopup stored, so CreatePopup must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Mission;
using AccountUI;

public class PopupItem : MonoBehaviour
{
    /// <summary>
    /// Panel whose sortingOrder, depth, sortingLayerName and alpha the properties and HidePopupRoot
    /// below read and write directly.
    /// </summary>
    [SerializeField] private UIPanel panel = null;
    [SerializeField] private Transform popupRoot = null;
    /// <summary>
    /// Only read by IsPlayTween, which reports its enabled flag.
    /// </summary>
    [SerializeField] private UITweener rootTweener = null;
    /// <summary>
    /// Backdrop behind the popup; CreatePopup anchors it to the same parent as the popup, and its
    /// UIEventTrigger handlers can be stripped by KeepOpenOnBackgroundClick.
    /// </summary>
    [SerializeField] private UITexture backgroundSprite = null;

    /// <summary>
    /// One table entry. The path stays private and is reachable only through the implicit string
    /// conversion, so a PopupEnum used as a string yields its prefab path, not its name.
    /// </summary>
    public class PopupEnum
    {
        /// <summary>
        /// Lets GetPrefabPath return an entry directly as a string; for the Alert entry that string
        /// is "UI/Alert_Popup.prefab".
        /// </summary>
        public static implicit operator string(PopupEnum _value)
        {
            return _value.path;
        }

        /// <summary>
        /// Lookup key for the name-based searches; names are not unique across the table, and some
        /// entries leave it empty.
        /// </summary>
        public string name = string.Empty;
        private string path = string.Empty;

        /// <summary>
        /// Optional gate; in the table only the MenuGuideQuestPopup entry supplies one
        /// (CheckMenuGuideQuestState). Nothing in this class invokes it.
        /// </summary>
        public CheckContentsState IsPossible = null;

        public PopupEnum(string _path, string _name, CheckContentsState _check = null)
        {
            path = _path;
            name = _name;
            IsPossible = _check;
        }
    }
    /// <summary>
    /// Keyed by Type, so each popup type can appear once; the collection initializer calls Add,
    /// which throws on a duplicate key when the class is first used. Names may repeat: the two
    /// LeaderTraining decompose popups share "LeaderTraining_CardDecompose", so name lookups return
    /// whichever matching entry the dictionary enumerates first. OptionPopup has an empty path
    /// because CreatePopup builds it without a prefab.
    /// </summary>
    private static readonly Dictionary<Type, PopupEnum> pathDic = new Dictionary<Type, PopupEnum>()
    {
        { typeof(AlertPopup), Item("UI/Alert_Popup.prefab", "Alert") },
        { typeof(AlertPricePopup), Item("UI/Alert_Price_Popup.prefab", "AlertPrice") },
        { typeof(DownloadConfirmPopup), Item("UI/Download_Popup.prefab", "Download") },

        { typeof(PlayerInfoPopup), Item("UI/Account/Player_Info_Popup2.prefab", "PlayerInfo") },
        { typeof(PlayerLevelUpPopup), Item("UI/Account/Player_LevelUp2.prefab", "PlayerLevelUp") },

        //Account
        { typeof(AccountLoadPopup), Item("UI/Account/Account_Link_Popup.prefab", "AccountLink") },
        { typeof(AccountLoadCancelPopup), Item("UI/Account/Account_Link_Alert_Popup.prefab", "AccountLinkAlert") },
        { typeof(ConnectChannelPopup), Item("UI/Account/Account_Link_Popup_2.prefab", "AccountLink2") },
        { typeof(NicknameChangePopup), Item("UI/Account/Nickname_Change_Popup.prefab", "NicknameChange" ) },

        //Attendance
        { typeof(AttendanceUI.AttendanceEventListPopup), Item("UI/Attendance/Attendance_Event_Popup.prefab", "EventAttendance") },
        { typeof(AttendanceUI.CommonAttendancePopup), Item("UI/Attendance/Attendance_Basic_Popup.prefab", "AttendanceCommon") },

        //Option
        { typeof(OptionPopup), Item(string.Empty, "OptionWnd") },
        { typeof(SupportPopup), Item("UI/Option/Option_Support_Popup.prefab", "OptionSupport") },
        { typeof(CouponRewardPopup), Item("UI/Option/Coupon_Reward_Popup.prefab", "CouponReward") },

        { typeof(NoticeUI.NoticePopup), Item("UI/Notice/Notice_Popup.prefab", "Notice")},
        { typeof(NoticeUI.ReceivePopup), Item("UI/Notice/Notice_Reward_Popup.prefab", "NoticeReward")},
        { typeof(EventListUI.EventListPopup), Item("UI/EventList/Event_Popup.prefab", "Event_Popup")},

        //Shop
        { typeof(ShopUI.ExchangePopup), Item("UI/Shop/Credit_Lack.prefab", "Shop_CreditLack") },
        { typeof(ShopUI.CardPackPopup), Item("UI/Shop/Shop_CardPack_Popup.prefab", "Shop_CardPack") },
        { typeof(ShopUI.CardPackProbUpPopup), Item("UI/Shop/Shop_CardPack_Popup_ProbUp.prefab", "Shop_CardPack_ProbUp") },
        { typeof(ShopUI.CardPackPersonalPopup), Item("UI/Shop/Shop_CardPack_Popup_Personal.prefab", "Shop_CardPack_Personal") },
        { typeof(ShopUI.CardPackFoilPopup), Item("UI/Shop/Shop_CardPack_Popup_Foil.prefab", "Shop_CardPack_Foil") },
        { typeof(ShopUI.FoilCardListPopup), Item("UI/Shop/Foil_Card_List_Popup.prefab", string.Empty) },
        { typeof(ShopUI.CardPackProbSchedulePopup), Item("UI/Shop/Shop_CardPack_Popup_Schedule.prefab", "Shop_CardPack_Schedule") },
        { typeof(ShopUI.SingleCardPopup), Item("UI/Shop/Shop_SingleCard_Popup_2.prefab", "Shop_SingleCard") },
        { typeof(ShopUI.NewSingleCardPopup), Item("UI/Shop/Shop_SingleCard_Popup_3.prefab", "Shop_NewSingleCard") },
        { typeof(ShopUI.StarterPackagePopup), Item("UI/Shop/Shop_StarterPack_Popup.prefab", "Shop_StarterPackage") },
        { typeof(ShopUI.EventPopup), Item("UI/Shop/Shop_Event_Popup_2.prefab", "Shop_EventPackage") },
        { typeof(ShopUI.GoodsProductPopup), Item("UI/Shop/Goods_Popup.prefab", "Shop_GoodsProduct") },
        { typeof(ShopUI.ChargePopup), Item("UI/Shop/Shop_Charge_Popup.prefab", "Shop_Charge") },
        { typeof(ShopUI.RefreshPopup), Item("UI/Shop/Shop_Refresh_Popup.prefab", "Shop_Refresh") },
        { typeof(ShopUI.RevocatPopup), Item("UI/Shop/RevocatPopup.prefab", "Shop_Revocat") },
        { typeof(ShopUI.ProductDetailPopup), Item("UI/Shop/Shop_Product_Detail_Popup.prefab", "Shop_ProductDetail") },
        { typeof(ShopUI.NewSpotAvailablePopup), Item("UI/Shop/Shop_Spotpackage_Popup_2.prefab", "Shop_SpotAvailable") },
        { typeof(ShopUI.ExtendCardPopup), Item("UI/Shop/Shop_Extend_Card_Popup.prefab", "Shop_ExtendCard") },
        { typeof(ShopUI.BoosterGuidePopup), Item("UI/PremiumBooster/Premium_Booster_Popup02.prefab", "Shop_BoosterGuide") },
        { typeof(ShopUI.DisplayBoosterNormalPopup), Item("UI/PremiumBooster/Premium_Booster_Popup.prefab", "Shop_BoosterNormal") },
        { typeof(ShopUI.DisplayBoosterExtendPopup), Item("UI/PremiumBooster/Premium_Booster_Extension_Popup.prefab", "Shop_BoosterExtend") },
        { typeof(ShopUI.BoosterExtendPopup), Item("UI/PremiumBooster/Premium_Booster_Extension_BuyPopup.prefab", "Shop_BoosterExtendBuy") },

        { typeof(BettingUI.BettingResultPopup), Item("UI/PickWinner/BettingResultPopup.prefab", "BettingResult")},
        { typeof(BettingUI.BettingEntryConfirmPopup), Item("UI/PickWinner/Betting_Popup2.prefab", "BettingEntryConfirm")},

        { typeof(LadderRankingUI.RankingPopup), Item("UI/Ranking/Ranking_Popup_New.prefab", "Ranking_Popup") },
        { typeof(LadderRankingUI.RankingRewardPopup), Item("UI/Ranking/Ranking_Reward_Popup.prefab", "LadderRanking_Reward") },
        { typeof(LadderRankingUI.PrevRankingPopup), Item("UI/Ranking/Previous_Season_Ranking_Popup.prefab", "LadderRanking_PrevRanking") },
        { typeof(LadderRankingUI.CountryOptionPopup), Item("UI/Ranking/Ranking_Country_Option.prefab", "LadderRanking_Country") },
        { typeof(LadderRankingUI.ResultPopup), Item("UI/Ranking/Ranking_Popup_Reward_Side_New.prefab", "LadderRanking_Result") },
        { typeof(LadderRankingUI.TierPopup), Item("UI/Tier/Ranking_Info.prefab", "Tier_Popup") },
        { typeof(LadderRankingUI.SeasonResetPopup), Item("UI/Tier/Season_Reset.prefab", "LadderRanking_SeasonReset") },
        { typeof(LadderRankingUI.TierPopup2), Item("UI/Tier/Tier_Popup2.prefab", "LadderRanking_Tier2") },

        { typeof(CardInfoPopup), Item("UI/Card/Card_Info.prefab", "CardInfo") },
        { typeof(CardLevelUpPopup), Item("UI/Card/Upgrade_Complete_Popup.prefab", "CardLevelUp") },
        { typeof(EraSkillListPopup), Item("UI/Card/Deck_Set_Info.prefab", "EraSkillList") },
        { typeof(OpenPopup), Item("UI/Card/CardPack_Open.prefab", "CardPackOpen") },
        { typeof(WildCardPopup), Item("UI/Card/Wild_Card_Popup.prefab", "WildCard") },
        { typeof(UnitPreviewPlayerPopup), Item("UI/Card/UnitPreviewPlayer_Popup.prefab", "UnitPreview") },
        { typeof(MissionSelectCardPack), Item("UI/Card/Mission_Select_Popup.prefab", "CardSelect") },
        { typeof(CardCommandPopup), Item("UI/Card/Card_Related_Info_Popup.prefab", "CardCommand") },
        { typeof(FoilCardInfoPopup), Item("UI/Card/Foil_Card_Popup.prefab", string.Empty) },
        { typeof(CardOpenPopup), Item("UI/Card/Card_Open.prefab", "CardOpen") },

        //Clan
        { typeof(ClanUI.LanguagePopup), Item("UI/Clan/Clan_Popup_Language.prefab", "Clan_Language") },
        { typeof(ClanUI.CreateClanPopup), Item("UI/Clan/Clan_Popup_New.prefab", "Clan_CreateClan") },
        { typeof(ClanUI.ClanInfoPopup), Item("UI/Clan/Clan_Popup_Info.prefab", "Clan_Info") },
        { typeof(ClanUI.ClanManagePopup), Item("UI/Clan/Clan_Popup_Manage.prefab", "Clan_Manager") },
        { typeof(ClanUI.FriendshipBattle_CreatePopup), Item("UI/Clan/Clan_Popup_Battle.prefab", "Clan_FriendshipBattle") },
        { typeof(ClanUI.ClanMemberPopup), Item("UI/Clan/Clan_Popup_Member.prefab", "Clan_Member") },
        { typeof(ClanUI.ClanApplicantPopup), Item("UI/Clan/Clan_Popup_Applicant.prefab", "Clan_Applicant") },
        { typeof(ClanUI.ClanInducedPopup), Item("UI/Clan/Clan_Popup_Induced.prefab", "Clan_Induced") },
        { typeof(ClanUI.ClanDonationInfoPopup), Item("UI/Clan/Clan_Request_Info_Popup.prefab", "ClanDonaInfoPopup") },
        { typeof(Mission.ClanFirstJoinRewardPopup), Item("UI/Clan/Clan_JoinReward_Popup", "Clan_JoinReward_Popup") },
        { typeof(ClanUI.ClanJoinAdvicePopup), Item("UI/Clan/Clan_JoinAdvice_Popup", "Clan_JoinAdvice_Popup") },
        { typeof(Mission.ClanMissionPopup), Item("UI/Clan/Clan_Popup_MissionList.prefab", "Clan_Mission") },
        { typeof(Mission.ClanMissionRewardPopup), Item("UI/Clan/Clan_Popup_MissionReward.prefab", "Clan_MissionReward") },

        //Donation
        { typeof(ClanUI.DonationCardPopup), Item("UI/Clan/Donation/Donate_Card_Popup.prefab", "Clan_Donation") },
        { typeof(ClanUI.DonationCardTakePopup), Item("UI/Clan/Donation/Donate_Card_Take.prefab", "Clan_DonationTake") },

        //Tutorial
        { typeof(MenuGuideUI.MenuGuidePopup), Item("UI/Tutorial/Menu_Guide_Popup.prefab", "Guide") },

        //BattleLog
        { typeof(BattleLogUI.BattleLogPopup), Item("UI/Replay/Replay.prefab", "BattleLog") },
        { typeof(BattleLogUI.SharePopup), Item("UI/Replay/Replay_Popup.prefab", "BattleLog_Share") },
        { typeof(BattleLogUI.DetailPopup), Item("UI/Replay/Replay_Battlelog_Popup.prefab", "BattleLog_Detail") },

        //DeckChallenge
        { typeof(ArcadeModeLobby_RewardInfoPopup), Item("UI/Arcade/Challenge_Popup.prefab", "Arcade_RewardInfo") },
        { typeof(ArcadeModeLobby_DeckListPopup), Item("UI/Arcade/Draft_Card_List.prefab", "Arcade_DeckList") },
        { typeof(ArcadeMode_Start_Popup), Item("UI/Arcade/Mode_Start_Popup.prefab", "Arcade_Start" ) },

        //Scratch
        { typeof(ScratchPopup), Item("UI/Scratch/Scratch_Popup.prefab", "Scratch") },
        { typeof(ShopUI.ScratchItemBuyPopup), Item("UI/Scratch/Scratch_Buy_Popup.prefab", "Scratch_Buy") },
        { typeof(ScratchCardOpenPopup), Item("UI/Scratch/Scratch_Card_Open.prefab", "Scratch_Open") },

        //TutorialReward
        { typeof(TutorialRewardCardPackPopup), Item("UI/Tutorial/Tutorial_Reward_Select.prefab", "TutorialReward" ) },

        //LeaderTraining
        { typeof(LeaderTraining.LeaderTrainingPopup), Item("UI/LeaderTraining/Leader_Training_Popup.prefab", "LeaderTraining") },
        { typeof(LeaderTraining.CardDecomposePopup), Item("UI/LeaderTraining/Card_Decompose_Popup.prefab", "LeaderTraining_CardDecompose") },
        { typeof(LeaderTraining.CardDecomposeDetailPopup), Item("UI/LeaderTraining/Card_Decompose_SingleCard_Popup.prefab", "LeaderTraining_CardDecompose") },
        { typeof(LeaderTraining.PassCardAlertPopup), Item("UI/LeaderTraining/Training_PassCard_Alert_Popup.prefab", "LeaderTraining_PassCard") },

        // Menu Guide Quest Popup
        {typeof(MenuGuideQuestPopup), Item("UI/Tutorial/Menu_Guide_Quest_Popup.prefab", "GuideMission", CheckMenuGuideQuestState) },

        { typeof(VictoryRewardDescPopup), Item("UI/Reward/Victory_Reward_Guide_Popup.prefab", "VictoryRewardDesc" ) },

        //FreeReward
        { typeof(FreeRewardPopup), Item("UI/Reward/Victory_Reward_freeReward_Popup.prefab", "FreeReward" ) },

        //Rune
        { typeof(RuneDungeonSchedulePopup), Item("UI/Rune/RuneDungeon_Schedule.prefab", "RuneDungeonSchedule" ) },
        { typeof(RuneDungeonAdditionalRewardPopup), Item("UI/Rune/RuneDungeon_AdditionalReward.prefab", "RuneDungeonAdditionalReward" ) },
        { typeof(RuneDungeonAbleRewardPopup), Item("UI/Rune/RuneDungeon_AbleReward.prefab", "RuneDungeonAbleReward" ) },
        { typeof(RuneDungeonClearRewardPopup), Item("UI/Rune/RuneDungeon_ClearReward_Popup.prefab", "RuneDungeonClearReward" ) },
        { typeof(RuneDungeonSynergyGuidePopup), Item("UI/Rune/RuneDungeon_SynergyGuide_Popup.prefab", "RuneDungeonSynergyGuide" ) },
        { typeof(RuneManagePopup), Item("UI/Rune/Rune_ManagePopup.prefab", "RuneManage" ) },
        { typeof(RuneSlotOneAlertPopup), Item("UI/Rune/Rune_Slot_One_Alert_Popup.prefab", "RuneSlotOneAlert" ) },
        { typeof(RuneSlotInfoPopup), Item("UI/Rune/Rune_Slot_Info_Popup.prefab", "RuneSlotInfo" ) },
        { typeof(RuneMultiSellPopup), Item("UI/Rune/Rune_Multi_Sell_Popup.prefab", "RuneMultiSell" ) },
        { typeof(RuneEquipPopup), Item("UI/Rune/Rune_Equip_Popup.prefab", "RuneEquip" ) },
        { typeof(RuneEquipInfoPopup), Item("UI/Rune/Rune_Equip_Info_Popup.prefab", "RuneEquipInfo" ) },
        { typeof( RuneUpgradePopup), Item("UI/Rune/Rune_Upgrade_Popup.prefab", "RuneUpgrade" ) },
        { typeof( RuneSetManagePopup), Item("UI/Rune/Rune_Set_Manage.prefab", "RuneSetManage" ) },
        { typeof( RuneSlotOpenPopup), Item("UI/Rune/Rune_Slotopen_Popup.prefab", "RuneSlotOpen" ) },
        { typeof(RuneDungeonUseClearticketPopup), Item("UI/Rune/RuneDungeon_ClearticketPopup.prefab", "RuneDungeonUseClearticket" ) },
        { typeof(RuneSwapResultPopup), Item("UI/Rune/Rune_swap_result.prefab", "RuneSwapResult" ) },
        { typeof( RuneUpgradeResultPopup), Item("UI/Rune/Rune_Upgrade_Result.prefab", "RuneUpgradeResult" ) },

        //DeckExpansion
        { typeof(DeckExpansionPopup), Item("UI/Deck_Expansion_Popup.prefab", "DeckExpansion") },
        { typeof(ShopUI.CardPackPackagePopup), Item("UI/Shop/Shop_CardPackpackage_Popup.prefab", "CardPackPackage") },
    };

    /// <summary>
    /// Null until CreatePopup assigns the instantiated popup.
    /// </summary>
    public BasePopup Popup { get { return popup; } }
    private BasePopup popup = null;


    /// <summary>
    /// Reset to false in Awake; this class never sets it afterwards.
    /// </summary>
    public bool IsClosed { get; set; }

    /// <summary>
    /// Passes straight through to the panel's sortingOrder; CreatePopup&lt;T&gt; overwrites it with
    /// 400 for alert popups.
    /// </summary>
    public int SortOrder
    {
        get
        {
            return panel.sortingOrder;
        }
        set
        {
            panel.sortingOrder = value;
        }
    }

    /// <summary>
    /// Set by both CreatePopup overloads before the popup is instantiated.
    /// </summary>
    public int Depth
    {
        get
        {
            return panel.depth;
        }
        set
        {
            panel.depth = value;
        }
    }

    /// <summary>
    /// Passes straight through to the panel's sorting layer name.
    /// </summary>
    public string SortingOrderName
    {
        get
        {
            return panel.sortingLayerName;
        }
        set
        {
            panel.sortingLayerName = value;
        }
    }

    /// <summary>
    /// Clears IsClosed when the component wakes, so a freshly created item never starts as closed.
    /// </summary>
    void Awake()
    {
        IsClosed = false;
    }
    /// <summary>
    /// Name-based variant. "OptionWnd" builds the option popup on popupRoot's layer. Any other name
    /// goes through GetPrefabPath, so "Alert" loads "UI/Alert_Popup.prefab". A name with no entry
    /// passes an empty path to ResourceManager.Load. Unlike the generic overload, it never applies
    /// the alert sorting override.
    /// </summary>
    public BasePopup CreatePopup(GameObject _parent, int _depth, string name)
    {
        Depth = _depth;
        // The prefab's BasePopup component is passed to Instantiate, so the copy made is of that
        // prefab.
        popup = name == "OptionWnd" ? OptionPopup.CreateStandalone(popupRoot.gameObject.layer) :
            ResourceManager.Instantiate<BasePopup>(ResourceManager.Load<GameObject>(GetPrefabPath(name)).GetComponent<BasePopup>());

        // Passing false for worldPositionStays keeps the prefab's local position, rotation and
        // scale relative to popupRoot.
        popup.transform.SetParent(popupRoot, false);
        // Links the popup back to this item; Close later delegates to the popup.
        popup.SetParent(this);
        popup.SetAnchor(_parent);

        // Anchors the backdrop to the same parent with offsets of -2, -2, 2, 2, reaching slightly
        // past each edge of the parent.
        backgroundSprite.SetAnchor(_parent, -2, -2, 2, 2);

        return popup;
    }

    /// <summary>
    /// Type-based variant. The path comes from the dictionary indexer on typeof(T), so a type
    /// missing from pathDic throws KeyNotFoundException. OptionPopup is matched by exact type, so a
    /// subclass of it would still take the prefab route.
    /// </summary>
    public T CreatePopup<T>(GameObject _parent, int _depth) where T : BasePopup
    {
        Depth = _depth;
        // The cast to BasePopup lets both branches of the conditional share one type.
        popup = typeof(T) == typeof(OptionPopup) ? OptionPopup.CreateStandalone(popupRoot.gameObject.layer) :
            (BasePopup)ResourceManager.Instantiate<T>(ResourceManager.Load<GameObject>(pathDic[typeof(T)]).GetComponent<T>());

        popup.transform.SetParent(popupRoot, false);
        popup.SetParent(this);
        popup.SetAnchor(_parent);

        // The check runs after parenting, so the search below reaches the popup's own panels as
        // well as this item's. Because the test uses "is", subclasses of AlertPopup are caught
        // too.
        if (popup is AlertPopup)
        {
            // Passing true includes inactive children. GetComponentsInChildren also returns this
            // object's own UIPanel, so the serialized panel field is raised as well; the loop
            // variable only shadows that field's name.
            var panels = GetComponentsInChildren<UIPanel>(true);
            foreach(var panel in panels)
            {
                // Every panel under this item is forced to 400, which lifts the alert above
                // anything drawn with a lower sorting order.
                panel.sortingOrder = 400;
            }
        }

        // Same backdrop anchoring as the name-based overload.
        backgroundSprite.SetAnchor(_parent, -2, -2, 2, 2);

        // Returns the stored popup cast back to the requested type.
        return popup as T;
    }

    /// <summary>
    /// Close handler that discards the bool that Close returns.
    /// </summary>
    public void OnCloseClick()
    {
        Close();
    }

    /// <summary>
    /// Clears every click handler on the backdrop's UIEventTrigger, so taps on the background do
    /// nothing afterwards; this class never adds them back.
    /// </summary>
    internal void KeepOpenOnBackgroundClick()
    {
        backgroundSprite.GetComponent<UIEventTrigger>().onClick.Clear();
    }

    /// <summary>
    /// True while the root tweener component is enabled.
    /// </summary>
    public bool IsPlayTween()
    {
        return rootTweener.enabled;
    }

    /// <summary>
    /// Returns whatever the popup's own Close reports; CreatePopup must have run, or popup is still
    /// null.
    /// </summary>
    public bool Close()
    {
        return popup.Close();
    }

    /// <summary>
    /// Shows or hides only the backdrop object; the popup itself stays as it is.
    /// </summary>
    public void UpdateBackgroundUI(bool _isActive)
    {
        backgroundSprite.gameObject.SetActive(_isActive);
    }

    /// <summary>
    /// The backdrop is marked changed first so that the following panel Refresh rebuilds it with
    /// current data.
    /// </summary>
    public void UpdateMaskUI()
    {
        backgroundSprite.MarkAsChanged();
        panel.Refresh();
    }

    /// <summary>
    /// Hides the popup by setting panel alpha to 0, which fades every widget under the panel while
    /// the objects stay active; 1 restores full opacity.
    /// </summary>
    public void HidePopupRoot(bool isHide)
    {
        panel.alpha = isHide ? 0f : 1f;
    }

    /// <summary>
    /// Linear search over the table by name; returns null when no entry matches, and the first
    /// enumerated match when a name repeats.
    /// </summary>
    public static PopupEnum GetEnum(string _name)
    {
        foreach (var category in pathDic)
        {
            if (category.Value.name == _name)
                return category.Value;
        }
        return null;
    }

    /// <summary>
    /// Shorthand used by the table initializer; name defaults to empty and the check to null.
    /// </summary>
    private static PopupEnum Item(string path, string name = "", CheckContentsState _check = null)
    {
        return new PopupEnum(path, name, _check);
    }

    /// <summary>
    /// Ignores its parameter. It returns false and shows the "GUIDE_QUEST_COMPLETE" toast when the
    /// current menu guide mission is in the Receive state, or when its current mission info
    /// compares equal to its group mission info. Otherwise it returns true.
    /// </summary>
    private static bool CheckMenuGuideQuestState(string parameter)
    {
        MissionWrapper menuQuest = MainSystem.mission.CurrentMenuGuideMission;
        if (menuQuest.CurrentMissionState == Mission.MissionState.Receive)
        {
            MainSystem.ui.main.Popup.CreateToast("GUIDE_QUEST_COMPLETE");
            return false;
        }

        if (menuQuest.CurMissionInfo == menuQuest.CurGroupMissionInfo)
        {
            MainSystem.ui.main.Popup.CreateToast("GUIDE_QUEST_COMPLETE");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the first entry whose name matches; returning item.Value as a string goes through
    /// the implicit conversion, so the result is the prefab path. Returns an empty string when
    /// nothing matches.
    /// </summary>
    string GetPrefabPath(string name)
    {
        foreach (var item in pathDic)
        {
            if (item.Value.name == name)
                return item.Value;
        }

        return string.Empty;
    }
    /// <summary>
    /// Maps a name to the popup Type that keys its entry, or null when no entry has that name. It
    /// does no loading, waiting or opening of its own.
    /// </summary>
    public static Type OpenPopupAsync(string name)
    {
        foreach (var item in pathDic)
        {
            if (item.Value.name == name)
                return item.Key;
        }
        return null;
    }

    /// <summary>
    /// Signature of the PopupEnum.IsPossible gate: it takes a string argument and returns a bool.
    /// CheckMenuGuideQuestState, the only implementation here, ignores the argument.
    /// </summary>
    public delegate bool CheckContentsState(string parameter);
}
