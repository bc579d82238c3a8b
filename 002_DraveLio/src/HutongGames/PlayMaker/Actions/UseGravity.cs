/*
 * Sets whether a GameObject's Rigidbody is affected by gravity, once on entry. The object defaults
 * to the FSM owner. Component lookups are cached through ComponentAction, so the same object is
 * not searched again.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics)]
	[Tooltip("Sets whether a Game Object's Rigidy Body is affected by Gravity.")]
	public class UseGravity : ComponentAction<Rigidbody>
	{
		[RequiredField]
		[CheckForComponent(typeof(Rigidbody))]
		public FsmOwnerDefault gameObject;
		
		[RequiredField]
		public FsmBool useGravity;

		public override void Reset()
		{
			gameObject = null;
			// With the default of true, the Rigidbody falls under gravity after the action runs.
			useGravity = true;
		}

	    public override void OnEnter()
		{
			DoUseGravity();
			
			Finish();
		}
		
		void DoUseGravity()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			// The Rigidbody property comes from this cache, so gravity is set only when
			// UpdateCache succeeds for go.
			if (UpdateCache(go))
			{
				rigidbody.useGravity = useGravity.Value;
			}
		}
		
	}
}
