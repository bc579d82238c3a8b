/// <summary>
/// 토탈 워 관련 설정 클래스
/// </summary>
public class TotalWarDefine
{
	/// <summary>
	/// 배치 할 수 있는 전투원 수
	/// </summary>
	public const int DEPLOYCARD_COUNT = 14;

	/// <summary>
	/// 배치 할 수 있는 서포트 전투원 수
	/// </summary>
	public const int SUPPORTCARD_COUNT = 4;

	/// <summary>
	/// 최소가능 배치 등급
	/// </summary>
	public const int LIMIT_MIN_TIER = 4;

	/// <summary>
	/// 다크 팀 배너 에셋 번호
	/// </summary>
	public const int DARK_IMG_ID = 8002;

	/// <summary>
	/// 라이트 팀 배너 에셋 번호
	/// </summary>	
	public const int LIGHT_IMG_ID = 8003;
}
