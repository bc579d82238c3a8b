using System;
using Nettention.Proud;
using Xunit;

namespace Program.Tests.Clients {
// The game's ClanClient (ClanServerC2S.Proxy out, ClanServerS2C.Stub in) against a clan server written here
// on the stand-in NetServer; its address is the one the web login gave (server_info.clan).
[Collection("Game")]
public class ClanClientTests : IClassFixture<StartedGame>, IDisposable {
    // ClanServerC2S and ClanServerS2C ids.
    const int LoginToClanServer = 20001, SyncConnectionC2S = 20008;
    const int LoginResult = 21001, Chat = 21005, SyncConnection = 21020;

    readonly GameRun game = new GameRun();
    readonly ClanClient client = MainSystem.clanClient;

    public void Dispose() { game.Dispose(); }

    // The clan server's handshake: SyncConnection is answered, then the login with result.
    void Serve(eErrorCode loginResult) {
        game.OnRmi((remote, id, msg) => {
            if (id == SyncConnectionC2S) {
                string hash, timestamp;
                long usn, clanId;
                Assert.True(Marshaler.Read(msg, out hash));
                Assert.True(Marshaler.Read(msg, out usn));
                Assert.True(Marshaler.Read(msg, out timestamp));
                Assert.True(Marshaler.Read(msg, out clanId));
                var sync = GameRun.Rmi(SyncConnection);
                Marshaler.Write(sync, 1);
                game.Server.Send(remote, sync);
                return string.Join(",", hash, usn, timestamp, clanId);
            }
            if (id == LoginToClanServer) {
                string hash, nick, timestamp;
                long usn, clanNo;
                int grade;
                Assert.True(Marshaler.Read(msg, out hash));
                Assert.True(Marshaler.Read(msg, out usn));
                Assert.True(Marshaler.Read(msg, out nick));
                Assert.True(Marshaler.Read(msg, out timestamp));
                Assert.True(Marshaler.Read(msg, out clanNo));
                Assert.True(Marshaler.Read(msg, out grade));
                var login = GameRun.Rmi(LoginResult);
                grmar.Write(login, loginResult);
                game.Server.Send(remote, login);
                return string.Join(",", hash, usn, nick, timestamp, clanNo, grade);
            }
            return null;
        });
    }

    [Fact]
    public void TheClientSyncsLogsInAndAChatMessageReachesTheClanHistory() {
        game.Login(6161, "hash-3", "ts-3", clanNo: 88, clanPort: game.Server.Port);
        Serve(eErrorCode.ErrorCode_Ok);
        client.ConnectProc();
        game.Until(() => client.state == TCPClientConnectState.Login);
        game.Until(() => game.Saw(SyncConnectionC2S + ":clan-hash,6161,77,88"));
        game.Until(() => game.Saw(LoginToClanServer + ":clan-hash,6161,Ann,77,88,1"));

        var chat = GameRun.Rmi(Chat);
        grmar.Write(chat, new PktChatInfo { timestamp = 1700000001, chatType = eChatType.NORMAL, usn = 7, clanMemberGrade = 2, nick = "Bob", chatMsg = "hello%20clan", leaderCardId = 3 });
        game.Server.Send(game.Server.GetClientHostIDs()[0], chat);
        game.Until(() => MainSystem.user.clanData.chatHistory.Count > 0);
        ClanUI.ClanChatInfo got = MainSystem.user.clanData.chatHistory[0];
        Assert.Equal(7, got.usn);
        Assert.Equal("Bob", got.nickName);
        Assert.Equal("hello clan", got.message);
        lock (game.Exceptions) Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void ARefusedLoginClosesTheConnectionWithDontLogin() {
        game.Login(6161, "hash-3", "ts-3", clanNo: 88, clanPort: game.Server.Port);
        Serve(eErrorCode.ErrorCode_Login_CannotReconnect);
        client.ConnectProc();
        game.Until(() => client.state == TCPClientConnectState.DontLogin);
        Assert.False(client.IsConnecting);
        game.Until(() => game.Server.GetClientHostIDs().Length == 0);
    }

    [Fact]
    public void ARefusedConnectionEndsInDontConnect() {
        game.Login(6161, "hash-3", "ts-3", clanNo: 88, clanPort: GameRun.ClosedPort());
        client.ConnectProc();
        game.Until(() => client.state != TCPClientConnectState.TryConnecting);
        Assert.Equal(TCPClientConnectState.DontConnect, client.state);
    }

    [Fact]
    public void AServerGoneLeavesTheClientInLeftServerWithAnUnknownReason() {
        game.Login(6161, "hash-3", "ts-3", clanNo: 88, clanPort: game.Server.Port);
        Serve(eErrorCode.ErrorCode_Ok);
        client.ConnectProc();
        game.Until(() => client.state == TCPClientConnectState.Login);
        game.Server.Disconnect(game.Server.GetClientHostIDs()[0]);
        game.Until(() => client.state != TCPClientConnectState.Login);
        Assert.Equal(TCPClientConnectState.LeftServer, client.state);
        Assert.Equal(eErrorCode.ErrorCode_Disconnect_Unknown, client.CloseReason);
    }
}
}
