/// <summary>
/// Holds one daily mission group row with its display day, sort order, reward and resource name.
/// </summary>
public class DailyMissionGroupData
{
	public int DISPLAY_DAY;
	public int MISSION_SORT;
	public int DAILY_GROUP_ID;
	public int REWARD_TYPE;
	public int REWARD_ID;
	public int REWARD_VALUE;
	public string RESOURCE = string.Empty;
}
