using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using Nettention.Proud;
using UnityEngine;
using Xunit;

namespace Program.Tests.Clients {
// A stand-in server on 127.0.0.1 for one of the game's clients, and the game's player loop stepped until
// something holds: MainSystem.Update drives the clients (FrameMove), its LateUpdate their coroutines.
public sealed class GameRun : IDisposable {
    public readonly NetServer Server = new NetServer(0);
    // What the server's handler saw, in order: "id:fields".
    public readonly List<string> Received = new List<string>();
    public readonly List<string> Exceptions = new List<string>();
    readonly Application.LogCallback onLog;

    public GameRun() {
        onLog = (text, stack, type) => { if (type == LogType.Exception) lock (Exceptions) Exceptions.Add(text + "\n" + stack); };
        Application.logMessageReceived += onLog;
    }

    // What the web login's answer leaves in UserData (UserData.Init) and the clients read: who the user is,
    // the hash the game servers check, the deck, and the clan server's address. Init itself also builds
    // levels from the game's data tables, which are not here, so these are set as it sets them.
    public void Login(long usn, string hash, string timestamp, long clanNo = 0, int clanPort = 0) {
        MainSystem.ResetUser();
        UserData user = MainSystem.user;
        user.IsInvalid = false;
        Set(user, "Usn", usn);
        Set(user, "Hash", hash);
        Set(user, "Timestamp", timestamp);
        user.Nick = "Ann";
        Set(user, "DeckIdList", new List<int> { 3 });
        user.ClanId = clanNo;
        user.ClanGrade = 1;
        user.ClanServerIP = "127.0.0.1";
        user.ClanServerPort = clanPort;
        user.ClanChatHash = "clan-hash";
        user.ClanTimestamp = 77;
        MainSystem.clanClient.HasClan = clanNo != 0;
        // As WWWHelper does once the login succeeded.
        MainSystem.alarm.Init();
    }

    static void Set(object target, string property, object value) =>
        target.GetType().GetProperty(property).SetValue(target, value);

    public void Step(int frames) {
        for (int i = 0; i < frames; i++) PlayerLoopHost.Step();
    }

    // Steps frames until done holds; 10 s at most.
    public void Until(Func<bool> done) {
        var watch = Stopwatch.StartNew();
        while (!done()) {
            if (watch.ElapsedMilliseconds > 10000) lock (Received) Assert.Fail("timed out; the server got " + string.Join(" | ", Received));
            PlayerLoopHost.Step();
            Thread.Sleep(2);
        }
    }

    // Each RMI the client sends is decoded by decode (given the message just past its id) and noted.
    public void OnRmi(Func<HostID, int, Message, string> decode) {
        Server.RmiReceived = (remote, id, msg) => {
            string text = decode(remote, (int)id, msg);
            lock (Received) Received.Add((int)id + (text == null ? "" : ":" + text));
        };
    }

    public bool Saw(string entry) { lock (Received) return Received.Contains(entry); }

    // A port on 127.0.0.1 that nothing listens on.
    public static int ClosedPort() {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public static Message Rmi(int id) {
        var m = new Message();
        m.Write((RmiID)id);
        return m;
    }

    public void Dispose() {
        MainSystem.matchClient.Disconnect();
        MainSystem.pvpClient.Disconnect();
        MainSystem.clanClient.Disconnect();
        MainSystem.clanClient.HasClan = false;
        MainSystem.reconnect = null;
        MainSystem.isCurrentProcessReconnect = false;
        Application.logMessageReceived -= onLog;
        Server.Dispose();
    }
}

// The game started once per test class as the player starts it (MainSystem's Awake spends a second on its
// benchmark), and ended after.
public sealed class StartedGame : IDisposable {
    readonly string persistent = Path.Combine(Path.GetTempPath(), "clients-" + System.Guid.NewGuid().ToString("N"));

    public StartedGame() {
        Assert.True(global::Player.Program.Start(new[] { "-persistentDataPath", persistent }));
        PlayerLoopHost.Step();
    }

    public void Dispose() {
        global::Player.Program.Stop();
        try { Directory.Delete(persistent, true); } catch (IOException) { }
    }
}
}
