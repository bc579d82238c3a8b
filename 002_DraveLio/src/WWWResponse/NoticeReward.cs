/*
 * Reward payload plus dark_exp, light_exp and premium_booster, all longs.
 */
namespace WWWResponse
{
    public class NoticeReward : Reward
    {
        #region LOAD_PARAM
        public long dark_exp     ;
        public long light_exp    ;
        public long premium_booster;
        #endregion LOAD_PARAM
    }
}
