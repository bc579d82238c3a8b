using System;
using System.IO;
using Mission;
using Xunit;

namespace Program.Tests.Core {
// The player's missions as the web replies drive them (WWWRequest.InvokeCallback): the MISSION tables come with
// the server's CSV sync (GameBridge.SyncCSVData), a RefreshInfo adds the term missions (LoadInitialize), a
// Mission reply moves the chains and saves the progress on the device (SynchronizeProc), and the next run's
// first reply is compared with what was saved.
[Collection("Game")]
public class MissionTests {
    const long Now = 1800000000;

    static readonly WWWResponse.SyncClientCSV.ClientCSV Tables = new WWWResponse.SyncClientCSV.ClientCSV {
        MISSION_GROUP = "MISSION_Group_ID,MISSION_START_ID,MISSION_NEXT_Group_ID,MISSION_GROUP_Type\r\n"
            + "10,101,11,3\r\n11,111,12,3\r\n12,121,0,3\r\n",
        MISSION_LIST = "MISSION_List_ID,MISSION_Group_ID,MISSION_Type,Next_MISSION_ID,MISSION_Value,MISSION_REWARD_TYPE\n"
            + "101,10,1,102,5,0\n102,10,1,0,3,0\n109,10,1,0,1,1\n111,11,1,0,4,0\n119,11,1,0,1,1\n121,12,1,0,2,0\n129,12,1,0,1,1\n",
    };

    static readonly System.Reflection.FieldInfo SettingList = typeof(GameBridge).GetField("settingList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

    static WWWResponse.RefreshInfo.Term_mission_info Term(int group, long start, long end) =>
        new WWWResponse.RefreshInfo.Term_mission_info {
            group_id = group, mission_start_id = group * 10 + 1, group_type = (int)MissionGroupType.TimeLimit,
            display_start = start, display_end = end,
            mission_info = new[] { new WWWResponse.RefreshInfo.Term_mission_info.Mission_info {
                mission_id = group * 10 + 1, mission_group_id = group, mission_type = 1, mission_value = 2 } },
        };

    static WWWResponse.Mission Reply(int group, int missionId, int value, MissionState state) =>
        new WWWResponse.Mission { mission = new[] { new WWWResponse.Login.Mission {
            group_id = group, group_type = (int)MissionGroupType.LightMission, mission_id = missionId,
            current_value = value, reward_state = (int)state } } };

    // A run's start as Title leaves it: the player's missions new (MainSystem's static constructor makes them once
    // a process), the tables loaded, the server time known, the user signed in, the term missions added.
    static void LoadRun() {
        typeof(MainSystem).GetProperty("mission").SetValue(null, new Mission.Mission());
        // GAME_CONFIG_CLIENT.csv is read from the bundles, which are not here: its row is read by the game's CSV.
        CSV.Read("DAILY_POINT_MAX,MISSION_ALERT_VALUE\n100,0.5", out SettingProperty[] setting);
        SettingList.SetValue(null, setting);
        GameBridge.SyncCSVData(Tables);
        TimerManager.lastServerTime = Now;
        MainSystem.alarm.Init();    // as WWWHelper does once the login succeeded
        MainSystem.mission.LoadInitialize(new[] { Term(20, Now - 100, Now + 1000), Term(21, Now + 500, Now + 2000), Term(22, Now - 2000, Now - 1000) });
    }

    [Fact]
    public void RepliesMoveTheChainsSaveTheProgressAndTheNextRunShowsOnlyWhatMovedMeanwhile() {
        string persistent = Path.Combine(Path.GetTempPath(), "core-mission-" + Guid.NewGuid().ToString("N"));
        long serverTime = TimerManager.lastServerTime;
        object setting = SettingList.GetValue(null);
        try {
            Assert.True(global::Player.Program.Start(new[] { "-persistentDataPath", persistent }));
            UnityEngine.PlayerLoopHost.Step();
            LoadRun();
            Mission.Mission mission = MainSystem.mission;
            // Only the term group on display now is listed; the next change is the start of the coming one.
            Assert.Equal(new[] { 20 }, mission.TimelimitMissions.ConvertAll(w => w.GroupCode));
            Assert.Equal(Now + 500, mission.FirstCheckTime);
            // Before any reply the light chain starts at its head, which holds the missions up to the group mission.
            Assert.Equal(10, mission.CurrentLightMission.GroupCode);
            Assert.Equal(new[] { 101, 102 }, mission.CurrentLightMission.containMissionCode);

            // The server names the chain's middle group: the one before is received, the one after not begun.
            MainSystem.CollectedMission = null;
            mission.SynchronizeProc(Reply(11, 111, 1, MissionState.Proceed));
            Assert.Equal(11, mission.CurrentLightMission.GroupCode);
            Assert.Equal(MissionState.Receive, mission.StepToMissionWrapper((int)MissionGroupType.LightMission, 0).CurrentGroupState);
            Assert.Equal(MissionState.None, mission.StepToMissionWrapper((int)MissionGroupType.LightMission, 2).CurrentMissionState);
            Assert.Equal(1, mission.GetMissionGroupStep(mission.CurrentLightMission));
            Assert.Null(MainSystem.CollectedMission);       // nothing saved yet: the first reply raises nothing
            Assert.Equal(0, MainSystem.alarm.GetNews(ALARM_CATEGORY.Mission, ALARM_DIVISION.Mission_Light));

            // Later in the run: progress past the alert share raises a message.
            mission.SynchronizeProc(Reply(11, 111, 3, MissionState.Proceed));
            Assert.Equal(111, MainSystem.CollectedMission.code);
            Assert.Equal(1, MainSystem.CollectedMission.prevProgress);

            // The next run: the first reply is compared with the progress saved on the device.
            LoadRun();
            MainSystem.CollectedMission = null;
            MainSystem.mission.SynchronizeProc(Reply(11, 111, 3, MissionState.Proceed));
            Assert.Null(MainSystem.CollectedMission);       // as saved: not moved
            Assert.True(MainSystem.mission.CompareToSaveData(111, 4, 4));
            Assert.False(MainSystem.mission.CompareToSaveData(555, 4, 4));   // nothing saved for it

            LoadRun();
            MainSystem.CollectedMission = null;
            MainSystem.mission.SynchronizeProc(Reply(11, 111, 4, MissionState.Complete));
            Assert.True(MainSystem.CollectedMission.isComplete);   // moved while away: shown
            // The mission badge counts the completed light mission.
            Assert.Equal(1, MainSystem.alarm.GetNews(ALARM_CATEGORY.Mission, ALARM_DIVISION.Mission_Light));
        }
        finally {
            global::Player.Program.Stop();
            MainSystem.CollectedMission = null;
            TimerManager.lastServerTime = serverTime;
            SettingList.SetValue(null, setting);
            try { Directory.Delete(persistent, true); } catch (IOException) { }
        }
    }
}
}
