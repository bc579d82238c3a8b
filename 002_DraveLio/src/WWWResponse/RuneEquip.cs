/*
 * Mission payload with EraSkill.EraSetInfo entries and a Login.EquipItem inventory.
 */
namespace WWWResponse
{

    public class RuneEquip : Mission
    {
        #region LOAD_PARAM
        public EraSkill.EraSetInfo[] era_info;
        public Login.EquipItem[] equipment_inventory;
        #endregion
    }
}
