/*
 * Drives NMLogSender against a LocalServer that serves the SDK constants and answers every other
 * path with an empty JSON object, then unpacks what reaches /log. The second test turns the static
 * ManagedSdk.UseLog off, so Dispose turns it back on for later tests.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DraveLio;
using LitJson;
using Xunit;

namespace Program.Tests.Sdk {
// The game's logs: NMLogSender -> DraveLio.Log.SendGameLog -> LogManaged, which posts each log gzipped to the
// constants' logUrl.
[Collection("Game")]
public class LogTests : IDisposable {
    readonly string persistent = LocalServer.UseFolders();

    public void Dispose() {
        ManagedSdk.UseLog = true;
        try { Directory.Delete(persistent, true); } catch (Exception) { }
    }

    /// <summary>
    /// Each log body is gzip holding the form field body= followed by the JSON; Substring(5) drops
    /// that prefix.
    /// </summary>
    static JsonData Body(LocalServer.Request r) {
        using var gzip = new GZipStream(new MemoryStream(r.Body), CompressionMode.Decompress);
        var text = new MemoryStream();
        gzip.CopyTo(text);
        string body = Encoding.UTF8.GetString(text.ToArray());
        Assert.StartsWith("body=", body);
        return JsonMapper.ToObject(body.Substring(5));
    }

    [Fact]
    public void AGameLogGoesGzippedToTheLogServerOfTheConstants() {
        // LoadConstants installs the request handler.
        using var server = new LocalServer(null);
        SessionTests.LoadConstants(server, r => (200, "{}"));
        Session.GetInstance().CreateSession();

        NMLogSender.Login(1, 3);
        Assert.True(LocalServer.Until(() => server.At("/log").Length > 0));

        LocalServer.Request request = server.At("/log").Single();
        Assert.Equal("POST", request.Method);
        Assert.Equal("gzip", request.Headers["Content-Encoding"]);
        JsonData log = Body(request);
        Assert.Equal(1058, (int)log["I_LogId"]);
        Assert.Equal(DraveLioDK.PlayerID, (string)log["I_PID"]);
        Assert.Equal(MainSystem.user.Usn.ToString(), (string)log["I_PCSeq"]);
        // The two arguments of Login(1, 3) come back as strings in the first log description
        // entry.
        Assert.Equal("1", (string)log["I_LogDes"][0]["user_state"]);
        Assert.Equal("3", (string)log["I_LogDes"][0]["attended_day_count"]);
    }

    [Fact]
    public void NoLogIsSentWhileTheSdkLogIsOff() {
        using var server = new LocalServer(null);
        SessionTests.LoadConstants(server, r => (200, "{}"));
        ManagedSdk.UseLog = false;

        NMLogSender.Login(1, 3);
        NMLogSender.TutorialStart();
        // Half a second with no /log request counts as nothing sent.
        Assert.False(LocalServer.Until(() => server.At("/log").Length > 0, 0.5));
    }
}
}
