/*
 * Runs one actor's skill cast as a state of its FSM. OnEnter looks up the skill by attack code,
 * caches its move ability and resets the stored parameter, which SetParameter then fills with the
 * cast's instance, target and angle. Each OnUpdate runs the attached state managers, gated on
 * whether the attack is still registered or the cast was canceled. Once animation stops, it
 * returns the actor to walk or wait, or, for some subtypes and support units, ends the unit.
 * OnExit fires exit messages, delivers hits no projectile produced and records the instance as
 * completed.
 */
using System;
using UnityEngine;


public class SkillState : FSMManager
{
    protected SkillParameter param;
    protected SkillProperty skill;

    public int InstanceID { get { return param.instanceId; } }

    public int MainTargetID { get { return param.mainTarget; } }

    /// <summary>
    /// The skill getters return -1 while no skill is loaded, that is before OnEnter or when the
    /// lookup there gave null.
    /// </summary>
    public int skillType
    {
        get
        {
            return skill != null ? (int)skill.SKILL_TYPE : -1;
        }
    }

    public int skillSubType
    {
        get
        {
            return skill != null ? (int)skill.SKILL_SUBTYPE : -1;
        }
    }

    public int SkillID
    {
        get
        {
            return skill != null ? (int)skill.SKILL_ID : -1;
        }
    }

    public SkillProperty SkillProperty
    {
        get { return skill; }
    }

    public Vector3 MainTargetPosition { get { return param.targetPos; } }

    /// <summary>
    /// Filled in OnEnter from the skill's ability list; Const.InvalidID when the state has no
    /// skill.
    /// </summary>
    public int moveAbilityID { get; protected set; }

    public int AngleFromTarget { get { return param.angleFromTarget; } }

    /// <summary>
    /// Reset to false in OnEnter; while true, OnUpdate lets projectile managers run only if the
    /// main target holds a reflect for this instance.
    /// </summary>
    public bool IsCanceled { get; set; }


    public SkillState(Actor _actor, StateManager[] _curStateManager, int actionCode) : base(_actor, _curStateManager, actionCode)
    {
        moveAbilityID = Const.InvalidID;
    }

    public override void OnEnter(int _atkCode)
    {
        IsCanceled = false;
        skill = actor.parent.property.propertyPack.skillProperty[_atkCode];

        moveAbilityID = skill != null ? Ability.GetMoveAbilityId(skill.abilityList) : Const.InvalidID;

        base._OnEnter(_atkCode, skill != null ? skill.ACTOR_NAME : string.Empty, string.Empty, 0f);
        // The parameter is reset after entering, so InstanceID, MainTargetID and AngleFromTarget
        // read -1, -1 and 0 until SetParameter supplies a new one; targetPos keeps its previous
        // value.
        param.clear();

        // When a Nexus casts a skill of subtype 6, the single-mode tower state destroys its team's
        // shield, provided that UI and its tower state exist.
        if (actor.parent.UnitType == GameEntityMajorType.Entity_Nexus && skill != null && skill.SKILL_SUBTYPE == 6)
        {
            var singleMode = MainSystem.ui.Get<SingleModeGame>();
            if (singleMode != null && singleMode.towerState != null)
            {
                singleMode.towerState.DestroyShield(actor.parent.team);
            }
        }
    }

