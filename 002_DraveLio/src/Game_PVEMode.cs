/*
 * Runs a PVE battle scene. Start reads the current PVE data and loads the mode's rule, end-check
 * and UI prefabs plus the chapter stage prefab as PlayMaker FSMs. Under a loading lock it waits
 * for the base class and the map to finish, then starts the level, broadcasts "Load" and starts
 * the world. LoadPVELevel moves those four FSM objects into the main scene and prepares the world
 * from the stage FSM's team levels, so Start must have set them first. A camera-event lock taken
 * in Start is released by FadeOutRoutine once the fade ends, or by OnDestroy. Pause, back-button
 * and unit-death handling feed the pause popup, the timers and the end-check FSM.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// PVE 게임 스크립트
/// </summary>
public class Game_PVEMode : PVEBaseGame
{
    #region SerializeField Field
    [SerializeField]
    private InGamePausePopup	pausePopup;
    [SerializeField]
    private GameObject[] battlePointEnergeToggle;
    [SerializeField]
    private GameObject[] invincibleLeaderToggle;
    [SerializeField]
    private UICamera uiCamera;
    [SerializeField]
    private GameObject objTouchArea;

    /// <summary>
    /// LoadPVELevel overwrites both team levels from the stage FSM's variables; Start passes them
    /// to StartGame together with sampleDecks.
    /// </summary>
    public int redTeamLevel;
    public int blueTeamLevel;
    public int[] sampleDecks;

	public int testStageIndex;

    #endregion

    #region SerializeField Property
    public GameObject TouchArea
    {
        get
        {
            return objTouchArea;
        }
    }
    public InGamePausePopup PausePopup
    {
        get { return pausePopup; }
    }

    #endregion

    #region Field

    /// <summary>
    /// {0} is the game mode from the PVE data; the stage path takes the chapter id and then the
    /// stage id.
    /// </summary>
    public static readonly string GAME_RULE_PREFAB_NAME = "PVE/Mode/GameRule_{0}.prefab";
    public static readonly string GAME_END_CHECK_PREFAB_NAME = "PVE/Mode/GameEndCheck_{0}.prefab";
    public static readonly string GAME_UI_PREFAB_NAME = "PVE/Mode/GameUI_{0}.prefab";
    public static readonly string GAME_STAGE_PREFAB_NAME = "PVE/Chapter/Stage_{0}_{1}.prefab";

    [HideInInspector]
    public PlayMakerFSM GameRuleFSM;
    [HideInInspector]
    public PlayMakerFSM GameEndCheckFSM;
    [HideInInspector]
    public PlayMakerFSM GameUIFSM;
    [HideInInspector]
    public PlayMakerFSM GameStageFSM;

    private long pauseTime;
	/// <summary>
	/// -1 means Start has not yet saved the timer's server time; OnDestroy restores it only when
	/// this is 0 or more.
	/// </summary>
	private long lastServerTime = -1;

	/// <summary>
	/// The values double as array indices into the toggle arrays: On is 0 and Off is 1.
	/// </summary>
	private enum ToggleType
	{
		On,
		Off
	}

    /// <summary>
    /// Set once a game-over request is accepted; it blocks repeated requests and makes
    /// OnApplicationPause ignore pause changes.
    /// </summary>
    public bool isGameOver = false;
    #endregion

    #region Method Unity
    protected override void Awake()
    {
        base.Awake();

        isGameOver = false;

        // The card UI stays hidden and the pause buttons stay disabled until Start finishes
        // loading and turns the pause buttons back on.
        cardGroupRoot.SetActive(false);        
        pausePopup.SetActiveButtonGroup(false);
    }

    protected override IEnumerator Start()
    {
        var data = MainSystem.current_PveData;

        // Any camera-event lock still held is released before a fresh one is taken, so only one is
        // owned at a time.
        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }

        disableCameraEventScope = DisableCameraEventScope.Lock();

        StageListProperty stageList = GameBridge.GetStageList(data.MAP_STAGE_ID);

        MainSystem.level.SetId((int)stageList.RESOURCE_LEVEL);
        MainSystem.level.SetStageId((int)stageList.STAGE_ID);

        BundleManager.UnloadBundle();
        MainSystem.StartCharacterLoading();

        // Both cheat toggles start in the Off state.
        SetBattlePointEnerge(ToggleType.Off);
        SetInvincibleLeader(ToggleType.Off);

        int gameMode = data.GAME_MODE;
        int chapterID = data.CHAPTER_ID;
        int stageID = data.STAGE_ID;

        // 게임 룰 Prefab
        var gameRulePrefab = ResourceManager.Load<GameObject>(string.Format(GAME_RULE_PREFAB_NAME, gameMode));
        GameRuleFSM = ResourceManager.Instantiate(gameRulePrefab).GetComponent<PlayMakerFSM>();

        // 게임 종료 조건 체크 Prefab
        var gameEndCheckPrefab = ResourceManager.Load<GameObject>(string.Format(GAME_END_CHECK_PREFAB_NAME, gameMode));
        GameEndCheckFSM = ResourceManager.Instantiate(gameEndCheckPrefab).GetComponent<PlayMakerFSM>();

        // 게임 UI
        var gameUIPrefab = ResourceManager.Load<GameObject>(string.Format(GAME_UI_PREFAB_NAME, gameMode));
        GameUIFSM = ResourceManager.Instantiate(gameUIPrefab).GetComponent<PlayMakerFSM>();

        // 스테이지 데이터
        var gameStagePath = string.Format(GAME_STAGE_PREFAB_NAME, chapterID, stageID);
        var gameStagePrefab = ResourceManager.Load<GameObject>(gameStagePath);
        // For chapter 1, stages 1 and 2 swap prefabs: when the loaded prefab is named for the
        // requested stage, the path is rebuilt with 3 - stageID, so stage 1 loads Stage_1_2 and
        // stage 2 loads Stage_1_1.
        if(chapterID == 1)
        {
            if(stageID == 1 || stageID == 2 )
            {
                if(gameStagePrefab != null && gameStagePrefab.name == string.Format("Stage_{0}_{1}", chapterID, stageID))
                {
                    gameStagePath = string.Format(GAME_STAGE_PREFAB_NAME, chapterID, (3 - stageID));
                    gameStagePrefab = ResourceManager.Load<GameObject>(gameStagePath);
                }
            }
        }

        GameStageFSM = ResourceManager.Instantiate(gameStagePrefab).GetComponent<PlayMakerFSM>();
        
        // The loading screen stays up while the base Start runs and until the map reports it has
        // loaded; leaving the block disposes the scope.
        using (var loading = Loading.LoadingScope.Lock())
        {
            yield return StartCoroutine(base.Start());

            this.WinnerTeam = TeamType.Neutral;

            yield return null;

            while (this.isCompletedLoadMap == false)
            {
                yield return null;
            }
        }

        MainSystem.level.map.StartBGM();

        this.ingamePveResult.gameObject.SetActive(true);

        // Saves the timer's server time so OnDestroy can restore it, then replaces it with the
        // current timestamp for this game.
        this.lastServerTime = TimerManager.lastServerTime;
        TimerManager.lastServerTime = TimeUtil.GetCurrentTimestamp();

        MainSystem.level.StartGame(redTeamLevel, blueTeamLevel, sampleDecks);

        // Stage transition for world 0 stays disabled while this game runs; OnDestroy enables it
        // again.
        GameBridge.AiHelper_EnableGameStageTransition(0, false);

        PlayMakerFSM.BroadcastEvent("Load");

        NGUITools.SetActiveSelf(pausePopup.gameObject, true);
        pausePopup.SetActiveButtonGroup(true);

        GameBridge.StartWorld(0, Time.timeScale);

        missionState.MissionStateCheck(MainSystem.current_PveData);

        StartCoroutine(FadeOutRoutine());
    }

	private IEnumerator FadeOutRoutine()
	{
		// Runs every frame for the life of this component; once no fade is visible it drops the
		// camera-event lock and re-enables the back button, and later passes do nothing while the
		// field stays null.
		while (true)
		{
			if (Loading.IsVisibleFade == false && disableCameraEventScope != null)
			{
				disableCameraEventScope.Dispose();
				disableCameraEventScope = null;
				BackButtonScope.Use = true;
			}
			yield return null;
		}
	}

	protected override void OnDestroy()
	{
		if (this.lastServerTime >= 0)
		{
			TimerManager.lastServerTime = this.lastServerTime;
		}

		if (pausePopup != null && pausePopup.Opened())
		{
			pausePopup.Close();
		}

		if (disableCameraEventScope != null)
		{
			disableCameraEventScope.Dispose();
			disableCameraEventScope = null;
		}

		GameBridge.AiHelper_EnableGameStageTransition(0, true);

		base.OnDestroy();
	}

#endregion

	#region Method

	/// <summary>
	/// 레벨을 로드 후 월드 생성 & 초기화
	/// </summary>
	public void LoadPVELevel()
	{
        if (MainSystem.scene.IsValid())
        {
            SceneManager.MoveGameObjectToScene(GameRuleFSM.gameObject, MainSystem.scene);
            SceneManager.MoveGameObjectToScene(GameEndCheckFSM.gameObject, MainSystem.scene);
            SceneManager.MoveGameObjectToScene(GameUIFSM.gameObject, MainSystem.scene);
            SceneManager.MoveGameObjectToScene(GameStageFSM.gameObject, MainSystem.scene);
        }

		// Team levels come from the stage FSM's int variables and replace any inspector values.
		redTeamLevel = this.GameStageFSM.FsmVariables.GetFsmInt("redTeamLevel").Value;
		blueTeamLevel = this.GameStageFSM.FsmVariables.GetFsmInt("blueTeamLevel").Value;

		// The first team argument is the opposite of MyTeam (Light when the player is Dark, Dark
		// for any other value), and the next one is MyTeam itself.
		GameBridge.PrepareWorld(
			0,
			MainSystem.level.id,
			MainSystem.level.stageId,
			redTeamLevel,
			blueTeamLevel,
			(UnitManager.MyTeam == TeamType.Dark) ? TeamType.Light.ToInt() : TeamType.Dark.ToInt(),
			UnitManager.MyTeam.ToInt(),
			(int)MainSystem.level.mode,
			0,
			1
		);
	}

	/// <summary>
	/// 다음 레벨로 로드
	/// </summary>
	public override IEnumerator NextLoadLevel()
	{
		// This local scope shadows the field of the same name, so the lock held by Start is not
		// touched; this one is released when the coroutine leaves the block.
		using (var disableCameraEventScope = DisableCameraEventScope.Lock())
		{
			MainSystem.ui.main.Popup.ClearPopup();
			MainSystem.level.StopGame();
            yield return Loading.FadeInTransition(0.0f, 0.5f);
			BundleManager.UnloadBundle();

            // The delegate passed to ChangeLevel unloads the current level and clears the
            // per-player, entity-mask and card-inventory lists.
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(nextScene, null, delegate()
            {
                MainSystem.level.Unload();

                UnitManager.PlayerDatas.Clear();
                UnitManager.entityMaskList.Clear();
                UnitManager.isInitializedCardInventory.Clear();
            }));
        }
	}

	public void AddAletMessage(NoticePosition noticeType, Color color, string key, string param, System.Action finished = null)
	{
		string message = string.Format(StringTable.Get(key), param);
		ingameInfo.alert.AddMessage(message, color, 0, noticeType, finished);
	}

	/// <summary>
	/// 다음 스테이지 로드
	/// </summary>
	public void GameLevelReload(TrainingPvEData data)
	{
		if (data == null)
		{
			return;
		}

		// Stored before the request is sent, so it stays set even when the server call fails.
		MainSystem.current_PveData = data;

		WWWHelper.GamestartForPve(data.INDEX, (int)MainSystem.level.mode, 0, delegate(WWWResponse.GamestartForPve res)
		{
			// On success the stage reload runs on MainSystem's coroutine runner; the callback
			// returns true on success and false otherwise.
			if (WWWError.IsSuccess(res))
			{
				NMLogSender.PVEGameStart(data);
				MainSystem.RunSystemCoroutine(LoadGameStageLevel());
				return true;
			}

			return false;
		});
	}

	/// <summary>
	/// 게임 스테이지 다음 레벨을 로드하고 초기화
	/// </summary>
	public IEnumerator LoadGameStageLevel()
	{
		// The game is stopped and the time-scale weight reset before player, entity, exhibit and
		// projectile state is cleared; the coroutine then fades in and reloads the level.
		using (var disableCameraEventScope = DisableCameraEventScope.Lock())
		{
			MainSystem.ui.main.Popup.ClearPopup();
			MainSystem.level.StopGame();
			TimerManager.timeScaleWeight = 1;

			UnitManager.PlayerDatas.Clear();
			UnitManager.entityMaskList.Clear();
			UnitManager.isInitializedCardInventory.Clear();
			MainSystem.level.Unload();
			UnitManager.ClearAllEntity();
			UnitManager.ClearAllExhibit();
			Projectile.ClearCreateTable();
			Projectile.ClearBlockData();

			MainSystem.ui.current.Fadeout();

			yield return Loading.FadeInTransition(0.0f, 0.5f);
			yield return MainSystem.RunSystemCoroutine(MainSystem.ReloadLevel(null));
		}
	}

	#endregion

	#region Request Game Over

	/// <summary>
	/// 게임 오버 요청
	/// </summary>
	/// <param name="isComplete">완전 승리 여부</param>
	/// <param name="delay">지연 시간</param>
	public void ReqestGameOver(bool isComplete, float delay)
	{
        // isGameOver latches on the first call, so later calls are ignored even while a delayed
        // request is pending; a positive delay defers the request to a coroutine, and zero or less
        // requests it at once.
        if (!isGameOver)
        {
            isGameOver = true;
            if (delay > 0.0f)
            {
                StartCoroutine(ReqestGameOverRoutine(isComplete, delay));
            }
            else
            {
                ReqestGameOver(isComplete);
            }
        }
	}
	#endregion

	protected override IEnumerator FinishPresent()
	{
		PlayMakerFSM.BroadcastEvent("Game_End");
		yield return null;
	}

	/// <summary>
	/// 앱이 종료/재개 될때 호출
	/// </summary>
	/// <param name="pause"></param>
	private void OnApplicationPause(bool pause)
	{
		if (ingamePveResult.IsVisible || isGameOver)
		{
			return;
		}

		if (pause)
		{
			// Outside tier 0 the pause popup is activated and opened; in tier 0 the time scale is
			// paused and the pause moment is recorded instead.
			if (!MainSystem.user.MenuGuide.IsTier0())
			{
				if (!pausePopup.gameObject.activeSelf)
				{
					pausePopup.gameObject.SetActive(true);
				}

				if (!pausePopup.Opened())
				{
					pausePopup.Open();
				}
			}
			else
			{
				pauseTime = TimeUtil.GetCurrentTimestamp();
				TimerManager.PauseTimeScale();
			}
		}
		else
		{
			if (BackButtonScope.Use == false)
			{
				if (pausePopup.gameObject.activeSelf && pausePopup.Opened())
				{
					pausePopup.Close();
				}
			}

			// In tier 0, resuming shifts deadlines by the scaled pause length: with pauseTime 100,
			// a resume at 160 and Time.timeScale 1, the finish time and each unit's revive end
			// time move by 60.
			if (BackButtonScope.Use == true && MainSystem.user.MenuGuide.IsTier0())
			{
				TimerManager.ResumeTimeScale();

				var pauseTimeDiff = (TimeUtil.GetCurrentTimestamp() - pauseTime) * Time.timeScale;
				ingameInfo.ApplyPauseToFinishTime(pauseTimeDiff);

				for (int i = 0, pdCount = UnitManager.PlayerDatas.Count; i < pdCount; ++i)
				{
					var unit = UnitManager.PlayerDatas[i] == null ? null : UnitManager.PlayerDatas[i].unit;
					if (unit == null)
					{
						continue;
					}

					unit.reviveEndRealTime += pauseTimeDiff;
				}
			}

			// Drag and skill input is reset on every resume, whichever branches ran above.
			ResetDragState();
		}
	}


	public void ResetDragState()
	{
		GetSkillControlSystem(UnitManager.playerEntityID).CancelSkill();
		GetSelectCardSystem(UnitManager.playerEntityID).ForceDeselectSlot();

		CardUnit.ClearReservedSummon();

		UnitManager.ShowExhibit(0);
		UnitManager.ResetFollowExhibit();
		GetRegenGauageSystem(UnitManager.playerEntityID).HideUseCost();
		FollowCamera.Active.OnDragEnd(false);
	}

	protected override bool OnBackButton()
	{
		if (Loading.IsVisibleFade)
		{
			return false;
		}

		// Checks run in order: during a fade nothing is handled; outside tier 0 with no result
		// shown the pause button is triggered; when the result is shown it is confirmed; otherwise
		// the base class decides.
		if(!MainSystem.user.MenuGuide.IsTier0() && pausePopup != null && ingamePveResult.IsVisible == false)
		{
			pausePopup.OnPauseButtonClick();
			return true;
		}

		if (ingamePveResult != null && ingamePveResult.IsVisible)
		{
			ingamePveResult.OnOk();
			return true;
		}

		return base.OnBackButton();
	}

	protected override void OnBackButtonPlaySound()
	{
		if (pausePopup != null)
		{
			var backButtonSound = pausePopup.GetComponentInChildren<UIPlaySound>();

			if (backButtonSound)
			{
				backButtonSound.Play();
			}
		}
	}
	#region Cheat

	/// <summary>
	/// Hides the object for the other state and shows the one for _type; with Off (index 1),
	/// element 0 is hidden and element 1 shown, so the array needs at least two elements.
	/// </summary>
	private void SetBattlePointEnerge(ToggleType _type)
	{
		switch (_type)
		{
			case ToggleType.On:
				battlePointEnergeToggle[(int)ToggleType.Off].SetActive(false);
				break;
			case ToggleType.Off:
				battlePointEnergeToggle[(int)ToggleType.On].SetActive(false);
				break;
		}

		battlePointEnergeToggle[(int)_type].SetActive(true);
	}

	private void SetInvincibleLeader(ToggleType _type)
	{
		switch (_type)
		{
			case ToggleType.On:
				invincibleLeaderToggle[(int)ToggleType.Off].SetActive(false);
				break;
			case ToggleType.Off:
				invincibleLeaderToggle[(int)ToggleType.On].SetActive(false);
				break;
		}

		invincibleLeaderToggle[(int)_type].SetActive(true);
	}

	/// <summary>
	/// For the player's team, a leader death and a tower loss each send their own event, so a unit
	/// matching both sends two; for other teams only towers send an event.
	/// </summary>
	public void OnDeathEvent(Unit unit)
	{
		if (unit == null)
			return;

		if (unit.team == UnitManager.MyTeam)
		{
			if (unit.IsLeader)
				GameEndCheckFSM.SendEvent("Alience_Leader_Death");

			if (unit.UnitType == GameEntityMajorType.Entity_Tower)
				GameEndCheckFSM.SendEvent("Alience_Tower_Destroy");
		}
		else
		{
			if (unit.UnitType == GameEntityMajorType.Entity_Tower)
				GameEndCheckFSM.SendEvent("Enemy_Tower_Destroy");
		}
	}

	#endregion
}
