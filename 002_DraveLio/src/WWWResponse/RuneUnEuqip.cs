/*
 * Same two fields as RuneEquip, but built on Resource instead of Mission.
 */
namespace WWWResponse
{

    public class RuneUnEuqip : Resource
    {
        #region LOAD_PARAM
        public EraSkill.EraSetInfo[] era_info;
        public Login.EquipItem[] equipment_inventory;
        #endregion
    }
}
