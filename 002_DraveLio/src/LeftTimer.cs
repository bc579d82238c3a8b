/// <summary>
/// Wraps a server-time end stamp; remaining time, its text and refresh cycle are recomputed from
/// TimerManager.currServerTime on each read, and the timer counts as complete at zero or less
/// remaining.
/// </summary>
public struct LeftTimer
{
	public long EndTime;

	public long LeftTime => EndTime - TimerManager.currServerTime;

	public string LeftTimeText => TimeUtil.GetTimeText(LeftTime);

	public long UpdateTimeCycle => TimeUtil.GetUpdateTimeCycle(LeftTime);

	public bool IsComplete => LeftTime <= 0;

	public LeftTimer(long _endTime)
	{
		EndTime = _endTime;
	}

	public static implicit operator LeftTimer(long _endTime)
	{
		return new LeftTimer(_endTime);
	}
}
