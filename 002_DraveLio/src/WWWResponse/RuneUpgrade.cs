/*
 * Resource balances plus the upgrade outcome: a success bool, item id and grade before and after,
 * and era set info.
 */
namespace WWWResponse
{
    public class RuneUpgrade : Resource
    {
        #region LOAD_PARAM
        public bool upgrade_success_flag;        
        public int new_equip_id;
        public int new_equip_grade;
        public int old_equip_id;
        public int old_equip_grade;
        public EraSkill.EraSetInfo[] era_info;
        #endregion
    }
}
