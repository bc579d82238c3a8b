using System.Collections.Generic;

using PlatformSupport.Collections.ObjectModel;

namespace RuneDungeonData
{
	public class List : IProperty<int>
	{
		//## 던전 목록 Table
		public NmIntImpl DUNGEON_GROUP_ID;          // 던전 그룹
		public NmIntImpl DUNGEON_ID;                // 레벨 던전
		public NmIntImpl DUNGEON_FACTION;           // 소속 진영
		public NmIntImpl DUNGEON_ERA;               // 시대
		public NmIntImpl DUNGEON_LEVEL;             // 단계
		public NmIntImpl DUNGEON_RECOMMEND_TIER;    // 추천 티어
		public string DUNGEON_RESOURCE_LEVEL;    // 사용하는 이미지(미션 문구 포함), 텍스트

		/// <summary>
		/// Keyed by DUNGEON_ID, not by the group. The level dungeon ID identifies each row.
		/// </summary>
		public int GetKey()
		{
			return (int)DUNGEON_ID;
		}
	}
}
