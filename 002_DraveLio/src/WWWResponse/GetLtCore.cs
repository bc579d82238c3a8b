/*
 * Extends Mission with the item_id used, the added_lt_core amount, the card and lt core quantities
 * afterwards, and per-grade card decompose limits.
 */
namespace WWWResponse
{

    public class GetLtCore : Mission
    {
        #region LOAD_PARAM
        public int item_id;        
        public int added_lt_core;
        public int after_card_qty;
        public int after_lt_core_qty;
        public RefreshInfo.CardDecomposeInfo[] card_decompose_info;
        #endregion LOAD_PARAM
    }
}
