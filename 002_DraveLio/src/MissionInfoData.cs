/*
 * Holds the data for one mission, keyed by its list id, and is filled from a server mission record
 * through the constructor and Set. Explain and Explain2 pick a localized template by mission id
 * and fill in three values. {0} comes from MISSION_Value, {1} from MISSION_Condition3 and {2} is
 * the card name for MISSION_Condition1. The GetExplainParam helpers choose how each value is
 * rendered from MISSION_Type.
 */
using System;

[Serializable]
public class MissionInfoData : IProperty<int>
{
	public int MISSION_List_ID;

	public int MISSION_Group_ID;

	public int MISSION_Type;

	public int Next_MISSION_ID;

	public int MISSION_Value;

	public int REWARD_TYPE;

	public int REWARD_ID;

	public int REWARD_VALUE;

	public int MISSION_REWARD_TYPE;

	public int REWARD_DISPLAY_OPTION;

	public int MISSION_Condition1;

	public int MISSION_Condition2;

	public int MISSION_Condition3;

	public int MISSION_QUICK_LINK_SCENE;

	public int MISSION_GUIDE_LINK;

	private readonly string TitleFormat = "MISSION_TITLE_DESC_{0}";

	private readonly string ExplineFormat = "MISSION_TASK_DESC_{0}";

	private readonly string ExplineFormat2 = "MISSION_TASK_DESC_ALERT_{0}";

	public string Title => StringTable.Get(string.Format(TitleFormat, MISSION_List_ID));

	/// <summary>
	/// For mission 1203 the template key is "MISSION_TASK_DESC_1203"; Explain2 uses the
	/// "MISSION_TASK_DESC_ALERT_" key with the same three arguments.
	/// </summary>
	public string Explain => string.Format(StringTable.Get(string.Format(ExplineFormat, MISSION_List_ID)), GetExplainParam1(), GetExplainParam2(), GetExplainParam3());

	public string Explain2 => string.Format(StringTable.Get(string.Format(ExplineFormat2, MISSION_List_ID)), GetExplainParam1(), GetExplainParam2(), GetExplainParam3());

	public MissionInfoData()
	{
	}

	public MissionInfoData(WWWResponse.RefreshInfo.Term_mission_info.Mission_info _info)
	{
		MISSION_List_ID = _info.mission_id;
		Set(_info);
	}

	public int GetKey()
	{
		return MISSION_List_ID;
	}

	/// <summary>
	/// Type 11 shows the value as a tier name, and every other type shows the plain number.
	/// </summary>
	private string GetExplainParam1()
	{
		switch (MISSION_Type)
		{
		case 11:
			return StringTable.GetTierName(MISSION_Value);
		default:
			return MISSION_Value.ToString();
		}
	}

	/// <summary>
	/// Condition3 is shown as time text for types 30 and 45, as a grade for 31 and 46, and as a
	/// plain number otherwise.
	/// </summary>
	private string GetExplainParam2()
	{
		switch (MISSION_Type)
		{
		case 30:
		case 45:
			return TimeUtil.GetTimeText(MISSION_Condition3);
		case 31:
		case 46:
			return StringTable.GetGrade(MISSION_Condition3);
		default:
			return MISSION_Condition3.ToString();
		}
	}

	private string GetExplainParam3()
	{
		return StringTable.GetCardName(MISSION_Condition1);
	}

	/// <summary>
	/// Copies every server field except the list id, which only the constructor sets.
	/// MISSION_QUICK_LINK_SCENE and MISSION_GUIDE_LINK are not touched here.
	/// </summary>
	public void Set(WWWResponse.RefreshInfo.Term_mission_info.Mission_info _info)
	{
		Next_MISSION_ID = _info.next_mission_id;
		MISSION_Group_ID = _info.mission_group_id;
		MISSION_Type = _info.mission_type;
		MISSION_Condition1 = _info.condition1;
		MISSION_Condition2 = _info.condition2;
		MISSION_Condition3 = _info.condition3;
		MISSION_Value = _info.mission_value;
		REWARD_TYPE = _info.reward_type;
		REWARD_ID = _info.reward_id;
		REWARD_VALUE = _info.reward_value;
		MISSION_REWARD_TYPE = _info.mission_reward_type;
		REWARD_DISPLAY_OPTION = _info.reward_display_option;
	}
}
