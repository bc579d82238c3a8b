/// <summary>
/// Holds one daily mission row, keyed by its mission ID, and builds localized title and description
/// text from string table keys formed with that ID. Each description fills two placeholders. {0} is
/// the mission value, shown as a tier name when the mission type is 11. {1} is the third condition,
/// shown as time text for type 30 and as a grade for type 31.
/// </summary>
public class DailyMissionInfoData : IProperty<int> 
{
	public int DAILY_MISSION_ID;
	public int DAILY_GROUP_ID;
	public int MISSION_Type;
	public int MISSION_Condition1;
	public int MISSION_Condition2;
	public int MISSION_Condition3;
	public int MISSION_Value;
	public int REWARD_TYPE;
	public int REWARD_VALUE;
	public int REWARD_ID;
	public int MISSION_RATIO;

	private readonly string TitleFormat = "DAILY_MISSION_TITLE_DESC_{0}";//미션 명
	public string Title{
		get{
			string title = string.Format(TitleFormat, DAILY_MISSION_ID);
			return StringTable.Get(title);
		}
	}
	
	private readonly string ExplineFormat = "DAILY_MISSION_TASK_DESC_{0}";//미션 설명
	public string Explain{
		get{
			// Both format arguments are always passed; if the table string has fewer placeholders,
			// string.Format ignores the extra ones.
			return string.Format(StringTable.Get(string.Format(ExplineFormat, DAILY_MISSION_ID)),GetExplineParam_1(),GetExplineParam_2());
		}
	}
	private readonly string ExplineFormat2 = "DAILY_MISSION_TASK_DESC_ALERT_{0}";//미션 설명
	public string Explain2{
		get{
			return string.Format(StringTable.Get(string.Format(ExplineFormat2, DAILY_MISSION_ID)),GetExplineParam_1(),GetExplineParam_2());
		}
	}

	public int GetKey(){
		return DAILY_MISSION_ID;
	}

	public string GetExplineParam_1()
	{
		if( MISSION_Type == 11 )
		{
			return StringTable.GetTierName(MISSION_Value);
		}
		else
		{
			return MISSION_Value.ToString();
		}
	}

	public string GetExplineParam_2()
	{
		switch( MISSION_Type )
		{
		case 30:
			return TimeUtil.GetTimeText(MISSION_Condition3);
		case 31:
			return StringTable.GetGrade(MISSION_Condition3);
		default:
			return MISSION_Condition3.ToString();
		}
	}
}
