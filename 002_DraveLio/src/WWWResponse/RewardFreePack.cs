/*
 * Mission payload with reward_info, reward_value, and a full Reward nested as reward_item.
 */
namespace WWWResponse
{
    public class RewardFreePack : Mission
    {
        #region LOAD_PARAM
        public RewardInfo[] reward_info;
        public Reward reward_item;
        public RewardValue reward_value;
        #endregion LOAD_PARAM
    }
}
