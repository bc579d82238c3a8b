/// <summary>
/// Decodes an integer bit mask of per-unit options by testing whether every requested flag bit is
/// set.
/// </summary>
public static class UnitExtraSetting
{
    [System.Flags]
    public enum flag
    {
        ENABLE_AI_ATTACK = 1 << 1,
        ENABLE_AI_MOVE = 1 << 2,
        MUTE_ENTRY_SOUND = 1 << 3,
        SUMMON_PARENT_DIR = 1 << 4
    }

    /// <summary>
    /// Returns true when no flags are passed.
    /// </summary>
    public static bool CheckFlag(int _extra, params flag[] _flags)
    {
        for (int a = 0, b = _flags.Length; a < b; a++)
            if ((_extra & (int)_flags[a]) == 0)
                return false;

        return true;
    }
}
