/*
 * Signs the device in as a guest and exposes the resulting session values. CreateSession makes
 * sure a player id and a device key exist in ManagedSdk.AuthFile and starts loading the constants.
 * SignIn waits for those constants, then SignInRoutine posts a form to authUrl and turns the JSON
 * reply into a Result for the callback. Region, country codes, IP and world live in PortPrefs,
 * while the game token is held only in memory. Channel and OTP calls never reach a server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using SWFA.Port;

namespace DraveLio
{
    /// <summary>Device (guest) sign-in against {authUrl}/signin.</summary>
    public class SessionManaged : ISession
    {
        private string playerId;
        private string gameToken;
        private bool signingIn;
        private Session.ChannelSignInDelegate channelSignIn;

        public bool CreateSession()
        {
            // Both ids are created once per install and then reused. The device key is read again
            // when the sign-in form is built.
            playerId = ManagedSdk.GetOrCreate(ManagedSdk.AuthFile, "DraveLio.PlayerID");
            ManagedSdk.GetOrCreate(ManagedSdk.AuthFile, "DraveLio.DeviceKey");
            Debug.Log("[DraveLio] session created, player " + playerId.Substring(0, 8) + "..., server " + PortConfig.Server);
            // Starts the constants fetch early without waiting; SignIn waits for it later.
            ManagedSdk.EnsureConstants(null);
            return true;
        }

        public void SetChannelSignIn(Session.ChannelSignInDelegate callback) { channelSignIn = callback; }

        // ----------------------------------------------------------------- sign in

        public void SignIn(Session.SignInDelegate callback)
        {
            if (signingIn)
            {
                // A second SignIn while one is running fails on the next frame and leaves the
                // running one untouched.
                ManagedSdk.Later(() => callback(ManagedSdk.Fail(196614, 0, "Sign in is in progress")));
                return;
            }
            signingIn = true;

            // Without the constants the client has nowhere to send the request.
            ManagedSdk.EnsureConstants(ok =>
            {
                // If EnsureConstants reports failure, signingIn is cleared so a later SignIn can
                // retry. When constants are already in memory, this lambda runs before SignIn
                // returns.
                if (!ok)
                {
                    signingIn = false;
                    callback(ManagedSdk.Fail(65538, -101101, "Fail to get Fenreto constants"));
                    return;
                }
                ManagedSdk.Instance.StartCoroutine(SignInRoutine(callback));
            });
        }

        private IEnumerator SignInRoutine(Session.SignInDelegate callback)
        {
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                { "deviceKey", ManagedSdk.GetOrCreate(ManagedSdk.AuthFile, "DraveLio.DeviceKey") },
                { "gameCode", ManagedSdk.GameCode },
                { "playerId", GetPlayerId() },
                { "nmDeviceKey", PortPlatform.AndroidId() },
                // Stored from the constants response.
                { "countryCode", PortPrefs.GetString(ManagedSdk.AuthFile, "DraveLio.CountryCode", string.Empty) },
                { "adId", string.Empty }
            };

            string url = ManagedSdk.Url("authUrl") + "/signin";
            Http.Response response = null;
            yield return Http.Send(Http.PostForm(url, form), ManagedSdk.HttpTimeOutSec, r => response = r);

            // The flag is cleared as soon as a reply arrives, before parsing, so every outcome
            // below leaves SignIn callable again.
            signingIn = false;
            if (!response.Ok)
            {
                Debug.LogWarning("[DraveLio] sign-in failed: " + response.Error + " (" + url + ")");
                // The code is chosen from the error text: a message containing "timed out" gets
                // one code, and every other transport or HTTP failure gets another.
                callback(ManagedSdk.Fail(
                    response.Error != null && response.Error.Contains("timed out")
                        ? 65540 : 65539,
                    0, response.Error));
                yield break;
            }

            JsonData doc;
            try { doc = JsonMapper.ToObject(response.Text); }
            catch (Exception) { callback(ManagedSdk.Fail(196613, 0, "sign-in response is not JSON")); yield break; }

            // A missing resultCode reads as 0, which falls through to the generic failure below.
            int resultCode = Json.Int(doc, "resultCode", 0);

            // resultCode 401 with a nonzero player.statusCode: the account is
            // sanctioned.  The caller gets the failure, then the reason is shown.
            JsonData pl = Json.Has(doc, "player") ? doc["player"] : null;
            // Both conditions are needed. A 401 whose player.statusCode is 0 or absent goes to the
            // generic failure with detail 401.
            if (resultCode == 401 &&
                pl != null && Json.Int(pl, "statusCode", 0) != 0)
            {
                string reason = Json.Str(pl, "sanctionReason") ?? "This account can't sign in.";
                Debug.LogWarning("[DraveLio] sign-in refused: " + reason);
                // Wait up to 60 frames for the game's own popup before showing the reason.
                bool gamePopup = false;
                Action opened = () => gamePopup = true;
                var popups = Popups();
                if (popups != null) popups.OpenAction += opened;
                // The failure callback runs first. The reason popup follows after the wait, and
                // its OK action quits the application.
                callback(ManagedSdk.Fail(65538, 401, reason));
                for (int frame = 0; frame < 60 && !gamePopup; frame++)
                    yield return null;
                if (popups != null) popups.OpenAction -= opened;
                ShowSanction(reason);
                yield break;
            }

            // 1006 gets its own value, used as both code and detail, so callers can tell it apart
            // from other failures.
            if (resultCode == 1006)
            {
                callback(ManagedSdk.Fail(-101104, -101104, "player id moved"));
                yield break;
            }

            if (resultCode != 200 || !Json.Has(doc, "resultData"))
            {
                callback(ManagedSdk.Fail(65538, resultCode,
                    "Fenreto auth server is fail errorCode : " + resultCode));
                yield break;
            }

            // A successful reply without gameToken leaves an empty token, not null.
            gameToken = Json.Str(doc["resultData"], "gameToken") ?? string.Empty;
            if (pl != null)
            {
                string region = Json.Str(pl, "gameRegion");
                // Region and joined country code are stored only when present, so an earlier
                // stored value survives a reply without them.
                if (region != null) PortPrefs.SetString(ManagedSdk.AuthFile, "DraveLio.Region", region);

                string joined = Json.Str(pl, "joinedCountryCode");
                if (joined != null) PortPrefs.SetString(ManagedSdk.AuthFile, "DraveLio.JoinedCountryCode", joined);
            }

            Debug.Log("[DraveLio] signed in");
            callback(ManagedSdk.Success());
        }

        private static PopupManager Popups()
        {
            // Any missing link in the chain throws, and null is returned, so the sanction wait
            // simply runs its full length.
            try { return MainSystem.ui.main.Popup; }
            catch (Exception) { return null; }
        }

        private static void ShowSanction(string reason)
        {
            // Errors from showing the popup are dropped, so a missing UI doesn't stop the sign-in
            // coroutine.
            try { MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, reason, false, Application.Quit, null, null, null); }
            catch (Exception) { }
        }

        // ------------------------------------------------------- channel & OTP
        // Not available here: each answers on the next frame.

        public void ConnectToChannel(int channelCode, Session.ConnectToChannelDelegate callback)
        {
            ManagedSdk.Later(() => callback(ManagedSdk.Fail(131073, 0, "channel sign-in is not available"), new List<ChannelConnectOption>()));
        }

        public void SelectChannelConnectOption(ChannelConnectOption option, Session.SelectChannelConnectOptionDelegate callback)
        {
            ManagedSdk.Later(() => callback(ManagedSdk.Fail(196611, 0, "not supported")));
        }

        public void DisconnectFromChannel(int channelCode, Session.DisconnectFromChannelDelegate callback)
        {
            // Disconnecting is the one channel call here that reports success.
            ManagedSdk.Later(() => callback(ManagedSdk.Success()));
        }

        public void IssueOTP(Session.IssueOTPDelegate callback)
        {
            ManagedSdk.Later(() => callback(ManagedSdk.Fail(196611, 0, "not supported"), null, null));
        }

        public void RequestOTPInfo(string otp, Session.RequestOTPInfoDelegate callback)
        {
            ManagedSdk.Later(() => callback(ManagedSdk.Fail(196611, 0, "not supported"), null, null));
        }

        public void CopyPlayerIdWithOTP(string otp, Session.CopyPlayerIdWithOTPDelegate callback)
        {
            ManagedSdk.Later(() => callback(ManagedSdk.Fail(196611, 0, "not supported"), null));
        }

        // ------------------------------------------------------------- accessors

        public void ResetSession()
        {
            // Clears the stored id. The next GetPlayerId reads the store again, and GetOrCreate
            // makes a fresh id when that read comes back null or empty.
            PortPrefs.SetString(ManagedSdk.AuthFile, "DraveLio.PlayerID", null);
            gameToken = null;
            playerId = null;
        }

        public string GetRegion() { return PortPrefs.GetString(ManagedSdk.AuthFile, "DraveLio.Region", string.Empty); }
        /// <summary>
        /// The id from CreateSession is preferred. Otherwise it is read or created in storage, so
        /// calling this before CreateSession still gives an id.
        /// </summary>
        public string GetPlayerId() { return playerId ?? ManagedSdk.GetOrCreate(ManagedSdk.AuthFile, "DraveLio.PlayerID"); }
        public string GetGameToken() { return gameToken; }
        /// <summary>
        /// Returns the requested cipher type with empty strings for both values.
        /// </summary>
        public Cipher GetCipherData(CipherType cipherType) { return new Cipher(cipherType, string.Empty, string.Empty); }
        public string GetChannelId(int channelCode) { return null; }
        public string GetCountryCode() { return PortPrefs.GetString(ManagedSdk.AuthFile, "DraveLio.CountryCode", string.Empty); }
        public string GetJoinedCountryCode() { return PortPrefs.GetString(ManagedSdk.AuthFile, "DraveLio.JoinedCountryCode", string.Empty); }
        public string GetIPAddress() { return PortPrefs.GetString(ManagedSdk.AuthFile, "DraveLio.ClientIP", string.Empty); }

        public void SetWorld(string worldId) { PortPrefs.SetString(ManagedSdk.AuthFile, "DraveLio.World", worldId); }
        public string GetWorld() { return PortPrefs.GetString(ManagedSdk.AuthFile, "DraveLio.World", string.Empty); }
        public void RemoveWorld() { PortPrefs.SetString(ManagedSdk.AuthFile, "DraveLio.World", null); }
        /// <summary>
        /// An empty JSON object: no channel is ever reported as connected.
        /// </summary>
        public string GetConnectedChannelsByAuthServer() { return "{}"; }
    }
}
