using System;
using System.Collections.Generic;
using Nettention.Proud;
using Program.Tests.Sdk;
using UnityEngine;
using Xunit;

namespace Program.Tests.Clients {
// The game's MatchingClient (MatchingServerC2S.Proxy out, MatchingServerS2C.Stub in) against a matching server
// written here on the stand-in NetServer.
[Collection("Game")]
public class MatchingClientTests : IClassFixture<StartedGame>, IDisposable {
    // MatchingServerC2S and MatchingServerS2C ids.
    const int MatchingRequest = 7001, Ping = 7005, CheckServer = 7008, LoginResult = 6001, ConnectToServer = 6002,
        CloseReason = 6008, CheckServerResult = 6009;

    readonly GameRun game = new GameRun();
    readonly MatchingClient client = MainSystem.matchClient;
    readonly List<string> events = new List<string>();

    public void Dispose() { game.Dispose(); }

    // As the Match scene does (Match.Start): a fresh client, its handlers, then the server known, or with none
    // (port 0) the one picked from the web server's matching server list.
    void Connect(int port) {
        client.Init();
        client.onConnect += c => events.Add("connect:" + client.state);
        client.onLeaveServer += (c, e) => events.Add("leave:" + e.errorType + ":" + client.state);
        client.onLoginResult += c => events.Add("login:" + client.state);
        client.onConnectToServer += (c, ip, port2, uuid) => events.Add("room:" + ip + ":" + port2 + ":" + uuid);
        if (port == 0) client.ConnectWithList(); else client.Connect("127.0.0.1", port);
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

    // The Match scene's root (not written): ConnectWithList runs its probes as the current scene's coroutine.
    sealed class MatchRoot : SceneUIRoot { }

    // A matching server answering a probe's CheckServer with its load (of 100) and ping, then closing with
    // ErrorCode_CheckServer, and a login with success.
    static Func<HostID, int, Message, string> Answering(GameRun run, int users, double pingSec) => (remote, id, msg) => {
        var answer = GameRun.Rmi(id == CheckServer ? CheckServerResult : LoginResult);
        if (id == CheckServer) {
            Assert.True(Marshaler.Read(msg, out int key));
            Marshaler.Write(answer, users);
            Marshaler.Write(answer, 100);
            Marshaler.Write(answer, pingSec);
            Marshaler.Write(answer, pingSec);
            Marshaler.Write(answer, key);
            run.Server.Send(remote, answer);
            var reason = GameRun.Rmi(CloseReason);
            grmar.Write(reason, eErrorCode.ErrorCode_CheckServer);
            run.Server.Send(remote, reason);
            run.Server.Disconnect(remote);
            return key.ToString();
        }
        if (id != MatchingRequest) return null;
        grmar.Write(answer, eErrorCode.ErrorCode_Ok);
        grmar.Write(answer, new Dictionary<int, int>());
        Marshaler.Write(answer, 0L);
        run.Server.Send(remote, answer);
        return null;
    };

    // Lobby.StartBattle -> Match -> ConnectWithList with the server data's match_feature on: each server of the
    // list is probed (the Match scene's coroutine), and of those not overloaded the lowest ping is connected to.
    [Fact]
    public void TheListedServersAreProbedAndTheClientLogsInToTheLowestPing() {
        Assert.True(MainSystem.server.match_feature.yn);
        game.Login(4242, "hash-1", "ts-1");
        using var other = new GameRun();
        game.OnRmi(Answering(game, 10, 0.09));
        other.OnRmi(Answering(other, 60, 0.03));
        // The web server as Title sets it, one that takes plain requests.
        WWWHelper.url = MainSystem.server.web_server;
        MainSystem.server.encreq_yn = false;
        string list = "{\"code\":0,\"matching_server_list\":[" + string.Join(",", Array.ConvertAll(new[] { game, other },
            r => "{\"ip\":\"127.0.0.1\",\"port\":" + r.Server.Port + ",\"user_cnt\":1,\"region\":\"kr\"}")) + "]}";
        using var web = new LocalServer(r => r.Path == "/SW/matchingserverlist" ? (200, list) : (404, ""));
        var scene = new GameObject("match").AddComponent<MatchRoot>();
        Main main = MainSystem.ui.main;
        try {
            Connect(0);
            game.Until(() => events.Count > 0);
            Assert.Equal(new[] { "connect:Connected" }, events);
            Assert.True(game.Saw(CheckServer + ":1") && other.Saw(CheckServer + ":2"));
            Assert.Equal(other.Server.Port, client.server_port);
            Assert.True(client.SendLogin());
            game.Until(() => events.Count > 1);
            Assert.Equal("login:Login", events[1]);
            Assert.True(other.Saw(MatchingRequest.ToString()) && !game.Saw(MatchingRequest.ToString()));
        }
        finally {
            // As in UITests: the root's OnDestroy wants the main UI's mission toast, which the player does not make.
            MainSystem.ui.main = null;
            UnityEngine.Object.DestroyImmediate(scene.gameObject);
            MainSystem.ui.main = main;
        }
    }
}
}
