/// <summary>
/// 보상 팝업 뛰어지는 각각의 정산 결과
/// 각각의 보상이 모두 끝나고, 이벤트 타입이 정해지는 경우 생성됨.
/// </summary>
public class BettingRewardWrapper
{
    public WWWResponse.Reward Response;

    public WWWResponse.BattleLog Log;

    public int PickFactionId;

    public int ResultFactionId;


    public bool IsSuccess
    {
        get
        {
            // Success means the picked faction equals the resulting faction.
            return PickFactionId == ResultFactionId;
        }
    }
}
