/*
 * Table row for a guild mission group, looked up by its week id.
 */
using UnityEngine;

public class GuildMissionGroupData : IProperty<int>
{
    public int		GUILD_MISSION_WEEK_ID;
    public int		GUILD_MISSION_GROUP_ID;
    public int		GUILD_MISSION_REWARD_LIMIT_POINT;

    public int GetKey()
    {
        return GUILD_MISSION_WEEK_ID;
    }
}
