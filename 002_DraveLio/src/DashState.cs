/*
 * FSM state that plays the dash animation, or the controller's override for it, and runs the
 * shared update with false.
 */
using UnityEngine;

public class DashState : FSMManager
{
	public DashState(Actor _actor, StateManager[] _curStateManager, int actionCode) : base(_actor, _curStateManager, actionCode)
	{
		defaultAnimName = "dash";
		// The base name is assigned first because SetOverrideAnim receives it as the name to
		// replace.
		defaultAnimName = SetOverrideAnim(actor.animationCtrl, defaultAnimName);
	}
	
	public override void OnEnter(int _atkCode)
	{
		_OnEnter(_atkCode, defaultAnimName, string.Empty, 0);
	}

	public override void OnUpdate()
	{
		_OnUpdate(false);
	}
}
