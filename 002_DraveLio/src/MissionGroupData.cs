/*
 * Holds the data for one mission group, keyed by its group id. It is filled from a server
 * term-mission record. The constructor fixes the key, while Set copies the remaining fields from
 * that record and can be called again later to refresh them. Title and Explain are looked up from
 * the string table.
 */
using System;

[Serializable]
public class MissionGroupData : IProperty<int>
{
	public int MISSION_Group_ID;

	public int MISSION_START_ID;

	public int MISSION_NEXT_Group_ID;

	public int MISSION_GROUP_Type;

	public string RESOURCE_URL;

	public string RESOURCE;

	public DateTime DISPLAY_START;

	public DateTime DISPLAY_END;

	private readonly string TitleFormat = "MISSION_GROUP_DESC_{0}";

	/// <summary>
	/// Both Title and Explain build the key "MISSION_GROUP_DESC_" followed by the group id, so for
	/// group 12 they look up the same entry.
	/// </summary>
	public string Title => StringTable.Get(string.Format(TitleFormat, MISSION_Group_ID));

	public string Explain => StringTable.Get(string.Format(TitleFormat, MISSION_Group_ID));

	public MissionGroupData()
	{
	}

	public MissionGroupData(WWWResponse.RefreshInfo.Term_mission_info _group)
	{
		MISSION_Group_ID = _group.group_id;
		Set(_group);
	}

	public int GetKey()
	{
		return MISSION_Group_ID;
	}

	/// <summary>
	/// Does not touch MISSION_Group_ID, so a refresh keeps the key. Display times are converted
	/// from server timestamps to DateTime.
	/// </summary>
	public void Set(WWWResponse.RefreshInfo.Term_mission_info _group)
	{
		MISSION_NEXT_Group_ID = _group.next_group_id;
		MISSION_START_ID = _group.mission_start_id;
		MISSION_GROUP_Type = _group.group_type;
		DISPLAY_START = TimeUtil.GetDateTimeFromTimestamp(_group.display_start);
		DISPLAY_END = TimeUtil.GetDateTimeFromTimestamp(_group.display_end);
		RESOURCE_URL = _group.resource_url;
		RESOURCE = _group.resource;
	}
}
