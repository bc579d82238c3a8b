/*
 * Acts as the persistent, app-wide hub of the client. The constructor records the single component
 * instance, and many static accessors read through it, so they yield null or defaults before the
 * component exists or after OnDestroy. Awake and Start set up the device screen, quality,
 * benchmark, native bridge callbacks and tutorial flags, while Update and LateUpdate pump timers,
 * network clients and the custom coroutine manager every frame. Scene changes run as coroutines on
 * this object (ChangeLevel, FadeLevel) and record a bounded scene history. A static match-user
 * list holds per-match deck data, and optional file logging exists only when the STARWARS_LOG
 * symbol is defined.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.Tweening;
using TordeVia;
using SWFA.Port;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainSystem : MonoBehaviour
{
	/// <summary>
	/// Set by the instance constructor and cleared in OnDestroy; config, server, contents, the
	/// screen-size properties and every system-coroutine helper route through it.
	/// </summary>
	private static MainSystem instance = null;

	/// <summary>
	/// Returns the logged-in user's number; with no valid user it returns a hash of the device UDID
	/// only while a tutorial, unit-preview or PvE game UI is present, otherwise 0. Reading `user`
	/// here creates an empty UserData if none exists.
	/// </summary>
	public static long usn
	{
		get
		{
			if (user == null || user.IsInvalid || user.Usn == 0L)
			{
				if (null != ui.Get<TutorialGame>() || null != ui.Get<UnitPreviewGame>() || null != ui.Get<Game_PVEMode>())
				{
					return (long)StringExtension.HashString(GameBridge.GetUDID());
				}
				return 0L;
			}
			return user.Usn;
		}
	}

	/// <summary>
	/// Starts at -1 and is returned only while a Replay or Match UI exists; DownLoadReplay sets it
	/// to the first Light-team player before loading a replay.
	/// </summary>
	private static long focusUsn = -1L;

	/// <summary>
	/// Resolution order: the explicit value during replay or match, then the observed target when
	/// observing, then the player's own usn.
	/// </summary>
	public static long FocusUsn
	{
		get
		{
			if (null != ui.Get<Replay>() || null != ui.Get<Match>())
			{
				return focusUsn;
			}
			if (IsObserver)
			{
				return observerInfo.gameTargetUsn;
			}
			return usn;
		}
		set
		{
			focusUsn = value;
		}
	}

	/// <summary>
	/// Serialized on the component, so the static config accessor returns null until the instance
	/// has been constructed.
	/// </summary>
	[SerializeField] private Configuration configuration = null;
	public static Configuration config
	{
		get
		{
			if (instance != null)
			{
				return instance.configuration;
			}
			return null;
		}
		set
		{
			if (instance != null)
			{
				instance.configuration = value;
			}
		}
	}

	/// <summary>
	/// Loaded in Awake, so `server` is null before Awake runs and again after OnDestroy clears the
	/// instance.
	/// </summary>
	private ServerData serverInfo;
	public static ServerData server
	{
		get
		{
			if (instance != null)
			{
				return instance.serverInfo;
			}
			return null;
		}
		set
		{
			if (instance != null)
			{
				instance.serverInfo = value;
			}
		}
	}

	/// <summary>
	/// Created in Awake; Start uses it to close both tutorial contents.
	/// </summary>
	private ContentsOff contentsOff;

    public static ContentsOff contents
    {
	    get
	    {
		    if (instance != null)
		    {
			    return instance.contentsOff;
		    }
		    return null;
	    }
    }


	public static UI ui
	{
		get;
		private set;
	}

    public static Banner banner
    {
	    get;
	    private set;
    }

    /// <summary>
    /// Backing field for `user`; ResetUser replaces it after purging team play.
    /// </summary>
    private static UserData _user;

	/// <summary>
	/// Lazily creates an empty UserData, so callers never receive null from this getter.
	/// </summary>
	public static UserData user {
		get {
			if (_user == null) {
				_user = new UserData();
            }
			return _user;
		}
		set {
			_user = value;
		}
	}

	public static ShopData shop {
		get;
        private set;
	}

	public static BettingData betting {
		get;
        private set;
	}

	public static Alarm alarm {
		get;
        private set;
	}

    public static IAPShop IAP {
		get;
        private set;
    }

    public static Mission.Mission mission
    {
	    get;
	    private set;
    }

    /// <summary>
    /// Accumulates mission-progress messages until the top menu alert system consumes them;
    /// AddMissionMessage seeds it from the first message and merges later ones through AddMessage.
    /// </summary>
    public static TopMenuAlert.MissionChanged CollectedMission
    {
	    get;
	    set;
    }
    
    /// <summary>
    /// Records one mission progress change. A MenuGuide change first clears menu-guide news. The
    /// group order comes from the mission data, and completion is maximum &lt;= current, e.g.
    /// maximum 5 and current 5 gives complete. The alert system is asked to check only when the
    /// lobby menu is loaded.
    /// </summary>
    public static void AddMissionMessage(Mission.MissionGroupType _type, int _code, string _explain, int _maximum, int _curProgress, int _prevProgress) 
    {
	    if (_type == Mission.MissionGroupType.MenuGuide)
		    alarm.ClearMenuGuideNews();
	    
	    int order = mission.GetMissionGroupOrder(_type);
	    
	    if (CollectedMission == null)
	    {
		    CollectedMission = new TopMenuAlert.MissionChanged();
		    CollectedMission.type = _type;
		    CollectedMission.code = _code;
		    CollectedMission.explain = _explain;
		    CollectedMission.maximum = _maximum;
		    CollectedMission.curProgress = _curProgress;
		    CollectedMission.prevProgress = _prevProgress;
		    CollectedMission.isComplete = _maximum <= _curProgress;
		    CollectedMission.order = order;
	    }
	    else
	    {
		    CollectedMission.AddMessage(_type, order, _code, _explain, _maximum, _curProgress, _prevProgress);
	    }

	    if (ui.main.Menu != null) 
		    ui.main.Menu.alertSystem.CheckMissionMessage();
	}

	public static TrainingPvEData current_PveData
	{
		get;
		set;
	}


    public static Scene scene
    {
	    get;
	    set;
    }

    /// <summary>
    /// Backing value for SCREEN_RESOLUTION_SCALE, filled by InitDeviceScreen.
    /// </summary>
    private Vector2 ResolutionScale;

    /// <summary>
    /// Yields Vector2.zero while no instance exists; setting it without an instance does nothing.
    /// </summary>
    public static Vector2 SCREEN_PIXEL_SIZE
	{
		get
		{
			if (instance != null)
			{
				return instance.ScreenPixelSize;
			}
			return Vector2.zero;
		}
		set
		{
			if (instance != null)
				instance.ScreenPixelSize = value;
		}
	}

    private Vector2 ScreenPixelSize;
    
	/// <summary>
	/// Defaults to Vector2.one without an instance, so scaling by it leaves values unchanged.
	/// </summary>
	public static Vector2 SCREEN_RESOLUTION_SCALE
	{
		get
		{
			if (instance != null)
			{
				return instance.ResolutionScale;
			}
			return Vector2.one;
		}
		set
		{
			if (instance != null)
				instance.ResolutionScale = value;
		}
	}

	public static int defaultScreenWidth
	{
		get;
		private set;
	}

	public static int defaultScreenHeight
	{
		get;
		private set;
	}

	public static int selectedMaxScreenWidth
	{
		get;
		private set;
	}

	public static int BenchmarkScore { get; private set;  }

	/// <summary>
	/// Candidate widths in descending order; SelectMaxScreenWidth walks it from the largest.
	/// </summary>
	private static readonly int[] maxScreenWidth = { 1920, 1600, 1280, 1024, 854, 640 };
	/// <summary>
	/// Participants of the current match; AddMatchUser fills it, ClearMatchUser empties it, and
	/// lookups return the first entry with a matching usn.
	/// </summary>
	public static readonly List<MatchUserData> matchUserList = new List<MatchUserData>();

	public static GameLevel level { get; private set; }

	/// <summary>
	/// The matching and PvP clients are pumped every frame in Update; the clan client only when the
	/// alliance feature is on.
	/// </summary>
	public static readonly MatchingClient matchClient = new MatchingClient();
	public static readonly PVPClient pvpClient = new PVPClient();
	public static readonly ClanClient clanClient = new ClanClient();

	[SerializeField] private LogFilter logFilter = LogFilter.SYSTEM;

	public static bool isInitCompleted = false;
	/// <summary>
	/// When true at resume, one pending-transaction query is made and the flag is reset.
	/// </summary>
	private static bool isCheckingTransaction = false;
	public static bool isDestroyingApplication = false;

	public static PvPGameInfo gameStartInfo { get; set; }
	public static TrainingInfo trainingInfo { get; set; }
	public static GameSettingInfo reconnect { get; set; }
	public static ObserverInfo observerInfo { get; set; }

	private static CharacterCachingManager characterCachingManager = new CharacterCachingManager();
	public static bool isCurrentProcessReconnect = false;  // 재접속

	/// <summary>
	/// True while reconnect info is set; ReturnToTitle clears it.
	/// </summary>
	public static bool reConnectGame {
		get {
			return null != reconnect;
		}
	}

	private static bool reconnectedGame_ = false;

	/// <summary>
	/// True when reconnect info is pending or the flag was set explicitly, so either source counts
	/// as a reconnected game.
	/// </summary>
	public static bool ReconnectedGame {
		get {
			return reConnectGame || reconnectedGame_;
		}
		set {
			reconnectedGame_ = value;
		}
	}
	/// <summary>
	/// Requires both observer mode and a non-zero room target usn.
	/// </summary>
	public static bool IsObserver {
		get {
			return level.mode == BattleEnum.Observer && observerInfo.joinRoomTargetUsn != 0;
		}
	}

	public static GameElementSystem gameElement { get; set; }

	/// <summary>
	/// Holds the real time at which the app was last paused.
	/// </summary>
	private static float sleepTime = -1.0f;

	private static bool blockLocalPathFinding = false;
	/// <summary>
	/// Forced to true whenever ReconnectedGame is true, whatever was assigned.
	/// </summary>
	public static bool BlockLocalPathFinding {
		get {
			return blockLocalPathFinding || ReconnectedGame;
		}
		set {
			blockLocalPathFinding = value;
		}
	}

	public readonly static int CARD_IN_DECK_MAX_COUNT = 8;
	public readonly static int CARD_IN_DECK_MIN_COUNT = 6;

	/// <summary>
	/// Scene history with the newest scene last, at most 10 entries, each scene at most once (see
	/// SetCurrentScene).
	/// </summary>
	private static List<SceneEnum> recordScene = new List<SceneEnum>();

	private static FileStream logStream = null;
	private static StreamWriter logWriter = null;

	/// <summary>
	/// Runs when Unity constructs the component, before Awake, so static accessors work from Awake
	/// on.
	/// </summary>
	public MainSystem()
	{
		instance = this;
	}

	/// <summary>
	/// Creates the shared singletons once per domain, so these static properties are non-null even
	/// before any scene loads.
	/// </summary>
	static MainSystem()
	{
		ui = new UI();
		level = new GameLevel();
		gameStartInfo = new PvPGameInfo();
		trainingInfo = new TrainingInfo();
		observerInfo = new ObserverInfo();
		alarm = new Alarm();
		shop = new ShopData();
		banner = new Banner();
		IAP = new IAPShop();
		mission = new Mission.Mission();
		betting = new BettingData();
		gameElement = new GameElementSystem();
	}

	/// <summary>
	/// Order matters here: logging is installed first, the log filter is reset to none and then set
	/// to the serialized filter, and screen metrics are computed before quality is applied and the
	/// benchmark runs.
	/// </summary>
	void Awake()
	{
		Debug.Install();

		LayerEnum.Init();

		serverInfo = ServerData.Load();
		contentsOff = new ContentsOff();

		TimerManager.ResetDeltaTimer();

		DebugHelper.RemoveLogFilter(LogFilter.ALL);
		DebugHelper.SetLogFilter(logFilter);

		StartupPresentation.ApplyLandscapeRotation();
		InitDeviceScreen();

		// Re-applies the stored quality and writes it back to storage.
		SetQuality(GetQuality());

		// Blocks the main thread for about one second while scoring the device.
		benchmark();

		DOTween.Init();

		// Initializes the job handler with the argument 2; JobHandler.Update in Update and
		// DeInitialize in OnDestroy complete its lifecycle.
		JobHandler.Init(2);

		GalacticDisplay.GalacticDisplayPlugin.EnsureInstalled();
		GalacticHUD.GalacticHUDPlugin.EnsureInstalled();
	}

	/// <summary>
	/// Keeps this object alive across scene loads and wires native bridge callbacks so entity
	/// create, update, destroy and game-over events reach UnitManager.
	/// </summary>
	void Start()
	{
		// Keeps the screen from dimming or sleeping while the app runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		SingletonHideInstance<AudioManager>.Install();
		SingletonHideInstance<Plugins>.Install();
		SingletonHideInstance<WWWHelper>.Install();

		GameBridge.Initialize();

		mission.LoadInitialize_Daily();
		
		DontDestroyOnLoad(gameObject);
			
		GameBridge.RegisterCreateEntity(UnitManager.ListenCreateEntity);

		GameBridge.RegisterUpdateEntity(UnitManager.ListenUpdateEntity);

		GameBridge.RegisterDestroyEntity(UnitManager.ListenDestroyEntity);

		GameBridge.RegisterGameOver(UnitManager.ListenGameOver);

		GameBridge.RegisterRequestResourceStream(GameBridge.ListenRequestResourceStream);

		GameBridge.RegisterGameBridgeLogger(GameBridge.ListenGameBridgeLogger);

		// Only single-touch input is processed.
		Input.multiTouchEnabled = false;

		GameBridge.RegisterIapBroadcastReceiver();

		contents.SetContentsState(MANAGED_CONTENTS.IN_GAME_TUTORIAL, CONTENTS_STATE.CLOSE);
		contents.SetContentsState(MANAGED_CONTENTS.OUT_GAME_TUTORIAL, CONTENTS_STATE.CLOSE);
		
		CacheMatchServerRegion.Init();
	}

	/// <summary>
	/// Purges team play before swapping in a fresh, empty user.
	/// </summary>
	public static void ResetUser()
	{
		TeamPlay.Purge();
		
		user = new UserData();
	}

	/// <summary>
	/// Pumps timers, the matching and PvP clients, and the job handler once per frame.
	/// </summary>
	private void Update()
	{
		TimerManager.OnUpdate();
		matchClient.Update();
		pvpClient.Update();

		JobHandler.Update();

		// Skipped when server data is missing or the alliance feature flag is off.
		if (server != null && server.feature.alliance_yn)
		{
			clanClient.Update();
		}
		
	}

	/// <summary>
	/// Advances the custom coroutine manager, so routines started by RunSystemCoroutine and
	/// RunSceneCoroutine step here, after all Update calls.
	/// </summary>
	private void LateUpdate()
	{
		TimerManager.OnLateUpdate();
		SWCoroutineManager.Update();
		NetworkLatencyMonitor.Update();
	}

	/// <summary>
	/// On resume, runs a pending transaction check if flagged, resumes the delta timer and
	/// refreshes the non-connect local notification. On pause, it stores the pause time, pauses the
	/// delta timer and sets the notification only for a valid user.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause == false)
		{
			//2018.02.01 앱이 pause되어 포그라운드로 돌아왔을 때 Get건수가 존재할 경우 트랜잭션 체크를 하도록 변경 (B1-44514)
			if (isCheckingTransaction)
			{
				isCheckingTransaction = false;

				// The query is made only when the IAP shop reports it is enabled.
				if (IAP.IsEnable)
				{
					IAP.GetNotApplyTransactions(null);
				}
			}
			TimerManager.ResumeDeltaTimer();
			DraveLioDK.SetLocalNotification(LocalNotificationEnum.NON_CONNECT);
		}
		else
		{
			sleepTime = Time.realtimeSinceStartup;
			TimerManager.PauseDeltaTimer();

			if (!user.IsInvalid)
			{
				DraveLioDK.SetLocalNotification(LocalNotificationEnum.NON_CONNECT);
			}
		}
	}

	void OnApplicationQuit()
	{
        isDestroyingApplication = true;
	}

	/// <summary>
	/// Tears down in reverse of setup: IAP receiver, bridge, jobs, then the instance reference (so
	/// static accessors fall back to defaults), string table and logging last.
	/// </summary>
	void OnDestroy()
	{
		GameBridge.UnregisterIapBroadcastReceiver();
		GameBridge.DeInitialize();

		JobHandler.DeInitialize();

		instance = null;
		StringTable.Close();

		Debug.Uninstall();
	}

    /// <summary>
    /// Returns the newest history entry, or null when no scene has been recorded.
    /// </summary>
    public static SceneEnum GetCurScene()
    {
        if (recordScene.Count <= 0)
        {
            return null;
        }
			
        return recordScene[recordScene.Count - 1];
    }

    /// <summary>
    /// Walks back from the second-newest entry, skipping Match, e.g. [Title, Lobby, Match, Replay]
    /// returns Lobby; null if none qualifies.
    /// </summary>
    public static SceneEnum GetPrevScene()
    {
        for (int i = recordScene.Count - 2; i >= 0; i--)
        {
            if (recordScene[i] != SceneEnum.Match)
            {
                return recordScene[i];
            }
        }
        return null;
    }

    /// <summary>
    /// If the scene is already in the history, it and everything after it are cut before it is
    /// appended again. For example [Title, Lobby, Shop] plus Lobby gives [Title, Lobby]. Past 10
    /// entries the oldest is dropped.
    /// </summary>
    private static void SetCurrentScene(SceneEnum _current)
    {
        for (int i = recordScene.Count - 1; i >= 0; i--)
        {
            if (recordScene[i] == _current)
            {
                recordScene.RemoveRange(i, recordScene.Count - i);
                break;
            }
        }
			
        recordScene.Add(_current);

        if (recordScene.Count > 10)
        {
            recordScene.RemoveAt(0);
        }

        // Resolves the Unity scene by path only for a non-null entry.
        if (_current != null)
        {
            scene = SceneManager.GetSceneByPath(_current);
            Debug.LogWarning(Debug.Append("[Scene] [Current] ").Append(scene.name));
        }
    }

	/// <summary>
	/// Drops all entities, exhibits and projectile tables; the object pool survives only when
	/// removePool is false, while resources are always cleared.
	/// </summary>
	public static void ClearScene(bool removePool = true)
	{
		UnitManager.ClearAllEntity();
		UnitManager.ClearAllExhibit();

		Projectile.ClearCreateTable();
		Projectile.ClearBlockData();

		if (removePool)
		{
			GameObjectPool.Clear();
		}
		
        ResourceManager.Clear();
	}

	/// <summary>
	/// Releases inactive UI draw calls, waits a frame, then unloads unused assets, waiting at most
	/// 5 seconds of real time. After that it continues even if unloading is unfinished, and logs
	/// free memory, whether it finished, and the duration.
	/// </summary>
	public static IEnumerator ClearPrevScene()
	{
		Debug.LogWarning("Start.. ClearScene");
		
		float startTime = Time.realtimeSinceStartup;

		UIDrawCall.ReleaseInactive();
		yield return null;

		AsyncOperation unloadAO = Resources.UnloadUnusedAssets();

		while (!unloadAO.isDone && Time.realtimeSinceStartup - startTime <= 5.0f)
		{
			yield return null;
		}

		if (IsPvPMode())
		{
			// PvP matching step 4 is logged from here, between steps 3 and 5 in ChangeLevel.
			NMLogSender.MatchingPvPSequence(4);
		}

		int memory = GameBridge.GetFreeMemory();

		Debug.LogWarning(Debug.Append("Finish.. ClearScene").Append("FreeMemory:").Append(memory).Append(",unloadDone:")
			.Append(unloadAO.isDone).Append(",Duration:").Append(Time.realtimeSinceStartup - startTime));
	}

    /// <summary>
    /// Reloads the current scene in place: unload, additive load, wait, re-resolve `scene`, run the
    /// callback, then ClearScene. Camera events stay disabled throughout, and the scene history is
    /// left unchanged.
    /// </summary>
    public static IEnumerator ReloadLevel (Action OnClearPrevScene = null)
    {
        using (DisableCameraEventScope cameraEvents = DisableCameraEventScope.Lock())
        {
            SceneEnum _current = GetCurScene();
            
            SceneUIRoot _prev = ui.current;

            if (_current != null)
			{
				SceneManager.UnloadSceneAsync(_current);
			}
			
            AsyncOperation _async = SceneManager.LoadSceneAsync(_current, LoadSceneMode.Additive);

            while (_async.isDone == false)
            {
                yield return null;
            }
			
            scene = SceneManager.GetSceneByPath(_current);

            if (OnClearPrevScene != null)
            {
                OnClearPrevScene();
            }
            ClearScene();

            ui.current.clearPrevScene = true;
        }
    }

	/// <summary>
	/// Full scene switch in three phases. First it stops the old UI's updates, unloads the current
	/// scene and waits, then clears memory. Next it waits for pending bundle downloads. Last it
	/// loads the next scene additively, plus the lobby menu if needed. PvP matching steps 2, 3, 5
	/// and 6 are logged along the way. Camera events are disabled during the unload and load phases
	/// but not while downloading.
	/// </summary>
	public static IEnumerator ChangeLevel(SceneEnum _next, Action OnClearPrevScene = null, Action OnFinishLoad = null)
	{
	    // Captured before the transition so all sequence logging uses the mode in effect at the
	    // start.
	    bool _isPvP = IsPvPMode();
        SceneEnum _current = GetCurScene();
        SceneUIRoot _prev = ui.current;
            
		// Captured so the monitor is resumed after loading only if it was enabled at the start.
		var _isEnabledNetworkLatency = NetworkLatencyMonitor.Enable;

        AsyncOperation _async = null;

	    using (DisableCameraEventScope cameraEvents = DisableCameraEventScope.Lock())
	    {
			if (_prev != null)
			{
				_prev.UpdateClear();
			}

			if (_isPvP)
			{
				NMLogSender.MatchingPvPSequence(2);
			}

            // Skips unloading when there is no history or the recorded scene is no longer loaded.
            if (_current != null && SceneManager.GetSceneByPath(_current).IsValid())
            {
				if(_isEnabledNetworkLatency)
				 NetworkLatencyMonitor.Pause();
				_async = SceneManager.UnloadSceneAsync(SceneManager.GetSceneByPath(_current));
				if (_async != null)
				{
			        while (_async.isDone == false)
			        {
				        yield return null;
			        }

			        if (_isPvP)
			        {
				        NMLogSender.MatchingPvPSequence(3);
			        }
			        
	                // The slower deep clear runs only when leaving a single-mode game or entering
	                // a match; other transitions use ClearScene alone.
	                if (_prev is SingleModeGame || _next == SceneEnum.Match)
	                {
	                    yield return RunSystemCoroutine(ClearPrevScene());
	                }
	                if (OnClearPrevScene != null)
	                {
	                    OnClearPrevScene();
	                }
	                ClearScene();
				}
            }
            _async = null;
	    }

        // An imported replay stays active only when heading to Match or Replay.
        if (_next != SceneEnum.Match && _next != SceneEnum.Replay)
        {
            GameBridge.EndImportedReplay();
        }

        // While bundles are pending, the tip view replaces the total view and download priority is
        // raised to 1 until the queue drains and the tip closes, then restored to 0.
        if (BundleManager.Queue.IsPending)
        {
            Loading.Downloading.SetTipVisible(true);
            Loading.Downloading.SetTotalVisible(false);

            BundleManager.Priority = 1;

            while (BundleManager.Queue.IsPending || Loading.Downloading.IsTipShowing)
            {
                yield return null;
            }

            BundleManager.Priority = 0;
        }

        using (DisableCameraEventScope cameraEvents2 = DisableCameraEventScope.Lock())
        {
            if (Loading.Downloading.IsTipVisible)
            {
		        Loading.Downloading.SetTipVisible(false);
		        Loading.Downloading.SetTotalVisible(true);
            }
    
		    _async = SceneManager.LoadSceneAsync(_next, LoadSceneMode.Additive);

		    // The lobby menu scene is loaded only once, when no menu exists yet and the next scene
		    // declares one.
		    if (ui.main.Menu == null)
		    {
			    GlobalMenuEnum menuEnum = _next.IncludeMenuEnum;

			    if (menuEnum != GlobalMenuEnum.None)
			    {
                    SceneManager.LoadScene(SceneEnum.LobbyMenu, LoadSceneMode.Additive);

				    // SceneManager.LoadScene finishes on the next frame, so this yield lets the
				    // menu scene load before ui.main.Menu is used.
				    yield return null;

				    ui.main.Menu.SetInitial(menuEnum);
			    }
		    }
    
		    // Waits for both the load and the new scene's UI root to replace the previous one in
		    // ui.current.
		    while (_async.isDone == false || ui.current == null || ui.current == _prev)
		    {
			    yield return null;
		    }
		    _prev = null;

		    if (_isPvP)
		    {
			    NMLogSender.MatchingPvPSequence(5);
		    }
		    if (OnFinishLoad != null)
		    {
                OnFinishLoad();
		    }
		    // History is recorded only after the new UI root exists and OnFinishLoad has run.
		    SetCurrentScene(_next);

            ui.current.clearPrevScene = true;
            ui.current.Fadein();
            
            if(_isEnabledNetworkLatency)
		            NetworkLatencyMonitor.Resume();
		    if(_isPvP)
		        NMLogSender.MatchingPvPSequence(6);

            _async = null;
        }
	}

	/// <summary>
	/// Creates the popup hidden, waits for its async open on a system coroutine, then shows it, so
	/// the popup appears only after it has opened.
	/// </summary>
	public static IEnumerator OpenPopupAync(string name, string tab)
	{
		using (DisableCameraEventScope cameraEvents = DisableCameraEventScope.Lock())
		{
			BasePopup popup = ui.main.Popup.CreatePopup(name);
			popup.HidePopupRoot(true);

			yield return RunSystemCoroutine(popup.OpenPopupAsync(tab));

			popup.HidePopupRoot(false);
			yield return null;
		}
    
		yield return null;
	}

	/// <summary>
	/// Runs Loading.FadeInTransition and then FadeLevel by name, both under one camera-event lock.
	/// </summary>
	public static IEnumerator LoadNextSceneAync(string scene, string tab)
	{
		using (DisableCameraEventScope cameraEvents = DisableCameraEventScope.Lock())
		{
			yield return Loading.FadeInTransition(0f, 0.5f, true);
			yield return RunSystemCoroutine(FadeLevel(scene, tab));
		}
	}
	
	/// <summary>
	/// Resolves the scene by name; an unknown name shows an OK popup and stops. Otherwise it runs
	/// FadeLevel on a system coroutine and updates the menu right away. After the switch it waits
	/// for the new UI root's LoadingProcess for the given tab.
	/// </summary>
	public static IEnumerator FadeLevel(string _name, string tab)
	{
		using (DisableCameraEventScope cameraEvents = DisableCameraEventScope.Lock())
		{
			SceneEnum _next = SceneEnum.GetEnum(_name);

			if (_next == null)
			{
				ui.main.Popup.CreatePopup(AlertEnum.OK, "Not Find Level Name", false);
				yield break;
			}

			SWCoroutine routine = RunSystemCoroutine(FadeLevel(_next));
			GlobalMenuEnum menuEnum = _next.IncludeMenuEnum;
			if (menuEnum != GlobalMenuEnum.None)
			{
				ui.main.Menu.UpdateMenuUI(menuEnum);
			}
		
			// A null routine (no instance) ends the wait at once.
			while (routine != null && !routine.IsDone)
			{
				yield return null;
			}

			routine = RunSystemCoroutine(ui.current.LoadingProcess(tab));
			while (routine != null && !routine.IsDone)
			{
				yield return null;
			}

		}
	}

	/// <summary>
	/// Unlike ChangeLevel, this loads the next scene before unloading the current one and fades the
	/// old UI out, with the back button locked. It waits only until ui.current changes, records
	/// history, starts the unload without awaiting it, fades in and then waits config.TweenTime.
	/// </summary>
	public static IEnumerator FadeLevel(SceneEnum _next)
    {
	    using (DisableCameraEventScope cameraEvents = DisableCameraEventScope.Lock())
	    {
		    using (BackButtonScope backButton = BackButtonScope.Lock())
		    {
			    SceneEnum _current = GetCurScene();
			    SceneUIRoot _prev = ui.current;

			    if (_prev != null)
			    {
				    _prev.UpdateClear();
				    _prev.Fadeout();
			    }

			    SceneManager.LoadSceneAsync(_next, LoadSceneMode.Additive);

			    while (ui.current == _prev)
			    {
				    yield return null;
			    }

			    _prev = null;
			    SetCurrentScene(_next);

			    GlobalMenuEnum menuEnum = _next.IncludeMenuEnum;
			    if (menuEnum != GlobalMenuEnum.None)
			    {
				    ui.main.Menu.UpdateMenuUI(menuEnum);
			    }

			    if (_current != null)
			    {
				    SceneManager.UnloadSceneAsync(_current);
			    }

			    ui.current.clearPrevScene = true;
			    ui.current.Fadein();

			    yield return WaitSystemCoroutine(config.TweenTime);
		    }
	    }
    }

	/// <summary>
	/// Stops team play, the clan connection and downloads, then changes to the Logo scene. The
	/// cleanup hides the model, unloads the menu and clears popups after the old scene is gone.
	/// </summary>
	public static void ReturnToLogo()
	{
		TeamPlay.Purge();
		clanClient.Disconnect();

		Loading.Downloading.AbortDownload();
		WWWHelper.Abort();

		RunSystemCoroutine(ChangeLevel(SceneEnum.Logo, () =>
        {
            MainSystem.ui.main.Model.Hide();
            MainSystem.ui.main.UnloadMenu();
            MainSystem.ui.main.Popup.ClearPopup();
        }));
	}

	/// <summary>
	/// Synchronously unloads every loaded scene except those whose name is null or contains "main".
	/// It then resets UI, time scale and reconnect state, and changes to Title, clearing
	/// unit-manager player data and the level once the old scene is unloaded.
	/// </summary>
	public static void ReturnToTitle()
	{
		TeamPlay.Purge();
		clanClient.Disconnect();

		// The index advances only past kept scenes, because an unloaded scene drops out of the
		// scene list and the next one takes its index.
		int i = 0;
		while (i < SceneManager.sceneCount)
		{
			var scene = SceneManager.GetSceneAt(i);
			if(scene.name == null || scene.name.Contains("main", true))
			{
				++i;
				continue;
			}
			SceneManager.UnloadScene(scene);
		}
	
		ui.Clear();
		TimerManager.timeScale = 1.0f;
		TimerManager.timeScaleWeight = 1.0f;

		reconnect = null; 
		isCurrentProcessReconnect = false; 

		RunSystemCoroutine(ChangeLevel(SceneEnum.Title, () =>
        {
            UnitManager.PlayerDatas.Clear();
			UnitManager.entityMaskList.Clear();
			UnitManager.isInitializedCardInventory.Clear();
			MainSystem.level.Unload();
        }));
	}

    /// <summary>
    /// Treats the larger screen side as the width whatever the orientation. For example, a
    /// 1080x2340 screen gives 2340x1080, a max width of 1920 and a pixel size of 2340/1080*900 =
    /// 1950 by 900. The resolution scale divides each side by the touch helper's standard
    /// resolution.
    /// </summary>
    public static void InitDeviceScreen()
    {
        if (Screen.width >= Screen.height)
        {
            defaultScreenWidth = Screen.width;
            defaultScreenHeight = Screen.height;
        }
        else
        {
            defaultScreenWidth = Screen.height;
            defaultScreenHeight = Screen.width;
        }

        selectedMaxScreenWidth = SelectMaxScreenWidth();

		SettingShadowByWidth();

		Vector2 temp = MainSystem.SCREEN_RESOLUTION_SCALE;
		temp.x = defaultScreenWidth / TouchHelper.StandardResolution.x;
		temp.y = defaultScreenHeight / TouchHelper.StandardResolution.y;

		SCREEN_PIXEL_SIZE = new Vector2((float)defaultScreenWidth / (float)defaultScreenHeight * 900.0f, 900.0f);
		SCREEN_RESOLUTION_SCALE = temp;
    }

    /// <summary>
    /// Shadows are disabled for widths up to 1024; nothing here re-enables them for wider screens.
    /// </summary>
    private static void SettingShadowByWidth()
    {
        if (defaultScreenWidth <= 1024)
        {
	        QualitySettings.shadows = ShadowQuality.Disable;
        }
    }

    /// <summary>
    /// Picks the first candidate strictly below the device width. For example, 1280 gives 1024
    /// because equality does not count, and widths of 640 or less fall back to 640.
    /// </summary>
    private static int SelectMaxScreenWidth()
    {
        for (int i = 0; i < maxScreenWidth.Length; i++)
        {
            if (defaultScreenWidth > maxScreenWidth[i])
            {
                return maxScreenWidth[i];
            }
        }
        return maxScreenWidth[maxScreenWidth.Length - 1];
    }

    /// <summary>
    /// Applies display settings through the PC graphics port.
    /// </summary>
    public static void ResetScreenResolution(int _quality)
    {
        SWFA.Port.PcControls.PcGraphics.ApplyDisplay();
    }

    /// <summary>
    /// Reads the stored quality option, defaulting to 0.
    /// </summary>
    public static int GetQuality()
    {
        return DraveLioDK.GetGlobalInt("eOption_Quality", 0);
    }

    /// <summary>
    /// Quality 2 maps to level 3 in the lobby and level 2 otherwise, and is always re-applied;
    /// other values are applied only when they differ from the current level. Skin weights use four
    /// bones in the lobby and, in game, one bone for quality 2 and two bones otherwise.
    /// </summary>
    public static void SetQualityLevel(int _quality, bool lobby = true)
    {
        if (_quality == 2 & lobby)
        {
            QualitySettings.SetQualityLevel(_quality + 1, true);
        }
        else if (_quality == 2 || QualitySettings.GetQualityLevel() != _quality)
        {
            QualitySettings.SetQualityLevel(_quality, true);
        }

        QualitySettings.skinWeights = lobby ? SkinWeights.FourBones : _quality != 2 ? SkinWeights.TwoBones : SkinWeights.OneBone;
    }

    /// <summary>
    /// Applies the level with lobby settings, re-applies the display, then persists the choice.
    /// </summary>
    public static void SetQuality(int _quality)
    {
        SetQualityLevel(_quality);
        ResetScreenResolution(_quality);
        DraveLioDK.SetGlobalInt("eOption_Quality", _quality);
    }

    /// <summary>
    /// TargetFraeRate 가져오기
    /// </summary>
    public static int GetTargetFrameRate()
    {
        // Defaults to 30 when nothing is stored.
        return DraveLioDK.GetGlobalInt("eOption_TargetFrameRate", 30);
    }

    /// <summary>
    /// TargetFraeRate 설정하기
    /// </summary>
    public static void SetTargetFrameRate(int targetFrameRate)
    {
        // Persists the value and applies it immediately.
        DraveLioDK.SetGlobalInt("eOption_TargetFrameRate", targetFrameRate);
        Application.targetFrameRate = targetFrameRate;
    }

    /// <summary>
    /// Multiplies a running product by 1, 2, 3 and so on until 1000 ms of wall-clock time pass. The
    /// score is iterations per second, e.g. i = 5,000,001 after 1000 ms gives 5,000,001. The
    /// divisor is clamped to 1 if no time elapsed.
    /// </summary>
    private void benchmark()
    {
        int i = 1;
        ulong f = 1;				// 계산 길이
        long start = TimeUtil.GetCurrentTimestampMilliseconds();
        long end = 0;
        try
        {
            do
            {
                f = factorial(f, (i++));
                end = TimeUtil.GetCurrentTimestampMilliseconds() - start;
            } while (end < 1000);	// 1초간 진행
        }
        catch { }

        BenchmarkScore = (int)((i * 1000L) / ((end <= 0) ? 1 : end)) ;
    }

    /// <summary>
    /// One multiplication step for the benchmark; ulong arithmetic here is unchecked by default, so
    /// large products wrap.
    /// </summary>
    private ulong factorial(ulong f, int i)
    {
        f *= (ulong)i;
        return f;
    }

    /// <summary>
    /// False when no level exists.
    /// </summary>
    public static bool IsPvPMode()
    {
        return level != null && level.mode.IsPvPMode();
    }

    /// <summary>
    /// Downloads a clan battle replay using its URL, key and IV. On success it logs the play,
    /// focuses the first Light-team player, prepares the replay and enables the match UI. It then
    /// tears down the menu, model and popups and changes to the Match scene. Failures show one of
    /// two toasts.
    /// </summary>
    public static void DownLoadReplay(ClanUI.ClanBattleInfo battleInfo)
    {
        WWWHelper.DownloadReplay(battleInfo.detail.ReplayUrl, battleInfo.detail.ReplayKey, battleInfo.detail.ReplayIV, (WWWHelper.DownloadReplayResultEnum _code) =>
        {
            switch (_code)
            {
                case WWWHelper.DownloadReplayResultEnum.Success:
                    {
                        NMLogSender.GuildReplayPlay(battleInfo.detail.replay_id, battleInfo.detail.mode);
                        FocusUsn = battleInfo.detail.GetFirstUsnOfTeam(TeamType.Light.ToInt());
                        Replay.PrepareReplay(
                            battleInfo.detail.replay_id,
                            Replay.PlayType.Normal,
                            0,
                            battleInfo.detail.play_utc_time,
                            battleInfo.detail.mode,
                            false
                            );
                        Replay.IsEnableMatchUI = true;
                        MainSystem.ui.main.UnloadMenu();
                        MainSystem.ui.main.Model.Hide();
                        MainSystem.ui.main.Popup.ClearPopup();
                        RunSystemCoroutine(ChangeLevel(SceneEnum.Match, null));
                        break;
                    }
                case WWWHelper.DownloadReplayResultEnum.Invalid_Uri:
                case WWWHelper.DownloadReplayResultEnum.Invalid_Data:
                    {
                        MainSystem.ui.main.Popup.CreateToast("BATTLELOG_MSG_ERROR_4"); // Replay file error 잘못된 리플레이 파일입니다.
                        break;
                    }
                default:
                    {
                        MainSystem.ui.main.Popup.CreateToast("BATTLELOG_MSG_ERROR_1"); // Battle failed > 다운로드 중 장애 발생
                        break;
                    }
            }
        });
    }

    /// <summary>
    /// Sets data to the first entry with the usn and returns true; otherwise data is null and the
    /// result is false.
    /// </summary>
    public static bool GetMatchUserData(long usn, out MatchUserData? data)
    {
        data = null;
        for (int i = 0; i < matchUserList.Count; ++i)
        {
            if (matchUserList[i].usn == usn)
            {
                data = matchUserList[i];
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies the first matching entry, replaces its cards, and stores the copy back into the list;
    /// returns false when the usn is absent.
    /// </summary>
    public static bool ChangeUserDeckData(long usn, List<int> deckInfo)
	{
		for (int i=0; i<matchUserList.Count; ++i)
		{
            if (matchUserList[i].usn == usn)
		    {
                MatchUserData user = matchUserList[i];
                user.SetCardData(deckInfo);
                matchUserList[i] = user;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each deck value packs card id times 100 plus level, e.g. 12305 is card 123. A prefab
    /// download is queued only for entities the bridge knows, but every id is pushed to the
    /// character cache.
    /// </summary>
    public static void AddMatchUser(MatchUserData _data)
    {
        matchUserList.Add(_data);

        for (int i = 0; i < _data.decks.Length; i++)
        {
            int id = _data.decks[i] / 100;
            EntityProperty _entity = GameBridge.GetEntity(id);
            if (_entity != null)
            {
                BundleManager.Queue.RequestFile(Unit.GetPrefabPath(_entity.PREFAB_NAME));
            }
            characterCachingManager.Push(id);
        }
    }

    /// <summary>
    /// Decodes the level as value % 100, e.g. 12305 gives 5 for card 123; returns -1 when the user
    /// or card is not found.
    /// </summary>
    public static int GetCardLevel(long usn, int cardId)
    {
        for (int i = 0; i < matchUserList.Count; ++i)
        {
            if (matchUserList[i].usn != usn)
            {
                continue;
            }

            for (int j = 0; j < matchUserList[i].decks.Length; j++)
            {
                if (matchUserList[i].decks[j] / 100 == cardId)
                {
                    return matchUserList[i].decks[j] % 100;
                }
            }
        }

        return -1;
    }

    public static TeamType GetFactionByTeam(TeamType _teamType)
    {
        for (int i = 0; i < matchUserList.Count; i++)
        {
            if (matchUserList[i].team.Equals(_teamType))
            {
                // The faction is the card id divided by 1000, e.g. 2015 gives 2, taken from the
                // first user on that team.
                return (TeamType)(matchUserList[i].cardId / 1000);
            }
        }

        return TeamType.Unknown;
    }

    /// <summary>
    /// Also clears the character cache that AddMatchUser filled.
    /// </summary>
    public static void ClearMatchUser()
    {
        matchUserList.Clear();
        characterCachingManager.Clear();
    }

    public static void StartCharacterLoading()
    {
        characterCachingManager.Start();
    }
    
    public static TCPClientBase GetTCPClient()
	{
		return pvpClient;
	}

    public static bool IsCreated()
    {
        return instance != null;
    }

	public static string GetDataPath()
	{
		return Application.persistentDataPath;
	}

    /// <summary>
    /// Opens the market URL from the loaded server data.
    /// </summary>
    public static void OpenMarket()
    {
        Application.OpenURL(server.market_url);
    }

    /// <summary>
    /// Does nothing unless both the main UI and its background exist.
    /// </summary>
    public static void SetBackground(Texture2D background)
    {
        if (ui.main != null && ui.main.background != null)
        {
            ui.main.background.mainTexture = background;
        }
    }

    /// <summary>
    /// Shows or hides the background's parent object, tinting it black or white.
    /// </summary>
    public static void ShowBackground(bool show = true, bool black = false)
    {
        if (ui.main != null && ui.main.background != null)
        {
            ui.main.background.color = black ? Color.black : Color.white;
            ui.main.background.transform.parent.gameObject.SetActive(show);
        }
    }

	public static void ResetRenderSetting()
	{
		ui.main.ResetRenderSetting();
	}

    /// <summary>
    /// Runs on this persistent object, so the routine survives scene changes; returns null with no
    /// instance or no routine, which callers treat as already done.
    /// </summary>
    public static SWCoroutine RunSystemCoroutine(IEnumerator routine, Action dispose = null)
    {
        if (instance == null || routine == null)
        {
            return null;
        }

        return SWCoroutineManager.StartSWCoroutine(instance, routine, dispose);
    }

    public static void KillSystemCoroutine(SWCoroutine routine)
    {
		if (instance == null || routine == null)
		{
			return;
		}
        SWCoroutineManager.StopSWCoroutine(instance, routine);
    }

    public static void KillSystemCoroutine(IEnumerator routine)
    {
		if (instance == null || routine == null)
		{
			return;
		}
        SWCoroutineManager.StopSWCoroutine(instance, routine);
    }

    /// <summary>
    /// Returns null without an instance; otherwise a wait of sec seconds owned by this object.
    /// </summary>
    public static SWCoroutine WaitSystemCoroutine(float sec)
    {
        if (instance == null)
        {
            return null;
        }
        
        return SWCoroutineManager.WaitSWCoroutine(instance, sec);
    }

    public static void KillAllSystemCoroutines()
    {
		if (instance == null)
		{
			return;
		}
        SWCoroutineManager.StopAllSWCoroutines(instance);
    }

    /// <summary>
    /// Runs on the current scene's UI root instead of this object; returns null when no scene UI or
    /// no routine exists.
    /// </summary>
    public static SWCoroutine RunSceneCoroutine(IEnumerator routine, Action dispose = null)
    {
        if (ui.current == null || routine == null)
        {
            return null;
        }
        
        return SWCoroutineManager.StartSWCoroutine(ui.current, routine, dispose);
    }

    public static void KillSceneCoroutine(SWCoroutine routine)
    {
		if (ui.current == null || routine == null)
		{
			return;
		}
        SWCoroutineManager.StopSWCoroutine(ui.current, routine);
    }

    public static void KillSceneCoroutine(IEnumerator routine)
    {
		if (ui.current == null || routine == null)
		{
			return;
		}
        SWCoroutineManager.StopSWCoroutine(ui.current, routine);
    }

    public static SWCoroutine WaitSceneCoroutine(float sec)
    {
        if (ui.current == null)
        {
            return null;
        }

        return SWCoroutineManager.WaitSWCoroutine(ui.current, sec);
    }

    /// <summary>
    /// Stops every coroutine owned by the current scene UI root, if one exists.
    /// </summary>
    public static void KillAllSceneCoroutines()
    {
		if (ui.current == null)
		{
			return;
		}

        SWCoroutineManager.StopAllSWCoroutines(ui.current);
    }

    /// <summary>
    /// Calls are compiled in only when STARWARS_LOG is defined. Opens a timestamped log under
    /// persistentDataPath/log; any error is swallowed, leaving the writer null so WriteLog does
    /// nothing.
    /// </summary>
    [System.Diagnostics.Conditional("STARWARS_LOG")]
    static void OpenLog()
    {
        try
        {
            string path = string.Format("{0}/log/{1}.log", Application.persistentDataPath, DateTime.Now.ToString("yyyyMMdd_HH_mm_ss"));
            DirectoryUtility.CreateDirectory(path);
            logStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            logWriter = new StreamWriter(logStream, Encoding.UTF8);
        }
        catch { }
    }

    /// <summary>
    /// Writes the frame count, local time, message and optional stack trace as one line, flushing
    /// each time so lines survive abrupt exits.
    /// </summary>
    [System.Diagnostics.Conditional("STARWARS_LOG")]
    public static void WriteLog(string _value, bool _isStackTraceEnabled = false)
    {
        if (logWriter != null)
        {
            StringBuilder _builder = new StringBuilder();

            _builder.AppendFormat("[{0}] ", Time.frameCount);
            _builder.AppendFormat("[{0}] ", DateTime.Now.ToString());
            _builder.Append(_value);

            if (_isStackTraceEnabled)
            {
                _builder.Append(StackTraceUtility.ExtractStackTrace());
            }

            logWriter.WriteLine(_builder.ToString());
            logWriter.Flush();
        }
    }

    /// <summary>
    /// Closes the writer before its stream and nulls both, so repeated calls do nothing.
    /// </summary>
    [System.Diagnostics.Conditional("STARWARS_LOG")]
    static void CloseLog()
    {
        if (logWriter != null)
        {
            logWriter.Close();
            logWriter = null;
        }

        if (logStream != null)
        {
            logStream.Close();
            logStream = null;
        }
    }
}
