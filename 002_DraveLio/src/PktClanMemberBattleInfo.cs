/*
 * Describes a battle between clan members, with dark and light teams, scores, server address,
 * challenge flag and replay hash.
 */
using System.Collections.Generic;

public class PktClanMemberBattleInfo
{
    public long timestamp;
    public eBattleStatus status;
    public eMatchMode mode;
    public List<PktClanMemberInfo> teamDark;
    public List<PktClanMemberInfo> teamLight;
    public int invokerId;
    public int darkScore;
    public int lightScore;
    public long battleKey;
    public string ip;
    public int port;
    public long startTime;
    public string battledetail;
    public bool is_challenge;
    public string gameInfo;

    /// <summary>
    /// 리플레이 공유
    /// </summary>
    public string hash;


    /// <summary>
    /// Status and mode start at None and both team lists start empty, so a new instance can be read
    /// without null checks.
    /// </summary>
    public PktClanMemberBattleInfo ()
    {
        status = eBattleStatus.None;
        mode = eMatchMode.None;
        teamDark = new List<PktClanMemberInfo>();
        teamLight = new List<PktClanMemberInfo>();
    }
}
