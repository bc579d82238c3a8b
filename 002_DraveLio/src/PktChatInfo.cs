/// <summary>
/// A chat line with sender details; chatType defaults to NORMAL when it is not set.
/// </summary>
public class PktChatInfo
{
    public long timestamp;
    public eChatType chatType = eChatType.NORMAL;
    public long usn;
    public int clanMemberGrade;
    public string nick;
    public string chatMsg;
    public int extraValue;
    public int leaderCardId;
}
