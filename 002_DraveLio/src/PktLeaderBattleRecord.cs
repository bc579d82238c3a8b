/// <summary>
/// 369 리더의 사망 시 데이터 주고 받기 위한 패킷 , 기록 리로딩패킷 이자 카드 성격 변경 게임 오버 에서도 사용 될 예정입니다
/// </summary>
public class PktLeaderBattleRecord
{
    /// <summary>
    /// Usn and LeaderId identify the owner. All counters below are plain ints.
    /// </summary>
    public long Usn;
    public int LeaderId;

    /// <summary>
    /// 내게 가한 리더 킬수
    /// </summary>
    public int EnemyLeaderKillCount;

    /// <summary>
    /// 내게 가한 타워 킬수
    /// </summary>
    public int EnemyTowerKillCount;

    /// <summary>
    /// 저게 가한 리더 킬수
    /// </summary>
    public int LeaderDieCount;

    /// <summary>
    /// 내게 가힌 넥서스 파괴수
    /// </summary>
    public int EnemyNexusKillCount;

    /// <summary>
    /// 액티브 스킬 사용 횟수
    /// </summary>
    public int ActiveSkillUseCount;

    /// <summary>
    /// 체력팩 획득 수
    /// </summary>
    public int GetHpPackGainCount;

    /// <summary>
    /// 유니크 스쿼드 카드 소환 횟수
    /// </summary>
    public int SummonUniqueSquadCardCount;

    /// <summary>
    /// 에픽 스쿼드 카드 소환 횟수
    /// </summary>
    public int SummonEpicSquadCardCount;

    /// <summary>
    /// 레어 스퀴드 카드 소환 횟수
    /// </summary>
    public int SummonRareSquadCardCount;

    /// <summary>
    /// 커먼 스쿼드 카드 소환 횟수
    /// </summary>
    public int SummonCommonSquadCardCount;

    /// <summary>
    /// 되살아 났을때 하얀색이 되면 이값을 이용해 보정함
    /// </summary>
    public int pad_dummy;

    /// <summary>
    /// Empty on purpose. Every counter starts at 0, which is the state before any kill, death,
    /// skill use or summon is counted.
    /// </summary>
    public PktLeaderBattleRecord()
    {
    }
}
