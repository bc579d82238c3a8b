/// <summary>
/// Arcade reward row: tier, goal range from GOAL_MIN to GOAL_MAX, and reward type, value and count.
/// </summary>
public class ArcedeModeReward
{
    public int REWARD_ID;
    public int TIER;
    public int GOAL_MIN;
    public int GOAL_MAX;
    public int REWARD_TYPE;
    public int REWARD_VALUE;
    public int REWARD_COUNT;
}
