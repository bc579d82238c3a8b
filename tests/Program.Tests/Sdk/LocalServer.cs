using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Program.Tests.Sdk {
// The game's web server for a test: an HTTP listener at the address the game runs with (SWFA.Port.PortConfig.Server,
// which points at this machine), answering each request with the test's handler; a null answer leaves the request
// hanging until the listener closes.
sealed class LocalServer : IDisposable {
    public sealed class Request { public string Method, Path, Query; public WebHeaderCollection Headers; public byte[] Body;
        public string Text => Encoding.UTF8.GetString(Body); }

    readonly HttpListener listener = new HttpListener();
    readonly List<HttpListenerContext> hanging = new List<HttpListenerContext>();
    public readonly List<Request> Requests = new List<Request>();
    public Func<Request, (int status, string body)?> Handler;
    public readonly string Base;

    public LocalServer(Func<Request, (int status, string body)?> handler) {
        Handler = handler;
        Uri server = new Uri(SWFA.Port.PortConfig.Server);
        Assert(IPAddress.IsLoopback(IPAddress.Parse(server.Host)), "the game's server is not this machine: " + server);
        Base = server.GetLeftPart(UriPartial.Authority);
        listener.Prefixes.Add(Base + "/");
        // Another run may hold the port for a moment.
        for (int tries = 0; ; tries++) {
            try { listener.Start(); break; }
            catch (HttpListenerException) when (tries < 50) { Thread.Sleep(100); }
        }
        new Thread(Serve) { IsBackground = true }.Start();
    }

    static void Assert(bool ok, string message) { if (!ok) throw new InvalidOperationException(message); }

    void Serve() {
        while (true) {
            HttpListenerContext context;
            try { context = listener.GetContext(); } catch (Exception) { return; }
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var request = new Request { Method = context.Request.HttpMethod, Path = context.Request.Url.AbsolutePath,
                Query = context.Request.Url.Query, Headers = (WebHeaderCollection)context.Request.Headers, Body = body.ToArray() };
            lock (Requests) Requests.Add(request);
            (int status, string body)? answer = Handler(request);
            if (answer == null) { lock (hanging) hanging.Add(context); continue; }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.Value.body ?? "");
            context.Response.StatusCode = answer.Value.status;
            context.Response.ContentType = "application/json";
            try { context.Response.OutputStream.Write(bytes, 0, bytes.Length); context.Response.Close(); } catch (Exception) { }
        }
    }

    public Request[] At(string path) { lock (Requests) return Requests.Where(r => r.Path == path).ToArray(); }

    public void Dispose() {
        lock (hanging) foreach (HttpListenerContext c in hanging) try { c.Response.Abort(); } catch (Exception) { }
        listener.Close();
    }

    /// <summary>Runs the player loop until done holds, for at most the seconds given; true when it held.</summary>
    public static bool Until(Func<bool> done, double seconds = 5) {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done()) {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            PlayerLoopHost.Step();
            Thread.Sleep(2);
        }
        return true;
    }

    /// <summary>The game's Assets folder and a fresh persistent folder, as the player sets them.</summary>
    public static string UseFolders() {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Program.sln"))) root = Path.GetDirectoryName(root);
        string data = Path.Combine(root, "002_DraveLio", "Assets");
        string persistent = Path.Combine(Path.GetTempPath(), "sdk-tests-" + Guid.NewGuid().ToString("N"));
        PlayerLoopHost.SetFolders(data, persistent, Path.Combine(data, "StreamingAssets"), Path.Combine(persistent, "cache"));
        return persistent;
    }
}
}
