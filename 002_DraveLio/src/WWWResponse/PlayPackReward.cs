/*
 * Reward payload plus pack_id, premium_booster and the slot's MissionPack state.
 */
namespace WWWResponse
{

    public class PlayPackReward : Reward
    {
        #region LOAD_PARAM
        public int pack_id;
        public long premium_booster;        
        public Login.MissionPack open_slot_info;
        #endregion LOAD_PARAM
    }
}
