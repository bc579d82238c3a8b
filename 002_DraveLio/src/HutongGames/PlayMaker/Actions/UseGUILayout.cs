/*
 * Sets whether the MonoBehaviour that owns this FSM uses GUILayout, then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Application)]
	[Tooltip("Turn GUILayout on/off. If you don't use GUILayout actions you can get some performace back by turning GUILayout off. This can make a difference on iOS platforms.")]
	public class UseGUILayout : FsmStateAction
	{
		[RequiredField]
		public bool turnOffGUIlayout;
		
		public override void Reset()
		{
			// The default is true, so a newly added action turns GUILayout off.
			turnOffGUIlayout = true;
		}

	    public override void OnEnter()
		{
			// The field says "turn off", while the property says "use", so the value is negated.
			Fsm.Owner.useGUILayout = !turnOffGUIlayout;
			Finish();
		}
	}
}
