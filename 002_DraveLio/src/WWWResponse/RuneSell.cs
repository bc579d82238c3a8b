/*
 * Resource balances plus the equipment inventory as Login.EquipItem entries.
 */
namespace WWWResponse
{

    public class RuneSell : Resource
    {
        #region LOAD_PARAM
        public Login.EquipItem[] equipment_inventory;
        #endregion
    }
}
