using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static UnitStateUpdator_V1;

namespace Program.Tests.Battle {
// The game side of the update callback: UnitManager hands each update to the updator of the battle's data
// version, and each version passes the kinds it does not know down to the one before it.
[Collection("Game")]
public class UnitStateTests {
    [Fact]
    public void EveryUpdatorVersionPassesAnUpdateDownToTheVersionThatKnowsIt() {
        var scene = new GameObject("SingleModeGame", typeof(SingleModeGame));
        var map = new GameObject("Map", typeof(Map));
        var light = new PlayerData { team = TeamType.Light, slotIndex = 1 };
        var dark = new PlayerData { team = TeamType.Dark, slotIndex = 1 };
        UnitManager.PlayerDatas.Add(light);
        UnitManager.PlayerDatas.Add(dark);
        MainSystem.level.map = map.GetComponent<Map>();
        try {
            // Team kill and death points came with version 4.
            foreach (int version in new[] { 4, 5, 6, 7, 8, 9, 10, 11, 20, 21, 22, 23 }) {
                UnitManager.SetUnitStateUpdator(version);
                Update((int)TeamType.Light, 1, version, 2);
                Assert.Equal((version, 2), (light.score.KillCount, light.score.DeathCount));
            }
            Assert.Equal((0, 0), (dark.score.KillCount, dark.score.DeathCount));

            // Once the battle is over the scene takes no more updates.
            scene.GetComponent<SingleModeGame>().isGameOver = true;
            UnitManager.SetUnitStateUpdator(4);
            Update((int)TeamType.Light, 1, 50, 50);
            Assert.Equal((23, 2), (light.score.KillCount, light.score.DeathCount));
        } finally {
            MainSystem.level.map = null;
            UnitManager.PlayerDatas.Remove(light);
            UnitManager.PlayerDatas.Remove(dark);
            UnityEngine.Object.DestroyImmediate(scene);
            UnityEngine.Object.DestroyImmediate(map);
        }
    }

    // A reconnect's resync for the player's own entity can come while the player's leader is not on the map.
    [Fact]
    public void AReconnectResyncForAPlayerWithNoLeaderOnTheMapEndsWithoutError() {
        var scene = new GameObject("SingleModeGame", typeof(SingleModeGame), typeof(SelectCardSystem));
        var map = new GameObject("Map", typeof(Map));
        typeof(SingleModeGame).GetField("selectCardSystem", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(scene.GetComponent<SingleModeGame>(), scene.GetComponent<SelectCardSystem>());
        MainSystem.level.map = map.GetComponent<Map>();
        int player = UnitManager.playerEntityID;
        UnitManager.InitPlayerEntityID(7);
        MainSystem.isCurrentProcessReconnect = true;
        try {
            UnitManager.SetUnitStateUpdator(UnitStateUpdatorImpl.VERSION_CURRENT);
            byte[] data = new byte[28];
            Assert.Null(Record.Exception(() => UnitManager.ListenUpdateEntityImpl(0, 7, (int)EntityUpdateStateType.Update_ReconnectGameInfo_2U_3F, data, data.Length, true)));
        } finally {
            MainSystem.isCurrentProcessReconnect = false;
            UnitManager.InitPlayerEntityID(player);
            MainSystem.level.map = null;
            UnityEngine.Object.DestroyImmediate(scene);
            UnityEngine.Object.DestroyImmediate(map);
        }
    }

    // A card cost reduction can come for an entity that is no player's unit: it changes no player and ends without error.
    [Fact]
    public void ACostReductionForAnEntityOfNoPlayerEndsWithoutError() {
        var scene = new GameObject("SingleModeGame", typeof(SingleModeGame));
        var map = new GameObject("Map", typeof(Map));
        MainSystem.level.map = map.GetComponent<Map>();
        try {
            byte[] data = new[] { 1001, 2 }.SelectMany(BitConverter.GetBytes).ToArray();
            // Versions 11 and 20 read the reduction list without the leading flag that version 21 brought.
            foreach (int version in new[] { 11, 20 }) {
                UnitManager.SetUnitStateUpdator(version);
                Assert.Null(Record.Exception(() => UnitManager.ListenUpdateEntityImpl(0, 99, (int)EntityUpdateStateType.Update_ReduceCostInfo, data, data.Length, true)));
            }
        } finally {
            MainSystem.level.map = null;
            UnityEngine.Object.DestroyImmediate(scene);
            UnityEngine.Object.DestroyImmediate(map);
        }
    }

    // While the scene cannot apply the game room's events, PacketBuffer keeps them as PVPClient writes them and plays
    // them back to UnitManager with their original spacing, also when more arrive during the playback.
    [Fact]
    public void PacketBufferPlaysHeldUpdatesBackWithTheirSpacing() {
        // Room updates reach the updators in a connected game or a replay; the replay scene stands here without its
        // serialized parts.
        var scene = new GameObject("Replay", typeof(Replay));
        var map = new GameObject("Map", typeof(Map));
        var light = new PlayerData { team = TeamType.Light, slotIndex = 0 };
        UnitManager.PlayerDatas.Add(light);
        MainSystem.level.map = map.GetComponent<Map>();
        try {
            UnitManager.SetUnitStateUpdator(UnitStateUpdatorImpl.VERSION_CURRENT);
            PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferOpen;
            Hold(10f, 5, 2);
            Hold(10.5f, 7, 3);
            Assert.Equal(0, light.score.KillCount);

            PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferProcessing;
            PacketBuffer.UpdateConsume(0.1f);
            Assert.Equal((5, 1), (light.score.KillCount, PacketBuffer.PacketCount));
            Hold(11f, 9, 4);
            PacketBuffer.UpdateConsume(0.25f);
            Assert.Equal((5, 2), (light.score.KillCount, PacketBuffer.PacketCount));
            PacketBuffer.UpdateConsume(0.25f);
            Assert.Equal((7, 1), (light.score.KillCount, PacketBuffer.PacketCount));
            PacketBuffer.UpdateConsume(0.5f);
            Assert.Equal((9, 4, 0), (light.score.KillCount, light.score.DeathCount, PacketBuffer.PacketCount));
        } finally {
            PacketBuffer.StreamClear();
            PacketBuffer.CloseBuffer();
            MainSystem.level.map = null;
            UnitManager.PlayerDatas.Remove(light);
            UnityEngine.Object.DestroyImmediate(scene);
            UnityEngine.Object.DestroyImmediate(map);
        }
    }

    // An update record as PVPClient.OnAiUpdateEntity writes it: arrival time, kind 1, entity, state, payload.
    static void Hold(float time, int kills, int deaths) {
        byte[] data = new[] { (int)TeamType.Light, 0, kills, deaths }.SelectMany(BitConverter.GetBytes).ToArray();
        PacketBuffer.Add(time);
        PacketBuffer.Add(1);
        PacketBuffer.Add(1);
        PacketBuffer.Add((int)EntityUpdateStateType.Update_KillDeathPoint_4U);
        PacketBuffer.Add(new Nettention.Proud.ByteArray(data, data.Length));
        PacketBuffer.PacketCount++;
    }

    static void Update(params int[] values) {
        byte[] data = values.SelectMany(BitConverter.GetBytes).ToArray();
        UnitManager.ListenUpdateEntityImpl(0, 1, (int)EntityUpdateStateType.Update_KillDeathPoint_4U, data, data.Length, true);
    }
}
}
