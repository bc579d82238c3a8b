/*
 * Buddy search result holding one BuddyPlayer record and a reason string.
 */
namespace WWWResponse
{
    public class BuddySearch : Empty
    {
        public BuddyPlayer user_info;
        public string reason;
    }
}
