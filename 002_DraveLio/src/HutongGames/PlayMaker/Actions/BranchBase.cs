using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Base of the actions that branch: SwitchTransition sends the true or the false event to the
	/// FSM that owns the action.
	/// </summary>
	public abstract class BranchBase : FsmStateAction
	{
		[Tooltip("Event sent when the condition holds.")]
		public string trueEvent = "TRUE";

		[Tooltip("Event sent when the condition fails.")]
		public string falseEvent = "FALSE";

		/// <summary>The FSM component running this action; null when there is none.</summary>
		protected PlayMakerFSM PLAY_MAKER_FSM
		{
			get { return Fsm != null ? Fsm.Owner as PlayMakerFSM : null; }
		}

		public override void Reset()
		{
			trueEvent = "TRUE";
			falseEvent = "FALSE";
		}

		protected void SwitchTransition(bool condition)
		{
			string eventName = condition ? trueEvent : falseEvent;
			if (Fsm != null && !string.IsNullOrEmpty(eventName))
			{
				Fsm.Event(eventName);
			}
		}
	}
}
