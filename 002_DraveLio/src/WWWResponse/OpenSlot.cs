/*
 * Adds nothing to Reward; the whole response is read as a Reward.
 */
namespace WWWResponse
{
    public class OpenSlot : Reward
    {
        #region LOAD_PARAM
        #endregion LOAD_PARAM
    }
}
