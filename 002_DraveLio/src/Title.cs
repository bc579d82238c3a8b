/*
 * Drives the title scene from startup to the first playable scene. It checks the server settings
 * and app version, opens an SDK session, runs the terms and sign-in steps, sorts the player as new
 * or returning, downloads and loads content bundles, and then sends the player to the lobby, a
 * tutorial or back into an unfinished battle. Each step starts the next one either directly or
 * through a DraveLioDK success event, and most steps call DraveLioDK.ClearEvent before
 * subscribing, so handlers from earlier steps do not fire again. The userType field is set by the
 * player query and later decides the download tip group, which bundles are downloaded and where
 * the player is sent. Setting and download failures end in a RETRY popup whose button starts again
 * from UpdateSetting.
 */
using System.Collections;
using DG.Tweening;
using GraphicsUtil;
using LitJson;
using Nettention.Proud;
using TordeVia;
using SWFA.Port;
using UnityEngine;

public class Title : SceneUIRoot, INetworkLatencySceneImpl
{
	#region PRIVATE
	//-------------------------------------------------------------------------
	//
	//  PRIVATE
	//
	//-------------------------------------------------------------------------
	
	private enum UserEnum
	{
		/// <summary>
		/// NONE is the reset value. It also stays set when the identify request fails for any
		/// reason other than an unregistered player id.
		/// </summary>
		NONE,
		NEW,
		OLD,
	}
	
	//-------------------------------------------------------------------------
	private const long skipSize = 5 * 1024L * 1024L, additionalSize = 100 * 1024L * 1024L;
	
	//-------------------------------------------------------------------------
	[SerializeField] private UILabel infoVersionLabel;
	[SerializeField] private UILabel infoStatusLabel;
	//-------------------------------------------------------------------------
	private UserEnum userType;
	
	//-------------------------------------------------------------------------
	
	[SerializeField] private Texture2D backgroundTexture;
	
	#endregion
	
	#region PROTECTED
	//-------------------------------------------------------------------------
	//
	//  PROTECTED
	//
	//-------------------------------------------------------------------------
	
	protected override void Awake()
	{
		// Strings loaded here come from the data already on the device. LoadData reloads them once
		// the bundle CSVs have been extracted.
		base.Awake();

		// Turns off HTTP caching for every later BestHTTP request, including the settings check.
		BestHTTP.HTTPManager.IsCachingDisabled = true;

		MainSystem.ui.main.background.mainTexture = backgroundTexture;

		StartupPresentation.ApplyTitle(this);
		
		this.UpdateVersion();

		this.infoStatusLabel.text = string.Empty;
		
		MainSystem.ShowBackground(true, false);
		
		MainSystem.shop.Clear();

		StringTable.LoadLanguage(DraveLioDK.Language);
		
		GameBridge.LoadInitialData();
	}
	
	//-------------------------------------------------------------------------
	
	protected override IEnumerator Start()
	{
		AudioManager.SetFollowTransform(null);
		
		yield return this.StartCoroutine(base.Start());
		
		// QueryUserAndUpdate sets isInitCompleted. So when the player comes back to the title
		// after a full startup, the settings, session, terms and sign-in steps are skipped and
		// only the player query runs.
		if (MainSystem.isInitCompleted)
		{
			this.StartCoroutine(this.QueryUserAndLoginAsync());
		}
		else
		{
			// Loops until storage read/write is available. Each failure shows an OK popup and
			// waits for it to close before checking again, so the scene stays here for as long as
			// storage is unavailable.
			for (; ; )
			{
				if (GameBridge.IsReadWriteEnabled())
				{
					// With bundles on, the server settings are fetched first. Otherwise
					// CreateSession runs right away on whatever MainSystem.server already holds.
					if (MainSystem.config.IsBundleEnabled)
					{
						this.UpdateSetting();
					}
					else
					{
						this.CreateSession();
					}

					break;
				}

				AlertPopup popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "TITLE_MSG_CDN_FAIL3");
				
				while (!popup.IsClosed)
				{
					yield return null;
				}
			}
		}

