
namespace RewardData
{
	/// <summary>
	/// Free battle reward row for a tier. RATIO is the probability column.
	/// </summary>
	public class BattleFree
	{
		//## Battle Free Table
		public NmIntImpl TIER_ID; // 보상티어ID
		public NmIntImpl RATIO; // 확률
		public NmIntImpl ITEM_TYPE; // 아이템종류
		public NmIntImpl ITEM_VALUE; // 아이템ID
		public NmIntImpl ITEM_COUNT; // 개수
	}
}
