
/// <summary>
/// Holds a single config value, OPEN_TIER, and has no logic.
/// </summary>
public class PickWinnerConfigProperty
{
    public int OPEN_TIER;
}
