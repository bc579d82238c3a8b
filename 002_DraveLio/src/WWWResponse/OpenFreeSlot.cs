/*
 * Reward payload with pack_id, a now timestamp and the slot's MissionPack state.
 */
namespace WWWResponse
{

    public class OpenFreeSlot : Reward
    {
        #region LOAD_PARAM
        public long now;
        public int pack_id;        
        public Login.MissionPack open_slot_info;
        #endregion LOAD_PARAM
    }
}
