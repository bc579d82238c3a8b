
namespace RewardData
{
	/// <summary>
	/// Defeat reward row for a tier and faction, with item type, value and count.
	/// </summary>
	public class BattleDefeat
	{
		//## Battle Defeat Table
		public NmIntImpl TIER_ID; // 보상티어ID
		public NmIntImpl FACTION; // 진영
		public NmIntImpl ITEM_TYPE; // 아이템종류
		public NmIntImpl ITEM_VALUE; // 아이템ID
		public NmIntImpl ITEM_COUNT; // 개수
	}
}
