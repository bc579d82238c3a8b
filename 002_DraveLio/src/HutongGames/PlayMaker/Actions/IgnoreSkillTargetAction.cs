/*
 * Tells the player's skill control system in the tutorial UI to ignore targets of targetType, then
 * finishes; without that UI or system nothing changes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	//System
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("IgnoreSkillTargetAction")]
	public class IgnoreSkillTargetAction : FsmStateAction
	{
		public GameEntityMajorType targetType;
		
		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			TutorialGame ui = MainSystem.ui.Get<TutorialGame>();
			if(ui != null)
			{
				SkillControlSystem js = ui.GetSkillControlSystem(UnitManager.playerEntityID);
				if(js != null)
				{
					// This action has no OnExit, so the setting stays on the system after the
					// state ends.
					js.IgnoreTargetType = targetType;
				}
			}

			Finish();
		}
	}
}
