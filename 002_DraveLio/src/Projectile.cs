/*
 * Moves a pooled projectile from its caster toward a target unit or a point, damages listed target
 * units on contact, and spawns launch, explosion, block and destroy effects. Init and
 * SetChainParam configure an instance, SetTarget fixes its start, aim point and speed, and Update
 * then drives a phase machine: OnEnable sets Start, the first frame enters Move, OnUpdateMove
 * advances it each frame and calls SetArrival, and Arrival or Reflect lead to Done, which flushes
 * pending hits and returns the object to the pool. Static tables, shared by all instances, track
 * launched projectiles per skill instance and queues of blocker units that can stop a projectile
 * mid-flight. alreadyHitedUnits keeps a unit from being damaged twice in one flight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    /// <summary>
    /// A SKILL_PARAM2 value equal to this means a pierce projectile has no hit limit.
    /// </summary>
    public const int NoLimitPierceCount = 0;
    /// <summary>
    /// Set by SetChainParam after Init; when it is non-null and valid, the projectile belongs to a
    /// reflect or chain sequence and aims at chainParam.targetEntityID.
    /// </summary>
    private ProjectileChainParam chainParam;
    private ProjectileData data;
    private SkillProperty skill;

    private Vector3                           startPosition;
    /// <summary>
    /// Point on the straight or lerped path before the X/Y curve offsets are added; keeping it
    /// uncurved stops the offsets from adding up frame after frame.
    /// </summary>
    private Vector3                           currentPosition;
    private Vector3                           targetPosition;
    /// <summary>
    /// Extra aim offset used only for trigger 2101 against units with a positive
    /// avoidProjectileOffset; zero otherwise.
    /// </summary>
    private Vector3                           decoyOffsetPosition;
    /// <summary>
    /// Transform position at the start of the latest move step; the hit sweeps run from here to the
    /// current position.
    /// </summary>
    private Vector3                           prevPosition;
    private Transform                         mTrans;
    private float                             elapsedTime = 0.0f;
    /// <summary>
    /// Team layer mask with the master's own layer bit removed, computed in SetTarget.
    /// </summary>
    private int                               filter;
    /// <summary>
    /// Tracking node on the target unit, resolved once by CalcTargetPosition and cleared in
    /// OnDisable.
    /// </summary>
    private Transform                         targetTransform;
    private Vector3                           targetOffsetPos;
    private int                               skillInstanceId;
    private BetterList<int>                   _targetList;
    /// <summary>
    /// Once true, both hit routines return 0 at once; it is set when a non-pierce projectile loses
    /// its single target and has no target list.
    /// </summary>
    private bool                              isSkipHitProcess;
    private ePhaseType phase = ePhaseType.Awake;
    private bool isBlocked = false;
    /// <summary>
    /// Credited as the attacker in OnDamage and, for unchained projectiles, the unit that plays the
    /// projectile effect.
    /// </summary>
    private int ownerId = -1;
    private int targetId = -1;
    /// <summary>
    /// Entity ids already damaged, or found missing, during this flight; cleared in OnDisable so
    /// pooled reuse starts empty.
    /// </summary>
    private List<int> alreadyHitedUnits = new List<int>();
    /// <summary>
    /// Number of distinct targets removed by RemoveHitTargetFromTargetList, compared against the
    /// pierce limit.
    /// </summary>
    private int hitTargetCount;

    /// <summary>
    /// Unit whose attackContainer supplies the target list and whose completedSkillList receives
    /// the skill instance when the flight ends.
    /// </summary>
    public int masterEntityId { get; private set; }

    public int skillId => data.skillId;
    /// <summary>
    /// 초당 이동 속도
    /// </summary>
    public float speed
    {
        get;
        private set;
    }

    public static string CHAIN_DUMMY_NODE => "Weapon_Dummy";
    /// <summary>
    /// True only with a chain parameter that reports itself valid; most targeting and phase choices
    /// branch on this.
    /// </summary>
    public        bool   isChained => (chainParam != null && chainParam.IsValid());
    public        bool   playHitEffectForce { get; set; }
    /// <summary>
    /// Hides Component.transform with a cached copy so the frequent per-frame accesses reuse one
    /// reference.
    /// </summary>
    public new Transform transform
    {
        get
        {
            if (mTrans == null)
                mTrans = base.transform;
            return mTrans;
        }
    }

    /// <summary>
    /// Lazy fallback when Init got a null attack list: looks up the master unit's attackContainer
    /// entry for this skill instance; it stays null if the unit or entry is absent, which callers
    /// treat as no target list.
    /// </summary>
    private BetterList<int> targetList
    {
        get
        {
            if (_targetList == null)
            {
                Unit unit = UnitManager.GetUnit(masterEntityId);
                if (unit != null && unit.attackContainer.ContainsKey(skillInstanceId))
                {
                    _targetList = unit.attackContainer[skillInstanceId];
                }
            }
            return _targetList;
        }
    }

    // Projectile 생성 관리용
    static ListMap<int, int> createdCountTable = new ListMap<int, int>(); // <skillInstanceId, count>
    /// <summary>
    /// Instances registered by Init and not yet removed in the Done phase; KillAllCreatedInstance
    /// walks this list.
    /// </summary>
    static BetterList<Projectile> createdInstanceTable = new BetterList<Projectile>();

    /// <summary>
    /// Called from every Init. The per-instance count is only ever increased, so GetCreatedCount
    /// reports how many projectiles a skill instance has launched since the last ClearCreateTable,
    /// not how many are still alive.
    /// </summary>
    static void RegisterCreate(int skillInstanceID, Projectile projectile)
    {
        if (!createdCountTable.ContainsKey(skillInstanceID))
            createdCountTable.Add(skillInstanceID, 0);
        createdCountTable[skillInstanceID]++;
        createdInstanceTable.Add(projectile);
    }

    /// <summary>
    /// Removes only the instance entry; the launch count in createdCountTable stays as it was.
    /// </summary>
    static void UnRegisterCreate(int skillInstanceID, Projectile projectile)
    {
        createdInstanceTable.Remove(projectile);
    }

    public static void ClearCreateTable()
    {
        createdCountTable.Clear();
        createdInstanceTable.Clear();
    }

    /// <summary>
    /// Returns 0 for skill instance ids never registered or cleared.
    /// </summary>
    public static int GetCreatedCount(int skillInstanceID)
    {
        if (!createdCountTable.ContainsKey(skillInstanceID))
            return 0;
        return createdCountTable[skillInstanceID];
    }

    /// <summary>
    /// Forces each tracked projectile to finish: flushes pending damage through OnHitImpl(null),
    /// marks its skill instance complete on the master unit without adding duplicates, and returns
    /// its object to the pool. The list is cleared once after the loop instead of per item, because
    /// the loop is iterating it.
    /// </summary>
    public static void KillAllCreatedInstance()
    {
        foreach (Projectile instance in createdInstanceTable)
        {
            instance.OnHitImpl(null);
            Unit inst = UnitManager.GetUnit(instance.masterEntityId);
            if (inst != null && !inst.completedSkillList.Contains(instance.skillInstanceId))
                inst.completedSkillList.Add(instance.skillInstanceId);
            GameObjectPool.Delete(instance.gameObject);
        }
        createdInstanceTable.Clear();
    }

    //카드 무브 방해체 데이터
    private static readonly MultiMap<int, int> blockData = new MultiMap<int, int>();

    /// <summary>
    /// Blocker data maps a skill instance id to a queue of blocker entity ids; OnUpdateMove only
    /// tests the front entry and removes it when it stops a projectile.
    /// </summary>
    public static void ClearBlockData()
    {
        blockData.Clear();
    }

    public static void InsertBlockData(int skillInstanceID, int blockEntityID)
    {
        // Inserting the same pair twice queues that blocker twice for the skill instance.
        blockData.Add(skillInstanceID, blockEntityID);
    }

    /// <summary>
    /// Drops only the front blocker, in the same order OnUpdateMove consumes them; unknown ids and
    /// empty queues are ignored.
    /// </summary>
    public static void RemoveBlockData(int skillInstanceID)
    {
        if (blockData.ContainsKey(skillInstanceID))
        {
            var bt = blockData[skillInstanceID];
            if (bt.size > 0)
                bt.RemoveAt(0);
        }
    }

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Projectile");
    }
    
    /// <summary>
    /// Must run before SetTarget, because SetTarget and the move code read data and skill. A skill
    /// property in the master unit's property pack overrides the global one from GameBridge.
    /// attackList may be null, in which case targetList falls back to the master's attackContainer.
    /// The per-flight flags reused from the pool are reset and the instance is registered.
    /// </summary>
    public void Init(int masterID, ProjectileData data, int skillInstanceId, BetterList<int> attackList, int ownerId)
    {
        this.hitTargetCount = 0;
        this.masterEntityId = masterID;
        this.data           = data;
        skill               = GameBridge.GetSkillProperty(this.data.skillId);

        Unit masterUnit     = UnitManager.GetUnit(masterEntityId);
        if (masterUnit != null && masterUnit.property.propertyPack.skillProperty.ContainsKey(data.skillId))
            skill           = masterUnit.property.propertyPack.skillProperty[data.skillId];

        this.skillInstanceId = skillInstanceId;
        _targetList          = attackList;
        this.ownerId         = ownerId;
        isSkipHitProcess     = false;
        chainParam           = null;
        isBlocked            = false;
        playHitEffectForce   = false;
        RegisterCreate(skillInstanceId, this);
    }

    /// <summary>
    /// Call after Init, since CacheTargetTransform receives the projectile data set there.
    /// </summary>
    public void SetChainParam(ProjectileChainParam param)
    {
        chainParam = param;
        if (chainParam != null)
            chainParam.CacheTargetTransform(data);
    }

    /// <summary>
    /// For a valid target id the aim point tracks the unit's node plus offsetPos; otherwise the aim
    /// is 10 units ahead along the projectile's forward plus offsetPos. Either way the computed
    /// targetPosition is handed to the other overload, which finishes the setup.
    /// </summary>
    public void SetTarget(int master, int target, ref Vector3 offsetPos)
    {
        masterEntityId = master;
        targetId       = target;
        if (true == UnitManager.VerifyUnitID(target))
        {
            targetOffsetPos = offsetPos;
            CalcTargetPosition();
        }
        else
        {
            // 단순 직선 투사체는 타겟ID가 존재하지 않음
            targetPosition = transform.position + transform.forward * 10.0f + offsetPos;
        }

        SetTarget(master, ref targetPosition);
    }

    /// <summary>
    /// Fixes the start at the current transform position, derives the speed and records the team
    /// filter. The target id must be set before this call, because the decoy offset reads it.
    /// </summary>
    public void SetTarget(int masterId, ref Vector3 targetPos)
    {
        masterEntityId  = masterId;
        targetPosition  = targetPos;
        startPosition   = transform.position;
        currentPosition = startPosition;

        Unit target = UnitManager.GetUnit(targetId);
        if (target && 2101 == (int)skill.SKILLTRIGGER_ID && 0.0f < target.avoidProjectileOffset)
        {
            //유도체 피할 시 예측샷 시작 시점위치로 되돌아가게 조정
            Vector3 direction     = (startPosition - targetPosition).normalized;
            // direction points from the target back to the start, so the negated product moves the
            // aim point past the target along the flight line, by the smaller of
            // avoidProjectileOffset and |targetPosition.y| / |direction.y|. Example: target y 1,
            // direction y 0.5 and avoid offset 3 give a length of min(2, 3) = 2.
            decoyOffsetPosition   = -(direction * Mathf.Min(Mathf.Abs(targetPosition.y) / Mathf.Abs(direction.y), target.avoidProjectileOffset));
        }
        else
        {
            decoyOffsetPosition   = Vector3.zero;
        }

        if (data.lookAt)
            transform.LookAt(targetPosition);

        // With moveToTarget the speed covers the whole distance in data.time, so 10 units over 2
        // seconds gives 5 per second; otherwise speed is 1 / data.time, so 0.5 seconds gives 2. A
        // non-positive time leaves speed at 0.
        if (data.time > 0)
        {
            if (data.moveToTarget)
            {
                var distance = Vector3.Distance(transform.position, targetPosition);
                speed = distance / data.time;
            }
            else
            {
                speed = 1 / data.time;
            }
        }
        else
        {
            speed = 0;
        }
        // Seeds the first hit sweep so it begins where the flight begins.
        prevPosition = transform.position;

        Unit masterUnit = UnitManager.GetUnit(masterId);
        filter = UnitManager.TeamLayerMask & ~(1 << masterUnit.gameObject.layer);
    }

    /// <summary>
    /// Called every move frame so the aim follows a moving target; if the unit no longer exists,
    /// targetPosition keeps its last value and the projectile flies on to that point.
    /// </summary>
    void CalcTargetPosition()
    {
        Unit targetUnit = UnitManager.GetUnit(targetId);
        if (targetUnit == null)
            return;

        if (targetTransform == null)
        {
            // 타겟 정보의 Node를 우선 검색한다. 해당 노드가 없다면 UnitRoot를 대상으로 추적한다.
            targetTransform = targetUnit.GetNode(data.targetNode, targetUnit.transform);
            // For chained projectiles the CHAIN_DUMMY_NODE found under the chosen node is used as
            // the tracking transform instead.
            Transform chainTargetTransform = targetUnit.GetNode(CHAIN_DUMMY_NODE, targetTransform);
            if (isChained == false)
                targetTransform = targetTransform;
            else
                targetTransform = chainTargetTransform;
        }

        targetPosition = targetTransform.position;

        // 유닛중심 추적으로 잡혔을 경우만 타겟의 높이 정보를 무시한다.
        if (targetTransform == targetUnit.transform)
            targetPosition.y = transform.position.y;

        // Both offsets are added after the height adjustment, so a vertical component in offsetPos
        // still applies to unit-root tracking.
        targetPosition += targetOffsetPos;
        targetPosition += decoyOffsetPosition;
    }

    void OnEnable()
	{
		// Update only starts movement if data is set; an instance enabled without Init falls
		// straight through to Done.
		phase = ePhaseType.Start;
    }

    private void OnDisable()
    {
        // A missing SingleModeGame UI counts as game over, and then no hits are flushed. Otherwise
        // pending damage is applied and the skill instance marked complete before per-flight
        // fields are reset for pooled reuse; masterEntityId, skillInstanceId and speed are left as
        // they are and get overwritten by Init and SetTarget.
        var con = MainSystem.ui.Get<SingleModeGame>();
        var bGameOver = (null != con) ? con.isGameOver : true;
        if (bGameOver == false)
        {
            OnHitImpl(null);
            Unit inst = UnitManager.GetUnit(masterEntityId);
            if (inst != null && !inst.completedSkillList.Contains(skillInstanceId))
                inst.completedSkillList.Add(skillInstanceId);
        }

        alreadyHitedUnits.Clear();
        phase = ePhaseType.Awake;
        data  = null;
        skill = null;
        targetTransform = null;
        targetOffsetPos = Vector3.zero;
        ownerId = -1;
        targetId = -1;
        chainParam      = null;
        isBlocked       = false;
    }

    private void Update()
    {
        switch (phase)
        {
            case ePhaseType.Start:
                // The projectile effect is started on the first frame of movement, after Init and
                // SetTarget have filled in data and targets.
                if (data != null)
                {
                    phase            = ePhaseType.Move;
                    elapsedTime      = 0f;
                    SetProjectileEffect();
                }
                else
                {
                    phase = ePhaseType.Done;
                }
                break;
            case ePhaseType.Move:
                OnUpdateMove();
                break;
            // A blocked projectile plays the block effect in place of the explosion; the destroy
            // effect plays in both cases, and the extra hit effect plays when playHitEffectForce
            // is set, as the blocker branch of OnUpdateMove does.
            case ePhaseType.Arrival:
                if (isBlocked == false)
                    SetExplosionEffect();
                else
                    SetBlockEffect();
                SetDestroyEffect();

                if (playHitEffectForce && data.hitEffectPath.hitEffect)
                {
                    GameObject go = GameObjectPool.New(data.hitEffectPath.hitEffect);
                    go.SetParent(FXRoot.go);
                    go.transform.position = transform.position;
                }
                SetProjectileChain();
                phase = ePhaseType.Done;
                break;
            // Reflect skips every arrival effect and goes directly to chain handling.
            case ePhaseType.Reflect:
                SetProjectileChain();
                phase = ePhaseType.Done;
                break;
            // Runs each frame until the object is released: SetProjectileChain does nothing after
            // its first pass, OnHitImpl(null) applies damage still pending for listed targets, and
            // the skill instance is marked complete. A chained projectile is only returned to the
            // pool once its chainParam reports isProcess.
            case ePhaseType.Done:
                SetProjectileChain();
                OnHitImpl(null);
                Unit inst = UnitManager.GetUnit(masterEntityId);
                if(inst != null && !inst.completedSkillList.Contains(skillInstanceId))
                    inst.completedSkillList.Add(skillInstanceId);
                if(!isChained || chainParam.isProcess)
                {
                    UnRegisterCreate(skillInstanceId, this);
                    GameObjectPool.Delete(gameObject);                    
                }
                break;
        }
    }

    /// <summary>
    /// Unchained and CHAIN projectiles go to Arrival with its effects; only REFLECT goes to
    /// Reflect, which skips them. Repeated calls in one frame set the same phase again.
    /// </summary>
    public void SetArrival()
    {
        if (!isChained)
        {
            phase = ePhaseType.Arrival;
            return;
        }

        switch (chainParam.chainType)
        {
            case ProjectileChainType.REFLECT:
                phase = ePhaseType.Reflect;
                break;
            case ProjectileChainType.CHAIN:
                phase = ePhaseType.Arrival;
                break;
            default:
                phase = ePhaseType.Arrival;
                break;
        }
    }

    /// <summary>
    /// Runs at most once per chain parameter for REFLECT and CHAIN, because both branches set
    /// isProcess before leaving.
    /// </summary>
    void SetProjectileChain()
    {
        if (!isChained || chainParam.isProcess == true)
            return;

        switch (chainParam.chainType)
        {
            case ProjectileChainType.REFLECT:
                Unit caster   = UnitManager.GetUnit(chainParam.chainCasterEntityID);
                if (caster != null)
                {
                    caster.OnReadyReflect(chainParam.originSkillInstanceID);

                    var target             = UnitManager.GetUnit(targetId);
                    // Places the projectile on the target's surface on the side facing the start.
                    // Example: start (0,0,0), target (10,0,0), target radius 1 and PROJ_RADIUS 0.5
                    // put it at (8.5,0,0), from where the caster launches the reflected shot.
                    transform.position     = targetPosition + (startPosition - targetPosition).normalized * ((target == null ? 0 : target.radius) + (float)skill.PROJ_RADIUS);
                    caster.OnReflect(chainParam.originSkillInstanceID, data, transform);
                }
                chainParam.isProcess = true;
                break;
            case ProjectileChainType.CHAIN:
                Unit caster2   = UnitManager.GetUnit(chainParam.chainCasterEntityID);
                if (caster2 != null)
                {
                    // The chain casts to the next target either from the caster's chainContainer
                    // queue for this skill instance or from targetList.
                    BetterList<int> lastTargetList = caster2.chainContainer.ContainsKey(skillInstanceId) ? caster2.chainContainer[skillInstanceId] : null;
                    if (lastTargetList != null || targetList != null )
                    {
                        // 새로운 타겟을 구한다.
                        int newTargetID = -1;
                        
                        if (caster2.chainContainer.ContainsKey(skillInstanceId))
                        {
                            // Ids are taken from the front of the queue and consumed whether or
                            // not they are used; missing units are also struck from targetList
                            // when one exists.
                            while (lastTargetList.size > 0)
                            { 
                                // Entity ID 하나를 추출해 낸다.
                                int id = lastTargetList[0];
                                lastTargetList.RemoveAt(0);

                                // 기존 타겟은 스킵
                                if (id == chainParam.targetEntityID)
                                    continue;

                                // 검색된 Entity가 존재하지 않는 개체라면 타겟 리스트에서 삭제
                                // targetList == null은 Cell 전체를 관통하여 공격할 경우만 발생함
                                if (UnitManager.GetUnit(id) == null)
                                {
                                    if (targetList != null)
                                    {
                                        alreadyHitedUnits.Add(id);
                                        this.targetList.Remove(id);
                                    }
                                    continue;
                                }

                                // 타겟 설정
                                newTargetID = id;
                                break;
                            }
                        }
                        else
                        {
                            int i = 0;
                            // Scans targetList without consuming it: i advances only past the
                            // current target, because removing a missing unit shifts the next id
                            // into slot i.
                            while (i < targetList.size)
                            {
                                int id = targetList[i];

                                // 기존 타겟은 스킵
                                if (id == chainParam.targetEntityID)
                                {
                                    ++i;
                                    continue;
                                }

                                // 검색된 Entity가 존재하지 않는 개체라면 타겟 리스트에서 삭제
                                // targetList == null은 Cell 전체를 관통하여 공격할 경우만 발생함
                                if (UnitManager.GetUnit(id) == null)
                                {
                                    alreadyHitedUnits.Add(id);
                                    this.targetList.Remove(id);
                                    continue;
                                }

                                // 타겟 설정
                                newTargetID = id;
                                break;
                            }
                        }

                        // 타겟을 찾았으면 재사슬발사
                        if (newTargetID != -1)
                        {
                            // A new chain projectile is fired from the current position at the
                            // first live id found; if none is found the chain simply ends.
                            caster2.actor.ChainProjectile(data, transform, chainParam.originSkillInstanceID, newTargetID, chainParam.cachedTargetTransform);
                        }
                        chainParam.isProcess = true;
                    }
                }
                // Set even when the caster or both lists are gone, so the Done phase can release
                // the projectile.
                chainParam.isProcess = true;
                break;
        }
    }

    /// <summary>
    /// Plays the projectile effect from the caster's start node to the target node; for chained
    /// shots the casting unit is the chain caster and the source is the previous target's transform
    /// when one is cached.
    /// </summary>
    void SetProjectileEffect()
    {
        if (data.projectileEffectPath == null)
            return;

        Unit masterUnit = UnitManager.GetUnit(isChained ? chainParam.chainCasterEntityID : ownerId); 
        if (masterUnit == null || masterUnit.actor.effectCtrl == null)
            return;

        EffectData effectData     = new EffectData();
        effectData.target         = eEffectTarget.SelfToTarget;
        effectData.follow         = eEffectFollow.Transform;
        effectData.followNode     = data.startNode;
        effectData.targetFollow   = eEffectFollow.Transform;
        effectData.targetFollowNode = data.targetNode;
        effectData.pathHitEffect  = data.projectileEffectPath;

        // The effect controller resolves its target from the unit's targetID, so the projectile's
        // target is swapped in for the OnSignal call and the previous value restored afterwards.
        int currentTargetID       = masterUnit.targetID;
        masterUnit.targetID       = isChained ? chainParam.targetEntityID : targetId;
        masterUnit.GetNode(effectData.followNode, masterUnit.transform);

        var toTransform = masterUnit.GetNode(effectData.followNode, masterUnit.transform);
        if (isChained && null != chainParam.beforeTargetTransform)
            toTransform = chainParam.beforeTargetTransform;

        masterUnit.actor.effectCtrl.OnSignal(effectData, toTransform, true);
        masterUnit.targetID = currentTargetID;
    }

    /// <summary>
    /// Spawns the pooled explosion object under FXRoot at the projectile's position and calls Init
    /// on each ObjectParticleCreator in its children; nothing happens when no explosion effect is
    /// configured.
    /// </summary>
    void SetExplosionEffect()
    {
		if (data.explosionEffectPath.hitEffect != null)
        {
            GameObject go = GameObjectPool.New(data.explosionEffectPath.hitEffect);
            go.SetParent(FXRoot.go);
            go.transform.position = transform.position;

            ObjectParticleCreator[] childParticles = go.GetComponentsInChildren<ObjectParticleCreator>();
            for (int i = 0, count = childParticles.Length; i < count; i++)
            {
                childParticles[i].Init();
            }
        }
    }

    /// <summary>
    /// Same spawn steps as the explosion, using the block effect; chosen by the Arrival phase when
    /// a blocker stopped the projectile.
    /// </summary>
    void SetBlockEffect()
    {
        if (data.blockEffectPath.hitEffect != null)
        {
            GameObject go = GameObjectPool.New(data.blockEffectPath.hitEffect);
            go.SetParent(FXRoot.go);
            go.transform.position = transform.position;

            ObjectParticleCreator[] childParticles = go.GetComponentsInChildren<ObjectParticleCreator>();
            for (int i = 0, count = childParticles.Length; i < count; i++)
            {
                childParticles[i].Init();
            }
        }
    }

    /// <summary>
    /// Same spawn steps using the destroy effect, which the Arrival phase plays whether or not the
    /// projectile was blocked.
    /// </summary>
    void SetDestroyEffect()
    {
        if (data.destroyEffectPath.hitEffect != null)
        {
            GameObject go = GameObjectPool.New(data.destroyEffectPath.hitEffect);
            go.SetParent(FXRoot.go);
            go.transform.position = transform.position;

            ObjectParticleCreator[] childParticles = go.GetComponentsInChildren<ObjectParticleCreator>();
            for (int i = 0, count = childParticles.Length; i < count; i++)
            {
                childParticles[i].Init();
            }
        }
    }

    /// <summary>
    /// One movement frame: refresh the aim, compute the next point, let a queued blocker cut it
    /// short, add the curve offsets, move the transform, then check for reflect timing, arrival and
    /// hits.
    /// </summary>
    void OnUpdateMove()
    {
        CalcTargetPosition();

        elapsedTime      += TimerManager.deltaTime;

        // Acceleration is sampled from a curve over elapsed seconds and only scales the
        // MoveTowards branch.
        float accel       = data.acceleration.Evaluate(elapsedTime);
        // With moveToTarget the point is lerped from start to target by the interpolation curve
        // over normalized time, so it lands at data.time regardless of speed; otherwise it moves
        // toward the current aim at speed times accel per second.
        Vector3 nextPosition = data.moveToTarget ?
                            Vector3.Lerp(startPosition, targetPosition, data.interpolation.Evaluate(Mathf.Clamp01(elapsedTime / data.time))) :
                            Vector3.MoveTowards(currentPosition, targetPosition, speed * TimerManager.deltaTime * accel);

        // Only the front blocker for this skill instance is tested.
        if (blockData.ContainsKey(skillInstanceId))
        {
            var bt = blockData[skillInstanceId];
            if (null != bt && 0 < bt.size)
            {
                Unit blockUnit = UnitManager.GetUnit(bt[0]);
                if (null != blockUnit)
                {
                    var length = (blockUnit.transform.position - nextPosition).magnitude;
                    if (length <= (float)blockUnit.cardProperty.UNIT_SIZE)
                    {
                        // Pulls the point back along the step direction so it stops at UNIT_SIZE
                        // from the blocker. Example: UNIT_SIZE 2 and a distance of 0.5 move it
                        // back 1.5.
                        nextPosition -= (nextPosition - currentPosition).normalized * ((float)blockUnit.cardProperty.UNIT_SIZE - length);
                        playHitEffectForce = true;

                        if (data.Sound != null && blockUnit.actor.soundCtrl != null)
                            blockUnit.actor.soundCtrl.OnSignal(data.Sound);
                        // Ends the flight, consumes this blocker from the queue and plays the
                        // blocker's hit action; isBlocked then makes the Arrival phase use the
                        // block effect.
                        SetArrival();
                        bt.RemoveAt(0);
                        blockUnit.PlayAction(Parameter.hit, 0, new HitParameter(0, true));
                        isBlocked = true;
                    }
                }
            }
        }

        // The trigger id splits into its thousands digit and last two digits; 2103 gives 2 and 3,
        // so it curves, while 2101 gives 2 and 1 and flies straight.
        int skillTriggerHalf = (int)skill.SKILLTRIGGER_ID / 1000;
        int skillProjType    = (int)skill.SKILLTRIGGER_ID % 100;
        if ((skillTriggerHalf != 2 && skillTriggerHalf != 9) || 
            (2 <= skillProjType && skillProjType <= 6))
        {
            {//FPD_CARD: 타겟이 아닌 월드 기반 커브
                Vector3 directionCurveToEnemy = (targetPosition - currentPosition);
                Vector3 normalizedDirectionCurveToEnemy = directionCurveToEnemy.normalized;
                Vector3 rightVector = Vector3.Cross(Vector3.up, normalizedDirectionCurveToEnemy);

                currentPosition = nextPosition;

                float durationClamp01 = Mathf.Clamp01(elapsedTime / data.time);
                Vector3 X_Path_Curve = rightVector * data.X_Path.Evaluate(durationClamp01);
                Vector3 Y_Path_Curve = Vector3.up * data.Y_Path.Evaluate(durationClamp01);

                // The curve offsets are measured sideways and upward from the uncurved point, with
                // sideways taken as perpendicular to the flat direction toward the target.
                nextPosition = currentPosition + X_Path_Curve + Y_Path_Curve;
            }
        }
        else
        {
            currentPosition = nextPosition;
        }

        if (data.lookAt)
            transform.LookAt(nextPosition);

        // Records where this step started so the hit sweep covers the whole step.
        prevPosition        = transform.position;
        transform.position  = nextPosition;

        // A blocked projectile skips reflect timing, arrival and hit checks; SetArrival already
        // changed the phase above.
        if(isBlocked == true)
            return;

        if(isChained && chainParam.chainType == ProjectileChainType.REFLECT)
        {
            Unit target    = UnitManager.GetUnit(chainParam.targetEntityID);
            float   JUST   = 0.2f;
            float   remain = Vector3.Distance(currentPosition, targetPosition) - (target == null ? 0 : target.radius) - (float)skill.PROJ_RADIUS;
            // Warns the chain caster when the remaining gap, less both radii, will be covered
            // within 0.2 seconds: a gap of 1 at speed 5 takes 0.2 seconds and triggers it.
            if((remain / speed) <= JUST)
            {
                Unit caster = UnitManager.GetUnit(chainParam.chainCasterEntityID);
                if (caster != null)
                    caster.OnReadyReflect(chainParam.originSkillInstanceID);
            }
        }

        // Arrival is reached when the uncurved point coincides with the aim point.
        if (MathExtension.Approximately(Vector3.Distance(currentPosition, targetPosition), 0))
            SetArrival();

        // A nonzero result is 1 for a non-pierce hit or -1 for a lost target with a target list;
        // both end the flight.
        if (OnHitByPhysics() != 0)
            SetArrival();
    }

    bool IsType(ProjectileType checkType)
    {
        return skill.IsType(checkType);
    }

    /// <summary> 직선 카드나, Jump 카드와 달리, 대상이 없는 카드는 발사 후 Destroy 시킨다. </summary>
    void SetDestroy()
    {
        SetArrival();
    }

    /// <summary>
    /// Counts only ids still listed, so each target adds to hitTargetCount once. Example: with a
    /// pierce limit of 3 in SKILL_PARAM2, the third distinct hit calls SetDestroy and the
    /// projectile arrives; a limit of 0 never ends it here.
    /// </summary>
    void RemoveHitTargetFromTargetList(int hitEntityId)
    {
        if(targetList.Contains(hitEntityId) == false)
            return;

        targetList.Remove(hitEntityId);
        ++hitTargetCount;
        
        // 관통인 경우 개체 타격 카운트가 지정한 수치를 넘어서면 발사체가 사라진다.
        if(IsType(ProjectileType.Pierce))
        {
            int EnableHit = (int)skill.SKILL_PARAM2.Value;
            if(NoLimitPierceCount != EnableHit)
            {
                if(EnableHit == hitTargetCount)
                    SetDestroy();
            }        
        }
    }

    /// <summary>
    /// With a unit, damages just that unit and reports whether it counted; with null, sweeps the
    /// whole target list and applies whatever damage is still pending. Either way it returns false
    /// when there is no target list.
    /// </summary>
    bool OnHitImpl(Unit hitUnit, Vector3? pos = null)
    {
        if (targetList == null)
            return false;

        if(pos == null)
            pos = transform.position;

        // A chained projectile returns true for a unit that is not its chain target, without
        // damaging it.
        if (hitUnit != null) // 발사체 세팅으로 인한 타겟이 하나일 경우
        {
            // 체인발사체인데 타격대상이 아닐경우
            if (isChained == true && chainParam.targetEntityID != hitUnit.EntityID)
                return true;

            if (alreadyHitedUnits.Contains(hitUnit.EntityID))
                return false;

            if (targetList.Contains(hitUnit.EntityID) == false)
                return false;

            // Damage only lands when PopDamageData returns queued data for this skill instance;
            // otherwise the unit stays listed and false is returned, so a later pass can try
            // again.
            hitUnit.OnDefence(skillInstanceId);
            DamageData damageData = hitUnit.PopDamageData(skillInstanceId);
            if (damageData != null)
            {
                hitUnit.OnDamage(damageData.damageID, (int)skill.SKILL_ID, ownerId, damageData.damage, damageData.secondHpDamage, damageData.needCalcSecondHP, true, data.hitShader);
                alreadyHitedUnits.Add(hitUnit.EntityID);
                hitUnit.OnEffectAndSound(data.Effect, data.Sound, pos.Value, transform.rotation, true);
                RemoveHitTargetFromTargetList(hitUnit.EntityID);
                return true;
            }
            return false;
        }
        else
        {
            // The index advances only when an entry stays, since removals shift the next id into
            // slot i. checkCount counts removals and chained skips, so for [A, B] with A gone and
            // B holding damage data, both are removed and the result is true.
            int checkCount = 0;
            int i = 0;
            while (i < targetList.size)
            {
                // 체인발사체인데 타격대상이 아닐경우
                if (isChained && chainParam.targetEntityID != targetList[i])
                {
                    ++i;
                    ++checkCount;
                    continue;
                }

                if (alreadyHitedUnits.Contains(targetList[i]))
                {
                    i++;
                    continue;
                }
                
                Unit unit = UnitManager.GetUnit(targetList[i]);
                if (unit == null)
                {
                    alreadyHitedUnits.Add(targetList[i]);
                    targetList.RemoveAt(i);
                    ++checkCount;
                    continue;
                }
                
                unit.OnDefence(skillInstanceId);
                DamageData damageData = unit.PopDamageData(skillInstanceId);
                if (damageData != null)
                {
                    unit.OnDamage(damageData.damageID, (int)skill.SKILL_ID, ownerId, damageData.damage, damageData.secondHpDamage, damageData.needCalcSecondHP, true, data.hitShader);
                    alreadyHitedUnits.Add(targetList[i]);
                    unit.OnEffectAndSound(data.Effect, data.Sound, pos.Value, transform.rotation, true);
                    targetList.RemoveAt(i);
                    ++checkCount;
                    continue;
                }
                else
                {
                    i++;
                    continue;
                }
            }
            return checkCount > 0;
        }
    }

    /// <summary>
    /// Distance-based hit test without physics, splitting the last step into PROJ_RADIUS-sized
    /// sub-steps and testing the target, and for pierce every listed unit, at each point.
    /// </summary>
    int OnHit()
    {
        if (isSkipHitProcess)
            return 0;

        // The last two digits of the trigger id give the projectile type; the Arrival type never
        // hits during flight.
        ProjectileType projType     = (ProjectileType)((int)skill.SKILLTRIGGER_ID % 100);

        if (projType == ProjectileType.Arrival)
            return 0;
        
        Vector3 direction = (transform.position - prevPosition);
        float len = direction.magnitude;
        int maxLoop = 1;
        if ((float)skill.PROJ_RADIUS > 0)
            maxLoop = Mathf.Max(1, (int)(len / (float)skill.PROJ_RADIUS));

        Vector3 calcPrevPos = prevPosition;
        Vector3 currentPos = transform.position;
        // Example: a step of 3 with PROJ_RADIUS 1 gives maxLoop 3, so the loop tests points 1 and
        // 2 units along from prevPosition and then the transform position itself.
        while (--maxLoop >= 0)
        {
            Vector3 hitPos = (maxLoop == 0) ? transform.position : (calcPrevPos = calcPrevPos + (direction.normalized * (float)skill.PROJ_RADIUS));
            currentPos = hitPos;
            currentPos.y = 0;

            Unit unit = UnitManager.GetUnit(isChained && chainParam.targetEntityID != -1 ? chainParam.targetEntityID : targetId);
            if(unit == null)
            {
                // A non-pierce projectile with no live target ends with -1 when a target list
                // exists, and otherwise stops all later hit checks.
                if (projType != ProjectileType.Pierce)
                {
                    if (targetList != null)
                        return -1;
                    isSkipHitProcess = true;
                    maxLoop = -1;
                    break;
                }
            }
            else if (Intersect(unit, ref currentPos))
            {
                // Trigger 2101 against a unit with a positive avoidProjectileOffset reports no
                // hit.
                if (2101 == (int)skill.SKILLTRIGGER_ID && 0.0f < unit.avoidProjectileOffset)
                    return 0;

                OnHitImpl(unit, hitPos);
                if (projType != ProjectileType.Pierce)
                    return 1;
            }
            if (projType == ProjectileType.Pierce && targetList != null)
            {
                for (int i = 0; i < targetList.size; i++)
                {
                    if (targetList[i] == targetId)
                        continue;
                    Unit unit2 = UnitManager.GetUnit(targetList[i]);
                    if (unit2 != null && !unit2.isDead && Intersect(unit2, ref currentPos))
                        OnHitImpl(unit2, hitPos);
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Physics-based hit test: sphere-casts the last step against the opposing team's layer and
    /// damages the single target or, for pierce, every listed unit the sweep touched. Returns 1 for
    /// a non-pierce hit, -1 when a non-pierce target is gone but a target list exists, else 0.
    /// </summary>
    int OnHitByPhysics()
    {
        if(isSkipHitProcess)
            return 0;

        ProjectileType projType           = (ProjectileType)((int)skill.SKILLTRIGGER_ID % 100);
        if(projType == ProjectileType.Arrival)
            return 0;

        Vector3 reverseCalcDir            = (transform.position - prevPosition);

        Vector3 calcPrevPos               = prevPosition;
        Vector3 currentPos                = transform.position;
        Unit inst                         = UnitManager.GetUnit(masterEntityId);
        // The cast hits the Dark layer unless the master unit is on the Dark team, in which case
        // it hits Light.
        string targetTeamLayer            = "Dark";
        if(inst != null && inst.team == TeamType.Dark)
            targetTeamLayer               = "Light";

        RaycastHit[] hitInfos             = new RaycastHit[0];
        // The sweep starts at ground height, so units are matched on the flat plane.
        calcPrevPos.y = 0;
        // Chained projectiles aim at their chain target when one is set; others use targetId.
        Unit singleTarget = UnitManager.GetUnit(isChained && chainParam.targetEntityID != -1?chainParam.targetEntityID:targetId);
        
        if (singleTarget == null)
        {
            if(projType != ProjectileType.Pierce)
            {
                if(targetList != null)
                    return -1;
                isSkipHitProcess = true;
            }
            if (projType == ProjectileType.Pierce)
            {
                hitInfos = Physics.SphereCastAll(calcPrevPos, (float)skill.PROJ_RADIUS / 2f, reverseCalcDir.normalized, reverseCalcDir.magnitude, (1 << LayerMask.NameToLayer(targetTeamLayer)));
            }
        }
        else
        {
            // 현재 발사체와 직선으로 이어진 곳의 타격 받을 곳의 오브젝트가 있는지 찾는다.
            hitInfos = Physics.SphereCastAll(calcPrevPos, (float)skill.PROJ_RADIUS / 2f, reverseCalcDir.normalized, reverseCalcDir.magnitude, (1 << LayerMask.NameToLayer(targetTeamLayer)));
            for (int i = 0; i < hitInfos.Length; i++)
            {
                // 목표가 되는 대상 유닛일 경우
                if (hitInfos[i].transform.gameObject.GetComponent<Unit>() == singleTarget && !alreadyHitedUnits.Contains(singleTarget.EntityID))
                {
                    // A shield unit can stand in for the target, and it is the shield that takes
                    // the hit.
                    singleTarget = CheckShieldUnit(singleTarget);
                    if (2101 == (int)skill.SKILLTRIGGER_ID && 0.0f < singleTarget.avoidProjectileOffset)
                        return 0;
                    Vector3 point           = hitInfos[i].point;
                    point.y = transform.position.y;
                    // Sphere casts report zero distance for colliders already overlapping at the
                    // start, and such hits carry no usable point, so the sweep start is used
                    // instead.
                    if (hitInfos[0].distance < Mathf.Epsilon)
                        point = calcPrevPos;
                    point.y = currentPos.y;
                    OnHitImpl(singleTarget, point);
                    if (projType != ProjectileType.Pierce)
                        return 1;
                }
            }
        }        
        // 타격 대상 관통 체크
        if(projType == ProjectileType.Pierce && targetList != null)
        {
            // Each swept collider is matched against targetList; the inner loop stops at the first
            // match, skipping units already hit or avoiding a 2101 trigger.
            for(int i=0; i < hitInfos.Length; i++)
            {
                Unit unit = hitInfos[i].transform.gameObject.GetComponent<Unit>();
                for(int j=0, len2=targetList.size; j< len2; j++)
                {
                    Unit unit2 = UnitManager.GetUnit(targetList[j]);
                    if(unit2 == unit)
                    {
                        if (alreadyHitedUnits.Contains(unit2.EntityID))
                            break;
                        unit2 = CheckShieldUnit(unit2);
                        if (2101 == (int)skill.SKILLTRIGGER_ID && 0.0f < unit2.avoidProjectileOffset)
                            break;
                        Vector3 point           = hitInfos[i].point;
                        point.y = transform.position.y;
                        if (hitInfos[0].distance < Mathf.Epsilon)
                            point = calcPrevPos;
                        OnHitImpl(unit2, point);
                        break;
                    }   
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Swaps in the shield unit of ability 139 when the target uses second HP for this skill and
    /// still has some; otherwise returns the unit unchanged.
    /// </summary>
    Unit CheckShieldUnit(Unit _target)
    {
        if(_target.abilityContainer.ContainsKey(139) && _target.IsUseSecondHP(skillId) && 0f < _target.property.SecondHp)
        {
            var ab = _target.abilityContainer.Get(139) as CreateShieldAbility;
            if(ab != null && ab.GetShield() != null)
            {
                _target = ab.GetShield();
            }
        }

        return _target;
    }

    /// <summary>
    /// Flat-plane test: a hit when the squared distance is at most PROJ_RADIUS squared plus the
    /// body radius squared, so radii 1 and 2 allow up to about 2.24. A unit lying more than 90
    /// degrees behind the projectile's forward direction also counts, as the projectile has passed
    /// it.
    /// </summary>
    bool Intersect(Unit unit, ref Vector3 pos)
    {
        if(alreadyHitedUnits.Contains(unit.EntityID))
            return false;

        // The shield of ability 139 replaces the unit for the distance test, as in
        // CheckShieldUnit.
        if (unit.IsUseSecondHP(skillId) && unit.property.SecondHp > 0f)
        {
            if (unit.abilityContainer.ContainsKey(139))
            {
                var ab = unit.abilityContainer.Get(139) as CreateShieldAbility;
                if (ab != null && ab.GetShield() != null)
                {
                    unit = ab.GetShield();
                }
            }
        }

        var unitBodySqrSize = unit.radius * unit.radius;
        var unitProjSize    = (float)skill.PROJ_RADIUS;      
        Vector3 curPos      = pos;
        curPos.y            = 0f;
        Vector3 unitPos     = unit.position;
        unitPos.y           = 0f;
        Vector3 dif         = unitPos - curPos;
        if (dif.sqrMagnitude <= unitProjSize * unitProjSize + unitBodySqrSize)
            return true;

        if (Vector3.Angle(dif.normalized, transform.forward) > 90f)
            return true;

        return false;
    }

    void OnDrawGizmos_Sphere(HitAreaInfo hit)
    {
        var p = transform.position;
        p.y = 0f;
        Gizmos.DrawWireSphere(p, hit.radius);
    }

    /// <summary>
    /// Editor gizmo: a cyan sphere of PROJ_RADIUS at ground height, plus the flat start-to-target
    /// line for type 3 projectiles.
    /// </summary>
    void OnDrawGizmos()
    {
        if (skill != null)
        {
            HitAreaInfo hit = new HitAreaInfo { offset = Vector3.zero, radius = (float)skill.PROJ_RADIUS, areaType = eHitAreaType.Sphere };
            Gizmos.color = Color.cyan;
            OnDrawGizmos_Sphere(hit);
            if (((int)skill.SKILLTRIGGER_ID % 100) == 3)
            {
                var s = startPosition;
                s.y = 0f;
                var e = targetPosition;
                e.y = 0f;
                Gizmos.DrawLine(s, e);
            }
        }
    }

    /// <summary>
    /// Phases in flight order: Awake while pooled, Start after enabling, Move each frame, then
    /// Reflect or Arrival, and finally Done until the object is released.
    /// </summary>
    private enum ePhaseType
    {
        Awake,
        Start,
        Move,
        Reflect,
        Arrival,
        Done,
    }
}
