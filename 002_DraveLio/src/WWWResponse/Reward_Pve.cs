/*
 * PvE result with balances that default to 0, unlike Reward's, and two nested Reward objects,
 * reward_list and mission_reward_list.
 */
using System;

namespace WWWResponse
{

    [Serializable]
    public class Reward_Pve : Empty
    {
        #region LOAD_PARAM
        // 기본 재화 balance
        public long balance_gold;
        public long balance_cash;
        public long balance_mileage;

        public Reward reward_list;
        public Reward mission_reward_list;
        #endregion
    }
}
