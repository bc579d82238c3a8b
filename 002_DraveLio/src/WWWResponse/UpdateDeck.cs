/*
 * Declares no fields beyond Empty; only the base response comes back.
 */
namespace WWWResponse
{

    public class UpdateDeck : Empty
    {
        #region LOAD_PARAM
        #endregion LOAD_PARAM
    }
}
