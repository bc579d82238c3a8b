/*
 * Returns one BuddyPlayer as user_info, like BuddySearch but without a reason.
 */
namespace WWWResponse
{

    public class SearchPlayerByNick : Empty
    {
        #region LOAD_PARAM
        public BuddyPlayer user_info;
        #endregion
    }
}
