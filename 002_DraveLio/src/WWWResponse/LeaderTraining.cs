/*
 * Training result on top of Mission. deduct_result records gold and item quantities before and
 * after the charge, plus payment_mode. Two ints identify the updated training and foil training
 * entries.
 */
using System;

namespace WWWResponse
{
    public class LeaderTraining : Mission
    {
        #region LOAD_PARAM
        /// <summary>
        /// 비용 차감 정보
        /// </summary>
        [Serializable]
        public class DeductResult : Empty
        {
            public int before_gold;
            public int after_gold;
            public int before_item_qty;
            public int after_item_qty;
            public int payment_mode;
        }

        public DeductResult deduct_result;
        public int updated_training_idx;
        public int updated_foil_training_id;
        #endregion LOAD_PARAM
    }
}
