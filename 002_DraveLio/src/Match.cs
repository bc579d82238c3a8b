/*
 * Runs the matchmaking scene. On start it takes one of three paths: a replay intro (after AR
 * detection when that is enabled), a versus view for observers, or a connection to the matching
 * server that waits for an opponent. Events from the matching client move the scene through
 * MatchMode states. The PvP address stored when a match is found is what ConnectGame later dials.
 * A load-level event from the PvP client then runs NextLoadLevel. PrevLoadLevel is the common way
 * back to the lobby or arcade mode. Start holds a loading lock until the connection-timeout
 * coroutine handle is cleared by the matching-client callbacks.
 */
using DG.Tweening;
using TordeVia;
using Nettention.Proud;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Match : SceneUIRoot, INetworkLatencySceneImpl
{
	[SerializeField]
	private GameObject connectMatingServer;

	[SerializeField]
	private GameObject waitMatching;

	[SerializeField]
	private GameObject versusObject;

	[SerializeField]
	private Texture2D backgroundTexture;

	[SerializeField]
	private UILabel pingLabel;

	[SerializeField]
	private AudioClip sfxFoundGame;

	/// <summary>
	/// Result of the last cancel request. It is 0 while no answer has arrived, 1 when the server
	/// accepted and -1 when it refused. PrevLoadLevel spins while it is 0.
	/// </summary>
	private int matchingCancelFalg;

	/// <summary>
	/// Scene-change coroutine started by an accepted cancel or a failed AR detection. After a
	/// cancel is accepted, PrevLoadLevel yields on it and then clears it.
	/// </summary>
	private SWCoroutine returnToLobbyProc;

	/// <summary>
	/// PvP server address received in onConnectToServer; _ConnectGameImpl connects to it.
	/// </summary>
	private string pvp_server_ip;

	private int pvp_server_port;

	/// <summary>
	/// While false, OnDestroy disconnects the matching client.
	/// </summary>
	private bool reloadLevel;

	private WaitMatching waitScript;

	private bool useVibrate;

	/// <summary>
	/// Handle of the WaitConnectMatchingServer timeout. Start keeps the loading lock while it is
	/// non-null, and the connect and leave handlers stop it and set it to null.
	/// </summary>
	private Coroutine waitMatchingList;

	private Coroutine waitSuggestFreeMatching;

	/// <summary>
	/// Loading lock taken in Start. Start or PrevLoadLevel releases it, whichever runs first, and
	/// each nulls it after Dispose so it is disposed only once.
	/// </summary>
	private IDisposable loadingScope;

	private Match.MatchMode mode;

	public bool IsConnectGame
	{
		get;
		set;
	}

	/// <summary>
	/// Once the mode is PrevLoadScene, this setter no longer changes it. Direct assignments
	/// elsewhere in the class are not blocked by this.
	/// </summary>
	public void SetMatchMode(Match.MatchMode _eMode)
	{
		if (this.mode != Match.MatchMode.PrevLoadScene)
		{
			this.mode = _eMode;
		}
	}

	/// <summary>
	/// Vibration on match is on when the preference key is missing or holds 1; a stored 0 turns it
	/// off. All three panels start hidden so Start can pick one.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		MainSystem.ShowBackground(true, false);
		MainSystem.ui.main.background.mainTexture = this.backgroundTexture;
		MainSystem.gameStartInfo.failConnectPvPServer = false;
		this.useVibrate = false;
		if (!DraveLioDK.HasKey("MatchedVibrate") || DraveLioDK.GetInt("MatchedVibrate", 0) == 1)
		{
			this.useVibrate = true;
		}
		this.connectMatingServer.SetActive(false);
		this.waitMatching.SetActive(false);
		this.versusObject.SetActive(false);
	}

	protected override IEnumerator Start()
	{
		// -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on during matching.
		Screen.sleepTimeout = -1;
		yield return base.StartCoroutine(base.Start());
		if (Replay.IsEnableMatchUI)
		{
			if (Replay.IsArEnabled())
			{
				AR.BattleViewer viewer = AR.BattleViewer.GetInstance();
				viewer.StartDetection();
				// Polls once per frame. An AR error or aborted detection sends the player to the
				// lobby and ends Start early, before the loading lock below is taken.
				while (true)
				{
					bool isExit = false;
					AR.IARController arCtrl = AR.ARController.GetInstance();
					if (arCtrl.IsErrorOccured())
					{
						if (arCtrl.IsCameraUnauthorized())
						{
							MainSystem.ui.main.Popup.CreateToast("카메라 접근 권한이 없습니다. 설정에서 카메라 접근 권한을 허용해주세요.");
						}
						isExit = true;
					}
					if (viewer.IsDetectionAborted())
					{
						isExit = true;
					}
					if (isExit)
					{
						AR.BattleViewer.DestroyInstance();
						this.returnToLobbyProc = MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, null), null);
						yield break;
					}
					if (viewer.IsDetectionComplete())
					{
						break;
					}
					yield return null;
				}
			}
			Replay.PlayType replayType = Replay.GetReplayType();
			// Restarts screen recording for these replay types, and starts it again only if
			// recording is available and the player's option is on.
			if (replayType == Replay.PlayType.Normal || replayType == Replay.PlayType.TvArena)
			{
				GameBridge.StopRecording(true);
				if (GameBridge.IsRecordingAvailable() && DraveLioDK.GetBool("Option.Recording", false))
				{
					GameBridge.StartRecording();
				}
			}
			// Camera events and the back button stay locked for the two seconds the versus panel
			// is shown; then replay loading runs as a system coroutine.
			using (DisableCameraEventScope.Lock())
			using (BackButtonScope.Lock())
			{
				this.versusObject.SetActive(true);
				yield return SWCoroutineManager.WaitForSeconds(2f);
			}
			MainSystem.RunSystemCoroutine(Replay.Load(false), null);
		}
		else if (MainSystem.IsObserver)
		{
			this.versusObject.SetActive(true);
			MainSystem.RunSystemCoroutine(this.NextLoadLevel(), null);
		}
		else
		{
			this.connectMatingServer.SetActive(true);
			this.waitMatching.SetActive(false);
			this.versusObject.SetActive(false);
			this.mode = Match.MatchMode.ConnectMatchingServer;
			MatchingClient matchClient = MainSystem.matchClient;
			matchClient.Init();
			// Handlers are attached before any Connect call so the connect result reaches them.
			this.ResetSceneDelegateWithScene(matchClient);
			// Without stored server info the client connects through its server list and no
			// timeout is started. With stored info it connects directly and the 10-unit timeout
			// runs alongside.
			if (!matchClient.HasServerInfo)
			{
				matchClient.ConnectWithList();
			}
			else
			{
				matchClient.Connect(matchClient.server_ip, matchClient.server_port);
				this.waitMatchingList = base.StartCoroutine(this.WaitConnectMatchingServer());
			}
		}
		// On the server-list path waitMatchingList is null, so the loop ends at once and the lock
		// is released in the same frame.
		this.loadingScope = Loading.LoadingScope.Lock();
		while (this.waitMatchingList != null)
		{
			yield return null;
		}
		if (this.loadingScope != null)
		{
			this.loadingScope.Dispose();
			this.loadingScope = null;
		}
		yield break;
	}

	public void ResetSceneDelegateWithScene(MatchingClient client)
	{
		// A connect result of any kind stops the timeout. Success moves on to the waiting stage.
		// Failure disconnects, returns through PrevLoadLevel, releases the camera lock and shows
		// the failure popup.
		client.onConnect += delegate(ITCPClient _client)
		{
			if (this.waitMatchingList != null)
			{
				base.StopCoroutine(this.waitMatchingList);
				this.waitMatchingList = null;
			}
			if (client.state == TCPClientConnectState.Connected)
			{
				this.ProcessWaitMatching(client);
			}
			else
			{
				client.Disconnect();
				MainSystem.RunSystemCoroutine(this.PrevLoadLevel(false), null);
				DisableCameraEventScope.Release();
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MATCH_MSG_FAIL", true, null, null, null, null);
			}
		};
		// The destination is chosen only in the LeftServer state. Arcade expiry or a kept-reward
		// deck check goes to the arcade scene, a rematch cancel goes to the lobby with a notice,
		// reasons accepted by TeamPlay.ExplainClose go to the lobby silently, and anything else
		// goes to the base handler. Every case then disconnects and stops the timeout.
		client.onLeaveServer += delegate(ITCPClient _cliente, ErrorInfo error)
		{
			if (client.state == TCPClientConnectState.LeftServer)
			{
				if (client.CloseReason == eErrorCode.ErrorCode_ArcadeModeExpire || client.CloseReason == eErrorCode.ErrorCode_Login_CheckDeck_KeepReward)
				{
					MainSystem.RunSystemCoroutine(this.ChangeArcadeScene(), null);
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("MODE_TIME_END"), true, null, null, null, null);
				}
				else if (client.CloseReason == eErrorCode.ErrorCode_ReMatch_MatchCancel)
				{
					MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, null), null);
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("REMATCH_LEAVE"), true, null, null, null, null);
				}
				else if (TeamPlay.ExplainClose((int)client.CloseReason))
				{
					MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, null), null);
				}
				else
				{
					base.LeftServer(client);
				}
			}
			client.Disconnect();
			if (this.waitMatchingList != null)
			{
				base.StopCoroutine(this.waitMatchingList);
				this.waitMatchingList = null;
			}
		};
	}

	/// <summary>
	/// Switches to the waiting panel and attaches the matching-session handlers. Login is sent only
	/// after they are attached, so its result is handled.
	/// </summary>
	private void ProcessWaitMatching(MatchingClient client)
	{
		this.connectMatingServer.SetActive(false);
		this.waitMatching.SetActive(true);
		this.waitScript = this.waitMatching.GetComponent<WaitMatching>();
		this.mode = Match.MatchMode.WaitMatching;
		client.onLoginResult += delegate(ITCPClient _client)
		{
			// After a good login the back button is on, except in the team arena modes and in a
			// 1v1 rematch. Any other state drops the connection.
			if (client.state == TCPClientConnectState.Login)
			{
				this.waitScript.UpdateOtherLeaderCard();
				this.waitScript.ShowWaitTime();
				BackButtonScope.Use = true;
				BattleEnum mode = MainSystem.level.mode;
				if (mode != BattleEnum.On_1vs1)
				{
					switch (mode)
					{
					case BattleEnum.TeamArena:
					case BattleEnum.RandomTeamArena:
					case BattleEnum.DoubleRulesArena:
						BackButtonScope.Use = false;
						break;
					}
				}
				else if (MainSystem.user.isReMatching)
				{
					BackButtonScope.Use = false;
				}
			}
			else
			{
				client.Disconnect();
			}
		};
		// A match was found. Back is disabled and IsConnectGame blocks OnCancelClick. The wait
		// time is logged rounded up, so 12.3 seconds becomes 13. A result of 1 is sent back, then
		// the device vibrates (if enabled) and the sound plays.
		client.onConnectToServer += delegate(ITCPClient _client, string ip, int port, string uuid)
		{
			BackButtonScope.Use = false;
			this.pvp_server_ip = ip;
			this.pvp_server_port = port;
			this.IsConnectGame = true;
			this.waitScript.PlayFoundMessage(StringTable.Get("MATCH_FIND"));
			CardProperty properties = GameBridge.GetCardProperty(MainSystem.user.GetCurrentLeaderCardId());
			NMLogSender.MatchingSuccess(Mathf.CeilToInt(this.waitScript.elapsedWaitTime), (TeamType)properties.FACTION.Value, uuid);
			MainSystem.user.isReMatching = false;
			client.SendMessageResult(1);
			if (this.useVibrate)
			{
				Handheld.Vibrate();
			}
			AudioManager.PlaySFX2D(this.sfxFoundGame, AudioLoopType.NonLoop);
		};
		// Rebuilds the player data and match-user lists from scratch. The local user's entry sets
		// its team; its faction is cardId / 1000, so cardId 1201 gives faction 1.
		client.onMatchedUserList += delegate(ITCPClient _client, List<PktMatchUserSimpleInfo> matchedList)
		{
			UnitManager.PlayerDatas.Clear();
			MainSystem.ClearMatchUser();
			for (int i = 0; i < matchedList.Count; i++)
			{
				MatchUserData item = new MatchUserData(matchedList[i]);
				MainSystem.AddMatchUser(item);
				if (item.usn == MainSystem.usn)
				{
					UnitManager.ChooseTeam(item.team, (TeamType)(item.cardId / 1000));
				}
			}
			// Each entry whose faction differs from the player's sets OtherFaction from
			// leaderCardId / 100000, which is on the same scale as cardId / 1000 above. With
			// several such entries, the last one wins.
			for (int i = 0; i < matchedList.Count; i++)
			{
				if ((int)UnitManager.MyFaction != matchedList[i].faction)
				{
					UnitManager.OtherFaction = (TeamType)(matchedList[i].leaderCardId / 100000);
				}
			}
		};
		// On success the pending chanedDeckId is committed and reset to -1, and the wait UI is
		// refreshed. Other results leave it pending.
		client.onChangeDeckResult += delegate(ITCPClient _client, int result)
		{
			if (result == 1)
			{
				MainSystem.user.CurrentDeckId = this.chanedDeckId;
				this.chanedDeckId = -1;
				this.waitScript.ShowWaitTime();
				this.waitScript.ResetForChangeLeader();
				this.waitScript.UpdateOtherLeaderCard();
				this.waitScript.tweenChangeNoticeText.enabled = true;
				this.waitScript.tweenChangeNoticeText.PlayReverse();
			}
		};
		// Sets the flag PrevLoadLevel waits on. On acceptance, the mode is locked to PrevLoadScene
		// and the scene change is stored in returnToLobbyProc for PrevLoadLevel to await.
		client.onMatchingCancelResult += delegate(ITCPClient _client, int result)
		{
			if (result == 1)
			{
				this.matchingCancelFalg = 1;
				client.Disconnect();
				this.SetMatchMode(Match.MatchMode.PrevLoadScene);
				if (GameLevel.IsArcadeMode(MainSystem.level.mode))
				{
					this.returnToLobbyProc = MainSystem.RunSystemCoroutine(this.ChangeArcadeScene(), null);
				}
				else
				{
					this.returnToLobbyProc = MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, null), null);
				}
			}
			else
			{
				this.matchingCancelFalg = -1;
			}
		};
		client.SendLogin();
		base.StartCoroutine(this.UpdatePingAsync());
	}

	protected override void OnDestroy()
	{
		if (!this.reloadLevel)
		{
			MainSystem.matchClient.Disconnect();
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Set by the tween callbacks below; NextLoadLevel waits until both are true.
	/// </summary>
	private bool bMyTeamInfoTweenEnd = false;

	private bool bEnemyTeamInfoTweenEnd = false;

	public void OnEndMyTeamInfoTween()
	{
		bMyTeamInfoTweenEnd = true;
	}

	public void OnEndEnemyTeamInfoTween()
	{
		bEnemyTeamInfoTweenEnd = true;
	}

	/// <summary>
	/// Starts the level load, then waits for both team-info tweens plus two seconds, or stops
	/// waiting once waitTime passes 1. The game scene is entered only while the PvP client is valid
	/// and connected; otherwise the coroutine ends without changing scene.
	/// </summary>
	public override IEnumerator NextLoadLevel()
	{
		using (DisableCameraEventScope.Lock())
		{
			BundleManager.UnloadBundle(false);
			MainSystem.level.LoadLevel(MainSystem.level.stageId, MainSystem.level.id);
			float waitTime = 0f;
			while (true)
			{
				if (bMyTeamInfoTweenEnd && bEnemyTeamInfoTweenEnd)
				{
					yield return MainSystem.WaitSystemCoroutine(2f);
					break;
				}

				if (waitTime > 1.0f)
				{
					break;
				}

				waitTime += Time.deltaTime;
				yield return MainSystem.WaitSystemCoroutine(0.1f);
			}
			if (MainSystem.pvpClient.IsValid && MainSystem.pvpClient.state != TCPClientConnectState.Disconnected)
			{
				MainSystem.ui.main.Popup.SetSortingFrontLayer(true);
				yield return Loading.FadeInTransition(0f, 0.5f, true);
				MainSystem.user.MenuGuide.AddPlayCount_For_NicknameChange();
				yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Game, null, null), null);
				// Character preloading starts only when the server feature is on and the user is
				// not an observer.
				if (MainSystem.server.feature.charcaching_yn && !MainSystem.IsObserver)
				{
					MainSystem.StartCharacterLoading();
				}
				ResourceManager.LoadLevel(MapInfo.GetMapPrefabName(MainSystem.level.id, UnitManager.MyTeam));
				MainSystem.ShowBackground(false, false);
			}
		}
		yield break;
	}

	/// <summary>
	/// The exit path chosen by mode. In WaitMatching with a valid client it sends a cancel, waits
	/// for the answer, and only if accepted logs the cancel and awaits the scene change; after a
	/// refusal it stays. RemoveClanBattle disconnects and returns to arcade or lobby. Any other
	/// mode except PrevLoadScene goes to the lobby. PrevLoadScene does nothing, so repeated calls
	/// leave only once.
	/// </summary>
	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
	{
		if (this.loadingScope != null)
		{
			this.loadingScope.Dispose();
			this.loadingScope = null;
		}
		BackButtonScope.Use = false;
		using (DisableCameraEventScope.Lock())
		{
			Replay.IsEnableMatchUI = false;
			MainSystem.level.StopPreloadingPrefab();
			MainSystem.level.UnloadPreloadingMapPrefab();
			MainSystem.level.UnloadPreloadingIntroPrefab();
			if (this.mode == Match.MatchMode.WaitMatching)
			{
				MatchingClient matchClient = MainSystem.matchClient;
				if (matchClient.IsValid)
				{
					matchClient.SendMatchingCancel();
					while (this.matchingCancelFalg == 0)
					{
						yield return null;
					}
					if (this.returnToLobbyProc != null)
					{
						NMLogSender.MatchingCancel(Mathf.CeilToInt(this.waitScript.elapsedWaitTime), (TeamType)MainSystem.user.CurrentFactionId);
						yield return this.returnToLobbyProc;
						this.returnToLobbyProc = null;
					}
				}
				else
				{
					this.mode = Match.MatchMode.PrevLoadScene;
					yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, null), null);
				}
			}
			else if (this.mode == Match.MatchMode.RemoveClanBattle)
			{
				MatchingClient matchClient = MainSystem.matchClient;
				if (matchClient.IsValid)
				{
					matchClient.Disconnect();
				}
				this.mode = Match.MatchMode.PrevLoadScene;
				if (GameLevel.IsArcadeMode(MainSystem.level.mode))
				{
					yield return MainSystem.RunSystemCoroutine(this.ChangeArcadeScene(), null);
				}
				else
				{
					yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, null), null);
				}
			}
			else if (this.mode != Match.MatchMode.PrevLoadScene)
			{
				this.mode = Match.MatchMode.PrevLoadScene;
				yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, null), null);
			}
		}
		yield break;
	}

	/// <summary>
	/// Only clears the ping label.
	/// </summary>
	private IEnumerator UpdatePingAsync()
	{
		this.pingLabel.text = string.Empty;
		yield break;
	}

	/// <summary>
	/// retryCount is decremented before use. ConnectGame's 2 becomes 1 here and one connection is
	/// made. A failure then passes 0, which drops to -1 and shows the error popup that returns to
	/// title. Each call runs Init and adds a fresh set of handlers.
	/// </summary>
	private void _ConnectGameImpl(int retryCount)
	{
		PVPClient client = MainSystem.pvpClient;
		int num = retryCount - 1;
		retryCount = num;
		if (num < 0)
		{
			string description = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), NetworkError.Unknown.GetErrorCode(ErrorGroup.PVPServer));
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, description, false, delegate
			{
				MainSystem.ReturnToTitle();
			}, null, null, null);
			return;
		}
		client.Init();
		client.onConnect += delegate(ITCPClient _client)
		{
			if (client.state == TCPClientConnectState.Connected)
			{
				client.SendLogin();
				return;
			}
			client.Disconnect();
			this._ConnectGameImpl(retryCount - 1);
		};
		// While the Match scene is still in ConnectPvpServer, the failure is flagged and a popup
		// returns to title, with a separate message for closed content. After that stage, a
		// finished game gets the timeout handler and anything else goes to the base handler.
		client.onLeaveServer += delegate(ITCPClient _client, ErrorInfo error)
		{
			if (client.state == TCPClientConnectState.LeftServer)
			{
				Match ui = MainSystem.ui.current as Match;
				if (ui != null && ui.mode == Match.MatchMode.ConnectPvpServer)
				{
					MainSystem.gameStartInfo.failConnectPvPServer = true;
					string text = StringTable.Get("MATCH_MSG_CANCEL_3");
					if (client.CloseReason == eErrorCode.ErrorCode_NotAvailableContents)
					{
						text = StringTable.Get("CONTENT_CLOSE_MSG_2");
					}
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, text, false, delegate
					{
						client.Disconnect();
						MainSystem.ReturnToTitle();
					}, null, null, null);
				}
				else
				{
					Game game = MainSystem.ui.Get<Game>();
					if (game && game.isGameOver)
					{
						game.OnDisconnectServerByTimeOut();
					}
					else
					{
						base.LeftServer(client);
						Debug.LogWarning("Disconnect From Server of Client Airplane mode etc..", null, LogFilter.SYSTEM);
					}
				}
			}
			client.Disconnect();
		};
		// A good login may start the replay recorder. A missing or ended room flags failure and
		// backs out, a session error backs out after a popup, and other errors retry.
		client.onLoginResult += delegate(ITCPClient _client, eErrorCode result)
		{
			if (client.state == TCPClientConnectState.Login)
			{
				if (MainSystem.config.isSaveAndPlayReplay)
				{
					ReplaySystem.Recorder.Record_Start();
				}
				return;
			}
			switch (result)
			{
			case eErrorCode.ErrorCode_GameRoom_NotExistRoom:
			case eErrorCode.ErrorCode_GameRoom_GameEnded:
				MainSystem.gameStartInfo.failConnectPvPServer = true;
				client.Disconnect();
				MainSystem.RunSystemCoroutine(this.PrevLoadLevel(false), null);
				break;
			case eErrorCode.ErrorCode_Login_Session:
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("MATCH_MSG_CANCEL"), false, delegate
				{
					client.Disconnect();
					MainSystem.RunSystemCoroutine(this.PrevLoadLevel(false), null);
				}, null, null, null);
				break;
			default:
				client.Disconnect();
				this._ConnectGameImpl(retryCount - 1);
				break;
			}
		};
		// The level and stage ids are stored before NextLoadLevel runs because it reads them from
		// MainSystem.level.
		client.onLoadLevel += delegate(ITCPClient _client, int level, int stageId)
		{
			Debug.LogWarning("onLoadLevel", null, LogFilter.SYSTEM);
			GameBridge.StopRecording(true);
			if (GameBridge.IsRecordingAvailable() && DraveLioDK.GetBool("Option.Recording", false))
			{
				GameBridge.StartRecording();
			}
			this.waitMatching.SetActive(false);
			this.versusObject.SetActive(true);
			this.mode = Match.MatchMode.LoadNextLevel;
			MainSystem.level.SetId(level);
			MainSystem.level.SetStageId(stageId);

			MainSystem.RunSystemCoroutine(this.NextLoadLevel(), null);
		};
		client.Connect(this.pvp_server_ip, this.pvp_server_port);
	}

    /// <summary>
    /// Deck chosen while waiting; onChangeDeckResult applies it on success. -1 means none is
    /// pending.
    /// </summary>
    public int chanedDeckId = -1;

    public void ConnectGame()
	{
		this.mode = Match.MatchMode.ConnectPvpServer;
		this._ConnectGameImpl(2);
	}

	/// <summary>
	/// Ignored once a match has been found.
	/// </summary>
	public void OnCancelClick()
	{
		if (!this.IsConnectGame)
		{
			MainSystem.RunSystemCoroutine(this.PrevLoadLevel(false), null);
		}
	}

	private void OnApplicationPause(bool pause)
	{
		Debug.LogWarning(string.Concat(new object[]
		{
			"Pause MatchScene:",
			this.mode,
			",Pause",
			pause
		}), null, LogFilter.SYSTEM);
		// On resume while waiting, asks the matching server for the current state.
		if (!pause && this.mode == Match.MatchMode.WaitMatching)
		{
			MainSystem.matchClient.SendMatchingState();
		}
	}

	/// <summary>
	/// Drops both connections, clears the camera lock and offers only a return to title.
	/// </summary>
	public void LostConnection()
	{
		MainSystem.matchClient.Disconnect();
		MainSystem.pvpClient.Disconnect();
		DisableCameraEventScope.Clear();
		string description = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), NetworkError.LostConnection.GetErrorCode(ErrorGroup.Client));
		MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, description, false, delegate
		{
			MainSystem.ReturnToTitle();
		}, null, null, null);
	}

	public void UpdateLatencyUI(int alarm, int low)
	{
	}

	/// <summary>
	/// Fades in, clears arcade data and loads the lobby. Its ready callback reopens the arcade mode
	/// given by the level mode, then fades out if the loading screen is showing.
	/// </summary>
	private IEnumerator ChangeArcadeScene()
	{
		yield return Loading.FadeInTransition(0f, 0.5f, true);
		MainSystem.user.arcade.ClearData();
		BackButtonScope.Use = false;
		yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, delegate
		{
			Lobby ui = MainSystem.ui.Get<Lobby>();
			ui.DonotUnlockEsc = true;
			MainSystem.RunSystemCoroutine(ui.LoadArcadeMode(false, (Arcade.ModeType)MainSystem.level.mode, delegate
			{
				if (Loading.IsVisibleCachedGameObject)
				{
					Loading.FadeOutTransition(0f, 0.5f, false);
				}
			}), null);
		}), null);
		yield break;
	}

	/// <summary>
	/// Polls every 0.1 seconds until TimerManager.currServerTime has moved more than 10 from the
	/// start, then treats matching as failed. The connect and leave handlers stop it if they fire
	/// first.
	/// </summary>
	private IEnumerator WaitConnectMatchingServer()
	{
		long startTime = TimerManager.currServerTime;
		while (TimerManager.currServerTime - startTime <= 10f)
		{
			yield return new WaitForSeconds(0.1f);
		}
		MainSystem.matchClient.Disconnect();
		DoMatchingFailProc();
	}

	public void DoMatchingFailProc()
	{
		MainSystem.RunSystemCoroutine(PrevLoadLevel(false), null);
		DisableCameraEventScope.Release();
		MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MATCH_MSG_FAIL", true, null, null, null, null);
	}

	/// <summary>
	/// Stages of the scene. Only PrevLoadScene is guarded against being overwritten through
	/// SetMatchMode.
	/// </summary>
	public enum MatchMode
	{
		ConnectMatchingServer,
		WaitMatching,
		ConnectPvpServer,
		LoadNextLevel,
		RemoveClanBattle,
		PrevLoadScene
	}
}
