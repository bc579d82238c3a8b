/*
 * Response type with no fields of its own beyond its Empty base.
 */
namespace WWWResponse
{
    public class NMChannelChanged : Empty
    {
        #region LOAD_PARAM
        // NO Param
        #endregion LOAD_PARAM
    }
}
