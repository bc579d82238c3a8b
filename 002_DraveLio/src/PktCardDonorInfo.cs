/// <summary>
/// usn is the player who received the card; donorUsn and donorNick are the giver. There is no
/// constructor, so donorNick is null until set.
/// </summary>
public class PktCardDonorInfo
{
    /// <summary>
    /// 타임스탬프
    /// </summary>
    public long timestamp;

    /// <summary>
    /// 이 카드를 획득한 사람은
    /// </summary>
    public long usn;

    /// <summary>
    /// 이 카드는(선언 포함) 언제 누가 기부 하였는지
    /// </summary>
    public long donorUsn;

    /// <summary>
    /// 닉네임
    /// </summary>
    public string donorNick;

    /// <summary>
    /// 이 카드는 어떤 카드인지
    /// </summary>
    public int cardId;

    /// <summary>
    /// 이 카드를 몇개 획득하였는지
    /// </summary>
    public int cardCnt;
}
