/*
 * Table row for a guild mission reward; each key combines a mission and a tier.
 */
using UnityEngine;

public class GuildMissionRewardData : IProperty<int>
{
    public int		GUILD_MISSION_ID;
    public int		TIER_ID;
    public int		REWARD_TYPE;
    public int		REWARD_ID;
    public int		REWARD_VALUE;

    public int GetKey()
    {
        // Mission 12 with tier 3 gives 120003; pairs stay distinct as long as TIER_ID is below
        // 10000.
        return GUILD_MISSION_ID * 10000 + TIER_ID;
    }
}
