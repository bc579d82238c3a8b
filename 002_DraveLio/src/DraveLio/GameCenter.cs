/*
 * Static entry point for game center features: each public method writes a debug log line and
 * forwards its arguments to one IGameCenter implementation, which is resolved by name through the
 * class loader on first use and cached for every later call. Results reach callers only through
 * the delegates declared here, which the implementations and their callback wrappers invoke.
 */
using System;

namespace DraveLio
{
    public class GameCenter
    {
        /// <summary>
        /// Cached implementation; it stays null until GameCenterImpl is first read, so loading
        /// happens on whichever call comes first.
        /// </summary>
        private static IGameCenter gameCenter;
        /// <summary>
        /// The version log line combines this facade's VERSION with the loaded implementation's own
        /// VERSION, so it is written once, when the cache is filled.
        /// </summary>
        public static IGameCenter GameCenterImpl { get { if (gameCenter == null) { gameCenter = Internal.ClassLoader.GetTargetClass("GameCenter") as IGameCenter; Log.Debug("[GameCenter] NMGUnity Version : " + VERSION + "(" + gameCenter.VERSION + ")"); } return gameCenter; } }
        public static int CHANNEL_CODE = 6;
        private static readonly string VERSION = "1.1.0.4000";

        public delegate void RequestMyProfileDelegate (Result result, GameCenterProfile gameCenterProfile);
        public static void RequestMyProfile(RequestMyProfileDelegate callback)
        {
            Log.Debug("[GameCenter] RequestMyProfile");
            GameCenterImpl.RequestMyProfile(callback);
        }
        /// <summary>
        /// Friends arrive split into two lists, those who have the app and those who do not; either
        /// may be null when the implementation supplies none.
        /// </summary>
        public delegate void RequestFriendsDelegate (Result result, System.Collections.Generic.List<GameCenterProfile> appFriendProfileList, System.Collections.Generic.List<GameCenterProfile> nonAppFriendProfileList);
        public static void RequestFriends(RequestFriendsDelegate callback)
        {
            Log.Debug("[GameCenter] RequestFriends");
            GameCenterImpl.RequestFriends(callback);
        }
        public delegate void AuthenticateDelegate (Result result);
        public static void Authenticate(AuthenticateDelegate callback)
        {
            Log.Debug("[GameCenter] Authenticate");
            GameCenterImpl.Authenticate(callback);
        }
        public static bool IsAuthenticated()
        {
            Log.Debug("[GameCenter] IsAuthenticated");
            return GameCenterImpl.IsAuthenticated();
        }
        public static string PlayerID()
        {
            Log.Debug("[GameCenter] PlayerID");
            return GameCenterImpl.PlayerId();
        }
        public static void OpenGameCenterApp()
        {
            Log.Debug("[GameCenter] OpenGameCenterApp");
            GameCenterImpl.OpenGameCenterApp();
        }

        /// <summary>
        /// Takes a status, not a Result, so there is no error path; the Android implementation, for
        /// example, answers at once with Logout.
        /// </summary>
        public delegate void ObserveAuthStatusDelegate (GameCenterAuthStatus authStatus);
        public static void ObserveAuthStatus(ObserveAuthStatusDelegate callback)
        {
            Log.Debug("[GameCenter] ObserveAuthStatus");
            GameCenterImpl.ObserveAuthStatus(callback);
        }
        public static void ShowAuthenticationTryAlertView()
        {
            Log.Debug("[GameCenter] ShowAuthenticationTryAlertView");
            GameCenterImpl.ShowAuthenticationTryAlertView();
        }
        public static void SetIntervalTryAlertView(float interval)
        {
            Log.Debug("[GameCenter] SetIntervalTryAlertView" + interval.ToString());
            GameCenterImpl.SetIntervalTryAlertView(interval);
        }
        public static void SetEnableAuthenticationView(bool enable)
        {
            Log.Debug("[GameCenter] SetEnableAuthenticationView");
            GameCenterImpl.SetEnableAuthenticationView(enable);
        }
    }
}
