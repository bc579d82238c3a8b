/// <summary>
/// 373 리더가 되살아  날때 통신 되는 패킷입니다.
/// </summary>
public class PktLeaderReconnectInfo
{
    /// <summary>
    /// 리더의 배틀 레코드 정보
    /// </summary>
    public PktLeaderBattleRecord battleRecord;
    /// <summary>
    /// 리더의 되살하기 대기 시간
    /// </summary>
    public float ReviveCoolTime;

    /// <summary>
    /// battleRecord is created up front so it is never null. ReviveCoolTime starts at 0.
    /// </summary>
    public PktLeaderReconnectInfo()
    {
        battleRecord = new PktLeaderBattleRecord();
    }
}
