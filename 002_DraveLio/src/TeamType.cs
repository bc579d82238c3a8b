using UnityEngine;
/// <summary>
/// 파급 
/// </summary>
public enum TeamType
{
    Dark = 0,
    Light = 1,
    None = 2,
};

public static class TeamTypeExtension
{
    public static int ToInt(this TeamType value)
    {
        return (int)value;
    }

    /// <summary>
    /// Flips bit 0, so Dark(0) and Light(1) swap; None(2) maps to 3, which is not a defined member.
    /// </summary>
    public static TeamType Enemy(this TeamType value)
    {
        return (TeamType)((int)value ^ 1);
    }

    public static int EnemyInt(this TeamType value)
    {
        return ((int)value ^ 1);
    }
}
