/*
 * Resource balances plus equipment slot capacity before and after expansion.
 */
namespace WWWResponse
{
    public class RuneInventorySlotExpend : Resource
    {
        #region LOAD_PARAM
        public int before_max_equipment_slots;
        public int current_max_equipment_slots;
        #endregion
    }
}
