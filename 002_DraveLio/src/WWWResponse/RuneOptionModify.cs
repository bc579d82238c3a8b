/*
 * Resource balances plus the equip item id before and after modification.
 */
namespace WWWResponse
{
    public class RuneOptionModify : Resource
    {
        #region LOAD_PARAM
        public int old_equip_item_id;
        public int new_equip_item_id;
        #endregion
    }
}
