/*
 * Runs one phase of an offline tutorial battle that is driven by PlayMaker state machines. Awake
 * activates the scene FSMs whose PlayMakerCallMethodImpl ID matches the stored "Tutorial.UnitID"
 * and deactivates the others that carry that component. Start then reads the faction of the first
 * active FSM's card to choose the player's team, loads the map and starts the battle; if no FSM is
 * active, it goes to the lobby instead. During play, FSM actions call the public methods here to
 * show dialogs and hand hints, set card and skill check flags, and pass unit deaths into mission
 * counters and death tallies. NextLoadLevel moves to the scene chosen by currentPhase or forced by
 * LoadLevelProc, and clears unit and level state once the change finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using TordeVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IPreparedScene by returning an empty PreparedScene, and overrides the SingleModeGame
/// hooks for start-up, back button and ground press.
/// </summary>
public class TutorialGame : SingleModeGame, BundleManager.IPreparedScene
{
    /// <summary>
    /// Passed to MainSystem.level.SetId, and combined with the chosen team to get the map prefab
    /// name in Start.
    /// </summary>
    public int tutorialLevelNo;
    /// <summary>
    /// Shown only when a server exists and its tutorialskip_yn feature flag is set; otherwise it
    /// keeps the state it has in the scene.
    /// </summary>
    public GameObject tutorialSkipToggle;

    /// <summary>
    /// The two team levels and sampleDecks are passed unchanged to MainSystem.level.StartGame after
    /// the map has loaded.
    /// </summary>
    public int redTeamLevel;
    public int blueTeamLevel;
    public int[] sampleDecks;

    public TutorialDetailDialog tutorialDetailDialog;
    public InGamePausePopup pausePopup;
    public TutorialBPFullAlarmPopup BPFullAlarmPopup;

    /// <summary>
    /// Candidate FSMs keyed by the ID on their PlayMakerCallMethodImpl. GetPlayMakerFSM treats the
    /// first active one in array order as the current tutorial.
    /// </summary>
    public PlayMakerFSM[] SceneFsmListener;

    /// <summary>
    /// Receives the "MaxBattlePoint" event; when it is null, SendEventMaxBattlePoint sends nothing.
    /// </summary>
    public PlayMakerFSM BattlePointMaxListener;

    public HandOrderer handOrder;

    public bool isInitGauge = true;
    public bool isOpenPopup = false;

    /// <summary>
    /// Values 1 to 3 pick the next scene, the stage ID and the prepared bundle in Start. Any other
    /// value leaves nextScene unchanged and stageId at -1, and requests no bundle.
    /// </summary>
    public int currentPhase;
    /// <summary>
    /// While set, OnApplicationPause neither opens nor closes the pause popup.
    /// </summary>
    public bool isSkip = false;
    public List<long> equalEnemyLeaderID;

    protected int[] forbidSlotIndexs;

    public GameObject skipPopupParticle;

    /// <summary>
    /// Its Active and InActive events are hooked only while this component is enabled.
    /// </summary>
    public SWMediaPlayerCtrl easyMovieTexture;
    public GameObject easyMovieReplayBtn;


    /// <summary>
    /// Enabled at the end of Start through SetStopMoveCollider(true).
    /// </summary>
    public GameObject[] stopMoves;

    public delegate void Callback_Default();

    /// <summary>
    /// 죽은 타워와 리더 카운트 구조체
    /// </summary>
    public struct DeathCount
    {
        public int leader;
        public int tower;

        /// <summary>
        /// Awake calls this for both sides, so each tutorial scene starts counting from zero.
        /// </summary>
        public void Init()
        {
            leader = 0;
            tower = 0;
        }
    }

    /// <summary>
    /// 보상 팝업
    /// </summary>
    public TutorialRewardPopup rewardPopup;

    /// <summary>
    /// 보상 타입과 해당 프리팹 그리고 갯수를 위한 클래스
    /// </summary>
    [Serializable]
    public class RewardItem
    {
        public int ItemID;
        public int count;
    }


    /// <summary>
    /// 보상을 셋팅한다.
    /// </summary>
    /// <param name="items">보상 아이템 최대 4개</param>
    /// <param name="endEventName">팝업이 끝날때 콜백될 play maker 이벤트 이름</param>
    public void SetReward(RewardItem[] items, string endEventName, int slotIndex = -1)
    {
        // slotIndex defaults to -1 when the caller gives none. The popup calls back with
        // endEventName when it closes.
        rewardPopup.SetInfo(items, endEventName, slotIndex);
    }



    protected override void Awake()
    {
        base.Awake();
        // Because the popup object starts inactive, OnApplicationPause will not open it until
        // something activates the object.
        pausePopup.gameObject.SetActive(false);

        if (tutorialSkipToggle != null && MainSystem.server != null)
            tutorialSkipToggle.SetActive(MainSystem.server.feature.tutorialskip_yn);

        // This must run in Awake so that Start can find the active FSM through GetPlayMakerFSM.
        ActivePlayerMaker();

        myDeathCount.Init();
        enemyDeathCount.Init();

        SetResolutionObjects();
    }

    public ResolutionRateEnable[] resolutionRateObjects;

    /// <summary>
    /// A null array or null entries are skipped, so scenes without resolution objects still start.
    /// </summary>
    private void SetResolutionObjects()
    {
        if (resolutionRateObjects == null)
            return;

        for (int i = 0; i < resolutionRateObjects.Length; ++i)
        {
            if (resolutionRateObjects[i] == null)
                continue;
            resolutionRateObjects[i].SetRateObject();
        }
    }

    protected override IEnumerator Start()
    {
        NMLogSender.TutorialStart();

        int stageId = -1;

        // For example, currentPhase 2 sets nextScene to Tutorial_3 and stageId to 40102. The same
        // phase later selects the TUTORIAL_3 prepared bundle.
        switch (currentPhase)
        {
            case 1:
                nextScene = SceneEnum.Tutorial_2;
                stageId = 40101;
                break;
            case 2:
                nextScene = SceneEnum.Tutorial_3;
                stageId = 40102;
                break;
            case 3:
                nextScene = SceneEnum.Lobby;
                stageId = 40103;
                break;
        }

        // With no active FSM there is no unit to take a faction from, so level setup is skipped
        // and ExceptionPlayMaker sends the player to the lobby.
        if (GetPlayMakerFSM() == null)
        {
            yield return StartCoroutine(ExceptionPlayMaker());
        }
        else
        {
            // The loading scope stays locked through level configuration, base start-up and map
            // loading. It is released when the using block ends, before StartGame runs.
            using (var loading = Loading.LoadingScope.Lock())
            {
                MainSystem.level.SetStageId(stageId);
                MainSystem.level.SetMode(BattleEnum.Off_Tutorial);

                if (GetPlayMakerFSM() != null)
                {
                    var playerMakerComponent = GetPlayMakerFSM().GetComponent<PlayMakerCallMethodImpl>();

                    if (playerMakerComponent != null)
                    {
                        var cardProperty = GameBridge.GetCardProperty(playerMakerComponent.ID);

                        if (cardProperty != null)
                        {
                            // The FSM card's FACTION value is cast directly to TeamType. If the
                            // component or the property is missing, myTeamType keeps its default
                            // of Light.
                            myTeamType = (TeamType)cardProperty.FACTION.Value;
                            UnitManager.ChooseTeam(myTeamType);
                        }
                    }
                }
                
                // Runs after the team is chosen, because both the base start-up and the map name
                // below depend on myTeamType.
                yield return StartCoroutine(base.Start());

                MainSystem.level.SetId(tutorialLevelNo);

                var mapName = MapInfo.GetMapPrefabName(tutorialLevelNo, myTeamType);

                // The load runs as a separate coroutine, and IsDone is polled once per frame until
                // it finishes.
                var loadlevel = SWCoroutineManager.StartSWCoroutine(this, ResourceManager.LoadLevelAsync(mapName));

                while (!loadlevel.IsDone)
                {
                    yield return null;
                }

                // Waits one more frame after the load reports done, before the loading scope is
                // released.
                yield return null;
            }

            // Only NextLoadLevel resets this, and only when going to the lobby. On resume,
            // OnApplicationPause closes the pause popup only when this flag is false.
            BackButtonScope.Use = true;

            MainSystem.level.StartGame(redTeamLevel, blueTeamLevel, sampleDecks);

            // Every FSM receives "Load" only after StartGame, so FSM logic starts against a
            // running battle. The saved AutoCard option key is then deleted.
            PlayMakerFSM.BroadcastEvent("Load");
            DraveLioDK.DeleteGlobalKey("Option.AutoCard");

            MainSystem.level.map.StartBGM();

            if (skipPopupParticle)
                skipPopupParticle.SetActive(true);

            // Light sets the line UV offset to false and Dark sets it to true; any other team type
            // leaves it unchanged.
            if (MainSystem.level.map != null && myTeamType == TeamType.Light)
                MainSystem.level.map.TowerArea.SetLineOffsetUV(false);

            if (MainSystem.level.map != null && myTeamType == TeamType.Dark)
                MainSystem.level.map.TowerArea.SetLineOffsetUV(true);

            SetStopMoveCollider(true);

            // Requests the bundle for the same scene that the earlier switch stored in nextScene,
            // so it can be prepared before the transition.
            if (currentPhase == 1)
                BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TUTORIAL_2);
            else if (currentPhase == 2)
                BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.TUTORIAL_3);
            else if (currentPhase == 3)
                BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.LOBBY);

            var camera = FollowCamera.Active;

            if (null != camera)
            {
                // The camera follows the player's team and is set to the maximum zoom limit mode.
                camera.Teamtype = myTeamType;
                camera.SetLimitZoomMode(FollowCamera.eMode.Max);
            }

            // Records the phase that is now being played under "Tutorial.InGameStep".
            DraveLioDK.SetInt("Tutorial.InGameStep", currentPhase);
        }
    }


    /// <summary>
    /// 튜토리얼미션의 동영상이 재생 되면 이벤트 
    /// </summary>
    protected void OnEnable()
    {
        // These handlers are paired with the removals in OnDisable, so the movie does not call
        // back into a disabled tutorial.
        if (easyMovieTexture != null)
        {
            easyMovieTexture.Active += OpenMovieEvent;
            easyMovieTexture.InActive += CloseMovieEvent;
        }
    }

    /// <summary>
    /// 튜토리얼 씬과 미션 씬이 넘어갈대 이벤트 
    /// </summary>
    protected void OnDisable()
    {
        if (easyMovieTexture != null)
        {
            easyMovieTexture.Active -= OpenMovieEvent;
            easyMovieTexture.InActive -= CloseMovieEvent;
        }
    }

    /// <summary>
    /// 동영상을 열때
    /// </summary>
    public void OpenMovieEvent()
    {
        // While the movie plays, the first slot's skill effect render queue is set to 0 and any
        // skill in progress is cancelled. CloseMovieEvent sets the render queue back to -1.
        if (GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList != null && GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList.Length > 0)
        {
            GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList[0].SetSkillEffectRenderQueue(0);
        }

        var skillControl = GetSkillControlSystem(UnitManager.playerEntityID);

        if (skillControl != null)
        {
            skillControl.CancelSkill();
        }
    }



    /// <summary>
    /// 동영상이 닫기면
    /// </summary>
    public void CloseMovieEvent()
    {
        if (GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList != null && GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList.Length > 0)
        {
            GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList[0].SetSkillEffectRenderQueue(-1);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Closes the pause popup if it is still open when this component is destroyed.
        if (pausePopup != null && pausePopup.Opened())
            pausePopup.Close();
    }

    /// <summary>
    /// Defaults to Light; Start overwrites it with the active FSM card's faction when that card is
    /// found.
    /// </summary>
    TeamType myTeamType = TeamType.Light;

    /// <summary>
    /// 강제로
    /// 다음 테스코를 넘긴다
    /// </summary>
    public void LoadNextLevelProc()
    {
        // Uses the nextScene chosen in Start, or one set earlier by SetForcedNextScene.
        MainSystem.RunSystemCoroutine(NextLoadLevel());
    }

    public void LoadLastLevelProc()
    {
        // Logs the tutorial end with 0 and then takes the same transition as LoadNextLevelProc.
        NMLogSender.TutorialEnd(0);
        MainSystem.RunSystemCoroutine(NextLoadLevel());
    }

    public void LoadLevelProc(int step)
    {
        SetForcedNextScene(step);
        MainSystem.RunSystemCoroutine(NextLoadLevel());
    }

    private void SetForcedNextScene(int step)
    {
        // For example, step 4 selects Lobby and step 0 selects TutorialUnit. A step outside 0 to 4
        // keeps the current nextScene.
        switch (step)
        {
            default:
                break;
            case 0:
                nextScene = SceneEnum.TutorialUnit;
                break;
            case 1:
                nextScene = SceneEnum.Tutorial_1;
                break;
            case 2:
                nextScene = SceneEnum.Tutorial_2;
                break;
            case 3:
                nextScene = SceneEnum.Tutorial_3;
                break;
            case 4:
                nextScene = SceneEnum.Lobby;
                break;
        }
    }

    /// <summary>
    /// 포즈 상태에 팝업활성화
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (isSkip)
            return;

        // On suspend, the popup opens only when the reward popup is hidden, time is not stopped,
        // and the popup object is active but not yet open.
        if (pause)
        {
            if (rewardPopup.gameObject.activeSelf == false)
            {
                if (Time.timeScale != 0 && pausePopup.gameObject.activeSelf == true && pausePopup.Opened() == false)
                {
                    pausePopup.Open();
                }
            }
        }
        else
        {
            // On resume, the popup is closed only while BackButtonScope.Use is false.
            if (BackButtonScope.Use == false)
            {
                if (pausePopup.gameObject.activeSelf == true && pausePopup.Opened() == true)
                {
                    pausePopup.Close();
                }
            }
        }
    }

    /// <summary>
    /// 튜토리얼 씬 전환
    /// </summary>
    public override IEnumerator NextLoadLevel()
    {
        // Stays true until the completion callback of the level change clears it.
        MainSystem.level.isChangeLevel = true;

        // Camera events stay disabled for the whole transition, including the time-scale reset at
        // the end.
        using (var scope = DisableCameraEventScope.Lock())
        {
            if (MainSystem.level.map != null)
                MainSystem.level.map.TowerArea.SetLineOffsetUV(false);

            BundleManager.UnloadBundle(false);

            if (nextScene == SceneEnum.Lobby)
            {
                BundleManager.Queue.RequestSceneExplicitly(BundleManager.PreparedKeyEnum.LOBBY);
                BundleManager.Queue.RequestPreparedScene(BundleManager.PreparedKeyEnum.LOBBY);
                // 로비 메뉴 튜토리얼 시작
                MainSystem.user.MenuGuide.StepID = 1;
            }

            // The callback runs once the change completes. It clears the UnitManager player, mask
            // and inventory collections, unloads the level and clears the scene; going to the
            // lobby also sends the completion event and turns BackButtonScope off.
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(nextScene, null, () =>
            {
                UnitManager.PlayerDatas.Clear();
                UnitManager.entityMaskList.Clear();
                UnitManager.isInitializedCardInventory.Clear();
                MainSystem.level.Unload();
                MainSystem.ClearScene(true);
                MainSystem.level.isChangeLevel = false;

                if (nextScene == SceneEnum.Lobby)
                {
                    ThirdpartySDK.SendTutorialCompleteEvent(DraveLioDK.PlayerID);
                    BackButtonScope.Use = false;
                }
            }));

            // Puts the time-scale weight back to 1 after the new scene is in place.
            TimerManager.timeScaleWeight = 1.0f;
        }
    }

    /// <summary>
    /// 반경 이탈
    /// </summary>
    public void SendEventCollisionExit()
    {
        // These relays invoke an event only when it has subscribers, so FSM actions can call them
        // at any time.
        if (CollisionExitEvent != null)
            CollisionExitEvent();
    }


    /// <summary>
    /// 카드 드레그시
    /// </summary>
    public void SendCardDragProgress()
    {
        if (CardDragProgress != null)
            CardDragProgress();
    }

    /// <summary>
    /// 카드 드레그 소환 성공
    /// </summary>
    public void SendCardDragSuccess()
    {
        if (CardDragSuccess != null)
            CardDragSuccess();
    }


    /// <summary>
    /// 카드 드레그 소환 실패
    /// </summary>
    public void SendCardDragFail()
    {
        if (CardDragFail != null)
            CardDragFail();
    }


    /// <summary>
    /// Each event is raised by the Send or Event method of the same name.
    /// </summary>
    public event Callback_Default OpenSkipPopup;       // 스킵 팝업 열기 콜백
    public event Callback_Default CancelSkipPopup;     // 스킵 팝업 취소 콜백
    public event Callback_Default CollisionExitEvent;  // 범주 이탈 카운트
    public event Callback_Default CardDragProgress;    // 카드 드레그
    public event Callback_Default CardDragSuccess;     // 카드 드레그 성공
    public event Callback_Default CardDragFail;        // 카드 드레그 실패

    /// <summary>
    /// 유닛 데스에 따른 이벤트 처리
    /// </summary>
    /// <param name="unit"></param>
    public void SendEventUnitDeath(Unit unit)
    {
        // Enemy deaths update the missions; the player's own deaths only update myDeathCount. For
        // example, an enemy leader adds 1 to EnemyLeaderDie and to enemyDeathCount.leader, then
        // returns without the broadcast below.
        if (unit.team != myTeamType)
        {
            if (unit.IsLeader)
            {
                UpdateMissionValue(TutorialMissionCheck.MissionType.EnemyLeaderDie, 1);
                enemyDeathCount.leader++;
                return;
            }
            else
            {
                // Soldiers and user minions count toward EnemyUnitDie, and towers toward
                // EnemyTowerDestroy as well as the enemy tower tally. Other unit types change
                // nothing here.
                switch (unit.UnitType)
                {
                    case GameEntityMajorType.Entity_Soldier:
                    case GameEntityMajorType.Entity_UserMinion:
                        UpdateMissionValue(TutorialMissionCheck.MissionType.EnemyUnitDie, 1);
                        break;
                    case GameEntityMajorType.Entity_Tower:
                        enemyDeathCount.tower++;
                        UpdateMissionValue(TutorialMissionCheck.MissionType.EnemyTowerDestroy, 1);
                        break;
                }
            }
        }
        else
        {
            if (unit.IsLeader)
            {
                myDeathCount.leader++;
            }
            else
            {
                if (unit.UnitType == GameEntityMajorType.Entity_Tower)
                {
                    myDeathCount.tower++;
                }
            }
        }


        int cardID = unit.property.CardId;
        // For example, a unit with card ID 7 broadcasts "DestoryUnitType_7" to every FSM. The
        // event name keeps this spelling.
        PlayMakerFSM.BroadcastEvent(string.Format("DestoryUnitType_{0}", cardID));
    }


    /// <summary>
    /// 배틀 포인트 최대에 다달았을때 해당 메세지 전송
    /// </summary>
    public void SendEventMaxBattlePoint()
    {
        if (BattlePointMaxListener != null)
            BattlePointMaxListener.SendEvent("MaxBattlePoint");
    }

    /// <summary>
    /// 대쉬 커맨드 스킵 가능여부 
    /// </summary>
    public void SetDashCommentSkip(bool _passable)
    {
        // The flag is changed only in Off_Tutorial mode. While set, OnGroundPress ignores ground
        // presses.
        if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
            isDashCommandSkip = _passable;
        else
            return;
    }

    /// <summary>
    /// 하단부 튜토리얼 설명이 나오는 곳
    /// </summary>
    /// <param name="messageKey">내용</param>
    /// <param name="spriteName">캐릭터 이름</param>
    public void ShowTutorialNotice(string messageKey, string spriteName)
    {
        // The message goes through StringTable, while the sprite name is passed through as is.
        ingameInfo.dialog.ShowDialog(spriteName, StringTable.Get(messageKey));
    }

    /// <summary>
    /// 튜토리얼 설명의 숨기는 곳
    /// </summary>
    public void HideTutorialNotice()
    {
        ingameInfo.dialog.HideDialog();
    }

    /// <summary>
    /// 튜토리얼 설명이(장문) 나오는 곳
    /// </summary>
    /// <param name="titleMsgKey">타이틀 정보</param>
    /// <param name="contentMsgKey">메세지</param>
    public void ShowTutorialDetailDialog(string titleMsgKey, string contentMsgKey)
    {
        if (tutorialDetailDialog != null)
        {
            tutorialDetailDialog.ShowDialog(StringTable.Get(titleMsgKey), StringTable.Get(contentMsgKey));
        }
    }

    /// <summary>
    /// 튜토리얼 설명의 숨기기(장문) 
    /// </summary>
    public void HideTutorialDetailDialog()
    {
        if (tutorialDetailDialog != null)
        {
            tutorialDetailDialog.HideDialog();
        }
    }

    /// <summary>
    /// 카드 소환 시 체크
    /// </summary>
    public void CheckCardSummon()
    {
        // The next four methods set check flags on the player's card and skill systems, with no
        // null check on either system.
        GetSelectCardSystem(UnitManager.playerEntityID).isCardSummonCheck = true;
    }

    /// <summary>
    /// 카드 사용 여건
    /// </summary>
    public void CheckUseCardFlag()
    {
        GetSelectCardSystem(UnitManager.playerEntityID).useCardCheckFlag = 1;
    }

    /// <summary>
    /// 카드 사용 여건 없앰
    /// </summary>
    public void ClearUseCardFlag()
    {
        GetSelectCardSystem(UnitManager.playerEntityID).useCardCheckFlag = 0;
    }

    /// <summary>
    /// 스킬 사용 시
    /// </summary>
    public void CheckUseSkill()
    {
        GetSkillControlSystem(UnitManager.playerEntityID).IsSkillUseCheck = true;
    }

    /// <summary>
    /// 카메라 줌 
    /// </summary>
    public void CameraZoom()
    {
        followCamera.SetNextZoomMode();
    }

    protected override void OnGroundPress()
    {
        if (isDashCommandSkip == false)
            base.OnGroundPress();
    }

    /// <summary>
    /// 스킵 팝업을 열때
    /// </summary>
    public void OpenSkipPopupEvent()
    {
        if (OpenSkipPopup != null)
            OpenSkipPopup();
    }

    /// <summary>
    /// 스킵 팝업을 닫을때
    /// </summary>
    public void CancelSkipPopupEvent()
    {
        if (CancelSkipPopup != null)
            CancelSkipPopup();
    }

    /// <summary>
    /// 핸드 아이콘 표시
    /// </summary>
    /// <param name="from">시작 지점</param>
    /// <param name="to">끝지점</param>
    public void ShowHandIcon(Transform from, Transform to)
    {
        // MultiplyVector applies only the rotation and scale of the matrix and ignores its
        // translation. The world positions are therefore rotated and scaled into handOrder's axes,
        // not offset from its origin.
        Matrix4x4 worldToLocal = this.handOrder.transform.worldToLocalMatrix;
        this.handOrder.Show(worldToLocal.MultiplyVector(from.position), worldToLocal.MultiplyVector(to.position));
    }

    /// <summary>
    /// 핸드 아이콘 표시
    /// </summary>
    /// <param name="from">시작 지점</param>
    public void ShowHandIcon(Transform from)
    {
        Matrix4x4 worldToLocal = this.handOrder.transform.worldToLocalMatrix;
        this.handOrder.Show(worldToLocal.MultiplyVector(from.position));
    }

    /// <summary>
    /// 핸드 아이콘 애니메이션
    /// </summary>
    /// <param name="to">끝지점</param>
    public void PlayHandIconAni(Transform to)
    {
        // The animation plays only while the hand icon is active, so a hidden icon is not moved.
        if (handOrder.active == true)
        {
            Matrix4x4 worldToLocal = this.handOrder.transform.worldToLocalMatrix;
            this.handOrder.PlayAnimation(worldToLocal.MultiplyVector(to.position));
        }
    }

    /// <summary>
    /// 핸드 아이콘 숨기기
    /// </summary>
    public void HideHandIcon()
    {
        this.handOrder.Hide();
    }

    /// <summary>
    /// 스킬 쿨타임 비율 설정
    /// </summary>
    public void SetSkillCoolTimeRatio(float ratio)
    {
        // Besides the ratio, this removes the Skill_CoolTime_Block status from the player unit, if
        // there is one.
        GetSkillControlSystem(UnitManager.playerEntityID).SetSkillCoolTimeRatio(ratio);
        Unit playerUnit = UnitManager.GetPlayerUnit(UnitManager.playerEntityID);

        if (playerUnit)
        {
            playerUnit.statusList.Remove((int)enumGameEntityStatus_onlyClient.Skill_CoolTime_Block);
        }
    }

    /// <summary>
    /// Adds or removes the status ID on the player unit's statusList; it does nothing when no
    /// player unit is found.
    /// </summary>
    public void SetPlayerStatus(enumGameEntityStatus_onlyClient status, bool enable)
    {
        Unit playerUnit = UnitManager.GetPlayerUnit(UnitManager.playerEntityID);

        if (playerUnit)
        {
            if (enable == true)
            {
                playerUnit.statusList.Add((int)status);
            }
            else
            {
                playerUnit.statusList.Remove((int)status);
            }
        }
    }

    public void UpdateMissionValue(TutorialMissionCheck.MissionType type, int value)
    {
        // Without a mission guide, deaths are still counted by the caller but no mission is
        // updated.
        if (mission == null)
            return;
        
        // Only checks of the given type that are not yet at their maximum get the value. For
        // example, with two EnemyUnitDie checks, one of them full, only the other one advances.
        foreach (TutorialMissionCheck missionCheck in mission.missionCheckArray)
        {
            if (missionCheck.type != type)
            {
                continue;
            }

            if (missionCheck.IsMaxCount())
            {
                continue;
            }
            
            missionCheck.UpdateMission(value);
        }

        // Completion is tested after every call, even if no check matched the type.
        if (mission.IsCompleteAll())
        {
            StartCoroutine(mission.CompleteAll());
        }
    }

    /// <summary>
    /// UseCreatingAiMode sets these. While isUseAiMode is true, CreateEntity uses CreateEntityFixed
    /// with the stored AI mode, which starts as AiMode_Tutorial.
    /// </summary>
    private bool isUseAiMode = false;
    private int creationgAiMode = (int)enumGameEntityStatus_onlyClient.AiMode_Tutorial;

    public void UseCreatingAiMode(bool isUse, int aiMode)
    {
        this.isUseAiMode = isUse;
        this.creationgAiMode = aiMode;
    }

    public void CreateEntity(int MapInstanceId, int parentId, int entity_flag, Vector3 pos, Vector3 dir, long usn)
    {
        if(isUseAiMode == true)
        {
            UnitManager.CreateEntityFixed(MapInstanceId, parentId, entity_flag, pos, dir, creationgAiMode, usn);
        }
        else
        {
            UnitManager.CreateEntity(MapInstanceId, parentId, entity_flag, pos, dir, usn);
        }
    }

    bool isEnd = false;

    public bool IsEnd
    {
        get { return isEnd; }
        set { isEnd = value; }
    }

    /// <summary>
    /// Set from outside through MissionGuide; while it is null, mission updates are skipped and
    /// IsCompleteMission returns false.
    /// </summary>
    TutorialMissionGuide mission;

    public TutorialMissionGuide MissionGuide
    {
        get { return mission; }
        set { mission = value; }
    }

    bool isDashCommandSkip = false;


    /// <summary>
    /// 미션이 완료 됐는지 체크
    /// </summary>
    /// <param name="type">미션체크타입</param>
    /// <returns>모든 미션이 완료 됐으면 method를 빠져나감</returns>
    public bool IsCompleteMission(TutorialMissionCheck.MissionType type)
    {
        if (mission == null)
            return false;

        if (mission.IsComplete(type))
            return true;

        return false;
    }

    public int[] ForbidSlotIndexs
    {
        get { return forbidSlotIndexs; }
        set { forbidSlotIndexs = value; }
    }

    /// <summary>
    /// ActivePlayerMaker overwrites this from "Tutorial.UnitID" during Awake.
    /// </summary>
    protected int unitID;

    public int UnitID
    {
        get { return unitID; }
        set { unitID = value; }
    }

    /// <summary>
    /// 다시보기 버튼이 보이면 동영상을 다시 재생
    /// </summary>
    public void OnRePlayEasyMovieTexture()
    {

        // Replay works only while the replay button is showing: the movie object is reactivated
        // and the button is hidden.
        if (easyMovieReplayBtn.activeSelf)
        {
            easyMovieTexture.gameObject.SetActive(true);
            easyMovieReplayBtn.SetActive(false);
        }
    }

    #region PlayMaker

    /// <summary>
    /// 백버튼 클릭시 pause popup 호출
    /// </summary>
    protected override bool OnBackButton()
    {
        // Returns true when the pause popup handles the back button, and false when there is no
        // popup.
        if (pausePopup != null)
        {
            pausePopup.OnPauseButtonClick();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 튜토리얼에서 사용되는 멈춤 모션 콜라이더 제거하기
    /// </summary>
    public void SetStopMoveCollider(bool isShow)
    {
        if (stopMoves == null)
            return;

        for (int i = 0; i < stopMoves.Length; i++)
        {
            if (stopMoves[i] == null)
                continue;

            stopMoves[i].SetActive(isShow);
        }
    }

    /// <summary>
    /// 튜토리얼 단계에서 죽은 타워 갯수 처리
    /// </summary>
    public void SetDeathTowerCount(bool isMyTower, int count)
    {
        // Adds count to the chosen tally, for FSM steps that set tower losses directly.
        if (isMyTower)
        {
            myDeathCount.tower += count;
        }
        else
        {
            enemyDeathCount.tower += count;
        }
    }

    /// <summary>
    /// DeathCount is a struct, so MyDeathCount and EnemyDeathCount return copies; changing a
    /// returned value does not change these fields.
    /// </summary>
    DeathCount myDeathCount;
    DeathCount enemyDeathCount;

    public DeathCount MyDeathCount
    {
        get { return myDeathCount; }
    }

    public DeathCount EnemyDeathCount
    {
        get { return enemyDeathCount; }
    }
    
    /**
     * 플레이 메이커롤 부터 캐릭터를 가저올때 사용된다.
     * **/
    protected void ActivePlayerMaker()
    {
        // A null array leaves every FSM as it is in the scene.
        if (SceneFsmListener == null)
        {
            return;
        }

        for (int i = 0; i < SceneFsmListener.Length; ++i)
        {
            if (SceneFsmListener[i] == null)
                continue;

            var playMaker = SceneFsmListener[i].GetComponent<PlayMakerCallMethodImpl>();

            // FSMs without PlayMakerCallMethodImpl are skipped and keep their current active
            // state.
            if (playMaker == null)
                continue;

            // When the key is missing, unitID is 0, so FSMs with ID 0 are the ones activated.
            unitID = DraveLioDK.GetInt("Tutorial.UnitID", 0);

            if (playMaker.ID == unitID)
            {
                SceneFsmListener[i].gameObject.SetActive(true);
            }
            else
            {
                SceneFsmListener[i].gameObject.SetActive(false);
                continue;
            }
        }
    }

    /**
     * 현재 튜토리얼 플래이메이커를 가지고 온다.
     * **/
    public PlayMakerFSM GetPlayMakerFSM()
    {
        // Returns the first FSM whose object is active, or null when none is. Start and
        // PlayMakerImpl rely on this order.
        for (int i = 0; i < SceneFsmListener.Length; ++i)
        {
            if (SceneFsmListener[i].gameObject.activeSelf)
            {
                return SceneFsmListener[i];
            }
        }

        return null;
    }

    public PlayMakerCallMethodImpl PlayMakerImpl
    {
        get
        {
            if (GetPlayMakerFSM() != null)
            {
                return GetPlayMakerFSM().GetComponent<PlayMakerCallMethodImpl>();
            }

            return null;
        }
    }

    /// <summary>
    /// 플레이 메이커의 리스터가 없으면 로비로 넘어간다.
    /// </summary>
    IEnumerator ExceptionPlayMaker()
    {
        // Runs the base start-up first, then forces the lobby as the next scene and transitions
        // there.
        yield return StartCoroutine(base.Start());
        nextScene = SceneEnum.Lobby;
        yield return StartCoroutine(NextLoadLevel());
    }

    #endregion PlayMaker

    BundleManager.PreparedScene BundleManager.IPreparedScene.Prepare()
    {
        // Returns a new PreparedScene with nothing set on it.
        return new BundleManager.PreparedScene();
    }
}
