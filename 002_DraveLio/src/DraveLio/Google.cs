using System.Collections;
using System.Collections.Generic;

namespace DraveLio
{
    /// <summary>
    /// The Google channel: its channel code and the answers of the IGoogle requests.
    /// </summary>
    public class Google
    {
        public static int CHANNEL_CODE = 2;

        public delegate void AuthenticateDelegate(Result result);
        public delegate void RequestMyProfileDelegate(Result result, IDictionary profile);
        public delegate void RequestFriendsDelegate(Result result, List<IDictionary> appFriendProfileList, List<IDictionary> nonAppFriendProfileList);
    }
}
