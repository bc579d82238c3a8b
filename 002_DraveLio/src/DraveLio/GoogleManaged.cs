/*
 * Turns every Google call into a failure or a fixed value. Authenticate, RequestMyProfile and
 * RequestFriends each queue a failure callback through ManagedSdk.Later, and the plus-scope flag
 * is not stored.
 */
namespace DraveLio
{
    /// <summary>
    ///   IGoogle implementation. Google sign-in, profile and friends requests are
    ///   not available and report failure; the plus-scope setting is ignored.
    /// </summary>
    public class GoogleManaged : IGoogle
    {
        public string VERSION
        {
            get { return "1.2.0.4003.18"; }
        }

        public void SetAddPlusScope(bool add)
        {
        }

        /// <summary>
        /// Returns false whatever SetAddPlusScope was given, because SetAddPlusScope keeps nothing.
        /// </summary>
        public bool GetAddPlusScope()
        {
            return false;
        }

        public void Authenticate(Google.AuthenticateDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                // Sign-in fails with code 131073, unlike the 196609 used by the profile and
                // friends requests.
                if (callback != null)
                    callback(ManagedSdk.Fail(131073, 0, "Google sign-in is not available"));
            });
        }

        public void RequestMyProfile(Google.RequestMyProfileDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Fail(196609, 0, "not available"), null);
            });
        }

        public void RequestFriends(Google.RequestFriendsDelegate callback)
        {
            ManagedSdk.Later(() =>
            {
                if (callback != null)
                    callback(ManagedSdk.Fail(196609, 0, "not available"), null, null);
            });
        }
    }
}
