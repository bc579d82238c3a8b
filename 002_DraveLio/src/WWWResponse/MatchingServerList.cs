/*
 * List of matching servers, each with ip, port, current user count, region and a ping value.
 */
using System;

namespace WWWResponse
{
    public class MatchingServerList : Empty
    {
        #region LOAD_PARAM
        [Serializable]
        public struct MatchingServer
        {
            public string ip;
            public int    port;
            public int    user_cnt;
            public string region;
            public int    ping;
        }

        public MatchingServer[] matching_server_list;
        #endregion LOAD_PARAM
    }
}
