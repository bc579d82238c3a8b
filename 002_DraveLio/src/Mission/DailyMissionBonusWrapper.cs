/*
 * Tracks the weekly daily-mission bonus on top of RepetitionMissionWrapper's code list and its
 * per-code state and progress. Synchronize merges a server mission list into that data, sorts it,
 * and picks as current the first mission not yet received. The Current properties then read info,
 * state, progress and maximum for that code. UpdateCurrentWeek sets the finish time from the
 * server clock or from a given timestamp, and Clear resets everything so the next Synchronize
 * starts over.
 */
using System;

namespace Mission
{
    public class DailyMissionBonusWrapper : RepetitionMissionWrapper
    {
        //// 현재 진행 중인 데일리 미션 코드
        private int currentMissionCode;
        
        //// 가장 높은 달성 중인 데일리 미션 코드
        private int hightMissionCode;

        /// <summary>
        /// Each Current property uses the code chosen by SetCurrentMissionID, which is set only
        /// when Synchronize runs.
        /// </summary>
        public DailyMissionInfoData CurrentMissionInfo
        {
            get { return GetMissionInfo(currentMissionCode); }
        }
        public MissionState CurrentMissionState
        {
            get { return GetMissionState(currentMissionCode); }
        }
        public int CurrentMissionProceed
        {
            get { return GetMissionProceed(currentMissionCode); }
        }
        public int CurrentMissionMaximum
        {
            get { return GetMissionMaximum(currentMissionCode); }
        }
        /// <summary>
        /// Last means the final entry of containMissionCodes after the sort in Synchronize.
        /// </summary>
        public int LastMissionProceed
        {
            get
            {
                int idx = containMissionCodes.Count - 1;

                return GetAtProceed(idx);
            }
        }
        public DailyMissionInfoData LastMissionInfoData
        {
            get
            {
                int idx = containMissionCodes.Count - 1;
                return GetAtInfo(idx);
            }
        }


        /// <summary>
        /// Returns null for an index at or past the end; otherwise it looks up bonus data by the
        /// code at that index.
        /// </summary>
        public DailyMissionBonusData GetAtBonusInfo(int idx)
        {
            if (containMissionCodes.Count <= idx)
                return null;

            int missionCode = containMissionCodes[idx];

            return GetMissionBonusInfo(missionCode);
        }

        /// <summary>
        /// A Complete state reported for an index at or past the end of containMissionCodes is
        /// returned as Proceed.
        /// </summary>
        public override MissionState GetAtState(int idx)
        {
            var state = base.GetAtState(idx);

            if(state == MissionState.Complete)
            {
                var cnt = containMissionCodes.Count;

                if (cnt <= idx)
                    return MissionState.Proceed;
            }

            return state;
        }

        protected DailyMissionBonusData GetMissionBonusInfo(int code)
        {
            return GameBridge.GetDailyMissionBonusData(code);
        }

        /// <summary>
        /// isFirstSync is reset along with the data, so the wrapper reads as not yet synchronized.
        /// </summary>
        public void Clear()
        {
            isFirstSync = false;

            finishTimeStemp = 0;
            containMissionCodes.Clear();
            containMissionProceed.Clear();
            containMissionStatus.Clear();
        }

        public void Initialize()
        {
            isFirstSync = false;

            UpdateCurrentWeek();
        }
        /// <summary>
        /// Moves the server time forward by 8 minus today's WeeklyType value and keeps only the
        /// date, so finish falls at midnight. finishTimeStemp holds it in seconds from _19700101.
        /// Enum.Parse matches DayOfWeek by name, so WeeklyType needs a member for each day's name.
        /// </summary>
        public void UpdateCurrentWeek()
        {
            // 이번주 일요일 DateTime 가져오기.
            DateTime currentDateTime = _19700101.AddSeconds(TimerManager.currServerTime);
            WeeklyType curDay = (WeeklyType)Enum.Parse(typeof(WeeklyType), currentDateTime.DayOfWeek.ToString());

            int addDay = 8 - (int)curDay;
            currentDateTime = currentDateTime.AddDays(addDay);

            finish = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day);
            finishTimeStemp = Convert.ToInt64((finish - _19700101).TotalSeconds);
        }
        /// <summary>
        /// Does nothing when the timestamp already matches; otherwise finish is rebuilt from it.
        /// </summary>
        public void UpdateCurrentWeek(long _finishTimeStemp)
        {
            if (_finishTimeStemp != finishTimeStemp)
            {
                finishTimeStemp = _finishTimeStemp;
                finish = _19700101.AddSeconds(_finishTimeStemp);
            }
        }

        /// <summary>
        /// Defaults to the last mission's id, so that id stays current when every mission is in
        /// Receive.
        /// </summary>
        private void SetCurrentMissionID()
        {
            currentMissionCode = GetAtInfo(MissionCount - 1).DAILY_MISSION_ID;
            for(int i = 0; i < MissionCount; ++i)
            {
                if(GetAtState(i) != MissionState.Receive)
                {
                    currentMissionCode = GetAtInfo(i).DAILY_MISSION_ID;
                    return;
                }
            }
        }

        public override void Synchronize(WWWResponse.Login.DailyMission[] missionList)
        {
            // 미션 초기화는 요일 변화 갱식 이벤트 등록으로 실행
            if (!IsValidity)// 버그상황을 대비하여 예외처리
            {
                // When IsValidity is false, stored data is wiped and the finish time is recomputed
                // from the server clock before merging.
                Clear();
                UpdateCurrentWeek();
            }

            // Codes unknown to GameBridge are skipped. A new code is added as Proceed with 0
            // progress and then overwritten with the server values. A repeated code just has its
            // values replaced.
            for (int i = 0; i < missionList.Length; ++i)
            {
                int code = missionList[i].mission_id;

                if (GameBridge.GetDailyMissionInofData(code) == null)
                    continue;

                if (containMissionCodes.Contains(code) == false)
                {
                    containMissionCodes.Add(code);
                    containMissionStatus.Add(code, MissionState.Proceed);
                    containMissionProceed.Add(code, 0);
                }

                // 미션 상태 변경
                containMissionStatus[code] = (MissionState)missionList[i].reward_state;
                containMissionProceed[code] = missionList[i].current_value;
            }

            // 데이터 인스턴싱 이후에 체크 실행
            if (MissionCount != missionList.Length)
                CheckInvalidMission(missionList);

            // CheckInvalidMission runs above whenever MissionCount differs from the server list's
            // length, for example after skipped codes. The sort must come before
            // SetCurrentMissionID, which picks the current mission by its position in
            // containMissionCodes.
            containMissionCodes.Sort(SortProc2);
            SetCurrentMissionID();

            isFirstSync = true;
        }
    }
}
