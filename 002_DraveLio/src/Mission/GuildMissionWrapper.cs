/*
 * Tracks clan mission progress for the current and previous week from the server's cumulative
 * totals. Each week's group yields an ordered list of step mission ids. CalculateStep picks the
 * first step whose cumulative sum is above the total, and CalculateStepProgress gives the amount
 * past the previous step's sum. Synchronize loads both weeks and the season end, UpdateMission
 * applies live totals for the current week only, and both refresh the alarm and the open clan
 * mission page. The week, step and value the client last acknowledged are kept in DraveLioDK
 * storage, compared with live values to detect season and step changes, and written by a reward
 * response.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Mission
{
    public class GuildMissionWrapper
    {
        /// <summary>
        /// False until a Synchronize; while it is false, NeedToUpdateData reports true.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Server time of the last Synchronize, compared with ClanUpdateTerm.
        /// </summary>
        private long lastUpdateTime;

        // 이번 주 미션
        public int CurWeek { get; private set; }
        public GuildMissionGroupData CurGroup
        {
            get { return GameBridge.GetGuildMissionGroup(CurWeek); }
        }
        public int CurValue { get; private set; }
        public int CurTotalValue { get; private set; }
        /// <summary>
        /// Mission ids of the current week's steps, in order; filled by Synchronize and reused by
        /// UpdateMission.
        /// </summary>
        private List<int> curStepList = new List<int>();
        public int CurStep { get; private set; }
        public int CurStepCount
        {
            get { return curStepList.Count; }
        }
        public GuildMissionInfoData CurStepInfo
        {
            get { return GetCurStepInfo(CurStep); }
        }
        public bool IsCurComplete
        {
            // True on the last step once its own goal is met. CurStepInfo is null when there are
            // no steps, and this is then false.
            get { return CurStep >= CurStepCount - 1 && CurStepInfo != null && CurValue >= CurStepInfo.MISSION_Value; }
        }

        // 지난 주 미션
        public int PrevWeek { get; private set; }
        public GuildMissionGroupData PrevGroup
        {
            get { return GameBridge.GetGuildMissionGroup(PrevWeek); }
        }
        public int PrevValue { get; private set; }
        public int PrevTotalValue { get; private set; }

        List<int> prevStepList = new List<int>();
        public int PrevStep { get; private set; }
        public int PrevStepCount
        {
            get { return prevStepList.Count; }
        }
        public GuildMissionInfoData PrevStepInfo
        {
            get { return GetPrevStepInfo(PrevStep); }
        }
        public bool IsPrevComplete
        {
            get { return PrevStep >= PrevStepCount - 1 && PrevStepInfo != null && PrevValue >= PrevStepInfo.MISSION_Value; }
        }

        // 마지막에 클라이언트가 확인한 미션 정보
        public int LastWeek
        {
            // -1 means no week has been acknowledged yet; ClearLastWeek restores it.
            get { return DraveLioDK.GetInt("ClanMission.LastWeek", -1); }
            set { DraveLioDK.SetInt("ClanMission.LastWeek", value); }
        }
        public int LastStep
        {
            get { return DraveLioDK.GetInt("ClanMission.LastStep", 0); }
            set { DraveLioDK.SetInt("ClanMission.LastStep", value); }
        }
        public int LastValue
        {
            get { return DraveLioDK.GetInt("ClanMission.LastValue", 0); }
            set { DraveLioDK.SetInt("ClanMission.LastValue", value); }
        }

        // 시즌(주기)이 바뀌었는지를 검사한다.
        // 새로운 미션이 보이는 등 갱신 할 UI가 많기 때문에
        // 갱신 될 때마다 UI를 갱신하지 않도록 확인을 위한 함수
        public bool IsSeasonChange
        {
            get
            {
                // A pending clan mission reward counts as a season change whatever the week.
                if (MainSystem.user.ClanMissionReward > 0)
                    return true;
                return CurWeek != LastWeek;
            }
        }
        public bool IsStepChange
        {
            get
            {
                // A step different from the acknowledged one is a change unless the current step
                // is 0. Within the same step, the change is crossing the goal: with a goal of 150,
                // a last value of 120 and a current value of 160, the result is true.
                if (CurStep != LastStep)
                {
                    return CurStep != 0;
                }
                if (CurStepInfo == null)
                {
                    return false;
                }
                var stepMissionValue = CurStepInfo.MISSION_Value;
                return CurValue >= stepMissionValue && LastValue < stepMissionValue;
            }
        }

        public long SeasonEndTime { get; private set; }

        public bool NeedToUpdateData
        {
            get
            {
                // Needs an update before the first sync, and after that once server time has
                // advanced by ClanUpdateTerm since the last sync.
                if (isInitialized == false)
                    return true;
                return TimerManager.currServerTime - lastUpdateTime >= MainSystem.config.ClanUpdateTerm;
            }
            set
            {
                // Setting false marks the data fresh and stamps the time; setting true makes the
                // getter report true until false is set again.
                isInitialized = !value;
                lastUpdateTime = TimerManager.currServerTime;
            }
        }

        /// <summary>
        /// Resets the values, sets the season end to -1 and forces a refresh. The weeks, the step
        /// lists and the acknowledged values in storage are left as they are.
        /// </summary>
        public void Clear()
        {
            CurTotalValue = 0;
            CurValue = 0;
            CurStep = 0;

            PrevTotalValue = 0;
            PrevValue = 0;
            PrevStep = 0;

            SeasonEndTime = -1;

            isInitialized = false;
            lastUpdateTime = 0;
        }

        public void Synchronize(WWWResponse.ClanMissionState res)
        {
            // Marks the data fresh first, so the update interval counts from this response.
            NeedToUpdateData = false;
            CurWeek = res.state_cur.week;
            // The step list is filled only when the week has a group; otherwise it keeps its
            // previous content. It must be filled before the step and progress are computed from
            // it.
            if (CurGroup != null)
            {
                GameBridge.GetGuildMissionCode(CurGroup.GUILD_MISSION_GROUP_ID, curStepList);
            }
            CurTotalValue = res.state_cur.value;
            // The step is computed before the progress, because the progress depends on it.
            CurStep = CalculateStep(curStepList, CurTotalValue);
            CurValue = CalculateStepProgress(curStepList, CurStep, CurTotalValue);

            PrevWeek = res.state_prev.week;
            if (PrevGroup != null)
            {
                GameBridge.GetGuildMissionCode(PrevGroup.GUILD_MISSION_GROUP_ID, prevStepList);
            }
            PrevTotalValue = res.state_prev.value;
            PrevStep = CalculateStep(prevStepList, PrevTotalValue);
            PrevValue = CalculateStepProgress(prevStepList, PrevStep, PrevTotalValue);

            SeasonEndTime = res.state_cur.expireTime;

            MainSystem.user.SetMemberContributionProc(res);

            MainSystem.alarm.CheckClanMissionNews();

            // UI갱신
            var board = MainSystem.ui.current as ClanUI.Clan;
            // The page is refreshed only when the clan UI is open on its mission page; otherwise
            // only the alarm is rechecked.
            if (board != null && board.CurrentPage == ClanUI.ClanUIPage.ClanMission)
            {
                board.clanMission.UpdateUI();
                board.clanMission.InitContributeItem();
            }
        }

        public void UpdateMission(int week, int total, long usn, int memberPoint)
        {
            // Updates for any other week are ignored. The step list comes from the last
            // Synchronize.
            if (week == CurWeek)
            {
                CurTotalValue = total;
                CurStep = CalculateStep(curStepList, total);
                CurValue = CalculateStepProgress(curStepList, CurStep, total);

                MainSystem.user.SetContribution(usn, memberPoint);

                MainSystem.alarm.CheckClanMissionNews();

                // UI갱신
                var board = MainSystem.ui.current as ClanUI.Clan;
                if (board != null && board.CurrentPage == ClanUI.ClanUIPage.ClanMission)
                {
                    board.clanMission.UpdateUI();
                    board.clanMission.UpdateContributeItem();
                }
            }
        }

        GuildMissionInfoData GetStepInfo(List<int> stepList, int step)
        {
            // Out-of-range steps, including -1 from an empty list, give null.
            if (step < 0 || step >= stepList.Count)
            {
                return null;
            }
            return GameBridge.GetGuildMissionData(stepList[step]);
        }

        /// <summary>
        /// Returns the first step whose cumulative MISSION_SUM_Value is above the total, skipping
        /// steps with no data. Example: with sums 100, 250 and 450, a total of 180 gives step 1. A
        /// total of 500 gives step 2, the last, since no sum is above it. An empty list gives -1.
        /// </summary>
        int CalculateStep(List<int> stepList, int total)
        {
            for (var i = 0; i < stepList.Count; i++)
            {
                var info = GameBridge.GetGuildMissionData(stepList[i]);
                if (info != null && total < info.MISSION_SUM_Value)
                {
                    return i;
                }
            }
            return stepList.Count - 1;
        }

        /// <summary>
        /// Subtracts the previous step's cumulative sum from the total. Example: with sums 100, 250
        /// and 450, a total of 180 at step 1 gives 80, and a total of 500 at step 2 gives 250. Step
        /// 0 returns the whole total, and -1 returns 0.
        /// </summary>
        int CalculateStepProgress(List<int> stepList, int step, int total)
        {
            if (step < 0)
            {
                return 0;
            }
            if (step == 0)
            {
                return total;
            }
            var info = GameBridge.GetGuildMissionData(stepList[step - 1]);
            if (info == null)
            {
                return 0;
            }
            return total - info.MISSION_SUM_Value;
        }

        public GuildMissionInfoData GetCurStepInfo(int step)
        {
            return GetStepInfo(curStepList, step);
        }

        public GuildMissionInfoData GetPrevStepInfo(int step)
        {
            return GetStepInfo(prevStepList, step);
        }

        /// <summary>
        /// The response is handled by OnClanMissionRewardResponse.
        /// </summary>
        public WWWRequest RequestClanMissionReward()
        {
            return WWWHelper.ClanMissionReward(OnClanMissionRewardResponse);
        }

        /// <summary>
        /// Forgets the acknowledged week, so IsSeasonChange reports true for any week other than
        /// -1.
        /// </summary>
        public void ClearLastWeek()
        {
            LastWeek = -1;
        }

        /// <summary>
        /// Records the live week, step and value as acknowledged, which removes the differences
        /// IsSeasonChange and IsStepChange compare.
        /// </summary>
        void UpdateLastProgress()
        {
            LastWeek = CurWeek;
            LastStep = CurStep;
            LastValue = CurValue;
        }

        bool OnClanMissionRewardResponse(WWWResponse.ClanMissionReward _response)
        {
            if (WWWError.IsSuccess(_response))
            {
                NMLogSender.CooperationMissionReward(_response);
                // Clears the pending reward before recording progress, so IsSeasonChange no longer
                // reports true because of it.
                MainSystem.user.ClanMissionReward = 0;

                UpdateLastProgress();

                MainSystem.alarm.CheckClanMissionNews();

                var popup = MainSystem.ui.main.Popup.CreatePopup<ClanMissionRewardPopup>();
                popup.UpdateUI(_response);

                return true;
            }
            else if (_response.resultCode == -21 || _response.resultCode == -14 || _response.resultCode == -16)
            {
                if (LastWeek >= 0)
                {
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COOPERATION_MISSION_FAIL");
                }
                UpdateLastProgress();

                MainSystem.alarm.CheckClanMissionNews();
                return true;
            }

            // Other errors go to the clan client's error popup, and its result is returned.
            return MainSystem.clanClient.ShowErrorPopup(_response);
        }
    }
}
