/// <summary>
/// Pairs an account with its updated points. Both start at 0.
/// </summary>
public class PktRoomUserRankingPoint
{
    /// <summary>
    /// 계정 UID
    /// </summary>
    public long usn;

    /// <summary>
    /// 갱신된 랭킹 포인트
    /// </summary>
    public int rankingPoint;
}
