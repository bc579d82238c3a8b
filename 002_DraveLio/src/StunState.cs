/*
 * Animation state for a stunned actor, with a default "stun" clip that an actor-specific override
 * may replace.
 */
using UnityEngine;

public class StunState : FSMManager
{
	public StunState(Actor _actor, StateManager[] _curStateManager, int actionCode)
		: base(_actor, _curStateManager, actionCode)
	{
		defaultAnimName = "stun";
		defaultAnimName = SetOverrideAnim(actor.animationCtrl, defaultAnimName);
	}

	public override void OnEnter(int _atkCode)
	{
		_OnEnter(_atkCode, defaultAnimName, "stun", 0.0f);
	}

	public override void OnUpdate()
	{
		_OnUpdate(false);
	}
}
