/*
 * Keeps the daily mission state for the current weekday: which missions are active, their reward
 * state and their progress, plus the end of the period at the next midnight of server time.
 * Initialize sets the group type and weekday. Each Synchronize merges the server's mission list
 * into the three collections, queues progress messages for changed missions after the first sync,
 * then sorts the codes and records the period end. Reward and resource values come from the
 * weekday's group data and fall back to 0 or an empty string when there is none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mission
{
    public class DailyMissionWrapper : RepetitionMissionWrapper
    {
        /// <summary>
        /// Chooses which sort runs after each sync and is passed with every queued mission message.
        /// </summary>
        MissionGroupType curGroupType;

        public WeeklyType CurrentWeek
        {
            get
            {
                return currentWeek;
            }
        }

        public List<int> ContainMissionCodes
        {
            get
            {
                return containMissionCodes;
            }
        }

        /// <summary>
        /// Looked up again on each access, using the weekday enum's value as the group key.
        /// </summary>
        DailyMissionGroupData MissionGroupInfo
        {
            get { return GameBridge.GetDailyMissionGroupData((int)CurrentWeek); }
        }

        public string Explain
        {
            get
            {
                // The key is built from ExplainFormat and REWARD_ID, for example GACHA_DESC_12 for
                // reward id 12.
                return StringTable.Get(string.Format(ExplainFormat, REWARD_ID));
            }
        }

        public string RESOURCE
        {
            get
            {
                if (MissionGroupInfo != null)
                {
                    return MissionGroupInfo.RESOURCE;
                }
                return string.Empty;
            }
        }
        public int REWARD_TYPE
        {
            get
            {
                if (MissionGroupInfo == null)
                    return 0;
                return MissionGroupInfo.REWARD_TYPE;
            }
        }
        public int REWARD_ID
        {
            get
            {
                if (MissionGroupInfo == null)
                    return 0;
                return MissionGroupInfo.REWARD_ID;
            }
        }
        public int REWARD_VALUE
        {
            get
            {
                if (MissionGroupInfo == null)
                    return 0;
                return MissionGroupInfo.REWARD_VALUE;
            }
        }

        WeeklyType currentWeek = WeeklyType.Monday;

        /// <summary>
        /// Reads server time as seconds from the _19700101 base. The weekday is found by name, so
        /// WeeklyType needs a member for each DayOfWeek name or Enum.Parse throws. The period ends
        /// at the following midnight: a server time of Tuesday 15:30 gives Tuesday and a finish of
        /// Wednesday 00:00, also kept as seconds in finishTimeStemp.
        /// </summary>
        public void UpdateCurrentWeek()
        {
            var _serverTime = _19700101.AddSeconds(TimerManager.currServerTime);
            currentWeek = (WeeklyType)Enum.Parse(typeof(WeeklyType), _serverTime.DayOfWeek.ToString());
            _serverTime = _serverTime.AddDays(1);
            finish = new DateTime(_serverTime.Year, _serverTime.Month, _serverTime.Day);
            finishTimeStemp = Convert.ToInt64((finish - _19700101).TotalSeconds);
        }
        const string DailyMissionPrefs = "DailyMissionState";

        public void Initialize(MissionGroupType missionGroupTyep = MissionGroupType.DailyMission)
        {
            // Clears isFirstSync, so the next Synchronize only loads state and raises no progress
            // messages.
            isFirstSync = false;
            this.UpdateCurrentWeek();
            curGroupType = missionGroupTyep;
        }

        public void SavedMissionEndTime()
        {
            DraveLioDK.SetLong(DailyMissionPrefs, DisplayTime_End);
        }

        public void LoadMissionEndTime()
        {
            // A stored end earlier than the current server time means a new period has started
            // since the last save. This also holds on the first run, because the default is 0. The
            // refresh is logged once and the new end is saved, so later calls in the same period
            // do nothing.
            if (DraveLioDK.GetLong(DailyMissionPrefs, 0) < TimerManager.currServerTime)
            {
                NMLogSender.DailyMissionRefresh(CurrentWeek, containMissionCodes);
                SavedMissionEndTime();
            }
        }

        readonly string ExplainFormat = "GACHA_DESC_{0}";

        public override void Synchronize(WWWResponse.Login.DailyMission[] missionList)
        {
            // When the data is no longer valid, everything is reset and the weekday recomputed.
            // isFirstSync is cleared, so this sync raises no messages.
            if (!IsValidity)
            {
                UpdateCurrentWeek();
                containMissionCodes.Clear();
                containMissionStatus.Clear();
                containMissionProceed.Clear();
                isFirstSync = false;
            }

            for (int i = 0; i < missionList.Length; i++)
            {
                var id = missionList[i].mission_id;

                // Entries without info data are skipped and never added.
                if (GameBridge.GetDailyMissionInofData(id) == null)
                    continue;

                // New ids start as Proceed with 0, so the before values read below exist.
                if (false == containMissionCodes.Contains(id))
                {
                    containMissionCodes.Add(id);
                    containMissionStatus.Add(id, MissionState.Proceed);
                    containMissionProceed.Add(id, 0);
                }

                var beforeState = containMissionStatus[id];
                var beforeValue = containMissionProceed[id];

                containMissionStatus[id] = (MissionState)missionList[i].reward_state;
                containMissionProceed[id] = missionList[i].current_value;

                // Messages go only to missions that were not already Complete and whose progress
                // changed, and only after the first sync. If the global mission manager has
                // synced, its saved-data comparison decides. Otherwise a message is queued when
                // the mission is now Complete or its progress ratio reaches MISSION_ALERT_VALUE,
                // for example 8 of 10 with a setting of 0.8.
                if (beforeState != MissionState.Complete && beforeValue != containMissionProceed[id] && isFirstSync)
                {
                    if (MainSystem.mission.isFirstSync)
                    {
                        if (MainSystem.mission.CompareToSaveData(id, containMissionProceed[id], GetMissionMaximum(id)))
                        {
                            MainSystem.AddMissionMessage(curGroupType, id, GetMissionInfo(id).Explain2, GetMissionMaximum(id), containMissionProceed[id], beforeValue);
                        }
                    }
                    else
                    {
                        if (containMissionStatus[id] == MissionState.Complete && isFirstSync)
                        {
                            MainSystem.AddMissionMessage(curGroupType, id, GetMissionInfo(id).Explain2, GetMissionMaximum(id), containMissionProceed[id], beforeValue);
                        }
                        else if ((float)containMissionProceed[id] / (float)GetMissionMaximum(id) >= (float)GameBridge.Setting.MISSION_ALERT_VALUE)
                        {
                            MainSystem.AddMissionMessage(curGroupType, id, GetMissionInfo(id).Explain2, GetMissionMaximum(id), containMissionProceed[id], beforeValue);
                        }
                    }
                }
            }

            // Ids skipped above can make the counts differ; only then is CheckInvalidMission run
            // over the server list.
            if (MissionCount != missionList.Length)
            {
                CheckInvalidMission(missionList);
            }

            // BoardGameDaily groups are sorted with SortProc2 and all others with SortProc.
            if(curGroupType == MissionGroupType.BoardGameDaily)
            {
                containMissionCodes.Sort(SortProc2);
            }
            else
            {
                containMissionCodes.Sort(SortProc);
            }

            // From here on, changed progress in later syncs queues messages.
            isFirstSync = true;

            // Runs last, after the codes are final, so a refresh log carries this sync's mission
            // list.
            LoadMissionEndTime();
        }

        /// <summary>
        /// Empties the three collections but leaves isFirstSync, the weekday and the period end
        /// unchanged.
        /// </summary>
        public void Clear()
        {
            containMissionCodes.Clear();
            containMissionProceed.Clear();
            containMissionStatus.Clear();
        }
    }
}
