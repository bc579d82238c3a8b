/*
 * Drives the lobby scene: Awake starts an initialization coroutine, and Start positions the lobby
 * model and re-enables the back button. The initialization coroutine fills the mode, deck and
 * widget UI, creates or restores the account, and starts the reward effects. Battle buttons go
 * through StartBattle, which picks a scene-transition coroutine by mode: PvP reconnect, arcade,
 * tutorial training, training lobby or matchmaking. Each transition disables the back button and
 * locks camera events before changing level. Coroutine handles kept in fields let the tier-up,
 * battle-reward and popup sequences wait on one another. isFadeOut stops UI updates once the scene
 * starts fading out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DraveLio;
using TordeVia;
using SWFA.Port;

public partial class Lobby : SceneUIRoot, INetworkLatencySceneImpl, BundleManager.IPreparedScene
{
    /// <summary>
    /// Seconds each reward effect waits before its pack or icon is spawned; the pack effect waits
    /// this plus its own extra delay.
    /// </summary>
    [SerializeField]
    [Header("UI ANI")]
    private float StartDelay = 2f;
    [SerializeField]
    private float StarDelay = 0.3f;
    /// <summary>
    /// Seconds TierPopupCloseDirection waits after spawning the tier-up effect before it moves on
    /// to the first-promotion pack.
    /// </summary>
    [SerializeField]
    private float tierUpEffectDelay = 2f;

    [SerializeField]
    private UIToggle widgetTutoToggle;
    [SerializeField]
    private MenuGuideUI.TutorialRewardWidget widgetTuto;
    [SerializeField]
    private LobbyBanner widgetBanner;
    [SerializeField]
    private BattleModeItem widgetRankBattle;
    [SerializeField]
    private Transform widgetUnrankBattle;

    [SerializeField]
    private GameObject infoAreaLadderToggle;
    [SerializeField]
    private TierMark infoAreaTierMark;
    [SerializeField]
    private UILabel infoAreaRankingPointLabel;

    [SerializeField]
    private LeaderSelect deckAreaLeaderSelect;
    [SerializeField]
    private GameObject deckAreaToggle;
    [SerializeField]
    private UILabel[] deckAreaLevelLabel;
    [SerializeField]
    private UITable deckAreaNameTable;
    [SerializeField]
    private GameObject deckAreaLeaderNameToggle;
    [SerializeField]
    private UILabel deckAreaLeaderNameLabel;
    [SerializeField]
    private GameObject deckAreaUniqueNameToggle;
    [SerializeField]
    private UILabel deckAreaUniqueNameLabel;

    private Dictionary<int, DeckItem> deckDic = new Dictionary<int, DeckItem>();

    [SerializeField]
    private GameObject rewardPackGO;
    [SerializeField]
    private AddedCardItem addedCardItemPrefab;

    [SerializeField]
    public Collider2D vs2_Collider;

    [SerializeField]
    private AudioClip StarSe;

    [SerializeField, Header("등급 업 이펙트")]
    private GameObject tierUpEffectPrefab;
    [SerializeField]
    private Transform tierUpEffectRoot;
    [SerializeField]
    private AudioClip tierUpEffect_Se;
    [SerializeField, Header("첫 승급 축하 팩 연출")]
    private GameObject firstTierUpDirection;

    /// <summary>
    /// Handles to running coroutines so other code can wait on or stop them: ShowLobbyPopupAsync
    /// yields on the battle-reward handle, and InitAsync stops an older PvP check before starting a
    /// new one.
    /// </summary>
    private Coroutine showLobbyPopupCoroutine;
    private Coroutine showBattleRewardEffectCoroutine;
    private Coroutine checkPlayableCoroutine;
    

    /// <summary>
    /// Set by Fadeout; once true, deck clicks, the quit popup and the UI refresh after a table sync
    /// are skipped.
    /// </summary>
    bool isFadeOut = false;

    /// <summary>
    /// Write-only: when set true, the next Start leaves the back button locked, and Start then
    /// clears the flag so it applies only once.
    /// </summary>
    public bool DonotUnlockEsc
    {
        set
        {
            donotUnlockEsc = value;
        }
    }

    public Transform GetMenuGuideArea()
    {
        return menuGuideIcon.transform;
    }

    public Transform GetEventArea()
    {
        return eventIcon.transform;
    }

    [ContextMenu("TTT")]
    public void TTT()
    {

        var rewardData = new WWWResponse.RewardDatas();
    }

    /// <summary>
    /// Static, so recording is prepared at most once per run, even when the lobby is loaded again.
    /// </summary>
    static private bool prepareRecordingRequested = false;

    /// <summary>
    /// Banner icons start hidden until UpdateBannerIcon decides which to show, and InitAsync starts
    /// here so it runs alongside Start. When PortScreen.AtMost4By3 is true for the current screen
    /// size, the NGUI root's manual width is set to 1400.
    /// </summary>
    protected override void Awake()
	{
        base.Awake();
        NGUITools.SetActiveSelf(bannerIconRoot, false);

		StartCoroutine(InitAsync());

		if (PortScreen.AtMost4By3(Screen.width, Screen.height))
		{
			var uiRoot = GetComponent<UIRoot>();
			if (uiRoot)
			{
				uiRoot.manualWidth = 1400;
			}
		}
	}

	/// <summary>
	/// The faction is applied before base.Start so the tier and ranking labels are filled when the
	/// scene shows. After the base start finishes, the back button is re-enabled unless
	/// DonotUnlockEsc was set, and that flag is reset for the next time.
	/// </summary>
	protected override IEnumerator Start()
    {
        MainSystem.alarm.CheckClanApplicantNews();
		MainSystem.ShowBackground(true);

        MainSystem.ui.main.Model.MoveToFrame(PresetEnum.LOBBY);

		SetFaction(MainSystem.user.CurrentFactionId);
		yield return StartCoroutine(base.Start());
		AudioManager.SetFollowTransform(null);
		if (!donotUnlockEsc) BackButtonScope.Use = true;
		donotUnlockEsc = false;
	}

	/// <summary>
	/// Builds the tutorial AI opponent on the opposite team with the menu guide's difficulty, and
	/// registers it both as unit player data and as a match user. Its hero id is the AI leader card
	/// id times 100 plus a fixed star level of 1, e.g. leader card 3001 gives 300101. The AI key
	/// and difficulty are also written to trainingInfo.
	/// </summary>
	private void AddTutorialAiOppenent(PlayerData _playerData)
    {
        var aiPlayerData = new PlayerData();
        aiPlayerData.team = _playerData.team == TeamType.Light ? TeamType.Dark : TeamType.Light;

        var aiLevel = MainSystem.user.MenuGuide.GetAiLevelOfDifficulty();
        var aiInfo = GameBridge.GetAiInfo(5, aiPlayerData.team, aiLevel);
        aiPlayerData.usn = _playerData.usn + aiInfo.GetKey();

        const int DEFAULT_STAR_LEVEL = 1; // 임시 사용
        aiPlayerData.SetHeroID(aiInfo.LEADERCARD_ID * 100 + DEFAULT_STAR_LEVEL);

        aiPlayerData.nickname = StringTable.Get(aiInfo.NAME);
        aiPlayerData.slotIndex = 0;
        aiPlayerData.ladder_rank = _playerData.ladder_rank;
        aiPlayerData.isEscaped = false;
        aiPlayerData.accountLevel = 1;

        aiPlayerData.ai = true;
        UnitManager.AddPlayerData(aiPlayerData);

        MainSystem.AddMatchUser(new MatchUserData(aiPlayerData, 0, aiInfo, string.Empty));

        MainSystem.trainingInfo.aiID = aiInfo.GetKey();
        MainSystem.trainingInfo.aiDifficulty = aiLevel;
    }

    /// <summary>
    /// Camera events stay locked until the level change finishes. Bundles are unloaded and the
    /// screen faded in before switching, and the lobby model is hidden once the previous scene has
    /// been cleared.
    /// </summary>
    private IEnumerator NextLoadLevelTrainingModeLobby()
    {
        using (var disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            BackButtonScope.Use = false;

            BundleManager.UnloadBundle(false);
            yield return Loading.FadeInTransition();

            yield return MainSystem.RunSystemCoroutine
            (
                MainSystem.ChangeLevel(SceneEnum.TrainingModeLobby, OnClearPrevScene: () =>
                {
                    MainSystem.ui.main.Model.Hide();
                })
            );
        }
    }

    /// <summary>
    /// Enters the tutorial training battle in order: the local player and an AI opponent are
    /// registered and the team chosen, stage and map ids are resolved, and bundles and the level
    /// are queued. Only then does the scene change, followed by character loading and the map
    /// prefab.
    /// </summary>
    private IEnumerator NextLoadLevelTutorialTraining()
    {
        using (var disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            BackButtonScope.Use = false;

            MainSystem.ClearMatchUser();
            var leaderCardId = MainSystem.user.GetCurrentLeaderCardId();
            var leaderCardData = MainSystem.user.GetCard(leaderCardId);

            var myPlayerData = new PlayerData();
            myPlayerData.usn = MainSystem.usn;
            myPlayerData.team = (TeamType)MainSystem.user.CurrentFactionId;
            // Hero id is card id times 100 plus card level, e.g. card 2001 at level 3 gives
            // 200103.
            myPlayerData.SetHeroID(leaderCardId * 100 + leaderCardData.GetLevel());
            myPlayerData.slotIndex = 0;

            myPlayerData.ladder_rank = MainSystem.user.CurrentRankingPoint;
            myPlayerData.isEscaped = false;

            myPlayerData.nickname = MainSystem.user.Nick;
            myPlayerData.accountLevel = MainSystem.user.CurrentLevel;

            UnitManager.AddPlayerData(myPlayerData);
            MainSystem.AddMatchUser(new MatchUserData(myPlayerData, leaderCardData.GetFoilId(), null, MainSystem.user.ClanName));
            AddTutorialAiOppenent(myPlayerData);
            UnitManager.ChooseTeam(myPlayerData.team, TeamType.Unknown);

            var resourceLevel = 7;
            var stageOrder = 8;                
            var stageId = GameBridge.FindStageId(BattleEnum.Off_Training, TimerManager.currServerTime, out stageOrder);

            // FindStageId returns -1 when no stage matches; that branch falls back to resource
            // level 7 and order 8, while any other id takes its resource level from the stage
            // list.
            if (stageId == -1)
            {
                resourceLevel = 7;
                stageOrder = 8;
            }
            else
            {
                var stageData = GameBridge.GetStageList(stageId);
                var stage = stageData.RESOURCE_LEVEL;
                resourceLevel = stage;    
            }
            
            MainSystem.level.SetId(resourceLevel);
            MainSystem.level.SetStageId(stageId);

            // Old bundles are unloaded before the prepared training scene and the map are queued
            // and the level load begins.
            BundleManager.UnloadBundle(false);
            BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TRAINING_1);
            BundleManager.Queue.RequestMap(resourceLevel);
            MainSystem.level.LoadLevel(MainSystem.level.stageId, MainSystem.level.id);

            yield return Loading.FadeInTransition();

            yield return MainSystem.RunSystemCoroutine
            (
                MainSystem.ChangeLevel(SceneEnum.Training, OnClearPrevScene: () =>
                {
                    // Unlike the training-lobby transition, this one also unloads the lobby menu
                    // once the previous scene is cleared.
                    MainSystem.ui.main.Model.Hide();
                    MainSystem.ui.main.UnloadMenu();
                })
            );

           

            // Character loading starts only after the Training scene is active; the map prefab is
            // picked from the level id and the team chosen above.
            MainSystem.StartCharacterLoading();

            var battlePrefabName = MapInfo.GetMapPrefabName(MainSystem.level.id, UnitManager.MyTeam);
            yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(battlePrefabName));

            MainSystem.ShowBackground(false);
        }
    }       

	/// <summary>
	/// Used for modes that go through matchmaking. The menu and model are removed and the Match
	/// scene change is started on the system runner without being awaited; the single yield keeps
	/// the camera lock held for one frame.
	/// </summary>
	public override IEnumerator NextLoadLevel()
    {
        BackButtonScope.Use = false;

        using (var disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            // 로비 파괴
            MainSystem.ui.main.UnloadMenu();           
            MainSystem.ui.main.Model.Hide();

            MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));
            yield return null;
        }
    }

    /// <summary>
    /// Reconnects to a running PvP game in up to three attempts. Each attempt reinitializes the
    /// client, attaches handlers, connects to the saved reconnect address and polls every frame
    /// until the client reaches Login or fails. The handlers capture retryCount, so setting it to
    /// zero ends the loop after the current attempt. A failure on the final attempt returns to the
    /// title. After login, the load-level handler starts LoadBattle.
    /// </summary>
    IEnumerator NextLoadLevelBattle()
    {
        var retryCount = 3;
        var client = MainSystem.pvpClient;

        BackButtonScope.Use = false;

        // Pre-decrement gives attempts with retryCount 2, 1 and 0; the handlers treat 0 as the
        // final attempt.
        while (--retryCount >= 0)
        {
            client.Init();

            Action<ITCPClient> cb_connect = (_client) =>
            {
                if (client.state == TCPClientConnectState.Connected)
                    client.SendLogin();
                else
                {
                    if (retryCount == 0)
                    {
                        MainSystem.reconnect = null;
                        MainSystem.isCurrentProcessReconnect = false;

                        MainSystem.gameStartInfo.failRetryConnectPvPServer = true;
                        MainSystem.ReturnToTitle();
                    }
                }
            };
            client.onConnect += cb_connect;

            // A connect timeout only clears the reconnect state, while any other leave also calls
            // LeftServer; both set retryCount to 0, so no further attempt follows.
            Action<ITCPClient, Nettention.Proud.ErrorInfo> cb_leaveserver = (_client, error) =>
            {
                if (client.state == TCPClientConnectState.LeftServer)
                {
                    if (error.errorType == Nettention.Proud.ErrorType.ErrorType_ConnectServerTimeout)
                    {
                        retryCount = 0;
                        MainSystem.reconnect = null;
                        MainSystem.isCurrentProcessReconnect = false;
                    }
                    else
                    {
                        retryCount = 0;
                        MainSystem.reconnect = null;
                        MainSystem.isCurrentProcessReconnect = false;

                        LeftServer(client);
                    }
                }
                client.Disconnect();
            };
            client.onLeaveServer += cb_leaveserver;

            Action<ITCPClient, eErrorCode> cb_login = (_client, result) =>
            {
                if (client.state != TCPClientConnectState.Login)
                {
                    // A missing room or an ended game only disconnects, without returning to the
                    // title even on the last attempt.
                    if (result == eErrorCode.ErrorCode_GameRoom_NotExistRoom
                    || result == eErrorCode.ErrorCode_GameRoom_GameEnded)
                        client.Disconnect();
                    else
                    {
                        client.Disconnect();

                        if (retryCount == 0)
                        {
                            MainSystem.reconnect = null;
                            MainSystem.isCurrentProcessReconnect = false;
                            MainSystem.ReturnToTitle();
                        }
                    }
                }
            };
            client.onLoginResult += cb_login;

            Action<ITCPClient, int, int> cb_loadLevel = (_client, level, stageId) =>
            {
                MainSystem.level.SetId(level);
                MainSystem.level.SetStageId(stageId);
				// A ranked reconnect is stored as On_RankedMatch plus 100; every other mode is
				// used unchanged.
				var mode = (BattleEnum)(MainSystem.reconnect.mode == (int)BattleEnum.On_RankedMatch ? (int)BattleEnum.On_RankedMatch + 100 : MainSystem.reconnect.mode);
				MainSystem.level.SetMode(mode);
				MainSystem.RunSystemCoroutine(LoadBattle());
            };
            client.onLoadLevel += cb_loadLevel;

            client.Connect(MainSystem.reconnect.ip, MainSystem.reconnect.port);
			// Polls once per frame. An invalid client, or a left, refused or failed-login state,
			// counts as failure and Login as success; any other state keeps waiting.
			var clientValidState = TCPClientConnectState.Login;
			var loopCondition = true;
			while (loopCondition == true)
			{
				yield return null;
				if (client.IsValid == false)
				{
					clientValidState = TCPClientConnectState.LeftServer;
					loopCondition = false;
				}
				else
				{
					switch (client.state)
					{
						case TCPClientConnectState.Login:
						{
							clientValidState = TCPClientConnectState.Login;
							loopCondition = false;
							break;
						}
						default:
							break;
						case TCPClientConnectState.LeftServer:
						case TCPClientConnectState.DontConnect:
						case TCPClientConnectState.DontLogin:
						{
							clientValidState = TCPClientConnectState.LeftServer;
							loopCondition = false;
							break;
						}
					}
				}
			}

			yield return null;

			if (clientValidState == TCPClientConnectState.Login)
			{
				break;
			}

			// Half a second passes before the next attempt.
			yield return MainSystem.WaitSystemCoroutine(0.5f);
        }
    }

    /// <summary>
    /// Loads the game scene for a reconnected battle, with the level and stage ids already set by
    /// the load-level handler. The menu is unloaded only after the fade-in transition.
    /// </summary>
    IEnumerator LoadBattle()
    {
        using (var disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            BundleManager.UnloadBundle(false);
            MainSystem.level.LoadLevel(MainSystem.level.stageId, MainSystem.level.id);

            yield return Loading.FadeInTransition();

            MainSystem.ui.main.UnloadMenu();
            MainSystem.ui.main.Model.Hide();

            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Game));

            var battlePrefabName = MapInfo.GetMapPrefabName(MainSystem.level.id, UnitManager.MyTeam);
            yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(battlePrefabName));

            MainSystem.ShowBackground(false);
        }
    }

    #region ArcadeMode Level Load
    /// <summary>
    /// Moves to the arcade lobby, fading first when asked; without the fade it hides the arcade
    /// return menu instead. After a one-second pause it polls every second, for up to 15 seconds,
    /// until arcade mode data exists, then changes scene regardless. On load the arcade lobby is
    /// initialized from saved state data for modeType, else from that mode's data, else with
    /// defaults; dispose runs last.
    /// </summary>
    public IEnumerator LoadArcadeMode(bool fadeInEffect, Arcade.ModeType modeType, Action dispose = null)
    {
        using (var disableCameraEventScope = DisableCameraEventScope.Lock())
        using (var backButtonScope = BackButtonScope.Lock())
        {
            if (fadeInEffect)
            {
                yield return Loading.FadeInTransition();
            }

            if (!fadeInEffect)
                MainSystem.ui.main.Menu.HideArcadeReturnMenu();

            yield return new WaitForSeconds(1f);

            var checkTime = Time.realtimeSinceStartup;

            while ((MainSystem.user == null || MainSystem.user.arcade == null || MainSystem.user.arcade.modeDatas.Count <= 0) && (Time.realtimeSinceStartup - checkTime < 15f))
                yield return new WaitForSeconds(1f);
            
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.ArcadeModeLobby, OnFinishLoad: () =>
            {
                var arcadeModeLobby = MainSystem.ui.Get<ArcadeModeLobby>();

                if (modeType != Arcade.ModeType.None)
                {
                    var stateData = MainSystem.user.arcade.GetStateData(modeType);
                    if (stateData != null)
                    {
                        arcadeModeLobby.InitData(stateData);                        
                    }
                    else
                    {
                        var modeData = MainSystem.user.arcade.GetModeData(modeType);
                        if (modeData != null)
                        {
                            arcadeModeLobby.InitData(modeData.uniqueId, modeData.modeId);
                        }
                        else
                        {
                            arcadeModeLobby.InitData();
                        }
                    }
                }
                else
                {
                    arcadeModeLobby.InitData();
                }

                if (dispose != null) dispose();
            }));
        }
    }
	#endregion

	/// <summary>
	/// Closing an open team-play arena consumes the back press; otherwise the default handling
	/// applies.
	/// </summary>
	protected override bool OnBackButton()
	{
		if (TeamPlayArena.Close())
		{
			return true;
		}
		return base.OnBackButton();
	}

	/// <summary>
	/// Back navigation from the lobby only offers to quit, and does nothing once the scene is
	/// fading out.
	/// </summary>
	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        if (isFadeOut == false)
        {
            MainSystem.ui.main.Popup.CreateQuitPopup();
            yield return null;
        }
    }

    #region Update UI

    /// <summary>
    /// Refreshing the mode widget also syncs the team-play lobby with the ranked widget.
    /// </summary>
    public void UpdateModeUI()
    {
        widgetRankBattle.UpdateUI();
		TeamPlayLobby.Sync(this, widgetRankBattle);
    }

    public void UpdateDeckUI()
    {
        deckAreaLeaderSelect.UpdateDeckUI(true);

		// Labels come in pairs per faction: index i belongs to faction i / 2 + 1, and the XOR
		// shows the even label of the current faction and the odd label of every other faction.
		// With current faction 1, labels 0 and 3 show and labels 1 and 2 hide.
		for (int i = 0; i < deckAreaLevelLabel.Length; i++)
        {
            int factionId = i / 2 + 1;

            deckAreaLevelLabel[i].text = StringTable.GetLevel(MainSystem.user.GetLevel(factionId));
            deckAreaLevelLabel[i].gameObject.SetActive((factionId == MainSystem.user.CurrentFactionId) ^ (i % 2 == 1));
        }

        // A zero id means no card: its name label keeps the old text and UpdateNameTable hides
        // that row.
        int leaderCardId, uniqueCardId;
        MainSystem.user.GetLeaderAndUniqueCardIdForLobby(out leaderCardId, out uniqueCardId);

        if (leaderCardId != 0) deckAreaLeaderNameLabel.text = StringTable.GetCardName(leaderCardId);
        if (uniqueCardId != 0) deckAreaUniqueNameLabel.text = StringTable.GetCardName(uniqueCardId);
        // Deferred by a frame so the table repositions after the new label texts apply.
        StartCoroutine(UpdateNameTable(leaderCardId, uniqueCardId));

		MainSystem.ui.main.Model.Load(PresetEnum.LOBBY);
    }

    IEnumerator UpdateNameTable(int _leaderCardId, int _uniqueCardId)
    {
        // NameTable 에 적용될 값이 안바뀐 상태에서 호출될 수 있어서 Reposition 이전에 yield 를 한번 쉬어준다.
        yield return null;

        deckAreaUniqueNameToggle.SetActive(_uniqueCardId != 0);
        deckAreaLeaderNameToggle.SetActive(_leaderCardId != 0);
        deckAreaNameTable.Reposition();
    }

    /// <summary>
    /// An invalid account or a tier-0 user counts as tutorial: the tutorial widget shows, and the
    /// deck area, ladder info and banner hide. Menu tooltips are shown only once the menu exists.
    /// </summary>
    public void UpdateWidgetUI()
    {
        bool isTutorial = MainSystem.user.IsInvalid || MainSystem.user.MenuGuide.IsTier0();

        // 튜토리얼
        widgetTutoToggle.value = isTutorial;

        // 덱
        deckAreaToggle.SetActive(!isTutorial);

        // 티어
        infoAreaLadderToggle.SetActive(!isTutorial);

        widgetBanner.SetActive(!isTutorial);

        if (MainSystem.ui.main.Menu != null)
        {
            MainSystem.ui.main.Menu.ShowNewProductPromotionToolTip();
            MainSystem.ui.main.Menu.ShowSpecialEventToolTip();
        }

        if (isTutorial)
        {
            widgetTuto.UpdateUI();
        }
    }

    /// <summary>
    /// Shows the tier and ranking points stored for the given faction and refreshes the team-play
    /// lobby.
    /// </summary>
    public void SetFaction(int _factionId)
    {
        SetTier(MainSystem.user.GetTier(_factionId));
        SetRankingPoint(MainSystem.user.GetRankingPoint(_factionId));

		TeamPlayLobby.Refresh();
    }
    #endregion

    public void SetTier(int _value)
    {
        infoAreaTierMark.SetTier(_value);
    }

    public void SetRankingPoint(int _value)
    {
        infoAreaRankingPointLabel.text = StringTable.GetNumber("G", _value);
    }

    /// <summary>
    /// Entry point for battle buttons. Pending lobby popups are aborted and tier-0 users are forced
    /// into training. When a PvP reconnect is requested and reconnect data exists, match users are
    /// rebuilt from the saved decks and the reconnect coroutine starts. Otherwise the mode picks
    /// arcade, training (the tutorial battle for tier 0, the training lobby for everyone else) or
    /// matchmaking.
    /// </summary>
    public void StartBattle(BattleEnum _mode, bool tryReconnectPvP = false)
    {
        AbortShowingLobbyPopup();

        if (MainSystem.user.MenuGuide.IsTier0()) _mode = BattleEnum.Off_Training;

        MainSystem.level.SetMode(_mode);

        if (tryReconnectPvP && MainSystem.reconnect != null)
        {
            // Each saved deck is paired with the user info that has the same usn. If several
            // match, the last one wins; with none, clan, tier, faction, elo and ladder stay empty
            // or zero.
            for (int i = 0; i < MainSystem.reconnect.deckinfo.Length; i++)
            {
                var deck = MainSystem.reconnect.deckinfo[i];

                string clanname = string.Empty;
                int tier_code = 0;
                int faction = 0;
                int elo = 0;
                int ladder = 0;

                for (int j = 0; j < MainSystem.reconnect.userinfo.Length; j++)
                {
					if (MainSystem.reconnect.userinfo[j].usn == deck.usn)
					{
						clanname = MainSystem.reconnect.userinfo[j].clanname;
						tier_code = MainSystem.reconnect.userinfo[j].tier_code;
						faction = MainSystem.reconnect.userinfo[j].faction;
						elo = MainSystem.reconnect.userinfo[j].elo;
						ladder = MainSystem.reconnect.userinfo[j].ladder;
					}
                }
                
                var matchInfo = new MatchUserData(deck, clanname, tier_code, faction, elo, ladder);
                MainSystem.AddMatchUser(matchInfo);

                // Only the local user's entry decides the team.
                if (matchInfo.usn == MainSystem.usn) UnitManager.ChooseTeam(matchInfo.team, TeamType.Unknown);
            }

            MainSystem.RunSystemCoroutine(NextLoadLevelBattle());
        }
        else if (GameLevel.IsArcadeMode(MainSystem.level.mode))
        {
            MainSystem.RunSystemCoroutine(LoadArcadeMode(true, Arcade.ModeType.None));
        }
        else if (MainSystem.level.mode == BattleEnum.Off_Training)
        {
            if (MainSystem.user.MenuGuide.IsTier0())
            {
                MainSystem.RunSystemCoroutine(NextLoadLevelTutorialTraining());

            }
            else
            {
                MainSystem.RunSystemCoroutine(NextLoadLevelTrainingModeLobby());
            }
        }
        else
        {
            MainSystem.RunSystemCoroutine(NextLoadLevel());
        }
    }

    /// <summary>
    /// 해당 배틀 타입에 대응되는 BattleModeItem을 반환한다.
    /// </summary>
    public BattleModeItem GetBattleModeItem(BattleEnum _mode)
    {
        // Returns null for any other mode, which makes ShowBattleRewardEffectAsync play nothing.
        if (widgetRankBattle.BattleType == _mode) return widgetRankBattle;
        else if (_mode == BattleEnum.On_2vs2) return TeamPlayLobby.DuoItem;
        else return null;
    }

    #region Delegate
    private void OnNicknameConfirmed(string _nickname)
    {
        // Sends the nickname with the stored Tutorial.UnitID, which is 0 if it was never stored.
        WWWHelper.VerifyAndLogin(_nickname, DraveLioDK.GetInt("Tutorial.UnitID", 0), OnLoginResponse);
    }

    /// <summary>
    /// Ignored after Fadeout, so the selected deck stays put during scene exit.
    /// </summary>
    private void OnDeckClick(DeckItem _deck)
    {
        if (isFadeOut == false)
        {
            MainSystem.user.CurrentDeckId = _deck.DeckId;
            UpdateDeckUI();
        }
    }

    /// <summary>
    /// The summary is placed as a sibling of the pressed deck item, 160 units above the parent's
    /// origin.
    /// </summary>
    private void OnDeckLongPress(DeckItem _deck)
    {
        var summary = Summary.Show(_deck);
        summary.transform.parent = _deck.transform.parent;
        summary.transform.localScale = Vector3.one;
        summary.transform.localPosition = Vector3.up * 160f;
    }

    public void OnFactionMarkClick()
    {
        MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.DeckEdit);
    }

    public void OnRankingClick()
    {
        LadderRankingUI.RankingPopup.Show();
    }

    public void OnTierInfoClick()
    {
        LadderRankingUI.TierPopup.Show(MainSystem.user.CurrentTier, false);
    }

    /// <summary>
    /// The team-play lobby gets the click first; only when it declines does the click start a
    /// battle.
    /// </summary>
    private void OnBattleModeClick(BattleModeItem _item, bool tryReconnectPvP)
    {
        if (TeamPlayLobby.OnArenaClick(_item, tryReconnectPvP))
        {
            return;
        }
        StartBattle(_item.BattleType, tryReconnectPvP);
    }

    /// <summary>
    /// While the PvP retry flag is set, asks for game info every 30 seconds. A successful response
    /// with an empty gameinfo clears the flag and refreshes the mode UI, which ends the loop at its
    /// next check.
    /// </summary>
    private IEnumerator checkPlayablePvP()
    {
        while (MainSystem.gameStartInfo.failRetryConnectPvPServer == true)
        {
            //failRetryConnectPvPServer가 true => 게임서버 접속 재시도 30초 마다 한번씩 상태 체크
            yield return new WaitForSeconds(30f);

            WWWHelper.GetGameInfo(_response =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    //gameinfo.csv 서버가 살아나서, 다시 PVP 할 수 있는 환경
                    if (string.IsNullOrEmpty(_response.gameinfo) == true)
                    {
                        //failRetryConnectPvPServer가 true였으나
                        //게임 서버 접속이 가능해며 Pvp 모드 사용 가능해짐
                        MainSystem.gameStartInfo.failRetryConnectPvPServer = false;
                        UpdateModeUI();
                    }
                    return true;
                }
                return false;
            });
        }
    }
    #endregion

    /// <summary>
    /// On success, applies the open-start flag, starts the client table sync, clears popups, copies
    /// the global AutoCard option into the per-account key and refreshes the mode and deck UI. A
    /// duplicated nickname shows a toast and also returns true; any other error returns false.
    /// </summary>
    bool OnLoginResponse(WWWResponse.Login _response)
    {
        if (WWWError.IsSuccess(_response))
        {
            PortOpenStart.Apply(_response.open_start == 1);
            SyncClientTables();

            MainSystem.ui.main.Popup.ClearPopup();

            DraveLioDK.SetBool("Option.AutoCard", DraveLioDK.GetGlobalBool("Option.AutoCard", false));
            
            UpdateModeUI();
            UpdateDeckUI();

            return true;
        }
        else if (WWWError.IsError(_response, WWWError.DuplicatedNickname))
        {
            MainSystem.ui.main.Popup.CreateToast("NICKNAME_MSG_OVERLAP");
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The callback can run after the lobby is destroyed or while it fades out. Unity's null check
    /// on this and the isFadeOut check keep the UI refresh off then, while the CSV data is still
    /// applied.
    /// </summary>
    void SyncClientTables()
    {
        WWWHelper.RequestSyncClientCSV(_response =>
        {
            if (WWWError.IsSuccess(_response))
            {
                if (_response.result != null)
                {
                    GameBridge.SyncCSVData(_response.result);

                    if (this != null && isFadeOut == false)
                    {
                        UpdateModeUI();
                        UpdateDeckUI();
                    }
                }

                return true;
            }

            return false;
        });
    }

    /// <summary>
    /// Also aborts the lobby popup chain, so no popup starts during the transition.
    /// </summary>
    public override void Fadeout()
    {
        isFadeOut = true;
        AbortShowingLobbyPopup();

        base.Fadeout();
    }

    /// <summary>
    /// Wires deck click actions and fills the UI first, then handles a missing account. It waits
    /// for the menu with camera events locked, and then for a valid user. After that it starts the
    /// PvP recheck, guide popup, battle-mode clicks, reward effect, review prompt and recording
    /// preparation.
    /// </summary>
    private IEnumerator InitAsync()
    {
        deckAreaLeaderSelect.EnableDeckClickAction = UpdateDeckUI;

        deckAreaLeaderSelect.DisableDeckClickAction = (item) =>
        {
            MainSystem.ui.main.Popup.CreateToast("DECK_LOCK_DESC");
        };

        UpdateModeUI();
		UpdateDeckUI();
        UpdateWidgetUI();


        MainSystem.ui.main.Model.MoveToFrame(PresetEnum.LOBBY);

        // 계정이 없으면 생성한다
        if (MainSystem.user.IsInvalid)
        {
            if (Loading.IsVisibleCachedGameObject == true)
            {
                Loading.FadeOutTransition();
            }
            // 튜토리얼 씬인 TutorialUnit에서 타이틀로 돌아왔을 때
            // Tutorial.UnitID가 잘못된 값이 넘어가는 버그 해결
            if (DraveLioDK.GetInt("Tutorial.UnitID", 0) == 0 && MainSystem.user.MenuGuide.IsExceptionalTutorialStep == false)
            {
                MainSystem.RunSystemCoroutine(ReturnTutorial());
                MainSystem.user.MenuGuide.IsExceptionalTutorialStep = true; // 예외처리 된 튜토리얼 단계임을 표시
            }
            else
            {
                StartCoroutine(CreateAccountAsync());
            }
        }

        // 기타 Canvas UI세팅이 될 때까지 FadeIn을 멈추자.
        using (var disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            while (MainSystem.ui.main.Menu == null)
            {
                yield return null;
            }
        }

        while (MainSystem.user.IsInvalid) yield return null;

        UpdateWidgetUI();

        if (MainSystem.gameStartInfo.failRetryConnectPvPServer == true)
        {
            //failRetryConnectPvPServer가 true => 게임서버 접속 재시도
            if (checkPlayableCoroutine != null)
            {
                StopCoroutine(checkPlayableCoroutine);
                checkPlayableCoroutine = null;
            }
            checkPlayableCoroutine = StartCoroutine(checkPlayablePvP());
        }

        ShowMenuGuidePopup();

        widgetRankBattle.OnClickEvent += OnBattleModeClick;

        // Without a tier move, the battle-reward effect starts now; with one,
        // TierPopupCloseDirection starts it after the tier effects.
        if (MainSystem.user.Delayed.TierMove == DelayedData.TIER_MOVE.NONE)                 showBattleRewardEffectCoroutine = StartCoroutine(ShowBattleRewardEffectAsync(MainSystem.user.Delayed.BattleReward));

        if (MainSystem.ui.main.Menu.IsInitialized == true)
        {
            //ShowLobbyPopup로 넘어가지 않기 때문에 직접 호출
            MainSystem.ui.main.Menu.RefreshInfo();
        }

		// A pending review trigger shows the review view once and is then cleared.
		if (DraveLioDK.GetBool("GoodReview.IsTriggered", false))
		{
			UIView.Show(Review.REVIEW, (_result) => { });
			DraveLioDK.SetBool("GoodReview.IsTriggered", false);
		}

		// 전투 녹화 기능 준비
		if (!prepareRecordingRequested)
		{
			// Preparation needs recording support and the user's recording option; once requested,
			// the static flag skips it on later lobby loads.
			if (GameBridge.IsRecordingAvailable())
			{
				if (DraveLioDK.GetBool("Option.Recording", false))
				{
					GameBridge.PrepareRecording();
					prepareRecordingRequested = true;
				}
			}
		}
	}

	public void UpdateAfterOnRefreshInfoResponse()
    {
        UpdateModeUI();
        UpdateBannerIcon();
        RefreshBanner();
    }

    /*** 배너 연출 ***/
    public void UpdateBannerIcon()
    {
        // Icons stay hidden for invalid or tier-0 users. The event icon needs one of four ongoing
        // events, and the booster icon needs a daily supply term or term 1.
        var isInvalid = MainSystem.user.IsInvalid || MainSystem.user.MenuGuide.IsTier0();

        if (MainSystem.user.GameEvent.CreditBooster.IsOngoing() ||
            MainSystem.user.GameEvent.Token.CurrentEvent.IsOngoing() ||
            MainSystem.user.GameEvent.BoardGame.IsOngoing() ||
            MainSystem.user.GameEvent.Consume.IsOngoing())
        {
            NGUITools.SetActiveSelf(eventIcon, !isInvalid);
            MainSystem.alarm.CheckConsumptionNews();
        }
        else
        {
            NGUITools.SetActiveSelf(eventIcon, false);
        }

        var boostOngoing = false;
        if (MainSystem.user.IsDailySupplyTermActivated())
        {
            boostOngoing = true;
        }
        else if (MainSystem.user.IsTermActivated(1))
        {
            boostOngoing = true;
        }
        NGUITools.SetActiveSelf(boosterIcon, boostOngoing && !isInvalid);

        var currMissionInfo = MainSystem.mission.CurrentMenuGuideMission;
        // The guide icon shows unless the current mission is the group mission itself or is in the
        // Receive state.
        bool notReceiveYet = (currMissionInfo.CurMissionInfo == currMissionInfo.CurGroupMissionInfo || currMissionInfo.CurrentMissionState == Mission.MissionState.Receive) ? false : true;
        
        if (notReceiveYet == true)
        {
            NGUITools.SetActiveSelf(menuGuideIcon, true);
        }
        else
        {
            NGUITools.SetActiveSelf(menuGuideIcon, false);
        }

		NGUITools.SetActiveSelf(superLeagueIcon, MainSystem.server.feature.superLeague_yn);

		// Repositioned after the toggles so the layout follows the icons just shown or hidden.
		_iconTable.Reposition();
        NGUITools.SetActiveSelf(bannerIconRoot, !isInvalid);
    }

    /// <summary>
    /// Runs only while the out-game tutorial content is on and no guide popup is open. The async
    /// part waits for an empty popup stack, then shows the first-group guide if one is pending and
    /// marks a save point.
    /// </summary>
    public void ShowMenuGuidePopup()
    {
        if (MainSystem.contents.GetContentsState(MANAGED_CONTENTS.OUT_GAME_TUTORIAL) && MainSystem.ui.main.Popup.IsOpened<MenuGuideUI.MenuGuidePopup>() == false)
        {
            StartCoroutine(ShowMenuGuidePopupAsync());
        }
    }

    private IEnumerator ShowMenuGuidePopupAsync()
    {
        while (MainSystem.ui.main.Popup.IsEmpty == false)
        {
            yield return null;
        }

        var menuGuideGroup1Enum = MainSystem.user.MenuGuide.GetGroup1();
        if (menuGuideGroup1Enum != null)
        {
            MainSystem.user.MenuGuide.SetCheck(MenuGuideUI.CheckEnum.SAVEPOINT);
            MainSystem.ui.main.Popup.CreatePopup<MenuGuideUI.MenuGuidePopup>().UpdateUI(menuGuideGroup1Enum);
        }
    }

