using System;

namespace WWWResponse
{
    /// <summary>
    /// Serializable bundle of reward value, reward info array and reward item.
    /// </summary>
    [Serializable]
    public class RewardDatas
    {
        public RewardValue  reward_value;
        public RewardInfo[] reward_info;
        public RewardItem   reward_item;
    }
}
