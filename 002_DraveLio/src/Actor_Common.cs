/*
 * Builds an actor's runtime parts and drives its behaviour. Init or Init(Unit) instantiate the
 * model, find the effect, sound, material and animation components, and pose the first frame.
 * Init(Unit) also fills a table of state objects keyed by action code. PlayAction switches the
 * current state, and LateUpdate ticks it each frame. Animation signals arrive through DoSignal and
 * are looked up in per-type event tables filled by CreateEventTable; they are then dispatched to
 * effects, sound, materials, camera, skill hits or projectiles. Projectiles are pooled objects
 * that get hit effects, chain parameters and a target or destination chosen by projectile type.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(SoundController))]
[RequireComponent(typeof(EffectController))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(MaterialController))]
public partial class Actor : MonoBehaviour, IActor
{
    /// <summary>
    /// Matches the default blendTime of the IActor PlayAnimation overload.
    /// </summary>
    public const float CrossFadeTime = 0.15f;

    /// <summary>
    /// Filled only by InitState using Add, so Init(Unit) must run once per actor; a second call
    /// would throw on the existing keys.
    /// </summary>
    private Dictionary<int, FSMManager> FSMList = new Dictionary<int, FSMManager>();

    public SoundData createSound;

    public GameObject prefab_lod1;

    /// <summary>
    /// The instantiated lod1 model; Visible toggles it and OnDestroy destroys it.
    /// </summary>
    private GameObject mObject;

    public LookAtItem[] lookAtItems;
    public float smoothLookAtTime;
    public bool hitShader = true;

    public EffectController effectCtrl { get; private set; }
    public Animation animation { get; private set; }
    public SoundController soundCtrl { get; private set; }
    public MaterialController materialCtrl { get; private set; }
    public SetAnimSpeed animationCtrl { get; private set; }
    public FSMManager curFSM { get; private set; }
    public FSMManager prevFSM { get; private set; }
    public AnimationState currentAnimationState { get; set; }
    public string lastPlayedAnimation { get; set; }
    public int currentAnimationSet { get; set; }

    /// <summary>
    /// Outer key is the event data class, such as typeof(SoundData); inner key is the data id; each
    /// list holds every entry that shares that id.
    /// </summary>
    private Dictionary<System.Type, Dictionary<string, List<IEventData>>> eventDataList = new Dictionary<System.Type, Dictionary<string, List<IEventData>>>();
    /// <summary>
    /// Lookups are cached even when they find nothing, so a missing node is searched for only once.
    /// </summary>
    private Dictionary<string, Transform> cachedNodeDict = new Dictionary<string, Transform>();
    public SetAnimBlend animBlendData { get; private set; }


    /// <summary>
    /// Fallback idle name; GetIdleName overwrites it when the animation map has a non-empty "idle"
    /// entry.
    /// </summary>
    string defaultIdleAnimName = "idle01";

    public bool forcePlayWait { get; set; }
    public Unit parent { get; private set; }

    private void InitImpl(string initialMotion)
    {
        // The model is instantiated and parented first so the GetComponentInChildren calls below
        // can find its Animation and SetAnimSpeed.
        mObject = ResourceManager.Instantiate(prefab_lod1);
        mObject.SetParent(base.transform);

        effectCtrl = GetComponent<EffectController>();
        if (effectCtrl == null)
            effectCtrl = gameObject.AddComponent<EffectController>();

        soundCtrl = GetComponent<SoundController>();
        if (soundCtrl == null)
            soundCtrl = gameObject.AddComponent<SoundController>();

        materialCtrl = GetComponent<MaterialController>();
        if (materialCtrl == null)
            materialCtrl = gameObject.AddComponent<MaterialController>();

        animation = GetComponentInChildren<Animation>();
        animationCtrl = GetComponentInChildren<SetAnimSpeed>();

        if (animation != null)
        {
            // A non-empty argument selects the mapped idle name and an empty one selects "wait";
            // both shown callers pass non-empty strings, so they get the idle name.
            initialMotion = string.IsNullOrEmpty(initialMotion) == false ? GetIdleName() : "wait";
            // A clip already set on the prefab is kept; only an empty default is filled in.
            if (animation.clip == null)
                animation.clip = GetClip(animationCtrl, animation, initialMotion);

            if (animation.clip != null) // 메시만 올라와있고, animator가 없는 경우가 있음.
            {
                AnimationState state = animation[animation.clip.name];

                // 캐쉬를 위한 연산
                state.enabled = true;
                state.time = 0;
                animation.Sample();
                // Disabling the state after sampling applies the pose without leaving the clip
                // playing or blending.
                state.enabled = false;
            }
        }
    }


    public void Init()
    {
        // The plain overload binds no Unit and builds no state table, so PlayAction, which reads
        // parent and the table, needs Init(Unit) instead.
        InitImpl("idle01");

        InitBlendData();
    }


    public void Init(Unit unit)
    {
        // Assigned before setup so that parent-routed members such as name, speed and position
        // resolve to the Unit from here on.
        parent = unit;
        InitImpl("wait");

        // Material Force Setting
        if (unit.property.UnitType == GameEntityMajorType.Entity_Tower
        || unit.property.UnitType == GameEntityMajorType.Entity_Nexus
        || unit.property.UnitType == GameEntityMajorType.Entity_Object)
        {
            // Default theme number, used when the stage has no theme entry.
            int themeNum = 7;
            MapInfoProperty themeData = GameBridge.GetStageTheme(MainSystem.level.id);
            if (null != themeData)
                themeNum = themeData.THEME_NUM;
            if (materialCtrl != null)
                materialCtrl.SetForcedMaterial(this, themeNum);
        }
        
        InitState();
        InitBlendData();

        currentAnimationSet = 0;
    }


    /// <summary>
    /// LateUpdate runs after Unity's animation update, so the state sees this frame's animation
    /// progress.
    /// </summary>
    void LateUpdate()
    {
        if (curFSM != null)
            curFSM.OnUpdate();
    }


    /// <summary>
    /// Pointers are cleared so a re-enabled actor starts with no current state; the state table
    /// itself is kept.
    /// </summary>
    void OnDisable()
    {
        curFSM = null;
        prevFSM = null;
        currentAnimationState = null;
        currentAnimationSet = 0;
        lastPlayedAnimation = string.Empty;
        if (materialCtrl != null)
            materialCtrl.ClearMaterial();
    }


    void OnDestroy()
    {
        // The model was instantiated separately, so it is destroyed explicitly here.
        if (mObject != null)
        {
            Object.Destroy(mObject);
            mObject = null;
        }

        parent = null;
    }


    void InitBlendData()
    {
        if (null == animBlendData)
        {
            animBlendData = GetComponentInChildren<SetAnimBlend>();
        }
    }


    void InitState()
    {
        curFSM = null;
        prevFSM = null;

        StateManager[] stateManagerList = GetComponentsInChildren<StateManager>();

        // Every StateManager is initialised before the states are built, and each state receives
        // the same array.
        for (int i = 0; i < stateManagerList.Length; ++i)
            stateManagerList[i].Init(this);

        FSMList.Add(Parameter.wait, new WaitState(this, stateManagerList, Parameter.wait));
        FSMList.Add(Parameter.walk, new WalkState(this, stateManagerList, Parameter.walk));
        FSMList.Add(Parameter.skill, new SkillState(this, stateManagerList, Parameter.skill));
        FSMList.Add(Parameter.attack, new AttackState(this, stateManagerList, Parameter.attack));
        FSMList.Add(Parameter.reflect, new ReflectState(this, stateManagerList, Parameter.reflect));
        FSMList.Add(Parameter.defence, new DefenceState(this, stateManagerList, Parameter.defence));
        FSMList.Add(Parameter.entry, new EntryState(this, stateManagerList, Parameter.entry));
        FSMList.Add(Parameter.die, new DieState(this, stateManagerList, Parameter.die));
        FSMList.Add(Parameter.jump, new JumpState(this, stateManagerList, Parameter.jump));
        FSMList.Add(Parameter.hit, new HitState(this, stateManagerList, Parameter.hit));
        FSMList.Add(Parameter.dash, new DashState(this, stateManagerList, Parameter.dash));
        FSMList.Add(Parameter.stun, new StunState(this, stateManagerList, Parameter.stun));
        FSMList.Add(Parameter.airborne, new AirBorneState(this, stateManagerList, Parameter.airborne));
        FSMList.Add(Parameter.freeze, new FreezeState(this, stateManagerList, Parameter.freeze));
        forcePlayWait = false;
    }


    /// <summary>
    /// Searches the parallel key and value lists of the animation map for "idle". For example, keys
    /// ["walk","idle"] and values ["run01","idle02"] give index 1 and return "idle02", and that
    /// value stays as the default for later calls.
    /// </summary>
    public string GetIdleName()
    {
        if (null != animationCtrl)
        {
            var index = animationCtrl.animmap_state_anim_key.FindIndex(s => s == "idle");
            if (index >= 0 && animationCtrl.animmap_state_anim_value[index].Length > 0)
            {
                defaultIdleAnimName = animationCtrl.animmap_state_anim_value[index];
            }
        }
        return defaultIdleAnimName;
    }


    static void SetAnimationSample(SetAnimSpeed animationCrtl, Animation controller, string animation)
    {
        // Does nothing unless a clip with that name resolves; the state is then fetched by name
        // from the Animation component.
        if (controller == null || string.IsNullOrEmpty(animation) || GetClip(animationCrtl, controller, animation) == null)
            return;

        AnimationState state = controller[animation];
        state.enabled = true;
        state.time = 0;
        controller.Sample();
        state.enabled = false;
    }


    /// <summary>
    /// Treats a ClampForever clip as finished once its time passes its length, even though the
    /// component still reports playing. A non-empty name matches as an ordinal prefix, so "attack"
    /// matches "attack01".
    /// </summary>
    public static bool IsPlayingAnimation(IActor actor, string animation = "")
    {
        if (actor == null)
            return false;

        if (actor.animation == null)
            return false;

        if (actor.currentAnimationState == null)
            return false;

        bool playing = actor.animation.isPlaying && (actor.currentAnimationState.wrapMode != WrapMode.ClampForever || actor.currentAnimationState.time <= actor.currentAnimationState.length);
        if (playing == true && string.IsNullOrEmpty(animation) == false)
            playing = actor.currentAnimationState.name.StartsWith(animation, System.StringComparison.Ordinal);

        return playing;
    }


    static public AnimationClip GetClip(SetAnimSpeed animationCrtl, Animation controller, string name)
    {
        // Without a SetAnimSpeed the name is resolved directly on the Animation component.
        if (animationCrtl == null)
            return controller.GetClip(name);

        return animationCrtl.GetClip(controller, name);
    }


    /// <summary>
    /// While something is playing, the clip is cross-faded in with QueueMode.PlayNow, replacing the
    /// current clip over blendTime; otherwise it starts immediately. Returns null when there is no
    /// Animation, the clip does not resolve or Play fails. The speed applies only to the returned
    /// state.
    /// </summary>
    static public AnimationState PlayAnimation(SetAnimSpeed animationCtrl, Animation animation, string name, float animationSpeed, float blendTime)
    {
        if (animation == null)
            return null;

        if (GetClip(animationCtrl, animation, name) == null)
            return null;

        AnimationState state = null;

        if (animation.isPlaying)
            state = animation.CrossFadeQueued(name, blendTime, QueueMode.PlayNow);
        else
        {
            if (animation.Play(name) == true)
                state = animation[name];
        }

        if (state != null)
            state.speed = animationSpeed;

        return state;
    }


    static public AnimationState PlayAnimation(IActor actor, string name, float animationSpeed = 1f, float blendTime = 0.15f)
    {
        if (actor == null)
            return null;

        return PlayAnimation(actor.animationCtrl, actor.animation, name, animationSpeed, blendTime);
    }


    public bool PlayAction(int actionCode, int atkCode = 0, bool forceFsm = false)
    {
        // While the Unit's ability container holds key 211, wait, walk and dash requests are
        // refused.
        if (actionCode == Parameter.wait || actionCode == Parameter.walk || actionCode == Parameter.dash)
        {
            if (parent.abilityContainer.ContainsKey(211))
            {
                return false;
            }
        }

        if (curFSM != null)
        {
            // A dying actor stays in DieState unless forceFsm is set.
            if (forceFsm == false && curFSM is DieState) return false;
            // Repeating the current action is ignored, except for skill, hit and jump, which
            // restart so a new skill or hit plays again.
            if (curFSM.action == actionCode && FSMList[actionCode] is SkillState == false && 
                FSMList[actionCode] is HitState == false && FSMList[actionCode] is JumpState == false)
                return false;

            {
                // The old state exits before the new one enters and is remembered as prevFSM.
                curFSM.OnExit();
                prevFSM = curFSM;
            }
        }

        // This redirect happens after the repeat check, so a walk request while already dashing
        // still exits and re-enters dash.
        if (actionCode == Parameter.walk && parent.abilityContainer.ContainsKey(107))
            actionCode = Parameter.dash;

        // An action code that is not in the table throws from the dictionary indexer.
        curFSM = FSMList[actionCode];
        curFSM.OnEnter(atkCode);

        return true;
    }

    public bool PlayAction(int actionCode, int atkCode, IFSMParameter param)
    {
        // Does not pass forceFsm, so this overload cannot leave DieState.
        bool ret = PlayAction(actionCode, atkCode);

        if (ret == true && curFSM != null)
        {
            // The parameter is applied after OnEnter, and only when the switch succeeded.
            curFSM.SetParameter(param);
        }
        else
        {
            ret = false;
        }

        return ret;
    }

    public bool SetActionSpeed(int actionCode, float speedScale)
    {
        // Returns false for codes that have no registered state.
        if (FSMList.ContainsKey(actionCode) == false)
            return false;

        FSMList[actionCode].aniSpeedScale = speedScale;

        return true;
    }

    public void SetAttackSpeed(float meleeAtkSpeed = 0, float rangeAtkSpeed = 0)
    {
        // A value of zero or below leaves that scale unchanged, so each kind can be updated on its
        // own.
        if (meleeAtkSpeed > 0)
            (FSMList[Parameter.attack] as AttackState).meleeAniSpeedScale = meleeAtkSpeed;

        if (rangeAtkSpeed > 0)
            (FSMList[Parameter.attack] as AttackState).rangeAniSpeedScale = rangeAtkSpeed;

        // While attacking, the running clip's speed is recalculated at once instead of waiting for
        // the next attack.
        if (curFSM is AttackState)
        {
            currentAnimationState.speed = (curFSM as AttackState).CalcAniSpeed((curFSM as AttackState).SkillProperty);
        }
    }

    public void PlayHitCamera(int skillId)
    {
        // The skill id, as a decimal string, is used as the CameraMoveData id.
        SendCameraMoveSignal(skillId.ToString());
    }

    public void MoveNextPosition()
    {
        if (parent == null)
            return;

        parent.MoveNextPosition();
    }


    public Transform GetNode(string node, Transform defaultTrans = null)
    {
        // Returns defaultTrans for an empty name or for a node that is not found.
        if (string.IsNullOrEmpty(node))
            return defaultTrans;

        if (cachedNodeDict.ContainsKey(node) == false)
            cachedNodeDict.Add(node, transform.GetFollowTransform(node));

        if (cachedNodeDict[node] != null)
            return cachedNodeDict[node];

        return defaultTrans;
    }


    public void CreateEventTable(IEventData[] datas, System.Type type)
    {
        // Null clears the table for that type.
        if (datas == null)
        {
            if (eventDataList.ContainsKey(type))
                eventDataList.Remove(type);

            return;
        }

        // Appends to any existing table, so loading the same data twice puts duplicate entries
        // under each id.
        if (eventDataList.ContainsKey(type) == false)
            eventDataList.Add(type, new Dictionary<string, List<IEventData>>());

        Dictionary<string, List<IEventData>> dict = eventDataList[type];

        for (int i = 0; i < datas.Length; ++i)
        {
            if (dict.ContainsKey(datas[i].id) == false)
                dict.Add(datas[i].id, new List<IEventData>());

            dict[datas[i].id].Add(datas[i]);
        }
    }


    /// <summary>
    /// Returns null when the type or id is absent; otherwise it returns the stored list itself, not
    /// a copy.
    /// </summary>
    public List<IEventData> GetEventData<T>(string name) where T : EventData
    {
        if (eventDataList.ContainsKey(typeof(T)) == false)
            return null;

        var dict = eventDataList[typeof(T)];

        if (dict.ContainsKey(name) == false)
            return null;

        return dict[name];
    }


    public void ClearEventTable()
    {
        eventDataList.Clear();
    }


    public bool DoSignal(RuntimeSignalData signal)
    {
        // Death is sampled before dispatch. The method returns false only when this signal's
        // handling took the Unit from alive to dead; a Unit that was already dead still returns
        // true.
        bool death_flag = (parent != null && parent.IsDeath == true);

        switch (signal.type)
        {
            case eSignalType.Skill:
                SendSkillSignal(signal.param);
                break;
            case eSignalType.EffectPlay:
                SendEffectSignal(signal.param, eEffectSignalType.Play);
                break;
            case eSignalType.EffectStop:
                SendEffectSignal(signal.param, eEffectSignalType.Stop);
                break;
            case eSignalType.EffectStopEmitAndDestroy:
                SendEffectSignal(signal.param, eEffectSignalType.StopEmitAndDestroy);
                break;
            case eSignalType.Sound:
                // Sound is suppressed only during the entry state when the Unit asks for a muted
                // entry.
                if (curFSM is EntryState == false || parent.muteEntrySound == false)
                    SendSoundSignal(signal.param);
                break;
            case eSignalType.Projectile:
                SendProjectileSignal(signal.param);
                break;
            case eSignalType.Material:
                SendMaterialSignal(signal.param);
                break;
            case eSignalType.CameraMove:
                SendCameraMoveSignal(signal.param);
                break;
            case eSignalType.Death:
                SendDeathSignal();
                break;
            default:
                Debug.LogWarning("Not Implemented Signal [ " + signal.type + " ]");
                break;
        }

        if (!death_flag && (parent != null && parent.IsDeath == true)) {
            return false;
        }

        return true;
    }


    void SendCameraMoveSignal(string param)
    {
        // Camera moves are skipped while the preview screen is current.
        if (string.IsNullOrEmpty(param) == true || MainSystem.ui.current is UnitPreviewGame == true)
            return;

        List<IEventData> dataList = GetEventData<CameraMoveData>(param);
        if (dataList != null)
        {
            for (int i = 0; i < dataList.Count; ++i)
                MainSystem.ui.Get<SingleModeGame>().followCamera.OnSignal(dataList[i] as CameraMoveData, this);
        }
    }

    void SendDeathSignal()
    {
        if (parent != null)
            parent.OnDeath();
    }

    void SendMaterialSignal(string param)
    {
        if (string.IsNullOrEmpty(param))
            return;

        List<IEventData> dataList = GetEventData<MaterialData>(param);
        if (dataList != null)
        {
            for (int i = 0; i < dataList.Count; ++i)
                materialCtrl.OnSignal(dataList[i] as MaterialData, this);
        }
    }

    void SendProjectileSignal(string param)
    {
        // Signals on an inactive object, or with an empty id, spawn nothing.
        if (gameObject.activeSelf == false || string.IsNullOrEmpty(param))
            return;

        List<IEventData> dataList = GetEventData<ProjectileData>(param);
        if (dataList == null) return;

        // Projectile data is read from the current skill state, so a signal arriving in any other
        // state only logs a warning.
        SkillState skillState = curFSM as SkillState;
        if (skillState == null)
        {
            Debug.LogWarning("state is not skill state!!!");
            return;
        }

        for (int i = 0, count = dataList.Count; i < count; ++i)
        {
            ProjectileData projectileData = dataList[i] as ProjectileData;
            Transform projectileTransform = GetNode(projectileData.startNode, this.transform);

            int skillId = skillState.SkillID;
            int skillInstanceId = skillState.InstanceID;

            int targetId = skillState.MainTargetID;

            Vector3 targetPos_ = skillState.MainTargetPosition;
            int angleFromTarget = skillState.AngleFromTarget;

            SkillProperty skillProperty = skillState.SkillProperty;

            // Falls back to the Unit's own property pack when the state carries no skill property.
            if (skillProperty == null)
                skillProperty = parent.property.propertyPack.skillProperty[skillId];

            // Entries for other skills under the same id are skipped.
            if (skillId != projectileData.skillId) continue;
            // When culling is on and neither caster nor targets are on screen, no projectile is
            // spawned and the hit resolves at once.
            if (projectileData.useCulling && !IsCullingCamera(targetId, parent.attackContainer[skillInstanceId]))
            {
                parent.OnHitImmediate(skillInstanceId, 0);
                continue;
            }

            if (skillProperty != null)
            {
                // The last two decimal digits of the trigger id select the projectile type; for
                // example, 9012 % 100 gives 12.
                switch ((ProjectileType)(skillProperty.SKILLTRIGGER_ID % 100))
                {
                    case ProjectileType.MultiTarget:
                        if (parent.multiTargetContainer.ContainsKey(skillInstanceId) == false) continue;

                        BetterList<int> targetTIDList = parent.multiTargetContainer[skillInstanceId];
                        if (targetTIDList == null) continue;

                        // One projectile per listed target; the list is left intact, and units
                        // that can no longer be found are skipped.
                        for (int ii = 0, endii = targetTIDList.size; ii < endii; ++ii)
                        {
                            Unit unit = UnitManager.GetUnit(targetTIDList[ii]);
                            if (unit == null) continue;

                            CreateProjectile(i, projectileData, projectileTransform, skillInstanceId, unit.EntityID, unit.position, angleFromTarget);
                        }
                        break;
                    case ProjectileType.SequentialMultiTarget:
                        if (parent.multiTargetContainer.ContainsKey(skillInstanceId) == false) continue;

                        // Each signal fires at only the first queued target and removes it, so
                        // repeated signals walk through the list one by one.
                        if (parent.multiTargetContainer[skillInstanceId].size > 0)
                        {
                            Unit target = UnitManager.GetUnit(parent.multiTargetContainer[skillInstanceId][0]);
                            parent.multiTargetContainer[skillInstanceId].RemoveAt(0);
                            if (target == null) continue;

                            // 해당 스킬 테이블에 타겟응시,발사시 응시효과 없음이 있으면,
                            // 캐릭터는 응시 하지 않는다.
                            if ((int)skillProperty.LOOK_TARGET != 0 && (int)skillProperty.EVENT_MOVE != 2)
                            {
                                // Y is zeroed so the turn stays horizontal; the vector is the
                                // shared static scratch value.
                                lookAtPosition.x = target.transform.position.x;
                                lookAtPosition.y = 0;
                                lookAtPosition.z = target.transform.position.z;
                                parent.LookAt(lookAtPosition);
                            }

                            CreateProjectile(i, projectileData, projectileTransform, skillInstanceId, target.EntityID, target.position, angleFromTarget);
                        }

                        // The entry is dropped once empty, so later signals for that instance hit
                        // the ContainsKey check and skip.
                        if (parent.multiTargetContainer[skillInstanceId].size <= 0)
                            parent.multiTargetContainer.Remove(skillInstanceId);
                        break;
                    default:
                        CreateProjectile(i, projectileData, projectileTransform, skillInstanceId, targetId, targetPos_, angleFromTarget);
                        break;
                }
            }
            else
            {
                // With no skill property at all, the hit resolves immediately without a
                // projectile.
                parent.OnHitImmediate(skillInstanceId, 0);
            }
        }
    }


    /// <summary>
    /// Converts to viewport coordinates, where 0 to 1 on both axes is on screen; points exactly on
    /// the edge count as inside.
    /// </summary>
    bool IsIntoScreen(Vector3 pos)
	{
        Vector3 vPos = FollowCamera.Active.WorldToViewPort(pos);

        return (
                (vPos.x <= 1.0f)
                &&
                (vPos.x >= 0.0f)
                &&
                (vPos.y <= 1.0f)
                &&
                (vPos.y >= 0.0f)
                );
	}


    /// <summary>
    /// Returns true when the caster, the main target or any listed target is both alive and on
    /// screen. The caller treats false as "off screen" and skips the projectile.
    /// </summary>
    bool IsCullingCamera(int targetId, BetterList<int> targetList)
	{
        if (IsIntoScreen(parent.position))
            return true ;
        
        Unit target = UnitManager.GetUnit(targetId);
        if (target != null && !target.isDead && IsIntoScreen(target.position))
            return true ;

        if(targetList != null)
		{
			for(int i = 0, iend = targetList.size ; i < iend ; ++i)
			{
				target = UnitManager.GetUnit(targetList[i]);
				if(target != null && !target.isDead && IsIntoScreen(target.position))
					return true ;
			}
		}

		return false;
	}


    public void ChainProjectile(ProjectileData projectileData, Transform projectileTransform, int skillInstanceID, int targetID, Transform chainBefore)
    {
        Unit target = UnitManager.GetUnit(targetID);
        // A missing target gives a NaN position; since the call is chained, CreateProjectile
        // ignores that position anyway.
        var position = target != null ? target.position : new Vector3(float.NaN, float.NaN, float.NaN);
        CreateProjectile(0, projectileData, projectileTransform, skillInstanceID, targetID, position, 0, true, chainBefore);
    }


    void CreateProjectile(int projectileIndex, ProjectileData projectileData, Transform projectileTransform, int skillInstanceID, int targetID, Vector3 targetPos_, int angleFromTarget, bool isChained = false, Transform chainBefore = null)
    {
        // Every projectile uses the same base prefab, taken from the pool; its look comes from the
        // hit-effect skins attached below.
        GameObject projectileObj = ResourceManager.Load("projectile_base.prefab", false);

        // Uses the Unit's own skill property when it has one, otherwise the global lookup by the
        // data's skill id.
        var skillProperty = parent.property.propertyPack.skillProperty.ContainsKey(projectileData.skillId) ? parent.property.propertyPack.skillProperty[projectileData.skillId] : GameBridge.GetSkillProperty(projectileData.skillId);

        Unit target = UnitManager.GetUnit(targetID);

        bool isError = false;
        GameObject newProjectileObj = null;

        if (projectileObj == null)
        {
            isError = true;
        }
        else
        {
            newProjectileObj = GameObjectPool.New(projectileObj);
            if (newProjectileObj == null)
                isError = true;
        }

        // When spawning fails, the hit is applied immediately so the skill instance still
        // resolves.
        if (isError == true)
        {
            parent.OnHitImmediate(skillInstanceID, 0);

            Debug.LogWarning("Not found projectile file [ " + name + " ]");
            return;
        }

        Transform startNode = projectileTransform;

        if (!isChained)
        {
            // Each axis gets jitter in ±startNodeRandom. For example, a value of (0.2,0,0) gives x
            // in [-0.2,0.2]. The offset is rotated by the actor's facing, so it is relative to the
            // actor.
            Vector3 startNodeRandom = new Vector3(Random.Range(-projectileData.startNodeRandom.x, projectileData.startNodeRandom.x), Random.Range(-projectileData.startNodeRandom.y, projectileData.startNodeRandom.y), Random.Range(-projectileData.startNodeRandom.z, projectileData.startNodeRandom.z));
            Vector3 startNodeOffset = projectileData.startNodeOffset + startNodeRandom;
            newProjectileObj.transform.position = startNode.position + transform.rotation * startNodeOffset;
        }
        else
        {
            // Chained projectiles start exactly at the given node, with no offset.
            newProjectileObj.transform.position = startNode.position;
        }

        newProjectileObj.transform.rotation = transform.rotation;


        GameObject hitEffect = GameObjectPool.New(projectileData.projectileSkinPath.hitEffect, null, false);
        if (hitEffect != null)
        {
            hitEffect.SetParent(newProjectileObj);

            FX fx = hitEffect.GetComponent<FX>();
            if (fx != null)
            {
                // The FX travels from the start node to the target's hit node, falling back to the
                // projectile itself when there is no target.
                GameObject destGO = target ? target.GetNode(projectileData.targetNode, target.transform).gameObject : newProjectileObj;
                fx.SetSourceAndDestination(projectileTransform.gameObject, destGO != null ? destGO : newProjectileObj);
            }
        }

        GameObject hitEffect2 = GameObjectPool.New(projectileData.projectileSkin2Path.hitEffect, null, false);
        if (hitEffect2 != null)
        {
            hitEffect2.SetParent(newProjectileObj);

            FX fx = hitEffect2.GetComponent<FX>();
            if (fx != null)
            {
                GameObject destGO = target ? target.GetNode(projectileData.targetNode, target.transform).gameObject : newProjectileObj;
                fx.SetSourceAndDestination(projectileTransform.gameObject, destGO != null ? destGO : newProjectileObj);
            }
        }

        Projectile projectile = newProjectileObj.GetComponent<Projectile>();

        BetterList<int> damageInstances = null;
        if (parent.attackContainer.ContainsKey(skillInstanceID))
            damageInstances = parent.attackContainer[skillInstanceID];

        // Init runs before the chain and target calls below, which configure the initialised
        // projectile.
        projectile.Init(parent.EntityID, projectileData, skillInstanceID, damageInstances, parent.EntityID);

        bool ignoreHit = false;

        // Integer division gives the thousands digit, so 9012 / 1000 = 9. Chain-type projectiles
        // set ignoreHit, which later aims them at the target's chain dummy node.
        if ((int)(skillProperty.SKILLTRIGGER_ID / 1000) == 9)
        {
            if (skillProperty.IsType(ProjectileType.ChainLightning)
                || skillProperty.IsType(ProjectileType.Cushion1)
                || skillProperty.IsType(ProjectileType.Cushion2))
            {
                ignoreHit = true;
                projectile.SetChainParam(new ProjectileChainParam(ProjectileChainType.CHAIN, parent.EntityID, skillInstanceID, targetID, isChained ? chainBefore : null));
            }
        }

        if ((int)(skillProperty.SKILLTRIGGER_ID / 1000) == 2)
        {
            if ((int)skillProperty.ATK_TYPE == 2)
            {
                if (target != null)
                {
                    // Reflect chaining is attached whenever a target exists, but the hit is
                    // ignored only when that target reflects this instance.
                    if (target.HasReflect(skillInstanceID) == true) ignoreHit = true;
                    projectile.SetChainParam(new ReflectChainParam(ProjectileChainType.REFLECT, target.EntityID, skillInstanceID, target.EntityID, isChained ? chainBefore : null));
                }
            }
        }


        bool setMoving = false;

        Vector3? targetPosition = null;

        // A bare ground position is used only with no target unit, a non-NaN position and an
        // unchained projectile.
        if (target == null && Vector3Extension.IsNaN(targetPos_) == false && isChained == false)
        {
            targetPosition = targetPos_;
        }

        if (target != null || targetPosition != null)
        {
            startNode = null;
            if (target != null)
            {
                Transform hitNode = target.GetNode(projectileData.targetNode, target.transform);
                Transform projectileTargetDummyNode = target.GetNode(Projectile.CHAIN_DUMMY_NODE, hitNode);
                // Ignore-hit projectiles aim at the chain dummy node, which falls back to the hit
                // node when the target lacks one.
                startNode = ignoreHit ? projectileTargetDummyNode : hitNode;
            }
            // The target offset gets per-axis jitter like the start offset, but it is rotated by
            // the target's facing.
            Vector3 targetNodeRandom = new Vector3(Random.Range(-projectileData.targetNodeRandom.x, projectileData.targetNodeRandom.x), Random.Range(-projectileData.targetNodeRandom.y, projectileData.targetNodeRandom.y), Random.Range(-projectileData.targetNodeRandom.z, projectileData.targetNodeRandom.z));
            Vector3 targetNodeOffset = projectileData.targetNodeOffset + targetNodeRandom;

            switch ((ProjectileType)(skillProperty.SKILLTRIGGER_ID % 100))
            {
                case ProjectileType.Arrival:
                    if (target != null)
                    {
                        var dest = startNode != null ? startNode.position : target.position;

                        Vector3 targetPos = dest + target.transform.rotation * targetNodeOffset;
                        if (isChained)
                        {
                            Transform projectileTransform_ = projectile.transform;
                            // Chained projectiles are moved one unit toward the destination before
                            // flying.
                            projectileTransform_.position += (targetPos - projectile.transform.position).normalized;
                        }

                        projectile.SetTarget(parent.EntityID, ref targetPos);
                    }
                    else // target is null
                    {
                        // The ground target's height is taken from the caster's target node, so
                        // the projectile travels level.
                        Transform startNode_ = parent.GetNode(projectileData.targetNode, parent.transform);

                        Vector3 targetPos = targetPosition.Value;
                        targetPos.y = startNode_.position.y;
                        projectile.SetTarget(parent.EntityID, ref targetPos);
                    }
                    setMoving = true;
                    break;
                case ProjectileType.Pierce:
                    if (target != null)
                    {
                        var dest = startNode != null ? startNode.position : target.position;

                        // The flat direction to the target is rotated by -angleFromTarget degrees
                        // around up and extended by LENGTH from the projectile's start. For
                        // example, angleFromTarget 30 fans the shot 30 degrees off the direct
                        // line.
                        var angle = Vector3Extension.NormalizeWithoutY(dest - this.position);
                        angle = Quaternion.AngleAxis(-angleFromTarget, Vector3.up) * angle;
                        Vector3 targetPos = projectile.transform.position + angle * skillProperty.LENGTH + target.transform.rotation * targetNodeOffset;
                        if (isChained)
                        {
                            Transform projectileTransform_ = projectile.transform;
                            projectileTransform_.position += (targetPos - projectile.transform.position).normalized;
                        }

                        projectile.SetTarget(parent.EntityID, ref targetPos);
                    }
                    else // target is null
                    {
                        Vector3 targetPos = projectile.transform.position + Vector3Extension.NormalizeWithoutY(targetPosition.Value - this.position) * skillProperty.LENGTH;
                        projectile.SetTarget(parent.EntityID, ref targetPos);
                    }
                    setMoving = true;
                    break;
                default:
                    if (target != null)
                    {
                        // Only here is the target entity passed in, with the offset in the
                        // target's space, rather than a fixed point.
                        Vector3 targetNodePos = target.transform.rotation * targetNodeOffset;
                        projectile.SetTarget(parent.EntityID, target.EntityID, ref targetNodePos);
                        setMoving = true;
                    }
                    else
                    {
                        Vector3 targetPos = targetPosition.Value;
                        Transform startNode_ = parent.GetNode(projectileData.targetNode, parent.transform);
                        targetPos.y = startNode_.position.y;
                        projectile.SetTarget(parent.EntityID, ref targetPos);
                        setMoving = true;
                    }
                    break;
            }
        }
        else
        {
            // Without a target, an unchained projectile only logs a warning and falls through to
            // SetArrival below.
            if (isChained == false)
                Debug.LogWarning("Not found target [ " + name + " : " + skillInstanceID + " ]");
            else if ((int)(skillProperty.SKILLTRIGGER_ID / 1000) != 9
                || ((int)(skillProperty.SKILLTRIGGER_ID % 100) != (int)ProjectileType.Cushion1 &&
                (int)(skillProperty.SKILLTRIGGER_ID % 100) != (int)ProjectileType.Cushion2 &&
                (int)(skillProperty.SKILLTRIGGER_ID % 100) != (int)ProjectileType.ChainLightning))
            {
                // The integer Random.Range excludes its maximum, so the turn is 5 to 44 degrees to
                // either side and the distance is 3, 4 or 5 units ahead.
                Quaternion rotateState = Quaternion.AngleAxis(Random.Range(5, 45) * (Random.Range(0, 2) != 0 ? -1f : 1f), transform.up);
                float distance = Random.Range(3, 6);
                Vector3 dest = transform.position + rotateState * transform.forward * distance;

                Transform projectileTransform_ = projectile.transform;
                projectileTransform_.position += (dest - projectile.transform.position).normalized * 1.0f; // 몸에서 살짝 이격한다.
                projectile.SetTarget(parent.EntityID, ref dest);

                setMoving = true;

                // The scattered projectile is forced to show its hit effect even though it has no
                // target.
                projectile.playHitEffectForce = true;
            }
        }

        // A projectile with no destination is told it has arrived at once, so it does not stay in
        // flight.
        if (setMoving == false)
        {
            Debug.LogWarning("Failed to set targeting [ " + name + " ] / [ " + projectileData.name + " ] / [ " + (int)skillProperty.SKILLTRIGGER_ID + " ]");
            projectile.SetArrival();
        }
    }


    void SendEffectSignal(string param, eEffectSignalType signalType)
    {
        if (string.IsNullOrEmpty(param))
            return;

        switch (signalType)
        {
            case eEffectSignalType.Play:
                {
                    List<IEventData> dataList = GetEventData<EffectData>(param);
                    if (dataList != null)
                    {
                        for (int i = 0; i < dataList.Count; ++i)
                        {
                            EffectData eData = dataList[i] as EffectData;
                            // Effects are mirrored when the data asks for it and the Unit is not
                            // on the local team.
                            effectCtrl.OnSignal(eData, true, eData.useInverseFromEnemy && !UnitManager.IsSameTeam(parent));
                        }
                    }
                }
                break;
            case eEffectSignalType.Stop:
                // Stop signals pass the id straight to the effect controller with no event-table
                // lookup.
                effectCtrl.OnStopSignal(param);
                break;
            case eEffectSignalType.StopEmitAndDestroy:
                effectCtrl.OnStopEmitAndDestroy(param);
                break;
        }
    }


    void SendSkillSignal(string param)
    {
        if (gameObject.activeSelf == false || string.IsNullOrEmpty(param))
            return;

        List<IEventData> dataList = GetEventData<SkillData>(param);
        if (dataList != null)
        {
            // Each SkillData under the id is applied as a hit by the Unit.
            for (int i = 0; i < dataList.Count; ++i)
                parent.OnHit(dataList[i] as SkillData);
        }
    }

    void SendSoundSignal(string param)
    {
        if (string.IsNullOrEmpty(param))
            return;

        List<IEventData> dataList = GetEventData<SoundData>(param);
        if (dataList == null)
            return;

        for (int i = 0; i < dataList.Count; ++i)
        {
            // Sound data is still looked up when there is no sound controller, but nothing plays.
            if (soundCtrl != null)
                soundCtrl.OnSignal(dataList[i] as SoundData);
        }
    }

    public void SetIsRealPlayerActor()
    {
        if (soundCtrl != null)
            soundCtrl.SetIsRealPlayerActor(true);
    }

    public void CachingFx()
    {
        // Only components on this object are searched, not its children.
        EffectController ef = GetComponent<EffectController>();
        if (ef)
        {
            ef.CachingFx();
        }

        SkillStateManager sk = GetComponent<SkillStateManager>();
        if (sk)
        {
            sk.CachingFx();
        }

        ProjectileStateManager pr = GetComponent<ProjectileStateManager>();
        if (pr)
        {
            pr.CachingFx();
        }
    }

    public void OnSetHudJumpingMode()
    {
        // The HUD's original follow target and height are saved into the Unit by ref, so
        // OnUnsetHudJumpingMode can restore them; the two calls are meant to be paired.
        JumpState.SetHudJumpingMode(parent.HUD.uiFollowTarget, parent, ref parent.hudOrgTarget, ref parent.hudOrgHeight);
        JumpState.SetHudJumpingMode(parent.HUD_Ability.uiFollowTarget, parent, ref parent.hudOrgAbilTarget, ref parent.hudOrgAbilHeight);
    }

    public void OnUnsetHudJumpingMode()
    {
        JumpState.UnsetHudJumpingMode(parent.HUD.uiFollowTarget, parent.hudOrgTarget, parent.hudOrgHeight);
        JumpState.UnsetHudJumpingMode(parent.HUD_Ability.uiFollowTarget, parent.hudOrgAbilTarget, parent.hudOrgAbilHeight);
    }

    public void OnHideShadow()
    {
        // Shadow casting is toggled on the Unit's skinned mesh renderer, and only if it has one.
        if (parent.skinnedMeshRenderer != null)
            parent.skinnedMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }
    public void OnShowShadow()
    {
        if (parent.skinnedMeshRenderer != null)
            parent.skinnedMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
    }
    public void OnDamageEffect()
    {
        // Damage effects are skipped when there is no material controller.
        if (materialCtrl == null)
            return;

        materialCtrl.OnDamageEffect();
    }
    public void ResetDamageEffect()
    {
        if (materialCtrl == null)
            return;

        materialCtrl.ResetDamageEffect();
    }
}
