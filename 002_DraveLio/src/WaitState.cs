/*
 * Idle state for an actor: on entry it stops movement and picks the wait motion, and OnUpdate runs
 * the shared update with false.
 */
using UnityEngine;

public class WaitState : FSMManager
{
    public WaitState(Actor _actor, StateManager[] _curStateManager, int actionCode) : base(_actor, _curStateManager,
        actionCode)
    {
    }

    public override void OnEnter(int _atkCode)
    {
        UpdateMotion(_atkCode);

        actor.parent.SetMoveDirection(Vector3.zero, false, true);
    }

    public override void OnUpdate()
    {
        _OnUpdate(false);
    }

    /// <summary>
    /// Passes an empty name instead of "wait" in two cases: a ClampForever animation is playing
    /// while the actor has a target or came from EntryState, or the skill property sets
    /// CLAMP_FOREVER to 1. forcePlayWait overrides both and is reset after each call.
    /// </summary>
    public void UpdateMotion(int _atkCode = 0)
    {
        var l_bWrapModeForever = true;
        if (actor.currentAnimationState != null)
        {
            if (actor.parent.selectTarget > 0 || actor.prevFSM is EntryState)
            {
                // NOTICE: 여기서 특수처리.
                if (actor.currentAnimationState.wrapMode == WrapMode.ClampForever)
                {
                    l_bWrapModeForever = false;
                }
            }
        }

        var _sp = actor.parent.property.propertyPack.skillProperty[_atkCode];
        if (_sp != null)
        {
            if (_sp.CLAMP_FOREVER == 1) l_bWrapModeForever = false;
        }

        base._OnEnter(_atkCode, !l_bWrapModeForever && !actor.forcePlayWait ? string.Empty : "wait");

        actor.forcePlayWait = false;
    }
}
