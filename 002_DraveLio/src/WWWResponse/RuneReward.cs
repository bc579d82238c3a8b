/*
 * Rune reward pair read by Reward.RewardRuneList and RewardRuneMaterialList. equip holds
 * RewardRune items, each exposing item_id and isn through IRewardEquipItem. material holds
 * RewardRuneMaterial items, each exposing item_id and item_count through IRewardCommonItem.
 */
using System;

namespace WWWResponse
{
    [Serializable]
    public class RuneReward
    {
        [Serializable]
        public class RewardRune : IRewardEquipItem
        {
            /// <summary>
            /// Read-only passthroughs: changing item_id or isn changes what RewardID and RewardISN
            /// return.
            /// </summary>
            public int RewardID
            {
                get
                {
                    return item_id;
                }
            }
            public long RewardISN
            {
                get
                {
                    return isn;
                }
            }

            public int item_id;
            public long isn;
        }

        [Serializable]
        public class RewardRuneMaterial : IRewardCommonItem
        {
            public int RewardID
            {
                get
                {
                    return item_id;
                }
            }
            public int RewardCount
            {
                get
                {
                    return item_count;
                }
            }

            public int item_id;
            public int item_count;
        }

        public RewardRune[] equip;
        public RewardRuneMaterial[] material;
    }

}
