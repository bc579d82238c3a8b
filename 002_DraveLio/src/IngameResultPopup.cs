/*
 * Shows the end-of-match result screen: the winner banner, a portrait and deck for each player,
 * rewards, the ladder point change, likes, emoticons and a rematch handshake for 1vs1. A game
 * report fills the shared state that the popup later builds its widgets from when OpenPopup runs:
 * OnlineGameReport waits for the PlayMaker finish flag, and OfflineGameReport does not wait. That
 * state is the game-over data, the ranking list, the winner team and the previous ladder points
 * and change. OpenPopup also starts a timed coroutine that moves on to the next level unless OnOk
 * or the tier panel leaves first. After the ranking animation, PerformRankingPoint enables the
 * rematch button. Server callbacks then drive the request, response, refusal and disconnect paths,
 * and these are logged through ReMatchingInfoLog.
 */
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

public class IngameResultPopup : PopupSystem
{
    public const int NEXUS_DESTORY_POINT = 4;
    public const int MAX_TEAM_PLAYER_COUNT = 2;
    public const int MAX_PLAYER_COUNT = 4;
    /// <summary>
    /// Delay handed to WaitSWCoroutine in ComebackLobbyProc before the popup leaves for the next
    /// level on its own.
    /// </summary>
    private const float AUTO_COMEBACK_LOBBY_TIME = 600.0f;

    [SerializeField] private UILabel prevRankPoint;
    [SerializeField] private UILabel plusRankPoint;
    /// <summary>
    /// OpenPopup shows this toggle only when the current mode is a ladder mode.
    /// </summary>
    [SerializeField] private GameObject ladderRankPointToggle;

    /// <summary>
    /// Result banners indexed by SetWinner: 0 for a win by the local team, 1 for a loss and 2 for a
    /// Neutral result, so the array needs at least three entries.
    /// </summary>
    public GameObject[] ResultToggle;
    public AudioClip winSound1;
    public UIPlaySound backSound;

    /// <summary>
    /// Left prefabs hold the local player's team and right prefabs the other team; the NoLeader
    /// variants are used when BattleEnumExtension.IsNoLeader holds for the current mode.
    /// </summary>
    [Header("player")] public GameResultPlayerPortrait PlayerLeftPrefab;
    public GameResultPlayerPortrait PlayerRightPrefab;
    public GameResultPlayerPortrait PlayerLeft_NoLeader_Prefab;
    public GameResultPlayerPortrait PlayerRight_NoLeader_Prefab;

    public UIGrid PlayerLeftGrid;
    public UIGrid PlayerRightGrid;

    /// <summary>
    /// The TotalWar deck prefab and the TotalWar tables below are chosen instead of the normal ones
    /// under the same IsNoLeader check.
    /// </summary>
    public GameResultPlayerDeck PlayerDeckPrefab;
    public GameResultPlayerDeck PlayerTotalWarDeckPrefab;

    public UITable LeftTeamDeckTable;
    public UITable RightTeamDeckTable;

    public UITable LeftTeamTotalWarDeckTable;
    public UITable RightTeamTotalWarDeckTable;

    /// <summary>
    /// OpenPopup disables this tween in ladder mode, and PvPToggle's completion callback in
    /// OnlineGameReport replays it with a 0.5 delay.
    /// </summary>
    [Header("detail (common)")] public UITweener bottomBtnTween;

    [Header("detail (normal)")] public IngameResult_PvPReward PvPToggle;

    [Header("detail (arcade)")] public IngameResult_ArcadeReward ArcadeToggle;

    [Header("detail (training, friendly)")]
    public GameObject TrainingToggle;

    public UILabel TrainingDescLabel;

    [Header("detail (tutorial)")]
    public UIToggle TutorialToggle;

    public UISprite TutorialPackSprite;
    public UILabel TutorialPackLabel;
    public UILabel TutorialPackEmptyLabel;

    [Header("etc")]
    // 처음 팝업 토글

    public GameObject DeckInfoToggle;

    public UIButton DeckInfoButton;

    public GameObject RewardInfoToggle;

    public UIButton RewardInfoButton;

    /// <summary>
    /// Holds every portrait made by CreatePlayerPortrait, for usn lookups, like buttons and tweens;
    /// it is cleared in ClosePopup and OnOk.
    /// </summary>
    private List<GameResultPlayerPortrait> portraitList = new List<GameResultPlayerPortrait>();
    private List<GameResultPlayerDeck> deckList = new List<GameResultPlayerDeck>();

    /// <summary>
    /// Phase 1 always plays, and phase 2 uses the normal or TotalWar group depending on IsNoLeader;
    /// forward moves to the deck view and reverse moves back to the reward view.
    /// </summary>
    [SerializeField] private TweenPosition[] tweensGroupPhase_1;
    [SerializeField] private TweenPosition[] tweensGroupPhase_2;
    [SerializeField] private TweenPosition[] tweensGroupPhase_2_TotalWar;

    /// <summary>
    /// OpenPopup anchors these widgets to the current UI root so the popup follows that root's
    /// layout.
    /// </summary>
    [SerializeField] private UIWidget[] anchorList;

    /// <summary>
    /// The report fills these fields before the popup opens; rankingInfo stays null when only
    /// OfflineGameReport ran, and OpenPopup skips the ranking step then.
    /// </summary>
    private Game.GameOverData gameOverData;
    private Game.GameOverPlayerData myData;
    private List<Game.RankingInfo> rankingInfo;
    /// <summary>
    /// Stays Neutral until SetWinner runs; portraits and decks receive it when they are created.
    /// </summary>
    private TeamType mWinnerTeam = TeamType.Neutral;
    
    /// <summary>
    /// Found in UpdatePlayerUI, or later by PlayNextTween; SetMyEmoticon needs it to be set.
    /// </summary>
    private GameResultPlayerPortrait myPortrait;
    private bool isLadderRankError = false;

    /// <summary>
    /// These hold the values from before this match, which SetTierData sets. OfflineGameReport
    /// takes the point from CurrentRankingPoint and sets the change to 0. OpenPopup shows them, and
    /// PlayNextTween passes them to each portrait tween.
    /// </summary>
    private int ladderPrevTier;
    private int ladderPrevPoint;
    private int ladderPointChange;

    private long creditGet = 0;

    /// <summary>
    /// Allows one like for each popup: SendLike sets it and SendLike_Fail clears it again.
    /// </summary>
    private bool isLikeDisabled = false;
	/// <summary>
	/// OnlineGameReport waits until SetFinishedEventPlayerMaker sets this to true. The report then
	/// sets it back to false, so the next report waits again.
	/// </summary>
	private bool isResultPlayMakerFinished = false;
    
