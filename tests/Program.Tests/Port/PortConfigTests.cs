using System;
using System.IO;
using System.Reflection;
using SWFA.Port;
using Xunit;

namespace Program.Tests.Port {
// The server override of ServerData (ServerData.Load -> PortConfig.ApplyOverride): -swfaServer=URL, then
// SWFA_SERVER, then persistent/swfa_server.txt; the first source that gives a value decides. The test host's
// command line carries no -swfaServer, so the sources below it are what can be set here.
[Collection("Game")]
public class PortConfigTests {
    readonly string environment = Environment.GetEnvironmentVariable("SWFA_SERVER");
    // The sources are read once per run; each case is a new run.
    static void NewRun() {
        foreach (string f in new[] { "resolved", "serverOverride", "overrideSource" }) {
            FieldInfo field = typeof(PortConfig).GetField(f, BindingFlags.NonPublic | BindingFlags.Static);
            field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
        }
    }

    static ServerData Load(string env, string file, PortTemp t) {
        NewRun();
        Environment.SetEnvironmentVariable("SWFA_SERVER", env);
        if (file != null) File.WriteAllText(t.File("swfa_server.txt"), file);
        else File.Delete(t.File("swfa_server.txt"));
        return ServerData.Load();
    }

    [Fact]
    public void TheEnvironmentWinsOverTheFileWhichWinsOverTheBuiltInServerData() {
        using var t = new PortTemp();
        try {
            ServerData data = Load(null, null, t);
            Assert.Equal(("http://127.0.0.1:3000", "http://127.0.0.1:3000/cdn"), (data.web_server, data.cdn_server));
            Assert.Null(PortConfig.ServerOverride);

            // An override moves the CDN onto the chosen server, under the game's own folder there.
            data = Load(null, "  http://127.0.0.1:4001/ \n", t);
            Assert.Equal("http://127.0.0.1:4001", data.web_server);
            string folder = data.cdn_server.Substring(data.web_server.Length);
            Assert.Matches("^/[a-z]+$", folder);
            Assert.Equal("http://127.0.0.1:4001/v2/commonCs/getKey", PortConfig.Gmc2Url);

            data = Load("https://127.0.0.1:4002", "http://127.0.0.1:4001", t);
            Assert.Equal(("https://127.0.0.1:4002", "https://127.0.0.1:4002" + folder), (data.web_server, data.cdn_server));
            Assert.Empty(t.Warnings);
        }
        finally {
            Environment.SetEnvironmentVariable("SWFA_SERVER", environment);
            NewRun();
        }
    }

    [Fact]
    public void AnAddressWithoutSchemeIsIgnoredWithAWarningAndStopsTheSearch() {
        using var t = new PortTemp();
        try {
            ServerData data = Load("127.0.0.1:4002", "http://127.0.0.1:4001", t);
            Assert.Equal(("http://127.0.0.1:3000", "http://127.0.0.1:3000/cdn"), (data.web_server, data.cdn_server));
            Assert.Equal("http://127.0.0.1:3000", PortConfig.Server);
            Assert.Equal(new[] { "Warning: [SWFA port] ignoring server override without http(s):// from SWFA_SERVER: 127.0.0.1:4002" }, t.Warnings);

            // An empty file sets nothing either.
            Assert.Equal("http://127.0.0.1:3000", Load(null, " \n", t).web_server);
        }
        finally {
            Environment.SetEnvironmentVariable("SWFA_SERVER", environment);
            NewRun();
        }
    }
}
}
