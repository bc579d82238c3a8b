/*
 * Runs the networked match scene on top of SingleModeGame, both for players and for observers.
 * Start registers handlers on the TCP client once the base scene has loaded, and reports when the
 * map is ready. The server then drives the flow through room-status, start-game and game-over
 * events. The intro animation and the server's start signal can arrive in either order, so they
 * meet through MainSystem.gameStartInfo.isReadyPvPGame: whichever comes second actually starts the
 * game. Game-over JSON is parsed into GameOverData and logged. The reward presentation then runs,
 * and NextLoadLevel or NextLoadLevel_ReMatch tears the scene down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TordeVia;
using Nettention.Proud;
using UnityEngine;

public class Game : SingleModeGame, INetworkLatencySceneImpl
{
	/// <summary>
	/// Per-player result row, filled by JsonMapper from the game-over detail string, so each field
	/// name must match the JSON key the server sends.
	/// </summary>
	[Serializable]
	public class GameOverPlayerData
	{
		public int added_ranking_point;

		public int after_ranking;

		public int win_count;

		public ulong usn;

		public int tier;

		public int clan_no;

		public int faction;

		public double ranking_score;

		public double ranking_score_prev;

		public WWWResponse.RewardDatas reward;

		public string game_key;

		public int mental_point;

		public int ranking_point;

		public DelayedData.FirstPromotionReward first_promotion_reward;

		public int elo;

		public int ranking_type;

		public int error;
	}

	/// <summary>
	/// Root of the game-over JSON; userlist holds one GameOverPlayerData per participant and
	/// win_faction is cast straight to TeamType.
	/// </summary>
	[Serializable]
	public class GameOverData
	{
		public int mode;

		public string msg;

		public GameOverPlayerData[] userlist;

		public int code;

		public int is_started;

		public int roomnumber;

		public int win_faction;

		public int playtime;

		/// <summary>
		/// Linear search by usn, comparing after casting the stored ulong to long; returns the
		/// first match, or null if no row has that usn.
		/// </summary>
		public GameOverPlayerData GetUserData(long _usn)
		{
			for (int i = 0; i < userlist.Length; i++)
			{
				if ((long)userlist[i].usn == _usn)
				{
					return userlist[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Pairs a player's usn with the after_ranking value read from the game-over data.
	/// </summary>
	public class RankingInfo
	{
		public long usn;

		public int ranking;

		public RankingInfo(long _usn, int _ranking)
		{
			usn = _usn;
			ranking = _ranking;
		}
	}

	/// <summary>
	/// -1 until Start runs, then 0, then the last room status the server returned; OnGameOverDetail
	/// checks it for 4.
	/// </summary>
	private int gameStatus = -1;

	/// <summary>
	/// Packed unit-summon entries built by StoreBattleLog and sent with the game key at game over.
	/// </summary>
	private BetterList<int> battleLog = new BetterList<int>();

	/// <summary>
	/// Rematch count received with game over, passed on to the online result report.
	/// </summary>
	private int reMatchCnt = -1;

	/// <summary>
	/// Appended to once per non-null user row in OnGameOverDetail.
	/// </summary>
	private List<RankingInfo> gameOverRankingInfoList = new List<RankingInfo>();

	public GameObject ingameBadLantencyAlarm;

	public GameObject ingamePlayerWaitingMsg;

	/// <summary>
	/// Seconds shown by the waiting-for-players countdown; Start sets it to 15.
	/// </summary>
	private int ingamePlayerWaitingDelay;

	private UILabel ingamePlayerWaitingDelayLabel;

	/// <summary>
	/// Handle of the running countdown, kept so StartGame can stop it; null when none runs.
	/// </summary>
	private SWCoroutine StartWaitPlayerCountDownProc;

	public SWCoroutine LeaderReviveConfirm;

	/// <summary>
	/// Makes DisconnectGame run once; later calls do nothing.
	/// </summary>
	private bool isDisconnecting;

	/// <summary>
	/// Only tracked in 1vs1: set when another player leaves and cleared when a player joins; handed
	/// to the result report.
	/// </summary>
	private bool isDisconnectUser;

	private Observer observer;

	/// <summary>
	/// Set by WaitingIntro so that WaitGameStart knows to hide the loading indicator it showed.
	/// </summary>
	private bool isWaitingIntro;

	private GameOverData gameOverData;

	/// <summary>
	/// This client's own result row, or userlist[0] when the server list lacks this usn.
	/// </summary>
	private GameOverPlayerData gameOverMyData;

	/// <summary>
	/// Once set, StartBattle ignores further rematch requests for this scene.
	/// </summary>
	private bool isLoadNextLevel_ReMatch;

	public Observer GetObserver()
	{
		return observer;
	}

	public GameOverData GetGameOverData()
	{
		return gameOverData;
	}

	public List<RankingInfo> GetRankingInfoList()
	{
		return gameOverRankingInfoList;
	}

	/// <summary>
	/// Hides the card group until play starts and sets the review trigger flag the first time this
	/// runs.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		cardGroupRoot.SetActive(false);
		if (!DraveLioDK.GetBool("GoodReview.IsTriggered", false))
		{
			DraveLioDK.SetBool("GoodReview.IsTriggered", true);
		}
	}

	/// <summary>
	/// Observers first attach their own level. After base.Start, the client's network events are
	/// wired up. The coroutine then waits for isCompletedLoadMap before telling the server
	/// resources are loaded, so the server's room-status and start messages arrive only after the
	/// handlers exist.
	/// </summary>
	protected override IEnumerator Start()
	{
		if (MainSystem.IsObserver)
		{
			yield return StartCoroutine(Observer.LoadLevelAttachToScene());
		}
		// A fresh entry with nothing buffered closes the packet buffer; reconnects keep it open so
		// buffered packets can be replayed.
		if (!MainSystem.reConnectGame && PacketBuffer.PacketCount == 0)
		{
			PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferClose;
		}
		// Prepares the waiting label with the starting count before it is ever shown.
		ingamePlayerWaitingDelay = 15;
		gameStatus = 0;
		Transform waitingTimeTransform = ingamePlayerWaitingMsg.transform.Find("PlayerWaintingText").Find("PlayerWaitingTime");
		ingamePlayerWaitingDelayLabel = waitingTimeTransform.GetComponent<UILabel>();
		UpdatePlayerWaitingTime(ingamePlayerWaitingDelay);
		// Any earlier camera-event lock is released before taking a new one, so only one lock is
		// held; StartGame, DisconnectGame and OnDestroy release it.
		if (disableCameraEventScope != null)
		{
			disableCameraEventScope.Dispose();
			disableCameraEventScope = null;
		}
		disableCameraEventScope = DisableCameraEventScope.Lock();
		// The loading lock is held while the base scene and map load; StartGame also clears
		// LoadingScope outright.
		using (Loading.LoadingScope loadingScope = Loading.LoadingScope.Lock())
		{
			if (MainSystem.IsPvPMode())
			{
				NMLogSender.MatchingPvPSequence(9);
			}
			yield return StartCoroutine(base.Start());
			yield return null;
			TCPClientBase client = MainSystem.GetTCPClient();
			// Each network event is forwarded to a method or handled inline; the lambdas capture
			// this scene and the local client.
			client.onStartGame += delegate(ITCPClient _, float timeScale, string gameKey)
			{
				OnDemoStartGame(_, timeScale, gameKey);
			};
			client.onGameOver += delegate(ITCPClient _, string outcome, List<PktLeaderBattleRecord> records, PktAiLevelInfo info, int matchCnt, string uuid)
			{
				OnGameOverDetail(_, outcome, records, info, matchCnt, uuid);
			};
			client.onGameOverObserver += delegate(ITCPClient _, int faction, List<PktLeaderBattleRecord> records, string uuid)
			{
				OnGameOverObserver(_, faction, records, uuid);
			};
			client.onGamePlayerJoin += delegate(ITCPClient _, PlayerData player, bool re_join)
			{
				string arg = string.Format(StringTable.Get("NETWORK_GAME_IN"), player.nickname);
				ingameInfo.alert.AddMessage(arg);
				if (MainSystem.level.mode == BattleEnum.On_1vs1)
				{
					isDisconnectUser = false;
				}
			};
			// Only other players matter. A leave before game over marks the player as escaped, a
			// teammate's leave is announced, and in 1vs1 the result screen is told if the game has
			// already ended.
			client.onGameRoomExit += delegate(ITCPClient _, long exi_uid)
			{
				if (exi_uid != MainSystem.usn)
				{
					PlayerData playerData = UnitManager.GetPlayerData(exi_uid);
					if (!isGameOver)
					{
						playerData.isEscaped = true;
					}
					if (UnitManager.IsSameTeam(playerData.team))
					{
						string arg = string.Format(StringTable.Get("NETWORK_GAME_OUT"), playerData.nickname);
						ingameInfo.alert.AddMessage(arg);
					}
					if (MainSystem.level.mode == BattleEnum.On_1vs1)
					{
						if (isGameOver)
						{
							ingameResult.OnDisconnectUser(exi_uid);
						}
						isDisconnectUser = true;
					}
				}
			};
			client.onInvalidGameRoom += delegate
			{
				DisconnectGame(StringTable.Get("NETWORK_GAME_RESULT"));
			};
			// The server's intro signal is answered by asking for the room status, whose reply
			// selects the branch below.
			client.onIntroStartFromServer += delegate
			{
				client.SendGameRoomStatus();
			};
			// The status is stored first so later code (OnGameOverDetail) can read it.
			client.onGameRoomStatus += delegate(ITCPClient _, int result)
			{
				gameStatus = result;
				if (MainSystem.IsObserver)
				{
					NMLogSender.ObserverJoinStatus("SendGameRoomStatus", $"res_{gameStatus}");
				}
				switch (result)
				{
				// Status 3 skips the intro and starts waiting for the game directly.
				case 3:
					WaitGameStart();
					break;
				// Status 4 lifts the loading fade and asks for the game-over data unless the
				// result screen is already up.
				case 4:
					Loading.FadeOutTransition(0f, 0.5f, false);
					if (!ingameResult.IsVisible)
					{
						client.SendRequestGameOver();
					}
					break;
				// Any other status: observers poll again through WaitingIntro, and players play
				// the intro animation.
				default:
					if (MainSystem.IsObserver)
					{
						MainSystem.RunSceneCoroutine(WaitingIntro());
					}
					else
					{
						Loading.FadeOutTransition(0f, 0.5f, false);
						StartIntroPlaymaker();
					}
					break;
				}
			};
			client.onMyPing += delegate(ITCPClient _, long uid, double seconds)
			{
				entryUserState.Update_Ping(uid, seconds);
			};
			client.onEmotion += delegate(ITCPClient _, long uid, int type)
			{
				if (MainSystem.usn != uid && (bool)(UnityEngine.Object)emotionController)
				{
					emotionController.OnSelectEmoticonOthers(uid, type);
				}
			};
			client.onReceiveGoodPoint += delegate(ITCPClient _, eErrorCode result, long uidTo)
			{
				if (result != 0)
				{
					ingameResult.SendLike_Fail();
				}
				else
				{
					ingameResult.AddLike(MainSystem.usn, uidTo);
				}
			};
			client.onReceiveGoodPointNotify += delegate(ITCPClient _, long uidFrom, long uidTo)
			{
				ingameResult.AddLike(uidFrom, uidTo);
			};
			client.onReMatchRequest += delegate(ITCPClient _, long usn)
			{
				ingameResult.OnReMatchRequest(usn);
			};
			client.onReMatchResponse += delegate(ITCPClient _, bool isApply, long usn)
			{
				ingameResult.OnReMatchResponse(isApply, usn);
			};
			client.onReMatchServerInfo += delegate(ITCPClient _, PktReMatchInfo pkt)
			{
				ingameResult.onReMatchServerInfo();
				MainSystem.level.SetMode(BattleEnum.On_1vs1);
				MainSystem.user.reMatchInfo = pkt;
				MainSystem.user.isReMatching = true;
				StartBattle(pkt.matchingServerIP, pkt.matchingServerPort);
			};
			// Resource-complete must not be sent before the map finishes loading; this polls once
			// per frame.
			while (!isCompletedLoadMap)
			{
				yield return null;
			}
			client.SendResourceLoadingComplete();
			if (MainSystem.IsPvPMode())
			{
				NMLogSender.MatchingPvPSequence(10);
			}
			MainSystem.level.map.StartBGM();
		}
	}

	/// <summary>
	/// Reconnecting players and observers only acknowledge the intro, and OnDemoStartGame then
	/// handles the start. Normal players mark themselves ready and start at once, using the time
	/// scale and game key already stored in gameStartInfo.
	/// </summary>
	private void WaitGameStart()
	{
		if (isWaitingIntro)
		{
			Loading.ShowLoading(false);
		}
		if (MainSystem.reConnectGame || MainSystem.IsObserver)
		{
			MainSystem.GetTCPClient().SendIntroComplete();
			return;
		}
		MainSystem.GetTCPClient().SendIntroComplete();
		MainSystem.gameStartInfo.isReadyPvPGame = true;
		StartDelayedGame();
	}

	/// <summary>
	/// Observer polling step: shows loading, waits one second and asks for the status again. The
	/// reply re-enters the onGameRoomStatus handler, so this repeats until status 3 or 4 arrives.
	/// </summary>
	private IEnumerator WaitingIntro()
	{
		isWaitingIntro = true;
		Loading.ShowLoading(true);
		yield return new WaitForSeconds(1f);
		MainSystem.GetTCPClient().SendGameRoomStatus();
	}

	/// <summary>
	/// Ends the replay recording if enabled, resets the shared start flags so the next match begins
	/// clean, frees the camera lock and the packet buffer, and after a 1vs1 sets the two camera tip
	/// flags.
	/// </summary>
	protected override void OnDestroy()
	{
		if ((bool)MainSystem.config && MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_End();
		}
		MainSystem.gameStartInfo.isReadyPvPGame = false;
		MainSystem.gameStartInfo.failConnectPvPServer = false;
		if (disableCameraEventScope != null)
		{
			disableCameraEventScope.Dispose();
			disableCameraEventScope = null;
		}
		PacketBuffer.StreamClear();
		PacketBuffer.CloseBuffer();
		if (MainSystem.level.mode == BattleEnum.On_1vs1)
		{
			DraveLioDK.SetBool("Camera.TipFollowCam", true);
			DraveLioDK.SetBool("Camera.TipZoomBtn", true);
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Drops the TCP connection. The player is sent back to title, through an OK popup when a
	/// message is given, unless the game is already over with the packet buffer closed. The packet
	/// buffer is always cleared afterwards.
	/// </summary>
	public void DisconnectGame(string message)
	{
		if (!isDisconnecting)
		{
			isDisconnecting = true;
			if (disableCameraEventScope != null)
			{
				disableCameraEventScope.Dispose();
				disableCameraEventScope = null;
			}
			MainSystem.GetTCPClient().Disconnect();
			// Reduces to: not yet game over, or game over while the buffer is still open (a replay
			// or reconnect in progress).
			if (!isGameOver || (isGameOver && PacketBuffer.Mode != PacketBuffer.PackBufferMode.PacketBufferClose))
			{
				if (!string.IsNullOrEmpty(message))
				{
					DisableCameraEventScope.Clear();
					// Sort order 301 keeps the popup in front; scene coroutines are killed so
					// nothing else runs before the title returns.
					AlertPopup popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, message, false, MainSystem.ReturnToTitle);
					popup.SortOrder = 301;
					MainSystem.KillAllSceneCoroutines();
					DisableCameraEventScope.Clear();
				}
				else
				{
					MainSystem.ReturnToTitle();
				}
			}
			PacketBuffer.StreamClear();
			PacketBuffer.CloseBuffer();
		}
	}

	/// <summary>
	/// Switches the scene from waiting to live play: sets the finish time, time scale, UI, camera
	/// and level start, logs the game start once per game key, and releases the loading and camera
	/// locks.
	/// </summary>
	private void StartGame(float timeScale, string gameKey)
	{
		if (Util.IsNetworkGame() && Util.UseLocalPathFinding())
		{
			GameBridge.DontCombatAllEntity();
		}
		// The finish time is only set when none is known yet, so a reconnect keeps the existing
		// deadline; it is server time plus the stage's game duration.
		if (ingameInfo.FinishUnixTime == 0L && MainSystem.level != null && MainSystem.level.stageConfig != null)
		{
			ingameInfo.SetFinishTime(TimerManager.currServerTime + MainSystem.level.stageConfig.GameTime.GameDurationTime);
		}
		if (MainSystem.IsObserver)
		{
			observer.Init();
		}
		else
		{
			ingameResult.gameObject.SetActive(true);
		}
		ingameResult.SetFinishedEventPlayerMaker(false);
		// TotalWar always uses the stage's play speed, replacing the server's value.
		if (MainSystem.level.mode == BattleEnum.Arcade_TotalWar && MainSystem.level.stageConfig != null)
		{
			timeScale = (float)MainSystem.level.stageConfig.Etc.PlaySpeedRate;
		}
		// A zero scale would freeze the timer weight, so it falls back to 1.
		if (timeScale == 0f)
		{
			Debug.LogError("TimeScale is 0");
			TimerManager.timeScaleWeight = 1f;
		}
		else
		{
			TimerManager.timeScaleWeight = timeScale;
		}
		ShowNormalUI();
		ShowEmotionRoot();
		RepotionBattleInfoBTN();
		MainSystem.level.StartGame();
		ingameInfo.InitForStartGame();
		SetPlayModeCamera();
		StopWaitPlayerCountDown();
		ingamePlayerWaitingMsg.SetActive(false);
		// The last logged game key is saved, so a restart or reconnect into the same game does not
		// log GameStart again.
		string savedGameKey = DraveLioDK.GetString("BATTLLE_GAMEKEY");
		if (gameKey != savedGameKey)
		{
			int hasAi = 0;
			long teammateUsn = 0L;
			int elo = 0;
			int foilId = 0;
			long[] enemyUsns = new long[2];
			int trainingLevel = 0;
			int enemyCount = 0;
			// Own row: only the leader's training level is taken; other rows give the AI flag, the
			// teammate usn and up to two enemy usns.
			for (int i = 0; i < UnitManager.PlayerDatas.Count; i++)
			{
				if (UnitManager.PlayerDatas[i].usn == MainSystem.usn)
				{
					int trainingIndex = 0;
					int count = UnitManager.leaderTrainingContainer.ContainsKey(UnitManager.PlayerDatas[i].cardId) ? UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[i].cardId].Count : 0;
					while (trainingIndex < count)
					{
						int trainingId = (int)UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[i].cardId][trainingIndex].TRAINING_ID;
						// Only ids whose last two digits are below 10 count, and the level is the
						// last digit; e.g. 1203 gives 3 while 1215 is skipped, and the highest
						// level wins.
						if (trainingId % 100 < 10)
						{
							trainingLevel = Math.Max(trainingLevel, trainingId % 10);
						}
						trainingIndex++;
					}
					continue;
				}
				if (UnitManager.PlayerDatas[i].ai)
				{
					hasAi = 1;
				}
				// Enemy slots stop at two, matching the array length, so extra enemies are not
				// logged.
				if (UnitManager.IsSameTeam(UnitManager.PlayerDatas[i].team))
				{
					teammateUsn = UnitManager.PlayerDatas[i].usn;
				}
				else if (enemyCount < enemyUsns.Length)
				{
					enemyUsns[enemyCount++] = UnitManager.PlayerDatas[i].usn;
				}
			}
			MatchUserData? matchUserData = default(MatchUserData?);
			if (MainSystem.GetMatchUserData(MainSystem.usn, out matchUserData))
			{
				elo = matchUserData.Value.elo;
				foilId = matchUserData.Value.foilId;
			}
			// Equipment ids are joined with '-', e.g. [11, 22] gives "11-22"; an empty list
			// becomes "0".
			string equipText = string.Empty;
			if (UnitManager.leaderEquipContainer.ContainsKey(MainSystem.usn))
			{
				int equipIndex = 0;
				int equipCount = UnitManager.leaderEquipContainer[MainSystem.usn].Count;
				while (equipIndex < equipCount)
				{
					equipText += $"{((equipIndex <= 0) ? string.Empty : "-")}{UnitManager.leaderEquipContainer[MainSystem.usn][equipIndex]}";
					equipIndex++;
				}
			}
			if (equipText.Length <= 0)
			{
				equipText = "0";
			}
			// The leader id sent to the log is the teammate usn in 2vs2 and null otherwise.
			long? leaderID = null;
			if (BattleEnumExtension.Is2vs2(MainSystem.level.mode))
			{
				leaderID = teammateUsn;
			}
			NMLogSender.GameStart(hasAi, UnitManager.MyTeam, gameKey, leaderID, enemyUsns, timeScale, elo, trainingLevel, foilId, equipText);
			DraveLioDK.SetString("BATTLLE_GAMEKEY", gameKey);
		}
		// Play has begun, so all loading and camera locks are released, including ones taken
		// elsewhere.
		if (disableCameraEventScope != null)
		{
			disableCameraEventScope.Dispose();
			disableCameraEventScope = null;
		}
		Loading.LoadingScope.Clear();
		DisableCameraEventScope.Clear();
		// The values actually used are stored back, so StartDelayedGame after a pause or reconnect
		// reuses them.
		MainSystem.gameStartInfo._gameKey = gameKey;
		MainSystem.gameStartInfo._timeScale = timeScale;
		MainSystem.gameStartInfo.isReadyPvPGame = false;
		if (MainSystem.IsPvPMode())
		{
			NMLogSender.MatchingPvPSequence(11);
		}
	}

	/// <summary>
	/// Server start signal. Reconnects and observers start at once and request a full entity sync.
	/// A normal player who has not finished the intro only stores the values and returns;
	/// OnPlayIntroProc later starts the game through StartDelayedGame.
	/// </summary>
	private void OnDemoStartGame(ITCPClient _client, float timeScale, string gameKey)
	{
		if (MainSystem.reConnectGame || MainSystem.IsObserver)
		{
			MainSystem.ReconnectedGame = true;
			MainSystem.pvpClient.SendRequestAllEntityList();
		}
		else
		{
			if (!MainSystem.gameStartInfo.isReadyPvPGame)
			{
				MainSystem.gameStartInfo.isReadyPvPGame = true;
				MainSystem.gameStartInfo.KeepStartPvPGame(timeScale, gameKey);
				return;
			}
			// A closed buffer is reopened in processing mode so packets received from now on are
			// applied.
			if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose)
			{
				PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferProcessing;
			}
			if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
			{
				ingameInfo.alert.AddMessage("ARCADE_207_ALERT_01", 10f, NoticePosition.Start);
			}
			else
			{
				ingameInfo.alert.AddMessage("INGAME_MSG_03", 10f, NoticePosition.Start);
			}
		}
		// The start message differs for modes without a leader.
		StartGame(timeScale, gameKey);
		if (autoPlay != null)
		{
			autoPlay.ApplyAutoPlay();
		}
	}

	/// <summary>
	/// Starts with the values saved in gameStartInfo. An open packet buffer first drains one frame
	/// of buffered packets, then a full entity list is requested to resync.
	/// </summary>
	private void StartDelayedGame()
	{
		if (PacketBuffer.Mode != PacketBuffer.PackBufferMode.PacketBufferClose)
		{
			PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferProcessing;
			PacketBuffer.UpdateConsume(TimerManager.deltaTime);
		}
		StartGame(MainSystem.gameStartInfo._timeScale, MainSystem.gameStartInfo._gameKey);
		MainSystem.pvpClient.SendRequestAllEntityList();
		if (MainSystem.IsPvPMode())
		{
			NMLogSender.MatchingPvPSequence(12);
		}
	}

	public void SetObserver(Observer _observer)
	{
		observer = _observer;
	}

	/// <summary>
	/// Leaves the match for the lobby. It disconnects, resets popups, time scale and reconnect
	/// state, fades in, unloads bundles and, for observers, the observer level. The level changes
	/// to Lobby, and the callback clears unit data and, in arcade modes, reopens the arcade screen.
	/// </summary>
	public override IEnumerator NextLoadLevel()
	{
		BackButtonScope.Use = false;
		using (DisableCameraEventScope disableCameraEventScope = DisableCameraEventScope.Lock())
		{
			// Disconnect is skipped when the client is already disconnected.
			if (MainSystem.GetTCPClient().state != TCPClientConnectState.Disconnected)
			{
				MainSystem.GetTCPClient().Disconnect();
			}
			MainSystem.ui.main.Popup.ClearPopup();
			TimerManager.timeScaleWeight = 1f;
			MainSystem.reconnect = null;
			MainSystem.isCurrentProcessReconnect = false;
			MainSystem.ui.main.Popup.SetSortingFrontLayer(false);
			// Bundles and the level are unloaded only after the screen is fully faded in.
			yield return Loading.FadeInTransition(0f, 0.5f, true);
			BundleManager.UnloadBundle(false);
			if (GameLevel.IsArcadeMode(MainSystem.level.mode))
			{
				MainSystem.user.arcade.ClearData();
			}
			if (MainSystem.IsObserver)
			{
				yield return MainSystem.RunSystemCoroutine(Observer.UnloadLevel());
				MainSystem.observerInfo.Clear();
			}
			yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, delegate
			{
				BackButtonScope.Use = false;
				UnitManager.PlayerDatas.Clear();
				UnitManager.entityMaskList.Clear();
				UnitManager.isInitializedCardInventory.Clear();
				MainSystem.level.Unload();
				if (GameLevel.IsArcadeMode(MainSystem.level.mode))
				{
					Lobby lobby = MainSystem.ui.Get<Lobby>();
					lobby.DonotUnlockEsc = true;
					MainSystem.RunSystemCoroutine(lobby.LoadArcadeMode(false, (Arcade.ModeType)MainSystem.level.mode, delegate
					{
						if (Loading.IsVisibleCachedGameObject)
						{
							Loading.FadeOutTransition(0f, 0.5f, false);
						}
					}));
				}
			}));
		}
	}

	/// <summary>
	/// Handles the server's game-over detail. It parses the JSON, records rankings and the winner,
	/// updates player data and score, and stores rewards as delayed data. It then logs the end of
	/// the game and the battle log. Finally it starts the presentation or shows a popup that
	/// returns to the lobby.
	/// </summary>
	private void OnGameOverDetail(ITCPClient _client, string detail, List<PktLeaderBattleRecord> leaderBattleRecords, PktAiLevelInfo aiLevelInfo, int _reMatchCnt, string uuid)
	{
		gameOverData = JsonMapper.ToObject<GameOverData>(detail);
		gameOverMyData = gameOverData.GetUserData(MainSystem.usn);
		TeamPlay.OnGameOver(gameOverData, gameOverMyData);
		// TeamPlay sees the row before the fallback; the rest of this method then uses userlist[0]
		// when this usn is absent.
		if (gameOverMyData == null)
		{
			Debug.LogWarning("OnGameOverDetail - not found my data", null, LogFilter.SYSTEM);
			gameOverMyData = gameOverData.userlist[0];
		}
		for (int i = 0; i < gameOverData.userlist.Length; i++)
		{
			GameOverPlayerData gameOverPlayerData = gameOverData.userlist[i];
			if (gameOverPlayerData != null)
			{
				gameOverRankingInfoList.Add(new RankingInfo((long)gameOverPlayerData.usn, gameOverPlayerData.after_ranking));
			}
		}
		reMatchCnt = _reMatchCnt;
		// win_faction is cast directly to the team enum; a negative value is handled below.
		WinnerTeam = (TeamType)gameOverData.win_faction;
		GameOverDetailImpl();
		UpdatePlayerData(leaderBattleRecords);
		UpdateGameScoreData(leaderBattleRecords);
		MainSystem.ChangeUserDeckData(aiLevelInfo.usn, aiLevelInfo.deckinfo);
		MainSystem.reconnect = null;
		MainSystem.isCurrentProcessReconnect = false;
		// When the server sends no reward, one is built from the current balances, so later
		// balance updates leave gold, cash and coins unchanged.
		if (gameOverMyData.reward == null)
		{
			gameOverMyData.reward = new WWWResponse.RewardDatas
			{
				reward_item = 
				{
					balance_gold = (int)MainSystem.user.Gold,
					balance_cash = (int)MainSystem.user.Cash,
					balance_coin = MainSystem.user.GameEvent.Token.CurrentEvent.BalanceCoin
				}
			};
		}
		WWWResponse.RewardItem reward_item = gameOverMyData.reward.reward_item;
		List<DelayedData.BattleRewardData.CardInfo> list = new List<DelayedData.BattleRewardData.CardInfo>();
		// Each card row becomes an id and count; one struct is reused because it is copied into
		// the list on Add.
		if (reward_item.card_list != null)
		{
			DelayedData.BattleRewardData.CardInfo item = default(DelayedData.BattleRewardData.CardInfo);
			for (int j = 0; j < reward_item.card_list.Length; j++)
			{
				item.Id = reward_item.card_list[j].card_id;
				item.Count = reward_item.card_list[j].added_cnt;
				list.Add(item);
			}
		}
		MainSystem.user.Delayed.BattleReward.SetReward(reward_item.added_gold, reward_item.added_cash, reward_item.added_coin, reward_item.added_coin_id, list, MainSystem.level.mode);
		SendFenretoLog(gameOverMyData, leaderBattleRecords, uuid, gameOverData.playtime);
		NMLogSender.BattleLog(battleLog.ToArray(), gameOverMyData.game_key);
		if (gameOverMyData.first_promotion_reward.pack_id != 0)
		{
			MainSystem.user.Delayed.First_promotion_reward = gameOverMyData.first_promotion_reward;
			// The unlock slot uses the tier divided by 100. The same division is used for the
			// gacha lookup in SendFenretoLog.
			MainSystem.user.Delayed.UnlockCardTabSlot = ShopData.GetUnlockSlot(gameOverMyData.tier / 100);
		}
		// This error ends the method after a popup whose OK goes back to the lobby, so no
		// presentation runs.
		if (gameOverMyData.error == 1028)
		{
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CONTENT_CLOSE_MSG_2", false, delegate
			{
				MainSystem.ui.main.Popup.ClearPopup();
				MainSystem.RunSystemCoroutine(NextLoadLevel());
			});
			return;
		}
		// A negative winning faction shows an error popup, but there is no return, so the
		// presentation below still starts.
		if (gameOverData.win_faction < 0)
		{
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "RESULT_MSG_ERROR_HACK", false, delegate
			{
				MainSystem.RunSystemCoroutine(NextLoadLevel());
			});
		}
		// A reconnected game with an empty tower-destroy state uses the reconnect presentation.
		if (MainSystem.ReconnectedGame && IsEmptyTowerDestroy())
		{
			SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_Start_Reconnect());
		}
		else
		{
			SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_Start());
		}
		// If the room was already over when this client entered (status 4), the camera lock is
		// released here.
		if (gameStatus == 4 && disableCameraEventScope != null)
		{
			disableCameraEventScope.Dispose();
			disableCameraEventScope = null;
		}
		if (MainSystem.level.mode == BattleEnum.On_1vs1)
		{
			MainSystem.user.MenuGuide.EnablePveSuggest();
		}
		if (MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_End();
		}
	}

	/// <summary>
	/// Observer game over: there are no personal rewards, so it only disconnects, sets the winner,
	/// hides observer objects, updates scores and starts the presentation.
	/// </summary>
	private void OnGameOverObserver(ITCPClient _client, int winfaction, List<PktLeaderBattleRecord> leaderBattleRecords, string uuid)
	{
		MainSystem.GetTCPClient().Disconnect();
		WinnerTeam = (TeamType)winfaction;
		GameOverDetailImpl();
		observer.GameOverInActiveObject();
		UpdatePlayerData(leaderBattleRecords);
		UpdateGameScoreData(leaderBattleRecords);
		NMLogSender.ObserverEnd(uuid);
		SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_Start());
	}

	/// <summary>
	/// Shows the intro FSM and sends it an event picked by mode and, for team modes, by faction.
	/// OnPlayIntroProc then waits for the FSM to finish.
	/// </summary>
	private void StartIntroPlaymaker()
	{
		introFSM.gameObject.SetActive(true);
		string text = string.Empty;
		switch (MainSystem.level.mode)
		{
		case BattleEnum.Arcade_1vs1:
		case BattleEnum.Off_Tutorial:
		case BattleEnum.Off_Training:
		case BattleEnum.Clan_Friendly_1vs1:
			text = "1VS1";
			break;
		case BattleEnum.On_1vs1:
		case BattleEnum.Arcade_Draft:
		case BattleEnum.Arcade_EnergyBoost:
		case BattleEnum.Arcade_TotalWar:
			text = ((UnitManager.MyFaction != TeamType.Light) ? "Red_1VS1" : "Blue_1VS1");
			break;
		case BattleEnum.On_2vs2:
		case BattleEnum.Arcade_2vs2:
		case BattleEnum.Clan_Friendly_2vs2:
		case BattleEnum.Clan_Other_2vs2:
			text = ((UnitManager.MyFaction != TeamType.Light) ? "Red_nVSn" : "Blue_nVSn");
			break;
		default:
			text = "1VS1";
			break;
		}
		if (!string.IsNullOrEmpty(text))
		{
			introFSM.SendEvent(text);
		}
		SWCoroutineManager.StartSWCoroutine(this, OnPlayIntroProc());
	}

	/// <summary>
	/// After the delay the waiting message and countdown appear only if the map is still not
	/// running, which means the game has not started yet.
	/// </summary>
	private IEnumerator OnWaitingMessageDelay(float sec)
	{
		yield return SWCoroutineManager.WaitSWCoroutine(this, sec);
		if (!MainSystem.level.map.IsRunning)
		{
			ingamePlayerWaitingMsg.SetActive(true);
			StartWaitPlayerCountDownProc = SWCoroutineManager.StartSWCoroutine(this, StartWaitPlayerCountDown());
		}
	}

	/// <summary>
	/// Waits for the intro to finish. If the server start already arrived (flag set by
	/// OnDemoStartGame), the game starts now; otherwise the flag is set so the coming start signal
	/// runs StartGame, and the intro completion is sent.
	/// </summary>
	private IEnumerator OnPlayIntroProc()
	{
		while (!introFSM.Fsm.Finished)
		{
			yield return null;
		}
		introFSM.gameObject.SetActive(false);
		if (MainSystem.gameStartInfo.isReadyPvPGame)
		{
			StartDelayedGame();
			yield break;
		}
		MainSystem.gameStartInfo.isReadyPvPGame = true;
		MainSystem.GetTCPClient().SendIntroComplete();
		SWCoroutineManager.StartSWCoroutine(this, OnWaitingMessageDelay(1f));
	}

	/// <summary>
	/// Ignored after game over. A pause keeps packets by opening a closed buffer and stops latency
	/// monitoring. A resume is handled as a reconnect: it stops local navigation, requests all
	/// entities, cancels skill and card selection, and refreshes the gauges and UI.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (!isGameOver)
		{
			if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose)
			{
				PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferOpen;
			}
			// Pending revive confirmations are dropped on both pause and resume.
			UnitManager.UnRegisterReviveConfirmCoroutine();
			if (!pause)
			{
				MainSystem.ReconnectedGame = true;
				if (MainSystem.ReconnectedGame && Util.IsNetworkGame())
				{
					GameBridge.StopNavigation();
					GameBridge.FinishWorld(0);
					MainSystem.BlockLocalPathFinding = true;
				}
				NetworkLatencyMonitor.Init();
				MainSystem.pvpClient.SendRequestAllEntityList();
				GetSkillControlSystem(UnitManager.playerEntityID).CancelSkill();
				GetSelectCardSystem(UnitManager.playerEntityID).ForceDeselectSlot();
				UnitManager.ResetFollowExhibit();
				GetRegenGauageSystem(UnitManager.playerEntityID).HideUseCost();
				ingameInfo.SetForceSuddenDeath();
				EnergyBoostIcon energyBoostIcon = GetEnergyBoostIcon(UnitManager.playerEntityID);
				if ((bool)energyBoostIcon)
				{
					energyBoostIcon.UpdateUI();
				}
				arcadeInfoState.UpdateUI();
			}
			else
			{
				NetworkLatencyMonitor.Stop();
				CardUnit.ClearReservedSummon();
			}
		}
	}

	/// <summary>
	/// Order matters: the observer handles the button first; then the result screen closes with OK,
	/// or shows the tier panel when the tier changed. Returns false so the base handling runs
	/// otherwise.
	/// </summary>
	protected override bool OnBackButton()
	{
		if (MainSystem.IsObserver && observer != null)
		{
			observer.OnBackButton();
			return true;
		}
		if (ingameResult.IsVisible && !ingameResult.isTierChanged)
		{
			BackButtonScope.Use = false;
			ingameResult.OnOk();
			return true;
		}
		if (ingameResult.IsVisible && ingameResult.isTierChanged)
		{
			ingameResult.OnClickTierPanel();
			BackButtonScope.Use = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// In observer mode a drag stops following the hero before the base drag begins.
	/// </summary>
	public override void OnDragStart()
	{
		if (MainSystem.IsObserver && observer != null && followCamera.IsFollowing)
		{
			observer.ChangePlayerHero(null);
			observer.UseFollowCamera = false;
		}
		base.OnDragStart();
	}

	/// <summary>
	/// Builds the client-side lost-connection error text, disconnects through DisconnectGame and
	/// stops recording.
	/// </summary>
	public void LostConnection()
	{
		int errorCode = NetworkError.LostConnection.GetErrorCode(ErrorGroup.Client);
		string message = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), errorCode);
		DisconnectGame(message);
		GameBridge.StopRecording(true);
	}

	/// <summary>
	/// Alarm 0 hides and 1 shows the bad-latency icon; other values leave it as it is. The latency
	/// sprite is always updated from low.
	/// </summary>
	public void UpdateLatencyUI(int alarm, int low)
	{
		switch (alarm)
		{
		case 0:
			ingameBadLantencyAlarm.SetActive(false);
			break;
		case 1:
			ingameBadLantencyAlarm.SetActive(true);
			break;
		}
		ingameInfo.SetLatencySprite(low);
	}

	/// <summary>
	/// Stores the send time in startLogicPing and sends an update request with type 53 carrying the
	/// player's entity id; skipped for observers or before an entity exists.
	/// </summary>
	private void LatencyLog()
	{
		if (UnitManager.playerEntityID != -1 && !MainSystem.IsObserver)
		{
			UnitManager.startLogicPing = Time.realtimeSinceStartup;
			ByteArray byteArray = new ByteArray();
			byteArray.AddRange(BitConverter.GetBytes(UnitManager.playerEntityID));
			MainSystem.pvpClient.SendRequestUpdateEntity(UnitManager.playerEntityID, 53, byteArray);
		}
	}

	/// <summary>
	/// The label may not be found, so a null label is skipped.
	/// </summary>
	private void UpdatePlayerWaitingTime(int count)
	{
		if (ingamePlayerWaitingDelayLabel != null)
		{
			ingamePlayerWaitingDelayLabel.text = string.Format(StringTable.Get("INGAME_MSG_WAIT_TIME"), count);
		}
	}

	/// <summary>
	/// Counts down from ingamePlayerWaitingDelay once per second. The loop runs until the current
	/// time passes the finish time, so with 15 it shows 15, 14, and so on, then clears its own
	/// handle.
	/// </summary>
	private IEnumerator StartWaitPlayerCountDown()
	{
		float time = Time.time;
		float finishTime = time + (float)ingamePlayerWaitingDelay;
		int wait = ingamePlayerWaitingDelay;
		while (finishTime >= time)
		{
			UpdatePlayerWaitingTime(wait);
			yield return SWCoroutineManager.WaitSWCoroutine(this, 1f);
			time = Time.time;
			wait--;
		}
		StartWaitPlayerCountDownProc = null;
	}

	/// <summary>
	/// Safe to call when no countdown runs; the handle is cleared so a later call does nothing.
	/// </summary>
	private void StopWaitPlayerCountDown()
	{
		if (StartWaitPlayerCountDownProc != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, StartWaitPlayerCountDownProc);
			StartWaitPlayerCountDownProc = null;
		}
	}

	/// <summary>
	/// Only acts when the emotion root exists: closes and disables emotions and tells the result
	/// screen about the timeout.
	/// </summary>
	public void OnDisconnectServerByTimeOut()
	{
		if (!(EmotionRoot == null))
		{
			if ((bool)emotionController)
			{
				emotionController.CloseEmotion();
				emotionController.SetDisableButton();
			}
			ingameResult.OnDisconnectServerByTimeOut();
		}
	}

	/// <summary>
	/// Records summons that are not target structures or healing, battle-point or speed pickups;
	/// the card property is looked up by unitid / 100, e.g. 12345 gives card 123.
	/// </summary>
	public void StoreBattleLog(int unitid)
	{
		CardProperty cardProperty = GameBridge.GetCardProperty(unitid / 100);
		if (!((GameEntityMajorType)cardProperty.TYPE.Value).IsTargetStructure() && (MinimapIcon)cardProperty.MINIMAP_TYPE.Value != MinimapIcon.Healing && (MinimapIcon)cardProperty.MINIMAP_TYPE.Value != MinimapIcon.BattlePoint && (MinimapIcon)cardProperty.MINIMAP_TYPE.Value != MinimapIcon.Speed)
		{
			int elapsed = (int)ingameInfo.GetElapsedTime();
			// Packs the regen gauge (4 bits, bits 28-31), elapsed seconds (8 bits, bits 20-27) and
			// unitid (20 bits). Gauge 5, 30 s and unit 12345 give 0x51E03039; elapsed times above
			// 255 wrap, and a gauge of 8 or more sets the sign bit.
			int entry = (((GetRegenGauageSystem(UnitManager.playerEntityID).Value & 0xF) << 28) | ((elapsed & 0xFF) << 20) | (unitid & 0xFFFFF));
			battleLog.Add(entry);
		}
	}

	/// <summary>
	/// Observers get the observer result popup after openResultDelayedTime. Players start the
	/// online report and apply the reward balances, then hide loading and the intro, and wait for
	/// the result popup.
	/// </summary>
	protected override IEnumerator FinishPresent()
	{
		if (MainSystem.IsObserver)
		{
			BackButtonScope.Use = false;
			Loading.ShowFade(false);
			Loading.ShowLoading(false);
			if (introFSM != null)
				introFSM.gameObject.SetActive(false);
			observer.cardGroupRoot.SetActive(false);
			yield return new WaitForSeconds(openResultDelayedTime);
			observer.resultPopup.OpenPopup();
			AudioManager.PlayBGM(preset.resultWinBgm, false);
			yield break;
		}
		// The report receives the added gold before the balances are overwritten below.
		SWCoroutineManager.StartSWCoroutine(this, ingameResult.OnlineGameReport(this, gameOverMyData.reward.reward_item.added_gold, reMatchCnt, isDisconnectUser));
		MainSystem.user.Gold = gameOverMyData.reward.reward_item.balance_gold;
		MainSystem.user.Cash = gameOverMyData.reward.reward_item.balance_cash;
		// The event coin is only updated when coins were added.
		if (gameOverMyData.reward.reward_item.added_coin > 0)
		{
			MainSystem.user.SetEventCoin(gameOverMyData.reward.reward_item.added_coin_id, gameOverMyData.reward.reward_item.balance_coin);
		}
		Loading.ShowFade(false);
		Loading.ShowLoading(false);
		if (introFSM != null)
			introFSM.gameObject.SetActive(false);
		ingameResult.SetFinishedEventPlayerMaker(true);
		yield return MainSystem.RunSceneCoroutine(OpenResultPopUp());
		yield return null;
	}

	/// <summary>
	/// Collects the end-of-game log values from every player row plus the server result, then sends
	/// them in one GameEnd call. Own leader deaths and enemy leader kills are summed over this
	/// player and the teammate.
	/// </summary>
	public void SendFenretoLog(GameOverPlayerData gameoverPlayerData, List<PktLeaderBattleRecord> leaderBattleRecords, string uuid, int playTime)
	{
		int hasAi = 0;
		long teammateUsn = 0L;
		int teammateRankingPoint = 0;
		int myFoilId = 0;
		long[] enemyUsns = new long[2];
		int[] enemyRankingPoints = new int[2];
		int[] enemyLeaderIds = new int[2];
		int[] enemyLeaderLevels = new int[2];
		int[] enemyFoilIds = new int[2];
		int myLeaderDieCount = 0;
		int teammateLeaderDieCount = 0;
		int enemyLeaderKillCount = 0;
		int myTrainingLevel = 0;
		int?[] enemyTrainingLevels = new int?[2];
		int playerIndex = 0;
		int enemyIndex = 0;
		while (playerIndex < UnitManager.PlayerDatas.Count)
		{
			if (UnitManager.PlayerDatas[playerIndex].usn == MainSystem.usn)
			{
				// The lambda captures playerIndex, which is read at once by Find, so it matches
				// the current row.
				PktLeaderBattleRecord myRecord = leaderBattleRecords.Find((PktLeaderBattleRecord item) => item.Usn == UnitManager.PlayerDatas[playerIndex].usn);
				if (myRecord != null)
				{
					myLeaderDieCount += myRecord.LeaderDieCount;
					enemyLeaderKillCount += myRecord.EnemyLeaderKillCount;
				}
				int trainingIndex = 0;
				int count = (UnitManager.leaderTrainingContainer.ContainsKey(UnitManager.PlayerDatas[playerIndex].cardId) ? UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[playerIndex].cardId].Count : 0);
				while (trainingIndex < count)
				{
					int trainingId = (int)UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[playerIndex].cardId][trainingIndex].TRAINING_ID;
					if (trainingId % 100 < 10)
					{
						myTrainingLevel = Math.Max(myTrainingLevel, trainingId % 10);
					}
					trainingIndex++;
				}
				MatchUserData? myMatchData = default(MatchUserData?);
				if (MainSystem.GetMatchUserData(UnitManager.PlayerDatas[playerIndex].usn, out myMatchData))
				{
					myFoilId = myMatchData.Value.foilId;
				}
			}
			else
			{
				if (UnitManager.PlayerDatas[playerIndex].ai)
				{
					hasAi = 1;
				}
				if (UnitManager.IsSameTeam(UnitManager.PlayerDatas[playerIndex].team))
				{
					teammateUsn = UnitManager.PlayerDatas[playerIndex].usn;
					teammateRankingPoint = gameoverPlayerData.ranking_point;
					PktLeaderBattleRecord teammateRecord = leaderBattleRecords.Find((PktLeaderBattleRecord item) => item.Usn == UnitManager.PlayerDatas[playerIndex].usn);
					if (teammateRecord != null)
					{
						teammateLeaderDieCount += teammateRecord.LeaderDieCount;
						enemyLeaderKillCount += teammateRecord.EnemyLeaderKillCount;
					}
				}
				else
				{
					// Enemies fill slots in row order; each enemy's ranking points come from its
					// game-over row if present.
					enemyUsns[enemyIndex] = UnitManager.PlayerDatas[playerIndex].usn;
					GameOverPlayerData userData = gameOverData.GetUserData(enemyUsns[enemyIndex]);
					if (userData != null)
					{
						enemyRankingPoints[enemyIndex] = userData.ranking_point;
					}
					// Modes without a leader log zero leader, level, training and foil for
					// enemies.
					if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
					{
						enemyLeaderIds[enemyIndex] = 0;
						enemyLeaderLevels[enemyIndex] = 0;
						enemyFoilIds[enemyIndex] = 0;
						enemyTrainingLevels[enemyIndex] = 0;
					}
					else
					{
						enemyLeaderIds[enemyIndex] = UnitManager.PlayerDatas[playerIndex].cardId;
						enemyLeaderLevels[enemyIndex] = UnitManager.PlayerDatas[playerIndex].level;
						enemyTrainingLevels[enemyIndex] = 0;
						int trainingIndex = 0;
						int count2 = (UnitManager.leaderTrainingContainer.ContainsKey(UnitManager.PlayerDatas[playerIndex].cardId) ? UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[playerIndex].cardId].Count : 0);
						while (trainingIndex < count2)
						{
							int trainingId = (int)UnitManager.leaderTrainingContainer[UnitManager.PlayerDatas[playerIndex].cardId][trainingIndex].TRAINING_ID;
							if (trainingId % 100 < 10)
							{
								enemyTrainingLevels[enemyIndex] = Math.Max(enemyTrainingLevels[enemyIndex].Value, trainingId % 10);
							}
							trainingIndex++;
						}
						enemyFoilIds[enemyIndex] = 0;
						MatchUserData? enemyMatchData = default(MatchUserData?);
						if (MainSystem.GetMatchUserData(UnitManager.PlayerDatas[playerIndex].usn, out enemyMatchData))
						{
							enemyFoilIds[enemyIndex] = enemyMatchData.Value.foilId;
						}
					}
					enemyIndex++;
				}
			}
			playerIndex++;
		}
		// The faction this player played in takes the new ranking points; the other keeps the
		// current value.
		int darkRankingPoint = MainSystem.user.DarkRankingPoint;
		int lightRankingPoint = MainSystem.user.LightRankingPoint;
		if (UnitManager.MyTeam == TeamType.Light)
		{
			lightRankingPoint = gameoverPlayerData.ranking_point;
		}
		else
		{
			darkRankingPoint = gameoverPlayerData.ranking_point;
		}
		// An absent second enemy leaves only the first level; e.g. 3 and 2 give "3-2", and with no
		// enemy the text is empty.
		string enemyTrainingText = enemyTrainingLevels[0].ToString();
		if (enemyTrainingLevels[1].HasValue)
		{
			enemyTrainingText += $"-{enemyTrainingLevels[1]}";
		}
		string equipText = string.Empty;
		if (UnitManager.leaderEquipContainer.ContainsKey(MainSystem.usn))
		{
			int equipIndex = 0;
			int equipCount = UnitManager.leaderEquipContainer[MainSystem.usn].Count;
			while (equipIndex < equipCount)
			{
				equipText += $"{((equipIndex <= 0) ? string.Empty : "-")}{UnitManager.leaderEquipContainer[MainSystem.usn][equipIndex].ToString()}";
				equipIndex++;
			}
		}
		if (equipText.Length <= 0)
		{
			equipText = "0";
		}
		// Reward points are logged only for a win in a ranking mode, and only when the victory
		// gacha step exists and has item type 7.
		int rewardPoint = 0;
		if (BattleEnumExtension.IsValidRankingPointMode(MainSystem.level.mode) && WinnerTeam == UnitManager.MyTeam)
		{
			UserRewardData.VictoryReward victoryReward = MainSystem.user.RewardData.victoryReward;
			List<RewardData.BattleGacha> rewardBattleGacha = GameBridge.GetRewardBattleGacha(victoryReward.groupId, MainSystem.user.CurrentFactionId, MainSystem.user.GetTier(MainSystem.user.CurrentFactionId) / 100);
			if (rewardBattleGacha.Count > victoryReward.step && (int)rewardBattleGacha[victoryReward.step].ITEM_TYPE == 7)
			{
				rewardPoint = (int)rewardBattleGacha[victoryReward.step].ITEM_VALUE;
			}
		}
		int? addEnemyScore = (BattleEnumExtension.Is2vs2(MainSystem.level.mode) ? new int?(teammateRankingPoint) : ((int?)null));
		int towerScore = ((UnitManager.MyTeam != TeamType.Light) ? ingameInfo.mTowerScore_DarkSide : ingameInfo.mTowerScore_LightSide);
		// Error 1028 gives 'S'; a negative winner gives 'G'; otherwise 'W' for our team, 'D' for
		// Neutral and 'L' for any other team.
		char myOutcome = ((gameoverPlayerData.error != 1028) ? (((int)WinnerTeam >= 0) ? ((WinnerTeam != UnitManager.MyTeam) ? ((WinnerTeam != TeamType.Neutral) ? 'L' : 'D') : 'W') : 'G') : 'S');
		long? myLeaderID = (BattleEnumExtension.Is2vs2(MainSystem.level.mode) ? new long?(teammateUsn) : ((long?)null));
		int zoomMode = (int)FollowCamera.Active.ZoomMode;
		// The follow flag is inverted: 0 when following a target, 1 otherwise.
		int followTarget = FollowCamera.Active.IsFollowTarget() ? 0 : 1;
		NMLogSender.GameEnd(hasAi, addEnemyScore, enemyRankingPoints, enemyLeaderIds, enemyLeaderLevels, myFoilId, enemyFoilIds, playTime, towerScore, myOutcome, rewardPoint, MainSystem.user.Gold, gameoverPlayerData.reward.reward_item.balance_gold, MainSystem.user.Cash, gameoverPlayerData.reward.reward_item.balance_cash, MainSystem.user.DarkRankingPoint, darkRankingPoint, MainSystem.user.LightRankingPoint, lightRankingPoint, myLeaderDieCount, teammateLeaderDieCount, enemyLeaderKillCount, UnitManager.MyTeam, gameoverPlayerData.game_key, myLeaderID, enemyUsns, zoomMode, followTarget, gameoverPlayerData.ranking_type, Convert.ToInt32(gameoverPlayerData.ranking_score), Convert.ToInt32(gameoverPlayerData.ranking_score_prev), uuid, gameoverPlayerData.reward.reward_item.card_list, myTrainingLevel, enemyTrainingText, equipText, null, null, false, gameOverMyData);
	}

	/// <summary>
	/// Rematch entry point from the server info; runs only once per scene and only in 1vs1.
	/// </summary>
	public void StartBattle(string _ip, int _port)
	{
		if (!isLoadNextLevel_ReMatch && MainSystem.level.mode == BattleEnum.On_1vs1)
		{
			MainSystem.RunSystemCoroutine(NextLoadLevel_ReMatch(_ip, _port));
		}
	}

	/// <summary>
	/// Moves to a rematch. It drops the game connection and connects the matching client to the
	/// given server. On connect it changes to the Match scene, and on a failed connect or leave it
	/// shows a popup or returns to the lobby. It polls each frame until the client is invalid or
	/// reaches a final state, then waits for the level change.
	/// </summary>
	public IEnumerator NextLoadLevel_ReMatch(string ip, int port)
	{
		BackButtonScope.Use = false;
		isLoadNextLevel_ReMatch = true;
		using (DisableCameraEventScope cameraScope = DisableCameraEventScope.Lock())
		{
			MainSystem.GetTCPClient().Disconnect();
			MainSystem.ui.main.Popup.ClearPopup();
			MatchingClient client = MainSystem.matchClient;
			SWCoroutine _loadlevel_coroutine = null;
			client.Init();
			// Connected leads to the Match scene; any other state here disconnects, releases the
			// camera lock and shows the failure popup.
			client.onConnect += delegate(ITCPClient _)
			{
				if (client.state == TCPClientConnectState.Connected)
				{
					_loadlevel_coroutine = MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));
				}
				else
				{
					client.Disconnect();
					DisableCameraEventScope.Release();
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MATCH_MSG_FAIL", true);
				}
			};
			// A clan-matching cancel goes back to the lobby with a notice, releasing the lock only
			// if this client sent the cancel; other leaves go to LeftServer. The client is
			// disconnected in every case.
			client.onLeaveServer += delegate(ITCPClient _, ErrorInfo error)
			{
				if (client.state == TCPClientConnectState.LeftServer)
				{
					if (client.CloseReason == eErrorCode.ErrorCode_GameRoom_ClanMatchingCancel)
					{
						if (client.isSendCancelMatch)
						{
							DisableCameraEventScope.Release();
						}
						MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby));
						MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("REMATCH_LEAVE"), true);
					}
					else
					{
						LeftServer(client);
					}
				}
				client.Disconnect();
			};
			client.Connect(ip, port);
			bool isContinue = true;
			while (isContinue)
			{
				yield return null;
				if (!client.IsValid)
				{
					isContinue = false;
					continue;
				}
				// These states end the wait, including Login after a successful connect; other
				// states keep polling.
				switch (client.state)
				{
				case TCPClientConnectState.FailGetServerList:
				case TCPClientConnectState.NoServerList:
				case TCPClientConnectState.LeftServer:
				case TCPClientConnectState.DontConnect:
				case TCPClientConnectState.DontLogin:
				case TCPClientConnectState.Login:
					isContinue = false;
					break;
				}
			}
			yield return null;
			// Null when the connection never succeeded, so nothing more is waited on.
			if (_loadlevel_coroutine != null)
			{
				yield return _loadlevel_coroutine;
			}
		}
	}

	/// <summary>
	/// This and the getters below route to the observer's systems while observing, since an
	/// observer has its own UI systems, and to the base otherwise.
	/// </summary>
	public override SelectCardSystem GetSelectCardSystem(int entityID)
	{
		if (MainSystem.IsObserver && observer != null)
		{
			return observer.GetSelectCardSystem(entityID);
		}
		return base.GetSelectCardSystem(entityID);
	}

	/// <summary>
	/// Same observer routing for the regen gauge.
	/// </summary>
	public override RegenGauageSystem GetRegenGauageSystem(int entityID)
	{
		if (MainSystem.IsObserver && observer != null)
		{
			return observer.GetRegenGauageSystem(entityID);
		}
		return base.GetRegenGauageSystem(entityID);
	}

	/// <summary>
	/// Same observer routing for leadership.
	/// </summary>
	public override LeadershipSystem GetLeadershipSystem(int entityID)
	{
		if (MainSystem.IsObserver && observer != null)
		{
			return observer.GetLeadershipSystem(entityID);
		}
		return base.GetLeadershipSystem(entityID);
	}

	/// <summary>
	/// Same observer routing for skill control.
	/// </summary>
	public override SkillControlSystem GetSkillControlSystem(int entityID)
	{
		if (MainSystem.IsObserver && observer != null)
		{
			return observer.GetSkillControlSystem(entityID);
		}
		return base.GetSkillControlSystem(entityID);
	}

	/// <summary>
	/// Same observer routing for the energy boost icon.
	/// </summary>
	public override EnergyBoostIcon GetEnergyBoostIcon(int entityID)
	{
		if (MainSystem.IsObserver && observer != null)
		{
			return observer.GetEnergyBoostIcon(entityID);
		}
		return base.GetEnergyBoostIcon(entityID);
	}
}
