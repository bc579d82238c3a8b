
namespace RuneDungeonData
{
	/// <summary>
	/// Mission card row. SORT_ID gives the order of cards within a group.
	/// </summary>
	public class MissionCard
	{
		//## 던전 미션 카드 Table
		public NmIntImpl DUNGEON_GROUP_ID;          // 던전 그룹
		public NmIntImpl DUNGEON_MISSION_CARD_SORT_ID; // 카드 정렬 순서
		public NmIntImpl DUNGEON_MISSION_CARD_ID;   // 미션카드 ID --> (5000001) 제외
		public NmIntImpl DUNGEON_MISSION_NEXT_CARD_ID; // 미션 카드 제거 시 출력될 미션 카드 ID --> (5000001) 제외
	}
}
