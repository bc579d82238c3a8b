/// <summary>
/// State for rebuilding entities on reconnect. PktReconnectData carries identity, HP, position and
/// facing, and PktReconnectDataUpdateEntity carries skill, ability, status and speed state.
/// </summary>
public class PktReconnectData
{
    public int ownerId;

    public int entityId;
    
    public int team;

    public int entityFlag;

    public float Hp;

    public float posX;
    public float posY;
    public float posZ;

    public float dirX;
    public float dirY;
    public float dirZ;
    
    public long usn;

    public float maxHP;

    public float skillCoolTime;

    public float secondHP;

    public float maxSecondHP;
}

public class PktReconnectDataUpdateEntity
{
    public int entityId;
    public int skillId;
    public int skillInstanceId;
    public int skillTargetId;

    public int[] ability_list;
    public int[] ability_caster_list;
    public int[] status_list;
    public float[] ability_remain_time_list;
    
    public float attackSpeed;
    
    public float moveSpeed;

    /// <summary>
    /// All four arrays start with 10 slots each, so they hold at most ten entries unless the arrays
    /// are replaced.
    /// </summary>
    public PktReconnectDataUpdateEntity()
    {
        ability_list = new int[10];
        ability_caster_list = new int[10];
        status_list = new int[10];
        ability_remain_time_list = new float[10];
    }
}
