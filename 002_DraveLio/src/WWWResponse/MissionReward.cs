/*
 * Reward payload with an extra mission_point; Login and UserInfo also carry mission_point.
 */
namespace WWWResponse
{
    public class MissionReward : Reward
    {
        #region LOAD_PARAM
        public int mission_point;
        #endregion LOAD_PARAM
    }
}
