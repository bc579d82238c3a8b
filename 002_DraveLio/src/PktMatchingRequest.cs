

/// <summary>
/// Matching request. hash and time_stamp are sent as strings.
/// </summary>
public class PktMatchingRequest
{
    /// <summary>
    /// 보안해시
    /// </summary>
    public string hash;
    /// <summary>
    /// 타임스탬프
    /// </summary>
    public string time_stamp;
    /// <summary>
    /// 현재 클라이언트의 버전
    /// </summary>
    public int current_version;
    /// <summary>
    /// 유저키( 유니크 아이디)
    /// </summary>
    public long usn;
    /// <summary>
    /// 게임모드(혈맹,진영,우호/랜덤[랜덤일때는 MG_RANDOM_VALUE]
    /// </summary>
    public eMatchMode mode;
    /// <summary>
    /// 배틀 키?
    /// </summary>
    public long battle_key;
    /// <summary>
    /// 덱_id
    /// </summary>
    public int deck_id;

    /// <summary>
    /// team and rematch_count start at 0 when not set.
    /// </summary>
    public int team;

    public int rematch_count;

    /// <summary>
    /// 방장유저가 프리매칭으로 입장하였는지 여부.
    /// </summary>
    public bool is_free_matching;

	/// <summary>
	/// mode has no initializer, so it is set to None here. The other fields stay 0, false or null.
	/// </summary>
	public PktMatchingRequest()
	{
        mode = eMatchMode.None;
	}
}
