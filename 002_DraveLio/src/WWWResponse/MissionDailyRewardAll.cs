/*
 * Mission payload with one extra int, mission_point.
 */
namespace WWWResponse
{

    public class MissionDailyRewardAll : Mission
    {
        #region LOAD_PARAM
        public int mission_point;
        #endregion LOAD_PARAM
    }
}
