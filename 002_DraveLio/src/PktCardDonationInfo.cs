/// <summary>
/// RMI_W2C_NotifyHistory 에서 넘어오는 패킷
/// </summary>
public class PktCardDonationInfo
{
    /// <summary>
    /// 타임스탬프
    /// </summary>
    public long timestamp;

    /// <summary>
    /// eCardDonationType.Donation: 일반 기부(기본 값)
    /// eCardDonationType.Declaration: 선언
    /// eCardDonationType.Secret: 시크릿 기부
    /// </summary>
    public eCardDonationType cardDonationType;

    /// <summary>
    /// 이벤트
    /// 기부 요청에서 응답한 경우: 0 or 기부 요청한 사람의 ID
    /// </summary>
    public long donationUsn;

    /// <summary>
    /// 이벤트
    /// 기부 요청에서 응답한 경우: 시도 횟수(0~3)
    /// 대상: Caller/Target
    /// </summary>
    public int totalDonationCount;
    
    /// <summary>
    /// 이 카드를 획득한 사람은
    /// </summary>
    public long usn;
    
    /// <summary>
    /// 닉네임
    /// </summary>
    public string nick;

    /// <summary>
    /// 카드 이름
    /// </summary>
    public int cardId;

    /// <summary>
    /// 획득한 수량
    /// </summary>
    public int cardCnt;

    /// <summary>
    /// 최대 수량 : 일반 카드, 리미티드 카드 = 3
    /// </summary>
    public int maxCard;

    /// <summary>
    /// 최초 기부시: 초기 값
    /// =============================================
    /// 획득 정보
    /// 최대 수량 : 일반 카드, 리미티드 카드 = 3
    /// </summary>
    public int totalCardCnt;

    /// <summary>
    /// 초기 발생 값
    /// </summary>
    public long initTimestamp;

    /// <summary>
    /// Only cardDonationType gets an explicit default, and it matches its doc. Every other field
    /// starts at 0 or null, so an unfilled packet reads as a plain donation with no card and no
    /// timestamps.
    /// </summary>
    public PktCardDonationInfo()
    {
        cardDonationType = eCardDonationType.Donation;
    }
}
