/// <summary>
/// 게임 도중 보내지는
/// 클라이언트가 생성해야할 레벨 데이터 (player 또는 프로젝타일)
/// </summary>
public class PktLevelResourceData
{
    /// <summary>
    /// 고정 값, 방장의 레벨 데이터일 경우 : 1 , 방장 클라이원트가 보내는 플레이어 레벨 데이터
    /// 0 ~ 100000 까지 설정되는 레벨 데이타에서 사용되는 entityId의 시작 인덱스 번호
    /// </summary>
    public int startEntityId;

    /// <summary>
    /// Team index of the entity to create.
    /// </summary>
    public int team;

    public int entityUnitId;

    /// <summary>
    /// pos_x, pos_y and pos_z together give the entity's position as three separate floats.
    /// </summary>
    public float pos_x;

    public float pos_y;

    public float pos_z;

    public float maxHP;

    public float skillCoolTime;

    /// <summary>
    /// 추가 HP 타입
    /// HP -> 실드
    /// </summary>
    public float maxSecondHP;
}
