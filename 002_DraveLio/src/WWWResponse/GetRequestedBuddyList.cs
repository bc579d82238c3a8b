/*
 * Response carrying rbox_list, an array of BuddyPlayer records.
 */
namespace WWWResponse
{

    public class GetRequestedBuddyList : Empty
    {
        public BuddyPlayer[] rbox_list;
    }
}
