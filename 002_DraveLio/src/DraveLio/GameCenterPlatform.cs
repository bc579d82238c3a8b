/*
 * IGameCenter implementation whose every method is empty: callbacks are never invoked,
 * IsAuthenticated reports false and PlayerId null. Unlike the Android implementation, a caller
 * waiting on a callback here gets no answer at all.
 */
namespace DraveLio
{
    public class GameCenterPlatform : IGameCenter
    {
        /// <summary>
        /// Version reported to the facade's one-time log line.
        /// </summary>
        public string VERSION { get { return "0.0.0.0000"; } }

        public void RequestMyProfile(GameCenter.RequestMyProfileDelegate callback) {}

        public void RequestFriends(GameCenter.RequestFriendsDelegate callback) {}

        public void Authenticate(GameCenter.AuthenticateDelegate callback) {}

        public bool IsAuthenticated() {return false;}

        public string PlayerId() {return null;}

        public void OpenGameCenterApp() {}

        public void ObserveAuthStatus(GameCenter.ObserveAuthStatusDelegate callback) {}

        public void ShowAuthenticationTryAlertView() {}

        public void SetIntervalTryAlertView(float interval) {}

        public void SetEnableAuthenticationView(bool enable) {}

        public void LoadProfileImage(string gameCenterId, GameCenterProfile.LoadProfileImageDelegate callback) {}

        public void LoadProfileThumbnailImage(string gameCenterId, GameCenterProfile.LoadProfileThumbnailImageDelegate callback) {}
    }
}
