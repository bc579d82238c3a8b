/*
 * Numeric IDs 8001 to 8003 for the matching server's server-to-peer calls, plus the list that the
 * Proxy and Stub below report.
 */
namespace MatchingServerS2P
{
    using Nettention.Proud;

    internal class Common
    {
        public const RmiID Authorized = (RmiID)8001;
        public const RmiID CreateRoom = (RmiID)8002;
        public const RmiID RemoveUsn = (RmiID)8003;
        public static RmiID[] RmiIDList = new RmiID[] {
            Authorized,
            CreateRoom,
            RemoveUsn,
        };
    } // class
} // namespace
