/*
 * On entry, jumps the state machine back to its previously active state after logging that state's
 * name; when there is no previous state it only finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.StateMachine)]
	[Tooltip("Immediately return to the previously active state.")]
	public class GotoPreviousState : FsmStateAction
	{

		public override void Reset()
		{

		}
		
		public override void OnEnter()
		{
			if(Fsm.PreviousActiveState != null)
			{
				Log("Goto Previous State: " + Fsm.PreviousActiveState.Name);
				Fsm.GotoPreviousState();
			}
			
			Finish();
		}
	}
}
