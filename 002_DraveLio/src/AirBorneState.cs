/*
 * Airborne FSM state: it enters with the default animation name, then immediately stops the
 * actor's animation.
 */
using UnityEngine;

public class AirBorneState : FSMManager
{
	public AirBorneState(Actor _actor, StateManager[] _curStateManager, int actionCode) 
		: base(_actor, _curStateManager, actionCode)
	{
	}

	public override void OnEnter(int _atkCode)
	{
		base._OnEnter(_atkCode, defaultAnimName, string.Empty, 0f);
		actor.animation.Stop();
	}

	public override void OnUpdate()
	{
		base._OnUpdate(false);
	}
}
