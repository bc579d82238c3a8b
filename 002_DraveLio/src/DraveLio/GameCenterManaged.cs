/*
 * Reports Game Center as unavailable. The callback methods queue, through ManagedSdk.Later, a call
 * that passes the NotAvailable failure and nulls for any data. The synchronous queries return
 * false or null, and the view and observer setters do nothing. Nothing is stored, so results never
 * depend on call order, for example Authenticate before IsAuthenticated.
 */
using UnityEngine;

namespace DraveLio
{
    /// <summary>
    ///   IGameCenter implementation. Apple Game Center is unavailable on the
    ///   managed build, so every operation reports failure and the
    ///   authentication query returns false.
    /// </summary>
    public class GameCenterManaged : IGameCenter
    {
        private static Result NotAvailable()
        {
            return ManagedSdk.Fail(196609, 0, "Game Center is not available");
        }

        public string VERSION
        {
            get { return "0.0.0.0000"; }
        }

        public void RequestMyProfile(GameCenter.RequestMyProfileDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable(), null);
            });
        }

        public void RequestFriends(GameCenter.RequestFriendsDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                // This callback takes two data arguments, and both are null here.
                if (callback != null)
                    callback(NotAvailable(), null, null);
            });
        }

        public void Authenticate(GameCenter.AuthenticateDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable());
            });
        }

        /// <summary>
        /// Stays false even after Authenticate, because authentication never succeeds and nothing
        /// records it.
        /// </summary>
        public bool IsAuthenticated()
        {
            return false;
        }

        public string PlayerId()
        {
            // Callers get null, not an empty string, for the player id.
            return null;
        }

        public void OpenGameCenterApp()
        {
        }

        /// <summary>
        /// The callback is neither stored nor called, so observers never hear of a status change.
        /// </summary>
        public void ObserveAuthStatus(GameCenter.ObserveAuthStatusDelegate callback)
        {
        }

        public void ShowAuthenticationTryAlertView()
        {
        }

        public void SetIntervalTryAlertView(float interval)
        {
        }

        public void SetEnableAuthenticationView(bool enable)
        {
        }

        public void LoadProfileImage(string gameCenterId, GameCenterProfile.LoadProfileImageDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable(), null);
            });
        }

        public void LoadProfileThumbnailImage(string gameCenterId, GameCenterProfile.LoadProfileThumbnailImageDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(NotAvailable(), null);
            });
        }
    }
}
