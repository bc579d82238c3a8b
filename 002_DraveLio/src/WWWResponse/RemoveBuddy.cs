/*
 * Carries one BuddyRemoveState value as remove_state.
 */
namespace WWWResponse
{

    public class RemoveBuddy : Empty
    {
        #region LOAD_PARAM        
        public BuddyRemoveState remove_state;
        #endregion LOAD_PARAM
    }
}
