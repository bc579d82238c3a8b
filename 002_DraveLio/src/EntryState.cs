/*
 * Animation state for an actor's entry. It plays the entry clip, which may be overridden per
 * actor, and once the clip ends it hands off to walk or wait depending on the actor's speed. Until
 * the parent has woken and an animation state exists, the base update logic runs instead.
 */
using UnityEngine;

public class EntryState : FSMManager
{
	public EntryState(Actor _actor, StateManager[] _curStateManager, int actionCode)
		: base(_actor, _curStateManager, actionCode)
	{
		defaultAnimName = "entry";
		// SetOverrideAnim may swap the default name for an actor-specific clip.
		defaultAnimName = SetOverrideAnim(actor.animationCtrl, defaultAnimName);
	}

	public override void OnEnter(int _atkCode)
	{
		_OnEnter(_atkCode, defaultAnimName, "entry");
		// One update runs at once, so the state is checked on the frame it is entered.
		_OnUpdate(autoChangeWait: true);
	}

	public override void OnUpdate()
	{
		if (!(actor == null) && !(actor.parent == null) && actor.parent.wasWakeUp && !(actor.currentAnimationState == null))
		{
			if (!IsPlayingAnimation() || !(actor.currentAnimationState.time <= actor.currentAnimationState.length))
			{
				if (actor.currSpeed > 0f)
				{
					actor.PlayAction(Parameter.walk);
				}
				else
				{
					actor.PlayAction(Parameter.wait);
				}
			}
		}
		else
		{
			_OnUpdate(autoChangeWait: true);
		}
	}

	public override void OnExit()
	{
		// Runs each message hook's Exit callback, then fires every state manager's event with
		// true.
		if (actor != null && actor.currentAnimationState != null && actor.messageDatas != null)
		{
			int i = 0;
			for (int num = actor.messageDatas.Length; i < num; i++)
			{
				actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Exit);
			}
		}
		if (stateMgr != null)
		{
			for (int j = 0; j < stateMgr.Length; j++)
			{
				stateMgr[j].RunEvent(true);
			}
		}
	}
}
