/*
 * Runs a unit's reflect (defence) skill state, which is entered with a skill code, alternates
 * between two defence animations, and drives the state managers it inherits each frame. OnEnter
 * picks the animation and starts the skill, OnUpdate forwards events until that animation ends and
 * then hands control to stun, freeze or wait, and OnExit sends exit messages and, for support
 * units, fires one effect event.
 */
using UnityEngine;

public class ReflectState : SkillState
{
    private const int AbilityStun = 203;
    private const int AbilityFreeze = 211;

    private string reflectAmimName1;
    private string reflectAmimName2;

    public int skillInstanceID { get; set; }

    /// <summary>
    /// Both defence clip names are resolved through SetOverrideAnim once here, so OnEnter compares
    /// and plays the actor's override names rather than the base names.
    /// </summary>
    public ReflectState(Actor _actor, StateManager[] _curStateManager, int actionCode) : base(_actor, _curStateManager, actionCode)
    {
        reflectAmimName1 = "defence01";
        reflectAmimName1 = SetOverrideAnim(actor.animationCtrl, reflectAmimName1);

        reflectAmimName2 = "defence02";
        reflectAmimName2 = SetOverrideAnim(actor.animationCtrl, reflectAmimName2);
    }

    #region 外部调用函数
    //OnEnter
    public override void OnEnter(int _atkCode)
    {
        IsCanceled = false;
        skill = actor.parent.property.propertyPack.skillProperty[_atkCode];
        //获取移动的技能ID
        moveAbilityID = (skill == null) ? Const.InvalidID : Ability.GetMoveAbilityId(skill.abilityList);

        // Case-insensitive check against the current clip: if the last clip was not defence01 this
        // plays defence01, otherwise defence02, so back-to-back reflects alternate between the
        // two.
        string animName = string.Compare(currAnim, reflectAmimName1, true) != 0 ? reflectAmimName1 : reflectAmimName2;
        actor.animation.Stop();
        _OnEnter(_atkCode, animName, string.Empty, 0f);
        param.clear();
    }

    //OnUpdate
    public override void OnUpdate()
    {
        if(actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for(int i = 0, max = actor.messageDatas.Length; i < max; i++)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Update);
            }
        }

        // Skill managers run only while the attack instance is still in the parent's
        // attackContainer. Projectile managers run freely until the skill is canceled, and after
        // that only while the main target still holds a reflect entry for that instance. Every
        // other manager runs every frame.
        for(int i = 0; i < stateMgr.Length; i++)
        {
            var state = stateMgr[i];
            if(state is SkillStateManager)
            {
                if(actor.parent.attackContainer.ContainsKey(param.instanceId))
                {
                    state.RunEvent(false);
                }
            }
            else if(state is ProjectileStateManager)
            {
                if(IsCanceled == false)
                {
                    state.RunEvent(false);
                }
                else
                {
                    var target = UnitManager.GetUnit(param.mainTarget);

                    if (target && target.GetReflect(param.instanceId) != null)
                    {
                        state.RunEvent(false);
                    }
                }
            }
            else
            {
                state.RunEvent(false);
            }
        }

        // Once the clip stops, the next action is chosen in priority order: stun if ability 203 is
        // present, then freeze for 211, otherwise wait.
        if(IsPlayingAnimation(currAnim) == false)
        {
            if(actor.parent.abilityContainer.ContainsKey(AbilityStun))
            {
                actor.parent.PlayAction(Parameter.stun, 0, false);
            }
            else if(actor.parent.abilityContainer.ContainsKey(AbilityFreeze))
            {
                actor.parent.PlayAction(Parameter.freeze, 0, false);
            }
            else
            {
                actor.parent.PlayAction(Parameter.wait, 0, false);
            }
        }
    }

    //OnExit
    public override void OnExit()
    {
        if(actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for(int i = 0, max = actor.messageDatas.Length; i < max; i++)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Exit);
            }
        }

        // Only support unit types go on to fire an effect event. Only the first EffectStateManager
        // found is run, with true, and the loop stops there.
        if(actor.parent.UnitType.IsSupport() == false)
        {
            return;
        }

        for(int i = 0; i < stateMgr.Length; i++)
        {
            if(stateMgr[i] is EffectStateManager)
            {
                stateMgr[i].RunEvent(true);
                break;
            }
        }
    }
    #endregion
}
