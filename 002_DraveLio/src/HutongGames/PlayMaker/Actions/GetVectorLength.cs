/*
 * Writes the length of a Vector3 variable into a float variable once on state entry, then finishes
 * the action.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Vector3)]
	[Tooltip("Get Vector3 Length.")]
	public class GetVectorLength : FsmStateAction
	{
		public override void Reset()
		{
			vector3 = null;
			storeLength= null;
		}
		
		// Code that runs on entering the state.
		public override void OnEnter() 
		{
			DoVectorLength();

			Finish();
		}
		
		void DoVectorLength()
		{
			if(vector3 != null && storeLength != null)
			{
				// Magnitude is sqrt(x²+y²+z²), so (3, 4, 0) stores 5; when either field is null
				// the stored float keeps its old value.
				storeLength.Value = vector3.Value.magnitude;
				return ;
			}
		}

		public FsmVector3 vector3;
		
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmFloat storeLength;
	}
}
