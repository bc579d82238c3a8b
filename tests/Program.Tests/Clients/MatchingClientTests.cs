using System;
using System.Collections.Generic;
using Nettention.Proud;
using Xunit;

namespace Program.Tests.Clients {
// The game's MatchingClient (MatchingServerC2S.Proxy out, MatchingServerS2C.Stub in) against a matching server
// written here on the stand-in NetServer.
[Collection("Game")]
public class MatchingClientTests : IClassFixture<StartedGame>, IDisposable {
    // MatchingServerC2S and MatchingServerS2C ids.
    const int MatchingRequest = 7001, Ping = 7005, LoginResult = 6001, ConnectToServer = 6002, CloseReason = 6008;

    readonly GameRun game = new GameRun();
    readonly MatchingClient client = MainSystem.matchClient;
    readonly List<string> events = new List<string>();

    public void Dispose() { game.Dispose(); }

    // As the Match scene does (Match.Start): a fresh client, its handlers, then the server picked from the
    // matching server list.
    void Connect(int port) {
        client.Init();
        client.onConnect += c => events.Add("connect:" + client.state);
        client.onLeaveServer += (c, e) => events.Add("leave:" + e.errorType + ":" + client.state);
        client.onLoginResult += c => events.Add("login:" + client.state);
        client.onConnectToServer += (c, ip, port2, uuid) => events.Add("room:" + ip + ":" + port2 + ":" + uuid);
        client.Connect("127.0.0.1", port);
    }

    [Fact]
    public void AMatchingRequestArrivesIntactAndTheMatchAnswerReachesTheGame() {
        game.Login(4242, "hash-1", "ts-1");
        MainSystem.level.SetMode(BattleEnum.On_1vs1);
        // The game's protocol version (TCPClient_.protocol_version): another one would be refused.
        game.Server.ProtocolVersion = new System.Guid("a9b4aee3-e1ee-43f4-9470-db35eb34689b");
        game.OnRmi((remote, id, msg) => {
            if (id != MatchingRequest) return null;
            PktMatchingRequest r;
            Assert.True(grmar.Read(msg, out r));
            var login = GameRun.Rmi(LoginResult);
            grmar.Write(login, eErrorCode.ErrorCode_Ok);
            grmar.Write(login, new Dictionary<int, int> { { 1, 30 } });
            Marshaler.Write(login, 1700000000L);
            game.Server.Send(remote, login);
            var room = GameRun.Rmi(ConnectToServer);
            Marshaler.Write(room, "127.0.0.1");
            Marshaler.Write(room, 5555);
            Marshaler.Write(room, 12u);
            Marshaler.Write(room, 34UL);
            Marshaler.Write(room, "uuid-1");
            game.Server.Send(remote, room);
            return string.Join(",", r.usn, r.hash, r.time_stamp, r.current_version, (int)r.mode, r.deck_id, r.battle_key, r.is_free_matching);
        });

        Connect(game.Server.Port);
        game.Until(() => events.Count > 0);
        Assert.Equal(new[] { "connect:Connected" }, events);
        Assert.True(client.SendLogin());
        game.Until(() => events.Count >= 3);

        // The join started the game's ping (MatchingServerC2S.Ping) on the system coroutine.
        game.Until(() => game.Saw(Ping.ToString()));
        game.Until(() => game.Saw(MatchingRequest + ":4242,hash-1,ts-1,12," + (int)BattleEnum.On_1vs1 + ",3,0,False"));
        Assert.Equal(new[] { "connect:Connected", "login:Login", "room:127.0.0.1:5555:uuid-1" }, events);
        Assert.Equal(30, client.waitingTimes[1]);
        Assert.Equal(1700000000L, TimerManager.lastServerTime);

        // Once the match is made the server lets the client go: that is no leave.
        game.Server.Disconnect(game.Server.GetClientHostIDs()[0]);
        game.Until(() => client.state != TCPClientConnectState.Login);
        Assert.Equal(TCPClientConnectState.Disconnected, client.state);
        Assert.Equal(3, events.Count);
        lock (game.Exceptions) Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void ALoginTheServerCannotReconnectEndsInDontLoginAndDropsTheReconnect() {
        game.Login(4242, "hash-1", "ts-1");
        MainSystem.reconnect = new GameSettingInfo { ip = "127.0.0.1", port = 1 };
        MainSystem.isCurrentProcessReconnect = true;
        game.OnRmi((remote, id, msg) => {
            if (id != MatchingRequest) return null;
            var login = GameRun.Rmi(LoginResult);
            grmar.Write(login, eErrorCode.ErrorCode_Login_CannotReconnect);
            grmar.Write(login, new Dictionary<int, int>());
            Marshaler.Write(login, 0L);
            game.Server.Send(remote, login);
            return null;
        });
        Connect(game.Server.Port);
        game.Until(() => events.Count > 0);
        Assert.True(client.SendLogin());
        game.Until(() => events.Count > 1);
        Assert.Equal("login:DontLogin", events[1]);
        Assert.Null(client.waitingTimes);
        Assert.Null(MainSystem.reconnect);
        Assert.False(MainSystem.isCurrentProcessReconnect);
    }

    [Fact]
    public void ARefusedConnectionRaisesConnectWithDontConnectAndReleasesTheClient() {
        Connect(GameRun.ClosedPort());
        game.Until(() => events.Count > 0);
        Assert.Equal(new[] { "connect:DontConnect" }, events);
        game.Step(1);
        Assert.False(client.IsValid);
    }

    [Fact]
    public void AServerGoneIsALeaveWithTheReasonItSentElseUnknown() {
        Connect(game.Server.Port);
        game.Until(() => events.Count > 0);
        HostID remote = game.Server.GetClientHostIDs()[0];
        var reason = GameRun.Rmi(CloseReason);
        grmar.Write(reason, eErrorCode.ErrorCode_CheckServer);
        game.Server.Send(remote, reason);
        game.Until(() => client.CloseReason == eErrorCode.ErrorCode_CheckServer);
        game.Server.Disconnect(remote);
        game.Until(() => events.Count > 1);
        Assert.Equal("leave:ErrorType_DisconnectFromRemote:LeftServer", events[1]);
        Assert.Equal(eErrorCode.ErrorCode_CheckServer, client.CloseReason);
        Assert.False(client.HasServerInfo);
        // Left, the client is released.
        Assert.False(client.IsValid);

        // Without a reason from the server it is unknown.
        events.Clear();
        Connect(game.Server.Port);
        game.Until(() => events.Count > 0);
        game.Server.Disconnect(game.Server.GetClientHostIDs()[0]);
        game.Until(() => events.Count > 1);
        Assert.Equal(eErrorCode.ErrorCode_Disconnect_Unknown, client.CloseReason);
    }
}
}
