/*
 * Plays back a recorded match by reading packets in order from ReplaySystem.PacketData and
 * flushing each one to ReplaySystem once the replay clock reaches its time. The static Load
 * coroutine resets match state, flushes the packets that come before the first LevelResourceData
 * packet, and loads the level. Start then flushes that packet and runs the intro, and Update
 * advances processTime and flushes every packet that has come due. The packet cursor, the
 * entity-to-slot maps and the replay metadata set by PrepareReplay are static, so the static Load
 * and the scene instance share them. The class also handles back and pause input, the result
 * popups, AR relocalization, and reporting views and likes through web calls.
 */
using System.Collections.Generic;
using AR;
using TordeVia;
using System.Collections;
using UnityEngine;
using static ReplayViewsManager;

/// <summary>
/// Scene controller for replays; its overrides of the SingleModeGame getters return the replay's
/// own per-slot UI systems instead of a single set.
/// </summary>
public class Replay : SingleModeGame
{
    /// <summary>
    /// The type chooses the result popup (Betting gets its own), which view call SendViews makes,
    /// and whether a like can be sent (only TvArena).
    /// </summary>
    public enum PlayType
    {
        Unknown,
        Normal,
        TvArena,
        Betting,
        LocalFile
    }

    /// <summary>
    /// The next packet not yet flushed; null means the stream is exhausted, and Update and
    /// SkipToGameOver stop on it.
    /// </summary>
    static IngamePacketData.PacketData packetData = null;
    /// <summary>
    /// Index of packetData in ReplaySystem.PacketData; each read pre-increments it, so it always
    /// names the packet held in packetData.
    /// </summary>
    static int packetReadOffset = 0;

    [SerializeField] private InGamePausePopup pausePopup = null;
    [SerializeField] private IngameDetailBattleReport replayBattleReport = null;
    [SerializeField] private IngameReplayResult resultPopup = null;
    [SerializeField] private BettingUI.IngameBettingResult bettingResultPopup = null;
    [SerializeField] private IngameReplayControl replayControls = null;

    [SerializeField] private GameObject replayCardGroupRoot = null;
    /// <summary>
    /// This array and the system arrays below it are indexed by the slot index taken from
    /// entityIdToSlotIndex.
    /// </summary>
    [SerializeField] private GameObject[] replayCardGroup = null;
    [SerializeField] private SelectCardSystem[] replaySelectCardSystem = null;
    [SerializeField] private RegenGauageSystem[] replayRegenGauageSystem = null;
    [SerializeField] private LeadershipSystem[] replayLeadershipSystem = null;
    [SerializeField] private SkillControlSystem[] replaySkillControlSystem = null;
    [SerializeField] private EnergyBoostIcon[] replayEnergyBoostIcon = null;

    [SerializeField] private FollowCamera.CameraData cameraData = null;
    [SerializeField] private GameObject chatBTN = null;

    public int ReplayGameStartTime => replayGameStartTime;
    public int LastPacketTime => lastPacketTime;

    public float ProcessTime => processTime;

    /// <summary>
    /// True while the camera follows a chosen hero; dragging the view or ChangePlayerHero(null)
    /// clears it.
    /// </summary>
    private bool useFollowCamera = true;

    private static Replay.PlayType replayType = Replay.PlayType.Normal;

    public static bool fromEditorGUI = false;

    /// <summary>
    /// ReplaySystem time when the intro finished; while it is zero or less, Update flushes nothing,
    /// so playback waits for the intro.
    /// </summary>
    private int replayGameStartTime;

    /// <summary>
    /// Packet time of the last packet handled by Update or SkipToGameOver.
    /// </summary>
    private int lastPacketTime;

    private ReplayViewsManager rvm;
    public InGamePausePopup PausePopup { get { return pausePopup; } }

    public bool UseFollowCamera { get { return useFollowCamera; } }

    public ListMap<int, int> GetSlotIndexToEntityId() { return slotIndexToEntityId; }

    /// <summary>
    /// Seconds of replay played so far; Update compares it in milliseconds against each packet's
    /// offset from GameStartTime.
    /// </summary>
    private float processTime;

    /// <summary>
    /// Slots are handed out in the order AddEntityIdMap is called, so the first entity added gets
    /// slot 0.
    /// </summary>
    private static ListMap<int, int> slotIndexToEntityId = new ListMap<int, int>();

    private static ListMap<int, int> entityIdToSlotIndex = new ListMap<int, int>();

