/*
 * IGameCenter implementation that supports none of the features: every method logs the same
 * not-supported message and returns at once. Methods with a callback invoke it synchronously,
 * before returning, with a Result built from a fixed domain, code and message and with null for
 * every data argument, so callers hear back instead of waiting. Query methods report false or
 * null, and methods without a callback do nothing beyond logging.
 */
namespace DraveLio
{
    public class GameCenterAndroid : IGameCenter
    {
        /// <summary>
        /// A dash instead of a version number; the facade appends it to its own version in its log
        /// line.
        /// </summary>
        public string VERSION { get { return "-"; } }

        public void RequestMyProfile(GameCenter.RequestMyProfileDelegate callback)
        {
            Log.Debug("[GameCenterAndroid] not supported API");
            // A null callback is skipped, so the call has no effect beyond the log line.
            if (callback != null)
            {
                Result result = new Result ("DRAVELIO_DOMAIN", 196611, "Not supported channel");
                callback(result, null);
            }
        }

        public void RequestFriends(GameCenter.RequestFriendsDelegate callback)
        {
            Log.Debug("[GameCenterAndroid] not supported API");
            if (callback != null)
            {
                Result result = new Result ("DRAVELIO_DOMAIN", 196611, "Not supported channel");
                callback(result, null, null);
            }
        }

        public void Authenticate(GameCenter.AuthenticateDelegate callback)
        {
            Log.Debug("[GameCenterAndroid] not supported API");
            if (callback != null)
            {
                Result result = new Result ("DRAVELIO_DOMAIN", 196611, "Not supported channel");
                callback(result);
            }
        }

        public bool IsAuthenticated()
        {
            Log.Debug("[GameCenterAndroid] not supported API");
            // Always false here, so code gating on authentication treats the player as signed out.
            return false;
        }

        public string PlayerId()
        {
            Log.Debug("[GameCenterAndroid] not supported API");
            return null;
        }
        
        public void OpenGameCenterApp()
        {
            Log.Debug("[GameCenterAndroid] not supported API");
        }

        public void ObserveAuthStatus(GameCenter.ObserveAuthStatusDelegate callback)
        {
            Log.Debug("[GameCenterAndroid] not supported API");
            if (callback != null)
            {
                // Unlike the other callback methods this one gets no Result; Logout is the only
                // status it reports, once, during this call.
                callback (GameCenterAuthStatus.Logout);
            }
        }
        public void ShowAuthenticationTryAlertView()
        {
            Log.Debug("[GameCenterAndroid] not supported API");
        }
        public void SetIntervalTryAlertView(float interval)
        {
            Log.Debug("[GameCenterAndroid] not supported API");
        }
        public void SetEnableAuthenticationView(bool enable)
        {
            Log.Debug("[GameCenterAndroid] not supported API");
        }
        public void LoadProfileImage(string gameCenterId, GameCenterProfile.LoadProfileImageDelegate callback)
        {
            Log.Debug("[GameCenterAndroid] not supported API");
            if (callback != null)
            {
                Result result = new Result ("DRAVELIO_DOMAIN", 196611, "Not supported channel");
                callback(result, null);
            }
        }
        public void LoadProfileThumbnailImage(string gameCenterId, GameCenterProfile.LoadProfileThumbnailImageDelegate callback)
        {
            Log.Debug("[GameCenterAndroid] not supported API");
            if (callback != null)
            {
                Result result = new Result ("DRAVELIO_DOMAIN", 196611, "Not supported channel");
                callback(result, null);
            }
        }
    }
}
