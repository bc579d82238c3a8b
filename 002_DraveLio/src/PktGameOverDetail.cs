using System.Collections.Generic;

/// <summary>
/// End-of-game result for one player. result uses 1 for win, 2 for draw and 3 for loss. error is 0
/// when normal; for its other codes, listed below, values such as the win or loss may not have been
/// computed.
/// </summary>
public class PktGameOverDetail
{
    public long usn;

    /// <summary>
    /// 승리 팩션
    /// </summary>
    public int winfaction;

    /// <summary>
    /// 내 슬롯
    /// </summary>
    public int slotId;

    /// <summary>
    /// 연승에 의해 완료한 연승 미션의 횟수
    /// </summary>
    public int missionCompleteCnt;

    /// <summary>
    /// 내 승패여부 - 현재 C에선 사용되지 않으나, 차후 게임오버시 본인의 승패에 대한 UI처리를 위해 추가함
    /// </summary>
    public int faction;

    /// <summary>
    /// 현재 연속승리 횟수
    /// </summary>
    public int winCount;

    /// <summary>
    /// 총 플레이 시간
    /// </summary>
    public ulong playedMilliSeconds;

    /// <summary>
    /// 승패 ( 1 = 승리, 2 = 무승부, 3 = 패배 )
    /// </summary>
    public int result;

    /// <summary>
    /// 지급받는 팩 ID
    /// </summary>
    public int packId;

    /// <summary>
    /// 리미티드 팩 여부
    /// </summary>
    public int is_guarantee_pack;

    /// <summary>
    /// 해당 팩의 슬롯 ID
    /// </summary>
    public int packSlotId;

    /// <summary>
    /// 현재 ELO
    /// </summary>
    public int elo;

    /// <summary>
    /// 랭킹 포인트
    /// ( 현재 사용하지 않으며, 랜덤으로 0 or 1 값을 리턴 )
    /// </summary>
    public int rankingPoint;

    /// <summary>
    /// 숙련도
    /// </summary>
    public int tier;

    /// <summary>
    /// 진영 숙련도 변동
    /// </summary>
    public int scoreFactionGrade;

    /// <summary>
    /// Declared as long, while scoreFactionGrade is int, so keep each width when copying between
    /// them.
    /// </summary>
    public long rankingFactionGrade;

    /// <summary>
    /// 현재 멘탈포인트
    /// </summary>
    public int mentalpoint;

    /// <summary>
    /// 게임키
    /// 이키를 리플레이 보기 게임 구입의 조건으로 삼는다.
    /// </summary>
    public string gameKey;

    /// <summary>
    /// 마지막 골드 잔고
    /// </summary>
    public long balanceGold;

    /// <summary>
    /// 마지막 캐시 잔고
    /// </summary>
    public long balanceCash;

    /// <summary>
    /// 보상을 결정하기 위한 전투 수
    /// </summary>
    public int rewardBattleCount;

    /// <summary>
    /// 골드 부스터 지수(gold*0.01f)
    /// </summary>
    public int goldBoosterRate;

    /// <summary>
    /// 레이팅 정산 테스트
    /// </summary>
    public int added_ranking_point;


    /// <summary>
    /// 0 정상
    /// 1 게이트 데이터 처리 에러
    /// 2 존재하지 않는 경기 (승패가 계산 안됨)
    /// 3 존재하지 않는 유저
    /// 4 잘못된 값 조합(만약 연승이 0인데 턴 랭크1일경우 이값)
    /// 5 중복 보상 요청
    ///
    /// </summary>
    public int error;

    /// <summary>
    /// 첫승첫패 보상 패키지 스트럭트
    /// </summary>
    public PktFirstPromotionReward first_promotion_reward;

    /// <summary>
    /// 각 6개의 상태값에 대한 랭킹 정보
    /// </summary>
    public List<PKtRankingInfo> ranking_info;

    /// <summary>
    /// No summary; it starts at 0 when not sent.
    /// </summary>
    public int ranking_type;

    /// <summary>
    /// 랭킹 스코어
    /// </summary>
    public double ranking_score;
    public double ranking_score_prev;


    /// <summary>
    /// The nested reward and the ranking list are created here, so a new instance never holds null
    /// for them.
    /// </summary>
    public PktGameOverDetail()
    {
        first_promotion_reward = new PktFirstPromotionReward();
        ranking_info = new List<PKtRankingInfo>();
    }
}
