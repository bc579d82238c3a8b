/*
 * A unit that never moves. When it is on a different team from the local leader, it watches the
 * player's unit every frame and shows a range indicator. It also tints its materials with an alpha
 * that grows as the player comes closer. SetAttackRange precomputes squared thresholds and the
 * shader property ID, and ServeilMyLeader and SetMaterial depend on both. On death it removes its
 * no-summon area, updates the score and notifies whichever tutorial, training, PVE or test handler
 * matches the current mode.
 */
using UnityEngine;
using DG.Tweening;
using TordeVia;

public class StaticUnit : Unit
{
    [SerializeField]
    [ColorUsage(true, true, 0f, 8f, 0.125f, 3f)]
    private Color warningColor = Color.clear;

    [SerializeField]
    [ColorUsage(true, true, 0f, 8f, 0.125f, 3f)]
    private Color attackColor = Color.clear;

    /// <summary>
    /// Holds the tint last applied by ServeilMyLeader, with its alpha already scaled by distance.
    /// IsRangeState compares against it.
    /// </summary>
    public Color currentTint = Color.white;
    /// <summary>
    /// Extra distances added to the attack range to form the outer and inner warning radii. They
    /// are read only in SetAttackRange, so a change takes effect only after calling it again.
    /// </summary>
    public float worningFar = 5.0f;
    public float worningNear = 1.0f;

    /// <summary>
    /// All three ranges are stored squared so they can be compared with sqrMagnitude without taking
    /// a square root.
    /// </summary>
    private float AttackMaxRange;
    private float WarningFarRange;
    private float WarningNearRange;
    public MeshRenderer renderer;

    bool isSurveil = false;
    private bool isUseRange = true;
    public bool IsUseRange
    {
        get { return isUseRange; }
        set { isUseRange = value; }
    }

    [SerializeField] Transform AttackRange;
    private int ShaderPropertyID;


    GameObject CantSummonArea;

    #region Property
    public override int selectTarget
    {
        get
        {
            return mSelectTarget;
        }

        set
        {
            // Moves this unit's EntityID from the old target's owner list to the new target's.
            // Assigning the current value does nothing.
            if (mSelectTarget != value)
            {
                var unit = UnitManager.GetUnit(mSelectTarget);
                if (unit != null)
                    unit.RemoveTargetOwner(EntityID);

                unit = UnitManager.GetUnit(value);
                if (unit != null)
                    unit.AddTargetOwner(EntityID);

                mSelectTarget = value;
            }
        }
    }

    public override bool IsLeader
    {
        get
        {
            return false;
        }
    }
    #endregion

    #region MonoBehaviour
    protected override void Init()
    {
        base.Init();
        // Replaces the serialized attackColor with a fixed HDR color whose red channel is 2 and
        // whose alpha is 1.
        attackColor = new Color(2, 0, 0, 1);
        ResetAttackRange();
    }

    public void ResetAttackRange()
    {
        AttackRange.gameObject.SetActive(false);

        Unit myLeader = UnitManager.GetPlayerUnit(true);
        // Surveillance is on only when this unit's team differs from the local leader's team, or
        // from UnitManager.MyTeam when there is no leader.
        isSurveil = (team == (myLeader != null ? myLeader.team : UnitManager.MyTeam)) ? false : true;

        SetAttackRange();
    }

    public void SetAttackRange()
    {
        Unit myLeader = UnitManager.GetPlayerUnit(true);

        // The range is the maximum skill range plus this unit's size plus the leader's size, if a
        // leader exists. Example: with a total of 4, worningFar 5 and worningNear 1, the indicator
        // scale is 8 and the squared ranges are 16, 81 and 25.
        float range = GameBridge.GetMaxSkillRange(property.CardId);
        range += GameBridge.GetCardProperty(property.CardId).UNIT_SIZE.Value;
        if (myLeader != null)
            range += GameBridge.GetCardProperty(myLeader.property.CardId).UNIT_SIZE;

        AttackRange.localScale = Vector3.one * (range * 2);

        AttackMaxRange = Mathf.Pow(range, 2);
        WarningFarRange = Mathf.Pow(range + worningFar, 2);
        WarningNearRange = Mathf.Pow(range + worningNear, 2);

        ShaderPropertyID = Shader.PropertyToID("_TintColor");
    }
    #endregion

