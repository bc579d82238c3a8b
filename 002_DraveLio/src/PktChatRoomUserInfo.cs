
/// <summary>
/// A chat room member's usn, nick, clan grade and battle key.
/// </summary>
public class PktChatRoomUserInfo
{
    public long usn;
    public string nick;
    public int clanMemberGrade;

    public long    battleKey;
}
