/*
 * Skill state for a defence reaction. It alternates between two overridable defence animations and
 * runs the actor's state managers each frame, gating attack and projectile events. Once the
 * animation ends it hands the unit to stun, freeze or wait. DefenceData is a separate holder of
 * attacker, defender and skill-instance IDs, each -1 until set.
 */
using UnityEngine;

public class DefenceData
{
    public int attacker_id = -1;
    public int defender_id = -1;
    public int org_skill_instance_id = -1;
    public int remain_hit_count;
}

public class DefenceState : SkillState
{
    string defenceAmimName1;
    string defenceAmimName2;

    public int skillInstanceID { get; set; }

    /// <summary>
    /// Each base name is passed through SetOverrideAnim, and the returned name is kept for OnEnter.
    /// </summary>
    public DefenceState(Actor _actor, StateManager[] _curStateManager, int actionCode) : base(_actor, _curStateManager, actionCode)
    {
        //방어 모션 1
        defenceAmimName1 = "defenceMelee01";
        defenceAmimName1 = SetOverrideAnim(actor.animationCtrl, defenceAmimName1);

        //방어 모션 2
        defenceAmimName2 = "defenceMelee02";
        defenceAmimName2 = SetOverrideAnim(actor.animationCtrl, defenceAmimName2);
    }

    public override void OnEnter(int _atkCode)
    {
        IsCanceled = false;
        skill = actor.parent.property.propertyPack.skillProperty[_atkCode];
        // Without a skill for _atkCode, moveAbilityID falls back to Const.InvalidID.
        moveAbilityID = skill == null ? Const.InvalidID : Ability.GetMoveAbilityId(skill.abilityList);

        //방어 모션 선택
        string defenceAmimName = string.Compare(currAnim, defenceAmimName1, true) != 0 ? defenceAmimName1 : defenceAmimName2;
        //애니메이션 적용 및 오버라이드 받은 모션
        actor.animation.Stop();
        _OnEnter(_atkCode, defenceAmimName, string.Empty, 0f);
        param.clear();
    }

    public override void OnUpdate()
    {
        //애니메이션 OnUpdate 동안의 Event를 실행해줌
        if (actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for (int i = 0, end = actor.messageDatas.Length; i < end; ++i)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Update);
            }
        }
        // Every manager is visited each frame. Skill managers are gated on the attack instance,
        // projectile managers on the defence still holding or the shot coming back by reflect, and
        // all others run unconditionally.
        for (int i = 0; i < stateMgr.Length; ++i)
        {
            if (stateMgr[i] is SkillStateManager)
            {
                //attackContainer에 해당 instance가 들어있을 때만 동작
                if (actor.parent.attackContainer.ContainsKey(param.instanceId))
                    stateMgr[i].RunEvent(false);
            }
            else if (stateMgr[i] is ProjectileStateManager)
            {
                //방어가 안풀렸으면 발사 ok
                if (!IsCanceled)
                {
                    stateMgr[i].RunEvent(false);
                }
                else
                {
                    //풀렸으면 타겟의 reflect에도 자신이 발사하려는 공격의 인스턴스 정보가 들어있는지 체크 (reflect로 돌라온 타입)
                    Unit mainTarget = UnitManager.GetUnit(param.mainTarget);
                    if (mainTarget && mainTarget.GetReflect(param.instanceId) != null)
                    {
                        //reflect로 돌라온 경우엔 발사 ok
                        stateMgr[i].RunEvent(false);
                    }
                }
            }
            //공용 매니저
            else
            {
                stateMgr[i].RunEvent(false);
            }
        }

        // Ability 203 is checked before 211, so a unit holding both goes to stun; with neither it
        // returns to wait.
        if (!IsPlayingAnimation(currAnim))
        {
            if (actor.parent.abilityContainer.ContainsKey(203))
            {
                actor.parent.PlayAction(Parameter.stun, 0, false);
            }
            else if (actor.parent.abilityContainer.ContainsKey(211))
            {
                actor.parent.PlayAction(Parameter.freeze, 0, false);
            }
            else
            {
                actor.parent.PlayAction(Parameter.wait, 0, false);
            }
        }
    }

    public override void OnExit()
    {
        //애니메이션 Exit Event 실행 후 서포트 유닛이면 이펙트 이벤트 실행
        if (actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for (int i = 0, end = actor.messageDatas.Length; i < end; ++i)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Exit);
            }
        }
        // Non-support units stop after the exit events; support units also fire the first
        // EffectStateManager, and only that one.
        if (!actor.parent.UnitType.IsSupport()) return;

        for (int i = 0; i < stateMgr.Length; ++i)
        {
            if (stateMgr[i] is EffectStateManager)
            {
                stateMgr[i].RunEvent(true);
                break;
            }
        }
    }
}
