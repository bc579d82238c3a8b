using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BestHTTP;
using DraveLio;
using Xunit;

namespace Program.Tests.Sdk {
// The game's web requests: WWWHelper -> WWWRequest -> BestHTTP, posted to WWWHelper.url, the server data's web_server
// (as Title sets it), on the started game; and the store purchase that such a request opens.
[Collection("Game")]
public class WebTests : IDisposable {
    readonly string persistent = Path.Combine(Path.GetTempPath(), "sdk-web-" + Guid.NewGuid().ToString("N"));

    public WebTests() {
        Assert.True(global::Player.Program.Start(new[] { "-persistentDataPath", persistent }));
        WWWHelper.url = MainSystem.server.web_server;
        Assert.True(LocalServer.Until(() => MainSystem.ui.main != null));
    }

    public void Dispose() {
        WWWHelper.Abort();
        global::Player.Program.Stop();
        try { Directory.Delete(persistent, true); } catch (Exception) { }
    }

    static T Ask<T>(Func<Func<T, bool>, WWWRequest> request) where T : class {
        T answer = null;
        WWWRequest r = request(a => { answer = a; return true; });
        Assert.True(LocalServer.Until(() => r.IsDone, 8));
        return answer;
    }

    [Fact]
    public void ARequestPostsItsQueryToTheWebServerAndReadsTheAnswer() {
        // The server's code for a player it does not know, which Title takes for a new player.
        using var server = new LocalServer(r => r.Path == "/SW/identifypid" ? (200, "{\"code\":100023,\"nick\":\"Rey\"}") : (404, ""));

        WWWResponse.IdentifyPID answer = Ask<WWWResponse.IdentifyPID>(cb => WWWHelper.IdentifyPID("p 1&2", cb));

        Assert.Equal((false, true, "Rey"), (WWWError.IsSuccess(answer), WWWError.IsError(answer, WWWError.UnregisteredPID), answer.nick));
        LocalServer.Request request = server.At("/SW/identifypid").Single();
        Assert.Equal("POST", request.Method);
        Assert.StartsWith("?pid=p+1%262&t=", request.Query);
    }

    [Fact]
    public void AFailedRequestAnswersWithTheErrorOfItsKind() {
        (int, string)? answer = null;
        // Only the request's own path is answered so; the game's other requests (its SDK's) are not held.
        using var server = new LocalServer(r => r.Path == "/SW/identifypid" ? answer : (404, ""));
        TimeSpan timeout = HTTPManager.RequestTimeout;
        try {
            answer = (500, "");
            Assert.Equal(WWWError.Make(2, 90500), Ask<WWWResponse.IdentifyPID>(cb => WWWHelper.IdentifyPID("p", cb)).resultCode);
            answer = (200, "<html>");
            Assert.Equal(WWWError.Make(2, 9040), Ask<WWWResponse.IdentifyPID>(cb => WWWHelper.IdentifyPID("p", cb)).resultCode);
            // The server not answering within the request timeout the server data sets.
            answer = null;
            HTTPManager.RequestTimeout = TimeSpan.FromSeconds(1);
            Assert.Equal(WWWError.Make(2, 9010 + (int)HTTPRequestStates.TimedOut), Ask<WWWResponse.IdentifyPID>(cb => WWWHelper.IdentifyPID("p", cb)).resultCode);
        }
        finally { HTTPManager.RequestTimeout = timeout; }
    }

