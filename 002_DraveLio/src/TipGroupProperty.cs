/// <summary>
/// Row linking a tip group to its type, emphasis and tier.
/// </summary>
public class TipGroupProperty
{
	public int TIP_GROUP_ID;		// 팁 그룹 ID
	public int TIP_TYPE;		// 팁 타입 1 : 배틀팁, 2 : 로딩팁
	public int TIP_USER_TYPE;	// 팁 유저타입 1 : 보통, 2 : 강조
	public int TIP_TIER;		// 유저 티어
}
