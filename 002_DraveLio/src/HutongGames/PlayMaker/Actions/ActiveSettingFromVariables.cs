/*
 * Looks up a GameObject variable by name on the owning FSM, reports each lookup's success through
 * SwitchTransition and sets the found object's active state.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("Active Setting From Variables")]
	public class ActiveSettingFromVariables : BranchBase
	{
		private GameObject target;

		public FsmString name;

		public FsmBool isActive;

		public override void OnEnter()
		{
			if (PLAY_MAKER_FSM == null)
			{
				Finish();
				return;
			}
			FsmGameObject fsmGameObject = PLAY_MAKER_FSM.FsmVariables.GetFsmGameObject(name.Value);
			// Called twice when the variable exists: false stops at a missing variable, while a
			// found variable holding null ends with false.
			SwitchTransition(fsmGameObject != null);
			if (fsmGameObject == null)
			{
				Finish();
				return;
			}
			target = fsmGameObject.Value;
			SwitchTransition(target != null);
			if (target == null)
			{
				Finish();
				return;
			}
			target.SetActive(isActive.Value);
			Finish();
		}

		public override void OnUpdate()
		{
		}

		public override void OnExit()
		{
		}
	}
}
