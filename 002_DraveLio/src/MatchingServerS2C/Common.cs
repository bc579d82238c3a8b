/*
 * Numeric message IDs for the matching server's server-to-client calls. The nine IDs run in
 * sequence from 6001 to 6009. RmiIDList collects them so a proxy or stub can report every ID it
 * owns.
 */
namespace MatchingServerS2C
{
    using Nettention.Proud;

    internal class Common
    {
        public const RmiID LoginResult = (RmiID)6001;
        public const RmiID ConnectToServer = (RmiID)6002;
        public const RmiID MatchedUserList = (RmiID)6003;
        public const RmiID ChangeDeckResult = (RmiID)6004;
        public const RmiID FreeMatchingOptionResult = (RmiID)6005;
        public const RmiID MatchingCancelResult = (RmiID)6006;
        public const RmiID Pong = (RmiID)6007;
        public const RmiID CloseReason = (RmiID)6008;
        public const RmiID CheckServer = (RmiID)6009;
        /// <summary>
        /// Lists every ID above once, in ID order; an ID missing here is not reported through this
        /// list.
        /// </summary>
        public static RmiID[] RmiIDList = new RmiID[] {
            LoginResult,
            ConnectToServer,
            MatchedUserList,
            ChangeDeckResult,
            FreeMatchingOptionResult,
            MatchingCancelResult,
            Pong,
            CloseReason,
            CheckServer,
        };
    } // class
} // namespace
