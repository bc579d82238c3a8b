using System;
using System.IO;
using UnityEngine;

namespace SWFA.Port
{
    /// <summary>
    /// Where the game should talk to.
    ///
    /// The original game learned its addresses from the game server at login
    /// (stored in Resources/ServerData). This class lets this build point
    /// elsewhere without editing game data.
    ///
    /// Override sources, in order of precedence:
    ///   1. launch argument  -swfaServer=http://host:3000
    ///   2. intent extra     swfaServer
    ///   3. environment      SWFA_SERVER=http://host:3000
    ///   4. file             &lt;persistentDataPath&gt;/swfa_server.txt
    /// </summary>
    public static class PortConfig
    {
        public const string DefaultServer = "https://game-server.example";

        /// <summary>
        /// The game server this build was made for, or null when none was set.
        /// </summary>
        public static readonly string BuildServer;

        public static bool HighQualityAssets { get { return true; } }

        /// <summary>Native SDK providers are absent from the port design.</summary>
        public const bool JavaSdksAbsent = true;

        /// <summary>The engine's managed C# assembly supplies calculation.</summary>
        public const bool LocalBattleEngine = true;

        /// <summary>The player-facing tutorial is disabled until its server flow is ported.</summary>
        public const bool InGameTutorial = false;

        /// <summary>The engine artifact is the managed C# assembly.</summary>
        public const bool ManagedEngine = true;

        static bool resolved;
        static string serverOverride;
        static string overrideSource;

        /// <summary>
        /// The address given by one of the override sources, or null to keep the
        /// build-time choice. An override wins over a baked-in address.
        /// </summary>
        public static string ServerOverride { get { Resolve(); return serverOverride; } }

        /// <summary>The address the game runs with on this run.</summary>
        public static string Server
        {
            get
            {
                // An override is used as given, apart from the plain-http rule; the build address
                // and its default are trimmed of a trailing slash.
                if (ServerOverride != null) return PlainIfNeeded(ServerOverride);
                string server = BuildServer ?? BuiltInWebServer();
                return PlainIfNeeded(string.IsNullOrEmpty(server) ? DefaultServer : server.TrimEnd('/'));
            }
        }

        /// <summary>
        /// The key endpoint on the server this run talks to.
        /// </summary>
        public static string Gmc2Url { get { return Server + "/v2/commonCs/getKey"; } }

        static void Resolve()
        {
            if (resolved) return;
            // Set first, so the sources are read once per run even if reading one throws.
            resolved = true;

            string value = FromCommandLine();
            string source = "command line";
            // Each source is asked only while the earlier ones gave null; the source name records
            // which one won.
            if (value == null) { value = PortPlatform.GetIntentExtra("swfaServer"); source = "intent extra"; }
            if (value == null) { value = Environment.GetEnvironmentVariable("SWFA_SERVER"); source = "SWFA_SERVER"; }
            if (value == null) { value = FromFile(); source = "swfa_server.txt"; }

            // An empty value from a source stops the search but sets no override.
            if (!string.IsNullOrEmpty(value))
            {
                value = value.Trim().TrimEnd('/');
                // Without a scheme the value is ignored and the baked-in address stays in use.
                if (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    serverOverride = value;
                    overrideSource = source;
                    Debug.Log("[SWFA port] server override from " + overrideSource + ": " + serverOverride);
                }
                else
                {
                    Debug.LogWarning("[SWFA port] ignoring server override without http(s):// from " + source + ": " + value);
                }
            }
        }

        static string FromCommandLine()
        {
            try
            {
                string[] args = Environment.GetCommandLineArgs();
                for (int i = 0; i < args.Length; i++)
                {
                    string a = args[i];
                    if (a.StartsWith("-swfaServer=", StringComparison.OrdinalIgnoreCase)) return a.Substring("-swfaServer=".Length);
                    // Both "-swfaServer=x" and "-swfaServer x" are accepted; a trailing flag with
                    // no value is skipped.
                    if (string.Equals(a, "-swfaServer", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                        return args[i + 1];
                }
            }
            catch (Exception) { }
            return null;
        }

        static string FromFile()
        {
            try
            {
                string path = Path.Combine(Application.persistentDataPath, "swfa_server.txt");
                if (File.Exists(path))
                {
                    string text = File.ReadAllText(path).Trim();
                    if (text.Length > 0) return text;
                }
            }
            catch (Exception) { }
            return null;
        }

        static string BuiltInWebServer()
        {
            try
            {
                TextAsset asset = Resources.Load<TextAsset>("ServerData");
                if (asset != null)
                {
                    LitJson.JsonData data = LitJson.JsonMapper.ToObject(asset.text);
                    // Returns the asset's web_server as written, which may carry a trailing slash;
                    // Server trims it.
                    if (data.Keys.Contains("web_server")) return (string)data["web_server"];
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Points the loaded server data at the override, or at the build's own
        /// server, and applies the plain-HTTP policy to both addresses.
        /// </summary>
        public static void ApplyOverride(ServerData data)
        {
            if (data == null) return;

            // A chosen address wins over one baked into a build:
            // this is how one build reaches more than one server.
            if (ServerOverride != null)
            {
                data.cdn_server = ServerOverride + "/starwars";
                data.web_server = ServerOverride;
            }
            else if (BuildServer != null)
            {
                data.cdn_server = BuildServer + "/starwars";
                data.web_server = BuildServer;
            }
            // Runs even when nothing was overridden, so the addresses from the login data follow
            // the same rule.
            data.cdn_server = PlainIfNeeded(data.cdn_server);
            data.web_server = PlainIfNeeded(data.web_server);
        }

        /// <summary>
        /// Whether this build turns https addresses into plain http ones.
        /// This build does not.
        /// </summary>
        public static bool PlainHttpOnly { get { return false; } }

        public static string PlainIfNeeded(string url)
        {
            if (PlainHttpOnly && url != null && url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return "http://" + url.Substring("https://".Length);
            return url;
        }
    }
}
