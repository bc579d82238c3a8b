using PlatformSupport.Collections.ObjectModel;

namespace RuneDungeonData
{
	/// <summary>
	/// Schedule row keyed by DUNGEON_GROUP_ID. It holds up to six drop slots, each a type and ID
	/// pair.
	/// </summary>
	public class Schedule : IProperty<int>
	{
		//## 스케줄 Table
		public NmIntImpl DUNGEON_GROUP_ID;          // 던전 그룹
		public NmIntImpl DUNGEON_ERA;               // 시대
		public NmIntImpl DUNGEON_NEXT;              // 다음 탑 ID

		public NmIntImpl DROP_ITEM_TYPE_1;          // 카드 드랍 정보
		public NmIntImpl DROP_ITEM_ID_1;            // 카드 드랍 정보
		public NmIntImpl DROP_ITEM_TYPE_2;          // 카드 드랍 정보 2
		public NmIntImpl DROP_ITEM_ID_2;            // 카드 드랍 정보 2
		public NmIntImpl DROP_ITEM_TYPE_3;          // 카드 드랍 정보 3
		public NmIntImpl DROP_ITEM_ID_3;            // 카드 드랍 정보 3
		public NmIntImpl DROP_ITEM_TYPE_4;          // 카드 드랍 정보 4
		public NmIntImpl DROP_ITEM_ID_4;            // 카드 드랍 정보 4
		public NmIntImpl DROP_ITEM_TYPE_5;          // 카드 드랍 정보 5
		public NmIntImpl DROP_ITEM_ID_5;            // 카드 드랍 정보 5
		public NmIntImpl DROP_ITEM_TYPE_6;          // 카드 드랍 정보 6
		public NmIntImpl DROP_ITEM_ID_6;            // 카드 드랍 정보 6

		public int GetKey()
		{
			return (int)DUNGEON_GROUP_ID;
		}

		/// <summary>
		/// Zero-based index, so 0 reads DROP_ITEM_TYPE_1 and 5 reads DROP_ITEM_TYPE_6. Any other
		/// index returns -1.
		/// </summary>
		public int GetItemType(int _index)
		{
			switch (_index)
			{
				case 0: return (int)DROP_ITEM_TYPE_1;
				case 1: return (int)DROP_ITEM_TYPE_2;
				case 2: return (int)DROP_ITEM_TYPE_3;
				case 3: return (int)DROP_ITEM_TYPE_4;
				case 4: return (int)DROP_ITEM_TYPE_5;
				case 5: return (int)DROP_ITEM_TYPE_6;
				default: return -1;
			}
		}

		/// <summary>
		/// Same mapping as GetItemType. Index 0 to 5 reads ID_1 to ID_6, and any other index
		/// returns -1.
		/// </summary>
		public int GetItemId(int _index)
		{
			switch (_index)
			{
				case 0: return (int)DROP_ITEM_ID_1;
				case 1: return (int)DROP_ITEM_ID_2;
				case 2: return (int)DROP_ITEM_ID_3;
				case 3: return (int)DROP_ITEM_ID_4;
				case 4: return (int)DROP_ITEM_ID_5;
				case 5: return (int)DROP_ITEM_ID_6;
				default: return -1;
			}
		}
	}
}
