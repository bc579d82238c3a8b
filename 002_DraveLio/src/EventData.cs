/// <summary>
/// 이벤트 데이터 기본 클래스
/// </summary>
public abstract class EventData : IEventData
{
	public string name;

	/// <summary>
	/// The ID is the name.
	/// </summary>
	public string id
	{
		get
		{
			return name;
		}
	}

	public virtual void InitSignal()
	{
	}
}
