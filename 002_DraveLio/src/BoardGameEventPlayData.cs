/// <summary>
/// Holds one play settings record of a board game event, with a move distance range and per-move
/// costs; GetKey returns EVENT_ID.
/// </summary>
public class BoardGameEventPlayData : IProperty<int>
{
    public int EVENT_ID;
    public string EVENT_DESC = string.Empty;
    public int MARKER_ID;
    public int MOVE_DISTANCE_MIN;
    public int MOVE_DISTANCE_MAX;
    public int FUEL_TO_MOVE;
    public int CRYSTAL_TO_MOVE;

    public int GetKey()
    {
        return this.EVENT_ID;
    }
}
