using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mission
{
    /// <summary>
    /// The player's missions (MainSystem.mission). Each mission group of the MISSION tables (and
    /// the term missions the server adds) gets a MissionWrapper; groups of a kind are linked into
    /// chains by their next-group id. Server replies that carry missions (WWWResponse.Mission)
    /// update the wrappers and the daily, board-game daily and weekly bonus sets; the progress is
    /// kept on the device between runs, so the first sync of a run can tell which missions moved
    /// while the player was away. Rewards are claimed through the web API.
    /// </summary>
    public class Mission
    {
        private readonly List<MissionWrapper> wrappers = new List<MissionWrapper>();
        private readonly Dictionary<MissionGroupType, MissionWrapper> currentWrappers = new Dictionary<MissionGroupType, MissionWrapper>();
        private readonly List<MissionWrapper> timelimitMissions = new List<MissionWrapper>();
        private readonly List<MissionWrapper> consumptionMissions = new List<MissionWrapper>();
        private readonly List<MissionWrapper> characterGalleryMissions = new List<MissionWrapper>();
        private WWWResponse.Login.Mission[] lastMissions;
        private bool isBuilt;

        /// <summary>The progress saved on the device, by mission code.</summary>
        private readonly Dictionary<int, int> savedProceed = new Dictionary<int, int>();

        /// <summary>
        /// True until the first mission reply of the run has been applied; that sync compares
        /// with the saved progress instead of raising a message for every mission.
        /// </summary>
        public bool isFirstSync = true;

        /// <summary>Set once the player has opened the menu guide's quest list.</summary>
        public bool IsOpenGuideMission { get; set; }

        /// <summary>Called after each mission reply has been applied.</summary>
        public Action SynchroProcDelegate;

        public DailyMissionWrapper CurrentDailyMission { get; private set; } = new DailyMissionWrapper();
        public DailyMissionWrapper CurrentBoardDailyMission { get; private set; } = new DailyMissionWrapper();
        public DailyMissionBonusWrapper CurrentDailyBonusMission { get; private set; } = new DailyMissionBonusWrapper();
        public GuildMissionWrapper CurrentGuildMission { get; private set; } = new GuildMissionWrapper();

        public MissionWrapper CurrentLightMission { get { return GetCurrent(MissionGroupType.LightMission); } }
        public MissionWrapper CurrentDarkMission { get { return GetCurrent(MissionGroupType.DarkMission); } }
        public MissionWrapper CurrentMenuGuideMission { get { return GetCurrent(MissionGroupType.MenuGuide); } }
        public MissionWrapper CurrentGuildJoinMission { get { return GetCurrent(MissionGroupType.GuildJoin); } }

        public WeeklyType CurrentWeek { get { return CurrentDailyMission.CurrentWeek; } }

        /// <summary>The time-limited groups on display now; see CheckLimitMission.</summary>
        public List<MissionWrapper> TimelimitMissions { get { return timelimitMissions; } }
        public int TimelimitMissionsCount { get { return timelimitMissions.Count; } }

        public List<MissionWrapper> ConsumptionMissions { get { return consumptionMissions; } }
        public int ConsumptionMissionsCount { get { return consumptionMissions.Count; } }

        // ------------------------------------------------------------------ loading

        public void LoadInitialize_Daily()
        {
            CurrentDailyMission.Initialize(MissionGroupType.DailyMission);
            CurrentBoardDailyMission.Initialize(MissionGroupType.BoardGameDaily);
            CurrentDailyBonusMission.Initialize();
        }

        /// <summary>
        /// Adds or updates the term (time-limited) mission groups the server sends in the MISSION
        /// tables, then rebuilds the wrappers and applies the last progress again.
        /// </summary>
        public void LoadInitialize(WWWResponse.RefreshInfo.Term_mission_info[] termMissionInfo)
        {
            ListMap<int, MissionGroupData> groups = GameBridge.GetMissionGroups();
            ListMap<int, MissionInfoData> infos = GameBridge.GetMissionInfos();
            if (termMissionInfo != null && groups != null && infos != null)
            {
                foreach (WWWResponse.RefreshInfo.Term_mission_info group in termMissionInfo)
                {
                    MissionGroupData groupData;
                    if (groups.TryGetValue(group.group_id, out groupData))
                        groupData.Set(group);
                    else
                        groups.Add(group.group_id, new MissionGroupData(group));

                    if (group.mission_info == null)
                        continue;
                    foreach (WWWResponse.RefreshInfo.Term_mission_info.Mission_info info in group.mission_info)
                    {
                        MissionInfoData infoData;
                        if (infos.TryGetValue(info.mission_id, out infoData))
                            infoData.Set(info);
                        else
                            infos.Add(info.mission_id, new MissionInfoData(info));
                    }
                }
            }

            Build();
            if (lastMissions != null)
                SynchronizeMissions(lastMissions);
            CheckLimitMission();
        }

        /// <summary>One wrapper per mission group, linked into chains by next-group id.</summary>
        private void Build()
        {
            wrappers.Clear();
            currentWrappers.Clear();
            consumptionMissions.Clear();
            characterGalleryMissions.Clear();

            ListMap<int, MissionGroupData> groups = GameBridge.GetMissionGroups();
            for (int i = 0; groups != null && i < groups.Count; i++)
            {
                MissionWrapper wrapper = new MissionWrapper(groups.GetAt(i));
                wrappers.Add(wrapper);
                if (wrapper.MissionGroupType == MissionGroupType.Consumption)
                    consumptionMissions.Add(wrapper);
                else if (wrapper.MissionGroupType == MissionGroupType.CharacterGallery)
                    characterGalleryMissions.Add(wrapper);
            }
            for (int i = 0; i < wrappers.Count; i++)
                wrappers[i].SetLinkedMission();
            isBuilt = true;
        }

        /// <summary>
        /// Restores the progress saved by WWWHelper.SavedMissionState. The daily sets are taken
        /// only while their day (or board-game day) has not ended.
        /// </summary>
        public void LoadAsync(WWWResponse.MissionState.State[] missions, WWWResponse.MissionState.State[] daily, long dailyMissionEndTime,
            WWWResponse.MissionState.State[] boardDaily, long boardDailyMissionEndTime)
        {
            savedProceed.Clear();
            Save(missions);
            if (dailyMissionEndTime > TimerManager.currServerTime)
                Save(daily);
            if (boardDailyMissionEndTime > TimerManager.currServerTime)
                Save(boardDaily);
        }

        private void Save(WWWResponse.MissionState.State[] states)
        {
            if (states == null)
                return;
            foreach (WWWResponse.MissionState.State state in states)
            {
                if (state != null)
                    savedProceed[state.mission_id] = state.mission_proceed;
            }
        }

        /// <summary>
        /// Whether a mission moved since the progress was saved on the device: its saved progress
        /// differs from the current one. Missions with nothing saved have not moved.
        /// </summary>
        public bool CompareToSaveData(int missionCode, int missionProceed, int missionMaximum)
        {
            int saved;
            if (!savedProceed.TryGetValue(missionCode, out saved))
                return false;
            return saved != missionProceed && Math.Min(saved, missionMaximum) != Math.Min(missionProceed, missionMaximum);
        }

        // ------------------------------------------------------------------ synchronizing

        /// <summary>
        /// Applies the missions of a reply: the groups, the daily sets and the weekly bonus. The
        /// first reply of a run is compared with the saved progress; the progress is then saved.
        /// </summary>
        public void SynchronizeProc(WWWResponse.Mission response)
        {
            if (!isBuilt)
                Build();
            if (isFirstSync)
                WWWHelper.LoadMissionState();

            if (response.mission != null)
            {
                lastMissions = response.mission;
                SynchronizeMissions(response.mission);
            }
            if (response.mission_daily.mission_daily_list != null)
                CurrentDailyMission.Synchronize(response.mission_daily.mission_daily_list);
            if (response.board_mission_daily.mission_daily_list != null)
                CurrentBoardDailyMission.Synchronize(response.board_mission_daily.mission_daily_list);
            if (response.weekly_mission.mission_weekly_list != null)
            {
                CurrentDailyBonusMission.UpdateCurrentWeek(response.weekly_mission.next_reset_time);
                CurrentDailyBonusMission.Synchronize(response.weekly_mission.mission_weekly_list);
            }

            isFirstSync = false;
            WWWHelper.SavedMissionState();
            MainSystem.alarm.CheckMissionNews();

            if (SynchroProcDelegate != null)
                SynchroProcDelegate();
        }

        /// <summary>
        /// A group the server names is the current one of its kind: the groups before it in its
        /// chain are done and received, the ones after it not started.
        /// </summary>
        private void SynchronizeMissions(WWWResponse.Login.Mission[] missions)
        {
            foreach (WWWResponse.Login.Mission data in missions)
            {
                MissionWrapper wrapper = GetMissionWrapper(data.group_id, data.group_type);
                if (wrapper == null)
                {
                    wrapper = new MissionWrapper();
                    wrapper.Init(data);
                    wrappers.Add(wrapper);
                }
                wrapper.Synchronize(data);

                MissionGroupType type = (MissionGroupType)data.group_type;
                if (type == MissionGroupType.TimeLimit || type == MissionGroupType.Consumption
                    || type == MissionGroupType.CharacterGallery || type == MissionGroupType.TrainingPVE)
                    continue;

                currentWrappers[type] = wrapper;
                int guard = wrappers.Count;
                for (MissionWrapper prev = wrapper.PrevMissionGroup; prev != null && guard-- > 0; prev = prev.PrevMissionGroup)
                    prev.DisableMissionGroup(MissionState.Receive);
                guard = wrappers.Count;
                for (MissionWrapper next = wrapper.NextMissionGroup; next != null && guard-- > 0; next = next.NextMissionGroup)
                    next.DisableMissionGroup(MissionState.None);
            }
        }

        /// <summary>
        /// The clan missions are fetched again when forced or when the clan mission data is stale.
        /// </summary>
        public void SynchronizeGuildMission(bool force)
        {
            if (!force && !CurrentGuildMission.NeedToUpdateData)
                return;
            WWWHelper.ClanMissionState(response =>
            {
                if (WWWError.IsSuccess(response))
                    CurrentGuildMission.Synchronize(response);
                return true;
            });
        }

        public void UpdateDailyMissionWeek()
        {
            CurrentDailyMission.UpdateCurrentWeek();
            CurrentBoardDailyMission.UpdateCurrentWeek();
            CurrentDailyBonusMission.UpdateCurrentWeek();
        }

        /// <summary>Collects the time-limited groups whose display window holds the server time.</summary>
        public void CheckLimitMission()
        {
            timelimitMissions.Clear();
            long now = TimerManager.currServerTime;
            foreach (MissionWrapper wrapper in wrappers)
            {
                if (wrapper.MissionGroupType == MissionGroupType.TimeLimit && wrapper.CurMissionGroup != null
                    && wrapper.DisplayTime_Start <= now && now < wrapper.DisplayTime_End)
                    timelimitMissions.Add(wrapper);
            }
            timelimitMissions.Sort((a, b) => a.DisplayTime_End.CompareTo(b.DisplayTime_End));
        }

        /// <summary>
        /// The next moment the time-limited list changes: the nearest start or end of a
        /// time-limited group after now.
        /// </summary>
        public long FirstCheckTime
        {
            get
            {
                long now = TimerManager.currServerTime;
                long first = long.MaxValue;
                foreach (MissionWrapper wrapper in wrappers)
                {
                    if (wrapper.MissionGroupType != MissionGroupType.TimeLimit || wrapper.CurMissionGroup == null)
                        continue;
                    if (wrapper.DisplayTime_Start > now)
                        first = Math.Min(first, wrapper.DisplayTime_Start);
                    else if (wrapper.DisplayTime_End > now)
                        first = Math.Min(first, wrapper.DisplayTime_End);
                }
                return first == long.MaxValue ? now : first;
            }
        }

        // ------------------------------------------------------------------ lookups

        /// <summary>
        /// The current group of a chained kind: the one the server last named, else the first of
        /// the chain not yet received. An empty wrapper when the kind has no group.
        /// </summary>
        private MissionWrapper GetCurrent(MissionGroupType type)
        {
            MissionWrapper current;
            if (currentWrappers.TryGetValue(type, out current))
                return current;
            MissionWrapper wrapper = GetChainHead(type);
            int guard = wrappers.Count;
            while (wrapper != null && wrapper.CurrentGroupState == MissionState.Receive && wrapper.NextMissionGroup != null && guard-- > 0)
                wrapper = wrapper.NextMissionGroup;
            return wrapper ?? new MissionWrapper();
        }

        private MissionWrapper GetChainHead(MissionGroupType type)
        {
            foreach (MissionWrapper wrapper in wrappers)
            {
                if (wrapper.MissionGroupType == type && wrapper.PrevMissionGroup == null)
                    return wrapper;
            }
            return null;
        }

        public MissionWrapper GetMissionWrapper(int groupCode, int groupType)
        {
            foreach (MissionWrapper wrapper in wrappers)
            {
                if (wrapper.GroupCode == groupCode && (int)wrapper.MissionGroupType == groupType)
                    return wrapper;
            }
            return null;
        }

        /// <summary>
        /// The step-th group of a kind: the step-th time-limited group on display, or the step-th
        /// group of the kind's chain. Null past the end.
        /// </summary>
        public MissionWrapper StepToMissionWrapper(int groupType, int step)
        {
            if ((MissionGroupType)groupType == MissionGroupType.TimeLimit)
                return step >= 0 && step < timelimitMissions.Count ? timelimitMissions[step] : null;

            MissionWrapper wrapper = GetChainHead((MissionGroupType)groupType);
            for (int i = 0; i < step && wrapper != null; i++)
                wrapper = wrapper.NextMissionGroup;
            return wrapper;
        }

        /// <summary>The inverse of StepToMissionWrapper.</summary>
        public int GetMissionGroupStep(MissionWrapper mission)
        {
            if (mission.MissionGroupType == MissionGroupType.TimeLimit)
                return Math.Max(0, timelimitMissions.IndexOf(mission));

            int step = 0;
            for (MissionWrapper prev = mission.PrevMissionGroup; prev != null && step < wrappers.Count; prev = prev.PrevMissionGroup)
                step++;
            return step;
        }

        /// <summary>
        /// Where a kind's progress message ranks among those waiting (lower shows first): the
        /// order of the mission pages.
        /// </summary>
        private static readonly MissionGroupType[] groupOrder =
        {
            MissionGroupType.MenuGuide, MissionGroupType.LightMission, MissionGroupType.DarkMission,
            MissionGroupType.TimeLimit, MissionGroupType.DailyMission, MissionGroupType.BoardGameDaily,
            MissionGroupType.Consumption, MissionGroupType.CharacterGallery, MissionGroupType.TrainingPVE,
            MissionGroupType.GuildJoin, MissionGroupType.FeatureUnlock,
        };

        public int GetMissionGroupOrder(MissionGroupType type)
        {
            int order = Array.IndexOf(groupOrder, type);
            return order >= 0 ? order : groupOrder.Length;
        }

        /// <summary>The mission group of a training PvE chapter.</summary>
        public MissionWrapper GetPvEMission(int chapterID)
        {
            return GetMissionWrapper(chapterID, (int)MissionGroupType.TrainingPVE);
        }

        public List<MissionWrapper> GetCharacterGalleryList()
        {
            return characterGalleryMissions;
        }

        /// <summary>The character gallery group that holds the mission.</summary>
        public MissionWrapper GetCharacterGallery(int missionCode)
        {
            foreach (MissionWrapper wrapper in characterGalleryMissions)
            {
                if (wrapper.MissionCode == missionCode || wrapper.containMissionCode.Contains(missionCode))
                    return wrapper;
            }
            return null;
        }

        public int GetCharacterGalleryCompleteCount()
        {
            int count = 0;
            foreach (MissionWrapper wrapper in characterGalleryMissions)
                count += wrapper.GetMissionStateCount(MissionState.Complete);
            return count;
        }

        /// <summary>
        /// The name of what the consume event counts: the product its missions' first condition
        /// names, with the second condition as the product's value.
        /// </summary>
        public string GetConsumptionGoodsName(int eventId)
        {
            foreach (MissionWrapper wrapper in consumptionMissions)
            {
                if (wrapper.GroupCode != eventId || wrapper.CurMissionInfo == null)
                    continue;
                return StringTable.GetProductName((ProductEnum)wrapper.CurMissionInfo.MISSION_Condition1, wrapper.CurMissionInfo.MISSION_Condition2);
            }
            return string.Empty;
        }

        // ------------------------------------------------------------------ feature unlocks

        /// <summary>
        /// A feature-unlock mission that is complete is claimed, and the feature's unlock message
        /// is shown; the coroutine ends when the claim is answered.
        /// </summary>
        public IEnumerator CompleteFeatureUnlockAsync(int missionCode, string messageKey, Vector3 position)
        {
            MissionWrapper unlock = null;
            foreach (MissionWrapper wrapper in wrappers)
            {
                if (wrapper.MissionGroupType == MissionGroupType.FeatureUnlock && wrapper.MissionCode == missionCode
                    && wrapper.CurrentMissionState == MissionState.Complete)
                    unlock = wrapper;
            }
            if (unlock == null || unlock.CurMissionInfo == null)
                yield break;

            bool done = false;
            RequestMissionReward(missionCode, unlock.CurMissionInfo.MISSION_Type, 0, response =>
            {
                if (WWWError.IsSuccess(response))
                {
                    MainSystem.user.ApplyResource(response);
                    MainSystem.user.Ticket = response.mission_point;
                    MainSystem.ui.main.Popup.CreateToast(messageKey);
                }
                done = true;
            });
            while (!done)
                yield return null;
        }

        // ------------------------------------------------------------------ rewards

        private static Func<T, bool> Handled<T>(Action<T> callback)
        {
            return response =>
            {
                if (callback != null)
                    callback(response);
                return true;
            };
        }

        public WWWRequest RequestMissionReward(int missionCode, int missionType, int cardID, Action<WWWResponse.MissionReward> callback)
        {
            return WWWHelper.MissionReward(missionCode, missionType, cardID, Handled(callback));
        }

        public WWWRequest RequestMissionReward(int missionCode, int missionType, int missionDaily, int missionDailyGacha, int week, Action<WWWResponse.MissionReward> callback)
        {
            return WWWHelper.MissionReward(missionCode, missionType, missionDaily, missionDailyGacha, Handled(callback));
        }

        public WWWRequest RequestPvEMissionReward(int chapterID, int missionCode, int missionType, int missionDaily, int missionDailyGacha, Action<WWWResponse.MissionReward> callback)
        {
            return WWWHelper.MissionReward(missionCode, missionType, missionDaily, missionDailyGacha, Handled(callback));
        }

        public WWWRequest ReqestPvEMissionReward(int chapterID, int missionCode, int missionType, int cardID, Action<WWWResponse.MissionReward> callback)
        {
            return WWWHelper.MissionReward(missionCode, missionType, cardID, Handled(callback));
        }

        public WWWRequest RequestJoinMissionReward(int missionCode, int missionType, int missionDaily, int missionDailyGacha, Action<WWWResponse.MissionReward> callback)
        {
            return WWWHelper.MissionReward(missionCode, missionType, missionDaily, missionDailyGacha, Handled(callback));
        }

        public WWWRequest ReqestJoinMissionReward(int missionCode, int missionType, int cardID, Action<WWWResponse.MissionReward> callback)
        {
            return WWWHelper.MissionReward(missionCode, missionType, cardID, Handled(callback));
        }

        /// <summary>
        /// The weekly bonus of the daily missions: the day's daily group, with the bonus progress
        /// reached.
        /// </summary>
        public WWWRequest RequestDailyGroupMissionReward(int week, int missionType, int lastProceedCount, Action<WWWResponse.MissionReward> callback)
        {
            return WWWHelper.MissionReward(GameBridge.GetDailyMissionGroupCode(week), missionType, 1, lastProceedCount, Handled(callback));
        }

        public WWWRequest RequestDailyMissionBonusReward(int dailyMissionId, int missionType, Action<WWWResponse.MissionReward> callback)
        {
            return WWWHelper.MissionReward(dailyMissionId, missionType, 1, 0, Handled(callback));
        }

        public void RequestDailyMissionRewardAll(int week, Action<WWWResponse.MissionDailyRewardAll> callback)
        {
            WWWHelper.MissionDailyRewardAll(Handled(callback));
        }

        // ------------------------------------------------------------------ reward display

        private static bool IsCurrency(ProductEnum type)
        {
            return type == ProductEnum.Gold || type == ProductEnum.Cash || type == ProductEnum.Mileage || type == ProductEnum.Exp
                || type == ProductEnum.DailyTicket || type == ProductEnum.EventToken || type == ProductEnum.EventFuel;
        }

        /// <summary>
        /// A reward as text: currencies as "amount name", other rewards as "name X amount".
        /// onlyAmount gives the amount alone.
        /// </summary>
        public string GetRewardText(int type, int id, int value = 0, bool onlyAmount = false)
        {
            ProductEnum product = (ProductEnum)type;
            if (onlyAmount)
                return IsCurrency(product) ? StringTable.GetNumber("N0", value) : string.Format("X {0}", value);

            string name = StringTable.GetProductName(product, id);
            if (IsCurrency(product))
                return value > 0 ? StringTable.GetNumber("N0", value) + " " + name : name;
            return value > 1 ? string.Format("{0} X {1}", name, value) : name;
        }

        /// <summary>The sprite of a reward: the currency's price icon or the pack's image.</summary>
        public string GetRewardIcon(int type, int id, bool isSmall = false)
        {
            switch ((ProductEnum)type)
            {
                case ProductEnum.Exp:
                    return "Category_2_EXP";
                case ProductEnum.Pack:
                case ProductEnum.OneGradeCard:
                    PackProperty pack = GameBridge.GetPack(id, true);
                    return pack != null ? pack.RESOURCE : string.Empty;
                case ProductEnum.EventToken:
                    return MainSystem.user.GameEvent.Token.CurrentEvent.GetEventTokenSprite_A;
                default:
                    return string.Format("Price_Type_{0}", type);
            }
        }

        /// <summary>Only packs carry an effect.</summary>
        public string GetRewardEffect(int type, int id, bool isSmall = false)
        {
            ProductEnum product = (ProductEnum)type;
            if (product != ProductEnum.Pack && product != ProductEnum.OneGradeCard)
                return string.Empty;
            PackProperty pack = GameBridge.GetPack(id, true);
            return pack != null ? pack.EFFECT : string.Empty;
        }

        /// <summary>Shows a card reward's grade on the sprite.</summary>
        public void GetRewardGrade(UISprite sprite, int type, int id, int value, bool isSmall = false)
        {
            if ((ProductEnum)type != ProductEnum.Card || sprite == null)
                return;
            CardProperty card = GameBridge.GetCardProperty(id);
            if (card != null)
                StringTable.GetGradeSprite(sprite, card.GRADE);
        }
    }
}