	/// <summary>
	/// While this is true, OnOk returns at once and SetCurrentToolTip opens no tooltip;
	/// OnTierUpDownOK clears it before calling OnOk.
	/// </summary>
	public bool isTierChanged = false;

    private UnityEngine.GameObject currentToolTip;
    /// <summary>
    /// Handle to the auto-leave coroutine; OnDestroy stops it and each OpenPopup replaces it, so
    /// only one timer runs at a time.
    /// </summary>
    private TordeVia.SWCoroutine comebackLobbyProc = null;

    [SerializeField] GameObject btnOKToggle;
    [SerializeField] private Mission.MissionReward TutorialRewardIcon;

    // 재대결 가능 횟수
    private int reMatchPassibleCount = 0;
    /// <summary>
    /// Number of countdown steps for our own request (15 by default) and for the popup that answers
    /// an incoming request (10); each step waits WaitForSeconds(1.0f).
    /// </summary>
    public int btn_ReMatchingCountRequest = 15, btn_ReMatchingCountResponse = 10;
    /// <summary>
    /// isPassibleDisconnectUserMsg becomes true once the opponent has left or refused, or the
    /// server has confirmed a rematch. After that, OnDisconnectUser does nothing and no new request
    /// routine starts. isRequestTimeOut is set when our countdown ends or the server times out.
    /// </summary>
    private bool isDisconnectUserAlready = false, isPassibleReMatchCount = true, isPassibleDisconnectUserMsg = false, isRequestTimeOut = false;

    [Header("ReMatch")]
    public GameObject btn_ReMatch_On;
	public GameObject btn_ReMatch_Off;
	public UILabel btn_Label_ReMatch;
	public GameObject[] btn_Effect;
    /// <summary>
    /// isUpdateReMatcingBtn is set once UpdateReMatchingBtn has run, and OnDisconnectUser is
    /// ignored before that; isMatcingAI chooses the log type when the player clicks against an AI.
    /// </summary>
    private bool isUpdateReMatcingBtn = false, isMatcingAI = false;
    /// <summary>
    /// Non-null while our own request counts down; while it runs, OnOk refuses to leave and
    /// OnClickReMatchBtn refuses to send again.
    /// </summary>
    private UnityEngine.Coroutine routine_UpdateReMatchingBtn;
    /// <summary>
    /// A pending delayed refusal of the opponent's request; OnOk stops it and sends the refusal at
    /// once.
    /// </summary>
    private UnityEngine.Coroutine routine_DelayReject;

    [Header("ReMatch effect")] public float reMatchEffectTime = 2.0f;
    public GameObject reMatchEffectObj;

    /// <summary>
    /// Set when this side sent a refusal; after that, OnClickReMatchBtn only shows the limit toast.
    /// </summary>
    private bool isSendReject = false;

    [Header("When Matching AI")]
    private UnityEngine.Coroutine routine_DelayDisconnect;
    public float delay_DisconnectTime_Min;
	public float delay_DisconnectTime_Max;

    /// <summary>
    /// Data for ReMatchingInfoLog; each value is -1 until a request or response fills it.
    /// </summary>
    private long _requestUsn = -1, _responseUsn = -1, _requestTime = -1, _responseTime = -1;

    /// <summary>
    /// Closes the open tooltip on any left mouse press, even a press on the tooltip itself.
    /// </summary>
    void Update()
    {
        if (currentToolTip != null && currentToolTip.activeSelf == true)
        {
            if (Input.GetKeyDown(KeyCode.Mouse0) == true)
            {
                currentToolTip.SetActive(false);
                currentToolTip = null;
            }
        }
    }

