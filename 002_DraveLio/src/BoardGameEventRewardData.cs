/// <summary>
/// Holds one board reward record; GetKey returns EVENT_ID, so records for every board and move of
/// one event share a key.
/// </summary>
public class BoardGameEventRewardData : IProperty<int>
{
    public int EVENT_ID;
    public int BOARD_GROUP_ID;
    public int BOARD_ID;
    public int BOARD_MOVE_ID;
    public int REWARD_TYPE;
    public int REWARD_ID;
    public int REWARD_VALUE;

    public int GetKey()
    {
        return this.EVENT_ID;
    }
}
