/*
 * Runs the client side of one battle scene. At start it builds shared visual resources and the
 * intro cutscene. It turns ground taps and clicks into move, attack, ping or dash-skill commands
 * for the player's leader, and it drives the low-health screen alert and the game-over sequence
 * that ends in the result popup. Touch input goes from OnGroundPress (double-tap dash) and
 * OnGroundRelease (single tap) into MoveOrAttack, which picks a target with TargetPickByRay and
 * then attacks or calls SendMove. A tap made while the leader's status list forbids the action is
 * stored by RememberBlockedTap and replayed through OnLeaderStatusEnded. The game-over coroutines
 * end in GameOverPresentation_Step2, which chains the PlayMaker outro and the result sign in an
 * order set by tower score, and FinishPresent then opens the result popup.
 */
using GalacticDisplay;
using Fenreto;
using TordeVia;
using SWFA.Port.PcControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SingleModeGame : SceneUIRoot
{
    /// <summary>
    /// Signature of TowerRangeEvent. SendEventTowerRange forwards one StaticUnit to every
    /// subscriber, and does nothing when nobody has subscribed.
    /// </summary>
    public delegate void Callback_StaticUnit(StaticUnit unit);

    /// <summary>
    /// Start fills this pool with 32 entries per material from commonMaterialAsset, and OnDestroy
    /// clears it, so its contents live only as long as the scene.
    /// </summary>
    public MaterialPool MaterialPool = new MaterialPool();

    /// <summary>
    /// Walkable-ground search. Tap, ping and move positions are snapped through it to the nearest
    /// bitmap point before path finding or marker placement, so a tap off the map still yields a
    /// reachable spot.
    /// </summary>
    [SerializeField] private Tile.Search ground = new Tile.Search();
    public Tile.Search Ground => ground;

    /// <summary>
    /// Stays Unknown until another part of the code sets it. The game-over code reads it to choose
    /// the sign, the PlayMaker outro event and which nexus or tower index to focus; Neutral is
    /// treated as a draw.
    /// </summary>
    protected TeamType WinnerTeam = TeamType.Unknown;
    /// <summary>
    /// These are only fallbacks. When screenAlertContainer is assigned, Awake overwrites the
    /// duration and alpha bounds with the values stored on the tween.
    /// </summary>
    private float screenAlertDurationMax = 0.5f;
    private float screenAlertAlphaMax = 0.1f;
    /// <summary>
    /// Seconds that OpenResultPopUp waits, through MainSystem.WaitSceneCoroutine, before it shows
    /// the result popup.
    /// </summary>
    public float openResultDelayedTime = 2.0f;

    /// <summary>
    /// Duration of the camera pan to the destroyed tower in the slow-motion presentation. It is
    /// waited in real time, because scaled time is frozen there.
    /// </summary>
    [SerializeField]
    private float gameOverCameraMoveTime = 0.25f;
    /// <summary>
    /// Length in unscaled seconds of the slow-motion phase. gameOverTimeSleepCurve is sampled
    /// across this span with time normalised to 0..1.
    /// </summary>
    [SerializeField]
    private float gameOverTimeSleep = 1.5f;

    public SingleModeGamePresetContainer preset;

    public EntryUserState entryUserState;

    [SerializeField]
    protected SelectCardSystem selectCardSystem;

    [SerializeField]
    protected RegenGauageSystem regenGauageSystem;

    public IngameResultPopup ingameResult;

    public IngameBattleReport ingameBattleReport;

    public GameObject ingameBattleReportBTN;

    public GameObject cardGroupRoot;

    /// <summary>
    /// Handle of the running emote-lock coroutine. EmotionBtnLock keeps it so that it can restart
    /// the lock, and OnDestroy keeps it so that it can stop a lock still running.
    /// </summary>
    private Coroutine blockEnumerator;

    [SerializeField]
    protected LeadershipSystem leadershipSystem;

    /// <summary>
    /// Optional hook checked on a single-tap release, and only while the camera is not dragging.
    /// Returning true consumes the tap, so no move or attack is issued.
    /// </summary>
    public OnRelaseDelegate OnRelease;

    public FollowCamera followCamera;

    [SerializeField]
    protected SkillControlSystem skillControlSystem;

    [SerializeField]
    protected EnergyBoostIcon energyBoostIcon;

    [SerializeField]
    protected AutoPlayUI autoPlay;

    public MinimapHandler minimapHandler;

    public EmotionController emotionController;

    public IngameTowerState towerState;

    public ArcadeInfoState arcadeInfoState;

    public IngameLeaderReviveAlarm leaderReviveAlarm;

    public IngameInfo ingameInfo;

    // 특화효과.
    public CommonMaterialAsset commonMaterialAsset;
    public CommonEffectAssetPack commonEffectPack;
    public CommonCurveAssetPack commonCurvePack;

    [SerializeField]
    private GameObject fxMarkerMove;

    [SerializeField]
    private GameObject fxMarkerPing;

    /// <summary>
    /// Hit buffer reused by NearestPickable for SphereCastNonAlloc, so no array is allocated per
    /// tap. At most 32 hits are seen per cast. The buffer is cleared after each use so it holds no
    /// stale collider references.
    /// </summary>
    private RaycastHit[] cachedHitUnit = new RaycastHit[32];

    /// <summary>
    /// Time of the last tap that issued a move or attack, with lastActionPosition as its world
    /// point. OnGroundPress treats a press within DoubleTapRadius and DoubleClickInterval of them
    /// as a double tap. Setting the time to 0 cancels that window.
    /// </summary>
    protected float lastActionTime;

    protected Vector3 lastActionPosition;

    /// <summary>
    /// Set in GameOverDetailImpl. Afterwards it stops the camera from retargeting the leader,
    /// rejects TapGroundUnderLeader and drops any pending blocked tap in SendBlockedTap.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public bool isGameOver;

    /// <summary>
    /// Per-side records, with -1 meaning none. towerAttacker holds the attacker id, damagedTower
    /// the tower entity id, and destroyTime the realtimeSinceStartup of the destruction. The
    /// slow-motion presentation reads index 0 when Dark wins and index 1 otherwise.
    /// </summary>
    public int[] towerAttacker = new int[2];

    public int[] damagedTower = new int[2];

    public float[] destroyTime = new float[2];

    protected IDisposable disableCameraEventScope;

    /// <summary>
    /// Anyone can set this, but only this class and its subclasses can read it.
    /// </summary>
    public bool isCompletedLoadMap { protected get; set; }

    public GameObject HUDRoot
    {
        get
        {
            return this.HUDRootObj;
        }
    }

    // 이하 프레임웍 클래스에서 저장.
    [SerializeField]
    protected GameObject HUDRootObj;

    [SerializeField]
    protected GameObject MinimapUtilityContainerObj;

    [SerializeField]
    protected IngameTowerState TowerPointInfoGroupObj;

    // Screen Alert
    [Header("Screen Alert")]
    [SerializeField]
    private UIPanel screenAlertContainer;
    [SerializeField]
    private TweenAlpha screenAlertSpriteTweenAlpha;
    [SerializeField]
    private AudioSource screenAlertSoundEffectSource;
    /// <summary>
    /// Lower alpha bound of the alert. It is copied from the tween's starting alpha in Awake and
    /// stays 0 when there is no container.
    /// </summary>
    private float screenAlertAlphaMin;

    [Header("")]
    public GameObject[] UIGroup;

    public GameObject EmotionRoot;

    /// <summary>
    /// Records that ShowEmotionRoot asked for the emote panel. RefreshEmotionRoot combines it with
    /// the emote setting, so turning emotes back on restores the panel only if it was requested.
    /// </summary>
    private bool emotionRootRequested;

    [SerializeField]
    private AnimationCurve gameOverTimeSleepCurve;

    public ExhibitRoot exhibitRoot;

    /// <summary>
    /// Dash skill used by the double tap. 0 means not chosen yet, and OnGroundPress then derives it
    /// from the leader's card id; the DoubleTabSkillID setter lets other code pick a different
    /// skill.
    /// </summary>
    private int dashSkillId;
    public int DoubleTabSkillID
    {
        get
        {
            return dashSkillId;
        }
        set
        {
            dashSkillId = value;
        }
    }
    /// <summary>
    /// Created inactive in Start. GameOverPresentation_PlayMaker activates it and sends it the
    /// outcome event, and FinishPresent deactivates it.
    /// </summary>
    protected PlayMakerFSM introFSM { get; set; }

    public event Callback_StaticUnit TowerRangeEvent;

    /// <summary>
    /// Each Get...System accessor hands its system only to the local player's entity id and returns
    /// null for any other id. Subclasses can override this to serve other entities.
    /// </summary>
    public virtual SelectCardSystem GetSelectCardSystem(int entityID)
    {
        if (entityID != UnitManager.playerEntityID)
        {
            return null;
        }

        return selectCardSystem;
    }

    public virtual RegenGauageSystem GetRegenGauageSystem(int entityID)
    {
        if (entityID != UnitManager.playerEntityID)
        {
            return null;
        }

        return regenGauageSystem;
    }

    public virtual LeadershipSystem GetLeadershipSystem(int entityID)
    {
        if (entityID != UnitManager.playerEntityID)
        {
            return null;
        }
        return leadershipSystem;
    }

    public virtual SkillControlSystem GetSkillControlSystem(int entityID)
    {
        if (entityID != UnitManager.playerEntityID)
        {
            return null;
        }
        return skillControlSystem;
    }

    public virtual EnergyBoostIcon GetEnergyBoostIcon(int entityID)
    {
        if (entityID != UnitManager.playerEntityID)
        {
            return null;
        }
        return energyBoostIcon;
    }

    /// <summary>
    /// The effect and curve lookups below share one scheme. They scan the asset list in order and
    /// return the first non-null match, so an earlier asset wins a duplicate key; null means no
    /// asset has the key.
    /// </summary>
    public CommonEffectData GetCommonEffectByAbilityID(int abilityID)
    {
        for (int index = 0, count = this.commonEffectPack.commonEffectAssetList.Count; index < count; ++index)
        {
            CommonEffectData data = this.commonEffectPack.commonEffectAssetList[index].GetDataByAbilityID(abilityID);
            if (data != null)
            {
                return data;
            }
        }
        return null;
    }

    public CommonEffectData GetCommonEffectByStatusType(int statusType)
    {
        for (int index = 0, count = this.commonEffectPack.commonEffectAssetList.Count; index < count; ++index)
        {
            CommonEffectData data = this.commonEffectPack.commonEffectAssetList[index].GetDataByStatusType(statusType);
            if (data != null)
            {
                return data;
            }
        }
        return null;
    }

    public AnimationCurve GetCommonCurveByMaterialType(CommonCurveAsset.MaterialCurveType materialType)
    {
        for (int index = 0, count = this.commonCurvePack.commonCurveAssetList.Count; index < count; ++index)
        {
            AnimationCurve data = this.commonCurvePack.commonCurveAssetList[index].GetDataByMaterialType(materialType);
            if (data != null)
            {
                return data;
            }
        }
        return null;
    }

    public AnimationCurve GetCommonCurveByAbilityID(int abilityID)
    {
        for (int index = 0, count = this.commonCurvePack.commonCurveAssetList.Count; index < count; ++index)
        {
            AnimationCurve data = this.commonCurvePack.commonCurveAssetList[index].GetDataByAbilityID(abilityID);
            if (data != null)
            {
                return data;
            }
        }
        return null;
    }

    public AnimationCurve GetCommonCurveByAbilityGroupID(int abilityGroupID)
    {
        for (int index = 0, count = this.commonCurvePack.commonCurveAssetList.Count; index < count; ++index)
        {
            AnimationCurve data = this.commonCurvePack.commonCurveAssetList[index].GetDataByAbilityGroupID(abilityGroupID);
            if (data != null)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Looks up a curve by its own id, with the same first-match rule as the lookups above.
    /// </summary>
    public AnimationCurve GetCommonCurve(int curveID)
    {
        for (int index = 0, count = this.commonCurvePack.commonCurveAssetList.Count; index < count; ++index)
        {
            AnimationCurve data = this.commonCurvePack.commonCurveAssetList[index].GetAinimationCurve(curveID);
            if (data != null)
            {
                return data;
            }
        }
        return null;
    }

    public TeamType GetWinnerTeam()
    {
        return WinnerTeam;
    }

    public float GameOverCameraMoveTime()
    {
        return gameOverCameraMoveTime;
    }

    public float GameOverTimeSleep()
    {
        return gameOverTimeSleep;
    }

    public AnimationCurve GameOverTimeSleepCurve()
    {
        return gameOverTimeSleepCurve;
    }

    /// <summary>
    /// Hides the normal UI, drops slots that this mode does not use and closes the emote panel
    /// before anything is shown. It then reads the alert tween baselines and sets every tower
    /// record to -1, so IsEmptyTowerDestroy reports true until a tower is recorded.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.isGameOver = false;

        this.CloseNormalUI();
        this.RemoveNotUseUI();
        this.CloseEmotionRoot();

        if (this.screenAlertContainer)
        {
            this.screenAlertContainer.gameObject.SetActive(false);

            // This must run before SetScreenAlert first changes the tween's from, to and duration.
            // Later alerts scale between these stored bounds, not the tween's current values.
            this.screenAlertDurationMax = this.screenAlertSpriteTweenAlpha.duration;
            this.screenAlertAlphaMin = this.screenAlertSpriteTweenAlpha.from;
            this.screenAlertAlphaMax = this.screenAlertSpriteTweenAlpha.to;
        }

        for (int index = 0; index < this.towerAttacker.Length; ++index)
        {
            this.towerAttacker[index] = -1;
        }

        for (int index = 0; index < this.damagedTower.Length; ++index)
        {
            this.damagedTower[index] = -1;
        }
    }

    /// <summary>
    /// The first part of the coroutine runs before base.Start: quality, camera, material pools,
    /// effect preparation and shader globals. Caching, minimap follow state and the intro cutscene
    /// are set up only after base.Start finishes.
    /// </summary>
    protected override IEnumerator Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        MainSystem.SetQualityLevel(MainSystem.GetQuality());
        FollowCamera.Active.SetAllCameraData(UnitManager.MyTeam, MainSystem.level.stageConfig);

        // 특화효과 데이터.
        if (this.commonMaterialAsset != null && this.commonMaterialAsset.materials != null)
        {
            for (int index = 0; index < this.commonMaterialAsset.materials.Length; ++index)
            {
                // Example: three materials in the asset give three pools of 32 instances each.
                this.MaterialPool.AddPool(this.commonMaterialAsset.materials[index], 32);
            }
        }
        else
        {
            Debug.LogError("[RESOURCE] commonMaterialAsset is Null!!!");
        }
        for (int index = 0, count = this.commonEffectPack.commonEffectAssetList.Count; index < count; ++index)
        {
            this.commonEffectPack.commonEffectAssetList[index].MakeAbilityEffects();
        }

        // 횡외곽선 및 HP바 컬러 처리.
        Shader.SetGlobalColor("_GlobalEventColor", this.preset.CharHitEventColor);
        // These are set as global shader properties from the preset, so any shader that declares
        // these names receives the same hit colour, outline colour and outline width.
        Shader.SetGlobalColor("_GlobalOutlineColor", this.preset.CharSelectionColor);
        Shader.SetGlobalFloat("_GlobalOutlineWidth", this.preset.CharSelectionWidth);

        this.SetUnitStateUpdator();

        if (MainSystem.config.Ai.IngameStatus == 1)
        {
            ButtonDebugging.Load(transform);
        }

        // Runs the base scene start as a nested coroutine and waits for it to finish.
        yield return base.StartCoroutine(base.Start());

        if (MainSystem.server.feature.fxcaching_yn)
        {
            FxCachingManager.RegisterFxCaching("Assets/_Bundle/GameResource/UI/atlas/face1.prefab");
            FxCachingManager.RegisterFxCaching("Assets/_Bundle/GameResource/UI/atlas/face1_1.prefab");
            FxCachingManager.RegisterFxCaching("Assets/_Bundle/GameResource/UI/atlas/face2.prefab");
            FxCachingManager.RegisterFxCaching("Assets/_Bundle/GameResource/UI/atlas/face2_1.prefab");

            base.StartCoroutine(FxCachingManager.StartCaching());
        }

        if(this.emotionController)
        {
            // 2019/09/20 이모트 연타 방지
            this.emotionController.emotionCoolTime = EmotionBtnLock;
        }

        // Sets the minimap's follow-camera control per mode. Replay and observer hide the group.
        // Total war hides it and forces following off. PVE shows it. Every other mode except the
        // tutorial restores the saved Camera.FollowState (default true), toggling only when the
        // camera differs from it and otherwise just syncing the icon.
        if (this.minimapHandler)
        {
            this.minimapHandler.SetZoomMode(FollowCamera.eMode.Min);

            bool useFollowCam = true;
            if (MainSystem.level.mode == BattleEnum.Replay || MainSystem.IsObserver)
            {
                this.minimapHandler.SetActiveFollowCamGroup(false);
            }
            else if (MainSystem.level.mode == BattleEnum.Arcade_TotalWar)
            {
                this.minimapHandler.SetActiveFollowCamGroup(false);
                if (FollowCamera.Active.IsFollowTarget())
                {
                    this.minimapHandler.OnClickFollowCamera(false);
                }
            }
            else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
            {
                this.minimapHandler.SetActiveFollowCamGroup(true);
            }
            else if (MainSystem.level.mode != BattleEnum.Off_Tutorial)
            {
                if (DraveLioDK.HasKey("Camera.FollowState"))
                {
                    useFollowCam = DraveLioDK.GetBool("Camera.FollowState", false);
                }

                if (FollowCamera.Active.IsFollowTarget() != useFollowCam)
                {
                    this.minimapHandler.OnClickFollowCamera(true);
                }
                else
                {
                    this.minimapHandler.SyncFollowCameraIconImg();
                }
            }
        }

        // Loads the intro cutscene for the local team; a Neutral team gets none. Example: team
        // Light with no season gives "Intro/intro_light.prefab", and a stage with SEASON "s2"
        // gives "Intro/s2_intro_light.prefab".
        if (UnitManager.MyTeam != TeamType.Neutral)
        {
            PlayMakerFSM prefab = null;
            if (prefab == null)
            {
                StageListProperty stageListProperty = GameBridge.FindStageByStageId(MainSystem.level.stageId);
                string path = string.Format("Intro/intro_{0}.prefab", UnitManager.MyTeam.ToString().ToLower());
                string segdata = string.Empty;
                if (stageListProperty != null)
                {
                    segdata = stageListProperty.SEASON;
                    if (!string.IsNullOrEmpty(segdata))
                    {
                        path = string.Format("Intro/{0}_intro_{1}.prefab", segdata, UnitManager.MyTeam.ToString().ToLower());
                    }
                }
                prefab = ResourceManager.Load<PlayMakerFSM>(path);
            }
            if (prefab != null)
            {
                this.introFSM = ResourceManager.Instantiate<PlayMakerFSM>(prefab);
                this.introFSM.gameObject.SetActive(false);
            }
        }

        // Releases the preloaded intro prefab once the instance exists. OnDestroy releases it
        // again for scenes that end before reaching this line.
        MainSystem.level.UnloadPreloadingIntroPrefab();
    }

    /// <summary>
    /// While the result popup is visible, Back acts as its OK button and is consumed. Otherwise it
    /// returns false, so the base handling decides.
    /// </summary>
    protected override bool OnBackButton()
    {
        if (null != this.ingameResult && this.ingameResult.IsVisible)
        {
            this.ingameResult.OnOk();
            BackButtonScope.Use = false;
            return true;
        }

        return false;
    }

    protected override void OnBackButtonPlaySound()
    {
        if (this.ingameResult && this.ingameResult.backSound)
        {
            this.ingameResult.backSound.Play();
        }
    }

    /// <summary>
    /// Puts the time-scale weight back to 1, because the slow-motion presentation sets it to 0 and
    /// a curve. It also saves the minimap zoom, except in tutorial and total war, so
    /// SetPlayModeCamera can restore it next match.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        TimerManager.timeScaleWeight = 1.0f;
        MaterialPool.Clear();
        AudioManager.ResetData();

        if (this.blockEnumerator != null)
        {
            StopCoroutine(this.blockEnumerator);
            this.blockEnumerator = null;
        }

        if (MainSystem.level.mode != BattleEnum.Off_Tutorial && MainSystem.level.mode != BattleEnum.Arcade_TotalWar && this.minimapHandler)
        {
            DraveLioDK.SetInt("ingame_minimap_zoom", (int)this.minimapHandler.GetCurZoomMode());
        }

        MainSystem.level.UnloadPreloadingIntroPrefab();
    }

    /// <summary>
    /// A drag start is ignored in the tutorial, so the camera cannot be dragged there.
    /// </summary>
    public virtual void OnDragStart()
    {
        if (MainSystem.level.mode != BattleEnum.Off_Tutorial)
        {
            this.followCamera.OnDragStart();
        }
    }

    /// <summary>
    /// Starts the camera drag first, then checks the press for a double-tap dash.
    /// </summary>
    public void ProcessTouchPress()
    {
        this.followCamera.StartDrag();
        this.OnGroundPress();
    }

    /// <summary>
    /// Handles the second press of a double tap. A press counts when it is near the last successful
    /// tap and inside the interval after it. The dash is refused when stamina does not allow a move
    /// skill, or when the skill is missing. It is also refused when the skill's subtype is not 12
    /// and the leader is standing still. Each refusal also clears the tap window.
    /// </summary>
    protected  virtual void OnGroundPress()
    {
        this.groundPressDoubleTap = false;

        Vector3 worldPosition = TouchHelper.GetWorldPosition();

        Unit player = UnitManager.GetPlayerUnit(false);
        if (player != null && Vector3.Distance(worldPosition, this.lastActionPosition) <= MainSystem.config.DoubleTapRadius && Time.time <= this.lastActionTime + MainSystem.config.DoubleClickInterval)
        {
            if (player.HUD != null && player.HUD.abilityStamina != null && !player.HUD.abilityStamina.isCanUseMoveSkill())
            {
                this.lastActionTime = 0.0f;
                return;
            }

            if (this.dashSkillId == 0)
            {
                // Example: card id 12 gives dash skill 1280.
                this.dashSkillId = (player.property.CardId * 100) + 80;
            }

            SkillProperty skillProperty = player.property.propertyPack.skillProperty.ContainsKey(this.dashSkillId) ? player.property.propertyPack.skillProperty[this.dashSkillId] : null;
            if (skillProperty == null || (skillProperty.SKILL_SUBTYPE != 12 && player.currSpeed <= float.Epsilon))
            {
                this.lastActionTime = 0.0f;
                return;
            }

            // Read by PcGroundPress to report whether the press triggered the dash.
            this.groundPressDoubleTap = true;

            // Positioned cast. The ray tests terrain, the layer of the side other than the local
            // team's, and Ignore Raycast. On a unit hit, the aim point lies on the line from the
            // leader toward it and stops at its edge. Example: centres 10 apart with sizes 1 and 1
            // puts the point 8 along the line. A miss snaps the touch to ground.
            if (skillProperty.CAST_TARGET_TYPE == 5)//peak에서는 리더 투사체스킬을 위해.
            {
                Vector3 screenPosition = TouchHelper.GetPosition();
                int terrainLayerMask = 1 << LayerMask.NameToLayer("Terrain");
                int dummyLayerMask = 1 << LayerMask.NameToLayer((UnitManager.MyTeam != TeamType.Dark) ? "Dark" : "Light");
                int ignoreRayCastLayerMask = 1 << LayerMask.NameToLayer("Ignore Raycast");
                Ray ray = Camera.main.ScreenPointToRay(screenPosition);

                Unit mine = UnitManager.GetPlayerUnit(false);
                Unit target = null;

                RaycastHit hit;
                if (mine != null
                    && Physics.Raycast(ray, out hit, 1000f, terrainLayerMask | dummyLayerMask | ignoreRayCastLayerMask)
                    && hit.transform.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast")
                    && hit.transform.GetComponent<Unit>() != null)
                {
                    target = hit.transform.GetComponent<Unit>();

                    Vector3 vec = target.position - mine.position;
                    float distance = Mathf.Max(vec.magnitude - target.property.UnitSize - mine.property.UnitSize, 0f);
                    vec.Normalize();

                    screenPosition = mine.position + vec * distance;
                }
                else
                {
                    Ground.GetNearestPoint(screenPosition, Tile.PositionEnum.SCREEN, Tile.SearchEnum.BITMAP, out screenPosition);
                }
                UnitManager.UseSkill(skillProperty.SKILL_ID, screenPosition);
                // After the cast, a hit that is a valid pickable enemy is also set as the attack
                // target. This is skipped only when the leader has both status 2 and status 3.
                if (target != null && target.EntityID != UnitManager.playerEntityID && target.wasWakeUp && target.IsCanBeTarget() && (!mine.statusList.Contains(2) || !mine.statusList.Contains(3)) && !this.OutofRangeByBlindSight(target))
                {
                    UnitManager.ClearEntityTarget();
                    UnitManager.GetPlayerUnit(true).selectTarget = target.EntityID;
                    UnitManager.AttackToTarget(0, UnitManager.playerEntityID, target.EntityID);
                }
            }
            else
            {
                // Unpositioned dash. The range is taken from the first skill with SKILL_TYPE 0,
                // and the dash is suppressed when a picked target is within that range plus 2.
                // Example: range 5 and a target 6 away gives 6 < 7, so there is no dash. Without
                // such a skill the range is MaxValue, so any target suppresses it.
                Unit mine = UnitManager.GetPlayerUnit(false);
                if (mine != null)
                {
                    bool skillRangeAutoAttack = true;
                    Vector3 screenPosition = TouchHelper.GetPosition();

                    Vector3 pos = default(Vector3);
                    bool hitIgnoreRaycast = false;
                    Unit target = this.TargetPickByRay(screenPosition, ref pos, ref hitIgnoreRaycast);
                    if (target != null)
                    {
                        float distance = (target.position - mine.position).magnitude;
                        float skillAttackRange = float.MaxValue;
                        foreach (KeyValuePair<int, GameSkillProperty> skill in mine.skillInfos)
                        {
                            SkillProperty skillProp = skill.Value.property;
                            if (skillProp.SKILL_TYPE.Value == 0)
                            {
                                skillAttackRange = skillProp.SKILL_RANGE;
                                break;
                            }
                        }

                        if (distance < skillAttackRange + 2f)
                        {
                            skillRangeAutoAttack = false;
                        }
                    }

                    if (skillRangeAutoAttack)
                    {
                        UnitManager.UseSkill(skillProperty.SKILL_ID);
                    }
                }
            }

            // Clearing the time stops a third quick tap from counting as another double tap.
            this.lastActionTime = 0f;
        }
    }

    /// <summary>
    /// The release of a double tap issues nothing and clears the window. A single tap from a live
    /// player, when not on autoplay, is offered to OnRelease and the camera's drag check first. It
    /// then goes to MoveOrAttack, and its time and point are recorded only when a command was sent.
    /// </summary>
    public void OnGroundRelease()
    {
        bool isDoubleTap = Vector3.Distance(TouchHelper.GetWorldPosition(), this.lastActionPosition) <= MainSystem.config.DoubleTapRadius && Time.time <= this.lastActionTime + MainSystem.config.DoubleClickInterval;

        if (!isDoubleTap && !(this is Replay) && !MainSystem.IsObserver && !AutoPlayUI.isEnableAutoControl)
        {
            bool skipEvent = false;

            if (this.OnRelease != null &&
                !this.followCamera.IsDragging &&
                this.OnRelease.Invoke())
            {
                skipEvent = true;
            }

            if (!skipEvent)
            {
                skipEvent = this.followCamera.IsSkipDragEvent();
            }

            if (!this.followCamera.IsDragging &&
                !skipEvent &&
                !this.GetSelectCardSystem(UnitManager.playerEntityID).IsSelectCard &&
                this.MoveOrAttack(TouchHelper.GetPosition())
                )
            {
                this.lastActionTime = Time.time;
                this.lastActionPosition = TouchHelper.GetWorldPosition();
            }
        }
        else
        {
            this.lastActionTime = 0.0f;
        }

        this.followCamera.EndDrag();
        
        // Refocuses the follow camera on the leader after every release made by a live player.
        if (!(this is Replay) && !MainSystem.IsObserver && !AutoPlayUI.isEnableAutoControl)
        {
            this.SetTargetPlayerUnit();
        }

    } // OnGroundRelease()

    /// <summary>
    /// Applies only while the leader has ability 219. A target at or beyond the leader's
    /// DetectRange is then out of range. Example: DetectRange 8 and distance 8 gives true. Without
    /// the ability it always returns false.
    /// </summary>
    public bool OutofRangeByBlindSight(Unit target)
    {
        Unit player = UnitManager.GetPlayerUnit(true);
        if (target != null && player != null && player.abilityContainer.ContainsKey(219))
        {
            if ((player.position - target.position).magnitude >= player.property.DetectRange)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// A unit can be picked when it exists, is not the player's own leader, has woken up, accepts
    /// targeting and is not hidden by the blind-sight range.
    /// </summary>
    private bool IsPickable(Unit unit)
    {
        return unit != null && unit.EntityID != UnitManager.playerEntityID && unit.wasWakeUp && unit.IsCanBeTarget() && !OutofRangeByBlindSight(unit);
    }

    /// <summary>
    /// Fallback pick that sweeps a sphere of CorrectRadius along the tap ray. The cross product of
    /// the unit-length ray direction with the offset to each collider centre gives that centre's
    /// perpendicular distance from the ray, and the pickable unit nearest the ray wins. Example: a
    /// centre 3 ahead and 1 to the side scores 1.
    /// </summary>
    private Unit NearestPickable(Ray ray, int layerMask)
    {
        int num = Physics.SphereCastNonAlloc(ray, MainSystem.config.CorrectRadius, this.cachedHitUnit, 1000f, layerMask);
        Unit result = null;
        float num2 = float.MaxValue;
        for (int i = 0; i < num; i++)
        {
            Collider collider = this.cachedHitUnit[i].collider;
            Unit unit = (collider == null) ? null : collider.GetComponent<Unit>();

            if (this.IsPickable(unit))
            {
                float magnitude = Vector3.Cross(ray.direction, collider.bounds.center - ray.origin).magnitude;
                if (magnitude < num2)
                {
                    num2 = magnitude;
                    result = unit;
                }
            }
        }
        Array.Clear(this.cachedHitUnit, 0, this.cachedHitUnit.Length);
        return result;
    }

    /// <summary>
    /// Returns the unit under a screen point, or null. A total miss returns at once without
    /// touching either ref. A hit on an Ignore Raycast object sets _hitIgnoreRaycast, which callers
    /// read as "do nothing". Otherwise _pos receives the ground point, and a hit that is not
    /// pickable falls back to a sphere cast against the enemy layer only.
    /// </summary>
    public Unit TargetPickByRay(Vector3 _screenPosition, ref Vector3 _pos, ref bool _hitIgnoreRaycast)
    {
        int terrainLayerMask = 1 << LayerMask.NameToLayer("Terrain");
        int dummyLayerMask = 1 << LayerMask.NameToLayer((UnitManager.MyTeam != TeamType.Dark) ? "Dark" : "Light");
        int ignoreRayCastLayerMask = 1 << LayerMask.NameToLayer("Ignore Raycast");
        Ray ray = Camera.main.ScreenPointToRay(_screenPosition);


        int layerMask = terrainLayerMask | dummyLayerMask | ignoreRayCastLayerMask;
        RaycastHit raycastHit;
        if (!Physics.Raycast(ray, out raycastHit, 1000f, layerMask))
        {
            return null;
        }

        _hitIgnoreRaycast = false;
        if (raycastHit.transform.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast"))
        {
            _hitIgnoreRaycast = true;
            return null;
        }

        // The point is flattened to y = 0 so it can be snapped to ground and used as a move
        // destination.
        _pos = raycastHit.point;
        _pos.y = 0f;

        layerMask = dummyLayerMask;
        Unit result = raycastHit.transform.GetComponent<Unit>();
        if (!this.IsPickable(result))
        {
            result = this.NearestPickable(ray, layerMask);
        }
        // A unit that links to child units is swapped for the child nearest the leader, measured
        // by squared distance in the XZ plane. The shared list is cleared first so children from
        // an earlier pick never leak in.
        if (null != result && result.IsTargetLink())
        {
            Unit playerUnit = UnitManager.GetPlayerUnit(false);
            if (!(null != playerUnit))
            {
                return null;
            }
            this._childUnitList.Clear();
            if (UnitManager.FindChildUnits(result.EntityID, result.team, ref this._childUnitList))
            {
                Vector3 vector = playerUnit.position;
                vector.y = 0f;
                float num = float.MaxValue;
                for (int i = 0, count = this._childUnitList.Count; i < count; i++)
                {
                    Unit unit2 = this._childUnitList[i];
                    Vector3 vector2 = unit2.position;
                    vector2.y = 0f;
                    Vector3 vector3 = vector - vector2;
                    if (num > vector3.sqrMagnitude)
                    {
                        num = vector3.sqrMagnitude;
                        result = unit2;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns true only when an attack or a move was actually sent. Status 8 blocks every tap,
    /// both statuses 2 and 3 together block attacks, and status 0 blocks moves. Each of these
    /// stores the tap for replay instead of dropping it. In ping mode the tap becomes a ping and
    /// the current target is cleared.
    /// </summary>
    private bool MoveOrAttack(Vector3 _screenPosition)
    {
        Unit playerUnit = UnitManager.GetPlayerUnit(false);
        if (playerUnit == null || playerUnit.wasWakeUp == false)
        {
            return false;
        }

        Vector3 pos = default(Vector3);
        bool hitIgnoreRaycast = false;
        Unit target;

        if (playerUnit.statusList.Contains(8))
        {
            Unit blockedTarget = this.TargetPickByRay(_screenPosition, ref pos, ref hitIgnoreRaycast);
            if (!hitIgnoreRaycast)
            {
                this.RememberBlockedTap(playerUnit, blockedTarget, pos);
            }
            return false;
        }

        target = this.TargetPickByRay(_screenPosition, ref pos, ref hitIgnoreRaycast);
        if (hitIgnoreRaycast)
        {
            return false;
        }

        if (target != null)
        {
            if (playerUnit.statusList.Contains(2) && playerUnit.statusList.Contains(3))
            {
                this.RememberBlockedTap(playerUnit, target, pos);
                return false;
            }

            if (this.minimapHandler != null && this.minimapHandler.isSendingPing)
            {
                UnitManager.GetPlayerUnit(true).selectTarget = -1;
                this.minimapHandler.SendPingSignal(target.position);
                return false;
            }

            UnitManager.GetPlayerUnit(true).selectTarget = target.EntityID;
            UnitManager.AttackToTarget(0, UnitManager.playerEntityID, target.EntityID);

            // A command that went through drops any stored blocked tap, so an older order cannot
            // fire later over this one.
            this.blockedTapPending = false;
        }
        else
        {
            if (playerUnit.statusList.Contains(0))
            {
                this.RememberBlockedTap(playerUnit, null, pos);
                return false;
            }

            if (this.minimapHandler != null && this.minimapHandler.isSendingPing)
            {
                UnitManager.GetPlayerUnit(true).selectTarget = -1;
                this.Ground.GetNearestPoint(pos, Tile.PositionEnum.WORLD, Tile.SearchEnum.BITMAP, out pos);
                this.minimapHandler.SendPingSignal(pos);
                return false;
            }

            this.SendMove(pos);
            this.blockedTapPending = false;
        }
        return true;
    }

    /// <summary>
    /// Snaps the point to ground and lets the map's smart-area test adjust it. A point within 1
    /// unit of the leader sends nothing and places the marker at the leader. Otherwise a path
    /// request is throttled: repeats go out only after 0.35 s or when the goal moves over 2.5.
    /// Example: re-tapping 1 unit away after 0.2 s only moves the marker.
    /// </summary>
    private void SendMove(Vector3 _pos)
    {
        Unit playerUnit = UnitManager.GetPlayerUnit(true);

        playerUnit.selectTarget = -1;
        this.Ground.GetNearestPoint(_pos, Tile.PositionEnum.WORLD, Tile.SearchEnum.BITMAP, out _pos);
        int smartAreaId = MainSystem.level.map.TestSmartArea(_pos, playerUnit.position, ref _pos);

        if ((playerUnit.position - _pos).magnitude > 1f)
        {
            float time = Time.realtimeSinceStartup;
            if (time - this.lastPlayerGoPosTime > 0.35f || (this.lastPlayerGoPosition - _pos).magnitude > 2.5f)
            {
                this.lastPlayerGoPosTime = time;
                this.lastPlayerGoPosition = _pos;
                UnitManager.PathFindGoPositionEntity(UnitManager.playerEntityID, _pos, smartAreaId);
            }
        }
        else
        {
            _pos = playerUnit.position;
        }

        GameObject gameObject = GameObjectPool.New(this.fxMarkerMove);
        gameObject.transform.position = _pos + new UnityEngine.Vector3(0, 0.1f, 0); // offset y; virtually eliminates cutoff
    }

    /// <summary>
    /// Re-activates every non-null UIGroup slot, so slots nulled by RemoveNotUseUI stay hidden. It
    /// then applies the per-mode panels on top.
    /// </summary>
    public void ShowNormalUI()
    {
        if (this.UIGroup == null || this.UIGroup.Length == 0)
        {
            return;
        }

        for (int index = 0; index < this.UIGroup.Length; ++index)
        {
            if (this.UIGroup[index] == null)
            {
                continue;
            }

            this.UIGroup[index].SetActive(true);
        }

        // The arcade info panel is shown only in modes without a leader, and the battle report is
        // hidden in those modes. The autoplay button follows the config flag.
        if (this.arcadeInfoState) // 아케이드 일 때. 리더 생존, 증원 없이, 노드점령있을 떄.
        {
            if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
            {
                this.arcadeInfoState.gameObject.SetActive(true);
            }
            else
            {
                this.arcadeInfoState.gameObject.SetActive(false);
            }
        }

        if (this.ingameBattleReport && BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
        {
            this.ingameBattleReport.gameObject.SetActive(false);
        }

        if (this.autoPlay != null)
        {
            this.autoPlay.gameObject.SetActive(MainSystem.config.useAutoPlay);
        }
    }

    /// <summary>
    /// These four modes never show the emote panel; every other mode marks it as requested and lets
    /// RefreshEmotionRoot apply the emote setting.
    /// </summary>
    public void ShowEmotionRoot()
    {
        if (this.EmotionRoot == null)
        {
            return;
        }

        BattleEnum mode = MainSystem.level.mode;
        if (mode == BattleEnum.Competition_1vs1 || mode == BattleEnum.Arcade_LeaderBattle ||
            mode == BattleEnum.Competition_2vs2 || mode == BattleEnum.Arcade_LeaderBattle_2vs2
        )
        {
            return;
        }

        this.emotionRootRequested = true;
        this.RefreshEmotionRoot();
    }

    /// <summary>
    /// Safe to call whenever the emote setting changes. Turning emotes off also dismisses any that
    /// are showing, and the panel is visible only while it is both enabled and requested.
    /// </summary>
    internal void RefreshEmotionRoot()
    {
        bool emotesEnabled = GalacticDisplay.SettingsController.EmotesEnabled;

        if (!emotesEnabled && this.emotionController != null)
        {
            this.emotionController.DismissEmotes();
        }

        if (this.EmotionRoot != null)
        {
            this.EmotionRoot.SetActive(emotesEnabled && this.emotionRootRequested);
        }
    }

    /// <summary>
    /// Clears the request first, so a later RefreshEmotionRoot keeps the panel hidden until
    /// ShowEmotionRoot runs again.
    /// </summary>
    public void CloseEmotionRoot()
    {
        this.emotionRootRequested = false;
        if (this.EmotionRoot == null)
        {
            return;
        }

        if (this.emotionController)
        {
            this.emotionController.CloseEmotion();
        }
        this.EmotionRoot.SetActive(false);
    }

    /// <summary>
    /// Only while the emote panel is inactive, this moves the battle-report button to local y 38
    /// and keeps its x and z.
    /// </summary>
    public void RepotionBattleInfoBTN()
    {
        if (this.EmotionRoot == null || this.ingameBattleReportBTN == null || this.EmotionRoot.activeSelf)
        {
            return;
        }

        Vector3 localPosition = this.ingameBattleReportBTN.transform.localPosition;
        this.ingameBattleReportBTN.transform.localPosition = new Vector3(localPosition.x, 38f, localPosition.z);
    }

    /// <summary>
    /// Hides every non-null group slot and the autoplay button.
    /// </summary>
    public virtual void CloseNormalUI()
    {
        if (this.UIGroup == null || this.UIGroup.Length == 0)
        {
            return;
        }

        for (int index = 0; index < this.UIGroup.Length; ++index)
        {
            if (this.UIGroup[index] == null)
            {
                continue;
            }

            this.UIGroup[index].gameObject.SetActive(false);
        }

        if (this.autoPlay != null)
        {
            this.autoPlay.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Permanently nulls group slots that this mode does not use, so ShowNormalUI and CloseNormalUI
    /// skip them for the rest of the scene. In modes without a leader, the slot whose object name
    /// matches towerState's name is removed.
    /// </summary>
    public virtual void RemoveNotUseUI()
    {
        if (this.UIGroup == null || this.UIGroup.Length == 0)
        {
            return;
        }
        bool isArcade = BattleEnumExtension.IsNoLeader(MainSystem.level.mode);

        for (int index = 0; index < this.UIGroup.Length; ++index)
        {
            if (this.UIGroup[index] == null)
            {
                continue;
            }

            if (isArcade)    // 아케이드 일 때.
            {
                if (this.UIGroup[index].name == this.towerState.name)
                {
                    this.UIGroup[index] = null;
                }
            }
            else
            {
                if (this.UIGroup[index] == this.arcadeInfoState)
                {
                    this.UIGroup[index] = null;
                }
            }
        }
    }

    /// <summary>
    /// Waits openResultDelayedTime, then shows the popup and sets BackButtonScope.Use so
    /// OnBackButton can route Back to it. Outside training and PVE it also starts the ranking-point
    /// animation and stops recording 0.1 s later.
    /// </summary>
    public IEnumerator OpenResultPopUp()
    {
        yield return MainSystem.WaitSceneCoroutine(openResultDelayedTime);

        this.ingameInfo.SetEnableResult(false);
        this.ingameResult.OpenPopup();
        BackButtonScope.Use = true;

        if (MainSystem.level.mode != BattleEnum.Off_Training && MainSystem.level.mode != BattleEnum.Off_PVE_Mode) // 훈련장, 수호자미션에서 제휴일 때 오는 버그 때문에
        {
            SWCoroutineManager.StartSWCoroutine(
                this,
                this.ingameResult.PerformRankingPoint(),
                null);

            yield return MainSystem.WaitSceneCoroutine(0.1f);
            GameBridge.StopRecording();
        }
    }

    public void OnClickChatBTN()
    {
        if (this.minimapHandler && this.minimapHandler.isSendingPing)
        {
            this.minimapHandler.SetTouchTrace();
        }
        this.emotionController.OnClickEmotion();
    }

    /// <summary>
    /// Shows or hides the HUD root and the minimap utilities together. The tower score panel is
    /// switched to its game-over state on every call, whatever the flag.
    /// </summary>
    protected void SetActiveInGameHUD(bool active)
    {
        if (this.HUDRootObj)
        {
            this.HUDRootObj.SetActive(active);
        }

        if (this.MinimapUtilityContainerObj)
        {
            this.MinimapUtilityContainerObj.SetActive(active);
        }

        if (this.TowerPointInfoGroupObj)
        {
            this.TowerPointInfoGroupObj.SetGameOverState();
        }
    }

    /// <summary>
    /// Example: a win while the local faction is Dark gives "Intro/win_dark.prefab". A Neutral
    /// winner gives "draw", and any other team gives "lose".
    /// </summary>
    protected string GetOutroPlayMakerFileName(TeamType winningTeam)
    {
        string playmakerFileName = string.Empty;

        if (winningTeam == TeamType.Neutral)
        {
            playmakerFileName = "draw";
        }
        else if (winningTeam != UnitManager.MyTeam)
        {
            playmakerFileName = "lose";
        }
        else
        {
            playmakerFileName = "win";
        }

        string path = string.Format("Intro/{0}_{1}.prefab", playmakerFileName, UnitManager.MyFaction.ToString().ToLower());

        return path;
    }

    /// <summary>
    /// hpPercent is the leader's health fraction, and the default of 1 hides the alert. At or below
    /// ScreenAlertStartPercent it returns early and leaves the alert unchanged in two cases: an
    /// observer whose Game UI is not following a unit, or a non-observer whose Replay UI exists and
    /// is not following one.
    /// </summary>
    public void SetScreenAlert(float hpPercent = 1f)
    {
        if (null == this.screenAlertContainer)
        {
            return;
        }

        if (hpPercent <= MainSystem.config.ScreenAlertStartPercent)
        {
            if (MainSystem.IsObserver)
            {
                Game gameUI = MainSystem.ui.Get<Game>();
                if (gameUI && !gameUI.GetObserver().UseFollowCamera)
                {
                    return;
                }
            }
            else
            {
                Replay replayUI = MainSystem.ui.Get<Replay>();
                if (replayUI && !replayUI.UseFollowCamera)
                {
                    return;
                }
            }
        }

        if (hpPercent <= MainSystem.config.ScreenAlertStartPercent && hpPercent > 0.0f)
        {
            // The fade restarts from 0 only when the alert first appears. Later calls just retune
            // the target alpha, duration and pitch of the alert that is already running.
            if (!this.screenAlertContainer.gameObject.activeSelf)
            {
                this.screenAlertContainer.gameObject.SetActive(true);
                this.screenAlertSpriteTweenAlpha.from = 0f;
                this.screenAlertSpriteTweenAlpha.ResetToBeginning();
                this.screenAlertSpriteTweenAlpha.PlayForward();
            }

            // Example: alpha bounds 0 and 0.1, start percent 0.3 and hp 0.2 give to = 0.1 × (0.8 ×
            // 0.3) = 0.024. The pitch is 0.8 / 0.3 × 0.4 ≈ 1.07.
            this.screenAlertSpriteTweenAlpha.to = ((this.screenAlertAlphaMax - this.screenAlertAlphaMin) * ((1.0f - hpPercent) * MainSystem.config.ScreenAlertStartPercent)) + this.screenAlertAlphaMin;
            this.screenAlertSpriteTweenAlpha.duration = ((this.screenAlertDurationMax - MainSystem.config.ScreenAlertDurationMin) * (hpPercent * MainSystem.config.ScreenAlertStartPercent)) + MainSystem.config.ScreenAlertDurationMin;
            this.screenAlertSoundEffectSource.pitch = (1.0f - hpPercent) / MainSystem.config.ScreenAlertStartPercent * 0.4f;
            AudioManager.PlaySFX(screenAlertSoundEffectSource, AudioLoopType.Loop);
        }
        else if (hpPercent > MainSystem.config.ScreenAlertStartPercent || hpPercent <= 0.0f)
        {
            if (this.screenAlertContainer.gameObject.activeSelf)
            {
                this.screenAlertContainer.gameObject.SetActive(false);
                AudioManager.StopSFX(screenAlertSoundEffectSource);
            }
        }
    }

    /// <summary>
    /// Turns off the health alert, its sound, the HUD and the camera's black-and-white effect. It
    /// also clears the blind-sight visual when the leader still has ability 219.
    /// </summary>
    protected void DisableEffectAtGameOver()
    {
        this.screenAlertContainer.gameObject.SetActive(false);
        AudioManager.StopSFX(screenAlertSoundEffectSource);

        SetActiveInGameHUD(false);
        FollowCamera.Active.SetBWEffectEnable(false);

        Unit player = UnitManager.GetPlayerUnit(true);
        if (player != null && player.abilityContainer.ContainsKey(219))
        {
            (player.abilityContainer.Get(219) as BlindSightAbility).ForceClearBlindFx();
        }
    }

    /// <summary>
    /// Freezes the match for the end screens. It marks the game over, hides spawn areas, the
    /// minimap, HUD, timer, cards, battle report and tower text, and deselects any armed card. It
    /// also clears reserved summons and exhibits and tells the camera the game ended.
    /// </summary>
    protected void GameOverDetailImpl()
    {
        this.isGameOver = true;

        MainSystem.level.map.HideSpawnArea();

        if (this.minimapHandler)
        {
            this.minimapHandler.ShowUi();
            this.minimapHandler.OnPress(false);
            this.minimapHandler.gameObject.SetActive(false);
        }

        // act GameOverState here
        DisableEffectAtGameOver();

        if (this.ingameInfo)
        {
            this.ingameInfo.StopGameTimer();
        }

        if (this.cardGroupRoot)
        {
            this.cardGroupRoot.SetActive(false);
        }

        if (this.ingameBattleReport)
        {
            this.ingameBattleReport.CloseUI(false);
        }

        if (this.towerState)
        {
            this.towerState.SetEnableBottomText(false);
        }

        GetSelectCardSystem(UnitManager.playerEntityID).ForceDeselectSlot();
        CardUnit.ClearReservedSummon();

        UnitManager.ShowExhibit(0);
        UnitManager.ResetFollowExhibit();
        FollowCamera.Active.OnEndGame();
    }

    /// <summary>
    /// Builds a per-side tower score from battle records. A record with any nexus kill adds 4,
    /// otherwise it adds its tower kills, and each side is capped at 4. Example: Dark records with
    /// 2 and 1 tower kills give 3, and a Light record with a nexus kill gives 4.
    /// </summary>
    public void UpdateGameScoreData(List<PktLeaderBattleRecord> leaderBattleRecords)
    {
        //ScoreBySide 로 점수 계산
        ListMap<TeamType, int> ScoreBySide = new ListMap<TeamType, int>();
        for (int index = 0; index < leaderBattleRecords.Count; ++index)
        {
            PktLeaderBattleRecord battleRecord = leaderBattleRecords[index];

            // A record is matched by user number first and then by leader entity id. Records
            // matching neither are skipped.
            PlayerData player = UnitManager.GetPlayerData(battleRecord.Usn);
            if (player == null)
                player = UnitManager.GetPlayerDataByEntityID(battleRecord.LeaderId);

            if (player != null)
            {
                if (battleRecord.EnemyNexusKillCount > 0)
                {
                    if (!ScoreBySide.ContainsKey(player.team))
                    {
                        ScoreBySide.Add(player.team, 4);
                    }
                    else
                    {
                        ScoreBySide[player.team] += 4;
                    }
                }
                else
                {
                    if (!ScoreBySide.ContainsKey(player.team))
                    {
                        ScoreBySide.Add(player.team, battleRecord.EnemyTowerKillCount);
                    }
                    else
                    {
                        ScoreBySide[player.team] += battleRecord.EnemyTowerKillCount;
                    }
                }
            }
        }

        if (ScoreBySide.ContainsKey(TeamType.Dark))
        {
            ingameInfo.mTowerScore_DarkSide = System.Math.Min(ScoreBySide[TeamType.Dark], 4);
        }
        else
        {
            ingameInfo.mTowerScore_DarkSide = 0;
        }

        if (ScoreBySide.ContainsKey(TeamType.Light))
        {
            ingameInfo.mTowerScore_LightSide = System.Math.Min(ScoreBySide[TeamType.Light], 4);
        }
        else
        {
            ingameInfo.mTowerScore_LightSide = 0;
        }
    }

    /// <summary>
    /// Copies kills, tower and nexus destructions and deaths onto the matching player's score.
    /// Unknown user numbers are ignored.
    /// </summary>
    public void SetPlayerScoreData(PktLeaderBattleRecord recordData)
    {
        PlayerData playerData = UnitManager.GetPlayerData(recordData.Usn);

        if (playerData != null)
        {
            playerData.score.KillCount = recordData.EnemyLeaderKillCount;
            playerData.score.DestroyTower = recordData.EnemyTowerKillCount;
            playerData.score.DestroyNexus = recordData.EnemyNexusKillCount;
            playerData.score.DeathCount = recordData.LeaderDieCount;
        }
    }

    public void UpdatePlayerData(List<PktLeaderBattleRecord> leaderBattleRecords)
    {
        for (int index = 0; index < leaderBattleRecords.Count; ++index)
        {
            this.SetPlayerScoreData(leaderBattleRecords[index]);
        }
    }

    /// <summary>
    /// Restores state after a reconnect. It clears the revive queue, applies each record's scores
    /// and re-binds the local player's entity id. Leaders still reviving have their revive end time
    /// rebuilt from the remaining cool time.
    /// </summary>
    public void UpdatePlayerData(List<PktLeaderReconnectInfo> reconnectLeaderBattleRecords, float distTime)
    {
        this.leaderReviveAlarm.Clear();

        for (int index = 0; index < reconnectLeaderBattleRecords.Count; ++index)
        {
            PktLeaderReconnectInfo reconnectInfo = reconnectLeaderBattleRecords[index];
            PktLeaderBattleRecord recordData = reconnectInfo.battleRecord;
            this.SetPlayerScoreData(recordData);

            if (recordData.Usn == MainSystem.usn)
            {
                UnitManager.InitPlayerEntityID(recordData.LeaderId);
            }

            if (reconnectInfo.ReviveCoolTime > 1f)
            {
                PlayerData playerData = UnitManager.GetPlayerData(recordData.Usn);

                if (playerData != null)
                {
                    // UI 처리.
                    float checkTime = reconnectInfo.ReviveCoolTime - distTime;
                    // Example: a revive cool time of 10 with distTime 3 leaves 7, so the leader
                    // revives 7 real seconds from now. A result of 0 or less means the revive
                    // already passed, so no alarm is queued.
                    if (checkTime > 0f)
                    {
                        playerData.unit.reviveEndRealTime = Time.realtimeSinceStartup + checkTime;
                        // 이거 OFFTuto에 UI 연결안됨.
                        this.leaderReviveAlarm.AddLeaderReviveQueue(playerData.unit, true);

                        if (UnitManager.playerEntityID == playerData.unit.EntityID &&
                            this.towerState != null &&
                            this.towerState.countDownMode != null &&
                            this.towerState.countDownMode as ReviveCountDown != null &&
                            !MainSystem.IsObserver)
                        {
                            (this.towerState.countDownMode as ReviveCountDown).StartCountDown(playerData.unit, 0f, 0f);
                        }

                        Debug.LogWarning(Debug.Append("Reconnect:UpdatePlayerData( ").Append(playerData.cardId).Append(" )").Append(" ReviveCooltime:").Append(reconnectInfo.ReviveCoolTime), null, LogFilter.SYSTEM);
                    }
                }
            }
        }

    }

    public virtual void SetUnitStateUpdator()
    {
        UnitManager.SetUnitStateUpdator(23);
    }

    public void SendEventTowerRange(StaticUnit unit)
    {
        if (this.TowerRangeEvent != null)
        {
            this.TowerRangeEvent(unit);
        }
    }

    // 2019/09/20 이모트 연타 방지
    public void EmotionBtnLock()
    {
        // Restarts the lock on every press, so repeated presses start the countdown again from the
        // full BlockTime.
        if (this.blockEnumerator != null)
            StopCoroutine(this.blockEnumerator);

        this.blockEnumerator = StartCoroutine(this.EmotionBtnLockProc());
    }

    // 2019/09/20 이모트 연타 방지
    public IEnumerator EmotionBtnLockProc()
    {
        // Counts down in unscaled time, so pause or slow motion does not stretch the lock. The
        // button shows the remaining time each frame until it is unlocked.
        float max_sec = emotionController.BlockTime;
        float remainTime = max_sec;

        this.emotionController.LockEmotionBtn(remainTime);

        while (remainTime > 0.0f)
        {
            remainTime -= Time.unscaledDeltaTime;
            this.emotionController.LockEmotionBtn(remainTime);

            yield return null;
        }

        this.emotionController.UnlockEmotionBtn();
    }

    /// <summary>
    /// True once either side's tower score reaches 4, the same cap that UpdateGameScoreData
    /// applies.
    /// </summary>
    protected bool IsDestroyAllTower()
    {
        bool isAllTowerDestroy = false;
        if (ingameInfo.mTowerScore_DarkSide >= 4 || ingameInfo.mTowerScore_LightSide >= 4)
        {
            isAllTowerDestroy = true;
        }
        return isAllTowerDestroy;
    }

    /// <summary>
    /// Picks the minimap zoom for play. Tutorial and PVE use Min, total war uses All, and other
    /// modes use the zoom saved by OnDestroy, defaulting to Max. The zoom is applied only when it
    /// differs, otherwise only the icon is synced.
    /// </summary>
    protected void SetPlayModeCamera()
    {
        if (this.minimapHandler)
        {
            FollowCamera.eMode useDefaultZoomMode = FollowCamera.eMode.Max;
            if (MainSystem.level.mode == BattleEnum.Off_Tutorial || MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
            {
                useDefaultZoomMode = FollowCamera.eMode.Min;
            }
            else if (MainSystem.level.mode == BattleEnum.Arcade_TotalWar)
            {
                useDefaultZoomMode = FollowCamera.eMode.All;
            }
            else if (DraveLioDK.HasKey("ingame_minimap_zoom"))
            {
                useDefaultZoomMode = ((FollowCamera.eMode)DraveLioDK.GetInt("ingame_minimap_zoom", 0));
            }

            if (useDefaultZoomMode != this.minimapHandler.GetCurZoomMode())
            {
                this.minimapHandler.SetZoomMode(useDefaultZoomMode);
            }
            else
            {
                this.minimapHandler.SyncZoomIcon();
            }
        }
    }

    /// <summary>
    /// Plays the game-over lead-in. Without a slow presentation it zeroes the timer label, shows
    /// the sign, idles all units and waits for the sign to finish, with camera events locked. With
    /// one, it freezes time, pans to the destroyed nexus or tower and eases time back along the
    /// curve. Both paths end in GameOverPresentation_Step2.
    /// </summary>
    protected IEnumerator GameOverPresentation_Start()
    {
        if (!this.CheckSlowPresent()) // 일반
        {
            using (DisableCameraEventScope disableCameraEventScope = DisableCameraEventScope.Lock())
            {
                if (this.towerState != null)
                {
                    if (ingameInfo.IsSuddenDeath())
                    {
                        // Sudden death shows a plain 0, and other matches show " 0:00".
                        this.towerState.LabelElapsed.text = string.Format("{0}", 0);
                    }
                    else
                    {
                        this.towerState.LabelElapsed.text = string.Format(" {0:0}:{1:00}", 0, 0);
                    }
                }

                if (MainSystem.level.mode == BattleEnum.Arcade_TotalWar)
                {
                    IngameInfo.GameOverSign sign = (WinnerTeam == TeamType.Neutral)
                        ? IngameInfo.GameOverSign.TimeOver
                        : (UnitManager.IsSameTeam(WinnerTeam))
                            ? IngameInfo.GameOverSign.Win
                            : IngameInfo.GameOverSign.Lose;
                    this.ingameInfo.ActiveSign(sign);
                }
                else
                {
                    this.ingameInfo.ActiveSign(IngameInfo.GameOverSign.TimeOver);
                }

                UnitManager.SetIdleAllUnit();
                bool finishTimeOver = false;
                // Replaces the static finish callback with one that ends the wait loop below.
                IngameInfo.OnFinshSignCallback = () => { finishTimeOver = true; };
                while (!finishTimeOver) { yield return null; }
            }
        }
        else // 슬로우모션 연출.
        {
            bool playTowerDestroyPresent = false;
            float checkStartTime = Time.realtimeSinceStartup;
            int UsnAttaker = -1;
            int towerEntityId = -1;
            // When a side has lost all its towers, the focus is the losing side's nexus and its
            // last attacker. In Off_Rune_AT, when there is no nexus, the AT unit stands in for it.
            if (ingameInfo.mTowerScore_DarkSide >= 4 || ingameInfo.mTowerScore_LightSide >= 4) // 넥서스 파괴 연출
            {
                Unit nexus = UnitManager.FindNexus((WinnerTeam == TeamType.Dark) ? TeamType.Light : TeamType.Dark);
                if (MainSystem.level.mode == BattleEnum.Off_Rune_AT && nexus == null)
                {
                    nexus = UnitManager.AT_AT_Unit;
                }
                if (nexus != null)
                {
                    UsnAttaker = nexus.LastAttackerID;
                    towerEntityId = nexus.EntityID;
                }
            }
            else // 평타에 의한 타워 파괴.
            {
                // Waits up to 0.5 s for the winning side's recorded destroy time to come within
                // 0.25 s of now. Example: a destruction recorded 0.1 s ago exits at once, and a
                // stale one lets the loop run out its 0.5 s.
                int index = (WinnerTeam == TeamType.Dark) ? 0 : 1;
                while (Math.Abs(Time.realtimeSinceStartup - this.destroyTime[index]) >= 0.25f && (Math.Abs(Time.realtimeSinceStartup - checkStartTime) < 0.5f))
                {
                    yield return null;
                }
                UsnAttaker = this.towerAttacker[index];
                towerEntityId = this.damagedTower[index];
            }

            // The attacker may already have been removed, so the removed-unit list is checked as
            // well.
            Unit unitAttacker = UnitManager.GetUnit(UsnAttaker);
            if (unitAttacker == null)
            {
                unitAttacker = UnitManager.GetRemovecUnit(UsnAttaker);
            }

            Unit unitTower = null;
            // Loops until the tower is found among live or removed units; with no tower id it does not wait.
            while (unitTower == null && towerEntityId != -1)
            {
                unitTower = UnitManager.GetUnit(towerEntityId);
                if (unitTower == null)
                {
                    unitTower = UnitManager.GetRemovecUnit(towerEntityId);
                }
                if (unitTower != null)
                {
                    break;
                }
                yield return null;
            }

            UnitManager.GetPlayerUnit(true).selectTarget = -1;
            if (unitTower != null)
            {
                Vector3 attackerPos = unitTower.position;

                if (unitAttacker != null)
                {
                    // An attacker within 3 units of the tower moves the camera focus to their
                    // midpoint, so both are framed. Otherwise the camera centres on the tower.
                    if (Vector3.Distance(unitAttacker.position, unitTower.position) <= 3f)
                    {
                        attackerPos = (unitAttacker.position + unitTower.position) / 2;
                    }

                    unitAttacker.SetTargetOutLine(true);
                }

                // A weight of 0 freezes scaled game time. The camera switches to real time so its
                // pan still runs during the real-time wait.
                TimerManager.timeScaleWeight = 0f;
                FollowCamera.Active.SetCameraProperty(GameOverCameraMoveTime(), 0f);
                FollowCamera.Active.SetPickPosition(attackerPos);
                FollowCamera.Active.SetUseRealTime(true);
                playTowerDestroyPresent = true;
                yield return new WaitForSecondsRealtime(GameOverCameraMoveTime());
            }

            if (playTowerDestroyPresent)
            {
                playTowerDestroyPresent = false;

                FollowCamera.Active.SetUseRealTime(false);
                float timeSleepProc = 0f;
                // Time is eased back along the curve. Example: with a sleep of 1.5 s, after 0.75 s
                // the weight is the curve's value at 0.5.
                while (timeSleepProc <= GameOverTimeSleep())
                {
                    timeSleepProc += Time.unscaledDeltaTime;
                    TimerManager.timeScaleWeight = GameOverTimeSleepCurve().Evaluate(timeSleepProc / GameOverTimeSleep());
                    yield return null;
                }
            }

            // Full speed is restored and all units idle, whether or not a tower was found.
            TimerManager.timeScaleWeight = 1f;
            UnitManager.SetIdleAllUnit();
        }

        GameOverPresentation_Step2();
    }

    /// <summary>
    /// Variant used after a reconnect. It shows the same sign without zeroing the timer label, and
    /// the slow case only idles units with no camera pan.
    /// </summary>
    protected IEnumerator GameOverPresentation_Start_Reconnect()
    {
        if (!this.CheckSlowPresent()) // 일반
        {
            using (DisableCameraEventScope disableCameraEventScope = DisableCameraEventScope.Lock())
            {
                if (MainSystem.level.mode == BattleEnum.Arcade_TotalWar)
                {
                    IngameInfo.GameOverSign sign =
                        (WinnerTeam == TeamType.Neutral) ? IngameInfo.GameOverSign.TimeOver :
                            (UnitManager.IsSameTeam(WinnerTeam)) ? IngameInfo.GameOverSign.Win : IngameInfo.GameOverSign.Lose;
                    this.ingameInfo.ActiveSign(sign);
                }
                else
                {
                    this.ingameInfo.ActiveSign(IngameInfo.GameOverSign.TimeOver);
                }

                UnitManager.SetIdleAllUnit();
                bool finishTimeOver = false;
                IngameInfo.OnFinshSignCallback = () => { finishTimeOver = true; };
                while (!finishTimeOver) { yield return null; }
            }
        }
        else
        {
            UnitManager.SetIdleAllUnit();
        }

        this.GameOverPresentation_Step2();
    }

    /// <summary>
    /// When a side lost all its towers, the PlayMaker outro plays first and then the result sign.
    /// Otherwise the sign comes first and then the outro. The second step gets a null next step, so
    /// it finishes by running FinishPresent.
    /// </summary>
    protected void GameOverPresentation_Step2()
    {
        if (IsDestroyAllTower())
        {
            SWCoroutineManager.StartSWCoroutine(
                this,
                this.GameOverPresentation_PlayMaker(delegate
                {
                    SWCoroutineManager.StartSWCoroutine(
                        this,
                        this.GameOverPresentation_ResultSign(null),
                        null
                    );
                })
                , null
            );
        }
        else
        {
            SWCoroutineManager.StartSWCoroutine(
                this,
                this.GameOverPresentation_ResultSign(delegate
                {
                    SWCoroutineManager.StartSWCoroutine(
                        this,
                        this.GameOverPresentation_PlayMaker(null)
                        , null
                    );
                })
                , null
            );
        }
    }

    /// <summary>
    /// Builds the outro event name. It takes mode and team from the observed game or the replay
    /// when relevant, and adds a Blue_ or Red_ prefix in faction-free modes. Example: a
    /// faction-free win for a Light player sends "Blue_Win". It then waits until the FSM reports
    /// finished, or continues at once when there is no FSM.
    /// </summary>
    protected IEnumerator GameOverPresentation_PlayMaker(System.Action _nextStep)
    {
        BattleEnum _mode = (!MainSystem.IsObserver) ? MainSystem.level.mode : (BattleEnum)MainSystem.observerInfo.targetGameInfo.mode;
        TeamType _myTeam = UnitManager.MyTeam;
        if (this is Replay)
        {
            _mode = ReplaySystem.BattleEnum;
            _myTeam = ReplaySystem.MainTeamType;
        }
        StringBuilder stringBuilder = new StringBuilder();
        if (GameLevel.IsFactionFreeMode(_mode))
        {
            if (UnitManager.MyFaction == TeamType.Light)
            {
                stringBuilder.Append("Blue_");
            }
            else
            {
                stringBuilder.Append("Red_");
            }
        }
        if (this.introFSM != null)
            this.introFSM.gameObject.SetActive(true);
        // On stages with the AT unit, the result is chosen from WinnerTeam alone, and a Light win
        // also destroys the Dark side's AT unit.
        if (UnitManager.IsAT_Unit(MainSystem.level.stageConfig.ATAT_Id))
        {
            if (WinnerTeam == _myTeam)
            {
                stringBuilder.Append("Win");
            }
            else if (WinnerTeam == TeamType.Neutral)
            {
                stringBuilder.Append("Draw");
            }
            else
            {
                stringBuilder.Append("Lose");
            }
            if (WinnerTeam == TeamType.Light)
            {
                UnitManager.ForceDestroyATAction(TeamType.Dark);
            }
        }
        else if (WinnerTeam != TeamType.Neutral && IsDestroyAllTower())
        {
            if (WinnerTeam == _myTeam)
            {
                stringBuilder.Append("Win");
                UnitManager.ForceDestroyNexusWithAction((WinnerTeam == TeamType.Dark) ? TeamType.Light : TeamType.Dark);
            }
            else
            {
                if (!GameLevel.IsFactionFreeMode(_mode))
                {
                    stringBuilder.Append("Lose");
                }
                else
                {
                    // In faction-free modes, a loss where every player shares the focused player's
                    // faction sends "Lose_same_team" instead of "Lose".
                    PlayerData leaderprop = UnitManager.GetPlayerData(MainSystem.FocusUsn);
                    List<PlayerData> leaderlist = UnitManager.PlayerDatas;
                    int cnt = 0;
                    for (int i = 0; i < leaderlist.Count; i++)
                    {
                        if (leaderprop.property.Faction == leaderlist[i].property.Faction)
                            ++cnt;
                    }
                    if (leaderlist.Count > 0 && cnt == leaderlist.Count)
                        stringBuilder.Append("Lose_same_team");
                    else
                        stringBuilder.Append("Lose");
                }
                UnitManager.ForceDestroyNexusWithAction((WinnerTeam == TeamType.Dark) ? TeamType.Light : TeamType.Dark);
            }
        }
        else
        {
            stringBuilder.Append("Draw");
        }
        if (this.introFSM != null)
            this.introFSM.SendEvent(stringBuilder.ToString());
        while (this.introFSM != null && !this.introFSM.Fsm.Finished)
        {
            yield return null;
        }
        if (_nextStep != null)
        {
            _nextStep();
        }
        else
        {
            SWCoroutineManager.StartSWCoroutine(this, this.FinishPresent(), null);
        }
        yield break;
    }

    /// <summary>
    /// Only a live player sees the sign. A draw shows Lose in rune modes and Draw elsewhere. The
    /// next step runs one frame later.
    /// </summary>
    protected IEnumerator GameOverPresentation_ResultSign(System.Action _nextStep)
    {
        if (!(this is Replay) && !MainSystem.IsObserver)
        {
            IngameInfo.GameOverSign sign = (WinnerTeam == TeamType.Neutral) ? (!BattleEnumExtension.IsRuneMode(MainSystem.level.mode) ? IngameInfo.GameOverSign.Draw : IngameInfo.GameOverSign.Lose) : (UnitManager.IsSameTeam(WinnerTeam)) ? IngameInfo.GameOverSign.Win : IngameInfo.GameOverSign.Lose;
            this.ingameInfo.ActiveSign(sign);
        }
        yield return null;

        if (_nextStep != null)
        {
            _nextStep();
        }
        else
        {
            SWCoroutineManager.StartSWCoroutine(this, this.FinishPresent(), null);
        }
    }

    /// <summary>
    /// Removes any leftover fade and loading screens, hides the outro, flags the result popup that
    /// the outro finished and opens it through OpenResultPopUp.
    /// </summary>
    protected virtual IEnumerator FinishPresent()
    {
        // 사라져야할 UI들...
        Loading.ShowFade(false);
        Loading.ShowLoading(false);

        if (this.introFSM != null)
            this.introFSM.gameObject.SetActive(false);

        this.ingameResult.SetFinishedEventPlayerMaker(true);
        MainSystem.RunSceneCoroutine(this.OpenResultPopUp());

        yield return null;
    }

    /// <summary>
    /// Slow presentation is used for a decided sudden-death, for a side at 4 tower points, or when
    /// any player destroyed a nexus.
    /// </summary>
    protected bool CheckSlowPresent()
    {
        bool needShowResultPresent = false;

        if (this.ingameInfo.IsSuddenDeath() && WinnerTeam != TeamType.Neutral)
        {
            needShowResultPresent = true;
        }

        if (ingameInfo.mTowerScore_DarkSide >= 4 || ingameInfo.mTowerScore_LightSide >= 4)
        {
            needShowResultPresent = true;
        }

        if (!needShowResultPresent)
        {
            for (int searchdataIndex = 0; searchdataIndex < UnitManager.PlayerDatas.Count; ++searchdataIndex)
            {
                if (UnitManager.PlayerDatas[searchdataIndex].score.DestroyNexus > 0)
                {
                    needShowResultPresent = true;
                    break;
                }
            }
        }

        return needShowResultPresent;
    }

    /// <summary>
    /// True only while every attacker and tower slot still holds the -1 set in Awake.
    /// </summary>
    protected bool IsEmptyTowerDestroy()
    {
        for (int index = 0; index < this.towerAttacker.Length; ++index)
        {
            if (this.towerAttacker[index] != -1)
            {
                return false;
            }
        }

        for (int index = 0; index < this.damagedTower.Length; ++index)
        {
            if (this.damagedTower[index] != -1)
            {
                return false;
            }
        }
        return true;
    }

    // smartArea를 사용할 때 사용되는 리더 중복회피 Position
    protected Vector3 posReverse = Vector3.one;
    public Vector3 PosReverse
    {
        get
        {
            return this.posReverse;
        }
        set
        {
            this.posReverse = value;
        }
    }

    /// <summary>
    /// Scene to load after this battle; it defaults to the lobby.
    /// </summary>
    public SceneEnum nextScene = SceneEnum.Lobby;

    private List<Unit> _childUnitList = new List<Unit>();
    private bool groundPressDoubleTap;
    /// <summary>
    /// Stored blocked tap. The target id, with -1 meaning a move, is kept with its ground point,
    /// the time of the tap and the leader who made it. The marker and notice times start at -10 so
    /// the first marker and notice are not throttled, and BlockedTapKeep is the time limit for
    /// replaying the tap.
    /// </summary>
    private int blockedTapTarget = -1;
    private bool blockedTapPending = false;
    private Vector3 blockedTapPos;
    private float blockedTapAt;
    private float blockedNoticeAt = -10f;
    private string blockedNoticeKey = null;
    private float blockedMarkerAt = -10f;
    private Unit blockedTapLeader;
    private const float BlockedTapKeep = 6f;

    // 지상 자리찍기에 의한 이동만 저장(Gimmick 이동 X)
    private float lastPlayerGoPosTime = 0.0f;
    /// <summary>
    /// Throttle state used only by SendMove; TapGroundUnderLeader sends its path request without
    /// consulting it.
    /// </summary>
    private Vector3 lastPlayerGoPosition = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Stores the latest blocked tap, replacing any earlier one, except in ping mode. A blocked
    /// move shows the move marker at most every 0.25 s. The status notice appears when it differs
    /// from the last one or 1.5 s have passed.
    /// </summary>
    private void RememberBlockedTap(Unit playerUnit, Unit target, Vector3 groundPos)
    {
        if (this.minimapHandler != null && this.minimapHandler.isSendingPing)
        {
            return;
        }

        this.blockedTapPending = true;
        this.blockedTapTarget = target == null ? -1 : target.EntityID;
        this.blockedTapPos = groundPos;
        this.blockedTapAt = Time.realtimeSinceStartup;
        this.blockedTapLeader = playerUnit;

        if (target == null && Time.realtimeSinceStartup - this.blockedMarkerAt > 0.25f)
        {
            this.blockedMarkerAt = Time.realtimeSinceStartup;
            Vector3 p;
            this.Ground.GetNearestPoint(groundPos, Tile.PositionEnum.WORLD, Tile.SearchEnum.BITMAP, out p);
            GameObject go = GameObjectPool.New(this.fxMarkerMove);
            go.transform.position = p + new UnityEngine.Vector3(0, 0.1f, 0); // offset y; virtually eliminates cutoff
        }

        string key = BlockedNoticeKey(playerUnit);
        if (key != null && playerUnit.HUD_Ability != null && (key != this.blockedNoticeKey || Time.realtimeSinceStartup - this.blockedNoticeAt > 1.5f))
        {
            this.blockedNoticeKey = key;
            this.blockedNoticeAt = Time.realtimeSinceStartup;
            playerUnit.HUD_Ability.SetAbilityText(key);
        }
    }

    /// <summary>
    /// Order of checks: ability 113 gives the taunted notice, then 203, 211 or 217 give stunned,
    /// then 207 or 213 give snared. Null means the notice is skipped.
    /// </summary>
    private static string BlockedNoticeKey(Unit playerUnit)
    {
        // 도발, 스턴, 속박
        if (playerUnit.abilityContainer.ContainsKey(113))
        {
            return "LEADER_VFX_TAUNTED";
        }
        if (playerUnit.abilityContainer.ContainsKey(203)
            || playerUnit.abilityContainer.ContainsKey(211)
            || playerUnit.abilityContainer.ContainsKey(217))
        {
            return "LEADER_VFX_STUNNED";
        }
        if (playerUnit.abilityContainer.ContainsKey(207)
            || playerUnit.abilityContainer.ContainsKey(213))
        {
            return "LEADER_VFX_SNARED";
        }
        return null;
    }

    // 아바타 비활성 상태 변경 후에는 손 놓음 입력이 일어나지 않아 남는 대기 명령을 즉시 해제한다.
    public void DropBlockedTap()
    {
        // Forgets the stored tap without sending it.
        this.blockedTapPending = false;
    }

    // 조작 가능해진 시점도 터치 종료가 아니라 상태 종료와 연결한다.
    public void OnLeaderStatusEnded()
    {
        // Does nothing when no tap is stored. An inactive component cannot start coroutines in
        // Unity, so the tap is sent at once there. Otherwise it is sent one frame later.
        if (!this.blockedTapPending)
            return;

        if (!this.isActiveAndEnabled)
        {
            this.SendBlockedTap();
            return;
        }

        StartCoroutine(this.SendBlockedTapNextFrame());
    }

    private IEnumerator SendBlockedTapNextFrame()
    {
        yield return null;
        this.SendBlockedTap();
    }

    /// <summary>
    /// Drops the tap when it is older than BlockedTapKeep, the leader changed, fell asleep or died,
    /// or the game ended. While status 8, both statuses 2 and 3 (for attacks) or status 0 (for
    /// moves) still apply, it returns and keeps the tap for a later call.
    /// </summary>
    private void SendBlockedTap()
    {
        if (!this.blockedTapPending)
            return;
        Unit player = UnitManager.GetPlayerUnit(false);
        if (Time.realtimeSinceStartup - this.blockedTapAt > BlockedTapKeep
            || player == null || player != this.blockedTapLeader || !player.wasWakeUp || player.IsDeath || this.isGameOver)
        {
            this.blockedTapPending = false;
            return;
        }

        if (player.statusList.Contains(8))
            return;
        if (this.blockedTapTarget >= 0)
        {
            if (player.statusList.Contains(2) && player.statusList.Contains(3))
                return;

            this.blockedTapPending = false;
            Unit target = UnitManager.GetUnit(this.blockedTapTarget);
            // The target may have died or become unpickable while the tap waited. The tap is
            // consumed before this check, so a stale target is simply dropped.
            if (target != null && !target.IsDeath && this.IsPickable(target))
            {
                UnitManager.ClearEntityTarget();
                player.selectTarget = target.EntityID;
                UnitManager.AttackToTarget(0, UnitManager.playerEntityID, target.EntityID);
            }
        }            
        else
        {
            if (player.statusList.Contains(0))
                return;

            this.blockedTapPending = false;
            this.SendMove(this.blockedTapPos);
        }
    }

    /// <summary>
    /// Orders the leader to stop on the ground beneath itself. It is refused for replay, observer,
    /// autoplay, leaderless modes, game over and pause. It resets PC battle state, any armed card
    /// and skill, and blocked taps. Status 8 or 0 stores it as a blocked move instead. Returns true
    /// when the move was sent.
    /// </summary>
    public bool TapGroundUnderLeader()
    {
        if (this is Replay || MainSystem.IsObserver || AutoPlayUI.isEnableAutoControl || BattleEnumExtension.IsNoLeader(MainSystem.level.mode) || this.isGameOver || TimerManager.IsPause)
            return false;

        CardUnit.ClearReservedSummon();

        Unit player = UnitManager.GetPlayerUnit(false);
        if (player == null || !player.wasWakeUp || player.reserveDeath || player.IsDeath)
            return false;


        // PC CONTROLS
        PcControlsDriver pcControls = PcControlsDriver.Instance;
        if (pcControls != null && pcControls.Game == this)
            pcControls.ResetBattleState("Ground click beneath leader");

        UnitManager.DropBlockedTap();
        SelectCardSystem cs = this.GetSelectCardSystem(UnitManager.playerEntityID);
        if (cs != null)
            cs.ForceDeselectSlot();

        SkillControlSystem sc = this.GetSkillControlSystem(UnitManager.playerEntityID);
        if (sc != null)
            sc.CancelForGroundTap();

        Vector3 pos = player.position;
        pos.y = 0f;
        this.Ground.GetNearestPoint(pos, Tile.PositionEnum.WORLD, Tile.SearchEnum.BITMAP, out pos);
        if (player.statusList.Contains(8) || player.statusList.Contains(0))
        {
            this.RememberBlockedTap(player, null, pos);
            return false;
        }

        this.blockedTapPending = false;
        player.selectTarget = -1;
        int smartAreaId = MainSystem.level.map.TestSmartArea(pos, player.position, ref pos);
        UnitManager.PathFindGoPositionEntity(player.EntityID, pos, smartAreaId);

        if (this.fxMarkerMove != null)
        {
            GameObject go = GameObjectPool.New(this.fxMarkerMove);
            go.transform.position = pos + new UnityEngine.Vector3(0, 0.1f, 0); // offset y; virtually eliminates cutoff
        }
        return true;
    }

    /// <summary>
    /// Runs the same double-tap check as a touch press, for PC input. Returns true only when it
    /// ended in a dash.
    /// </summary>
    public bool PcGroundPress()
    {
        if (this is Replay || MainSystem.IsObserver || AutoPlayUI.isEnableAutoControl)
            return false;

        this.groundPressDoubleTap = false;
        this.OnGroundPress();
        return this.groundPressDoubleTap;
    }

    /// <summary>
    /// PC click version of MoveOrAttack that is refused while a card is armed. recordClick stores
    /// the click for double-click detection, with the ray meeting the y = 0 plane as the point.
    /// Example: origin (0,10,0) and direction (0,−0.5,0.5) give (0,0,10).
    /// </summary>
    public bool PcMoveOrAttack(Vector3 screenPosition, bool recordClick)
    {
        if (this is Replay || MainSystem.IsObserver || AutoPlayUI.isEnableAutoControl)
            return false;

        SelectCardSystem cs = this.GetSelectCardSystem(UnitManager.playerEntityID);
        bool cardArmed = cs != null && cs.IsSelectCard;

        if (cardArmed || !this.MoveOrAttack(screenPosition))
        {
            return false;
        }

        if (recordClick)
        {
            Ray ray = Camera.main.ScreenPointToRay(screenPosition);
            this.lastActionTime = Time.time;
            this.lastActionPosition = ray.origin - ray.direction * ray.origin.y / ray.direction.y;
        }

        return true;
    }

    /// <summary>
    /// Places a pooled ping marker slightly above the given point.
    /// </summary>
    public void OnShowPingMarker(Vector3 pos)
    {
        GameObject gameObject = GameObjectPool.New(this.fxMarkerPing);
        gameObject.transform.position = pos + new UnityEngine.Vector3(0, 0.1f, 0); // offset y; virtually eliminates cutoff
    }

    /// <summary>
    /// Points the follow camera at the leader only while it is alive, has an active FSM and the
    /// game is not over.
    /// </summary>
    public void SetTargetPlayerUnit()
    {
        Unit player = UnitManager.GetPlayerUnit(true);
        if (player != null &&
            player.actor.curFSM != null &&
            !player.IsDeath &&
            !this.isGameOver)
        {
            FollowCamera.Active.SetTarget(UnitManager.GetPlayerUnit(true).transform);
        }
    }
}
