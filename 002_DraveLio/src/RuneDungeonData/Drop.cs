
namespace RuneDungeonData
{
	/// <summary>
	/// Row of the rune dungeon drop table. It has no key, unlike List and Schedule.
	/// </summary>
	public class Drop
	{
		//## 드랍 Table
		public NmIntImpl DUNGEON_ID;                // 레벨 던전
		public NmIntImpl DUNGERON_REWARD_TYPE;      // 보상 지급 타입
		public NmIntImpl GOODS_TYPE;                // 아이템 타입
		public NmIntImpl EQUIP_VALUE;               // 아이템 값
		public NmIntImpl EQUIP_MIN_GRADE;           // 아이템 최소 등급
		public NmIntImpl EQUIP_MAX_GRADE;           // 아이템 최대 등급
	}
}
