
namespace RewardData
{
	/// <summary>
	/// Gacha reward row, grouped by GROUP_ID, faction, tier and STEP.
	/// </summary>
	public class BattleGacha
	{
		//## Battle Gacha Table
		public NmIntImpl GROUP_ID; // 그룹ID
		public NmIntImpl FACTION; // 진영
		public NmIntImpl TIER_ID; // 보상티어ID
		public NmIntImpl STEP; // 장
		public NmIntImpl ITEM_TYPE; // 아이템종류
		public NmIntImpl ITEM_VALUE; // 아이템ID
		public NmIntImpl ITEM_COUNT; // 개수
	}
}
