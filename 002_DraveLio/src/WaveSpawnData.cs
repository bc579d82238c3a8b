/// <summary>
/// One wave-spawn table row held in public fields; GetKey returns INDEX, so rows are keyed by that
/// number.
/// </summary>
public class WaveSpawnData : IProperty<int>
{
    public int INDEX;
    public int SUMMON_UNIT;
    public float START_DELAY;
    public int START_CONDITION;
    public int SUB_START_CONDITION;
    public int FINISH_CONDITION;
    public int SUB_FINISH_CONDITION;
    public int TIMES;
    public float UNIT_DELAY;
    public float GROUP_DELAY;
    public int ALARM;

    public int GetKey()
    {
        return INDEX;
    }
}
