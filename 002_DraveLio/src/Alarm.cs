/*
 * Keeps the badge counts shown across the game's menus, stored per category and per division in
 * alarmDic, and tells listeners the summed count of a category whenever it changes. Check*, Set*,
 * Add* and Clear* methods read game state from MainSystem and DraveLioDK storage, write one or
 * more division counts, and then call InvokeEvent for the category they touched. The nested
 * BaseAlarm subclasses keep per-item "seen" flags or counters that BaseAlarm.Load reads from
 * DraveLioDK and Save writes back under the same key. Init must run before any other call, because
 * it creates the category maps that the other methods index into directly. Reward and
 * clan-donation checks start a system coroutine that waits on a LeftTimer and then runs the same
 * check again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

public class Alarm
{
  /// <summary>
  /// Handle of the coroutine waiting for the free reward time. It is killed before a new one
  /// starts, so only the latest wait can re-run CheckRewardNews.
  /// </summary>
  private SWCoroutine checkRewardCoroutine;
  private SWCoroutine checkClanDonationCoroutine;
  /// <summary>
  /// Category maps are created only in Init. Every method but GetNews, CheckRewardNews and
  /// SetFriendRequestCount indexes this dictionary without a ContainsKey check, so calling one
  /// before Init, or with a category Init does not add, throws KeyNotFoundException.
  /// </summary>
  private Dictionary<ALARM_CATEGORY, ListMap<ALARM_DIVISION, int>> alarmDic = new Dictionary<ALARM_CATEGORY, ListMap<ALARM_DIVISION, int>>();
  /// <summary>
  /// Multicast listeners per category, each given the category total from GetNews. Init does not
  /// clear this, so subscriptions survive a re-initialisation.
  /// </summary>
  private Dictionary<ALARM_CATEGORY, Action<int>> eventDic = new Dictionary<ALARM_CATEGORY, Action<int>>();

  public Alarm.NoticeAlarm Notice { get; private set; }

  public Alarm.ShopAlarm Shop { get; private set; }

  public Alarm.DeckEditAlarm DeckEdit { get; private set; }

  public Alarm.CardAlarm Card { get; private set; }

  public Alarm.RuneAlarm Rune { get; private set; }

  public Alarm.InboxAlarm Inbox { get; private set; }

  public Alarm.EventListAlarm EventList { get; private set; }

  public bool SpecialEventCorrection { get; private set; }

  public bool SpecialEventDiscount { get; private set; }

  /// <summary>
  /// Packs a category and a division into one int with five decimal digits for the division, for
  /// example category 3 and division 12 give 300012.
  /// </summary>
  private int GetAlarmFlag(ALARM_CATEGORY type, ALARM_DIVISION flagType)
  {
    return (int) type * 100000 + (int) flagType;
  }

  /// <summary>
  /// Rebuilds every category map empty and reloads each persisted store from DraveLioDK, replacing
  /// the instances callers may still hold.
  /// </summary>
  public void Init()
  {
    this.alarmDic.Clear();
    this.Notice = Alarm.BaseAlarm.Load<Alarm.NoticeAlarm>("Alarm.NoticeAlarm");
    this.Shop = Alarm.BaseAlarm.Load<Alarm.ShopAlarm>("Alarm.ShopAlarm");
    this.DeckEdit = Alarm.BaseAlarm.Load<Alarm.DeckEditAlarm>("Alarm.DeckEditAlarm");
    this.Card = Alarm.BaseAlarm.Load<Alarm.CardAlarm>("Alarm.CardAlarm");
    this.Rune = Alarm.BaseAlarm.Load<Alarm.RuneAlarm>("Alarm.RuneAlarm");
    // Inbox counts are not persisted; they start at zero and are only filled by
    // CheckInboxNews(int, int).
    this.Inbox = new Alarm.InboxAlarm();
    this.EventList = Alarm.BaseAlarm.Load<Alarm.EventListAlarm>("Alarm.EventList");
    this.SpecialEventCorrection = false;
    // Stops timers from an earlier session so an old wait cannot re-run a check against the
    // freshly cleared maps.
    if (this.checkRewardCoroutine != null)
      MainSystem.KillSystemCoroutine(this.checkRewardCoroutine);
    if (this.checkClanDonationCoroutine != null)
      MainSystem.KillSystemCoroutine(this.checkClanDonationCoroutine);
    this.alarmDic.Add(ALARM_CATEGORY.Shop, new ListMap<ALARM_DIVISION, int>());
    this.alarmDic.Add(ALARM_CATEGORY.Deck, new ListMap<ALARM_DIVISION, int>());
    this.alarmDic.Add(ALARM_CATEGORY.LadderReward, new ListMap<ALARM_DIVISION, int>());
    this.alarmDic.Add(ALARM_CATEGORY.SubMenu, new ListMap<ALARM_DIVISION, int>());
    this.alarmDic.Add(ALARM_CATEGORY.Reward, new ListMap<ALARM_DIVISION, int>());
    this.alarmDic.Add(ALARM_CATEGORY.Mission, new ListMap<ALARM_DIVISION, int>());
    this.alarmDic.Add(ALARM_CATEGORY.Clan, new ListMap<ALARM_DIVISION, int>());
    this.alarmDic.Add(ALARM_CATEGORY.MenuGuideMission, new ListMap<ALARM_DIVISION, int>());
    this.alarmDic.Add(ALARM_CATEGORY.Event, new ListMap<ALARM_DIVISION, int>());
  }

  /// <summary>
  /// Sums the stored counts of one category, either over every division (the Max default) or over
  /// the single matching division. For example, with Clan_Chat 3 and Clan_Applicant 2,
  /// GetNews(Clan) returns 5 and GetNews(Clan, Clan_Chat) returns 3. An unknown category gives 0.
  /// </summary>
  public int GetNews(ALARM_CATEGORY type, ALARM_DIVISION division = ALARM_DIVISION.Max)
  {
    // All is not a key in alarmDic and is not treated as a total over all categories; it always
    // reports zero.
    if (type == ALARM_CATEGORY.All)
      return 0;
    int num = 0;
    if (this.alarmDic.ContainsKey(type))
    {
      for (int index = 0; index < this.alarmDic[type].Count; ++index)
      {
        if (division == ALARM_DIVISION.Max || this.alarmDic[type].GetKeyAt(index) == division)
          num += this.alarmDic[type].GetAt(index);
      }
    }
    return num;
  }

  /// <summary>
  /// do-while yields at least one frame before testing the timer, so the check never runs in the
  /// same frame that started the wait.
  /// </summary>
  private IEnumerator CheckRewardAsync(LeftTimer _timer)
  {
    do
    {
      yield return (object) null;
    }
    while (!_timer.IsComplete);
    this.CheckRewardNews();
  }

  /// <summary>
  /// Unlike the reward wait, this loop can finish without yielding if the timer is already complete
  /// when the coroutine first runs.
  /// </summary>
  private IEnumerator CheckClanDonationAsync(LeftTimer _timer)
  {
    while (!_timer.IsComplete)
      yield return (object) null;
    this.CheckClanDonationCooltimeNews();
  }

  public void ClearConsumptionNews()
  {
    this.alarmDic[ALARM_CATEGORY.Event][ALARM_DIVISION.Event_Consumption] = 0;
    this.InvokeEvent(ALARM_CATEGORY.Event);
  }

  /// <summary>
  /// Counts completed consumption-event missions, but only while the consume event is ongoing;
  /// outside the event the badge is set to zero even when completed missions remain.
  /// </summary>
  public void CheckConsumptionNews()
  {
    GameEventData.ConsumeEventData consume = MainSystem.user.GameEvent.Consume;
    List<Mission.MissionWrapper> consumptionMissions = MainSystem.mission.ConsumptionMissions;
    int num = 0;
    if (consume.IsOngoing())
    {
      for (int index = 0; index < consumptionMissions.Count; ++index)
      {
        if (consumptionMissions[index].CurrentMissionState == Mission.MissionState.Complete)
          ++num;
      }
    }
    this.alarmDic[ALARM_CATEGORY.Event][ALARM_DIVISION.Event_Consumption] = num;
    this.InvokeEvent(ALARM_CATEGORY.Event);
  }

  public void ClearMenuGuideNews()
  {
    this.alarmDic[ALARM_CATEGORY.MenuGuideMission][ALARM_DIVISION.Guide_Login] = 0;
    this.alarmDic[ALARM_CATEGORY.MenuGuideMission][ALARM_DIVISION.Guide_Complte] = 0;
    this.InvokeEvent(ALARM_CATEGORY.MenuGuideMission);
  }

  /// <summary>
  /// Exactly one of three cases applies, and each writes both guide divisions so no stale value
  /// remains from an earlier case.
  /// </summary>
  public void CheckMenuGuideNews()
  {
    Mission.MissionWrapper guideMission = MainSystem.mission.CurrentMenuGuideMission;
    // A current guide mission whose reward type is 1 shows no guide badge at all, whatever its
    // state.
    if (guideMission.CurMissionInfo.MISSION_REWARD_TYPE == 1)
    {
      this.alarmDic[ALARM_CATEGORY.MenuGuideMission][ALARM_DIVISION.Guide_Login] = 0;
      this.alarmDic[ALARM_CATEGORY.MenuGuideMission][ALARM_DIVISION.Guide_Complte] = 0;
      this.InvokeEvent(ALARM_CATEGORY.MenuGuideMission);
    }
    else if (guideMission.CurrentMissionState == Mission.MissionState.Complete)
    {
      // A completed guide mission shows the completion badge and hides the login badge.
      this.alarmDic[ALARM_CATEGORY.MenuGuideMission][ALARM_DIVISION.Guide_Login] = 0;
      this.alarmDic[ALARM_CATEGORY.MenuGuideMission][ALARM_DIVISION.Guide_Complte] = 1;
      this.InvokeEvent(ALARM_CATEGORY.MenuGuideMission);
    }
    else
    {
      // Otherwise the login badge is 1 only while the guide mission is not yet open.
      this.alarmDic[ALARM_CATEGORY.MenuGuideMission][ALARM_DIVISION.Guide_Login] = MainSystem.mission.IsOpenGuideMission ? 0 : 1;
      this.alarmDic[ALARM_CATEGORY.MenuGuideMission][ALARM_DIVISION.Guide_Complte] = 0;
      this.InvokeEvent(ALARM_CATEGORY.MenuGuideMission);
    }
  }

  /// <summary>
  /// Only the current Dark and Light level-up packages feed the counter, so total is at most 2, and
  /// each category count is at most 2.
  /// </summary>
  public void CheckShopNews()
  {
    // ShopAlarmCounter is a struct whose table is created by Init; IncreaseCount before Init would
    // fail on a null dictionary.
    Alarm.ShopAlarmCounter shopAlarmCounter = new Alarm.ShopAlarmCounter();
    shopAlarmCounter.Init();
    ProductData currentLvupPackage1 = MainSystem.shop.GetCurrentLvupPackage(TeamType.Dark.ToInt());
    if (MainSystem.shop.IsLvupPackageRewardAvailable(currentLvupPackage1))
      shopAlarmCounter.IncreaseCount(currentLvupPackage1);
    ProductData currentLvupPackage2 = MainSystem.shop.GetCurrentLvupPackage(TeamType.Light.ToInt());
    if (MainSystem.shop.IsLvupPackageRewardAvailable(currentLvupPackage2))
      shopAlarmCounter.IncreaseCount(currentLvupPackage2);
    this.Shop.Save();
    // GetNews(Shop) with the Max default adds Shop_Total to the category counts as well. One
    // available recommended package gives total 1, recommand 1 and Package 1, so the category sum
    // from these divisions is 3.
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Total] = shopAlarmCounter.total;
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Recommand] = shopAlarmCounter.recommand;
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Package] = shopAlarmCounter.GetCount(ProductCategoryEnum.Package);
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Card] = shopAlarmCounter.GetCount(ProductCategoryEnum.Card);
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Pack] = shopAlarmCounter.GetCount(ProductCategoryEnum.CardPack);
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Mileage] = shopAlarmCounter.GetCount(ProductCategoryEnum.Mileage);
    this.InvokeEvent(ALARM_CATEGORY.Shop);
  }

  /// <summary>
  /// Sums a stored per-card counter read from DraveLioDK for each owned card, defaulting to 0. For
  /// example, card 42 with a stored value of 2 and every other card at 0 gives a badge of 2.
  /// </summary>
  public void CheckCollectionNews()
  {
    ListMap<int, CardData> cardList = MainSystem.user.CardList;
    int num = 0;
    for (int index = 0; index < cardList.Count; ++index)
    {
      int cardId = cardList.GetAt(index).GetCardId();
      num += DraveLioDK.GetInt(string.Format("Collection.NewFoilCard.{0}", (object) cardId), 0);
    }
    this.alarmDic[ALARM_CATEGORY.SubMenu][ALARM_DIVISION.Collection_NewFoilCard] = num;
    this.InvokeEvent(ALARM_CATEGORY.SubMenu);
  }

  /// <summary>
  /// Deck badge combines the deck-edit flag count with rune counts split by equipment era 1 to 6
  /// and by rune id.
  /// </summary>
  public void CheckDeckNews()
  {
    this.alarmDic[ALARM_CATEGORY.Deck][ALARM_DIVISION.Default] = this.DeckEdit.Count;
    this.alarmDic[ALARM_CATEGORY.Deck][ALARM_DIVISION.Rune_Era1] = this.Rune.GetByIsn_Era(1);
    this.alarmDic[ALARM_CATEGORY.Deck][ALARM_DIVISION.Rune_Era2] = this.Rune.GetByIsn_Era(2);
    this.alarmDic[ALARM_CATEGORY.Deck][ALARM_DIVISION.Rune_Era3] = this.Rune.GetByIsn_Era(3);
    this.alarmDic[ALARM_CATEGORY.Deck][ALARM_DIVISION.Rune_Era4] = this.Rune.GetByIsn_Era(4);
    this.alarmDic[ALARM_CATEGORY.Deck][ALARM_DIVISION.Rune_Era5] = this.Rune.GetByIsn_Era(5);
    this.alarmDic[ALARM_CATEGORY.Deck][ALARM_DIVISION.Rune_Era6] = this.Rune.GetByIsn_Era(6);
    this.alarmDic[ALARM_CATEGORY.Deck][ALARM_DIVISION.Rune_Material] = this.Rune.GetByIdAll();
    this.InvokeEvent(ALARM_CATEGORY.Deck);
  }

  /// <summary>
  /// Always writes zero, so this call only resets the ladder reward badge and notifies its
  /// listeners.
  /// </summary>
  public void CheckLadderReward()
  {
    this.alarmDic[ALARM_CATEGORY.LadderReward][ALARM_DIVISION.Default] = 0;
    this.InvokeEvent(ALARM_CATEGORY.LadderReward);
  }

  /// <summary>
  /// Because &amp;&amp; binds tighter than ||, a notice counts when it was never marked shown, or
  /// when it has a reward not yet taken. A shown notice with an unclaimed reward therefore still
  /// counts once.
  /// </summary>
  public void CheckNoticeNews()
  {
    ListMap<int, NoticeData> noticeList = MainSystem.user.NoticeList;
    int num = 0;
    for (int index = 0; index < noticeList.Count; ++index)
    {
      NoticeData at = noticeList.GetAt(index);
      if (!this.Notice.IsChecked(at.NoticeId) || at.IsRewardExist && !at.IsRewarded)
        ++num;
    }
    this.Notice.Save();
    this.alarmDic[ALARM_CATEGORY.SubMenu][ALARM_DIVISION.SubMenu_Notice] = num;
    this.InvokeEvent(ALARM_CATEGORY.SubMenu);
  }

  /// <summary>
  /// Stores both inbox counts first, so the parameterless overload can recompute the badge from
  /// them.
  /// </summary>
  public void CheckInboxNews(int _new, int _old)
  {
    this.Inbox.New = _new;
    this.Inbox.Old = _old;
    this.CheckInboxNews();
  }

  public void CheckInboxNews()
  {
    this.alarmDic[ALARM_CATEGORY.SubMenu][ALARM_DIVISION.SubMenu_Inbox] = this.Inbox.New + this.Inbox.Old;
    this.InvokeEvent(ALARM_CATEGORY.SubMenu);
  }

  /// <summary>
  /// Counts how many of the three events (credit booster, current token event, board game) are
  /// ongoing, giving 0 to 3.
  /// </summary>
  public void CheckEventListNews()
  {
    GameEventData gameEvent = MainSystem.user.GameEvent;
    int num = 0;
    if (this.IsEventListItemChecked(gameEvent.CreditBooster))
      ++num;
    if (this.IsEventListItemChecked(gameEvent.Token.CurrentEvent))
      ++num;
    if (this.IsEventListItemChecked(gameEvent.BoardGame))
      ++num;
    this.alarmDic[ALARM_CATEGORY.SubMenu][ALARM_DIVISION.SubMenu_EventList] = num;
    this.InvokeEvent(ALARM_CATEGORY.SubMenu);
  }

  private bool IsEventListItemChecked(GameEventData.CommonData _data)
  {
    return _data.IsOngoing();
  }

  /// <summary>
  /// Sets the Reward badge to 1 when the free reward time has passed; otherwise it schedules a
  /// coroutine that runs this method again at that time.
  /// </summary>
  public void CheckRewardNews()
  {
    if (!this.alarmDic.ContainsKey(ALARM_CATEGORY.Reward))
      return;
    long num = long.MaxValue;
    // Any exception while reading the reward time, such as missing reward data, leaves
    // long.MaxValue, which server time never reaches, so the badge stays 0.
    try
    {
      num = MainSystem.user.RewardData.freeReward.possibleTime;
    }
    catch
    {
      num = long.MaxValue;
    }
    int _value = 0;
    // Killed before the comparison so that at most one wait is pending, whichever branch runs.
    if (this.checkRewardCoroutine != null)
      MainSystem.KillSystemCoroutine(this.checkRewardCoroutine);
    if (TimerManager.currServerTime >= num)
      _value = 1;
    else
      this.checkRewardCoroutine = MainSystem.RunSystemCoroutine(this.CheckRewardAsync((LeftTimer) num), null);
    this.alarmDic[ALARM_CATEGORY.Reward][ALARM_DIVISION.Default] = _value;
    this.InvokeEvent(ALARM_CATEGORY.Reward);
    // Mirrors the Reward total onto the platform badge as 0 or 1, not as the raw count.
    GameBridge.SetBadgeNumber(this.GetNews(ALARM_CATEGORY.Reward, ALARM_DIVISION.Max) > 0 ? 1 : 0);
  }

  /// <summary>
  /// Mission_Daily collects three sources: completed daily missions, one extra when tickets reach
  /// the daily maximum, and completed daily bonus missions.
  /// </summary>
  public void CheckMissionNews()
  {
    this.alarmDic[ALARM_CATEGORY.Mission][ALARM_DIVISION.Mission_Dark] = MainSystem.mission.CurrentDarkMission.GetMissionStateCount(Mission.MissionState.Complete);
    this.alarmDic[ALARM_CATEGORY.Mission][ALARM_DIVISION.Mission_Light] = MainSystem.mission.CurrentLightMission.GetMissionStateCount(Mission.MissionState.Complete);
    this.alarmDic[ALARM_CATEGORY.Mission][ALARM_DIVISION.Mission_Daily] = MainSystem.mission.CurrentDailyMission.GetMissionStateCount(Mission.MissionState.Complete);
    // With a daily maximum of 100, 99 tickets add 0 and 100 or more add 1.
    this.alarmDic[ALARM_CATEGORY.Mission][ALARM_DIVISION.Mission_Daily] += (int) GameBridge.Setting.DAILY_POINT_MAX > MainSystem.user.Ticket ? 0 : 1;
    this.alarmDic[ALARM_CATEGORY.Mission][ALARM_DIVISION.Mission_Daily] += MainSystem.mission.CurrentDailyBonusMission.GetMissionStateCount(Mission.MissionState.Complete);
    // Reset before the loop, because the loop adds to the stored value instead of assigning it.
    this.alarmDic[ALARM_CATEGORY.Mission][ALARM_DIVISION.Mission_Limited] = 0;
    for (int index = 0; index < MainSystem.mission.TimelimitMissions.Count; ++index)
      this.alarmDic[ALARM_CATEGORY.Mission][ALARM_DIVISION.Mission_Limited] += MainSystem.mission.TimelimitMissions[index].GetMissionStateCount(Mission.MissionState.Complete);
    // The character gallery count lives in SubMenu, which is why both Mission and SubMenu are
    // notified.
    this.alarmDic[ALARM_CATEGORY.SubMenu][ALARM_DIVISION.CharacterGallery_CompleteMission] = MainSystem.mission.GetCharacterGalleryCompleteCount();
    this.InvokeEvent(ALARM_CATEGORY.Mission);
    this.InvokeEvent(ALARM_CATEGORY.SubMenu);
  }

  /// <summary>
  /// Clan mission badge is 0 or 1: a season change or a step change in the current guild mission
  /// raises it, and not being in a clan (ClanId 0) clears it.
  /// </summary>
  public void CheckClanMissionNews()
  {
    int _value = 0;
    if (MainSystem.user.ClanId != 0L)
    {
      Mission.GuildMissionWrapper guildMission = MainSystem.mission.CurrentGuildMission;
      if (guildMission.IsSeasonChange)
        ++_value;
      else if (guildMission.IsStepChange)
        ++_value;
    }
    this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Mission] = _value;
    this.InvokeEvent(ALARM_CATEGORY.Clan);
  }

  /// <summary>
  /// Accumulates chat counts until ClearClanChatNews sets them back to zero.
  /// </summary>
  public void AddClanChatNews(int _count = 1)
  {
    this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Chat] += _count;
    this.InvokeEvent(ALARM_CATEGORY.Clan);
  }

  public void ClearClanChatNews()
  {
    this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Chat] = 0;
    this.InvokeEvent(ALARM_CATEGORY.Clan);
  }

  /// <summary>
  /// Shows a donation badge once the donation cooldown has ended. While it is running, the badge is
  /// 0 and a coroutine re-runs this method when require_init_time is reached.
  /// </summary>
  public void CheckClanDonationCooltimeNews()
  {
    if (this.checkClanDonationCoroutine != null)
      MainSystem.KillSystemCoroutine(this.checkClanDonationCoroutine);
    if (MainSystem.user.ClanId != 0L)
    {
      // For example, require_init_time 1000 and server time 940 leave 60 remaining, so the badge
      // is 0 and the wait starts; at server time 1000 the difference is 0 and the badge becomes 1.
      if (0L < (long) MainSystem.user.clanData.donationInfo.require_init_time - TimerManager.currServerTime)
      {
        this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Donation_Cooltime] = 0;
        this.checkClanDonationCoroutine = MainSystem.RunSystemCoroutine(this.CheckClanDonationAsync((LeftTimer) MainSystem.user.clanData.donationInfo.require_init_time), null);
      }
      else
        this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Donation_Cooltime] = 1;
    }
    else
      this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Donation_Cooltime] = 0;
    this.InvokeEvent(ALARM_CATEGORY.Clan);
  }

  public void AddClanDonationRequireNews(int _count = 1)
  {
    this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Donation_Require] += _count;
    this.InvokeEvent(ALARM_CATEGORY.Clan);
  }

  /// <summary>
  /// Applicants are shown only to members whose clan grade is 0 or 1; other grades and users
  /// without a clan get 0.
  /// </summary>
  public void CheckClanApplicantNews()
  {
    if (MainSystem.user.ClanId != 0L)
    {
      if (MainSystem.user.ClanGrade == 0 || MainSystem.user.ClanGrade == 1)
        this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Applicant] = MainSystem.user.ClanApplicantCount;
      else
        this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Applicant] = 0;
    }
    else
      this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Applicant] = 0;
    this.InvokeEvent(ALARM_CATEGORY.Clan);
  }

  /// <summary>
  /// Clears the per-donation badge flag on each entry of the user's donation list as well as the
  /// summed count, so both views agree.
  /// </summary>
  public void ClearClanDonationRequireNews()
  {
    for (int index = 0; index < MainSystem.user.clanData.donationList.Count; ++index)
      MainSystem.user.clanData.donationList[index].bAlarmBadge = false;
    this.alarmDic[ALARM_CATEGORY.Clan][ALARM_DIVISION.Clan_Donation_Require] = 0;
    this.InvokeEvent(ALARM_CATEGORY.Clan);
  }

  /// <summary>
  /// Resets every clan division in turn through the shared MainSystem.alarm instance, so each step
  /// fires its own Clan event.
  /// </summary>
  public void ClearClanNews()
  {
    MainSystem.alarm.CheckClanApplicantNews();
    MainSystem.alarm.ClearClanChatNews();
    MainSystem.alarm.ClearClanDonationRequireNews();
    MainSystem.alarm.CheckClanDonationCooltimeNews();
    MainSystem.alarm.CheckClanMissionNews();
  }

  public void CheckBettingNews(BettingData _data)
  {
    this.CheckBettingNews(_data.GetAvailableRewardCount());
  }

  public void CheckBettingNews(int _count)
  {
    this.alarmDic[ALARM_CATEGORY.SubMenu][ALARM_DIVISION.PickWinner_Reward] = _count;
    this.InvokeEvent(ALARM_CATEGORY.SubMenu);
  }

  /// <summary>
  /// Rebuilds the gold product signature list, persists it, and shows 1 when any displayed product
  /// has a new id, sale or bonus. Passing true stores the new list with the badge cleared, so those
  /// products count as seen.
  /// </summary>
  public void CheckShopGoldNews(bool _isClear)
  {
    ShopGameMoneyAlarm prev = DraveLioDK.GetObject<ShopGameMoneyAlarm>("Alarm.ShopGoldAlarm");
    ShopGameMoneyAlarm shopGameMoneyAlarm = ShopGameMoneyAlarm.Create(ProductEnum.Gold, prev);
    if (_isClear)
      shopGameMoneyAlarm.count = 0;
    DraveLioDK.SetObject<ShopGameMoneyAlarm>("Alarm.ShopGoldAlarm", shopGameMoneyAlarm);
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Gold] = shopGameMoneyAlarm.count;
    this.InvokeEvent(ALARM_CATEGORY.Shop);
  }

  /// <summary>
  /// Same as the gold check, but for cash products under its own storage key.
  /// </summary>
  public void CheckShopCashNews(bool _isClear)
  {
    ShopGameMoneyAlarm prev = DraveLioDK.GetObject<ShopGameMoneyAlarm>("Alarm.ShopCashAlarm");
    ShopGameMoneyAlarm shopGameMoneyAlarm = ShopGameMoneyAlarm.Create(ProductEnum.Cash, prev);
    if (_isClear)
      shopGameMoneyAlarm.count = 0;
    DraveLioDK.SetObject<ShopGameMoneyAlarm>("Alarm.ShopCashAlarm", shopGameMoneyAlarm);
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Cash] = shopGameMoneyAlarm.count;
    this.InvokeEvent(ALARM_CATEGORY.Shop);
  }

  public void CheckBoardGameMission()
  {
    this.alarmDic[ALARM_CATEGORY.Event][ALARM_DIVISION.Event_BoardGame] = MainSystem.mission.CurrentBoardDailyMission.GetMissionStateCount(Mission.MissionState.Complete);
    this.InvokeEvent(ALARM_CATEGORY.Event);
  }

  /// <summary>
  /// A value of 1 turns the flag on and any other value turns it off. The tooltip is refreshed only
  /// when the main menu exists, using Unity's object null comparison.
  /// </summary>
  public void SetSpecialEventCollection(int _value)
  {
    this.SpecialEventCorrection = _value == 1;
    if (!((UnityEngine.Object) MainSystem.ui.main.Menu != (UnityEngine.Object) null))
      return;
    MainSystem.ui.main.Menu.ShowSpecialEventToolTip();
  }

  /// <summary>
  /// True as soon as any card pack product is on sale; false when the list is empty or none is on
  /// sale.
  /// </summary>
  public void SetSpecialEventDiscount()
  {
    List<LocalProductData> productList = MainSystem.shop.GetProductList(ProductCategoryEnum.CardPack);
    for (int index = 0; index < productList.Count; ++index)
    {
      if (productList[index].IsSale)
      {
        this.SpecialEventDiscount = true;
        return;
      }
    }
    this.SpecialEventDiscount = false;
  }

  public void SetNewProductPromotion()
  {
    if (!((UnityEngine.Object) MainSystem.ui.main.Menu != (UnityEngine.Object) null))
      return;
    MainSystem.ui.main.Menu.ShowNewProductPromotionToolTip();
  }

  /// <summary>
  /// Clearing stores the card tab's refresh time in DraveLioDK, so SetCardTabBonusProduct ignores
  /// new values until server time passes it. If GetRefreshTime leaves _time unchanged,
  /// long.MaxValue is stored.
  /// </summary>
  public void ClearCardTabBonusProduct()
  {
    if (this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Card_BonusProduct] != 0)
    {
      long _time = long.MaxValue;
      MainSystem.shop.GetRefreshTime(ProductCategoryEnum.Card, false, ref _time);
      DraveLioDK.SetLong("Alarm.Shop.CardTabBonusCheck", _time);
      this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Card_BonusProduct] = 0;
    }
    this.InvokeEvent(ALARM_CATEGORY.Shop);
  }

  /// <summary>
  /// Values are dropped while the current server time is at or before the stored check time. With
  /// nothing stored the default is 0, so the first value is accepted.
  /// </summary>
  public void SetCardTabBonusProduct(int _value)
  {
    if (TimerManager.currServerTime <= DraveLioDK.GetLong("Alarm.Shop.CardTabBonusCheck", 0L))
      return;
    this.alarmDic[ALARM_CATEGORY.Shop][ALARM_DIVISION.Shop_Card_BonusProduct] = _value;
    this.InvokeEvent(ALARM_CATEGORY.Shop);
  }

  /// <summary>
  /// Skips writing and notifying when the count is unchanged, so listeners only hear real changes.
  /// </summary>
  public void SetFriendRequestCount(int _count)
  {
    if (!this.alarmDic.ContainsKey(ALARM_CATEGORY.SubMenu) || this.GetNews(ALARM_CATEGORY.SubMenu, ALARM_DIVISION.Friends_IncomingRequests) == _count)
      return;
    this.alarmDic[ALARM_CATEGORY.SubMenu][ALARM_DIVISION.Friends_IncomingRequests] = _count;
    this.InvokeEvent(ALARM_CATEGORY.SubMenu);
  }

  /// <summary>
  /// Reports the category total, not the division that changed, and does nothing when no listener
  /// is registered.
  /// </summary>
  public void InvokeEvent(ALARM_CATEGORY type)
  {
    Action<int> action;
    this.eventDic.TryGetValue(type, out action);
    if (action == null)
      return;
    action(this.GetNews(type, ALARM_DIVISION.Max));
  }

  /// <summary>
  /// The null entry lets += combine into the first listener. All is refused because it never
  /// carries counts.
  /// </summary>
  public void AddEvent(ALARM_CATEGORY type, Action<int> action)
  {
    if (type == ALARM_CATEGORY.All)
      return;
    if (!this.eventDic.ContainsKey(type))
      this.eventDic.Add(type, (Action<int>) null);
    this.eventDic[type] += action;
  }

  /// <summary>
  /// Drops the category entry once its last listener is removed, so InvokeEvent finds nothing to
  /// call.
  /// </summary>
  public void RemoveEvent(ALARM_CATEGORY type, Action<int> action)
  {
    if (type == ALARM_CATEGORY.All)
      return;
    if (this.eventDic.ContainsKey(type))
    {
      this.eventDic[type] -= action;
      if (this.eventDic[type] == null)
        this.eventDic.Remove(type);
    }
    // Removing any Reward listener stops the pending reward wait, even when other Reward listeners
    // remain; a later CheckRewardNews starts a new one.
    if (type != ALARM_CATEGORY.Reward || this.checkRewardCoroutine == null)
      return;
    MainSystem.KillSystemCoroutine(this.checkRewardCoroutine);
  }

  /// <summary>
  /// Base for persisted stores: key records where the object was read from, so Save writes it back
  /// to the same DraveLioDK entry.
  /// </summary>
  public class BaseAlarm
  {
    private string key;

    public void Save()
    {
      DraveLioDK.SetObject<Alarm.BaseAlarm>(this.key, this);
    }

    /// <summary>
    /// Returns the stored object or a new empty one when nothing is stored, and sets key after
    /// loading so it is always the key used here.
    /// </summary>
    public static T Load<T>(string _key) where T : Alarm.BaseAlarm, new()
    {
      T obj = DraveLioDK.GetObject<T>(_key);
      if ((object) obj == null)
        obj = new T();
      obj.key = _key;
      return obj;
    }
  }

  [Serializable]
  public class NoticeAlarm : Alarm.BaseAlarm
  {
    [SerializeField]
    private List<Alarm.NoticeAlarm.AlarmItem> list = new List<Alarm.NoticeAlarm.AlarmItem>();

    private Alarm.NoticeAlarm.AlarmItem Find(int _noticeId)
    {
      // A deserialised list can be null, in which case every notice counts as unchecked.
      if (this.list == null)
        return (Alarm.NoticeAlarm.AlarmItem) null;
      for (int index = 0; index < this.list.Count; ++index)
      {
        if (this.list[index].NoticeId == _noticeId)
          return this.list[index];
      }
      return (Alarm.NoticeAlarm.AlarmItem) null;
    }

    public bool IsChecked(int _noticeId)
    {
      Alarm.NoticeAlarm.AlarmItem alarmItem = this.Find(_noticeId);
      return alarmItem != null && alarmItem.IsShown;
    }

    /// <summary>
    /// Marks a notice as shown, adding an entry on first use. It does not save; CheckNoticeNews
    /// saves the store after counting.
    /// </summary>
    public void Check(int _noticeId)
    {
      Alarm.NoticeAlarm.AlarmItem alarmItem = this.Find(_noticeId);
      if (alarmItem == null)
      {
        alarmItem = new Alarm.NoticeAlarm.AlarmItem();
        alarmItem.NoticeId = _noticeId;
        this.list.Add(alarmItem);
      }
      alarmItem.IsShown = true;
    }

    [Serializable]
    private class AlarmItem
    {
      public int NoticeId;
      public bool IsShown;
    }
  }

  [Serializable]
  public class ShopAlarm : Alarm.BaseAlarm
  {
    [SerializeField]
    private List<Alarm.ShopAlarm.AlarmItem> list = new List<Alarm.ShopAlarm.AlarmItem>();

    /// <summary>
    /// Entries are matched on both product id and sub id, so the same product with another sub id
    /// is tracked separately.
    /// </summary>
    private Alarm.ShopAlarm.AlarmItem Find(int _productId, int _subId = 0)
    {
      if (this.list == null)
        return (Alarm.ShopAlarm.AlarmItem) null;
      for (int index = 0; index < this.list.Count; ++index)
      {
        Alarm.ShopAlarm.AlarmItem alarmItem = this.list[index];
        if (alarmItem.productId == _productId && alarmItem.subId == _subId)
          return alarmItem;
      }
      return (Alarm.ShopAlarm.AlarmItem) null;
    }

    public bool IsChecked(int _productId, int _subId = 0)
    {
      Alarm.ShopAlarm.AlarmItem alarmItem = this.Find(_productId, _subId);
      return alarmItem != null && alarmItem.isShown;
    }

    public void Check(int _productId, int _subId = 0)
    {
      Alarm.ShopAlarm.AlarmItem alarmItem = this.Find(_productId, _subId);
      if (alarmItem == null)
      {
        alarmItem = new Alarm.ShopAlarm.AlarmItem();
        alarmItem.productId = _productId;
        alarmItem.subId = _subId;
        this.list.Add(alarmItem);
      }
      alarmItem.isShown = true;
    }

    [Serializable]
    private class AlarmItem
    {
      public int productId;
      public int subId;
      public bool isShown;
    }
  }

  /// <summary>
  /// Temporary tally used by CheckShopNews: total counts every product passed in, recommand only
  /// those with Recommand above 0, and categoryTable counts per product category.
  /// </summary>
  public struct ShopAlarmCounter
  {
    public int total;
    public int recommand;
    public Dictionary<ProductCategoryEnum, int> categoryTable;

    public void Init()
    {
      this.categoryTable = new Dictionary<ProductCategoryEnum, int>();
    }

    public void IncreaseCount(ProductData _product)
    {
      // Null products, such as a missing current level-up package, are ignored without changing
      // any count.
      if (_product == null)
        return;
      ++this.total;
      if (_product.Recommand > 0)
        ++this.recommand;
      this.categoryTable[_product.CategoryId] = this.GetCount(_product.CategoryId) + 1;
    }

    public int GetCount(ProductCategoryEnum _type)
    {
      int num;
      // TryGetValue leaves num at 0 for a category not seen yet.
      this.categoryTable.TryGetValue(_type, out num);
      return num;
    }
  }

  /// <summary>
  /// Per-card bit flags, one bit per position; Count adds MathUtil.GetFlagCount over every card's
  /// Flag.
  /// </summary>
  [Serializable]
  public class DeckEditAlarm : Alarm.BaseAlarm
  {
    [SerializeField]
    private List<Alarm.DeckEditAlarm.AlarmItem> list = new List<Alarm.DeckEditAlarm.AlarmItem>();

    public int Count
    {
      get
      {
        int num = 0;
        for (int index = 0; index < this.list.Count; ++index)
          num += MathUtil.GetFlagCount(this.list[index].Flag);
        return num;
      }
    }

    private Alarm.DeckEditAlarm.AlarmItem Find(int _cardId)
    {
      for (int index = 0; index < this.list.Count; ++index)
      {
        if (this.list[index].CardId == _cardId)
          return this.list[index];
      }
      return (Alarm.DeckEditAlarm.AlarmItem) null;
    }

    /// <summary>
    /// Sets the position's bit and saves at once. C# masks an int shift count to its low five bits,
    /// so position 32 sets the same bit as 0.
    /// </summary>
    public void Check(int _cardId, int _position = 0)
    {
      Alarm.DeckEditAlarm.AlarmItem alarmItem = this.Find(_cardId);
      if (alarmItem == null)
      {
        List<Alarm.DeckEditAlarm.AlarmItem> list = this.list;
        Alarm.DeckEditAlarm.AlarmItem alarmItem1 = new Alarm.DeckEditAlarm.AlarmItem();
        alarmItem1.CardId = _cardId;
        alarmItem = alarmItem1;
        list.Add(alarmItem1);
      }
      // For example, Check(7, 0) then Check(7, 2) leave Flag as binary 101, that is 5.
      alarmItem.Flag |= 1 << _position;
      this.Save();
    }

    public void Uncheck(int _cardId, int _position)
    {
      Alarm.DeckEditAlarm.AlarmItem alarmItem = this.Find(_cardId);
      if (alarmItem == null)
        return;
      // Only the given position's bit is cleared; a card with no entry is left untouched.
      alarmItem.Flag &= ~(1 << _position);
      this.Save();
    }

    /// <summary>
    /// Zeroes every flag but keeps the card entries in the list.
    /// </summary>
    public void Clear()
    {
      for (int index = 0; index < this.list.Count; ++index)
        this.list[index].Flag = 0;
      this.Save();
    }

    [Serializable]
    private class AlarmItem
    {
      public int CardId;
      public int Flag;
    }
  }

  /// <summary>
  /// Per-card counters that Add accumulates and saves; a negative _count lowers them.
  /// </summary>
  [Serializable]
  public class CardAlarm : Alarm.BaseAlarm
  {
    [SerializeField]
    private List<Alarm.CardAlarm.AlarmItem> list = new List<Alarm.CardAlarm.AlarmItem>();

    private Alarm.CardAlarm.AlarmItem Find(int _cardId)
    {
      for (int index = 0; index < this.list.Count; ++index)
      {
        if (this.list[index].CardId == _cardId)
          return this.list[index];
      }
      return (Alarm.CardAlarm.AlarmItem) null;
    }

    public int Get(int _cardId)
    {
      Alarm.CardAlarm.AlarmItem alarmItem = this.Find(_cardId);
      if (alarmItem == null)
        return 0;
      return alarmItem.Count;
    }

    public void Add(int _cardId, int _count)
    {
      Alarm.CardAlarm.AlarmItem alarmItem = this.Find(_cardId);
      if (alarmItem == null)
      {
        List<Alarm.CardAlarm.AlarmItem> list = this.list;
        Alarm.CardAlarm.AlarmItem alarmItem1 = new Alarm.CardAlarm.AlarmItem();
        alarmItem1.CardId = _cardId;
        alarmItem = alarmItem1;
        list.Add(alarmItem1);
      }
      alarmItem.Count += _count;
      this.Save();
    }

    public void Clear(int _cardId)
    {
      Alarm.CardAlarm.AlarmItem alarmItem = this.Find(_cardId);
      if (alarmItem == null)
        return;
      alarmItem.Count = 0;
      this.Save();
    }

    public void Clear()
    {
      for (int index = 0; index < this.list.Count; ++index)
        this.list[index].Count = 0;
      this.Save();
    }

    [Serializable]
    private class AlarmItem
    {
      public int CardId;
      public int Count;
    }
  }

  /// <summary>
  /// Rune counters keyed either by instance serial (RuneIsn) or by rune id (RuneId); an entry added
  /// one way leaves the other key at its default 0.
  /// </summary>
  public class RuneAlarm : Alarm.BaseAlarm
  {
    [SerializeField]
    private List<Alarm.RuneAlarm.AlarmItem> list = new List<Alarm.RuneAlarm.AlarmItem>();

    private Alarm.RuneAlarm.AlarmItem FindByIsn(long _isn)
    {
      int count = this.list.Count;
      for (int index = 0; index < count; ++index)
      {
        Alarm.RuneAlarm.AlarmItem alarmItem = this.list[index];
        if (alarmItem.RuneIsn == _isn)
          return alarmItem;
      }
      return (Alarm.RuneAlarm.AlarmItem) null;
    }

    private Alarm.RuneAlarm.AlarmItem FindById(int _id)
    {
      int count = this.list.Count;
      for (int index = 0; index < count; ++index)
      {
        Alarm.RuneAlarm.AlarmItem alarmItem = this.list[index];
        if (alarmItem.RuneId == _id)
          return alarmItem;
      }
      return (Alarm.RuneAlarm.AlarmItem) null;
    }

    public int GetByIsn(long _isn)
    {
      Alarm.RuneAlarm.AlarmItem byIsn = this.FindByIsn(_isn);
      if (byIsn == null)
        return 0;
      return byIsn.Count;
    }

    /// <summary>
    /// Sums counts of entries whose rune is still in the equipment inventory with the given era;
    /// entries whose rune cannot be found are skipped.
    /// </summary>
    public int GetByIsn_Era(int _era)
    {
      int num1 = 0;
      int count = this.list.Count;
      for (int index = 0; index < count; ++index)
      {
        Alarm.RuneAlarm.AlarmItem alarmItem = this.list[index];
        EquipInventory.ItemRune itemRune = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, alarmItem.RuneIsn) as EquipInventory.ItemRune;
        if (itemRune != null && (int) itemRune.EQUIP_ERA == _era)
          num1 += alarmItem.Count;
      }
      return num1;
    }

    public int GetById(int _id)
    {
      Alarm.RuneAlarm.AlarmItem byId = this.FindById(_id);
      if (byId == null)
        return 0;
      return byId.Count;
    }

    /// <summary>
    /// Adds only id-keyed entries, since serial-keyed entries keep RuneId 0.
    /// </summary>
    public int GetByIdAll()
    {
      int num1 = 0;
      int count = this.list.Count;
      for (int index = 0; index < count; ++index)
      {
        Alarm.RuneAlarm.AlarmItem alarmItem = this.list[index];
        if (alarmItem.RuneId != 0)
          num1 += alarmItem.Count;
      }
      return num1;
    }

    public void AddByIsn(long _isn, int _count)
    {
      Alarm.RuneAlarm.AlarmItem alarmItem = this.FindByIsn(_isn);
      if (alarmItem == null)
      {
        List<Alarm.RuneAlarm.AlarmItem> list = this.list;
        Alarm.RuneAlarm.AlarmItem alarmItem1 = new Alarm.RuneAlarm.AlarmItem();
        alarmItem1.RuneIsn = _isn;
        alarmItem = alarmItem1;
        list.Add(alarmItem1);
      }
      alarmItem.Count += _count;
      this.Save();
    }

    public void AddById(int _id, int _count)
    {
      Alarm.RuneAlarm.AlarmItem alarmItem = this.FindById(_id);
      if (alarmItem == null)
      {
        List<Alarm.RuneAlarm.AlarmItem> list = this.list;
        Alarm.RuneAlarm.AlarmItem alarmItem1 = new Alarm.RuneAlarm.AlarmItem();
        alarmItem1.RuneId = _id;
        alarmItem = alarmItem1;
        list.Add(alarmItem1);
      }
      alarmItem.Count += _count;
      this.Save();
    }

    public void ClearByIsn(long _isn)
    {
      Alarm.RuneAlarm.AlarmItem alarmItem = this.FindByIsn(_isn);
      if (alarmItem == null)
        return;
      alarmItem.Count = 0;
      this.Save();
    }

    /// <summary>
    /// Uses the same era lookup as GetByIsn_Era, so only runes still found in the inventory are
    /// cleared.
    /// </summary>
    public void ClearByEra(int _era)
    {
      int count = this.list.Count;
      for (int index = 0; index < count; ++index)
      {
        Alarm.RuneAlarm.AlarmItem alarmItem = this.list[index];
        EquipInventory.ItemRune itemRune = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, alarmItem.RuneIsn) as EquipInventory.ItemRune;
        if (itemRune != null && (int) itemRune.EQUIP_ERA == _era)
          alarmItem.Count = 0;
      }
      this.Save();
    }

    public void ClearByIdAll()
    {
      int count = this.list.Count;
      for (int index = 0; index < count; ++index)
      {
        Alarm.RuneAlarm.AlarmItem alarmItem = this.list[index];
        if (alarmItem.RuneId != 0)
          alarmItem.Count = 0;
      }
      this.Save();
    }

    [Serializable]
    private class AlarmItem
    {
      public int RuneId;
      public long RuneIsn;
      public int Count;
    }
  }

  /// <summary>
  /// Plain in-memory holder for the inbox counts, not loaded or saved through BaseAlarm.
  /// </summary>
  public class InboxAlarm
  {
    public int New;
    public int Old;
  }

  /// <summary>
  /// Remembers which event, by type and id, has been marked shown; Check adds an entry on first use
  /// and does not save.
  /// </summary>
  public class EventListAlarm : Alarm.BaseAlarm
  {
    [SerializeField]
    private List<Alarm.EventListAlarm.AlarmItem> list = new List<Alarm.EventListAlarm.AlarmItem>();

    private Alarm.EventListAlarm.AlarmItem Find(int _eventType, int _eventId)
    {
      if (this.list == null)
        return (Alarm.EventListAlarm.AlarmItem) null;
      for (int index = 0; index < this.list.Count; ++index)
      {
        Alarm.EventListAlarm.AlarmItem alarmItem = this.list[index];
        if (alarmItem.eventType == _eventType && alarmItem.eventId == _eventId)
          return alarmItem;
      }
      return (Alarm.EventListAlarm.AlarmItem) null;
    }

    public bool IsChecked(int _eventType, int _eventId)
    {
      Alarm.EventListAlarm.AlarmItem alarmItem = this.Find(_eventType, _eventId);
      return alarmItem != null && alarmItem.isShown;
    }

    public void Check(int _eventType, int _eventId)
    {
      Alarm.EventListAlarm.AlarmItem alarmItem = this.Find(_eventType, _eventId);
      if (alarmItem == null)
      {
        alarmItem = new Alarm.EventListAlarm.AlarmItem();
        alarmItem.eventType = _eventType;
        alarmItem.eventId = _eventId;
        this.list.Add(alarmItem);
      }
      alarmItem.isShown = true;
    }

    [Serializable]
    private class AlarmItem
    {
      public int eventType;
      public int eventId;
      public bool isShown;
    }
  }

  /// <summary>
  /// Serialised snapshot of displayed gold or cash products: itemList holds one CRC32 signature per
  /// product and count is the 0 or 1 badge.
  /// </summary>
  [Serializable]
  public struct ShopGameMoneyAlarm
  {
    public List<uint> itemList;

    public int count;

    /// <summary>
    /// Builds a new snapshot and compares each signature with the previous snapshot's list.
    /// </summary>
    public static Alarm.ShopGameMoneyAlarm Create(ProductEnum _type, Alarm.ShopGameMoneyAlarm _prev)
    {
      Alarm.ShopGameMoneyAlarm result = new Alarm.ShopGameMoneyAlarm
      {
        itemList = new List<uint>(),
        count = 0
      };
      // A badge already raised stays raised until the caller clears it, even when no product is
      // new this time.
      if (_prev.count == 1)
        result.count = 1;
      List<ProductData> productList = MainSystem.shop.GetProductList(_type);
      for (int index = 0; index < productList.Count; ++index)
      {
        ProductData productData = productList[index];
        // Only products whose display window contains the current server time, start inclusive and
        // end exclusive, are recorded.
        if (TimerManager.currServerTime >= productData.DisplayStartTime && TimerManager.currServerTime < productData.DisplayEndTime)
        {
          uint _prevValue = 0;
          // Chains CRC32 over the first four bytes of the id, sale and bonus, so a change in any
          // of the three produces a new signature.
          uint _value = CRC32.Calculate(_prevValue, BitConverter.GetBytes(productData.ProductId), 0, 4);
          uint _value1 = CRC32.Calculate(_value, BitConverter.GetBytes(productData.Sale), 0, 4);
          uint _prevValue1 = CRC32.Calculate(_value1, BitConverter.GetBytes(productData.Bonus), 0, 4);
          result.itemList.Add(_prevValue1);
          // With no previous list (null), nothing is treated as new; otherwise any signature
          // missing from it raises the badge.
          if (_prev.itemList != null && !_prev.itemList.Contains(_prevValue1))
            result.count = 1;
        }
      }
      return result;
    }
  }
}
