/// <summary>
/// One player's kills, deaths and assists in a game room battle, sent with the game-over
/// message.
/// </summary>
public class sKDA
{
    public long usn;
    public int team;
    public int kill;
    public int death;
    public int assist;
}
