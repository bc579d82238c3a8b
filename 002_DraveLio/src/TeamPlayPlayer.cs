/// <summary>
/// A player as Team Play knows it: the account number and the nickname.
/// </summary>
public class TeamPlayPlayer
{
    /// <summary>
    /// Both fields are set once in the constructor and never change afterwards.
    /// </summary>
    public readonly long usn;

    public readonly string nick;

    public TeamPlayPlayer(long _usn, string _nick)
    {
        usn = _usn;
        nick = _nick;
    }
}
