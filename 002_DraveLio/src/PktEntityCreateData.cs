/// <summary>
/// Starting and maximum values for an entity's HP and second HP.
/// </summary>
public class PktEntityCreateData
{
    public float hp;
    public float maxHP;
    public float secondHP;
    public float maxSecondHP;
    public int extraSetting;
}