		// The setup coroutines are started but not awaited, so the fade is lifted as soon as they
		// begin.
		Loading.ShowFade(false);
	}
	
	//-------------------------------------------------------------------------
	
	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
	{
		// Going back from the title screen only opens the quit popup.
		MainSystem.ui.main.Popup.CreateQuitPopup();

		yield return null;
	}
	
	//-------------------------------------------------------------------------
	
	public override IEnumerator NextLoadLevel()
	{
		// Waits until no popup is open, so the promotion view never opens on top of an alert.
		while (!MainSystem.ui.main.Popup.IsEmpty)
		{
			yield return null;
		}

		bool isClosed = false;
		int menuId = DraveLio.Promotion.MAIN;
		// The view id becomes 100 only when all three checks pass: the real zone, this exact web
		// server value and the iloveapple_yn flag. Any other setup uses DraveLio.Promotion.MAIN.
		if (MainSystem.server.dravelio.zone == "real" && 
		    MainSystem.server.web_server == "http://ios-server.example:8080" && 
		    MainSystem.server.iloveapple_yn)
		{
			menuId = 100;
		}
		DraveLio.UIView.Show(menuId, 
			(DraveLio.UIViewState state) => {
				// Both CLOSED and FAILED end the wait, so a view that fails to open still lets the
				// lobby load.
				switch (state)
				{
					case DraveLio.UIViewState.CLOSED:
						isClosed = true;
						break;
					case DraveLio.UIViewState.FAILED:
						isClosed = true;
						break;
					default:
						break;
				}
			}
		);

		while (!isClosed)
		{
			yield return null;
		}
		
		BundleManager.UnloadBundle();
		// If the download tip screen is still showing, the fade is set at once instead of running
		// the transition.
		if(Loading.Downloading.IsTipVisible) Loading.ShowFade(true);
		else yield return Loading.FadeInTransition();

		yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby, null, delegate()
		{
		}));

	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator LoadBattle()
	{
		// Camera events stay disabled for the whole scene switch. The scope is released only after
		// the map prefab has loaded and the background is hidden.
		using (DisableCameraEventScope.Lock())
		{
			BundleManager.UnloadBundle();
		
			MainSystem.level.LoadLevel(MainSystem.level.stageId, MainSystem.level.id);
		
			yield return Loading.FadeInTransition();
		
			yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Game, null, null));

			{
				// The prefab name depends on the level id and on the team chosen in
				// VerifyAndLogin. It is loaded only after the change to the Game scene has
				// completed.
				string prefabName = MapInfo.GetMapPrefabName(MainSystem.level.id, UnitManager.MyTeam);
				
				yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(prefabName));
			}
			
			MainSystem.ShowBackground(false, false);
		}
	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator NextLoadLevelBattle()
	{
		// Rejoins an unfinished PvP match using MainSystem.reconnect. The condition retryCount--
		// >= 0, starting from 3, runs the body with retryCount 2, 1, 0 and then -1. That allows up
		// to four connection attempts, with a 0.5 second wait after each failed one.
		const int maxRetryCount = 3;
		const float retryWait = 0.5f;

		// Turns off the back button for the reconnect. Nothing in this method turns it back on.
		BackButtonScope.Use = false;
		
		PVPClient client = MainSystem.pvpClient;
		int retryCount = maxRetryCount;
		bool complete = false;
		SWCoroutine connectWaitRoutine = null;

		while (retryCount-- >= 0)
		{
			client.Init();
			client.onConnect += (ITCPClient _client) =>
			{
				// When a connect does not reach Connected, the code gives up only if retryCount is
				// 0. It then marks the PvP retry as failed and falls back to the lobby through
				// NextLoadLevel.
				if (client.state == TCPClientConnectState.Connected)
				{
					client.SendLogin();
				}
				else if (retryCount == 0)
				{
					MainSystem.reconnect = null;
					MainSystem.isCurrentProcessReconnect = false;
					MainSystem.gameStartInfo.failRetryConnectPvPServer = true;
					connectWaitRoutine = MainSystem.RunSystemCoroutine(NextLoadLevel());
				}
			};
			client.onLeaveServer += delegate(ITCPClient _client, Nettention.Proud.ErrorInfo error)
			{
				// Both the timeout branch and the other-error branch set retryCount to 0 and clear
				// the reconnect state. The client is disconnected in every case.
				if (client.state == TCPClientConnectState.LeftServer)
				{
					if(error.errorType == ErrorType.ErrorType_ConnectServerTimeout)
					{
						Debug.LogWarning(Debug.Append("LostConnection() 재연결 - type : ErrorType.Transport_ConnectTimeOut / retry : ").Append(retryCount));
						retryCount = 0;
						MainSystem.reconnect = null;
						MainSystem.isCurrentProcessReconnect = false;
					}
					else
					{
						Debug.LogWarning(Debug.Append("LostConnection() 재연결 - error_type : ").Append(error.errorType).Append(" / error_code : ").Append(error.detailType).Append(" / retry : ").Append(retryCount), this, LogFilter.PVP);
						retryCount = 0;
						MainSystem.reconnect = null;
						MainSystem.isCurrentProcessReconnect = false;
						LeftServer(client);
					}
				}
				client.Disconnect();
			};
			client.onLoginResult += delegate(ITCPClient _client, eErrorCode result)
			{
				// Any login result that leaves the client short of Login counts as a failure. If
				// the room is missing or the game has ended, the player goes straight to the
				// lobby. Other errors disconnect and fall back to the lobby only when retryCount
				// is 0.
				if (client.state != TCPClientConnectState.Login)
				{
					if (result == eErrorCode.ErrorCode_GameRoom_NotExistRoom ||
					    result == eErrorCode.ErrorCode_GameRoom_GameEnded)
					{
						client.Disconnect();
						Debug.LogWarning("NextLoadLevel(), onLoginResult", null, LogFilter.SYSTEM);
						connectWaitRoutine = MainSystem.RunSystemCoroutine(NextLoadLevel());
					}
					else
					{
						client.Disconnect();
						
						if (retryCount == 0)
						{
							MainSystem.reconnect = null;
							MainSystem.isCurrentProcessReconnect = false;
							connectWaitRoutine = MainSystem.RunSystemCoroutine(NextLoadLevel());
						}
					}
				}
			};
			client.onLoadLevel += delegate(ITCPClient _client, int level, int stageId)
			{
				// Stores the level and stage sent by the server, and the mode taken from the
				// reconnect data, before LoadBattle reads them.
				MainSystem.level.SetId(level);
				MainSystem.level.SetStageId(stageId);
				
				// Modes 7 and 8 both map to BattleEnum.Arcade_TotalWar, the no-leader mode. Every other value is cast
				// directly to BattleEnum.
				BattleEnum mode = (MainSystem.reconnect.mode == 7 || MainSystem.reconnect.mode == 8) ? BattleEnum.Arcade_TotalWar : (BattleEnum)MainSystem.reconnect.mode;
				MainSystem.level.SetMode(mode);
				
				// In no-leader modes, each player's hero id is set to that player's own unit id.
				if(mode.IsNoLeader())
				{
					for (int i = 0; i < UnitManager.PlayerDatas.Count; ++i)
					{
						UnitManager.PlayerDatas[i].SetHeroID(UnitManager.PlayerDatas[i].unitId);
					}
				}

				MainSystem.RunSystemCoroutine(LoadBattle());
			};

			client.Connect(MainSystem.reconnect.ip, MainSystem.reconnect.port);

			int res = 0;	// pending

			// Checks once per frame until the state settles. Reaching Login already counts as
			// success here, before onLoadLevel has fired.
			while (res == 0)
			{
				yield return null;

				if (client.IsValid)
				{
					switch (client.state)
					{
						case TCPClientConnectState.Login:
							res = 1;	// connected	
							break;
						case TCPClientConnectState.LeftServer:
						case TCPClientConnectState.DontConnect:
						case TCPClientConnectState.DontLogin:
							res = -1;	// failed
							break;
						default:
							break;
					}
				}
				else
				{
					res = -1;	// error
				}
			}
			
			// If a handler has started a fallback NextLoadLevel, that takes priority: this method
			// waits for it and makes no more attempts.
			if (connectWaitRoutine != null)
			{
				yield return connectWaitRoutine;
				break;
			}

			if (res == 1)
			{
				complete = true;
				break;
			}
			
			yield return MainSystem.WaitSystemCoroutine(retryWait);
		}

		// LostConnection is shown only when every attempt failed, no handler started a fallback
		// and no popup is already open.
		if (!complete &&
		    connectWaitRoutine == null &&
		    MainSystem.ui.main.Popup.IsEmpty)
		{
			MainSystem.reconnect = null;
			MainSystem.isCurrentProcessReconnect = false;
			LostConnection();
		}
	}

	//-------------------------------------------------------------------------

	public IEnumerator NextLoadLevelTutorial()
	{
		// Waits for open popups to close, then sets the tutorial mode before choosing a scene from
		// the saved tutorial progress.
		while (!MainSystem.ui.main.Popup.IsEmpty)
		{
			yield return null;
		}
		
		MainSystem.level.SetMode(BattleEnum.Off_Tutorial);
		
		// Camera events and the back button stay locked for the whole scene switch.
		using (DisableCameraEventScope.Lock())
		using (BackButtonScope.Lock())
		{
			if(Loading.Downloading.IsTipVisible) Loading.ShowFade(true);
			else yield return Loading.FadeInTransition();
			
			BundleManager.UnloadBundle();

			int tutorialUnitId = DraveLioDK.GetInt("Tutorial.UnitID");
			int tutorialBattleStep = DraveLioDK.GetInt("Tutorial.InGameStep");
			
			if (tutorialUnitId == 0)	// 유닛 튜토리얼을 마치고 인게임 튜토리얼로 넘어가기 전 끊겼을 때 유닛 튜토리얼로 바로가기.
			{
				yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.TutorialUnit));
				yield break;
			}
			
			// Steps 1 to 3 each pick the matching tutorial scene and its prepared bundle, and step
			// 1 also queues every bundle whose name starts with "Tutorial". Any other value,
			// including 0, goes to TutorialUnit with the unit preview and leader select scenes
			// queued.
			switch (tutorialBattleStep)
			{
			case 1:
				BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TUTORIAL_1);
					BundleManager.Queue.RequestStartsWith("Tutorial");
					yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Tutorial_1));
				break;
			case 2:
				BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TUTORIAL_2);
					yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Tutorial_2));
				break;
			case 3:
				BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TUTORIAL_3);
					yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Tutorial_3));
				break;
			default:
				BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.UNIT_PREVIEW);
					BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TUTORIAL_LEADER_SELECT);
					yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.TutorialUnit));
				break;
			}
		}
	}
	#endregion
	//-------------------------------------------------------------------------
	
	#region PRIVATE
	//-------------------------------------------------------------------------
	//
	//  PRIVATE
	//
	//-------------------------------------------------------------------------
	
	private void UpdateVersion()
	{
		// Shows the app version with a "v" prefix. It is called again after the settings and the
		// data have loaded.
		string ClientVersion = string.Format("v{0}", Application.version);
		this.infoVersionLabel.text = ClientVersion;
	}
	
	//-------------------------------------------------------------------------
	
	private void UpdateSetting()
	{
		this.StartCoroutine(this.UpdateSettingAsync());
	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator UpdateSettingAsync()
	{
		// Fetches the server settings with BundleManager.CheckUpdate. It waits both for the
		// request to finish and for any open popup to close before reading the result. A nonzero
		// Code shows a RETRY popup with that code, and its button calls UpdateSetting to start
		// over.
		this.infoStatusLabel.text = StringTable.Get("TITLE_CHECK_VERSION");

		BundleManager.CheckUpdateRequest updateRequest = new BundleManager.CheckUpdateRequest();
		
		BundleManager.CheckUpdate(updateRequest);
		
		using (Loading.LoadingScope.Lock())
		{
			while (!updateRequest.IsDone || !MainSystem.ui.main.Popup.IsEmpty)
			{
				yield return null;
			}
		}
		
		if (updateRequest.Code != 0)
		{
			string message = string.Format(StringTable.Get("ERROR_MSG_1"), updateRequest.Code);
			
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY, message, false, UpdateSetting, null, null);
			
			yield break;
		}
		
		// Parses the settings JSON into MainSystem.server, applies the port overrides, then saves
		// the raw text to DataPath. Any exception while parsing, creating the directory or writing
		// sets server to null. So a failed write throws away even a successful parse and leads to
		// the RETRY popup with code 9034.
		try
		{
			MainSystem.server = JsonMapper.ToObject<ServerData>(updateRequest.DataAsText);

			PortConfig.ApplyOverride(MainSystem.server);

			Debug.LogWarning(JsonMapper.ToJson(MainSystem.server), null, LogFilter.SYSTEM);
			
			DirectoryUtility.CreateDirectory(updateRequest.DataPath);

			System.IO.File.WriteAllText(updateRequest.DataPath, updateRequest.DataAsText);
		}
		catch
		{
			MainSystem.server = null;
		}

		if (MainSystem.server == null)
		{
			string message = string.Format(StringTable.Get("ERROR_MSG_1"), 9034);

			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY, message, false, UpdateSetting, null, null);
			
			yield break;
		}

		// The third-party SDK is started and the session begun only once valid settings exist.
		ThirdpartySDK.InitializeSingularSDK();
		UpdateVersion();
		this.CreateSession();
	}
	
	//-------------------------------------------------------------------------
	
	private void CreateSession()
	{
		// The HTTP timeouts come from the server settings, so CreateSession needs
		// MainSystem.server to be set before it runs.
		BestHTTP.HTTPManager.ConnectTimeout = System.TimeSpan.FromSeconds(MainSystem.server.http_conntimeout);
		BestHTTP.HTTPManager.RequestTimeout = System.TimeSpan.FromSeconds(MainSystem.server.http_timeout);
		
		if (MainSystem.config.IsBundleEnabled)
		{
			WWWHelper.url = MainSystem.server.web_server;
		}
		
		UpdateVersion();
		
		// Clears earlier SDK handlers, then subscribes CheckTerms, which runs only when session
		// creation succeeds. No failure handler is attached here.
		DraveLioDK.ClearEvent();
		DraveLioDK.OnCreatingSessionSucceedEvent += CheckTerms;
		DraveLioDK.ConfigManually();
		DraveLioDK.CreateSession();
	}
	
	//-------------------------------------------------------------------------
	
	private void CheckTerms()
	{
		// Removes the session handler so it cannot fire again, then continues in a coroutine.
		DraveLioDK.ClearEvent();
		
		this.StartCoroutine(this.CheckTermsAsync());
	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator CheckTermsAsync()
	{
		// Players whose PlayerID is on the server whitelist skip the version and maintenance
		// checks completely. A null whitelist means every player is checked.
		bool checkNeedUpdate = MainSystem.server.whitelist == null || System.Array.IndexOf(MainSystem.server.whitelist, DraveLioDK.PlayerID) == -1;
		if (checkNeedUpdate)
		{
			VersionResultType checkVersion = MainSystem.server.IsCheckVersion(Application.version);
			if (checkVersion == VersionResultType.ForceNeedUpdate)
			{
				// A forced update never leaves this loop. The popup opens the market and is shown
				// again each time it closes, so startup cannot continue on this version.
				for (; ; )
				{
					AlertPopup popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "TITLE_MSG_NEWVERSION_1", false, MainSystem.OpenMarket, null, null);

					while (!popup.IsClosed)
					{
						yield return null;
					}
				}
			}
			
			if (checkVersion == VersionResultType.NeedUpdate)
			{
				// The optional update prompt appears at most once per local day. Today's local
				// midnight is saved as whole seconds counted from the epoch constant. Reading it
				// back adds those seconds to the same constant and takes .Date, which gives the
				// same calendar day, so the two dates stay equal until the local date changes.
				System.DateTime _19700101 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				long lastUpdatePopupDate = DraveLioDK.GetGlobalLong("System.LastUpdatePopupDate");
				System.DateTime lastUpdatePopupDateLocal = _19700101.AddSeconds(lastUpdatePopupDate).Date;
				System.DateTime _todayLocal = System.DateTime.Now.Date;

				if (_todayLocal != lastUpdatePopupDateLocal)
				{
					// Choosing the store option shows the prompt again. Only the later option sets
					// isCanceled and ends the loop, and only then is today's date saved.
					for (; ; )
					{
						bool isCanceled = false;

						AlertPopup popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_LATER, "TITLE_MSG_NEWVERSION_2", false, MainSystem.OpenMarket, delegate
						{
							isCanceled = true;
						}, null);

						while (!popup.IsClosed)
						{
							yield return null;
						}

						if (isCanceled)
						{
							break;
						}
					}
					
					DraveLioDK.SetGlobalLong("System.LastUpdatePopupDate", (long) (_todayLocal - _19700101).TotalSeconds);
				}
			}
			
			// During server maintenance, a RETRY popup shows the localized message and returns to
			// the logo scene, so the terms step is never reached.
			if (MainSystem.server.servercheck_yn)
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY, MainSystem.server.GetServerCheckMessage(StringTable.language), false, MainSystem.ReturnToLogo, null, null);
				yield break;
			}
		}

		this.infoStatusLabel.text = StringTable.Get("TITLE_CHECK_TERMS");

		while (!MainSystem.ui.main.Popup.IsEmpty)
		{
			yield return null;
		}
		
		// SignIn runs only when the terms check succeeds.
		DraveLioDK.OnTermsSucceedEvent += SignIn;
		DraveLioDK.CheckTerms();
	}
	
	//-------------------------------------------------------------------------
	
	private void SignIn()
	{
		DraveLioDK.ClearEvent();
		
		this.StartCoroutine(this.SignInAsync());
	}

	//-------------------------------------------------------------------------
	
	private IEnumerator SignInAsync()
	{
		this.infoStatusLabel.text = StringTable.Get("TITLE_CHECK_LOGIN");
		
		NMLogSender.Benchmark(MainSystem.BenchmarkScore);

		while (!MainSystem.ui.main.Popup.IsEmpty)
		{
			yield return null;
		}
		
		// Every one of these results calls OnFenretoCompleted: sign-in success, channel connect
		// success or failure, and channel connect option success or failure. So any of these
		// outcomes moves startup on.
		DraveLioDK.OnSignInSucceedEvent += OnFenretoCompleted;
		DraveLioDK.OnConnectingChannelSucceedEvent += OnFenretoCompleted;
		DraveLioDK.OnConnectingChannelFailedEvent += OnFenretoCompleted;
		DraveLioDK.OnSelectingChannelConnectOptionSucceedEvent += _type => OnFenretoCompleted();
		DraveLioDK.OnSelectingChannelConnectOptionFailedEvent += OnFenretoCompleted;
		
		// Saves, before SignIn starts, whether auto-connect had already been tried.
		// OnFenretoCompleted reads this value.
		isAutoConnectingTried = DraveLioDK.IsAutoConnectingTried;
		DraveLioDK.SignIn();
	}

	//-------------------------------------------------------------------------

	private void OnFenretoCompleted()
	{
		// A guest channel sees the alert only when auto-connect had not been tried. Every other
		// case goes straight to the player query.
		if (!isAutoConnectingTried && DraveLioDK.Channel == DraveLio.Channel.GUEST)
		{
			ShowGuestAlert();
		}
		else
		{
			QueryUserAndUpdate();
		}
	}
	
	//-------------------------------------------------------------------------
	
	private void ShowGuestAlert()
	{
		DraveLioDK.ClearEvent();
		this.StartCoroutine(this.ShowGuestAlertAsync());
	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator ShowGuestAlertAsync()
	{
		AccountLoadCancelPopup popup = MainSystem.ui.main.Popup.CreatePopup<AccountLoadCancelPopup>();
		while (popup != null)
		{
			yield return null;
		}
		this.QueryUserAndUpdate();
	}

	//-------------------------------------------------------------------------
	
	private void QueryUserAndUpdate()
	{
		DraveLioDK.ClearEvent();
		
		// Marks startup as done, so a later return to the title takes the short path in Start.
		MainSystem.isInitCompleted = true;

		ThirdpartySDK.SetUserKey(DraveLioDK.PlayerID);

		// Quality and frame rate are detected and saved only when no saved option exists.
		// Otherwise the saved frame rate is applied.
		if(!DraveLioDK.HasGlobalKey("eOption_Quality")) MainSystem.SetQuality((int)QualityUtil.CheckQuality());
		if(!DraveLioDK.HasGlobalKey("eOption_TargetFrameRate")) MainSystem.SetTargetFrameRate(QualityUtil.CheckTargetFrameRate());
		else Application.targetFrameRate = MainSystem.GetTargetFrameRate();
			
		this.StartCoroutine(this.QueryUserAndUpdateAsync());
	}
	
	//-------------------------------------------------------------------------

	private IEnumerator QueryUserAsync()
	{
		this.userType = UserEnum.NONE;
		
		// Success marks the player as OLD. Both recognized outcomes apply
		// response.contents_status, which InGameTutorialRuns and CheckUser read later.
		WWWRequest request = WWWHelper.IdentifyPID(DraveLioDK.PlayerID, delegate(WWWResponse.IdentifyPID response)
		{
			if (WWWError.IsSuccess(response))
			{
				this.userType = UserEnum.OLD;

				MainSystem.contents.SetContentsState(response.contents_status);
				
				return true;
			}

			// UnregisteredPID from IdentifyPID marks a new player. Any other failure leaves userType
			// at NONE.
			if (WWWError.IsError(response, WWWError.UnregisteredPID))
			{
				this.userType = UserEnum.NEW;
				
				MainSystem.contents.SetContentsState(response.contents_status);

				return true;
			}

			return false;
		});
		
		// The coroutine ends only when the request has finished, so callers that wait on it see
		// userType already set.
		while (!request.IsDone)
		{
			yield return null;
		}
	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator QueryUserAndLoginAsync()
	{
		// The short path after a completed startup: identify the player and route them, with no
		// downloads.
		yield return this.StartCoroutine(this.QueryUserAsync());
		
		this.CheckUser();
	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator QueryUserAndUpdateAsync()
	{
		yield return this.StartCoroutine(this.QueryUserAsync());

		// With bundles on, UpdateBundle downloads the content and then calls LoadData and
		// CheckUser itself. Otherwise the data on the device loads at once.
		if (MainSystem.config.IsBundleEnabled)
		{
			this.UpdateBundle();
		}
		else
		{
			this.LoadData();
			
			this.CheckUser();
		}
	}

	//-------------------------------------------------------------------------
	
	private void UpdateBundle()
	{
		this.StartCoroutine(this.UpdateBundleAsync());
	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator UpdateBundleAsync()
	{
		this.infoStatusLabel.text = string.Empty;
		
		BundleManager.CheckResourceRequest resourceRequest = new BundleManager.CheckResourceRequest();
		
		// Bundles already loaded are unloaded before the resource check.
		BundleManager.UnloadBundle();
		BundleManager.CheckResource(resourceRequest);

		using (Loading.LoadingScope.Lock())
		{
			while (!resourceRequest.IsDone || !MainSystem.ui.main.Popup.IsEmpty)
			{
				yield return null;
			}
		}
		
		// A failed resource check starts again from UpdateSetting, so the settings fetch is
		// repeated too.
		if (resourceRequest.Code != 0)
		{
			string message = string.Format(StringTable.Get("ERROR_MSG_1"), resourceRequest.Code);
			
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY, message, false, UpdateSetting, null, null);
			
			yield break;
		}

		if (resourceRequest.BundleList.Count > 0)
		{
			BundleManager.DownloadQueueRequest queue = BundleManager.Queue;
			queue.Init(resourceRequest.BundleList);

			// The confirm popup appears only at skipSize or above: a queue of 5,242,880 bytes or
			// more asks first, and anything smaller downloads without asking. Its second argument
			// uses the same condition under which DownloadSecondBundleAsync requests every bundle.
			if (queue.TotalLength >= skipSize)
			{
	
				DownloadConfirmPopup downloadConfirmPopup = MainSystem.ui.main.Popup.CreatePopup<DownloadConfirmPopup>();
				downloadConfirmPopup.UpdateUI(queue.TotalLength, userType == UserEnum.OLD || !InGameTutorialRuns());

				while (!downloadConfirmPopup.IsClosed)
				{
					yield return null;
				}
			}

			// The free space required is the install size plus additionalSize. For example, an
			// install of 314,572,800 bytes needs 314,572,800 + 104,857,600 = 419,430,400 bytes,
			// shown as 400 after dividing by 1024 twice. Too little space gives a RETRY popup that
			// starts again from UpdateSetting.
			long ableInstallSize = queue.TotalInstallLength + additionalSize;
            if (GameBridge.GetAvailableStorageSize() < ableInstallSize)
            {
                string message = string.Format(StringTable.Get("TITLE_MSG_CDN_FAIL"),
                    StringTable.GetNumber("G", MathUtil.Ceil(ableInstallSize/1024.0/1024.0, 1)));

                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY, "", false, UpdateSetting, null, null, message);
                yield break;
            }   
            StringTable.Close();
			this.infoStatusLabel.text = string.Format(StringTable.Get("TITLE_CHECK_DOWNLOAD"), 0, 0);

			// Priority is raised for the download sequence. It is set back to 0 only on the path
			// that finishes that sequence.
			BundleManager.Priority = 1;

			// The BGM is downloaded and started before the main downloads begin.
			yield return this.StartCoroutine(this.DownloadBgmBundleAsync());
			
			Loading.Downloading.StartBgm();

			yield return new WaitForSeconds(0.5f);

			yield return this.StartCoroutine(this.DownloadFirstBundleAsync());
			
			yield return new WaitForSeconds(0.5f);

			// LoadData has to come after the first bundle set. It loads data/Configuration.asset
			// and extracts the language CSV, both covered by the data and string/language prefixes
			// requested there.
			this.LoadData();

			yield return this.StartCoroutine(this.DownloadSecondBundleAsync());

			BundleManager.Priority = 0;
		}
		else
		{
			this.LoadData();
		}

		this.infoStatusLabel.text = StringTable.Get("TITLE_CHECK_UPDATE");

		// GC가 먼저 되는 것을 방지
		yield return null;
		
		BinaryManager.Cleanup();
		
		// GC가 먼저 되는 것을 방지
		yield return null;

		// Every UIAtlas the engine has loaded, including inactive ones, has its replacement
		// invalidated, one atlas per frame.
		UIAtlas[] atlases = Resources.FindObjectsOfTypeAll<UIAtlas>();

		foreach (UIAtlas atlas in atlases)
		{
			if (atlas != null)
			{
				atlas.InvalidateReplacement();
				
				yield return null;
			}
		}
		
		this.CheckUser();
	}

	//-------------------------------------------------------------------------
	
	private IEnumerator DownloadBgmBundleAsync()
	{
		BundleManager.DownloadQueueRequest queue = BundleManager.Queue;
		queue.RequestFile(Loading.Downloading.GetBgmPath());

		Loading.Downloading.Clear();
		// New players get tip group (1, 1). Everyone else, including NONE, gets (1, 2).
		if(userType == UserEnum.NEW) Loading.Downloading.SetTipGroupId(1, 1);
		else Loading.Downloading.SetTipGroupId(1, 2);
		Loading.Downloading.SetActive(true);
		Loading.Downloading.SetTipVisible(true);
		Loading.Downloading.SetTotalVisible(false);
		Loading.Downloading.StartDownload();

		while (queue.IsPending)
		{
			yield return null;
		}
	}

	
	//-------------------------------------------------------------------------
	
	private IEnumerator DownloadFirstBundleAsync()
	{
		BundleManager.DownloadQueueRequest queue = BundleManager.Queue;

		// The prefix requests cover tips, UI, skill intros, language strings and data. One zip of
		// effect textures is requested by its path.
		queue.RequestStartsWith("tip");
		queue.RequestStartsWith("ui");
		queue.RequestStartsWith("skill_intro");
		queue.RequestStartsWith("string/language");
		queue.RequestStartsWith("levels_data");
		queue.RequestStartsWith("data");
        queue.RequestZipFiles("assets/_bundle/gameresource/fx/textures.zip");

		while (queue.IsPending)
		{
			yield return null;
		}
	}
	
	//-------------------------------------------------------------------------
	
	private IEnumerator DownloadSecondBundleAsync()
	{
		BundleManager.DownloadQueueRequest queue = BundleManager.Queue;
		
		// 신규유저는 추가로 받아야 한다. 기존 유저는 타이틀에서 전체 다운로드.
		if (userType == UserEnum.NEW)
		{
			// 옵션 -> 리소스 관리 등 최초로 볼 수 있는 씬들.
			queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.UNIT_PREVIEW);
			
			// 인게임 튜토리얼이 아닌경우 취약유닛 선정 씬 받아야 한다.
			queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TUTORIAL_LEADER_SELECT);
			
		}
		
		// Waits for the new-player scenes (nothing, for other players), then one more frame,
		// before deciding on the full download.
		while (queue.IsPending)
		{
			yield return null;
		}

		yield return null;

		// RequestAll is issued but not awaited here.
		if (userType == UserEnum.OLD || !InGameTutorialRuns())
		{
			queue.RequestAll();
		}
	}
	
	//-------------------------------------------------------------------------
	
	private static bool InGameTutorialRuns()
	{
		// Returns false when the contents state was never set, which counts the same as no in-game
		// tutorial.
		return MainSystem.contents != null && 
			MainSystem.contents.GetContentsState(MANAGED_CONTENTS.IN_GAME_TUTORIAL);
	}

	//-------------------------------------------------------------------------
	
	private void LoadData()
	{
		// Loads the configuration from the bundle data and hands it to GameBridge. Then it
		// extracts and loads the strings for the SDK language, replacing the ones loaded in Awake.
		MainSystem.config = ResourceManager.Load<Configuration>("data/Configuration.asset", true);
		
		UpdateVersion();

		GameBridge.LoadData(MainSystem.config);

		var currentLanguage = DraveLioDK.Language;

		StringTable.ExtractCsv(currentLanguage);
		StringTable.LoadLanguage(currentLanguage);
	}

	//-------------------------------------------------------------------------
	
	private void CheckUser()
	{
		DraveLioDK.ClearEvent();
		
		// While the title is active, a channel link result for loading or creating a connection
		// shows a message whose OK button returns to the logo scene.
		DraveLioDK.OnSelectingChannelConnectOptionSucceedEvent += type =>
		{
			switch(type)
			{
				case DraveLio.ChannelConnectOptionType.LoadChannelConnection:
					MainSystem.ui.main.Popup.CreatePopup<AlertPopup>().UpdateUI(AlertEnum.OK, "OPTION_ACCOUNT_LINK_MSG_3", false, MainSystem.ReturnToLogo);
					break;
				case DraveLio.ChannelConnectOptionType.CreateChannelConnection:
					MainSystem.ui.main.Popup.CreatePopup<AlertPopup>().UpdateUI(AlertEnum.OK, "OPTION_ACCOUNT_LINK_MSG_5", false, MainSystem.ReturnToLogo);
					break;
				default:
					break;
			}
		};

		this.infoStatusLabel.text = StringTable.Get("TITLE_CHECK_GAMESTART");

		MainSystem.user = null;
		
		// OLD players log in through the server. NEW players get a dummy user and either start the
		// in-game tutorial or, when it is off, have the tutorial recorded as complete and go to
		// the lobby. NONE takes no further step.
		if (this.userType == UserEnum.OLD)
		{
			this.VerifyAndLogin(string.Empty);
		}
		else if (this.userType == UserEnum.NEW)
		{
			MainSystem.user.InitDummy();

			if(MainSystem.contents.GetContentsState(MANAGED_CONTENTS.IN_GAME_TUTORIAL))
			{
				MainSystem.RunSystemCoroutine(this.NextLoadLevelTutorial());
			}
			else
			{
				MainSystem.user.MenuGuide.StepID = 1;
				
				NMLogSender.TutorialEnd (2);
				ThirdpartySDK.SendTutorialCompleteEvent(DraveLioDK.PlayerID);
				
				MainSystem.RunSystemCoroutine(this.NextLoadLevel());
			}
		}
	}
	
	//-------------------------------------------------------------------------

	private void VerifyAndLogin(string _nickname)
	{
		// Logs in with an empty nickname. On success, a non-empty gameinfo means there is an
		// unfinished match to rejoin; otherwise the player goes to the lobby.
		WWWHelper.VerifyAndLogin(_nickname, 0, delegate(WWWResponse.Login response)
		{
			if (WWWError.IsSuccess(response))
			{
				PortOpenStart.Apply(response.open_start == 1);
				RequestSyncClientCSV();
				
				if (!string.IsNullOrEmpty(response.gameinfo))
				{
					MainSystem.reconnect = GameSettingInfo.Create(response.gameinfo);
					Debug.LogWarning(Debug.Append("Title::VerifyAndLogin::Reconnect. Prev Level ID : ").Append(MainSystem.reconnect.levelid), null, LogFilter.SYSTEM);
					
					for (int i = 0; i < MainSystem.reconnect.deckinfo.Length; ++i)
					{
						DeckSettingInfo deck_info = MainSystem.reconnect.deckinfo[i];
						string clanname = string.Empty;
						int tier_code = 0;
						int faction = 0;
						int elo = 0;
						int ladder = 0;

						// Finds the user info for this deck's owner by usn. If several entries
						// match, the last one wins, and if none match the default values stay.
						for (int j = 0; j < MainSystem.reconnect.userinfo.Length; ++j)
						{
							if (MainSystem.reconnect.userinfo[j].usn == deck_info.usn)
							{
								clanname = MainSystem.reconnect.userinfo[j].clanname;
								tier_code = MainSystem.reconnect.userinfo[j].tier_code;
								faction = MainSystem.reconnect.userinfo[j].faction;
								elo = MainSystem.reconnect.userinfo[j].elo;
								ladder = MainSystem.reconnect.userinfo[j].ladder;
							}
						}

						MatchUserData userData = new MatchUserData(MainSystem.reconnect.deckinfo[i], clanname, tier_code, faction, elo, ladder);
						MainSystem.AddMatchUser(userData);

						if (userData.usn == MainSystem.usn)
						{
							// The player's own team comes from integer division of cardId by 1000:
							// a cardId of 2015 gives TeamType 2.
							UnitManager.ChooseTeam(userData.team, (TeamType) (userData.cardId / 1000));
						}
					}
					
					// This loop must run after the deck loop, because it compares against the
					// UnitManager.MyTeam set there. For each user of another faction, the first
					// card of their deck divided by 100000 gives OtherFaction, so 300123 gives 3.
					for (int i = 0; i < MainSystem.reconnect.userinfo.Length; ++i)
					{
						if ((int) UnitManager.MyTeam != MainSystem.reconnect.userinfo[i].faction)
						{
							for (int j = 0; j < MainSystem.reconnect.deckinfo.Length; ++j)
							{
								if (MainSystem.reconnect.userinfo[i].usn == MainSystem.reconnect.deckinfo[j].usn)
								{
									UnitManager.OtherFaction = (TeamType) (MainSystem.reconnect.deckinfo[j].cards[0] / 100000);
								}
							}
						}
					}

					// Clears the failed-retry flag before the reconnect. NextLoadLevelBattle sets
					// it again only when connects keep failing.
					MainSystem.gameStartInfo.failRetryConnectPvPServer = false;
					MainSystem.RunSystemCoroutine(this.NextLoadLevelBattle());
				}
				else
				{
					MainSystem.RunSystemCoroutine(this.NextLoadLevel());
				}

				return true;
			}
			
			return false;
		});
	}

	//-------------------------------------------------------------------------

	public void LostConnection()
	{
		// Disconnects the PvP client and shows the client lost-connection code in the network
		// error text. OK returns to the title.
		MainSystem.pvpClient.Disconnect();

		string message = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), NetworkError.LostConnection.GetErrorCode(ErrorGroup.Client));
		
		MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, message, false, delegate
		{
			MainSystem.ReturnToTitle();
		});
	}

	//-------------------------------------------------------------------------

	public void UpdateLatencyUI(int alarm, int low)
	{
	}

	//-------------------------------------------------------------------------

	public void RequestSyncClientCSV()
	{
		WWWHelper.RequestSyncClientCSV(delegate(WWWResponse.SyncClientCSV response)
                                       {
                                           if (WWWError.IsSuccess(response))
                                           {
                                               // A success with a null result syncs nothing but
                                               // still counts as handled.
                                               if (response.result != null)
                                               {
                                                   GameBridge.SyncCSVData(response.result);
                                               }
                                               
                                               return true;
                                           }
                                           
                                           return false;
                                       });
	}
	#endregion
	
	/// <summary>
	/// Starts as true. SignInAsync overwrites it just before SignIn is called.
	/// </summary>
	private bool isAutoConnectingTried = true;
}
