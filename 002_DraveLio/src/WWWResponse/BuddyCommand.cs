/*
 * Result of a buddy action: pending friend-request count, a reason text and a retry_after value.
 */
namespace WWWResponse
{
    public class BuddyCommand : Empty
    {
        public int friend_request_count;
        public string reason;
        public int retry_after;
    }
}
