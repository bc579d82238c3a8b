/// <summary>
/// One member entry in the teamDark and teamLight lists of PktClanMemberBattleInfo.
/// </summary>
public class PktClanMemberInfo
{
    public long usn;
    public string nick;
    public int leader_card_id;
    public int level;
    public int tiercode;
    public int ladder_rank;
    /// <summary>
    /// 리플레이 공유
    /// </summary>
    public string hash;
    /// <summary>
    /// 리플레이 공유
    /// </summary>
    public string time_stamp;

    /// <summary>
    /// 세이브 공유
    /// </summary>
    public int leader_foil_id;
}
