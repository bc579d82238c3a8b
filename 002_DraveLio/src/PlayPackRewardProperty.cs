
/// <summary>
/// Reward row whose key is the middle two digits of REWARD_ID, so 30512 gives 5; sorting compares
/// the full REWARD_ID.
/// </summary>
public class PlayPackRewardProperty : IProperty<int>, System.IComparable<PlayPackRewardProperty>
{
    //Key
    public NmIntImpl REWARD_ID;

    //Value
    public NmIntImpl REWARD_TYPE;
    public NmIntImpl REWARD_VALUE;
    public NmIntImpl REWARD_CNT;

    public int GetKey ()
    {
        return REWARD_ID / 100 % 100;
    }

    public int CompareTo(PlayPackRewardProperty _other)
    {
        return REWARD_ID.Value.CompareTo((int)_other.REWARD_ID);
    }
}