    /// <summary>
    /// FocusUsn captured at the end of Start; a reload and both result popups restore it, returning
    /// focus to the starting viewpoint.
    /// </summary>
    public static long cacheStartUsn = 0;

    static string replayId;

    static int replayTier;

    static long replayDate;

    static int replayMode;

    static private bool isArEnabled = false;

    public static bool IsEnableMatchUI = false;

    /// <summary>
    /// Stores the replay's metadata in statics so the next replay scene reads it: Start reads the
    /// AR flag, and SendViews and SendLike read the id, type, tier and date.
    /// </summary>
    public static void PrepareReplay(string _id, PlayType _type, int _tier, long _date, int _mode, bool _isArEnabled = false)
    {
        Replay.replayId = _id;
        Replay.replayType = _type;
        Replay.replayTier = _tier;
        Replay.replayDate = _date;
        Replay.replayMode = _mode;
        Replay.isArEnabled = _isArEnabled;
    }

    public static PlayType GetReplayType()
    {
        return Replay.replayType;
    }

    public static bool IsArEnabled()
    {
        return Replay.isArEnabled;
    }

    /// <summary>
    /// Moves every card group down to y = -1000 and raises only the entity's slot to y = 0; an
    /// unmapped entity id leaves all groups where they are.
    /// </summary>
    public void ActiveCardGroup(int entityID)
    {
        if(entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            DeactiveAllCardGroup();
            var slotIndex = entityIdToSlotIndex[entityID];
            replayCardGroup[slotIndex].transform.SetLocalPositionY(0);
        }
    }

    void DeactiveAllCardGroup()
    {
        for (int i = 0; i < replayCardGroup.Length; i++)
            replayCardGroup[i].transform.SetLocalPositionY(-1000);
    }

