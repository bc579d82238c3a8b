/*
 * Declares no fields; the response carries only what Empty defines.
 */
namespace WWWResponse
{
    public class RequestBuddy : Empty
    {
        #region LOAD_PARAM
        // NO Param
        #endregion LOAD_PARAM
    }
}
