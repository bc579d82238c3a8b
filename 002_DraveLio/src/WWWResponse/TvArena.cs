/*
 * Four TV arena responses. TvArenaList returns BattleLog entries, while the good, view and sharing
 * variants add nothing to Mission.
 */
namespace WWWResponse
{

    public class TvArenaList : Empty
    {
        #region LOAD_PARAM
        public BattleLog[] tv_arena;
        #endregion
    }

    public class TvArenaGood : Mission
    {
        #region LOAD_PARAM
        #endregion
    }

    public class TvArenaView : Mission
    {
        #region LOAD_PARAM
        #endregion
    }

    public class TvArenaSharing : Mission
    {
        #region LOAD_PARAM
        #endregion
    }
}
