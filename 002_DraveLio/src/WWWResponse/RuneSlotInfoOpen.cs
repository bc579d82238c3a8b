/*
 * Resource balances plus one int, open_slot_info_no.
 */
namespace WWWResponse
{
    public class RuneSlotInfoOpen : Resource
    {
        #region LOAD_PARAM
        public int open_slot_info_no;
        #endregion
    }
}
