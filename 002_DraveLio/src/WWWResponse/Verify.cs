/*
 * Declares no fields of its own; the response is just its Empty base.
 */
namespace WWWResponse
{
    public class Verify : Empty
    {
        #region LOAD_PARAM
        #endregion LOAD_PARAM
    }
}