#region MenuGuideFinish
    [SerializeField]
    [Header("이벤트 아이콘")]
    private GameObject bannerIconRoot;
    [SerializeField]
    private GameObject eventIcon;
    [SerializeField]
    private GameObject boosterIcon;
    [SerializeField]
    private GameObject menuGuideIcon;
	[SerializeField]
	private GameObject superLeagueIcon;
	[SerializeField]
	UITable _iconTable;

    /// <summary>
    /// menuGuideFinish stays non-null after its first start, so ShowMenuGuideFinish shows the
    /// finish popup at most once per lobby instance.
    /// </summary>
    Coroutine menuGuideFinish;
    Coroutine missionCompleteProc;
    bool donotUnlockEsc;

    public void ShowMenuGuideFinish()
    {
        if (menuGuideFinish == null && MainSystem.ui.main.Popup.IsOpened<MenuGuideUI.MenuGuidePopup>() == false)
            menuGuideFinish = StartCoroutine(MenuGuideFinishAsync());
    }

    private IEnumerator MenuGuideFinishAsync()
    {
        while (MainSystem.ui.main.Popup.IsEmpty == false)
        {
            yield return null;
        }
        // 튜토리얼 끝!
        MainSystem.ui.main.Popup.CreatePopup<MenuGuideUI.MenuGuidePopup>().UpdateGuideQuestUI((int)MenuGuideUI.GroupEnum.MenuGuideQuest_END);
        UpdateBannerIcon();
    }
    #endregion
    /// <summary>
    /// At guide step 1, every card is removed, iterating backward so removals don't shift the
    /// indices still to visit, and the step becomes 2. After the popup stack clears, login is
    /// requested with a random number string as nickname when the step is 2 or higher.
    /// </summary>
    private IEnumerator CreateAccountAsync()
    {
        // 가이드 튜토리얼에서 타이틀로 돌아온경우 카드리스트에 무언가가 남아 있을 수도 있으니까 타이틀에서는 튜토리얼전까지 밀어버리자
        if (MainSystem.user.MenuGuide.StepID == 1)
        {
            for (int i = MainSystem.user.CardList.Count - 1; i >= 0; i--)
            {
                CardData data = MainSystem.user.CardList.GetAt(i);
                MainSystem.user.CardList.Remove(data.GetCardId());
            }

            MainSystem.user.MenuGuide.StepID = 2;
        }

        while (MainSystem.ui.main.Popup.IsEmpty == false)
        {
            yield return null;
        }

        if (MainSystem.user.MenuGuide.StepID >= 2)
            WWWHelper.VerifyAndLogin(string.Empty + UnityEngine.Random.value.ToString(), DraveLioDK.GetInt("Tutorial.UnitID", 0), OnLoginResponse);
    }

    /// <summary>
    /// Waits for an empty popup stack, sets tutorial mode, then fades in and switches to the
    /// tutorial scene after unloading the menu and hiding the model.
    /// </summary>
    public IEnumerator ReturnTutorial()
    {
        while (MainSystem.ui.main.Popup.IsEmpty == false)
        {
            yield return null;
        }

        // SceneEnum.TutorialUnit 로 가는 상황에서는 UI창이 전부 사라졌으므로 뒤로가기를 막아도 무방.
        BackButtonScope.Use = false;

        MainSystem.level.SetMode(BattleEnum.Off_Tutorial);
        using (var disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            yield return Loading.FadeInTransition();
            MainSystem.ui.main.UnloadMenu();
            MainSystem.ui.main.Model.Hide();
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.TutorialUnit));
        }
    }

    /// <summary>
    /// Waits for the menu, then StartDelay plus _delay, spawns a pack sprite at the start position
    /// and hands it to the menu's reward effect. The menu returns how long the effect takes, and
    /// this coroutine waits that long, so callers can yield on it until the pack animation ends.
    /// </summary>
    private IEnumerator ShowPackEffectAsync(Vector3 startPosition, string _spriteName, float _delay = 0f)
    {
        while (MainSystem.ui.main.Menu == null)
        {
            yield return null;
        }

        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(StartDelay));
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(_delay));

        var pack = ResourceManager.Instantiate(rewardPackGO, transform);
        pack.transform.localScale = Vector3.one;
        pack.transform.position = startPosition;
        Util.SetSpriteName(pack.GetComponentInChildren<UISprite>(), _spriteName);

        float delay = MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Pack, pack.gameObject);
        AudioManager.PlaySFX2D(StarSe, AudioLoopType.NonLoop);

        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(delay));
    }

    /// <summary>
    /// Unlike the pack effect, this waits its delays before the menu check and does not wait for
    /// the effect to end. Gold and cash use the reward icon, cards get a card item child, and event
    /// tokens use the token's small coin image when the property exists; any other type keeps the
    /// pack sprite.
    /// </summary>
    private IEnumerator ShowRewardEffectAsync(ProductEnum _type, int _rewardValue, int _rewardCount, Vector3 _startPos, float _delay = 0f)
    {
        yield return new WaitForSeconds(StartDelay);
        yield return new WaitForSeconds(_delay);

        while (MainSystem.ui.main.Menu == null)
        {
            yield return null;
        }

        var visualObject = ResourceManager.Instantiate(rewardPackGO, transform);
        visualObject.transform.localScale = Vector3.one;
        visualObject.transform.position = _startPos;

        switch (_type)
        {
            case ProductEnum.Gold:
            case ProductEnum.Cash:
                {
                    Util.SetSpriteName(visualObject.GetComponentInChildren<UISprite>(), VictoryReward.GetRewardIcon((int)_type));
                    break;
                }
            case ProductEnum.Card:
                {
                    var obj = ResourceManager.Instantiate(addedCardItemPrefab, visualObject.transform);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    obj.FinishRotateCard();
                    obj.UpdateCardUI(_rewardValue, 0, 0, false);
                    break;
                }
            case ProductEnum.EventToken:
                {
                    var _eventTokenPro = GameBridge.GetTokenEventProperty(_rewardValue);

                    if (_eventTokenPro != null)
                    {
                        Util.SetSpriteName(visualObject.GetComponentInChildren<UISprite>(), _eventTokenPro.COIN_IMG_SMALL);
                    }
                    break;
                }
        }

        MainSystem.ui.main.Menu.ShowRewardEffect(_type, visualObject.gameObject);

        AudioManager.PlaySFX2D(StarSe, AudioLoopType.NonLoop);
    }

    /// <summary>
    /// Plays the stored battle rewards from the center of the matching mode widget, or nothing if
    /// there is no such widget. Only the pack coroutine is kept and awaited at the end; the token,
    /// gold, cash and card effects run on their own, with cards started 0.25 seconds apart. The
    /// reward data is cleared after every effect has started.
    /// </summary>
    public IEnumerator ShowBattleRewardEffectAsync(DelayedData.BattleRewardData _event)
    {
        var _item = GetBattleModeItem(_event.BattleType);

        if (_item == null)
        {
            yield break;
        }

        var _coroutineList = new Coroutine[2]; // Pack, WildCard

        if (_event.PackId != 0)
        {
            PackProperty _pack = GameBridge.GetPack(_event.PackId);
            string _spriteName = "CARDPACK_01"; // 기본 스프라이트
            if (_pack != null)
            {
                _spriteName = _pack.RESOURCE;
            }
            _coroutineList[0] = StartCoroutine(ShowPackEffectAsync(_item.GetCenterPosition(), _spriteName));

        }

        if (_event.EventToken > 0)
        {
            StartCoroutine(ShowRewardEffectAsync(ProductEnum.EventToken, _event.EventTokenId, _event.EventToken, _item.GetCenterPosition()));
        }

        if (_event.Gold > 0)
        {
            StartCoroutine(ShowRewardEffectAsync(ProductEnum.Gold, 0, _event.Gold, _item.GetCenterPosition()));
        }

        if (_event.Cash > 0)
        {
            StartCoroutine(ShowRewardEffectAsync(ProductEnum.Cash, 0, _event.Cash, _item.GetCenterPosition()));
        }

        if (_event.CardList.Count > 0)
        {
            for (int i = 0; i < _event.CardList.Count; i++)
            {
                yield return new WaitForSeconds(0.25f);
                StartCoroutine(ShowRewardEffectAsync(ProductEnum.Card, _event.CardList[i].Id, _event.CardList[i].Count, _item.GetCenterPosition()));
            }

            
            Menu menu = MainSystem.ui.main.Menu;
            if (menu != null)
            {
                // The card list goes to the deck-upgrade tooltip check before the reward data is
                // cleared below.
                menu.CheckDeckUpgradeTooltip(_event.CardList);
            }
            
        }

        _event.Clear();

        foreach (Coroutine _coroutine in _coroutineList)
        {
            if(_coroutine != null)
                yield return _coroutine;
        }
    }

    IEnumerator ShowWildCardPopup()
    {
        yield return null;
    }

    private void ShowMissionChangedAlarm()
    {
        var menu = MainSystem.ui.main.Menu;
        if (menu == null)
        {
            return;
        }
        menu.alertSystem.AsyncMissionAlert();
    }

    /// <summary>
    /// Counts owned cards of the deck's faction, taking the faction as deck id / 100 and a card's
    /// faction as card id / 1000 (deck 203 and card 2015 both give 2). The guide shows only if the
    /// deck's slot count is no more than that card count. Slots minus empty slots picks the group:
    /// 6 gives UnlockSlot7, 7 gives UnlockSlot8, and anything else keeps UnlockSlot7.
    /// </summary>
    private IEnumerator ShowSlotUnlockGuidePopupAsync(int _deckId)
    {
        while (MainSystem.ui.main.Popup.IsEmpty == false)
        {
            yield return null;
        }

        var factionId = _deckId / 100;
        var factionCardCount = 0;
        for (var i = 0; i < MainSystem.user.CardList.Count; i++)
        {
            if (MainSystem.user.CardList.GetAt(i).GetCardId() / 1000 == factionId)
            {
                factionCardCount++;
            }
        }

        var deckInfo = MainSystem.user.GetDeckInfo(_deckId);
        var haveEmptySlotInDeck = MainSystem.user.haveEmptySlotInDeck(_deckId);

        if (deckInfo.Count <= factionCardCount)
        {
            MenuGuideUI.GroupEnum _enum = MenuGuideUI.GroupEnum.UnlockSlot7;
            switch (deckInfo.Count - haveEmptySlotInDeck)
            {
                case 6:
                    _enum = MenuGuideUI.GroupEnum.UnlockSlot7;
                    break;

                case 7:
                    _enum = MenuGuideUI.GroupEnum.UnlockSlot8;
                    break;
            }

            MainSystem.ui.main.Popup.CreatePopup<MenuGuideUI.MenuGuidePopup>().UpdateUI(_enum);
        }
    }

    /// <summary>
    /// Does nothing for null data; otherwise waits for an empty popup stack before opening the
    /// starter package popup.
    /// </summary>
    private IEnumerator ShowStarterPackagePopupAsync(ProductData data)
    {
        if (data != null)
        {
            while (MainSystem.ui.main.Popup.IsEmpty == false)
            {
                yield return null;
            }
            MainSystem.ui.main.Popup.CreatePopup<ShopUI.StarterPackagePopup>().UpdateUI(data);
        }
    }

    private IEnumerator ShowNickNameGuidePopupAsync()
    {
        while (MainSystem.ui.main.Popup.IsEmpty == false)
        {
            yield return null;
        }
        MenuGuideUI.GroupEnum _enum = MenuGuideUI.GroupEnum.NicknameChange;
        MainSystem.ui.main.Popup.CreatePopup<MenuGuideUI.MenuGuidePopup>().UpdateUI(_enum);
    }

    #region 티어 승급 팝업 연출 이펙트

    Coroutine tierPopupCloseDirectionRoutine;

    /// <summary>
    /// Restarts the tier direction, stopping a run already in progress; ShowLobbyPopupAsync waits
    /// on the stored handle.
    /// </summary>
    public void OnTierPopupCloseDirection(List<Menu.UnlockEnum> _unlockList, DelayedData.TIER_MOVE moveMode)
    {
        if (tierPopupCloseDirectionRoutine != null)
        {
            StopCoroutine(tierPopupCloseDirectionRoutine);
        }
        tierPopupCloseDirectionRoutine = StartCoroutine(TierPopupCloseDirection(_unlockList, moveMode));
    }
    /// <summary>
    /// Does nothing without a tier move. Otherwise, a tier-up with CurrentTier / 100 above 1 (e.g.
    /// 305 gives 3) plays the effect with camera events locked. A pending first-promotion reward
    /// then shows its pack popup and is cleared and logged. Last, the battle-reward effect starts,
    /// the one InitAsync skipped because of the tier move.
    /// </summary>
    IEnumerator TierPopupCloseDirection(List<Menu.UnlockEnum> _unlockList, DelayedData.TIER_MOVE moveMode)
    {
        if (moveMode == DelayedData.TIER_MOVE.NONE)
        {
            // 승급이 없었다면 pass
        }
        else
        {
            using (var disableCameraEventScope = DisableCameraEventScope.Lock())
            {
                if (MainSystem.user.CurrentTier / 100 > 1 && moveMode == DelayedData.TIER_MOVE.TIER_UP)
                {
                    UnityEngine.Object.Instantiate(tierUpEffectPrefab, tierUpEffectRoot);
                    AudioManager.PlaySFX2D(tierUpEffect_Se, AudioLoopType.NonLoop);
                    yield return SWCoroutineManager.WaitForSeconds(tierUpEffectDelay);
                }
            }
            if (MainSystem.user.Delayed.First_promotion_reward != null)
            {
                NGUITools.SetActiveSelf(firstTierUpDirection, true);
                yield return SWCoroutineManager.WaitForSeconds(1.5f);
                // 팝업 오픈
                // 팩 연출
                long _gold = MainSystem.user.Delayed.First_promotion_reward.added_gold;
                long _cash = MainSystem.user.Delayed.First_promotion_reward.added_cash;
                List<CustomRewardCard> _cards = new List<CustomRewardCard>();
                List<WWWResponse.AddedCard> _addedCards = MainSystem.user.Delayed.First_promotion_reward.card_list;
                for (int i = 0; i < _addedCards.Count; i++)
                {
                    // 타입 2는 쓰지 않음
                    _cards.Add(new CustomRewardCard(_addedCards[i].RewardCardId, _addedCards[i].RewardCount, 0));
                }
                int packId = MainSystem.user.Delayed.First_promotion_reward.pack_id;
                // The pack resource name uses the pack id's last two digits, zero-padded, e.g.
                // pack 1203 gives CARDPACK_TIER_03.
                string _packResourceName = string.Format("CARDPACK_TIER_{0:D2}", packId % 100);
                // 승급 팩 지급
                while (MainSystem.ui.main.Popup.IsEmpty == false)
                {
                    yield return null;
                }
                OpenPopup.Show(_packResourceName, new CustomRewardCardPack(_gold, _cash, 0, 0, 0, _cards));
                
                // 끝
                NGUITools.SetActiveSelf(firstTierUpDirection, false);
                // Cleared once the popup is shown; the log call then records the pack id and its
                // cards.
                MainSystem.user.Delayed.First_promotion_reward = null;
                NMLogSender.GetTierUpCardPack(packId, _cards.ToArray());
                yield return null;
                while (MainSystem.ui.main.Popup.IsEmpty == false)
                {
                    yield return null;
                }
            }

			showBattleRewardEffectCoroutine = StartCoroutine(ShowBattleRewardEffectAsync(MainSystem.user.Delayed.BattleReward));
        }
    }

    #endregion

    #region ProudNet

    /// <summary>
    /// Disconnects the match client and shows an OK-only error with the client lost-connection
    /// code; confirming it returns to the title.
    /// </summary>
    public void LostConnection()
    {
        MainSystem.matchClient.Disconnect();

        string message = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), NetworkError.LostConnection.GetErrorCode(ErrorGroup.Client));

        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, message, false, _onOkEvent: () =>
        {
            MainSystem.ReturnToTitle();
        });
    }

    public void UpdateLatencyUI(int alarm, int low)
    {

    }
    #endregion

    /// <summary>
    /// The prepared-scene hook returns a new, empty PreparedScene.
    /// </summary>
    BundleManager.PreparedScene BundleManager.IPreparedScene.Prepare()
    {
        return new BundleManager.PreparedScene();
    }

	/// <summary>
	/// Aborting on disable also disposes the popup iterator, which releases any camera-event scope
	/// it holds.
	/// </summary>
	void OnDisable()
	{
        AbortShowingLobbyPopup();
	}

	/// <summary>
	/// On resume, a clan member's history is cleared and requested again in full; on pause,
	/// InvokeRequestHistory is called instead.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause == false)
		{
			if (MainSystem.clanClient.HasClan == true)
			{
				MainSystem.user.clanData.ClearHistory();

				MainSystem.clanClient.SendRequestHistory(eClanHistoryType.All);
			}
		}
		else
		{
			if (MainSystem.clanClient.HasClan == true)
			{
				MainSystem.clanClient.InvokeRequestHistory();
			}
		}
	}

    public void OnClickUnRankedMatch()
    {
		MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.UnRankedMatch));
    }

	public void OnClickGuideBtn()
	{
		MainSystem.alarm.ClearMenuGuideNews();
		MainSystem.ui.main.Popup.CreatePopup<Mission.MenuGuideQuestPopup>().UpdateUI();
	}

    #region BoostBanner
    [SerializeField]
    private UILabel creditBoostLabel;
    [SerializeField]
    private UILabel creditBoostTimeLabel;
    [SerializeField]
    private UILabel[] boostLabels;
    [SerializeField]
    private UILabel[] boostTimeLabels;

    private BetterList<TermData> boostDataList;

    /// <summary>
    /// Collects daily supply terms sorted by expiry, latest first, then term 1 if active, and fills
    /// one label per term. Labels past the list's end are hidden, and terms beyond the label count
    /// get no label. For expiries 100 and 300 the comparer returns 200 for (100, 300), so 300 comes
    /// first.
    /// </summary>
    public void UpdateBoostLabel()
    {
        if (boostDataList == null)
        {
            boostDataList = new BetterList<TermData>();
        }
        boostDataList.Clear();

        {
            var data = MainSystem.user.FindDailySupplyTermService();
            if (data.size > 0)
            {
                data.Sort((l, r) =>
                {
                    return (int)(r.ExpireTime.Value - l.ExpireTime.Value);
                });
                boostDataList.AddRange(data.ToArray());
            }
        }

        if (MainSystem.user.IsTermActivated(1))
        {
            var data = MainSystem.user.FindTermService(1);
            if (data != null)
            {
                boostDataList.Add(data);
            }
        }
        for (int i = 0, count = boostLabels.Length; i < count; i++)
        {
            var isActivate = i < boostDataList.size;
            if (isActivate == true)
            {
                SetBoostLabel(i, boostDataList[i]);
            }
            NGUITools.SetActiveSelf(boostLabels[i].gameObject, isActivate);
        }
    }
    /// <summary>
    /// Goods id 1 gets the premium booster name; other ids use the shop product's text key, and the
    /// label is left as it is when no product is found. The time label shows the time left until
    /// the term expires.
    /// </summary>
    private void SetBoostLabel(int _index, TermData _term)
    {
        if (boostLabels.Length > _index)
        {
            if ((int)_term.GoodsId == 1)
            {
                boostLabels[_index].text = StringTable.GetProductName(ProductEnum.PremiumBooster, (int)_term.GoodsId);
            }
            else
            {
                ProductData _product = MainSystem.shop.GetProductData((int)_term.GoodsId);
                if (_product != null)
                {
                    boostLabels[_index].text = StringTable.GetGoods(_product.TextKey);
                }
            }
        }
        if (boostTimeLabels.Length > _index)
        {
            var _timeSpan = new LeftTimer(_term.ExpireTime.Value);
            boostTimeLabels[_index].text = _timeSpan.LeftTimeText;
        }
    }
    #endregion

    public void OnClickEventBtn()
    {
        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            MainSystem.ui.main.Popup.CreatePopup<EventListUI.EventListPopup>().UpdateUI();
        });
    }

	public void OnClickAttendanceBtn()
	{
        MainSystem.ui.main.Popup.CreatePopup<AttendanceUI.AttendanceEventListPopup>().UpdateUI();
    }

    #region Refresh Banner

    /// <summary>
    /// Skipped for invalid or tier-0 users. When the banner data is marked as changed, it is
    /// fetched again and the widget updated after the response; otherwise the widget is updated
    /// from the existing data.
    /// </summary>
    public void RefreshBanner()
    {
        if (MainSystem.user.IsInvalid || MainSystem.user.MenuGuide.IsTier0())
        {
            return;
        }

		if (MainSystem.banner.IsChanged)
		{
			WWWHelper.RefreshRollingBanner(_response =>
			{
				if (WWWError.IsSuccess(_response))
				{
					MainSystem.banner.SetBanner(_response);

					if (widgetBanner != null)
					{
						widgetBanner.UpdateUI();
					}
					return true;
				}
				return false;
			});
		}
		else
		{
			if (widgetBanner != null)
			{
				widgetBanner.UpdateUI();
			}
		}
    }
    #endregion
}