    #region Movement Method
    public override void LookAt(Transform t, bool immediately = true)
    {
    }

    public override void LookAt(Vector3 p, bool immediately = true)
    {
    }

    public override void SetMoveDirection(Vector3 value, bool look, bool navi)
    {
    }

    public override void MoveNextPosition()
    {
    }

    public override void GoMove()
    {
    }

    public override void StopMove()
    {
    }

    #endregion

    protected override void LateUpdate()
    {
        // Nothing is tracked or tinted until the unit has woken up.
        if (wasWakeUp)
        {
            UpdateHeadTracking();

            ServeilMyLeader();
            UpdateLifeTime();
        }
    }

    private void ServeilMyLeader()
    {
        // The indicator is hidden first on every frame and turned on again only when every check
        // below passes.
        AttackRange.gameObject.SetActive(false);
        // Nexus and plain object units never show a range, even when surveillance is on.
        if (!isSurveil || UnitType == GameEntityMajorType.Entity_Nexus || UnitType == GameEntityMajorType.Entity_Object)
            return;

        Unit target = UnitManager.GetPlayerUnit();
        if (target == null)
            return;


        if (AttackRange != null)
        {
            AttackRange.LookAt(target.position, Vector3.up);
        }

        var sqrDistance = (target.position - position).sqrMagnitude;
        // Beyond the outer radius it returns without touching the materials, so they keep the tint
        // set last.
        if (sqrDistance >= WarningFarRange)
            return;

        // Alpha is linear in squared distance and reaches 1 at or inside the inner radius. With 81
        // and 25, a squared distance of 49 gives (81-49)/(81-25), about 0.57.
        float dist = WarningFarRange - Mathf.Max(sqrDistance, WarningNearRange);
        float allRange = WarningFarRange - WarningNearRange;

        var alpha = dist / allRange;

        var materials = renderer.materials;

        // The attack tint needs both conditions: the player is inside attack range, and this unit
        // currently targets the player's entity. Otherwise the warning tint is used.
        if (sqrDistance <= AttackMaxRange && targetID == UnitManager.playerEntityID)
        {
            currentTint = attackColor;
            currentTint.a *= alpha;
        }
        else
        {
            currentTint = warningColor;
            currentTint.a *= alpha;
        }

        SetMaterial(materials, currentTint);

        if (isUseRange)
            AttackRange.gameObject.SetActive(true);


        // In tutorial and training modes, the single-mode UI is notified on every frame the
        // indicator is active.
        if (MainSystem.level.mode == BattleEnum.Off_Tutorial || MainSystem.level.mode == BattleEnum.Off_Training)
        {
            var single = MainSystem.ui.Get<SingleModeGame>();
            if (single != null)
            {
                single.SendEventTowerRange(this);
            }
        }

    }

    public void SetMaterial(Material[] mats, Color color)
    {
        for (int i = 0; i < mats.Length; i++)
        {
            // ShaderPropertyID is set in SetAttackRange, so that must run before this is called.
            mats[i].SetColor(ShaderPropertyID, color);
        }
    }

    // 죽는거에 대해 처리.
    protected override void OnDeathImpl(bool reconnect)
    {
        base.OnDeathImpl(reconnect);

        // The no-summon area is removed and the score updated only for target structures.
        // Afterwards the tower area texture is refreshed so the freed space shows.
        if (UnitType.IsTargetStructure())
        {
            if (CantSummonArea != null)
            {
                CantSummonArea.SetActive(false);
                GameObjectPool.Delete(CantSummonArea);
                CantSummonArea = null;
                if (MainSystem.level.map.TowerArea)
                {
                    MainSystem.level.map.TowerArea.RefreshTexture();
                }
            }
            MainSystem.ui.Get<SingleModeGame>().ingameInfo.UpdateDestroyScore(team, UnitType, GetRevengeTarget(), this);
        }
    }

