/// <summary>
/// Table row for one tier; the comments give the card grades required and given, the donation
/// period, and per-tier limits.
/// </summary>
public class TierProperty
{
	public NmIntImpl	TIER_CODE;
	public NmIntImpl	TIER_ID;
	public NmIntImpl	TIER_GRADE;
	public NmIntImpl	TIER_POINT;

	// 배틀후 획득 보상
	public NmIntImpl	BATTLE_REWARD_GOLD;	// 골드

	// 티어 보상
	public NmIntImpl	REQUIRE_CARD_GRADE1_VALUE;		// 필요 카드 등급 1 
	public NmIntImpl	REQUIRE_CARD_GRADE2_VALUE;		// 필요 카드 등급 2
	public NmIntImpl	REQUIRE_CARD_GRADE3_VALUE;		// 필요 카드 등급 3
	public NmIntImpl	DONATION_CARD_GRADE1_VALUE;	// 보상 카드 등급 1
	public NmIntImpl	DONATION_CARD_GRADE2_VALUE;	// 보상 카드 등급 2
	public NmIntImpl	DONATION_CARD_GRADE3_VALUE;	// 보상 카드 등급 3
	public NmIntImpl	DONATION_DAY_LIMIT;				// 제공 주기

	public string		LOBBY_BUTTON_IMG;				// 진입버튼 이미지

	// 티어별 제한
	public NmIntImpl	MISSION_DAILY_COUNT;			// 일일퀘스트 배정 갯수
	public NmIntImpl	UNLOCK_CARDPACK;				// 언락 가능 최고 카드팩
	public NmIntImpl	SLOT_MAX;				
}
