/*
 * Reward payload that extends Mission and exposes it through IRewardCardPack and IBalanceResource.
 * balance_* fields hold balances and added_* fields the granted amounts. The Reward* properties
 * map those raw fields, together with the card, rune and common-material arrays, onto the
 * interfaces. Many responses derive from Reward, and Reward_Pve and RewardFreePack nest it as a
 * field.
 */
using System;

namespace WWWResponse
{

    [Serializable]
    public class Reward : Mission, IRewardCardPack, IBalanceResource
    {
        #region LOAD_PARAM
        /// <summary>
        /// class Term와 다름 2016.03.08 서버 검토 끝난 상황
        /// </summary>
        [Serializable]
        public class Term
        {
            public int term_id;
            public int goods_type;
            public int term_value;
            public long term_time;
            public long expire_time;
        }

        [Serializable]
        public class Slot
        {
            public int slot_id;
            public long slot_time;
        }

        // 기본 재화 balance
        public long balance_gold = -9223372036854775808L;
        /// <summary>
        /// Like balance_gold, each balance starts at long.MinValue. A payload that omits it leaves
        /// a value that differs from a real zero balance, whereas Reward_Pve's balances default to
        /// 0.
        /// </summary>
        public long balance_cash = -9223372036854775808L;
        public long balance_mileage = -9223372036854775808L;

        public long added_gold;
        public long added_cash;
        public long added_mileage;
        public int balance_coin;
        public int added_coin_id;
        public int added_coin;
        public int added_fuel;
        public int fuel_count;

        /// <summary> 기본 재화 balance </summary>
        public long Gold    { get { return balance_gold; } }

        /// <summary> 기본 재화 balance </summary>
        public long Cash    { get { return balance_cash; } }

        /// <summary> 기본 재화 balance </summary>
        public long Mileage { get { return balance_mileage; } }
        #endregion LOAD_PARAM

        /// <summary>
        /// Virtual so subclasses can supply another source; here each maps straight to its added_*
        /// field.
        /// </summary>
        public virtual long RewardGold { get { return added_gold; } }
        public virtual long RewardCash { get { return added_cash; } }
        public virtual long RewardMileage { get { return added_mileage; } }

        public AddedCard[] card_list;
        /// <summary>
        /// Returns card_list itself through array covariance. No copy is made, and storing a
        /// non-AddedCard element into the returned array throws ArrayTypeMismatchException.
        /// </summary>
        public virtual IRewardCard[] RewardCardList { get {return card_list;} }

        public Term[] term_list;
        public Slot[] slot_list;

        /// <summary>
        /// When rune_list is null, both rune properties return null; otherwise they hand out
        /// rune_list.equip and rune_list.material directly, and those arrays may themselves be
        /// null.
        /// </summary>
        public virtual IRewardEquipItem[] RewardRuneList { get { return rune_list == null ? null : rune_list.equip; } }
        public virtual IRewardCommonItem[] RewardRuneMaterialList { get { return rune_list == null ? null : rune_list.material; } }

        public RuneReward rune_list;

        public CommonMaterial[] common_material_list;
        public virtual IRewardCommonItem[] RewardCommonItemList { get {return common_material_list;} }

        /// <summary>
        /// The int fields added_coin_id and added_coin widen to long here.
        /// </summary>
        public long RewardEventCoinID { get { return added_coin_id; } }
        public long RewardEventCoin { get { return added_coin; } }
    }
}
