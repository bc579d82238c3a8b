/*
 * Runs the in-match HUD: the match countdown, the sudden-death state, the blinking latency icon,
 * the tower score and the game-over signs. Time left is measured against a server finish time, or
 * in single mode as stage duration minus elapsed game time. A single coroutine slot,
 * OnUpdateGameTimerProc, holds whichever timer loop is running, and each Start* method stops the
 * old loop before it starts a new one. Start must run first, because it finds the SingleModeGame
 * in mode, and every timer loop waits until mode is set. The loops skip frames while timeScale is
 * zero or less, and they change the UI only when the shown second changes.
 */
using System;
using System.Collections;
using UnityEngine;

public class IngameInfo : MonoBehaviour
{
	public enum GameOverSign
	{
		None = -1,
		TimeOver,
		Win,
		Lose,
		Draw,
		NoLeaderWin,
		NoLeaderLose,
		Count
	}

	public delegate void onFinshSign();

	/// <summary>
	/// Server time at which the match ends; 0 means not set, and SetForceSuddenDeath then does
	/// nothing. ApplyPauseToFinishTime moves it forward.
	/// </summary>
	private long mFinishUnixTime;

	private bool isSuddenDeath;

	private float CountDownEndTime;

	[SerializeField]
	private GameObject[] gameOverSign = new GameObject[6];

	public UISprite LowLatency;

	public UILabel LowLatencyLabel;

	public UILabel LeaderSpeedLabel;

	private bool badLatency;

	public AlertRoot alert;

	public TutorialDialog dialog;

	public TowerDamageAlert towerAlert;

	[SerializeField]
	public GameObject resultGroup;

	[SerializeField]
	private GameObject fadeBlack;

	public static onFinshSign OnFinshSignCallback;

	public int desplayScore_DarkSide;

	public int desplayScore_LightSide;

	private SingleModeGame mode;

	/// <summary>
	/// Shared handle for the game, wave and ready timer loops; only one of them runs at a time.
	/// </summary>
	private TordeVia.SWCoroutine OnUpdateGameTimerProc;

	/// <summary>
	/// Realtime of the last single-mode remain-time computation; 0 forces the first computation.
	/// </summary>
	private float lastUpdateRemainTime;

	private int cachedRemainTime;

	private long waittingTime;

	private Action timeoutAction;

	/// <summary>
	/// The TotalWar loop plays its countdown only when this is 1.
	/// </summary>
	public int TimeMode = -1;

	public long FinishUnixTime => mFinishUnixTime;

	public float mElapsed { get; set; }

	public int mRedKillCount { get; set; }

	public int mBlueKillCount { get; set; }

	public int mKillCount { get; set; }

	public int mDeathCount { get; set; }

	public int mAssistCount { get; set; }

	public int mTowerScore_DarkSide { get; set; }

	public int mTowerScore_LightSide { get; set; }

	private void Awake()
	{
		if (LowLatencyLabel != null)
		{
			LowLatencyLabel.text = string.Empty;
		}
		if (LeaderSpeedLabel != null)
		{
			LeaderSpeedLabel.text = string.Empty;
		}
	}

	private void Start()
	{
		// The chained assignment sets all five counters to 0.
		int num = (mAssistCount = 0);
		num = (mDeathCount = num);
		num = (mKillCount = num);
		num = (mBlueKillCount = num);
		mRedKillCount = num;
		mFinishUnixTime = 0L;
		// Found once here; the timer coroutines wait while it is null.
		mode = MainSystem.ui.Get<SingleModeGame>();
		if ((bool)mode && mode.towerState != null)
		{
			mode.towerState.SetTimeTweener(isActive: false);
		}
		// The latency icon is shown only in PvP modes.
		LowLatency.gameObject.SetActive(MainSystem.level.mode.IsPvPMode());
	}

	private void Update()
	{
		if (badLatency)
		{
			// The fractional second times 5 gives 0..5, and the parity of its integer part picks a
			// falling or a rising alpha, so the icon fades every 0.2 s. Example: a realtime of
			// 12.3 gives 1.5, which is odd, so alpha is 0.5.
			float num = Time.realtimeSinceStartup - (float)(int)Time.realtimeSinceStartup;
			num = num * 10f / 2f;
			if (((int)num & 1) == 1)
			{
				LowLatency.alpha = num - (float)(int)num;
			}
			else
			{
				LowLatency.alpha = 1f - (num - (float)(int)num);
			}
		}
		else
		{
			LowLatency.alpha = 1f;
		}
	}