    /// <summary>
    /// Stops the auto-leave timer so it cannot call NextLevel after the popup object has been
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (comebackLobbyProc != null)
        {
            TordeVia.SWCoroutineManager.StopSWCoroutine(this, comebackLobbyProc);
            comebackLobbyProc = null;
        }
    }

    public override void OpenPopup()
    {
        // A second call while the popup is visible returns here, so the widgets are not built
        // twice and the timer is not restarted.
        if (IsVisible == true)
        {
            return;
        }

		// The scale shrinks with the aspect but never grows: an aspect of 0.8 gives a scale of
		// 0.8, and 1.3 gives 1.
		float aspect = MathUtil.GetAspectScale(transform);
		transform.localScale = Vector3.one * Mathf.Min(aspect, 1.0f);

        base.m_ObjectRoot.SetActive(true);

        var game = MainSystem.ui.Get<SingleModeGame>();
        game.CloseNormalUI();
        
        //팝업에 앵커 붙이기
        for (int i = 0; i < anchorList.Length; i++)
            anchorList[i].SetAnchor(MainSystem.ui.current.gameObject);
        
        // Copies the server ranking into each player's ladder_rank before UpdatePlayerUI sorts by
        // it. A rank of 0 or below becomes int.MaxValue, so unranked players sort last.
        if (rankingInfo != null)
            for (int i = 0; i < rankingInfo.Count; ++i)
            {
                Game.RankingInfo ranking = rankingInfo[i];
                if (ranking == null)
                    continue;

                PlayerData playerData = UnitManager.GetPlayerData(ranking.usn);
                if (playerData != null)
                {
                    playerData.ladder_rank = ranking.ranking;
                    if (playerData.ladder_rank <= 0)
                        playerData.ladder_rank = int.MaxValue;
                }
            }

        // UpdatePlayerUI passes mWinnerTeam and rankingInfo to every portrait and deck, so the
        // report must set them before this call.
        UpdatePlayerUI();
        SetWinner(this.mWinnerTeam);
        SetSound();
        ladderRankPointToggle.SetActive(MainSystem.level.mode.IsLadderMode());
        if (MainSystem.level.mode.IsLadderMode() == true)
        {
            // For example, a change of 15 shows "+15", -7 shows "-7" and 0 shows "+0".
            prevRankPoint.text = ladderPrevPoint.ToString();
            if (ladderPointChange >= 0)
                plusRankPoint.text = $"+{ladderPointChange}";
            else
                plusRankPoint.text = ladderPointChange.ToString();

            MainSystem.user.SetPlayRankingGame();
            // In ladder mode the bottom buttons stay still until PvPToggle's completion callback
            // replays the tween.
            bottomBtnTween.enabled = false;
            
        }

        if (UnitManager.IsSameTeam(this.mWinnerTeam) == true)
        {
            AudioManager.PlaySFX2D(winSound1, AudioLoopType.NonLoop);
        }
    

        // Stops any earlier timer before starting a new one, so two auto-leave coroutines never
        // run together.
        if (comebackLobbyProc != null)
            TordeVia.SWCoroutineManager.StopSWCoroutine(this, comebackLobbyProc);

        comebackLobbyProc = TordeVia.SWCoroutineManager.StartSWCoroutine(this, ComebackLobbyProc(), null);
    }

    void UpdatePlayerUI()
    {
        // Sorts the shared UnitManager.PlayerDatas list in place by ascending ladder_rank, so
        // later code that walks this list, such as the rematch checks, sees the sorted order.
        UnitManager.PlayerDatas.Sort(delegate(PlayerData a, PlayerData b)
        {
            return a.ladder_rank.CompareTo(b.ladder_rank);
        });

        var myPlayerData = UnitManager.GetPlayerData(MainSystem.usn);
        int myTeamCount = 0;
        int otherTeamCount = 0;
        
        for (int i = 0; i < UnitManager.PlayerDatas.Count; ++i)
        {
            var data = UnitManager.PlayerDatas[i];
            // The local player's data must exist, because every player's team is compared with it.
            bool isMyTeam = data.team == myPlayerData.team;
            var portrait = CreatePlayerPortrait(data, isMyTeam, ref myTeamCount, ref otherTeamCount);
            // The counters are passed by value after CreatePlayerPortrait has raised them, so each
            // player's portrait and deck get the same slot index.
            CreatePlayerDeck(data, isMyTeam, myTeamCount, otherTeamCount);
            
            if (data == myPlayerData)
                myPortrait = portrait;
        }

        // Grids and tables are laid out once, after every child has been added.
        PlayerLeftGrid.Reposition();
        PlayerRightGrid.Reposition();
        LeftTeamDeckTable.Reposition();
        RightTeamDeckTable.Reposition();
        LeftTeamTotalWarDeckTable.Reposition();
        RightTeamTotalWarDeckTable.Reposition();
    }

    void CreatePlayerDeck(PlayerData _data, bool _isMyTeam, int _myTeamCount, int _otherTeamCount)
    {
        GameResultPlayerDeck prefab = null;

        if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode) == false)
        {
            prefab = ResourceManager.Instantiate<GameResultPlayerDeck>(PlayerDeckPrefab);
        }
        else
        {
            prefab = ResourceManager.Instantiate<GameResultPlayerDeck>(PlayerTotalWarDeckPrefab);
        }

        if (null != prefab)
        {
            // Chooses one of four tables: the left or right team side, crossed with the normal or
            // TotalWar variant from IsNoLeader.
            var grid = _isMyTeam ? BattleEnumExtension.IsNoLeader(MainSystem.level.mode) == false ? LeftTeamDeckTable.transform : LeftTeamTotalWarDeckTable.transform
                : BattleEnumExtension.IsNoLeader(MainSystem.level.mode) == false ? RightTeamDeckTable.transform : RightTeamTotalWarDeckTable.transform;
            prefab.transform.SetTransform(grid, Vector3.zero, Quaternion.identity, Vector3.one);

            // Allies get slots 0 and 1 in order, and opponents are shifted by 2. The first
            // opponent (_otherTeamCount 1) gets 1+2-1 = 2, and the second gets 3.
            var teamcount = _isMyTeam ? _myTeamCount : _otherTeamCount + 2;
            prefab.initData(_data, teamcount - 1, mWinnerTeam, rankingInfo);
            prefab.SetParentPopup(this);
        }
    }

    GameResultPlayerPortrait CreatePlayerPortrait(PlayerData data, bool isMyTeam, ref int myTeamCount, ref int otherTeamCount)
    {
        GameResultPlayerPortrait portrait = null;
        Transform parent = null;

        if (isMyTeam == true)
        {
            // The counter for the matching team is raised before the slot is computed, so the
            // first player on each team uses a count of 1.
            portrait = !BattleEnumExtension.IsNoLeader(MainSystem.level.mode) ? portrait = ResourceManager.Instantiate<GameResultPlayerPortrait>(PlayerLeftPrefab) : ResourceManager.Instantiate<GameResultPlayerPortrait>(PlayerLeft_NoLeader_Prefab);
            parent = PlayerLeftGrid.transform;
            myTeamCount++;
        }
        else
        {
            portrait = !BattleEnumExtension.IsNoLeader(MainSystem.level.mode) ? portrait = ResourceManager.Instantiate<GameResultPlayerPortrait>(PlayerRightPrefab) : ResourceManager.Instantiate<GameResultPlayerPortrait>(PlayerRight_NoLeader_Prefab);
            parent = PlayerRightGrid.transform;
            otherTeamCount++;
        }

        portrait.transform.SetTransform(parent, Vector3.zero, Quaternion.identity, Vector3.one);

        // Uses the same slot formula as CreatePlayerDeck: allies get 0 and 1, opponents get 2 and
        // 3.
        var teamcount = isMyTeam ? myTeamCount : otherTeamCount + 2;
        portrait.initData(data, teamcount - 1, mWinnerTeam, rankingInfo);
        portrait.SetParentPopup(this);

        // Registered so GetPlayerPortrait, the like methods and PlayNextTween can reach it later.
        portraitList.Add(portrait);
        return portrait;
    }

    public void SendLike(long usn)
    {
        // Liking yourself is ignored. The first like disables every like button and raises the
        // target's count locally before the request is sent.
        if (usn != MainSystem.user.Usn)
        {
            if (isLikeDisabled == false)
            {
                isLikeDisabled = true;
                CloseLikeButton();
                var porrait = GetPlayerPortrait(usn);
                if (porrait != null)
                    porrait.AddLikeCount(true);
                MainSystem.pvpClient.SendRequestResultGood(usn);
            }
        }
    }

    public void SendLike_Fail()
    {
        // Only clears the flag so SendLike can send again; it does not touch the buttons or the
        // count.
        isLikeDisabled = false;
    }

    public void CloseLikeButton()
    {
        for (int i = 0; i < portraitList.Count; i++)
        {
            portraitList[i].DisableLikeButton();
        }
    }

    public void AddLike(long uidFrom, long uidTo)
    {
        // A like sent by this user is skipped here, because SendLike already counted it locally.
        if (uidFrom != MainSystem.user.Usn)
        {
            var portrait = GetPlayerPortrait(uidTo);
            if (portrait != null)
                portrait.AddLikeCount(false);
        }
    }

    public void SetDisableLikeButton()
    {
        for (int i = 0; i < portraitList.Count; ++i)
            portraitList[i].DisableLikeButton();
    }

    public void SetMyEmoticon(int iEmoticon)
    {
        // Needs myPortrait to be set, which first happens when UpdatePlayerUI builds the
        // portraits.
        myPortrait.SetEmoticon(iEmoticon);
    }

    public void OnSelectEmoticonOthers(long uid, int iEmoticon)
    {
        GameResultPlayerPortrait playerPortrait = GetPlayerPortrait(uid);

        if (playerPortrait != null)
        {
            playerPortrait.SetEmoticonTo(uid, iEmoticon);
        }
    }

    GameResultPlayerPortrait GetPlayerPortrait(long usn)
    {
        // Linear search by PlayerUSN; it returns null when no portrait matches, and every caller
        // checks for that.
        for (int i = 0; i < portraitList.Count; i++)
        {
            if (portraitList[i].PlayerUSN == usn)
                return portraitList[i];
        }

        return null;
    }

    public override void ClosePopup()
    {
        // Only the lookup list is cleared here; OnOk destroys the spawned objects.
        portraitList.Clear();
    }

    public void SetWinner(TeamType team)
    {
        mWinnerTeam = team;

        SingleModeGame gameUI = MainSystem.ui.Get<SingleModeGame>();
        for (int i = 0; i < ResultToggle.Length; ++i)
            ResultToggle[i].SetActive(false);

        // A Neutral result shows banner 2. A winner on the local team shows banner 0, and any
        // other winner shows banner 1.
        if (mWinnerTeam == TeamType.Neutral)
            ResultToggle[2].SetActive(true);
        else if (UnitManager.IsSameTeam(mWinnerTeam) == true)
            ResultToggle[0].SetActive(true);
        else
            ResultToggle[1].SetActive(true);
    }

    void SetSound()
    {
        SingleModeGame gameUI = MainSystem.ui.Get<SingleModeGame>();
        // A Neutral result plays the losing music, the same as a loss.
        if (mWinnerTeam == TeamType.Neutral)
            AudioManager.PlayBGM(gameUI.preset.resultLoseBgm, false);
        else if (UnitManager.IsSameTeam(mWinnerTeam) == true)
        {
            AudioManager.PlayBGM(gameUI.preset.resultWinBgm, false);
        }
        else
        {
            AudioManager.PlayBGM(gameUI.preset.resultLoseBgm, false);
        }
    }

    IEnumerator ComebackLobbyProc()
    {
        // When the delay passes, the emotion root is closed and the game moves to the next level;
        // OnOk and OnClickTierPanel cancel this through StopAllSWCoroutines.
        yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, AUTO_COMEBACK_LOBBY_TIME);
        SingleModeGame uiGameScene = MainSystem.ui.Get<SingleModeGame>();
        if (uiGameScene != null)
            uiGameScene.CloseEmotionRoot();
        NextLevel();
    }


    public void SetTutorialReward(TeamType _winner)
    {
        int winNum = 0;
        int cardId = 0;

        //현재 튜토리얼이 아니므로 1/2/3 을 protocol데이터에서 뽑아 올 수 없음.
        //튜토리얼 데이터중 1+리더카드ID 로 접근
        if (MainSystem.user.IsInvalid == true)
        {
            winNum = 0;
            cardId = DraveLioDK.GetInt("Tutorial.UnitID", 0);
        }
        else
        {
            winNum = MainSystem.user.MenuGuide.GetBattleWinCount();
            cardId = MainSystem.user.GetCurrentLeaderCardId();
        }

        UpdateTutorialRewardIcon(cardId, winNum, _winner);

        
    }

    public void UpdateTutorialRewardIcon(int _cardId, int _count, TeamType _winner)
    {
        var rewardlist = GameBridge.GetTutorialRewardList(_cardId);
        // The index is the win count minus one, clamped at zero: counts of 0 and 1 both give index
        // 0, and a count of 3 gives index 2.
        var index = _count - 1;
        if (index <= 0) index = 0;

        // With no list, the toggle and labels are left as they were.
        if (rewardlist == null)
            return;

        // A reward appears only when the index falls inside the list and the local team won;
        // otherwise the empty text depends on IsLastBattleComplete.
        if (index < rewardlist.Count && UnitManager.IsSameTeam(_winner))
        {
            var property = rewardlist[index];

            TutorialToggle.value = true;
            TutorialRewardIcon.UpdateUI((int)property.REWARD_TYPE, (int)property.REWARD_VALUE, (int)property.REWARD_COUNT);
            TutorialPackLabel.text = MainSystem.mission.GetRewardText((int)property.REWARD_TYPE, (int)property.REWARD_VALUE, (int)property.REWARD_COUNT, false);
        }
        else
        {
            // 튜토리얼 패킹이 더 없다고 함 
            TutorialToggle.value = false;

            if (MainSystem.user.MenuGuide.IsLastBattleComplete() == true)
                TutorialPackEmptyLabel.text = StringTable.Get("TUTO_VER2_OUT_REWARD_STAGE_3");
            else
                TutorialPackEmptyLabel.text = StringTable.Get("TUTO_VER2_OUT_REWARD_LOSE");
        }
    }

    public void SetTutorialRewardCardPack(int _packId)
    {
        PackProperty pack = GameBridge.GetPack(_packId, true);
        // The toggle shows the pack only when the lookup found one.
        TutorialToggle.value = pack != null;
        if (pack != null)
        {
            // 튜토리얼 보상 파티클이 존재
            Util.SetSpriteName(TutorialPackSprite, pack.RESOURCE);
            TutorialPackLabel.text = StringTable.GetCardPackName((int)pack.PACK_ID);
        }
        else
        {
            if (MainSystem.user.MenuGuide.IsLastBattleComplete() == true)
                TutorialPackEmptyLabel.text = StringTable.Get("TUTO_VER2_OUT_REWARD_STAGE_3");
            else
                TutorialPackEmptyLabel.text = StringTable.Get("TUTO_VER2_OUT_REWARD_LOSE");
        }
    }

    public void OfflineGameReport(int result)
    {
		PvPToggle.gameObject.SetActive(false);
		ArcadeToggle.gameObject.SetActive(false);

		// Only tier-0 players in Off_Training see the tutorial reward panel; every other offline
		// result shows the training panel.
		if (MainSystem.user.MenuGuide.IsTier0() == true && MainSystem.level.mode == BattleEnum.Off_Training)
		{
			TrainingToggle.SetActive(false);
			TutorialToggle.gameObject.SetActive(true);
		}
		else
		{
			TrainingToggle.SetActive(true);
			TutorialToggle.gameObject.SetActive(false);
		}

		TrainingDescLabel.text = StringTable.Get("RESULT_MSG_TRAINING");

		// Result codes map 1 to Dark, 2 to Light and 3 to Neutral; any other code is logged, and
		// the winner is left unchanged.
		switch (result)
        {
            case 1:
                SetWinner(TeamType.Dark);
                break;
            case 2:
                SetWinner(TeamType.Light);
                break;
            case 3:
                SetWinner(TeamType.Neutral);
                break;
            default:
                Debug.LogError($"Report result is {result}");
                break;
        }
        // The change is 0, so the ladder display and portrait tweens show the current point with
        // no movement.
        ladderPrevPoint = MainSystem.user.CurrentRankingPoint;
        ladderPointChange = 0;
        
    }

    public IEnumerator OnlineGameReport(Game _gameScene, long _gainCredit, int _reMatchCnt, bool _isDisconnectUser)
    {
        // Polls each frame until SetFinishedEventPlayerMaker(true) arrives.
        while (isResultPlayMakerFinished == false)
			yield return null;

        gameOverData = _gameScene.GetGameOverData();
        creditGet = _gainCredit;
        // The game-over data must contain the local usn, because myData is read right away and
        // again in SetTierData.
        myData = gameOverData.GetUserData(MainSystem.usn);
        rankingInfo = _gameScene.GetRankingInfoList();

        MainSystem.user.CurrentMentalPoint = myData.mental_point;
        TutorialToggle.gameObject.SetActive(false);

        if (MainSystem.level.mode == BattleEnum.Clan_Friendly_1vs1 || MainSystem.level.mode == BattleEnum.Clan_Friendly_2vs2)
        {
            PvPToggle.gameObject.SetActive(false);
            ArcadeToggle.gameObject.SetActive(false);
            TrainingToggle.SetActive(true);
            TrainingDescLabel.text = StringTable.Get("RESULT_MSG_FRIENDLY");
        }
		else if (MainSystem.level.mode.IsArcadeMode() == true)
		{
            PvPToggle.gameObject.SetActive(false);
            ArcadeToggle.gameObject.SetActive(true);
			TrainingToggle.SetActive(false);
			ArcadeToggle.UpdateUI(UnitManager.IsSameTeam((TeamType)gameOverData.win_faction), (TeamType)gameOverData.win_faction);
        }
        else
        {
            PvPToggle.gameObject.SetActive(true);
            ArcadeToggle.gameObject.SetActive(false);
			TrainingToggle.SetActive(false);

			// The panel's sorting order goes to PvPToggle, and the index stays 0 when no UIPanel
			// is attached.
			int index = 0;
			UIPanel panel = GetComponent<UIPanel>();
			if (panel)
				index = panel.sortingOrder;

			// Scans the portraits built so far; if any of them has the top-rank effect, 2 is
			// passed, otherwise 0.
			bool hasTopEffect = false;
			for (int iTemp = 0; iTemp < portraitList.Count; iTemp++)
			{
				hasTopEffect |= portraitList[iTemp].IsTopRankEffect();
			}
			PvPToggle.UpdateUI(UnitManager.IsSameTeam((TeamType)gameOverData.win_faction), myData, index, hasTopEffect == false ? 0 : 2, () => {
                    bottomBtnTween.enabled = true;
                    bottomBtnTween.delay = 0.5f;
                    bottomBtnTween.ResetToBeginning();
                    bottomBtnTween.PlayForward();
                });
        }

        // 승리 state
        SetWinner((TeamType)gameOverData.win_faction);

        SetSound();

        if (UnitManager.IsSameTeam((TeamType)gameOverData.win_faction))
        {
            MainSystem.user.CurrentWin += 1;
        }
        

        // Runs before the result popup opens, because OpenPopup displays the ladder values that
        // SetTierData fills.
        if (MainSystem.level.mode.IsLadderMode() == true)
        {
            SetTierData();
        }

        // Stored for UpdateReMatchingBtn and ReMatchingInfoLog.
        reMatchPassibleCount = _reMatchCnt;
        isDisconnectUserAlready = _isDisconnectUser;

        var gameUI = MainSystem.ui.Get<SingleModeGame>();
        MainSystem.RunSceneCoroutine(gameUI.OpenResultPopUp());
		gameUI.emotionController.SetGameOver();

		// Reset so that a later report waits for a fresh finish signal.
		isResultPlayMakerFinished = false;
    }

    private void SetTierData()
    {
        // A tier of 0 or below sets the error flag and leaves the previous point, tier and change
        // as they were.
        if (myData.tier <= 0)
        {
            //계급 표시 error  ,rankPoint pass
            isLadderRankError = true;
        }
        else
        {
            var playerData = UnitManager.GetPlayerData(MainSystem.usn);
            // In On_2vs2 the values come from TeamPlay for the player's faction. The previous
            // point and tier are read before SetLadderSide writes the new ones.
            if (playerData != null && MainSystem.level.mode == BattleEnum.On_2vs2)
            {
                var faction = playerData.property.Faction;
                this.ladderPrevPoint = TeamPlay.LadderPoints(faction);
                this.ladderPrevTier = TeamPlay.LadderTier(faction);
                TeamPlay.SetLadderSide(faction, myData.tier, myData.ranking_point, TeamPlay.LadderRank(faction));
                TeamPlay.ShowTierMove(CheckTierMove(this.ladderPrevTier, myData.tier), myData.tier);
                isLadderRankError = false;
                ladderPointChange = myData.added_ranking_point;
            }
            else
            {
                if (playerData != null)
                {
                    // Outside 2vs2, the previous values are saved from the user data for the
                    // faction before it is overwritten.
                    if (playerData.property.Faction == TeamTypeExtension.ToInt(TeamType.Dark))
                    {
                        ladderPrevPoint = MainSystem.user.DarkRankingPoint;
                        ladderPrevTier = MainSystem.user.DarkTier;
                        MainSystem.user.DarkRankingPoint = myData.ranking_point;
                        MainSystem.user.DarkTier = myData.tier;
                    }
                    else
                    {
                        ladderPrevPoint = MainSystem.user.LightRankingPoint;
                        ladderPrevTier = MainSystem.user.LightTier;
                        MainSystem.user.CurrentRankingPoint = myData.ranking_point;
                        MainSystem.user.CurrentTier = myData.tier;
                    }
                }
				// The stored tier move is read later by UpdateReMatchingBtn, where any move other
				// than NONE rules out a real rematch.
				MainSystem.user.Delayed.TierMove = CheckTierMove(this.ladderPrevTier, myData.tier);
				isLadderRankError = false;
				ladderPointChange = myData.added_ranking_point;
			}
        }
    }

	public DelayedData.TIER_MOVE CheckTierMove(int prevTierCode, int currentTierCode)
	{		
		// Codes are tier*100+grade. Going from 302 to 401 is TIER_UP, 305 to 303 is GRADE_DOWN and
		// 302 to 302 is NONE. Tier is compared before grade, so 399 to 401 is TIER_UP.
		int prevTierNum = prevTierCode / 100;
		int prevGradeNum = prevTierCode % 100;
		int currentTierNum = currentTierCode / 100;
		int currentGradeNum = currentTierCode % 100;

		if (prevTierNum == currentTierNum && prevGradeNum == currentGradeNum)
			return DelayedData.TIER_MOVE.NONE;
		else if (prevTierNum > currentTierNum)
			return DelayedData.TIER_MOVE.TIER_DOWN;
		else if (prevTierNum < currentTierNum)
			return DelayedData.TIER_MOVE.TIER_UP;
		else if (prevGradeNum > currentGradeNum)
			return DelayedData.TIER_MOVE.GRADE_DOWN;
		else if (prevGradeNum < currentGradeNum)
			return DelayedData.TIER_MOVE.GRADE_UP;

		return DelayedData.TIER_MOVE.NONE;
	}

    public IEnumerator PerformRankingPoint()
    {        
        // Pauses before and after the rematch button appears, so it shows up after the ranking
        // animation.
        yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, 0.5f);
        
        UpdateReMatchingBtn();

        yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, 0.5f);
    }

    public void OnOk()
    {
        // 승급팝업이 있을시 닫히지 않도록
        if (isTierChanged == true)
        {
            return;
        }

        // Leaving is blocked while our own rematch request is still counting down.
        if (routine_UpdateReMatchingBtn != null)
        {
            MainSystem.ui.main.Popup.CreateToast("REMATCH_NOT_MOVE", "재대결을 신청 중이어서, 로비로 이동할 수 없습니다.");
            return;
        }
        else if (routine_DelayReject != null)
        {
            StopCoroutine(routine_DelayReject);
            SendReMatchResponse(false);
		}

		if (PvPToggle.gameObject.activeSelf == true)
		{
			PvPToggle.ExitGame();
		}

		GameBridge.StopRecording(false);

		var gameUI = MainSystem.ui.Get<SingleModeGame>();
		if (gameUI != null)
			gameUI.CloseEmotionRoot();

		MainSystem.ui.main.Popup.CloseToast();
		// Stops every SW coroutine, including the auto-leave timer, so NextLevel is not started a
		// second time.
		TordeVia.SWCoroutineManager.StopAllSWCoroutines(this);

		if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
		{
			TutorialGame tutorial = MainSystem.ui.Get<TutorialGame>();
			// IsEnd makes sure the tutorial's LoadLastLevel event is broadcast only once.
			if (tutorial != null && tutorial.IsEnd == false)
			{
				PlayMakerFSM.BroadcastEvent("LoadLastLevel");
				tutorial.IsEnd = true;
			}
		}
		else
		{
			NextLevel();
		}

        // The spawned portraits and decks are destroyed, and the list is cleared so no lookup
        // reaches destroyed objects.
        PlayerLeftGrid.RemoveAllChild();
		PlayerRightGrid.RemoveAllChild();

		NGUITools.DestroyChildren(LeftTeamDeckTable.transform);
		NGUITools.DestroyChildren(RightTeamDeckTable.transform);

		NGUITools.DestroyChildren(LeftTeamTotalWarDeckTable.transform);
		NGUITools.DestroyChildren(RightTeamTotalWarDeckTable.transform);

		portraitList.Clear();
    }

    public void OnTierUpDownOK()
    {
        // The flag is cleared first, so OnOk gets past its guard.
        isTierChanged = false;
        OnOk();
    }

    public void OnDeckInfoBtn()
    {
        DeckInfoToggle.SetActive(false);
        RewardInfoToggle.SetActive(true);

        // The reward button shown now is disabled while the tweens play; OnRewardInfoBtnTweenEnd
        // is the method that sets it back to Normal.
        RewardInfoButton.SetState(UIButtonColor.State.Disabled, true);

        for (int i = 0; i < tweensGroupPhase_1.Length; i++)
        {
            tweensGroupPhase_1[i].PlayForward();
            tweensGroupPhase_1[i].enabled = true;
        }

        if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode) == true)
        {
            for (int i = 0; i < tweensGroupPhase_2_TotalWar.Length; i++)
            {
                tweensGroupPhase_2_TotalWar[i].PlayForward();
                tweensGroupPhase_2_TotalWar[i].enabled = true;
            }
        }
        else
        {
            for (int i = 0; i < tweensGroupPhase_2.Length; i++)
            {
                tweensGroupPhase_2[i].PlayForward();
                tweensGroupPhase_2[i].enabled = true;
            }
        }


		// The emotion root and OK button are hidden in the deck view, and OnRewardInfoBtn shows
		// them again.
		var gameUI = MainSystem.ui.Get<SingleModeGame>();
		if (gameUI != null)
			gameUI.CloseEmotionRoot();

        btnOKToggle.SetActive(false);
    }

    public void OnDeckInfoBtnTweenEnd()
    {
        DeckInfoButton.SetState(UIButtonColor.State.Normal, true);
    }

    public void OnRewardInfoBtn()
    {
        RewardInfoToggle.SetActive(false);
        DeckInfoToggle.SetActive(true);

        // The deck button shown now is disabled while the tweens reverse; OnDeckInfoBtnTweenEnd
        // sets it back to Normal.
        DeckInfoButton.SetState(UIButtonColor.State.Disabled, true);

        for (int i = 0; i < tweensGroupPhase_1.Length; i++)
        {
            tweensGroupPhase_1[i].PlayReverse();
            tweensGroupPhase_1[i].enabled = true;
        }

        if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode) == true)
        {
            for (int i = 0; i < tweensGroupPhase_2_TotalWar.Length; i++)
            {
                tweensGroupPhase_2_TotalWar[i].PlayReverse();
                tweensGroupPhase_2_TotalWar[i].enabled = true;
            }
        }
        else
        {
            for (int i = 0; i < tweensGroupPhase_2.Length; i++)
            {
                tweensGroupPhase_2[i].PlayReverse();
                tweensGroupPhase_2[i].enabled = true;
            }
        }

        var gameUI = MainSystem.ui.Get<SingleModeGame>();
        if (gameUI != null)
            gameUI.ShowEmotionRoot();

        btnOKToggle.SetActive(true);
    }

    public void OnRewardInfoBtnTweenEnd()
    {
        RewardInfoButton.SetState(UIButtonColor.State.Normal, true);
    }

    public void OnClickTierPanel()
    {
        // Stops the timers and leaves at once, without the cleanup steps that OnOk runs.
        TordeVia.SWCoroutineManager.StopAllSWCoroutines(this);
        NextLevel();
    }

    public void NextLevel()
    {
        // Runs the current UI's NextLoadLevel as a system coroutine.
        MainSystem.RunSystemCoroutine(MainSystem.ui.current.NextLoadLevel());
    }

    public void SetFinishedEventPlayerMaker(bool b)
    {
        isResultPlayMakerFinished = b;
    }

    public void SetCurrentToolTip(GameObject tooltipGO)
    {
        // Any earlier tooltip is hidden first, so at most one is open at a time.
        if (currentToolTip != null)
        {
            currentToolTip.SetActive(false);
            currentToolTip = null;
        }

        // While a tier-change popup is up, the new tooltip is not opened.
        if (isTierChanged == false)
        {
            currentToolTip = tooltipGO;
            if (currentToolTip != null)
                currentToolTip.SetActive(true);
        }
    }
    public void PlayNextTween()
    {
        // If UpdatePlayerUI did not record the own portrait, it is looked up by the user's Usn;
        // when none is found, no tweens play.
        if (myPortrait == null)
        {
            for (int i = 0; i < portraitList.Count; i++)
            {
                if (portraitList[i].PlayerUSN == MainSystem.user.Usn)
                    myPortrait = portraitList[i];
            }
        }

        if (myPortrait == null)
            return;

        for (int i = 0; i < portraitList.Count; i++)
        {
            // Every portrait tweens from the same previous point and change, along with the winner
            // and the ladder flag.
            portraitList[i].OnPlayTween(ladderPrevPoint, ladderPointChange, mWinnerTeam, MainSystem.level.mode.IsLadderMode());
        }
    }

    void ReMatchBtnState(bool _enable)
    {
        // The rematch button exists only in On_1vs1; in other modes this does nothing.
        if (MainSystem.level.mode == BattleEnum.On_1vs1)
        {
            if (null != btn_ReMatch_On)
                NGUITools.SetActiveSelf(btn_ReMatch_On, _enable);

            if (null != btn_ReMatch_Off)
                NGUITools.SetActiveSelf(btn_ReMatch_Off, !_enable);

            // Makes the parent of the Off button visible, which needs btn_ReMatch_Off to be
            // assigned.
            NGUITools.SetActiveSelf(btn_ReMatch_Off.transform.parent.gameObject, true);
        }
    }

    // IngameResultPopup의 랭킹 계산 완료 이후
    public void UpdateReMatchingBtn()
    {
        // 1:1 대전만 재대결 횟수가 0회 이상일 때 재대결 가능함
        if (MainSystem.level.mode != BattleEnum.On_1vs1)
            return;

        // A remaining count of 0 gives false, so the Off state is shown.
        isPassibleReMatchCount = (reMatchPassibleCount > 0) ? true : false;

        // The disconnect check runs only once; a later call keeps the routine that already exists.
        if (routine_DelayDisconnect == null)
        {
            bool isNeedDisconnectRoutine = false;

            // 티어(등급) 변경 시
            if (MainSystem.user.Delayed.TierMove != DelayedData.TIER_MOVE.NONE)
            {
                // A tier or grade change leads to a simulated opponent leave instead of a real
                // rematch.
                isNeedDisconnectRoutine = true;
            }
            else
            {
                for (int i = 0; i < UnitManager.PlayerDatas.Count; i++)
                {
                    // Walks the shared list that UpdatePlayerUI sorted, and checks each player
                    // other than the local one.
                    PlayerData _playerData = UnitManager.PlayerDatas[i];

                    // 본인이 아닌 경우
                    if (_playerData.usn != MainSystem.usn)
                    {
                        // AI와 대전 시
                        if (_playerData.ai == true)
                        {
                            isMatcingAI = true;
                            isNeedDisconnectRoutine = true;
                            break;
                        }
                        // 이미 상대방이 퇴장한 경우
                        else if (isDisconnectUserAlready == true)
                        {
                            isNeedDisconnectRoutine = true;
                            break;
                        }

                        // A user with a ClanId of 0 skips this check; an opponent in the same clan
                        // makes a rematch impossible.
                        if (MainSystem.user.ClanId != 0)
                        {
                            MatchUserData? _matchUserData;

                            if (MainSystem.GetMatchUserData(_playerData.usn, out _matchUserData) == true)
                            {
                                if (MainSystem.user.ClanId == _matchUserData.Value.clanNo)
                                {
                                    isPassibleReMatchCount = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Starts the timer that later reports the opponent as gone; OnClickReMatchBtn and
            // OnReMatchRequest treat a non-null routine as having no real opponent.
            if (isNeedDisconnectRoutine == true)
                routine_DelayDisconnect = StartCoroutine(DelayDisconnect_Routine());
        }
        

        ReMatchBtnState(isPassibleReMatchCount);

        // From here on, OnDisconnectUser is allowed to act.
        isUpdateReMatcingBtn = true;
    }

    public void OnClickReMatchBtn()
    {
        // Checked in this order: first the limit, timeout or own refusal, then an opponent who has
        // left, then a request already pending.
        if (isPassibleReMatchCount == false || isRequestTimeOut == true || isSendReject == true)
        {
			//횟수 초과
			MainSystem.ui.main.Popup.CreateToast("REMATCH_LIMIT_OVER");
            return;
        }
        else if (isPassibleDisconnectUserMsg == true)
        {
            // 상대는 재대결을 원치 않음
            MainSystem.ui.main.Popup.CreateToast("REMATCH_LEAVE");
            return;
        }
        else if (routine_UpdateReMatchingBtn != null)
        {
            MainSystem.ui.main.Popup.CreateToast("REMATCH_WAIT");
            return;
        }

        // The time and requester are recorded for the log before either path below.
        SaveRequestTime();
        _requestUsn = MainSystem.user.Usn;

        // AI와 대전 시
        if (routine_DelayDisconnect != null)
        {
            if (isMatcingAI == true)
                ReMatchingInfoLog(ReMatchLogType.Request_To_AI);
            else
                ReMatchingInfoLog(ReMatchLogType.Fail);

            isPassibleDisconnectUserMsg = true;
            MainSystem.ui.main.Popup.CreateToast("REMATCH_LEAVE");
            StopCoroutine(routine_DelayDisconnect);
            routine_DelayDisconnect = null;
            ReMatchBtnState(false);
        }
        else
        {
            // Starts our countdown only while the opponent is still known to be present.
            if (isPassibleDisconnectUserMsg == false)
                routine_UpdateReMatchingBtn = StartCoroutine(UpdateReMatchingBtn_Routine());
        }
    }

    IEnumerator UpdateReMatchingBtn_Routine()
    {
        if (btn_Effect != null)
            for (int i = 0, max = btn_Effect.Length; i < max; i++)
                NGUITools.SetActiveSelf(btn_Effect[i], true);

        // The first player other than the local one is recorded as the responder.
        for (int i = 0; i < UnitManager.PlayerDatas.Count; i++)
        {
            if (UnitManager.PlayerDatas[i].usn != MainSystem.usn)
            {
                _responseUsn = UnitManager.PlayerDatas[i].usn;
                break;
            }
        }

        MainSystem.pvpClient.SendReMatchRequest();

        MainSystem.ui.main.Popup.CreateToast("REMATCH_WAIT");        

        // The label counts down from (15) to (1), one step for each one-second wait, and the
        // request then times out.
        for (int i = btn_ReMatchingCountRequest; i > 0; i--)
        {
            if (null != btn_Label_ReMatch)
                btn_Label_ReMatch.text = $"{StringTable.Get("REMATCH_BOX")} ({i})";

            yield return SWCoroutineManager.WaitForSeconds(1.0f);
        }

        if (btn_Effect != null)
            for (int i = 0, max = btn_Effect.Length; i < max; i++)
                NGUITools.SetActiveSelf(btn_Effect[i], false);

        // After the timeout the button is turned off, the routine handle is cleared, and further
        // clicks only show the limit toast.
        ReMatchBtnState(false);
        routine_UpdateReMatchingBtn = null;
        isRequestTimeOut = true;        
    }

    public void OnDisconnectUser(long usn = -1)
    {
        // Runs at most once, and only after UpdateReMatchingBtn has run.
        if (isPassibleDisconnectUserMsg == true || isUpdateReMatcingBtn == false)
            return;

        isPassibleDisconnectUserMsg = true;

        if (routine_UpdateReMatchingBtn != null)
        {
            StopCoroutine(routine_UpdateReMatchingBtn);
            routine_UpdateReMatchingBtn = null;

            // The default -1 comes from DelayDisconnect_Routine and OnReMatchResponse; only a real
            // usn logs a failed request.
            if (usn != -1)
            {
                _responseUsn = usn;
                ReMatchingInfoLog(ReMatchLogType.Fail);
            }
        }

        ReMatchBtnState(false);
    }

    public void OnReMatchRequest(long usn)
    {
        // Records who asked and when, for ReMatchingInfoLog.
        SaveRequestTime();
        _requestUsn = usn;
        // If our own request is already counting down, both sides want the rematch, so it is
        // accepted at once. A pending disconnect timer leads to a delayed refusal, and any other
        // case asks the player.
        if (routine_UpdateReMatchingBtn != null)
            MainSystem.pvpClient.SendReMatchResponse(true);
        else if (routine_DelayDisconnect != null)
            routine_DelayReject = StartCoroutine(OnDelayReject_Routine());
        else
            StartCoroutine(OnReMatchRequest_Routine());
    }

    IEnumerator OnDelayReject_Routine()
    {
        // The random delay in the same range makes the refusal come after a wait instead of at
        // once.
        float wait = UnityEngine.Random.Range(delay_DisconnectTime_Min, delay_DisconnectTime_Max);
        yield return SWCoroutineManager.WaitForSeconds(wait);

        SendReMatchResponse(false);
    }

    IEnumerator OnReMatchRequest_Routine()
    {
        //이펙트 재생
        if (null != reMatchEffectObj)
        {
            NGUITools.SetActiveSelf(reMatchEffectObj, true);
            ReMatchBtnState(false);
            yield return SWCoroutineManager.WaitForSeconds(reMatchEffectTime);

            //팝업 띄우기
            var _popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "REMATCH_POPUP_TEXT", false,
            () =>
            {
                // Yes accepts; the other two callbacks refuse.
                SendReMatchResponse(true);
            }, () =>
            {
                SendReMatchResponse(false);
            }, () =>
            {
                SendReMatchResponse(false);
            });
            NGUITools.SetActiveSelf(reMatchEffectObj, false);

			for (int i = btn_ReMatchingCountResponse; i > 0; i--)
			{
				if (null != _popup)
				{
					// The string's format slot receives the seconds left, from 10 down to 1 by
					// default.
					_popup.UpdateDefaultLabel(string.Format(StringTable.Get("REMATCH_POPUP_TEXT"), i));
				}

				yield return SWCoroutineManager.WaitForSeconds(1.0f);
			}

			// When the countdown ends, the popup is closed by its close handler.
			_popup.OnCloseClick();
		}
        yield return null;
    }

    private void SendReMatchResponse(bool tf)
    {
        MainSystem.pvpClient.SendReMatchResponse(tf);
        ReMatchBtnState(false);
        // A refusal blocks later rematch clicks through isSendReject.
        isSendReject = !tf;

        // The local user is recorded as the responder, and only a refusal is logged.
        _responseUsn = MainSystem.user.Usn;

        if (tf == false)
            ReMatchingInfoLog(ReMatchLogType.Fail);
    }

    public void OnReMatchResponse(bool isApply, long usn)
    {
        _responseUsn = usn;

        // A refusal is handled like an opponent leaving, so the button turns off and later notices
        // are ignored.
        if (isApply == false)
            OnDisconnectUser();
    }

    IEnumerator DelayDisconnect_Routine()
    {
        // After a random wait between the two configured bounds, the opponent is reported as gone.
        float wait = UnityEngine.Random.Range(delay_DisconnectTime_Min, delay_DisconnectTime_Max);
        yield return SWCoroutineManager.WaitForSeconds(wait);

        OnDisconnectUser();
    }

    public void onReMatchServerInfo()
    {
        // A confirmed rematch also sets the flag, so later disconnect notices are ignored.
        isPassibleDisconnectUserMsg = true;
        ReMatchingInfoLog(ReMatchLogType.Success);
    }

    private void SaveRequestTime()
    {
        // Start time for the elapsed time that ReMatchingInfoLog reports.
        _requestTime = TimerManager.currServerTime;
    }

    /// <summary>
    /// Values are sent to the log as integers.
    /// </summary>
    private enum ReMatchLogType
    {
        Success = 1,
        Fail = 2,
        Request_To_AI = 3,
    }

    private void ReMatchingInfoLog(ReMatchLogType _logType)
    {
        // Works out which rematch attempt this is: with a limit of 3 and 3 remaining it gives 1,
        // and with 1 remaining it gives 3.
        int _reMatchIndex = (int)GameBridge.Setting.REMATCH_LIMIT_COUNT - this.reMatchPassibleCount + 1;
        string gameKey = MainSystem.gameStartInfo._gameKey;
        // The elapsed time is measured from the last SaveRequestTime to now.
        _responseTime = TimerManager.currServerTime - _requestTime;
        NMLogSender.ReMatchingInfo(_reMatchIndex, (int)_logType, gameKey, _requestUsn, _responseUsn, _responseTime);
    }

    public void OnDisconnectServerByTimeOut()
    {
        // After a server timeout, likes are turned off and rematch clicks only show the limit
        // toast.
        SetDisableLikeButton();

        isRequestTimeOut = true;
        ReMatchBtnState(false);
    }
}
