/*
 * Returns one int, current_slot_info_no.
 */
namespace WWWResponse
{
    public class RuneChangeCurrentPageNo : Empty
    {
        #region LOAD_PARAM
        public int current_slot_info_no;
        #endregion
    }
}
