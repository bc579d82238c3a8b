/*
 * Adds nothing to Mission, so only the mission fields are read.
 */
namespace WWWResponse
{
    public class ReplayView : Mission
    {
        #region LOAD_PARAM
        // No Param
        #endregion LOAD_PARAM
    }
}