    public override void OnDeath(float _DeathTime, bool reconnect)
    {
        OnDeathImpl(reconnect);
        AttackRange.gameObject.SetActive(false);

        if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
        {
            var tutorial = MainSystem.ui.Get<TutorialGame>();
            if (tutorial != null)
                tutorial.SendEventUnitDeath(this); // 건물 공격 성공 확인을 위한 델리게이트 호출.
        }
        else if (MainSystem.level.mode == BattleEnum.Off_Training)
        {
            var training = MainSystem.ui.Get<Training>();
            if (training != null)
            {
                // In training, a tier-0 menu guide gets the death event. Otherwise the event goes
                // to the mission state, but only in the many-leader PVE mode.
                if (MainSystem.user.MenuGuide.IsTier0())
                {
                    training.SendEventUnitDeath(this);
                }
                else if (PVEManyLeaderAiElement.IsMode()) // PVE 다구리모드의 경우
                {
                    training.MissionState.OnDeathEvent(this);
                }
            }
        }
        else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
        {
            var single = MainSystem.ui.Get<Game_PVEMode>();
            if (single != null)
            {
                single.OnDeathEvent(this);
                single.MissionState.OnDeathEvent(this);
            }
        }
        else if (TestSystem.instance)
        {
            TestSystem.instance.SendEventUnitDeath(this); // 건물 공격 성공 확인을 위한 델리게이트 호출.
        }

        // DeathTimeOver runs as a coroutine with the given death time.
        TordeVia.SWCoroutineManager.StartSWCoroutine(this, DeathTimeOver(_DeathTime));
    }

    public void InitCantSummonArea(Vector3 _position, Vector3 _size)
    {
        // Only units for which IsSameTeam is false get a no-summon area.
        if (!IsSameTeam())
        {
            var area = GameObjectPool.New(ResourceManager.Load("Levels/Area.prefab"), forced: false);
            area.name = "CantSummonArea";
            area.SetParent(transform);
            // The given offset is turned into local space by the inverse rotation and lowered by
            // 1. The size's x and z are swapped and scaled by 0.1, so a size of (20, y, 40)
            // becomes localScale (4, 1, 2).
            area.transform.localPosition = Quaternion.Inverse(transform.rotation) * new Vector3(_position.x, _position.y - 1, _position.z);
            area.transform.localScale = new Vector3(_size.z, 1, _size.x) * 0.1f;

            CantSummonArea = area;
            if (MainSystem.level.map.TowerArea)
            {
                MainSystem.level.map.TowerArea.RefreshTexture();
            }
        }
    }

    public override bool IsCanBeTarget()
    {
        if (!base.IsCanBeTarget())
            return false;
        // Object-type units are excluded from targeting even when the base check passes.
        if (property.UnitType == GameEntityMajorType.Entity_Object)
        {
            return false;
        }
        return true;
    }

    //Server_CowOwned AI를 위한 건물 체크
    public bool IsRangeState(RangeColor _color)
    {
        switch (_color)
        {
            case RangeColor.WHITE:
                // True only while the indicator is active and the tint applied last, including its
                // distance-scaled alpha, equals the base color.
                if (AttackRange.gameObject.activeInHierarchy && currentTint == warningColor)
                    return true;
                break;
            case RangeColor.RED:
                if (AttackRange.gameObject.activeInHierarchy && currentTint == attackColor)
                    return true;
                break;
        }
        return false;
    }

    public enum RangeColor
    {
        WHITE,
        RED
    }
}
