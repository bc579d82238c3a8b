// 공유된 리플레이 정보 패킷.

public class PktSharingReplay
{
    public long usn;
    public string nick;
    public int type;
    public int tier;
    public long timestamp;
    /// <summary>
    /// The replay id and battle details arrive as plain strings, unlike the numeric fields above.
    /// </summary>
    public string replay_id;
    public string battleInfo;
    public string sharingMsg;
}
