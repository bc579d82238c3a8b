using System.Collections.Generic;

/// <summary>
/// 매칭서버에서 사용되는 간이 유저 정보
/// </summary>
public class PktMatchUserSimpleInfo
{
    /// <summary>
    /// 유저 uid
    /// </summary>
    public long usn;
    /// <summary>
    /// 리더 아이디
    /// </summary>
    public int leaderCardId;
    /// <summary>
    /// 포일 
    /// </summary>
    public int foilID;
    /// <summary>
    /// 유저 닉네임
    /// </summary>
    public string nick;
    /// <summary>
    /// 진영
    /// </summary>
    public int faction;
    /// <summary>
    /// 길드?
    /// </summary>
    public long clanNo;
    /// <summary>
    /// 길드 등급
    /// </summary>
    public int clanMemberGrade;
    /// <summary>
    /// 덱정보
    /// </summary>
    public List<int> deckinfo;
    /// <summary>
    /// 길드 이름
    /// </summary>
    public string clanName;
    /// <summary>
    /// 숙련도
    /// </summary>
    public int tierCode;
    /// <summary>
    /// 숙련도 점수
    /// </summary>
    public int ladder_rank;

    /// <summary>
    /// Starts at None until the matching server fills it.
    /// </summary>
    public eMatchMode mode = eMatchMode.None;

    public int elo;

    /// <summary>
    /// deckinfo is created empty; the other fields keep their defaults.
    /// </summary>
    public PktMatchUserSimpleInfo()
    {
        deckinfo = new List<int>();
    }
}