	/// <summary>
	/// Stores the server end time that CalcRemainTime, GetElapsedTime and PlayBgm measure against.
	/// </summary>
	public void SetFinishTime(long destinationTime)
	{
		_ = mFinishUnixTime;
		_ = TimerManager.currServerTime;
		mFinishUnixTime = destinationTime;
		Mathf.RoundToInt((mFinishUnixTime - TimerManager.currServerTime) * Time.timeScale);
	}

	/// <summary>
	/// Moves both end times forward by the paused span so that a pause does not use up match time;
	/// the finish time gets the rounded value.
	/// </summary>
	public void ApplyPauseToFinishTime(float delta)
	{
		mFinishUnixTime += Mathf.RoundToInt(delta);
		CountDownEndTime += delta;
	}

	public void SetSuddenDeath(long destinationTime)
	{
		isSuddenDeath = true;
		SetFinishTime(destinationTime);
		if (mode != null && mode.towerState != null)
		{
			mode.towerState.SetSuddenDeath();
		}
	}

	/// <summary>
	/// Turns on sudden death only once the remaining time is within SuddenDeathTime; unlike
	/// SetSuddenDeath, it leaves the finish time unchanged.
	/// </summary>
	public void SetForceSuddenDeath()
	{
		if (MainSystem.config == null || mFinishUnixTime <= 0)
		{
			return;
		}
		long num = CalcRemainTime();
		if (num <= MainSystem.level.stageConfig.GameTime.SuddenDeathTime)
		{
			isSuddenDeath = true;
			if (mode != null && mode.towerState != null)
			{
				mode.towerState.SetSuddenDeath();
			}
		}
	}

	public bool IsSuddenDeath()
	{
		return isSuddenDeath;
	}

	public void InitForStartGame()
	{
		StartGameTimer();
		InitTowerAlert();
	}

	private void StartGameTimer()
	{
		// Does nothing once the game is over; no-leader modes get the TotalWar loop.
		if (!mode || !mode.isGameOver)
		{
			if (OnUpdateGameTimerProc != null)
			{
				TordeVia.SWCoroutineManager.StopSWCoroutine(this, OnUpdateGameTimerProc);
			}
			if (MainSystem.level.mode.IsNoLeader())
			{
				OnUpdateGameTimerProc = TordeVia.SWCoroutineManager.StartSWCoroutine(this, UpdateGameTimer_TotalWar());
			}
			else
			{
				OnUpdateGameTimerProc = TordeVia.SWCoroutineManager.StartSWCoroutine(this, UpdateGameTimer());
			}
		}
	}

