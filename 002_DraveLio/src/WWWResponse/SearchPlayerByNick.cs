namespace WWWResponse
{
    using WWWCommand;

    /// <summary>
    /// Search result for one player.
    /// </summary>
    public class SearchPlayerByNick : Empty
    {
        #region LOAD_PARAM
        public BuddyPlayer user_info;
        #endregion
    }
}
