
namespace RuneDungeonData
{
	/// <summary>
	/// Reward row. DUNGEON_REWARD_AMOUNT is the count granted.
	/// </summary>
	public class Reward
	{
		//## 보상 Table
		public NmIntImpl DUNGEON_REWARD_ID;         // 보상 ID
		public NmIntImpl GOODS_TYPE;                // 보상 종류
		public NmIntImpl EQUIP_VALUE;               // 아이템 값
		public NmIntImpl DUNGEON_REWARD_AMOUNT;     // 보상 개수
	}
}
