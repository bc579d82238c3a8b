using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using Nettention.Proud;
using Xunit;

namespace Program.Tests.Net {
// A client as the game's MatchingClient, PVPClient and ClanClient use it, against the stand-in server on 127.0.0.1.
public class NetClientTests : IDisposable {
    /// <summary>
    /// Hello is the only id TestProxy sends and Welcome the only one TestStub takes; Unknown is in
    /// neither list, so nothing handles it.
    /// </summary>
    const RmiID Hello = (RmiID)7001, Welcome = (RmiID)6001, Unknown = (RmiID)6099;

    // Writes like a generated proxy: the id, then the arguments.
    class TestProxy : RmiProxy {
        public override RmiID[] GetRmiIDList() { return new[] { Hello }; }

        public bool SendHello(HostID remote, RmiContext rmiContext, string name, int level) {
            Message __msg = new Message();
            __msg.SimplePacketMode = core.IsSimplePacketMode();
            __msg.Write(Hello);
            Marshaler.Write(__msg, name);
            Marshaler.Write(__msg, level);
            return RmiSend(new[] { remote }, rmiContext, __msg, "", Hello);
        }
    }

    // Reads like a generated stub: takes its own ids, rewinds and declines the rest.
    class TestStub : RmiStub {
        public readonly List<string> Welcomes = new List<string>();
        public override RmiID[] GetRmiIDList { get { return new[] { Welcome }; } }

        public override bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag) {
            Message __msg = pa.ReadOnlyMessage;
            // The start offset is kept so that a declined message is rewound before the method
            // returns false.
            int start = __msg.ReadOffset;
            RmiID rmiID = RmiID.RmiID_None;
            if (__msg.Read(ref rmiID) && rmiID == Welcome) {
                string text;
                long time;
                Marshaler.Read(__msg, out text);
                Marshaler.Read(__msg, out time);
                core.PostCheckReadMessage(__msg, "");
                // Each entry is "remote:text:time", for example "HostID_Server:hi
                // Ann:1234567890123" for the server's reply to Ann.
                Welcomes.Add(pa.RemoteHostID + ":" + text + ":" + time);
                return true;
            }
            // In the unknown-RMI test, this decline is what leads to NoRmiProcessedHandler
            // receiving the id while Welcomes stays empty.
            __msg.ReadOffset = start;
            return false;
        }
    }

    readonly NetServer server = new NetServer(0);
    readonly NetClient client = new NetClient();
    readonly List<HostID> joined = new List<HostID>(), left = new List<HostID>();
    ErrorInfo joinInfo, leaveInfo;
    ByteArray joinReply;
    /// <summary>
    /// joinDone is set after joinInfo and joinReply in the same handler, so once Pump sees it, both
    /// fields hold this attempt's result.
    /// </summary>
    bool joinDone;

    public NetClientTests() {
        // The server's callbacks add under the same locks the tests read under.
        server.ClientJoined = h => { lock (joined) joined.Add(h); };
        server.ClientLeft = h => { lock (left) left.Add(h); };
        client.JoinServerCompleteHandler = (info, reply) => { joinInfo = info; joinReply = reply; joinDone = true; };
        client.LeaveServerHandler = info => leaveInfo = info;
    }

    public void Dispose() {
        client.Dispose();
        server.Dispose();
    }

    static NetConnectionParam Param(int port) {
        return new NetConnectionParam { serverIP = "127.0.0.1", serverPort = (ushort)port };
    }

    // Calls FrameMove as the game's Update does until done holds; 10 s at most.
    void Pump(Func<bool> done) {
        var watch = Stopwatch.StartNew();
        while (!done()) {
            Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
            // The client's handlers and stub run from FrameMove here, as in the game's Update. The
            // 5 ms sleep spaces the frames, and the 10 s check turns a hang into a failure.
            client.FrameMove();
            Thread.Sleep(5);
        }
    }

    HostID Join() {
        // Connect returning true only means the attempt started: the refused-port test also gets
        // true and learns of the failure from joinInfo.
        Assert.True(client.Connect(Param(server.Port)));
        Pump(() => joinDone);
        Assert.Equal(ErrorType.ErrorType_Ok, joinInfo.errorType);
        // This id is the one the server reports in ClientJoined and the one server.Send and
        // server.Disconnect use for this client.
        return client.GetLocalHostID();
    }

    [Fact]
    public void ConnectBringsOkAndTheServersReply() {
        // Bytes added to reply reach the client as joinReply, and returning true admits the
        // client.
        server.ConnectionRequest = (remote, reply) => { reply.AddRange(new byte[] { 1, 2, 3 }); return true; };
        HostID me = Join();
        Assert.Equal(new byte[] { 1, 2, 3 }, joinReply.data);
        Assert.True(client.HasServerConnection());
        lock (joined) Assert.Equal(new[] { me }, joined);
    }

