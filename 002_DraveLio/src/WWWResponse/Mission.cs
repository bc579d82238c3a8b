/*
 * Mission snapshot used as a base by many responses, such as Reward, RefreshInfo and GetLtCore.
 * Each subclass therefore also carries the mission, daily, board daily and weekly data.
 */
using System;

namespace WWWResponse
{

    [Serializable]
    public class Mission : Empty
    {
        #region LOAD_PARAM
        public Login.Mission[] mission;
        public Login.DailyMissionInfo mission_daily;
        public Login.DailyMissionInfo board_mission_daily;
        public Login.WeeklyMissionInfo weekly_mission;
        #endregion LOAD_PARAM
    }
}
