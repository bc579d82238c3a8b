/*
 * Adds nothing to Mission, so the response carries only mission data.
 */
namespace WWWResponse
{

    public class ReplaySharing : Mission
    {
        #region LOAD_PARAM
        // No Param
        #endregion LOAD_PARAM
    }
}