    [Fact]
    public void TheReliablePingIsAnsweredWithAPong() {
        Join();
        // Passes once a reliable ping to the server has been answered and timed above 0 ms; only
        // Pump's timeout can fail it.
        Pump(() => client.GetLastReliablePingMs(HostID.HostID_Server) > 0);
    }

    [Fact]
    public void RmisGoBothWaysThroughProxyAndStub() {
        var received = new List<string>();
        // Reads the arguments in the order SendHello wrote them and records "id:name:level". It
        // then replies to the sender with a Welcome message that TestStub parses.
        server.RmiReceived = (remote, id, msg) => {
            string name;
            int level;
            Assert.True(Marshaler.Read(msg, out name));
            Assert.True(Marshaler.Read(msg, out level));
            lock (received) received.Add(id + ":" + name + ":" + level);
            var back = new Message();
            back.Write(Welcome);
            Marshaler.Write(back, "hi " + name);
            Marshaler.Write(back, 1234567890123L);
            Assert.True(server.Send(remote, back));
        };
        var proxy = new TestProxy();
        var stub = new TestStub();
        client.AttachProxy(proxy);
        client.AttachStub(stub);
        Join();

        Assert.True(proxy.SendHello(HostID.HostID_Server, RmiContext.ReliableSend, "Ann", 42));
        Pump(() => stub.Welcomes.Count > 0);
        lock (received) Assert.Equal(new[] { "7001:Ann:42" }, received);
        Assert.Equal(new[] { "HostID_Server:hi Ann:1234567890123" }, stub.Welcomes);
    }

    [Fact]
    public void AnRmiNoStubTakesReachesNoRmiProcessed() {
        var stub = new TestStub();
        var unprocessed = new List<RmiID>();
        client.AttachStub(stub);
        client.NoRmiProcessedHandler = id => unprocessed.Add(id);
        HostID me = Join();

        var msg = new Message();
        msg.Write(Unknown);
        // The int argument is written but never read, because the stub declines the message after
        // reading its id.
        Marshaler.Write(msg, 5);
        Assert.True(server.Send(me, msg));
        Pump(() => unprocessed.Count > 0);
        Assert.Equal(new[] { Unknown }, unprocessed);
        Assert.Empty(stub.Welcomes);
    }

    [Fact]
    public void DisconnectEndsTheSessionAndTheServerSeesIt() {
        HostID me = Join();
        // The client side ends at once, since HasServerConnection is already false. The server's
        // ClientLeft is awaited by polling the left list, without FrameMove.
        client.Disconnect();
        Assert.False(client.HasServerConnection());
        var watch = Stopwatch.StartNew();
        while (true) {
            lock (left) if (left.Contains(me)) break;
            Assert.True(watch.ElapsedMilliseconds < 10000, "server did not see the client leave");
            Thread.Sleep(5);
        }
        Assert.Empty(server.GetClientHostIDs());
    }

    [Fact]
    public void AServerClosingTheConnectionRaisesLeaveServer() {
        HostID me = Join();
        // The server drops the client; the client learns of it during FrameMove through
        // LeaveServerHandler, with DisconnectFromRemote.
        server.Disconnect(me);
        Pump(() => leaveInfo != null);
        Assert.Equal(ErrorType.ErrorType_DisconnectFromRemote, leaveInfo.errorType);
        Assert.False(client.HasServerConnection());
    }

    [Fact]
    public void ARefusedConnectionEndsInAFailedJoin() {
        // Binding a listener to port 0 and stopping it gives a port with nothing listening, so the
        // connect is refused.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        Assert.True(client.Connect(Param(closedPort)));
        Pump(() => joinDone);
        Assert.Equal(ErrorType.ErrorType_TCPConnectFailure, joinInfo.errorType);
        Assert.Null(leaveInfo);
    }

    [Fact]
    public void AServersDenialEndsInAFailedJoinWithItsReply() {
        // The server denies the client by returning false, yet its reply bytes still reach the
        // client, and no ClientJoined is raised.
        server.ConnectionRequest = (remote, reply) => { reply.AddRange(new byte[] { 9, 8 }); return false; };
        Assert.True(client.Connect(Param(server.Port)));
        Pump(() => joinDone);
        Assert.Equal(ErrorType.ErrorType_NotifyServerDeniedConnection, joinInfo.errorType);
        Assert.Equal(new byte[] { 9, 8 }, joinReply.data);
        Assert.Empty(server.GetClientHostIDs());
        lock (joined) Assert.Empty(joined);
    }
}
}
