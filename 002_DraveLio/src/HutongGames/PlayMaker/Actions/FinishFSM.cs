/*
 * Stops the whole FSM as soon as this state is entered.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.StateMachine)]
	[Tooltip("Stop this FSM. If this FSM was launched by a Run FSM action, it will trigger a Finish event in that state.")]
	[Note("Stop this FSM. If this FSM was launched by a Run FSM action, it will trigger a Finish event in that state.")]
	public class FinishFSM : FsmStateAction
	{
		public override void OnEnter()
		{
			// Finish is not called here; stopping the FSM ends this state.
			Fsm.Stop();
		}
	}
}
