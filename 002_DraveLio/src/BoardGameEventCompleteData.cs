/// <summary>
/// Holds one completion reward record; GetKey returns EVENT_ID, so all records of one event share a
/// key.
/// </summary>
public class BoardGameEventCompleteData : IProperty<int>
{
    public int EVENT_ID;
    public int COMPLETE_ID;
    public int COMPLETE_COUNT;
    public int REWARD_TYPE;
    public int REWARD_ID;
    public int REWARD_VALUE;

    public int GetKey()
    {
        return this.EVENT_ID;
    }
}
