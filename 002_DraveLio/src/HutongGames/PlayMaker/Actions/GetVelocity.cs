/*
 * Reads the Rigidbody velocity of the target object, optionally in its local axes, and copies it
 * into a Vector3 variable and three per-axis floats. OnEnter does one read and finishes, unless
 * everyFrame keeps the action alive so OnUpdate repeats the read each frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics)]
	[Tooltip("Gets the Velocity of a Game Object and stores it in a Vector3 Variable or each Axis in a Float Variable. NOTE: The Game Object must have a Rigid Body.")]
	public class GetVelocity : ComponentAction<Rigidbody>
	{
		[CheckForComponent(typeof(Rigidbody))]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		public FsmVector3 vector;
		
		[UIHint(UIHint.Variable)]
		public FsmFloat x;
		
		[UIHint(UIHint.Variable)]
		public FsmFloat y;
		
		[UIHint(UIHint.Variable)]
		public FsmFloat z;
		
		
		public Space space;
		public bool everyFrame;
		
		public override void Reset()
		{
			gameObject = null;
			vector = null;
			x = null;
			y = null;
			z = null;
			space = Space.World;
			everyFrame = false;
		}
		
		public override void OnEnter()
		{	
			DoGetVelocity();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		
		public override void OnUpdate()
		{
			DoGetVelocity();

		}
		
		void DoGetVelocity()
		{	
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// Nothing is written when UpdateCache does not report a usable Rigidbody on the
			// resolved object.
			if (UpdateCache(go))
			{
				Vector3 v = rigidbody.linearVelocity;
			
				if (space == Space.Self)
				{
					// InverseTransformDirection applies only rotation: for an object turned 90°
					// about Y, world velocity (1, 0, 0) becomes local (0, 0, 1).
					v = go.transform.InverseTransformDirection(v);
				}
			
				vector.Value = v;
				x.Value = v.x;
				y.Value = v.y;
				z.Value = v.z;
			}
		}
	}
}