    public override void OnUpdate()
    {
        // 0 keeps the state running; 1, 2 and 3 choose the removal below. The checks run in order,
        // so a support unit casting a SUMMON_DEATH skill gets 1, not 2.
        int _endEvent = 0;

        if (IsPlayingAnimation(currAnim) == false)
        {
            // skill is read without a null check here, so OnUpdate expects OnEnter to have found a
            // skill.
            if (skill.SKILL_SUBTYPE == (int)eSkillSubType.SUMMON_DEATH)
            {
                _endEvent = 1;
            }
            else if (skill.SKILL_SUBTYPE == (int)eSkillSubType.DISPEL_DEATH)
            {
                _endEvent = 3;
            }
            else if (actor.parent.UnitType == GameEntityMajorType.Entity_Support || actor.parent.UnitType == GameEntityMajorType.Entity_UniqueSupport)
            {
                _endEvent = 2;
            }
        }

        // Update messages go to every message data entry each frame, but only while the actor has
        // an animation state.
        if (actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for (int i = 0, count = actor.messageDatas.Length; i < count; i++)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Update);
            }
        }

        for (int s = 0; s < stateMgr.Length; s++)
        {
            if (stateMgr[s] is SkillStateManager)
            {
                // Skill managers run only while the parent's attackContainer still holds this
                // cast's instance id.
                if (actor.parent.attackContainer.ContainsKey(param.instanceId))
                {
                    stateMgr[s].RunEvent();
                }
            }
            else if (stateMgr[s] is ProjectileStateManager)
            {
                if (!IsCanceled)
                {
                    stateMgr[s].RunEvent();
                }
                else
                {
                    // A canceled cast keeps its projectiles running only when the main target
                    // still exists and has a reflect registered for this instance.
                    var target = UnitManager.GetUnit(param.mainTarget);
                    if (target && target.GetReflect(param.instanceId) != null)
                    {
                        stateMgr[s].RunEvent();
                    }
                }
            }
            else
            {
                stateMgr[s].RunEvent();
            }
        }

        // With no end event and IsPlayingAnimation on an empty name reporting false, the actor
        // goes back to walking if it is moving, otherwise to waiting with the current attack code.
        if (_endEvent == 0 && IsPlayingAnimation(string.Empty) == false)
        {
            if (actor.currSpeed > 0f)
            {
                actor.PlayAction(Parameter.walk, 0, false);
            }
            else
            {
                actor.PlayAction(Parameter.wait, atkCode, false);
            }
        }

        switch (_endEvent)
        {
            // Cases 1 and 2 act the same: the death is reserved, then an HP change of
            // float.MaxValue is sent from the entity to itself; case 3 also passes the skill id.
            case 1:
                actor.parent.reserveDeath = true;
                UnitManager.UpdateGameEntityHp(-1, actor.parent.EntityID, float.MaxValue, 0, actor.parent.EntityID);
                break;

            case 2:
                actor.parent.reserveDeath = true;
                UnitManager.UpdateGameEntityHp(-1, actor.parent.EntityID, float.MaxValue, 0, actor.parent.EntityID);
                break;

            case 3:
                actor.parent.reserveDeath = true;
                UnitManager.UpdateGameEntityHp(-1, actor.parent.EntityID, float.MaxValue, skill.SKILL_ID, actor.parent.EntityID);
                break;
        }
    }

    public override void OnExit()
    {
        if (actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for (int i = 0, count = actor.messageDatas.Length; i < count; i++)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Exit);
            }
        }

        // Support units, and skills with the IGNORE_SHIELD subtype, fire the first
        // EffectStateManager once with true; the break keeps later effect managers from running.
        if (actor.parent.UnitType.IsSupport() ||
            (this.SkillProperty != null && this.SkillProperty.SKILL_SUBTYPE.Value == (int)eSkillSubType.IGNORE_SHIELD))
        {
            for (var s = 0; s < stateMgr.Length; s++)
            {
                if (stateMgr[s] is EffectStateManager)
                {
                    stateMgr[s].RunEvent(true);
                    break;
                }
            }
        }

        // 가변타수 지원 처리
        if (skill != null)
        {
            // Hits still owed are the configured count minus projectiles already created. Example:
            // HIT_COUNT 5 with 3 created gives OnHitImmediate(id, 2); a variable trigger takes its
            // count from SKILL_PARAM1 instead; 0 or fewer left sends nothing.
            var hitCount = (int)skill.HIT_COUNT;
            if (skill.SKILLTRIGGER_ID % 100 == (int)ProjectileType.Variable)
            {
                hitCount = (int)skill.SKILL_PARAM1;
            }
            var remainCount = hitCount - Projectile.GetCreatedCount(InstanceID);
            if (remainCount > 0)
            {
                actor.parent.OnHitImmediate(InstanceID, remainCount);
            }
        }

        // The Contains check keeps each instance id in completedSkillList at most once.
        if (!actor.parent.completedSkillList.Contains(InstanceID))
        {
            actor.parent.completedSkillList.Add(InstanceID);
        }
    }

    public override void SetParameter(IFSMParameter param)
    {
        // The interface is unboxed into the struct field, so any other IFSMParameter type throws
        // InvalidCastException, and later changes to the caller's copy do not reach this state.
        this.param = (SkillParameter)param;
    }

    public override void OnDrawGizmos()
    {
        if (skill == null)
            return;

        // SKILLTRIGGER_ID is read by decimal digits: thousands and up give the type, the hundreds
        // digit the owner. Example: 3405 gives type 3 and owner 4.
        int _type = skill.SKILLTRIGGER_ID / 1000;
        int _owner = (skill.SKILLTRIGGER_ID / 100) % 10;

        switch (_type)
        {
            case (int)eSkillType.CLASS_1:
            case (int)eSkillType.CLASS_2:
                {
                    if (_owner == 3)
                    {
                        Unit target = UnitManager.GetUnit(param.mainTarget);

                        if (target != null)
                        {
                            Vector3 dir = target.position - actor.parent.position;
                            dir.Normalize();

                            Vector3 basePos = target.position;

                            // Vector3.Angle is unsigned (0 to 180 degrees), measured from world
                            // back; the X and Z damage offsets are both turned by it about the up
                            // axis.
                            float angle = Vector3.Angle(Vector3.back, dir);

                            // For owner 3 the green wire sphere of DAMAGE_RADIUS is centred on the
                            // target's position plus the rotated offsets.
                            Vector3 pos = basePos +
                                (Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(skill.DAMAGE_OFFSETX, 0f, 0f)) +
                                (Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(0f, 0f, skill.DAMAGE_OFFSETZ));


                            Gizmos.color = Color.green;
                            Gizmos.DrawWireSphere(pos, skill.DAMAGE_RADIUS);
                            Gizmos.color = Color.white;
                        }
                    }
                }
                break;

            case (int)eSkillType.CLASS_3:
            case (int)eSkillType.CLASS_4:
                {
                    if (_owner == 4)
                    {
                        Unit target = UnitManager.GetUnit(param.mainTarget);

                        // Without a live target the direction falls back to the parent's
                        // positionTarget.
                        Vector3 dir = target != null ? target.position - actor.parent.position : actor.parent.positionTarget - actor.parent.position;
                        dir.Normalize();

                        Vector3 basePos = actor.parent.position;

                        float angle = Vector3.Angle(Vector3.back, dir);

                        Vector3 pos = basePos +
                            (Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(skill.DAMAGE_OFFSETX, 0f, 0f)) +
                            (Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(0f, 0f, skill.DAMAGE_OFFSETZ));

                        // The two lines outline a sector from the offset point: length
                        // DAMAGE_RADIUS, turned half of DAMAGE_WIDTH each way. Example: width 60
                        // draws edges at -30 and +30 degrees from dir.
                        Vector3 leftPos = pos + (Quaternion.AngleAxis((skill.DAMAGE_WIDTH * 0.5f) * -1f, Vector3.up) * dir) * (skill.DAMAGE_RADIUS);
                        Vector3 rightPos = pos + (Quaternion.AngleAxis((skill.DAMAGE_WIDTH * 0.5f) * 1f, Vector3.up) * dir) * (skill.DAMAGE_RADIUS);

                        Gizmos.color = Color.green;
                        Gizmos.DrawLine(pos, leftPos);
                        Gizmos.DrawLine(pos, rightPos);
                        Gizmos.color = Color.white;
                    }
                }
                break;
        }
    }
}
