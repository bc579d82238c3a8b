
namespace RuneDungeonData
{
    /// <summary>
    /// Stage row linking a dungeon group and level dungeon to a stage ID.
    /// </summary>
    public class Stage
    {
        //## 스테이지 Table
        public NmIntImpl DUNGEON_GROUP_ID;          // 던전 그룹
        public NmIntImpl DUNGEON_ID;                // 레벨 던전 아이디
        public NmIntImpl DUNGEON_STAGE_ID;          // 스테이지 ID
		}
}
