/*
 * A tutorial reward row whose key is its LEADER_ID value, converted to int.
 */
using TORRALOR;

public class TutorialRewardProperty : IProperty<int>
{
    public NmIntImpl LEADER_ID;
    public NmIntImpl TUTORIAL_STAGE;
    public NmIntImpl REWARD_TYPE;
    public NmIntImpl REWARD_VALUE;
    public NmIntImpl REWARD_COUNT;

    public int GetKey()
    {
        return LEADER_ID;
    }
}
