using System;
using System.IO;
using System.Linq;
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
