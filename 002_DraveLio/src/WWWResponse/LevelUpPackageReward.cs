/*
 * Adds no fields; the level-up package response is read entirely as Reward.
 */
namespace WWWResponse
{
    public class LevelUpPackageReward : Reward
    {
        #region LOAD_PARAM
        #endregion LOAD_PARAM
    }
}
