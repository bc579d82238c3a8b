using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DraveLio;
using SWFA.Port;
using Xunit;

namespace Program.Tests.Sdk {
// Sign-in through the game's SDK facade: DraveLioDK -> Session -> SessionManaged, which asks the game's server
// for the SDK constants (PortConfig.Gmc2Url) and signs the device in at the constants' authUrl.
[Collection("Game")]
public class SessionTests : IDisposable {
    internal const string Gmc2 = "/v2/commonCs/getKey";
    readonly string persistent = LocalServer.UseFolders();

    public void Dispose() {
        DraveLioDK.ClearEvent();
        try { Directory.Delete(persistent, true); } catch (Exception) { }
    }

    // The constants answer: every address the SDK requires, each a path on this server.
    internal static string Constants(string b) =>
        "{\"resCode\":0,\"geoLocation\":\"KR\",\"result\":[" + string.Join(",", new[] { "attributionUrl", "applicationSignUrl", "authUrl",
            "consultUrl", "couponUrl", "gameInfoUrl", "loginUrl", "logUrl", "marblePopUrl", "noticeUrl", "pushUrl", "reviewInfoUrl",
            "reviewUrl", "webviewUrl", "cafeUrl", "latencyUrl", "columbusPushUrl", "eventCalendarUrl" }
            .Select(k => "{\"key\":\"" + k + "\",\"value\":\"" + b + "/" + k.Replace("Url", "") + "\"}")) + "]}";

    static bool constantsChecked;

    // The first sign-in of the run, while the server can't give the constants, fails without reaching any auth server.
    internal static void LoadConstants(LocalServer server, Func<LocalServer.Request, (int, string)?> then) {
        // A game that an earlier test quit while it fetched the constants took the fetch away with its ManagedSdk
        // object, as its process would have; its mark of a fetch under way goes with it.
        var statics = BindingFlags.NonPublic | BindingFlags.Static;
        if ((UnityEngine.Object)typeof(ManagedSdk).GetField("instance", statics).GetValue(null) == null) {
            typeof(ManagedSdk).GetField("constantsLoading", statics).SetValue(null, false);
            ((IList)typeof(ManagedSdk).GetField("constantsWaiters", statics).GetValue(null)).Clear();
        }
        if (!constantsChecked && !ManagedSdk.ConstantsReady && PortPrefs.GetString(ManagedSdk.AuthFile, "dravelio" + ManagedSdk.Zone + "4.1") == null) {
            server.Handler = r => (503, "");
            Session.GetInstance().CreateSession();
            Result result = null;
            Session.GetInstance().SignIn(r => result = r);
            Assert.True(LocalServer.Until(() => result != null));
            Assert.Equal((65538, -101101), (result.Code, result.DetailCode));
            Assert.NotEmpty(server.At(Gmc2));
            Assert.Empty(server.At("/auth/signin"));
        }
        constantsChecked = true;
        server.Handler = r => r.Path == Gmc2 ? (200, Constants(server.Base)) : then(r);
    }

    static Dictionary<string, string> Form(LocalServer.Request r) =>
        r.Text.Split('&').Select(p => p.Split('=')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));

    [Fact]
    public void SignInSendsTheDeviceToTheAuthServerOfTheConstants() {
        using var server = new LocalServer(null);
        LoadConstants(server, r => r.Path == "/auth/signin"
            ? (200, "{\"resultCode\":200,\"resultData\":{\"gameToken\":\"tok\"},\"player\":{\"gameRegion\":\"kr-1\"}}") : (404, ""));
        bool created = false, signedIn = false;
        DraveLioDK.OnCreatingSessionSucceedEvent += () => created = true;
        DraveLioDK.OnSignInSucceedEvent += () => signedIn = true;

        DraveLioDK.CreateSession();
        Assert.True(created);
        DraveLioDK.SignIn();
        Assert.True(LocalServer.Until(() => signedIn));

        Dictionary<string, string> form = Form(server.At("/auth/signin").Last());
        Assert.Equal(DraveLioDK.PlayerID, form["playerId"]);
        Assert.Equal(ManagedSdk.GameCode, form["gameCode"]);
        Assert.NotEmpty(form["deviceKey"]);
        Assert.Equal("kr-1", DraveLioDK.Region);
        Assert.True(DraveLioDK.IsAutoConnectingTried);
    }

    [Fact]
    public void SignInReportsWhatTheAuthServerRefuses() {
        using var server = new LocalServer(null);
        (int, string)? answer = null;
        LoadConstants(server, r => answer);
        Session session = Session.GetInstance();
        session.CreateSession();
        Result SignIn((int, string)? a) {
            answer = a;
            Result result = null;
            session.SignIn(r => result = r);
            Assert.True(LocalServer.Until(() => result != null, 8));
            return result;
        }

        Assert.Equal((65539, 0), Code(SignIn((500, "busy"))));
        Assert.Equal((65538, 503), Code(SignIn((200, "{\"resultCode\":503}"))));
        Assert.Equal((-101104, -101104), Code(SignIn((200, "{\"resultCode\":1006}"))));
        Assert.Equal((196613, 0), Code(SignIn((200, "<html>"))));
        // A sign-in while one is waiting is refused, the first one goes on.
        Result first = null, second = null;
        answer = null;
        int timeout = ManagedSdk.HttpTimeOutSec;
        ManagedSdk.HttpTimeOutSec = 5;
        session.SignIn(r => first = r);
        session.SignIn(r => second = r);
        Assert.True(LocalServer.Until(() => second != null));
        Assert.Equal(196614, second.Code);
        Assert.Null(first);
        // The auth server not answering: the sign-in times out (the SDK waits at least 5 s).
        Assert.True(LocalServer.Until(() => first != null, 8));
        ManagedSdk.HttpTimeOutSec = timeout;
        Assert.Equal((65540, 0), Code(first));
    }

    [Fact]
    public void ConnectingAChannelFailsAndThePlayerStaysAGuest() {
        bool connected = false, failed = false;
        DraveLioDK.OnConnectingChannelSucceedEvent += () => connected = true;
        DraveLioDK.OnConnectingChannelFailedEvent += () => failed = true;

        DraveLioDK.ConnectChannel(DraveLio.Facebook.CHANNEL_CODE);
        Assert.True(LocalServer.Until(() => failed));
        Assert.False(connected);
        Assert.False(DraveLioDK.IsChannelConnected(DraveLio.Facebook.CHANNEL_CODE));
        Assert.Equal(ChannelEnum.Guest, DraveLioDK.Channel);
    }

    static (int, int) Code(Result r) => (r.Code, r.DetailCode);
}
}