	public void StopGameTimer()
	{
		if (OnUpdateGameTimerProc != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, OnUpdateGameTimerProc);
		}
		// Clearing the handle stops a later Start* call from stopping a coroutine that has already
		// ended.
		OnUpdateGameTimerProc = null;
		if ((bool)towerAlert)
		{
			towerAlert.DisableAllItem();
		}
	}

	/// <summary>
	/// Outside single mode this is the ceiling of finish minus current server time. In single mode
	/// it is the ceiling of duration minus elapsed time, recomputed at most once per realtime
	/// second; for example, 180 − 45.2 gives 135.
	/// </summary>
	public long CalcRemainTime()
	{
		if (!Util.IsSingleMode())
		{
			return Mathf.CeilToInt(mFinishUnixTime - TimerManager.currServerTime);
		}
		if (lastUpdateRemainTime == 0f || Time.realtimeSinceStartup - lastUpdateRemainTime >= 1f)
		{
			cachedRemainTime = Mathf.CeilToInt(MainSystem.level.stageConfig.GameTime.GameDurationTime - GameBridge.ElapsedTime());
			lastUpdateRemainTime = Time.realtimeSinceStartup;
		}
		return cachedRemainTime;
	}

	public long CalcRealRemainTime()
	{
		// A replay counts down from UnitDepployTime using the replay's process time, truncated by
		// the cast.
		Replay component = mode as Replay;
		if ((bool)component)
		{
			return (long)(MainSystem.level.stageConfig.Etc.UnitDepployTime - component.ProcessTime);
		}
		return CalcRemainTime();
	}

	/// <summary>
	/// Before sudden death, the sudden-death span is taken off, and the result is capped at
	/// GameSuddenDeathTime. Example: 200 remaining minus 60 gives 140, and a cap of 120 returns
	/// 120.
	/// </summary>
	public long GetRemainTime()
	{
		long num = CalcRemainTime();
		if (!isSuddenDeath)
		{
			num -= MainSystem.level.stageConfig.GameTime.SuddenDeathTime;
		}
		if (num <= MainSystem.level.stageConfig.GameTime.GameSuddenDeathTime)
		{
			return num;
		}
		return MainSystem.level.stageConfig.GameTime.GameSuddenDeathTime;
	}

	public long GetRemainTime_forReplay()
	{
		// Same shape as GetRemainTime but driven by replay process time; it returns 0 when the
		// mode is not a Replay.
		Replay component = mode as Replay;
		if ((bool)component)
		{
			float num = MainSystem.level.stageConfig.GameTime.GameDurationTime - component.ProcessTime;
			if (!isSuddenDeath)
			{
				num -= (float)MainSystem.level.stageConfig.GameTime.SuddenDeathTime;
			}
			if (!((float)MainSystem.level.stageConfig.GameTime.GameSuddenDeathTime < num))
			{
				return (long)num;
			}
			return MainSystem.level.stageConfig.GameTime.GameSuddenDeathTime;
		}
		return 0L;
	}

	public long GetRemainTime_TotalWar()
	{
		return CalcRealRemainTime();
	}

	public float GetElapsedTime()
	{
		// Time still left to the finish, from the last server time plus the time since it, scaled
		// by timeScale and subtracted from the full duration.
		float num = (float)(mFinishUnixTime - TimerManager.lastServerTime - TimerManager.elapsedLastServerTime) * Time.timeScale;
		return (float)MainSystem.level.stageConfig.GameTime.GameDurationTime - num;
	}

	public void StartWavesTimer()
	{
		if (OnUpdateGameTimerProc != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, OnUpdateGameTimerProc);
		}
		OnUpdateGameTimerProc = TordeVia.SWCoroutineManager.StartSWCoroutine(this, UpdateGameTimer_Waves());
	}

	public void StartReadyTimer(int _waittingTime, Action _timeoutAction)
	{
		if (OnUpdateGameTimerProc != null)
		{
			TordeVia.SWCoroutineManager.StopSWCoroutine(this, OnUpdateGameTimerProc);
		}
		timeoutAction = _timeoutAction;
		waittingTime = _waittingTime;
		OnUpdateGameTimerProc = TordeVia.SWCoroutineManager.StartSWCoroutine(this, UpdateGameTimer_Ready());
	}

	public void UpdateRound(int curRound, int maxRound)
	{
		if (!(mode == null))
		{
			Game_PVEMode game_PVEMode = mode as Game_PVEMode;
			if (!(game_PVEMode == null))
			{
				game_PVEMode.MissionState.UpdateRound(curRound, maxRound);
			}
		}
	}

	/// <summary>
	/// Adds up real-time deltas into flowTime and hands them, with the wait limit and timeout
	/// action, to the mission state every frame.
	/// </summary>
	private IEnumerator UpdateGameTimer_Ready()
	{
		while (mode == null)
		{
			yield return null;
		}
		Game_PVEMode pveGame = mode as Game_PVEMode;
		while (pveGame == null)
		{
			yield return null;
		}
		float prevFlowTime = pveGame.MissionState.MissionCheckingTime;
		float flowTime = 0f;
		float num = (float)TimerManager.elapsedLastServerTime;
		float prevTime = num;
		float num2 = 0f;
		while (true)
		{
			if (Time.timeScale <= 0f)
			{
				// Resyncing prevTime while paused keeps the paused span out of flowTime.
				prevTime = (float)TimerManager.elapsedLastServerTime;
				yield return null;
				continue;
			}
			num = (float)TimerManager.elapsedLastServerTime;
			num2 = num - prevTime;
			flowTime += num2;
			prevTime = num;
			pveGame.MissionState.UpdateReadyTimer(flowTime, prevFlowTime, waittingTime, timeoutAction);
			yield return null;
		}
	}

	/// <summary>
	/// Like the ready loop, but it sums currServerTime deltas and also waits for MissionState.
	/// </summary>
	private IEnumerator UpdateGameTimer_Waves()
	{
		while (mode == null)
		{
			yield return null;
		}
		Game_PVEMode pveGame = mode as Game_PVEMode;
		while (pveGame == null)
		{
			yield return null;
		}
		while (pveGame.MissionState == null)
		{
			yield return null;
		}
		float prevFlowTime = pveGame.MissionState.MissionCheckingTime;
		float flowTime = 0f;
		long num = TimerManager.currServerTime;
		long prevTime = num;
		long num2 = 0L;
		while (true)
		{
			if (Time.timeScale <= 0f)
			{
				prevTime = TimerManager.currServerTime;
				yield return null;
				continue;
			}
			num = TimerManager.currServerTime;
			num2 = num - prevTime;
			flowTime += num2;
			prevTime = num;
			pveGame.MissionState.UpdateTimer(flowTime, prevFlowTime);
			yield return null;
		}
	}

	private IEnumerator UpdateGameTimer()
	{
		// These offline modes show no match timer; the handle is cleared and the loop ends at
		// once.
		if (MainSystem.level.mode == BattleEnum.Off_Tutorial || MainSystem.level.mode == BattleEnum.Off_PreviewUnit || MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
		{
			OnUpdateGameTimerProc = null;
			yield break;
		}
		while (mode == null)
		{
			yield return null;
		}
		long prevSecond = 0L;
		long num = 0L;
		while (true)
		{
			if (Time.timeScale <= 0f)
			{
				yield return null;
				continue;
			}
			num = ((MainSystem.level.mode != BattleEnum.Replay) ? GetRemainTime() : GetRemainTime_forReplay());
			// Negative remaining time is shown as 0.
			if (num < 0)
			{
				num = 0L;
			}
			// Splits into minutes and seconds: 135 becomes 2 and 15, shown as " 2:15".
			long num2 = num / 60;
			long num3 = num - num2 * 60;
			if (prevSecond != num)
			{
				if (mode.towerState != null)
				{
					mode.towerState.LabelElapsed.text = string.Format(" {0:0}:{1:00}", num2, num3);
					// In the last 10 seconds, sudden death switches the label to red seconds only
					// with the count-down tween, and every mode plays the countdown effect.
					if (num <= 10)
					{
						if (isSuddenDeath)
						{
							mode.towerState.LabelElapsed.text = $"{num3}";
							mode.towerState.SetTimeTweener(isActive: true);
							mode.towerState.countDownModeEnd.SetCountDown((int)num);
							mode.towerState.LabelElapsed.color = Color.red;
						}
						mode.towerState.SetElapsedTimeAlphaTween(isActive: true);
						mode.towerState.PlayCountDownEffect(num);
					}
					else
					{
						mode.towerState.SetTimeTweener(isActive: false);
						mode.towerState.SetElapsedTimeAlphaTween(isActive: false);
					}
				}
				// These alerts fire once per match, because the block runs only when the second
				// changes.
				if (num == 12)
				{
					if (isSuddenDeath)
					{
						string message = StringTable.Get("INGAME_MSG_31");
						alert.AddMessage(message, Color.red, 1);
					}
					else
					{
						string message2 = StringTable.Get("INGAME_MSG_30");
						alert.AddMessage(message2, new Color(1f, 0.8f, 0f), 0);
					}
				}
				if (num == 61)
				{
					alert.AddMessage(StringTable.Get("INGAME_MSG_29"), Color.white, 0);
				}
				prevSecond = num;
			}
			yield return null;
		}
	}

	private IEnumerator UpdateGameTimer_TotalWar()
	{
		while (mode == null)
		{
			yield return null;
		}
		// A start value no real reading matches, so the first pass always sets the countdown's
		// visibility.
		long prevTime = 99999L;
		long num = 0L;
		while (true)
		{
			if (Time.timeScale <= 0f)
			{
				yield return null;
				continue;
			}
			num = GetRemainTime_TotalWar();
			num = Math.Max(num, 0L);
			if (prevTime != num)
			{
				if (num <= 10)
				{
					if (TimeMode == 1)
					{
						mode.arcadeInfoState.PlayCountDown((int)num);
					}
				}
				else
				{
					mode.arcadeInfoState.HideCountDown();
				}
				prevTime = num;
			}
			yield return null;
		}
	}

	public void PlayBgm(GameTimeMode timeMode)
	{
		if (mode == null)
		{
			return;
		}
		switch (timeMode)
		{
		case GameTimeMode.Boost_BattlePoint:
			AudioManager.PlayBGM(mode.preset.extraStartBgm);
			break;
		case GameTimeMode.SuddenDeath:
		{
			// Remaining time is scaled by timeScale; under 30 it picks the sudden-death track,
			// otherwise the extra-end track.
			float num = (float)(mFinishUnixTime - TimerManager.currServerTime) * Time.timeScale;
			if (num < 30f)
			{
				AudioManager.PlayBGM(mode.preset.suddenDeathBgm);
			}
			else
			{
				AudioManager.PlayBGM(mode.preset.extraEndBgm);
			}
			break;
		}
		}
	}

	public void UpdateDestroyScore(TeamType _DestroyteamType, GameEntityMajorType _UnitType, Unit killer, Unit deader)
	{
		// The display scores are snapshots taken before this kill is counted, and SetTowerScore
		// later brings them down to the real values.
		desplayScore_DarkSide = mTowerScore_DarkSide;
		desplayScore_LightSide = mTowerScore_LightSide;
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame == null)
		{
			return;
		}
		if (!singleModeGame.isGameOver)
		{
			// A destroyed Dark unit scores for Light and the other way round; after game over the
			// score stays fixed.
			switch (_DestroyteamType)
			{
			case TeamType.Dark:
				mTowerScore_LightSide++;
				break;
			case TeamType.Light:
				mTowerScore_DarkSide++;
				break;
			}
		}
		// A live kill with a known killer raises a broken-tower alert; otherwise, for example in
		// tutorials or while replaying buffered packets, the score goes straight to the tower
		// state.
		if (MainSystem.level.mode != BattleEnum.Off_Tutorial && MainSystem.level.mode != BattleEnum.Off_PVE_Mode && !MainSystem.reConnectGame && killer != null && PacketBuffer.Mode != PacketBuffer.PackBufferMode.PacketBufferProcessing)
		{
			alert.OnBrokenTower(killer, deader, deader.property.CardId, StringTable.GetCardName(deader.property.CardId), deader.UnitType);
		}
		else if (singleModeGame.towerState != null)
		{
			singleModeGame.towerState.UpdateDestroyScore(mTowerScore_DarkSide, mTowerScore_LightSide);
		}
	}

	public void SetTowerScore()
	{
		// Display scores are only lowered to the real scores here, never raised.
		if (desplayScore_DarkSide > mTowerScore_DarkSide)
		{
			desplayScore_DarkSide = mTowerScore_DarkSide;
		}
		if (desplayScore_LightSide > mTowerScore_LightSide)
		{
			desplayScore_LightSide = mTowerScore_LightSide;
		}
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame.towerState != null)
		{
			singleModeGame.towerState.UpdateDestroyScore(desplayScore_DarkSide, desplayScore_LightSide);
		}
	}

	public void SetLatencySprite(int low)
	{
		// 4 or more blinks the icon in Update. The sprite index is low+1 clamped to 1..4, so 2
		// gives "03", with separate sprite sets for carrier and LAN and "Multi_ping04" when
		// unreachable.
		badLatency = low >= 4;
		low = Mathf.Clamp(low + 1, 1, 4);
		switch (Application.internetReachability)
		{
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			LowLatency.spriteName = $"Multi_ping_d_{low:00}";
			break;
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			LowLatency.spriteName = $"Multi_ping{low:00}";
			break;
		default:
			LowLatency.spriteName = "Multi_ping04";
			break;
		}
	}

	public void InitTowerAlert()
	{
		if (towerAlert != null)
		{
			towerAlert.InitData();
		}
	}

	public void OnAttack(int entityID)
	{
		if (!mode || !mode.isGameOver)
		{
			if (towerAlert != null)
			{
				towerAlert.OnAttack(entityID);
			}
		}
	}

	public void ActiveSign(GameOverSign _sign)
	{
		gameOverSign[(int)_sign].SetActive(value: true);
	}

	public void onFinishSign()
	{
		// The callback is static, so it is shared by every IngameInfo.
		if (OnFinshSignCallback != null)
		{
			OnFinshSignCallback();
		}
	}

	public void SetActiveFade(bool active)
	{
		fadeBlack.SetActive(active);
	}

	public void SetEnableResult(bool _enable)
	{
		resultGroup.SetActive(_enable);
	}
}
