/*
 * Declares no fields; only what Empty defines is returned.
 */
namespace WWWResponse
{

    public class UpdateAiDeckList : Empty
    {
        #region LOAD_PARAM
        #endregion LOAD_PARAM
    }
}
