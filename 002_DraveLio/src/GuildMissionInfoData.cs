using UnityEngine;

public class GuildMissionInfoData : IProperty<int>
{
    readonly string TitleFormat = "MISSION_GROUP_DESC_{0}";

    public int		GUILD_MISSION_ID;
    public int		GUILD_MISSION_GROUP_ID;
    public int		MISSION_Type;
    public int		MISSION_Condition1;
    public int		MISSION_Condition2;
    public int		MISSION_Value;
    public int		MISSION_SUM_Value;

    /// <summary>
    /// The lookup key is a format string, with the mission id filling {0}.
    /// </summary>
    public string Title
    {
        get
        {
            return StringTable.Get(string.Format(TitleFormat, GUILD_MISSION_ID));
        }
    }

    public int GetKey()
    {
        return GUILD_MISSION_ID;
    }
}
