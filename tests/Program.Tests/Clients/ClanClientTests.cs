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

    /// <summary>
    /// A new GameRun per test, so each test gets its own server and record of RMIs, and Dispose
    /// disconnects the clients and resets the clan flags after each one.
    /// </summary>
    readonly GameRun game = new GameRun();
    /// <summary>
    /// The game's single clan client, shared by every test, which is why Dispose must leave it
    /// disconnected.
    /// </summary>
    readonly ClanClient client = MainSystem.clanClient;

    public void Dispose() { game.Dispose(); }

    // The clan server's handshake: SyncConnection is answered, then the login with result.
    void Serve(eErrorCode loginResult) {
        // Fields are read in the order the client writes them; a failed read fails the test from
        // inside the server's handler.
        game.OnRmi((remote, id, msg) => {
            if (id == SyncConnectionC2S) {
                string hash, timestamp;
                long usn, clanId;
                Assert.True(Marshaler.Read(msg, out hash));
                Assert.True(Marshaler.Read(msg, out usn));
                Assert.True(Marshaler.Read(msg, out timestamp));
                Assert.True(Marshaler.Read(msg, out clanId));
                // The sync is answered before the client logs in.
                var sync = GameRun.Rmi(SyncConnection);
                Marshaler.Write(sync, 1);
                game.Server.Send(remote, sync);
                // The returned text is what Received records after "id:", so tests can match the
                // exact fields the client sent.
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
                // The result is the test's choice, so one handler serves both the accepted and the
                // refused login.
                grmar.Write(login, loginResult);
                game.Server.Send(remote, login);
                return string.Join(",", hash, usn, nick, timestamp, clanNo, grade);
            }
            // Any other RMI is recorded by its id alone.
            return null;
        });
    }

    [Fact]
    public void TheClientSyncsLogsInAndAChatMessageReachesTheClanHistory() {
        // The sync and login carry ClanChatHash "clan-hash" and ClanTimestamp 77, which
        // GameRun.Login sets, not the hash "hash-3" and timestamp "ts-3" passed here.
        game.Login(6161, "hash-3", "ts-3", clanNo: 88, clanPort: game.Server.Port);
        Serve(eErrorCode.ErrorCode_Ok);
        client.ConnectProc();
        game.Until(() => client.state == TCPClientConnectState.Login);
        game.Until(() => game.Saw(SyncConnectionC2S + ":clan-hash,6161,77,88"));
        game.Until(() => game.Saw(LoginToClanServer + ":clan-hash,6161,Ann,77,88,1"));

        // Sent to the first connected host, the only client in this test.
        var chat = GameRun.Rmi(Chat);
        grmar.Write(chat, new PktChatInfo { timestamp = 1700000001, chatType = eChatType.NORMAL, usn = 7, clanMemberGrade = 2, nick = "Bob", chatMsg = "hello%20clan", leaderCardId = 3 });
        game.Server.Send(game.Server.GetClientHostIDs()[0], chat);
        game.Until(() => MainSystem.user.clanData.chatHistory.Count > 0);
        ClanUI.ClanChatInfo got = MainSystem.user.clanData.chatHistory[0];
        Assert.Equal(7, got.usn);
        Assert.Equal("Bob", got.nickName);
        // The client decodes the escaped message: "hello%20clan" is stored as "hello clan".
        Assert.Equal("hello clan", got.message);
        lock (game.Exceptions) Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void ARefusedLoginClosesTheConnectionWithDontLogin() {
        game.Login(6161, "hash-3", "ts-3", clanNo: 88, clanPort: game.Server.Port);
        // A login refused with CannotReconnect ends in DontLogin and the server loses the
        // connection.
        Serve(eErrorCode.ErrorCode_Login_CannotReconnect);
        client.ConnectProc();
        game.Until(() => client.state == TCPClientConnectState.DontLogin);
        Assert.False(client.IsConnecting);
        game.Until(() => game.Server.GetClientHostIDs().Length == 0);
    }

    [Fact]
    public void ARefusedConnectionEndsInDontConnect() {
        // The port is bound and released at once, so the connection is refused rather than left
        // pending.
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
        // The server drops the client without any close reason the client could read.
        game.Server.Disconnect(game.Server.GetClientHostIDs()[0]);
        game.Until(() => client.state != TCPClientConnectState.Login);
        Assert.Equal(TCPClientConnectState.LeftServer, client.state);
        Assert.Equal(eErrorCode.ErrorCode_Disconnect_Unknown, client.CloseReason);
    }

    // The clan list's window (ClanListPage: Clear, AddToHead for a search, AddToTail scrolling down, AddToHead
    // scrolling up) keeps loadCount pages: a fourth page drops the first, and the first comes back at the head.
    [Fact]
    public void TheClanListWindowKeepsThreePagesInOrderScrollingDownAndBackUp() {
        var buffer = new ClanUI.ClanListBuffer();
        buffer.init(3, 2);
        buffer.Clear();
        buffer.AddToHead(Page(1), 1);
        buffer.AddToTail(Page(2), 2);
        buffer.AddToTail(Page(3), 3);
        // Page(p) yields clans p*10+1 and p*10+2, so after pages 1 to 4 only pages 2 to 4 remain:
        // 21 through 42.
        Assert.True(buffer.AddToTail(Page(4), 4));
        Assert.Equal((2, 4), (buffer.StartPage, buffer.EndPage));
        Assert.Equal(new long[] { 21, 22, 31, 32, 41, 42 }, Codes(buffer));

        // Bringing page 1 back at the head drops page 4 from the tail, leaving pages 1 to 3.
        Assert.True(buffer.AddToHead(Page(1), 1));
        Assert.Equal((1, 3), (buffer.StartPage, buffer.EndPage));
        Assert.Equal(new long[] { 11, 12, 21, 22, 31, 32 }, Codes(buffer));
    }

    static WWWResponse.ClanList.ClanInfo[] Page(int page) {
        var clans = new WWWResponse.ClanList.ClanInfo[2];
        for (int i = 0; i < clans.Length; i++)
            clans[i] = new WWWResponse.ClanList.ClanInfo { clan_no = page * 10 + i + 1, clan_name = "", nick = "", country_code = "", emblem = "", notice = "" };
        return clans;
    }

    static long[] Codes(ClanUI.ClanListBuffer buffer) {
        var codes = new long[buffer.Count];
        // Each entry's clanCode comes from the clan_no given in Page.
        for (int i = 0; i < codes.Length; i++) codes[i] = buffer.GetClanData(i).clanCode;
        return codes;
    }
}

// A clan battle's chat entry as UserData.AddClanBattle builds it from the server's packet: it takes the layout that
// its message type gives to entries read from chat (GetPrefabType), one on one for an arcade 1vs1 or free match.
[Collection("Game")]
public class ClanBattleChatTests {
    [Fact]
    public void ABattleEntryTakesTheLayoutOfItsMessageType() {
        foreach (eMatchMode mode in new[] { eMatchMode.Clan_1vs1, eMatchMode.Clan_2vs2, eMatchMode.Arcade_1vs1, eMatchMode.Arcade_2vs2, eMatchMode.Arcade_FreeMatch, eMatchMode.Clan_PvP }) {
            var chat = new ClanUI.ClanChatInfo(new PktClanMemberBattleInfo { mode = mode, battleKey = 5 });
            // The layout is compared against an entry of the same message type whose second
            // argument is 0.
            Assert.Equal(ClanUI.ClanChatInfo.GetPrefabType(chat.messageType, 0), chat.prefabType);
        }
    }
}
}
