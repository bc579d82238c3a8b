using System.Collections;
using System.Collections.Generic;

namespace DraveLio
{
    /// <summary>
    /// The Facebook channel: its channel code and the answers of the IFacebook requests. Profiles
    /// come as key/value maps.
    /// </summary>
    public class Facebook
    {
        public static int CHANNEL_CODE = 1;

        public delegate void RequestMyProfileDelegate(Result result, IDictionary profile);
        public delegate void RequestFriendsDelegate(Result result, List<IDictionary> friendProfileList);
        public delegate void InviteFriendsDelegate(Result result, List<string> invitedIdList);
        public delegate void RequestInvitersDelegate(Result result, List<IDictionary> inviterProfileList);
        public delegate void DeleteInvitersDelegate(Result result);
        public delegate void PostPhotoDelegate(Result result);
        public delegate void PostStatusUpdateDelegate(Result result);
        public delegate void RequestProfilesDelegate(Result result, List<IDictionary> profileList);
    }
}
