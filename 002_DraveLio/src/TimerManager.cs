/*
 * Keeps an estimated server clock, wraps Unity's time scale with a weight and a pause that
 * remembers the previous scale, and tracks its own smoothed delta and elapsed time. The server
 * clock is the last known server second plus the real time since it was set. The delta timer needs
 * OnUpdate and then OnLateUpdate each frame.
 */
using UnityEngine;
using TordeVia;

static public class TimerManager
{
	// (초 단위) 시간이 변경되더라도
	// 언제든 후행 또는 선행 타이머를 생략없이 재생 후
	// 다시 현재을 시간 로컬 타이머로 돌릴 수 있도록 보장
	#region Last Server Time
	private static long _serverTime;
	private static float _clientTime;

	public static long lastServerTime {
		get { return _serverTime; }
		// The client mark is reset only when the value changes, so setting the same second again
		// does not restart the count.
		set {
			if( _serverTime != value )
			{
				_serverTime = value;
				_clientTime = Time.realtimeSinceStartup;
			}
		}
	}
	public static double elapsedLastServerTime {
		get { return Time.realtimeSinceStartup - _clientTime; }
	}
	public static long currServerTime {
		// Elapsed real time is truncated to whole seconds before it is added.
		get { return lastServerTime + (long)elapsedLastServerTime; }
	}

	static TimerManager()
	{
		timeScaleWeight = 1f;
		lastServerTime = TimeUtil.GetCurrentTimestamp();
	}
	#endregion

	#region TimeScale
	private static float _timeScaleWeight = 1f;
	private static float _timeScale = 1f;
	private static float _prevTimeScale = 1f;

	public static float timeScaleWeight {
		get { return _timeScaleWeight; }
		set {
			_timeScaleWeight = Mathf.Max(0f, value);
			Time.timeScale = timeScale * _timeScaleWeight;
		}
	}
	public static float timeScale {
		get { return _timeScale; }
		set {
			// While paused, a new scale is only remembered, and ResumeTimeScale applies it.
			if (_isPause)
			{
				_prevTimeScale = value;
				return;
			}

			_timeScale = Mathf.Max(0f, value);
			Time.timeScale = _timeScale * timeScaleWeight;
			// The physics step follows the resulting scale, e.g. a Time.timeScale of 0.5 gives
			// 0.01 seconds.
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
		}
	}
	public static float prevTimeScale {
		get { return _prevTimeScale; }
		set { _prevTimeScale = value; }
	}
	#endregion

	#region Elapsed DeltaTime
	public static void updateLastServerTimeByMS(long serverMS)
	{
		_serverTime = serverMS / 1000L;
		// The millisecond fraction backdates the client mark: 12750 ms stores second 12 and a mark
		// 0.75 s earlier, so currServerTime reads 13 after 0.25 s.
		_clientTime = Time.realtimeSinceStartup - (float)(serverMS % 1000L) / 1000f;
	}

	private static float mElapsedTime;
	private static float mDeltaTime;
	private static float lastDeltaTime;

	private static float lastFrameTime;
	
	public static float elapsedTime {
		get { return mElapsedTime; }
	}	
	public static float deltaTime {
		get { return mDeltaTime; }
	}
	public static float frameTime {
		get { return lastDeltaTime;	}
	}
	
	public static float fps = 0f;
	private static bool runningDeltaTimer = true;

	public static void ResetDeltaTimer()
	{
		lastFrameTime = Time.realtimeSinceStartup;
		lastDeltaTime = Time.smoothDeltaTime;
		mElapsedTime = 0f;
	}
	public static void PauseDeltaTimer()
	{
		runningDeltaTimer = false;
		lastDeltaTime = 0f;
		mDeltaTime = 0f;
	}
	public static void ResumeDeltaTimer()
	{
		runningDeltaTimer = true;
		// Resetting the frame mark keeps the paused span out of the first delta after resuming.
		ResetDeltaTimer();
	}

	public static void OnUpdate()
	{
		if (runningDeltaTimer == true)
		{
			var temp = Time.realtimeSinceStartup;
			lastDeltaTime = temp - lastFrameTime;
			lastDeltaTime *= Time.timeScale;
			lastFrameTime = temp;
		}
	}
	public static void OnLateUpdate()
	{
		if (runningDeltaTimer == true)
		{
			// This is the average of Unity's delta, the smoothed delta and the scaled real delta
			// measured in OnUpdate.
			mDeltaTime = (float)((Time.deltaTime + Time.smoothDeltaTime + lastDeltaTime) * 0.333333f);
		}
		else {
			mDeltaTime = 0f;
		}

		mElapsedTime += mDeltaTime;
	}
	#endregion

	#region Pause Sequence
	public static bool IsPause { get { return _isPause; } }
	private static bool _isPause = false;
	
	public static void PauseTimeScale()
	{
		if (_isPause) return;
		
		_prevTimeScale = timeScale;
		// This is assigned before _isPause is set, so the zero reaches Time.timeScale;
		// ResumeTimeScale clears the flag first for the same reason.
		timeScale = 0f;

		_isPause = true;
	}
	
	public static void ResumeTimeScale()
	{
		if (!_isPause) return;
		
		_isPause = false;

		timeScale = _prevTimeScale;
		_prevTimeScale = 1f;
	}
	#endregion

	#region Save & Restore
	private static long savedServerTime = -1L;
	private static float savedClientTime = 0f;
	
	public static void Save()
	{
		savedServerTime = _serverTime;
		savedClientTime = _clientTime;
	}
	
	public static void Restore()
	{
		// -1 marks that nothing is saved; the pair is cleared afterwards, so a second Restore
		// without a Save does nothing.
		if (savedServerTime >= 0L)
		{
			_serverTime = savedServerTime;
			_clientTime = savedClientTime;
		}
		
		savedServerTime = -1L;
		savedClientTime = 0f;
	}
	#endregion
}
