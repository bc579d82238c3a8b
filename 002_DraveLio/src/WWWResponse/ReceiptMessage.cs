/*
 * Reward payload plus premium_booster and the is_exchange_coin int.
 */
namespace WWWResponse
{
    public class ReceiptMessage : Reward
    {
        #region LOAD_PARAM
        public long premium_booster;
        public int is_exchange_coin;
        #endregion LOAD_PARAM
    }
}
