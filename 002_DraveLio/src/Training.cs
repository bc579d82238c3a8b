/*
 * Runs a training match against one AI opponent on top of PVEBaseGame. Start chooses the scene to
 * return to and waits for the base load and the map. It then plays the intro FSM, and a coroutine
 * watching that FSM starts the world and the game. LoadTrainingLevel works out both team levels
 * and passes both decks to GameBridge. During play, two test toggles and their tooltips change UI
 * and bridge state, and app pause either opens the pause popup or, for tier-0 users, freezes time
 * and shifts timers on resume. GameOverDetail settles the winner and reports, and NextLoadLevel
 * tears the match down and loads nextScene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Training : PVEBaseGame
{

    public InGamePausePopup ingamePopup;
    [SerializeField]
    private InGamePausePopup pausePopup;

    [SerializeField]
    private GameObject[] battlePointEnergeToggle;
    [SerializeField]
    private GameObject[] invincibleLeaderToggle;

    [SerializeField]
    private GameObject controlExplainToggle;
    [SerializeField]
    private UILabel controlExplainLabel;

    public GameObject ingameBadLantencyAlarm;

    public GameObject darkPlayMaker;
    public GameObject lightPlayMaker;

    /// <summary>
    /// Both levels start as the player's account level in StartGameAiMode; only the AI's side is
    /// then replaced, and PrepareWorld reads both.
    /// </summary>
    private int redTeamLevel = 0;
    private int blueTeamLevel = 0;

    /// <summary>
    /// The numeric values double as indices into the two toggle arrays.
    /// </summary>
    enum ToggleType
    {
        On = 0,
        Off,
    }

    /// <summary>
    /// Current state of the two test toggles, flipped by OnInvincibleLeader and
    /// OnInfiniteBattlePoint; both start false to match the Off visuals set in Start.
    /// </summary>
    private bool IsInvincibleLeader = false;
    private bool IsinfiniteBattlePoint = false;

    /// <summary>
    /// Written only on the tier-0 pause path and read on resume to extend the finish time.
    /// </summary>
    private long pauseTime = 0;				// 어플 pause 시간 - 카드 재사용 대기시간 보정용
    /// <summary>
    /// Read on resume to push every unit's reviveEndRealTime forward by the real time spent paused.
    /// </summary>
    private float cachedPauseRealTime = 0f;	// 어플 pause 시간 - 리스폰 시간 보정용

    /// <summary>
    /// Kept so OnControlRelease can stop a tooltip that is still waiting for its delay.
    /// </summary>
    private Coroutine showControlExplainCoroutine;

    protected override void Awake()
    {
        base.Awake();

        // 히어로 간소화
        cardGroupRoot.SetActive(false);

        if (pausePopup != null)
        {
            // 퀘스트, 설정 ( 항복, 재시작 )
            pausePopup.SetActiveButtonGroup(false);
        }
    }

    protected override IEnumerator Start()
    {
        // Paired with TimerManager.Restore in OnDestroy.
        TimerManager.Save();

        // Releases any scope still held before a new one is taken below, so only one lock is held
        // at a time.
        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }

        // Return target for NextLoadLevel: tier-0 users go to the lobby, the many-leader PvE mode
        // goes to the chapter list, and anything else goes to deck edit.
        if (MainSystem.user.MenuGuide.IsTier0())
        {
            nextScene = SceneEnum.Lobby;
        }
        else if (PVEManyLeaderAiElement.IsMode())
        {
            nextScene = SceneEnum.TrainingPvEChapterList;
        }
        else
        {
            nextScene = SceneEnum.TrainingDeckEdit;
        }

        disableCameraEventScope = DisableCameraEventScope.Lock();	//	트레이닝 입장 로딩 시 손쉽게 오른쪽 중앙버튼 눌러 전장 진입하는 것을 막기 위해
        // The loading scope covers the base Start and the map load, and it is released when the
        // using block ends.
        using (Loading.LoadingScope.Lock())
        {
            yield return base.StartCoroutine(base.Start());

            this.WinnerTeam = TeamType.Neutral;

            yield return null;

            // Polls once per frame until the map reports it is loaded.
            while (this.isCompletedLoadMap == false)
            {
                yield return null;
            }
        }

        missionState.gameObject.SetActive(false);

        if (MainSystem.user.MenuGuide.IsTier0())
        {
            // The key includes the battle win count, so the tutorial FSM runs once for each
            // win-count value. The flag is saved right away, so re-entering with the same count
            // skips it.
            if (!DraveLioDK.GetBool(string.Format("Tutorial.Training_{0}", MainSystem.user.MenuGuide.GetBattleWinCount()), false))
            {
                TutorialPlayMakerActive();

                DraveLioDK.SetBool(string.Format("Tutorial.Training_{0}", MainSystem.user.MenuGuide.GetBattleWinCount()), true);

                PlayMakerFSM.BroadcastEvent(string.Format("Load_{0}", MainSystem.user.MenuGuide.GetBattleWinCount()));

                if(MainSystem.level.map != null)
                {
                    MainSystem.level.map.TowerArea.SetLineOffsetUV(false);
                }
            }
        }
        else if (PVEManyLeaderAiElement.IsMode())
        {
            missionState.MissionStateCheck(MainSystem.current_PveData);
        }

        MainSystem.level.map.StartBGM();
        ingameResult.gameObject.SetActive(true);
        StartIntroPlaymaker();

        // Both test toggles start in the Off visual to match their false flags.
        SetBattlePointEnerge(ToggleType.Off);
        SetInvincibleLeader(ToggleType.Off);
        Loading.FadeOutTransition(0f, 0.5f, false);
    }

    protected override void OnDestroy()
    {

        GalacticHUD.GalacticHUDPlugin.CancelSettingsTraining(this);
        // Undoes the TimerManager.Save done at the start of Start.
        TimerManager.Restore();

        if (pausePopup != null && pausePopup.Opened())
        {
            pausePopup.Close();
        }

        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }

        // Clears the PvE data here as well as in NextLoadLevel, so it is gone even when the scene
        // ends some other way.
        MainSystem.current_PveData = null;

        base.OnDestroy();
    }

    public void StartGameAiMode()
    {
        // Example: a Dark player at account level 20 keeps red at 20, while blue becomes the AI
        // bias level for that account level, clamped to 1 through the user level maximum. A Light
        // player gets the mirror case. A player on neither team leaves both levels at 20.
        PlayerData myPlayerData = UnitManager.GetPlayerData(MainSystem.usn);
        redTeamLevel = myPlayerData.accountLevel;
        blueTeamLevel = myPlayerData.accountLevel;

        // aidata
        if (myPlayerData.team == TeamType.Dark)
        {
            AiInfoProperty aiProperty = GameBridge.GetAiInfo((int)MainSystem.trainingInfo.aiID);

            blueTeamLevel = GameBridge.getAiBiasLevel(enumLevelBiasRarity.LevelBiasAccount, (AiFunctionType)aiProperty.FUNCTION_TYPE, myPlayerData.accountLevel);
            blueTeamLevel = Mathf.Clamp(blueTeamLevel, 1, GameBridge.GetUserLevelMax());
        }
        else if (myPlayerData.team == TeamType.Light)
        {
            AiInfoProperty aiProperty = GameBridge.GetAiInfo((int)MainSystem.trainingInfo.aiID);

            redTeamLevel = GameBridge.getAiBiasLevel(enumLevelBiasRarity.LevelBiasAccount, (AiFunctionType)aiProperty.FUNCTION_TYPE, myPlayerData.accountLevel);
            redTeamLevel = Mathf.Clamp(redTeamLevel, 1, GameBridge.GetUserLevelMax());

        }

    }

    /// <summary>
    /// An explicit winner set here is kept, because GameOverDetail only derives one from tower
    /// scores while WinnerTeam is still Neutral.
    /// </summary>
    public void SetWinner(TeamType team)
    {
        this.WinnerTeam = team;
    }


    // 포션 Training 만 사용. 타 게임은 체결.
    public override IEnumerator NextLoadLevel()
    {
		GalacticHUD.GalacticHUDPlugin.CancelSettingsTraining(this);
		using (DisableCameraEventScope disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            MainSystem.ui.main.Popup.ClearPopup();

            MainSystem.level.StopGame();

            // The screen is faded in before bundles are unloaded and the level changes.
            yield return Loading.FadeInTransition(0f, 0.5f, true);

            BundleManager.UnloadBundle(false);

            // Training info is cleared only on the way back to the lobby, so deck edit and the
            // chapter list still see it.
            if (nextScene == SceneEnum.Lobby)
            {
                MainSystem.trainingInfo.Clear();
            }

            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(nextScene, () =>
            {
                MainSystem.level.Unload();

                UnitManager.PlayerDatas.Clear();
                UnitManager.entityMaskList.Clear();
                UnitManager.isInitializedCardInventory.Clear();
                MainSystem.current_PveData = null;
            }, null));
        }

        yield break;
    }

    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        // For non-tier-0 users, going back opens or closes the pause popup instead of leaving.
        // Tier-0 users get no action, and either way the method yields one frame.
        if (!MainSystem.user.MenuGuide.IsTier0() )
        {
            pausePopup.OnPauseButtonClick();
        }
        yield return null;
    }

    public bool GameOverDetail(List<PktLeaderBattleRecord> leaderBattleRecords)
    {
		GalacticHUD.GalacticHUDPlugin.CancelSettingsTraining(this);

		// The pause popup is closed and hidden so it can't be opened over the result.
		if (pausePopup != null)
        {
            if (pausePopup.Opened() == true)
            {
                pausePopup.Close();
            }

            pausePopup.gameObject.SetActive(false);
        }

        GameOverDetailImpl();

        UpdateGameScoreData(leaderBattleRecords);

        // Example: Dark tower score 3 and Light 2 gives Dark. Equal scores leave Neutral, which is
        // later reported as a draw.
        if (this.WinnerTeam == TeamType.Neutral)
        {
            if (ingameInfo.mTowerScore_DarkSide > ingameInfo.mTowerScore_LightSide)
            {//다크승
                this.WinnerTeam = TeamType.Dark;
            }
            else if (ingameInfo.mTowerScore_DarkSide < ingameInfo.mTowerScore_LightSide)
            {//라이트승
                this.WinnerTeam = TeamType.Light;
            }
        }

        FollowCamera.Active.OnEndGame();

        // Chooses between two presentation coroutines depending on IsEmptyTowerDestroy.
        if (IsEmptyTowerDestroy())
        {
            TordeVia.SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_Start_Reconnect(), null);
        }
        else
        {
            TordeVia.SWCoroutineManager.StartSWCoroutine(this, GameOverPresentation_Start(), null);
        }

        // The PvE mode sends its game-over request through a scene coroutine, while other training
        // only makes an offline report with the winner as an int.
        if (PVEManyLeaderAiElement.IsMode())
        {
            MainSystem.RunSceneCoroutine(ReqestGameOverRoutine(true));
        }
        else
        {
            ingameResult.OfflineGameReport((int)WinnerTeam);
        }

        int result = 1; // 익명 승패결과 (1.승리, 2.패배, 3.무승부, 4.중간종료, 5.게임외적인요인으로중단
        int? code = null;
        int? subCode = null;
        string progressID = null;
        int disconnectCount = 0;
        // Despite its name, this holds the player's own side's tower score: the dark score unless
        // the player is Light.
        int userLevel = UnitManager.MyTeam != TeamType.Light ? ingameInfo.mTowerScore_DarkSide : ingameInfo.mTowerScore_LightSide; // 점령한 지역 수
        // Example: if the player is Light and the winner is Neutral, the result is 'D'. If the
        // winner equals the player's team, it is 'W'. Any other winner gives 'L'.
        char matchResult = WinnerTeam == UnitManager.MyTeam ? 'W' : WinnerTeam == TeamType.Neutral ? 'D' : 'L'; // 매치결과
        int playTime = 0; // 게임 시간
        long towerDPMe = 0; // 아군타워 대미지
        long towerDPOpp = 0; // 적군타워 대미지
        long entityDpMe = 0; // 아군기체 대미지
        long entityDpOpp = 0; // 적군기체 대미지
        int darkRankPoint = MainSystem.user.DarkRankingPoint; // 어둠진영 랭킹 포인트 (게임 생태 전)
        int recentDarkRankPoint = MainSystem.user.DarkRankingPoint; // 어둠진영 랭킹 포인트 (가장 최근)
        int lightRankPoint = MainSystem.user.LightRankingPoint; // 빛진영 랭킹 포인트 (게임 생태 전)
        int recentLightRankPoint = MainSystem.user.LightRankingPoint; // 빛진영 랭킹 포인트 (가장 최근)
        int numOfEmotions = 0; // 이모티콘 사용 횟수
        int numOfPings = 0; // 핑 사용 횟수
        int numOfShards = 0; // 파편 사용량
        TeamType team = UnitManager.MyTeam;
        long? collectionTokenBalance = null;
        FollowCamera.eMode mode = FollowCamera.Active.ZoomMode;
        // 0 while the camera follows a target, 1 otherwise.
        int viewType = FollowCamera.Active.IsFollowTarget() ? 0 : 1;
        NMLogSender.GameEnd(result, code, subCode, null, null, 0, progressID, disconnectCount, userLevel, matchResult, playTime, towerDPMe, towerDPOpp, entityDpMe, entityDpOpp, darkRankPoint, recentDarkRankPoint, lightRankPoint, recentLightRankPoint, numOfEmotions, numOfPings, numOfShards, team, null, collectionTokenBalance, null, (int)mode, viewType, 0, 0, 0, "PvE.UUID", null, 0, "0", "0", null, null, false, null);

        // Turns off the back-button handling that OnPlayIntroProc turned on.
        BackButtonScope.Use = false;
        return true;
    }


    /// <summary>
    /// Shows the intro FSM, sends it the "1VS1" event, and starts the coroutine that waits for it
    /// to finish.
    /// </summary>
    public void StartIntroPlaymaker()
    {
        introFSM.gameObject.SetActive(true);
        introFSM.SendEvent("1VS1");
        TordeVia.SWCoroutineManager.StartSWCoroutine(this, OnPlayIntroProc(), null);
    }

    private IEnumerator OnPlayIntroProc()
    {
        // 플메가 로드되면서 TimeSet에 의해 timeScale을 본의 아니게 0으로 했다 1로 하는 트릭이 있는데..
        // 테스트 및 연구.
        while (!introFSM.Fsm.Finished)
        {
            // Waits one frame at a time until the intro FSM reports it has finished.
            yield return null;
        }

        //부활대기시간 종료부터 체크되도록 이곳에서 타이머 폭파시킴.
        introFSM.gameObject.SetActive(false);
        // Passes the current time scale into the world start.
        GameBridge.StartWorld(0, Time.timeScale);

        ingameInfo.alert.AddMessage("INGAME_MSG_03", 10f, NoticePosition.Start);
        ShowNormalUI();

        ShowEmotionRoot();

        // 일정시간마다 전투 정보 참여 버튼 멘트를 바꾸는 코루틴 시작
        RepotionBattleInfoBTN();

        // The many-leader PvE mode shows the mission state and starts its own element. Other
        // training starts the level directly.
        if (PVEManyLeaderAiElement.IsMode())
        {
            missionState.gameObject.SetActive(true);

            PVEManyLeaderAiElement pvePvELeaderElement = MainSystem.gameElement.Get<PVEManyLeaderAiElement>();
            if (pvePvELeaderElement != null)
            {
                pvePvELeaderElement.StartGame();
            }
        }
        else
        {
            MainSystem.level.StartGame();
        }

        ingameInfo.InitForStartGame();

        SetPlayModeCamera();
        NMLogSender.GameStart(1, UnitManager.MyTeam, null, null, null, 1, 0, 0, 0, "0");
        // Back-button handling is active only from here until GameOverDetail turns it off.
        BackButtonScope.Use = true;

        // Releases the camera lock taken in Start now that play has begun.
        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }


        // Restores the pause popup buttons hidden in Awake, except for tier-0 users.
        if (pausePopup != null )
        {
            if(!MainSystem.user.MenuGuide.IsTier0())
			    pausePopup.SetActiveButtonGroup(true);
        }

        // Clears DisableCameraEventScope as a final step once the intro has finished.
        DisableCameraEventScope.Clear();
    }

    protected override IEnumerator FinishPresent()
    {
        Loading.ShowFade(false);
        Loading.ShowLoading(false);

        introFSM.gameObject.SetActive(false);

        ingameResult.SetFinishedEventPlayerMaker(true);

        emotionController.SetGameOver();

        // Only a win for the player's team sends the training-win tutorial step, and the coroutine
        // waits frame by frame until the request is done.
        if (UnitManager.IsSameTeam(this.WinnerTeam) == true)
        {
            WWWRequest _request = MainSystem.user.MenuGuide.RequestTutorialStep(MenuGuideUI.CheckEnum.TRAINING_WIN, MainSystem.user.GetCurrentLeaderCardId());
            if (_request != null)
            {
                while (_request.IsDone == false)
                {
                    yield return null;
                }

                var json = _request.Data;
            }
        }

        ingameResult.SetTutorialReward(this.WinnerTeam);

        // 트레이닝은 멀티리그전 이벤트 배틀과 달리 2분의 결과보여주기가 필요없기 때문에 true를 넘겨주지 않는다.
        if (PVEManyLeaderAiElement.IsMode())
        {
            // In PvE mode the result object is hidden and no result popup is opened.
            ingameResult.gameObject.SetActive(false);
        }
        else
        {
            MainSystem.RunSceneCoroutine(OpenResultPopUp());
        }
    }

    public void LoadTrainingLevel()
    {
        // Must run first, because PrepareWorld below reads redTeamLevel and blueTeamLevel.
        StartGameAiMode();

        // The AI player's key is usn plus the AI id. The same value is used for the match data
        // lookup, the entity list and the bot sync.
        long aiPlayer = MainSystem.usn + MainSystem.trainingInfo.aiID;

        MatchUserData? red = null;
        MatchUserData? blue = null;

        MainSystem.GetMatchUserData(MainSystem.usn, out red);					//userID, match_p_id 가 MainSystem.usn 와 같은 MatchUserData 반환
        // Both out values are nullable and are read with .Value below, so match data must exist
        // for both keys.
        MainSystem.GetMatchUserData(aiPlayer, out blue);

        // The opponent team is Dark unless the player is Dark, in which case it is Light. The same
        // expression is used again for the AI's entity lists.
        GameBridge.PrepareWorld(0, MainSystem.level.id, MainSystem.level.stageId,
            redTeamLevel, blueTeamLevel, UnitManager.MyTeam != TeamType.Dark ? TeamType.Dark.ToInt() : TeamType.Light.ToInt(),
            UnitManager.MyTeam.ToInt(), 3, 0, 1);               // 트레이닝 배틀 오브젝트

        if (MainSystem.user.MenuGuide.IsTier0())
        {
            // Sends at most five entries: the upper index is the smaller of the deck length minus
            // one and 4. For example, 7 entries give 4 and 3 entries give 2.
            GameBridge.ReceiveEntityList(0, MainSystem.usn, 0, Math.Min(red.Value.decks.Length - 1, 4),
                       red.Value.decks, 9/*EntityOriginType.CARD_UNIT*/, 0/*battlepoint*/,
                       UnitManager.MyTeam.ToInt(), -1, 0, -1, 0);

            GameBridge.ReceiveEntityList(0, aiPlayer, 0, Math.Min(blue.Value.decks.Length - 1, 4),
                blue.Value.decks, 9/*EntityOriginType.CARD_UNIT*/, 0/*battlepoint*/,
                UnitManager.MyTeam != TeamType.Dark ? TeamType.Dark.ToInt() : TeamType.Light.ToInt(), -1, 0, -1, 0);
            // Bot units are synced with the AI deck only on the tier-0 path.
            UnitManager.SyncBotUnitList(0, aiPlayer, blue.Value.decks);
        }
        else
        {
            List<LeaderTraining.LeaderTrainingProperty> leaderTrainigPropertyList = GameBridge.GetLeaderTrainingPropertyList(red.Value.decks[0] / 100);
            for (int i = 0; i < leaderTrainigPropertyList.Count; i++)
            {
                int leaderBattle = (int)leaderTrainigPropertyList[i].TRAINING_ID % 100;
            }
            // Outside tier-0, both sides are sent with a fixed upper index of 4.
            GameBridge.ReceiveEntityList(0, MainSystem.usn, 0, 4,
                red.Value.decks, 1, 0, UnitManager.MyTeam.ToInt(),
                -1, 0, -1, 0);

            leaderTrainigPropertyList = GameBridge.GetLeaderTrainingPropertyList(blue.Value.decks[0] / 100);
            for (int i = 0; i < leaderTrainigPropertyList.Count; i++)
            {
                int leaderBattle = (int)leaderTrainigPropertyList[i].TRAINING_ID % 100;
            }
            GameBridge.ReceiveEntityList(0, aiPlayer, 0, 4,
                blue.Value.decks, 1, 0,
                UnitManager.MyTeam != TeamType.Dark ? TeamType.Dark.ToInt() : TeamType.Light.ToInt(), -1, 0, -1, 0);
        }
    }

    public void OnInvincibleLeader()
    {
        MatchUserData? red = null;
        // Uses the player's own match data; the card id from it selects the entity whose damage
        // simulation mode changes.
        MainSystem.GetMatchUserData(MainSystem.usn, out red);

        if (IsInvincibleLeader)
        {
            SetInvincibleLeader(ToggleType.Off);
            // Switching off passes 1 and switching on passes 0f; the visual and the flag change
            // together with it.
            GameBridge.InHouseTest_SetEntityDamageSimulationMode(0, red.Value.cardId, 1);
            IsInvincibleLeader = false;
        }
        else
        {
            SetInvincibleLeader(ToggleType.On);
            GameBridge.InHouseTest_SetEntityDamageSimulationMode(0, red.Value.cardId, 0f);
            IsInvincibleLeader = true;
        }
    }

    public void OnInfiniteBattlePoint()
    {
        if (IsinfiniteBattlePoint)
        {
            SetBattlePointEnerge(ToggleType.Off);

            Unit unitEntity = UnitManager.GetPlayerUnit(true);
            if (unitEntity != null)
            {
                if (unitEntity.actionState == EntityActionStateType.Action_Die)
                {
                    // A dead unit can't take the multiplier now, so any earlier waiting coroutine
                    // is stopped and a new one applies it on revive. Both calls use the string
                    // form, because StopCoroutine by name only stops coroutines started by name.
                    StopCoroutine("CheckRevive_InFiniteBattlePoint");
                    StartCoroutine("CheckRevive_InFiniteBattlePoint", 1);
                }
                else
                {
                    // Switching off restores a multiplier of 1 at once while the unit is alive.
                    GameBridge.InHouseTest_SetBattlePointMultiple(0, UnitManager.playerEntityID, 1);
                }
            }

            IsinfiniteBattlePoint = false;
        }
        else
        {
            SetBattlePointEnerge(ToggleType.On);

            Unit unitEntity = UnitManager.GetPlayerUnit(true);
            if (unitEntity != null)
            {
                if (unitEntity.actionState == EntityActionStateType.Action_Die)
                {
                    StopCoroutine("CheckRevive_InFiniteBattlePoint");
                    StartCoroutine("CheckRevive_InFiniteBattlePoint", 8);
                }
                else
                {
                    // 전우 획득 8배 -> 켬
                    GameBridge.InHouseTest_SetBattlePointMultiple(0, UnitManager.playerEntityID, 8);
                }
            }

            IsinfiniteBattlePoint = true;
        }
    }

    public void OnInvincibleLeaderPress()
    {
        // Starts the delayed tooltip for this control; the key is looked up in the StringTable.
        showControlExplainCoroutine = StartCoroutine(ShowControlExplainAsync("INGAME_INVINCIBLE_POPUP"));
    }

    public void OnInfiniteBattlePointPress()
    {
        showControlExplainCoroutine = StartCoroutine(ShowControlExplainAsync("INGAME_ENERGYSPD_POPUP"));
    }

    public void OnControlRelease()
    {
        // Stops a tooltip that has not appeared yet, so it can't show after release, then hides
        // any tooltip already shown.
        if (null != showControlExplainCoroutine)
            StopCoroutine(showControlExplainCoroutine);

        controlExplainToggle.SetActive(false);
    }

    private IEnumerator ShowControlExplainAsync(string _key)
    {
        // The trigger and its position are read at press time, before the delay. With no current
        // trigger, no tooltip is shown.
        UIEventTrigger currentTrigger = UIEventTrigger.current;
        if (null == currentTrigger)
            yield break;

        Vector3 triggerPosition = currentTrigger.transform.position;
        // Waits the UI camera's tooltip delay, so a short press released earlier never shows the
        // tooltip.
        yield return new WaitForSeconds(UICamera.current.tooltipDelay);

        controlExplainLabel.text = StringTable.Get(_key);
        controlExplainToggle.transform.position = triggerPosition;
        controlExplainToggle.SetActive(true);
    }

    private IEnumerator CheckRevive_InFiniteBattlePoint(int bPPointMultiple)
    {
        // Watches the unit found at start. If there is none, the multiplier is never applied.
        Unit unit = UnitManager.GetPlayerUnit(true);
        if (unit == null)
            yield break;

        // Waits one frame at a time until the unit enters the revive state, then applies the
        // multiplier passed in.
        while (unit.actionState != EntityActionStateType.Action_Revive)
        {
            yield return null;
        }
        GameBridge.InHouseTest_SetBattlePointMultiple(0, UnitManager.playerEntityID, bPPointMultiple);
    }

    private void OnApplicationPause(bool pause)
    {
        // Pause and resume are ignored once the result is visible or the game is over.
        if (ingameResult.IsVisible || isGameOver)
            return;

        if (pause)
        {
            if (!MainSystem.user.MenuGuide.IsTier0())
            {
                // The popup object is activated before Open, in case it was hidden.
                if (pausePopup.gameObject.activeSelf == false)
                {
                    pausePopup.gameObject.SetActive(true);
                }

                if (pausePopup.Opened() == false)
                {
                    pausePopup.Open();
                }
            }
            else
            {
                // On the tier-0 path there is no pause popup; time is frozen and both clocks are
                // recorded for the resume path.
                pauseTime = TimeUtil.GetCurrentTimestamp();
                TimerManager.PauseTimeScale();
                cachedPauseRealTime = Time.realtimeSinceStartup;
            }

            return;
        }

        // While back-button handling is off, an open pause popup is closed on resume.
        if (false == BackButtonScope.Use)
        {
            if (pausePopup.gameObject.activeSelf && pausePopup.Opened())
            {
                pausePopup.Close();
            }
        }

        if (MainSystem.user.MenuGuide.IsTier0())
        {
            TimerManager.ResumeTimeScale();
            // Example: a timestamp gap of 30 at timeScale 1 adds 30 to the finish time.
            float fDiffTime = (TimeUtil.GetCurrentTimestamp() - pauseTime) * Time.timeScale;
            ingameInfo.ApplyPauseToFinishTime(fDiffTime);

            for (int i = 0, _size = UnitManager.PlayerDatas.Count; i < _size; ++i)
            {
                Unit unit = UnitManager.PlayerDatas[i] == null ? null : UnitManager.PlayerDatas[i].unit;
                if (unit != null)
                {
                    // Example: a revive end of 100, a pause at real time 90 and a resume at 130
                    // give a new revive end of 140, so the remaining 10 is kept.
                    unit.reviveEndRealTime = unit.reviveEndRealTime - cachedPauseRealTime + Time.realtimeSinceStartup;
                }
            }
        }

        // 어플 내려갔다 내부 코루틴들을 진행시키면, executequeue가 실행될 때 ActionBySkillEvent 가 순식간에 진행되는 문제가 생긴다.

        GetSkillControlSystem(UnitManager.playerEntityID).CancelSkill();
        // Every resume also drops the selected card slot, reserved summons, exhibits, the cost
        // preview and any camera drag, so no input half-done before the pause carries over.
        GetSelectCardSystem(UnitManager.playerEntityID).ForceDeselectSlot();

        CardUnit.ClearReservedSummon();
        UnitManager.ShowExhibit(0);
        UnitManager.ResetFollowExhibit();
        GetRegenGauageSystem(UnitManager.playerEntityID).HideUseCost();
        FollowCamera.Active.OnDragEnd(false);
    }

    // 백버튼.
    protected override bool OnBackButton()
    {
        // For non-tier-0 users with no result showing, the back button toggles the pause popup and
        // returns true as handled. Otherwise the base class handles it.
        if (!MainSystem.user.MenuGuide.IsTier0() && pausePopup != null && ingameResult.IsVisible == false)
        {
            pausePopup.OnPauseButtonClick();

            return true;
        }

        return base.OnBackButton();
    }

    protected override void OnBackButtonPlaySound()
    {
        if (pausePopup != null)
        {
            // Plays the first UIPlaySound found under the pause popup, if there is one.
            var closePopup = pausePopup.GetComponentInChildren<UIPlaySound>();
            if (closePopup)
            {
                closePopup.Play();
            }
        }
    }

    private void SetBattlePointEnerge(ToggleType _type)
    {
        // Hides the opposite visual, then shows the chosen one. For example, On hides index 1 and
        // shows index 0.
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

    private void TutorialPlayMakerActive()
    {
        // A Neutral team leaves both tutorial PlayMaker objects unchanged.
        if (UnitManager.MyTeam == TeamType.Dark)
        {
            darkPlayMaker.SetActive(true);
            lightPlayMaker.SetActive(false);
        }
        else if (UnitManager.MyTeam == TeamType.Light)
        {
            darkPlayMaker.SetActive(false);
            lightPlayMaker.SetActive(true);
        }
    }

    public void SendEventUnitDeath(Unit unit)
    {
        var targetID = unit.property.CardId;

        // Broadcasts an event named from the dead unit's card id; FSM listeners must use the same
        // "DestoryUnitType_" spelling.
        PlayMakerFSM.BroadcastEvent(string.Format("DestoryUnitType_{0}", targetID));
    }
}
