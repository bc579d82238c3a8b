using System;
using BestHTTP;
using UnityEngine;

namespace SWFA.Port
{
    /// <summary>
    /// Identifies this client to the server.
    ///
    /// The server speaks two dialects: the original one and the port surface.
    /// The client always knew which one it was asking; now it says so, with the
    /// patch it was built for and the features it can handle.
    /// </summary>
    public static class PortClient
    {
        /// <summary>Announced as `patch`; the port is Patch 2.</summary>
        public const int PatchVersion = 2;

        /// <summary>Things this build can do, announced as `features`. banner is the
        /// original server's; port64 and sharecodes are added for the port.</summary>
        public const string Features = "banner,port64,sharecodes";

        /// <summary>
        /// The host to ask for banner images on: the asset server the game server
        /// named, or the original host when none is known.
        /// </summary>
        public static string BannerHost(string original)
        {
            ServerData server = MainSystem.server;
            // The trailing slash is trimmed so the banner path can be appended with its own slash.
            if (server != null && !string.IsNullOrEmpty(server.cdn_server))
                return server.cdn_server.TrimEnd('/');
            return original;
        }

        /// <summary>
        /// Announces the client once it is signed in, together with its session id.
        /// Nothing is sent before there is a session and a web address.
        /// </summary>
        public static void Announce()
        {
            try
            {
                string sid = MainSystem.user != null ? MainSystem.user.Sid : null;
                if (string.IsNullOrEmpty(sid) || string.IsNullOrEmpty(WWWHelper.url)) return;

                // The timestamp makes each url unique, so a cached answer is not reused.
                string url = WWWHelper.url + "/SW/swfaclient?patch=" + PatchVersion
                    + "&features=" + Uri.EscapeDataString(Features)
                    + "&sid=" + Uri.EscapeDataString(sid)
                    + "&t=" + TimeUtil.GetCurrentTimestampMilliseconds();

                // Sent without waiting; the callback only logs, and a failure leaves the client in
                // the original dialect.
                var req = new HTTPRequest(new Uri(url), HTTPMethods.Post, true, true,
                    delegate (HTTPRequest r, HTTPResponse resp)
                    {
                        // Failing is not dangerous: no patch code is sent, so the
                        // server keeps serving this device in the original one.
                        if (r.State != HTTPRequestStates.Finished || resp == null || !resp.IsSuccess)
                            Debug.LogWarning("[SWFA port] swfaclient announcement failed: " + r.State);
                    });
                req.AddHeader("Content-Type", "application/json");
                req.Timeout = TimeSpan.FromSeconds(20);
                req.Send();
            }
            catch (Exception e)
            {
                Debug.LogWarning("[SWFA port] swfaclient announcement: " + e.Message);
            }
        }
    }
}