    /// <summary>
    /// Maps the entity to its slot and returns that slot's system; an unmapped entity, or a slot at
    /// or past the array length, falls back to element 0 (for example, slot 3 with two elements
    /// returns [0]).
    /// </summary>
    public override SelectCardSystem GetSelectCardSystem(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            var slotIndex = entityIdToSlotIndex[entityID];
            if(replaySelectCardSystem.Length > slotIndex)
                return replaySelectCardSystem[slotIndex];
        }
        return replaySelectCardSystem[0];
    }

    /// <summary>
    /// Same slot lookup and fallback to element 0 as GetSelectCardSystem.
    /// </summary>
    public override RegenGauageSystem GetRegenGauageSystem(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            var slotIndex = entityIdToSlotIndex[entityID];
            if (replaySelectCardSystem.Length > slotIndex)
                return replayRegenGauageSystem[slotIndex];
        }
        return replayRegenGauageSystem[0];
    }

    /// <summary>
    /// Same slot lookup and fallback to element 0 as GetSelectCardSystem.
    /// </summary>
    public override LeadershipSystem GetLeadershipSystem(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            var slotIndex = entityIdToSlotIndex[entityID];
            if (replaySelectCardSystem.Length > slotIndex)
                return replayLeadershipSystem[slotIndex];
        }
        return replayLeadershipSystem[0];
    }

    /// <summary>
    /// Same slot lookup and fallback to element 0 as GetSelectCardSystem.
    /// </summary>
    public override SkillControlSystem GetSkillControlSystem(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            var slotIndex = entityIdToSlotIndex[entityID];
            if (replaySelectCardSystem.Length > slotIndex)
                return replaySkillControlSystem[slotIndex];
        }
        return replaySkillControlSystem[0];
    }

    /// <summary>
    /// Same slot lookup and fallback to element 0 as GetSelectCardSystem.
    /// </summary>
    public override EnergyBoostIcon GetEnergyBoostIcon(int entityID)
    {
        if (entityIdToSlotIndex.ContainsKey(entityID) == true)
        {
            var slotIndex = entityIdToSlotIndex[entityID];
            if (replaySelectCardSystem.Length > slotIndex)
                return replayEnergyBoostIcon[slotIndex];
        }
        return replayEnergyBoostIcon[0];
    }

    /// <summary>
    /// Static so it can run before the replay scene exists; with reload set it reloads the current
    /// level instead of changing scene, and it restores the starting focus.
    /// </summary>
    public static IEnumerator Load(bool reload = false)
    {
        using (DisableCameraEventScope.Lock())
        {
            UnitManager.PlayerDatas.Clear();
            MainSystem.ClearMatchUser();
            ClearEntityIdMap();

            if (MainSystem.ui.current != null)
            {
                BackButtonScope.Use = false;
            }
            MainSystem.ui.main.Popup.ClearPopup();

            // Restarts the cursor at the first packet, so playback always begins from the start of
            // the recording.
            packetReadOffset = 0;
            packetData = ReplaySystem.PacketData.GetData(packetReadOffset);
            // Packets before the first LevelResourceData are flushed in order; the loop stops with
            // packetData on that packet, still not flushed, or on null if there is none.
            while (packetData != null && packetData.GetPacketType() != IngamePacketData.DataType.LevelResourceData)
            {
                ReplaySystem.FlushPacket(packetData);
                packetData = ReplaySystem.PacketData.GetData(++packetReadOffset);
            }
           
            // Focus is restored before the team lookup so that a reload rebuilds teams from the
            // original viewpoint.
            if (reload)
                MainSystem.FocusUsn = cacheStartUsn;
            TeamType teamType = GetTeamTypeByUsn(MainSystem.FocusUsn);
            ReplaySystem.SetTeamType(teamType);
            MatchUserData? matchUserData;
            TeamType otherTeamType = teamType;
            // Integer division of cardId by 1000 gives the other team's value (2345 gives 2); when
            // the user is not found, both teams stay the same.
            if (MainSystem.GetMatchUserData(MainSystem.FocusUsn, out matchUserData))
            {
                otherTeamType = (TeamType)(matchUserData.Value.cardId / 1000);
            }
            UnitManager.ChooseTeam(teamType, otherTeamType);

            // Each match user whose team differs from MyFaction sets OtherFaction from decks[0] /
            // 100000, so the last such user in the list wins.
            for (int i = 0; i < MainSystem.matchUserList.Count; i++)
            {
                if (UnitManager.MyFaction != MainSystem.matchUserList[i].team)
                {
                    UnitManager.OtherFaction = (TeamType)(MainSystem.matchUserList[i].decks[0] / 100000);
                }
            }

            BundleManager.UnloadBundle();
            MainSystem.level.LoadLevel(MainSystem.level.stageId, MainSystem.level.id);

            yield return Loading.FadeInTransition(0f, 0.5f, true);

            // The focus is set again after the fade, just before the reload starts.
            if (reload)
            {
                MainSystem.FocusUsn = cacheStartUsn;
                yield return MainSystem.RunSystemCoroutine(MainSystem.ReloadLevel());
            }
            else
            {
                // The callback runs during the scene change; it hides the main model and menu and
                // rebroadcasts an anchor reset to the UI.
                yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Replay, null, delegate
                {
                    MainSystem.ui.main.Model.Hide();
                    MainSystem.ui.main.UnloadMenu();
                    UIRoot.Broadcast("ResetAndUpdateAnchors");
                }));
            }

            MainSystem.StartCharacterLoading();

            // The map prefab depends on both the level id and MyTeam, so it is chosen only after
            // ChooseTeam above.
            string mapPrefabName = MapInfo.GetMapPrefabName(MainSystem.level.id, UnitManager.MyTeam);
            yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(mapPrefabName));
            IsEnableMatchUI = false;
            MainSystem.ShowBackground(false);
        }
    }

    /// <summary>
    /// Hides the replay UI until it is needed: OnPlayIntroProc shows the battle report, and
    /// OnDemoStartGame shows the controls and the pause button.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.rvm = ReplayViewsManager.Load();

        replayBattleReport.gameObject.SetActive(false);
        replayControls.gameObject.SetActive(false);
        DeactiveAllCardGroup();
        this.chatBTN.SetActive(false);

        pausePopup.SetVisiblePauseButton(false);
        pausePopup.SetActiveButtonGroup(false);
    }

    protected override IEnumerator Start()
    {
        MainSystem.level.SetMode(BattleEnum.Replay);

        // Kept in a field instead of a using block because the lock must outlive Start;
        // OnPlayIntroProc, OnDemoStartGame or OnDestroy releases it, whichever runs first.
        disableCameraEventScope = DisableCameraEventScope.Lock();
		using (Loading.LoadingScope.Lock())
		{
			yield return base.StartCoroutine(base.Start());
			yield return null;

			if (isArEnabled)
			{
				AR.BattleViewer _instance = AR.BattleViewer.GetInstance();
				_instance.SetFollowCamera(followCamera.GetCamera());
				_instance.StartViewer();
			}

			// Stays inside the loading scope until the map has loaded, so the loading lock covers
			// the whole wait.
			while (!isCompletedLoadMap)
			{
				yield return null;
			} 
		}

        // stopping is read before the flush, so the LevelResourceData packet is the last one
        // flushed and packetData ends on the packet after it; when Load left the cursor on that
        // packet, the loop runs once.
        bool stopping = false;
        do
        {
            stopping = packetData.GetPacketType() == IngamePacketData.DataType.LevelResourceData;
            ReplaySystem.FlushPacket(packetData);
            packetData = ReplaySystem.PacketData.GetData(++packetReadOffset);
        } while (stopping == false);

        // The camera data is converted for the Dark team before it is applied.
        if (UnitManager.MyTeam == TeamType.Dark)
        {
            followCamera.ConvertDarkCamera(cameraData);
        }
        followCamera.SetCameraData(FollowCamera.eMode.All, cameraData);

        if (isArEnabled == true)
        {
            BattleViewer.GetInstance().SetMapTheme(0);
        }
        
        Loading.FadeOutTransition(0f, 0.5f, false);
        StartIntroPlaymaker();
        MainSystem.level.map.StartBGM();
        cacheStartUsn = MainSystem.FocusUsn;
        processTime = 0f;

        // In AR the pause button group stays hidden and the popup moves to the UI_AlwaysPass
        // layer; otherwise the button group is shown.
        if (pausePopup != null)
        {
            if (isArEnabled == true)
            {
                pausePopup.SetActiveButtonGroup(false);
                NGUITools.SetLayer(pausePopup.gameObject, LayerEnum.UI_AlwaysPass.ToValue());
            }
            else
            {
                pausePopup.SetActiveButtonGroup(true);
            }
        }
    }

    /// <summary>
    /// Closes an open pause popup and releases the camera lock if the intro or game start has not
    /// already released it, then runs base cleanup last.
    /// </summary>
    protected override void OnDestroy()
    {
        if (pausePopup != null && pausePopup.Opened())
            pausePopup.Close();

        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Dragging while following a hero detaches the camera from that hero before the base class
    /// handles the drag.
    /// </summary>
    public override void OnDragStart()
    {
        if (followCamera.IsFollowing == true)
        {
            ChangePlayerHero(null);
            useFollowCamera = false;
        }

        base.OnDragStart();
    }

    /// <summary>
    /// In AR, resuming restarts relocalization, stopping any run already under way, but only while
    /// no result is shown, the game is not over and the map is running. Without AR, pausing opens
    /// the pause popup (activating its object first) and resuming closes it only while
    /// BackButtonScope.Use is false.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (isArEnabled == true)
		{
			if (resultPopup.IsVisible == false && isGameOver == false && pause == false)
			{
				if (relocalizeCoroutine != null)
				{
					StopCoroutine(relocalizeCoroutine);
				}

				if (MainSystem.level.map != null && MainSystem.level.map.IsRunning == true)
				{
					relocalizeCoroutine = StartCoroutine(RelocalizeAsync());
				}
			}
		}
		else
		{
			if (pause == true)
			{
				if (resultPopup.IsVisible == false && isGameOver == false)
				{
                    if(pausePopup.gameObject.activeSelf == false)
                    {
                        pausePopup.gameObject.SetActive(true);
                    }
                    if (pausePopup.Opened() == false)
                    {
                        pausePopup.Open();
                    }
                }
			}
			else
			{
				if (BackButtonScope.Use == false)
				{
					if (pausePopup.gameObject.activeSelf == true)
					{
						if (pausePopup.Opened() == true)
						{
							pausePopup.Close();
						}
					}
				}
			}
		}
    }

    /// <summary>
    /// Leaves the replay for the previous scene. The time scale weight is reset to 1 so a replay
    /// speed setting does not carry over, and the AR viewer is destroyed only after the fade hides
    /// the screen.
    /// </summary>
    public override IEnumerator NextLoadLevel()
    {
        using (DisableCameraEventScope.Lock())
        using (BackButtonScope.Lock())
        {
            resultPopup.ClosePopup();
			MainSystem.ui.main.Popup.ClearPopup();
            MainSystem.level.StopGame();
            TimerManager.timeScaleWeight = 1f;

            yield return Loading.FadeInTransition(0f, 0.5f, true);

			if (isArEnabled)
			{
				if (relocalizeCoroutine != null)
				{
					StopCoroutine(relocalizeCoroutine);
				}

				AR.BattleViewer.DestroyInstance();
			}

			BundleManager.UnloadBundle();

            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(MainSystem.GetPrevScene(), null, delegate
            {
                UnitManager.PlayerDatas.Clear();
                UnitManager.entityMaskList.Clear();
                UnitManager.isInitializedCardInventory.Clear();
                MainSystem.level.Unload();
            }));
        }
    }

    /// <summary>
    /// Back navigation from inside the scene toggles the pause popup instead of leaving.
    /// </summary>
    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        pausePopup.OnPauseButtonClick();
        yield return null;
    }

    /// <summary>
    /// Tears down the level, entities, exhibits and projectile tables, then runs Load(true), which
    /// resets the packet cursor and replays from the first packet.
    /// </summary>
    public IEnumerator ReLoadLevel()
    {
        using (DisableCameraEventScope.Lock())
        {
            MainSystem.ui.main.Popup.ClearPopup();
            MainSystem.level.StopGame();
            TimerManager.timeScaleWeight = 1f;

            UnitManager.PlayerDatas.Clear();
            UnitManager.entityMaskList.Clear();
            UnitManager.isInitializedCardInventory.Clear();
            MainSystem.level.Unload();

            UnitManager.ClearAllEntity();
            UnitManager.ClearAllExhibit();
            Projectile.ClearCreateTable();
            Projectile.ClearBlockData();

            yield return MainSystem.RunSystemCoroutine(Load(true));
        }
    }

    /// <summary>
    /// Polls the intro FSM every frame until it finishes, then enables the back button, releases
    /// the camera lock and sets replayGameStartTime, which lets Update begin flushing packets.
    /// </summary>
    private IEnumerator OnPlayIntroProc()
    {
        while (introFSM.Fsm.Finished == false)
        {
            yield return null;
        }

        introFSM.gameObject.SetActive(false);
        BackButtonScope.Use = true;
        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }

        replayBattleReport.gameObject.SetActive(true);
        replayBattleReport.Init(ReplaySystem.MainTeamType);
        replayGameStartTime = ReplaySystem.GetTime();
    }

    /// <summary>
    /// The result popup coroutines are started on the scene runner and not awaited, so this
    /// coroutine ends at once.
    /// </summary>
    protected override IEnumerator FinishPresent()
    {
        Loading.ShowFade(false);
        Loading.ShowLoading(false);

        introFSM.gameObject.SetActive(false);

        if (replayType == PlayType.Betting)
        {
            MainSystem.RunSceneCoroutine(OpenBettingResultPopUp(isSkipToGameOver));
        }
        else
        {
            MainSystem.RunSceneCoroutine(OpenReplayResultPopUp());
        }
        yield return null;
    }

    /// <summary>
    /// Set by SkipToGameOver and passed to the betting result popup.
    /// </summary>
    private bool isSkipToGameOver;

    /// <summary>
    /// Waits openResultDelayedTime, restores the starting focus, opens the popup and re-enables
    /// back, which OnGameOverDetail disabled.
    /// </summary>
    public IEnumerator OpenBettingResultPopUp(bool _isSkip)
    {
        yield return MainSystem.WaitSceneCoroutine(openResultDelayedTime);
        MainSystem.FocusUsn = cacheStartUsn;
        bettingResultPopup.OpenPopup(_isSkip);

        BackButtonScope.Use = true;
        yield return MainSystem.WaitSceneCoroutine(0.1f);

        Loading.ShowFade(false);
    }

    public IEnumerator OpenReplayResultPopUp()
    {
        yield return MainSystem.WaitSceneCoroutine(openResultDelayedTime);
        MainSystem.FocusUsn = cacheStartUsn;
        resultPopup.OpenPopup();

        BackButtonScope.Use = true;
        yield return MainSystem.WaitSceneCoroutine(0.1f);
        AudioManager.PlayBGM(preset.resultWinBgm, false);
        Loading.ShowFade(false);
    }

    /// <summary>
    /// Switches from the intro to live playback: it shows the play UI and replay controls, starts
    /// the game, sets the play camera, releases the camera lock if still held and shows the pause
    /// button.
    /// </summary>
    public void OnDemoStartGame(ITCPClient _client, string gameKey)
    {
        ingameInfo.alert.AddMessage("INGAME_MSG_03", 10f, NoticePosition.Start);

        ShowNormalUI();
        ShowEmotionRoot();

        RepotionBattleInfoBTN();

        replayControls.gameObject.SetActive(true);
        replayControls.SetGameSpeedValue();

        MainSystem.level.StartGame();
        ingameInfo.InitForStartGame();
        SetPlayModeCamera();

        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }
        pausePopup.SetVisiblePauseButton(true);
    }

    /// <summary>
    /// Resets the time scale, closes and hides the pause popup, and hides the replay UI before the
    /// game-over presentation runs; back input stays off until a result popup re-enables it.
    /// </summary>
    public void OnGameOverDetail(int winFaction, List<PktLeaderBattleRecord> leaderBattleRecords)
    {
        TimerManager.timeScaleWeight = 1f;
        if (pausePopup != null)
        {
            if (pausePopup.Opened())
            {
                pausePopup.Close();
            }
            pausePopup.gameObject.SetActive(false);
        }

        // winFaction is cast straight to TeamType.
        this.WinnerTeam = (TeamType)winFaction;
        GameOverDetailImpl();

        replayCardGroupRoot.SetActive(false);
        replayBattleReport.gameObject.SetActive(false);
        replayControls.gameObject.SetActive(false);

        UpdatePlayerData(leaderBattleRecords);
        UpdateGameScoreData(leaderBattleRecords);

        FollowCamera.Active.OnEndGame();

        GameOverPresentation_Start_ForReplay();

        BackButtonScope.Use = false;
    }

    /// <summary>
    /// Drives playback. Each frame adds the frame time to processTime and flushes every packet now
    /// due, so several packets can flush in one frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (replayGameStartTime <= 0 || packetData == null) { return; }

        float deltaTime = Time.deltaTime;
        // For no-leader modes deltaTime is multiplied by (2 - PlaySpeedRate): a rate of 0.5 gives
        // 1.5 × deltaTime, and a rate of 1 leaves it unchanged.
        if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode) && MainSystem.level.stageConfig != null)
            deltaTime += deltaTime * (1f - (float)MainSystem.level.stageConfig.Etc.PlaySpeedRate);

        processTime += deltaTime;
        // Example: with GameStartTime 1000, a packet at 3500 has offset 2500 and flushes once
        // processTime reaches 2.5 s; the cast truncates, so 2.4999 s gives 2499 and waits.
        while ((packetData.GetPacketTime() - ReplaySystem.Loader.GameStartTime) <= (int)(processTime * 1000))
        {
            lastPacketTime = packetData.GetPacketTime();
            ReplaySystem.FlushPacket(packetData);

            packetData = ReplaySystem.PacketData.GetData(++packetReadOffset);
            if (packetData == null) { break; }
        }
    }

    /// <summary>
    /// Picks the intro FSM event from the battle type, using Blue for the Light faction and Red
    /// otherwise; an unlisted type sends no event, but the intro still starts and OnPlayIntroProc
    /// still waits for the FSM to finish.
    /// </summary>
    private void StartIntroPlaymaker()
    {
        introFSM.gameObject.SetActive(true);
        string entryName = string.Empty;
        switch (ReplaySystem.BattleEnum)
        {
            case BattleEnum.Arcade_1vs1:
            case BattleEnum.Clan_Friendly_1vs1:
            case BattleEnum.Off_Tutorial:
            case BattleEnum.Off_Training:
                entryName = "1VS1";
                break;
            case BattleEnum.On_1vs1:
            case BattleEnum.Arcade_Draft:
            case BattleEnum.Arcade_EnergyBoost:
            case BattleEnum.Arcade_TotalWar:
                entryName = UnitManager.MyFaction == TeamType.Light ? "Blue_1VS1" : "Red_1VS1";
                break;
            case BattleEnum.On_2vs2:
            case BattleEnum.Arcade_2vs2:
            case BattleEnum.Clan_Friendly_2vs2:
            case BattleEnum.Clan_Other_2vs2:
                entryName = "nVSn";
                break;
        }
        if (string.IsNullOrEmpty(entryName) == false)
        {
            introFSM.SendEvent(entryName);
        }
        SWCoroutineManager.StartSWCoroutine(this, OnPlayIntroProc(), null);
    }

    /// <summary>
    /// Betting replays always consume back and press OK only when their result popup is visible
    /// with back enabled. Otherwise back toggles pause while no result is shown, then confirms the
    /// result; the base handler runs only when pausePopup is null and no result is visible.
    /// </summary>
    protected override bool OnBackButton()
    {
        if (replayType == Replay.PlayType.Betting)
        {
            if (bettingResultPopup.IsVisible && bettingResultPopup.IsBackEnabled())
                bettingResultPopup.OnClick_OK();
            return true;
        }
        else if (pausePopup != null && resultPopup.IsVisible == false)
        {
            pausePopup.OnPauseButtonClick();
            return true;
        }
        else if (resultPopup.IsVisible)
        {
            resultPopup.OnClick_OK();
            return true;
        }
        return base.OnBackButton();
    }

    /// <summary>
    /// Plays the pause popup's child UIPlaySound instead of the base sound, and plays nothing when
    /// there is none.
    /// </summary>
    protected override void OnBackButtonPlaySound()
    {
        if (pausePopup != null)
        {
            var pausePopupUIPlaySound = pausePopup.GetComponentInChildren<UIPlaySound>();
            if (pausePopupUIPlaySound)
                pausePopupUIPlaySound.Play();
        }
    }

    /// <summary>
    /// A unit moves focus, tracer, camera target, audio follow and report selection to that unit's
    /// player; null clears the hero and camera target and selects -1 in the report.
    /// </summary>
    public void ChangePlayerHero(Unit unit)
    {
        if (unit != null)
        {
            MainSystem.FocusUsn = unit.playerData.usn;
            UnitManager.ChangePlayerHero(unit);
            UnitManager.SetActiveTracer(MainSystem.FocusUsn);
            FollowCamera.Active.SetTarget(unit.transform);
            AudioManager.SetFollowTransform(unit.transform);
            replayBattleReport.SetSelectItem(MainSystem.FocusUsn);
            useFollowCamera = true;
        }
        else
        {
            UnitManager.ChangePlayerHero(null);
            FollowCamera.Active.SetTarget(null);
            replayBattleReport.SetSelectItem(-1);
            useFollowCamera = false;
        }
    }

    /// <summary>
    /// With packetData null and replayGameStartTime 0, Update does nothing until Load and the intro
    /// set them again.
    /// </summary>
    public void ResetPlayDaya()
    {
        packetData = null;
        packetReadOffset = 0;
        replayGameStartTime = 0;
        lastPacketTime = 0;
        processTime = 0.0f;
    }

    /// <summary>
    /// The slot is the current count, so calls give slots 0, 1, 2 in order; both maps are written
    /// together so each stays the inverse of the other.
    /// </summary>
    public static void AddEntityIdMap(int entityId)
    {
        int slotIndex = slotIndexToEntityId.Count;
        slotIndexToEntityId.Add(slotIndex, entityId);
        entityIdToSlotIndex.Add(entityId, slotIndex);
    }

    /// <summary>
    /// Called by Load so slots are reassigned from 0 for each loaded replay.
    /// </summary>
    public static void ClearEntityIdMap()
    {
        slotIndexToEntityId.Clear();
        entityIdToSlotIndex.Clear();
    }

    /// <summary>
    /// Walks all remaining packets, moving lastPacketTime and processTime to each one (a packet at
    /// 61000 with start 1000 gives 60.0 s), but flushes only GameOver packets; it ends with
    /// packetData null, which stops Update.
    /// </summary>
    public void SkipToGameOver()
    {
        isSkipToGameOver = true;
        while (packetData != null)
        {
            lastPacketTime = packetData.GetPacketTime();
            processTime = (packetData.GetPacketTime() - ReplaySystem.Loader.GameStartTime) * 0.001f;

            if (packetData.GetPacketType() == IngamePacketData.DataType.GameOver)
            {
                ReplaySystem.FlushPacket(packetData);
            }

            packetData = ReplaySystem.PacketData.GetData(++packetReadOffset);
        }
    }

    /// <summary>
    /// Only TvArena replays not yet liked can send a like; on success it logs the like, marks the
    /// stored item liked and saves, and the callback returns whether the call succeeded.
    /// </summary>
    public void SendLike()
    {
        if (IsAbleSendLike() == false || replayType != PlayType.TvArena)
            return;

        WWWHelper.TvArenaGood(replayTier, replayId,
            (_response) =>
            {
                if (WWWError.IsSuccess(_response))
                {
                    NMLogSender.BestgameLike(replayId, replayMode, replayTier);
                    rvm.Get(replayId, replayDate).IsLike = true;
                    rvm.Save();
                    return true;
                }
                return false;
            });
    }

    /// <summary>
    /// LocalFile replays report nothing. Normal and TvArena stop recording and send their own view
    /// call, while Betting and Unknown send no call; the item is fetched before the call so the
    /// success callback marks and saves that same entry.
    /// </summary>
    public void SendViews()
    {
        if (replayType == PlayType.LocalFile)
            return;

        switch (replayType)
        {
            case PlayType.Normal:
            case PlayType.TvArena:
                GameBridge.StopRecording(false);
                break;

            default:
                break;
        }

        ReplayItem _data = this.rvm.Get(replayId, replayDate);

        if (replayType == PlayType.Normal)
        {
            WWWHelper.ReplayView(replayId,
                (_response) =>
                {
                    if (WWWError.IsSuccess(_response))
                    {
                        _data.IsView = true;
                        rvm.Save();
                        return true;
                    }
                    return false;
                });
        }

        else if (replayType == PlayType.TvArena)
        {
            WWWHelper.TvArenaView(replayTier, replayId,
                (_response) =>
                {
                    if (WWWError.IsSuccess(_response))
                    {
                        _data.IsView = true;
                        rvm.Save();
                        return true;
                    }
                    return false;
                });
        }
    }

    /// <summary>
    /// Returns TeamType.Unknown when no match user has that usn.
    /// </summary>
    public static TeamType GetTeamTypeByUsn(long usn)
    {
        MatchUserData? matchUserData;
        if (MainSystem.GetMatchUserData(usn, out matchUserData))
        {
            return matchUserData.Value.team;
        }

        return TeamType.Unknown;
    }

    /// <summary>
    /// False for local files and for replays the view manager already records as liked.
    /// </summary>
    public bool IsAbleSendLike()
    {
        if (replayType == PlayType.LocalFile)
        {
            return false;
        }
        if (rvm.Get(replayId, replayDate).IsLike == true)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unit state updating follows the data version recorded with the replay.
    /// </summary>
    public override void SetUnitStateUpdator()
    {
        UnitManager.SetUnitStateUpdator(ReplaySystem.Loader.DataVersion);
    }

    /// <summary>
    /// Adds a signed offset and clamps the result to the range from 0 to TotalGamePlayTime (5 s
    /// minus 10 s gives 0); Update never goes back before packetReadOffset, so lowering processTime
    /// only delays later flushes.
    /// </summary>
    public void ForceProcessTime(float newProcTime)
    {
        processTime += newProcTime;
        processTime = Mathf.Max(0.0f, processTime);
        processTime = Mathf.Min(processTime, (float)ReplaySystem.Loader.TotalGamePlayTime);

        ReplaySystem.skipFrame = true;
    }

    /// <summary>
    /// Idles all units. When every tower is destroyed the PlayMaker presentation runs before the
    /// result sign; otherwise the sign runs first, and each starts the other when it completes.
    /// </summary>
    void GameOverPresentation_Start_ForReplay()
    {
        UnitManager.SetIdleAllUnit();

        if (IsDestroyAllTower())
        {
            SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_PlayMaker(() =>
                {
                    SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_ResultSign(null), null);
                }), null);
        }
        else
        {
            SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_ResultSign(() =>
                {
                    SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_PlayMaker(null), null);
                }), null);
        }
    }

    /// <summary>
    /// Handle kept so that a running relocalization can be stopped before a new one starts or when
    /// the replay is exited.
    /// </summary>
    private Coroutine relocalizeCoroutine;

	/// <summary>
	/// Pauses the replay controls while AR tracking recovers, waiting in real time so the replay's
	/// time scale does not stretch the waits. If tracking is not normal after the wait, it restarts
	/// the session and detection; an aborted detection exits through NextLoadLevel without
	/// resuming, and a completed one restarts the viewer.
	/// </summary>
	private IEnumerator RelocalizeAsync()
	{
		BattleViewer _viewer = BattleViewer.GetInstance();
		if (_viewer == null)
		{
			yield break;
		}

        replayControls.Pause();

        IARController _arkitCtrl = ARController.GetInstance();

		// Relocalize
		_arkitCtrl.EnableRelocalize();

		// Waiting for relocalizing
		while (_arkitCtrl.IsInterrupted() == true)
		{
			yield return null;
		}

		// 3s + alpha (Anchor). Relocalize progress is fast. But sometimes slow.
		float _timestamp = Time.realtimeSinceStartup;
		bool _isNormal = false;
		while (Time.realtimeSinceStartup - _timestamp <= 3.0f)
		{
			yield return null;
			// Wait for anchor localizing

			if (_arkitCtrl.IsNormal() == true)
			{
				_isNormal = true;
				break;
			}
		}

		// Relocalization is turned off whether or not tracking recovered within the wait.
		_arkitCtrl.DisableRelocalize();

		if (_isNormal == false)
		{
            _viewer.FinishSession(false);
            _viewer.StartSession();
            _viewer.StartDetection();
            while (true)
            {
                if (_viewer.IsDetectionAborted() == true)
                {
                    MainSystem.RunSystemCoroutine(NextLoadLevel());
                    yield break;
                }

                if (_viewer.IsDetectionComplete() == true)
                {
                    break;
                }
                yield return null;
            }

            _viewer.StartViewer();
		}

        // Reached only when tracking recovered or detection completed.
        replayControls.Resume();
    }
}
