using System;
using System.Collections.Generic;
using Nettention.Proud;
using Xunit;

namespace Program.Tests.Clients {
// The game's PVPClient (GameRoomServerC2S.Proxy out, GameRoomServerS2C.Stub in) against a game room server
// written here on the stand-in NetServer.
[Collection("Game")]
public class PVPClientTests : IClassFixture<StartedGame>, IDisposable {
    // GameRoomServerC2S and GameRoomServerS2C ids.
    const int LoginByHash = 3001, LoginResult = 4001, JoinRoomResult = 4002, LoadLevel = 4011, CloseReason = 4025;

    /// <summary>
    /// xUnit builds a new instance for each fact, so each test gets its own server and exception
    /// hook.
    /// </summary>
    readonly GameRun game = new GameRun();
    /// <summary>
    /// The shared client from MainSystem, so each test's Connect adds its handlers to the same
    /// object after Init.
    /// </summary>
    readonly PVPClient client = MainSystem.pvpClient;
    readonly List<string> events = new List<string>();

    public void Dispose() {
        // Removes the player data the room join added, so later tests in the "Game" collection do
        // not find it.
        UnitManager.ClearPlayerData();
        game.Dispose();
    }

    // As the Match scene does with the address the matching server sent (Match._ConnectGameImpl).
    void Connect(int port) {
        client.Init();
        client.onConnect += c => events.Add("connect:" + client.state);
        client.onLeaveServer += (c, e) => events.Add("leave:" + e.errorType + ":" + client.state);
        // Logs the result and the state together, for example "login:ErrorCode_Ok:Login".
        client.onLoginResult += (c, r) => events.Add("login:" + r + ":" + client.state);
        client.onLoadLevel += (c, level, stage) => events.Add("level:" + level + ":" + stage);
        client.Connect("127.0.0.1", port);
    }

    [Fact]
    public void TheClientLogsInJoinsTheRoomAndGetsTheLevelToLoad() {
        game.Login(5151, "hash-2", "ts-2");
        MainSystem.level.SetMode(BattleEnum.On_1vs1);
        game.Server.ProtocolVersion = new System.Guid("a9b4aee3-e1ee-43f4-9470-db35eb34689b");
        game.OnRmi((remote, id, msg) => {
            // Only the login gets the scripted answer; other RMIs are noted by their id alone.
            if (id != LoginByHash) return null;
            string hash, nick, timestamp;
            long usn;
            int version, reconnect;
            // The reads must follow the client's write order: hash, usn, nick, timestamp, version,
            // reconnect. A mismatch fails the assertion.
            Assert.True(Marshaler.Read(msg, out hash));
            Assert.True(Marshaler.Read(msg, out usn));
            Assert.True(Marshaler.Read(msg, out nick));
            Assert.True(Marshaler.Read(msg, out timestamp));
            Assert.True(Marshaler.Read(msg, out version));
            Assert.True(Marshaler.Read(msg, out reconnect));
            var login = GameRun.Rmi(LoginResult);
            grmar.Write(login, eErrorCode.ErrorCode_Ok);
            game.Server.Send(remote, login);
            var join = GameRun.Rmi(JoinRoomResult);
            grmar.Write(join, eErrorCode.ErrorCode_Ok);
            // The owner and user entries carry the login's usn, so the player data looked up by
            // 5151 below gets team 2 and slot 1.
            grmar.Write(join, new PktRoomInfo { room_number = 12, owner_uid = usn, stage_id = 2, stage_lv = 7, room_data = new ByteArray() });
            grmar.Write(join, new List<PktRoomUserInfo> { new PktRoomUserInfo { uid = usn, nick = nick, team = 2, slot_id = 1, ladder_rank = 1500, account_level = 9 } });
            game.Server.Send(remote, join);
            var level = GameRun.Rmi(LoadLevel);
            Marshaler.Write(level, 7);
            Marshaler.Write(level, 2);
            game.Server.Send(remote, level);
            // The returned fields become the Received entry "3001:hash-2,5151,Ann,ts-2,12,0" that
            // the test waits for.
            return string.Join(",", hash, usn, nick, timestamp, version, reconnect);
        });

        Connect(game.Server.Port);
        game.Until(() => events.Count > 0);
        Assert.Equal(new[] { "connect:Connected" }, events);
        Assert.True(client.SendLogin());
        // Three events are expected: the connect, the login result and the level.
        game.Until(() => events.Count >= 3);

        game.Until(() => game.Saw(LoginByHash + ":hash-2,5151,Ann,ts-2,12,0"));
        Assert.Equal(new[] { "connect:Connected", "login:ErrorCode_Ok:Login", "level:7:2" }, events);
        PlayerData me = UnitManager.GetPlayerData(5151);
        Assert.Equal("Ann", me.nickname);
        Assert.Equal((TeamType)2, me.team);
        Assert.Equal(1, me.slotIndex);
        // Unit events from now on wait in the packet buffer until the level is loaded.
        Assert.Equal(PacketBuffer.PackBufferMode.PacketBufferOpen, PacketBuffer.Mode);
        lock (game.Exceptions) Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void ARefusedConnectionRaisesConnectWithDontConnectAndReleasesTheClient() {
        Connect(GameRun.ClosedPort());
        game.Until(() => events.Count > 0);
        Assert.Equal(new[] { "connect:DontConnect" }, events);
        // The release comes one frame after the event, so the frame is stepped before IsValid is
        // checked.
        game.Step(1);
        Assert.False(client.IsValid);
    }

    [Fact]
    public void AServerGoneIsALeaveWithTheReasonItSentElseUnknown() {
        Connect(game.Server.Port);
        game.Until(() => events.Count > 0);
        HostID remote = game.Server.GetClientHostIDs()[0];
        var reason = GameRun.Rmi(CloseReason);
        grmar.Write(reason, eErrorCode.ErrorCode_GameRoom_GameEnded);
        game.Server.Send(remote, reason);
        // Waiting until the reason has been applied before disconnecting makes sure the leave
        // happens after it.
        game.Until(() => client.CloseReason == eErrorCode.ErrorCode_GameRoom_GameEnded);
        game.Server.Disconnect(remote);
        game.Until(() => events.Count > 1);
        Assert.Equal("leave:ErrorType_DisconnectFromRemote:LeftServer", events[1]);
        Assert.Equal(eErrorCode.ErrorCode_GameRoom_GameEnded, client.CloseReason);
        game.Step(1);
        Assert.False(client.IsValid);

        // A second connection that gets no close reason from the server.
        events.Clear();
        Connect(game.Server.Port);
        game.Until(() => events.Count > 0);
        game.Server.Disconnect(game.Server.GetClientHostIDs()[0]);
        game.Until(() => events.Count > 1);
        Assert.Equal(eErrorCode.ErrorCode_Disconnect_Unknown, client.CloseReason);
    }
}
}
