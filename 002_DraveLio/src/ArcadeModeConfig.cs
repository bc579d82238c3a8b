/*
 * Holds one arcade mode configuration row: mode id, active date range, success/fail check and
 * reward ids, matching-time group, play type and visibility flag, keyed by UNIQUE_ID through
 * GetKey.
 */
using System;

public class ArcadeModeConfig : IProperty<int>
{
    public int UNIQUE_ID;
    public int MODE_ID;

    public DateTime START_DATE;
    public DateTime END_DATE;

    public int NORMAL_SUCCESS_FAIL_CHECK_ID;
    public int CHALLENGE_SUCCESS_FAIL_CHECK_ID;
    public int ARCADE_NORMAL_REWARD_ID;
    public int ARCADE_CHALLENGE_REWARD;

    public int FREE_MATCHING_TIME_GROUP_ID;

    public int PLAY_TYPE;

    public int MODE_VISIBLE;

    public int GetKey()
    {
        return UNIQUE_ID;
    }
}
