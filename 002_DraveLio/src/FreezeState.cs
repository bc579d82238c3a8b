/*
 * Enters with the default animation, then stops the actor's animation so it holds its pose while
 * frozen.
 */
using UnityEngine;

public class FreezeState : FSMManager
{
	public FreezeState(Actor _actor, StateManager[] _curStateManager, int actionCode) : base(_actor, _curStateManager, actionCode) { }

	public override void OnEnter(int _atkCode)
	{
		_OnEnter(_atkCode, defaultAnimName, string.Empty, 0f);
		actor.animation.Stop();
	}

	public override void OnUpdate()
	{
		_OnUpdate(false);
	}
}
