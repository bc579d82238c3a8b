using UnityEngine;
/// <summary>
/// 파급 
/// </summary>
public enum TeamType
{
    Unknown = 0,
    Dark = 1,
    Light = 2,
    Neutral = 3,
    None = Neutral,
};

public static partial class TeamTypeExtension
{
    public static int ToInt(this TeamType value)
    {
        return (int)value;
    }

    /// <summary>
    /// Flips bits 0 and 1, so Dark(1) and Light(2) swap, and so do Unknown(0) and Neutral(3).
    /// </summary>
    public static TeamType Enemy(this TeamType value)
    {
        return (TeamType)((int)value ^ 3);
    }

    public static int EnemyInt(this TeamType value)
    {
        return ((int)value ^ 3);
    }
}