    // A rune dungeon battle started from its deck screen (RuneDungeonDeckEdit.OnClick_BattleStart), or cleared with a
    // clear ticket (RuneDungeonUseClearticketPopup.RequestUseClearTicket): a play within the day's free plays sends no
    // cash, however the price of an extra play is set.
    [Fact]
    public void ARuneDungeonPlayWithinTheFreePlaysSendsNoCash() {
        using var server = new LocalServer(r => r.Path == "/SW/gamestartforpve" || r.Path == "/SW/dungeonclearpass" ? null : (404, ""));
        MainSystem.server.encreq_yn = false;
        var bridge = typeof(GameBridge);
        const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;
        string[] tables = { "settingList", "runeDungeonListDic", "runeDungeonStageList", "commonItemDic" };
        object[] saved = tables.Select(t => bridge.GetField(t, Static).GetValue(null)).ToArray();
        CSV.Read("DUNGEON_PLAY_AMOUNT,DUNGEON_PLAY_ADD_BASE,DUNGEON_PLAY_ADD\n5,100,10", out SettingProperty[] setting);
        CSV.Read("DUNGEON_ID,DUNGEON_ERA\n7,3", out RuneDungeonData.List[] dungeons);
        CSV.Read("DUNGEON_ID,DUNGEON_STAGE_ID\n7,701", out RuneDungeonData.Stage[] stages);
        var dungeonList = new ListMap<int, RuneDungeonData.List>();
        dungeonList[7] = dungeons[0];
        object[] loaded = { setting, dungeonList, stages, new ListMap<int, CommonItemProperty>() };
        for (int i = 0; i < tables.Length; i++) bridge.GetField(tables[i], Static).SetValue(null, loaded[i]);
        int runeMax = InventorySystem.RuneMaxCount;
        InventorySystem.RuneMaxCount = 10;
        RuneDungeon dungeon = MainSystem.user.runeDungeon;
        var screen = new UnityEngine.GameObject("deck edit");
        screen.SetActive(false);
        try {
            // The day's third play of five, whose price as an extra play would be 100 + (2 - 5) * 10 = 70; then the
            // seventh, one of two bought, at 100 + (6 - 5) * 10.
            foreach (var (played, cash) in new[] { (2, 0), (6, 110) }) {
                MainSystem.user.runeDungeon = new RuneDungeon { dungeonId = 7, playInfo = new RuneDungeon.PlayInfo { play_count = played, use_cash_count = 2 } };
                int sent = server.At("/SW/gamestartforpve").Length;
                screen.AddComponent<RuneDungeonDeckEdit>().OnClick_BattleStart();
                Assert.True(LocalServer.Until(() => server.At("/SW/gamestartforpve").Length > sent, 8));
                Assert.Contains("use_cash_amount=" + cash + "&", server.At("/SW/gamestartforpve").Last().Query);
                WWWHelper.Abort();
                sent = server.At("/SW/dungeonclearpass").Length;
                screen.AddComponent<RuneDungeonUseClearticketPopup>().RequestUseClearTicket(7);
                Assert.True(LocalServer.Until(() => server.At("/SW/dungeonclearpass").Length > sent, 8));
                Assert.Contains("use_cash_amount=" + cash + "&", server.At("/SW/dungeonclearpass").Last().Query);
                WWWHelper.Abort();
            }
        }
        finally {
            for (int i = 0; i < tables.Length; i++) bridge.GetField(tables[i], Static).SetValue(null, saved[i]);
            InventorySystem.RuneMaxCount = runeMax;
            MainSystem.user.runeDungeon = dungeon;
            MainSystem.level.SetMode(BattleEnum.Off_None);
            UnityEngine.Object.DestroyImmediate(screen);
        }
    }

    [Fact]
    public void APurchaseTheServerStartedIsAnsweredUnpaidByTheStoreAndNeverVerified() {
        using var server = new LocalServer(r => r.Path == "/SW/billingstart"
            ? (200, "{\"code\":0,\"resCode\":0,\"transactionId\":\"T1\",\"productId\":\"sku.gems\",\"amount\":1}")
            : r.Path == "/SW/billingverify" ? (200, "{\"code\":0}") : (404, ""));
        // A server that takes plain requests.
        MainSystem.server.encreq_yn = false;
        IAPShop shop = MainSystem.IAP;
        shop.CreateIAP();
        Assert.True(LocalServer.Until(() => shop.IsEnable));
        bool granted = false;

        shop.BillingStart(new LocalProductData(101, new WWWResponse.Shop.Resource_ShopGoods { google_id = "sku.gems" }), r => granted = true);
        // The server's start holds the player's input while the store is asked; the store's answer releases it.
        Assert.True(LocalServer.Until(() => server.At("/SW/billingstart").Length > 0 && !BackButtonScope.Use, 8));
        Assert.True(LocalServer.Until(() => BackButtonScope.Use));
        LocalServer.Until(() => false, 0.1);

        Assert.False(WWWHelper.IsRequesting);
        Assert.Single(server.At("/SW/billingstart"));
        Assert.Empty(server.At("/SW/billingverify"));
        Assert.False(granted);
        Assert.Equal(0, DraveLioDK.GetInt("NotApplyCount"));
    }
}
}
