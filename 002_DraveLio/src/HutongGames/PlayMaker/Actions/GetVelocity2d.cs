/*
 * Follows the same flow as the 3D velocity action but for Rigidbody2D. The velocity is read from
 * the cached body, optionally rotated into the object's local frame, and written to a Vector2
 * variable and to x and y floats. This happens once on entry, or again every frame while
 * everyFrame keeps the action running.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics2D)]
	[Tooltip("Gets the 2d Velocity of a Game Object and stores it in a Vector2 Variable or each Axis in a Float Variable. NOTE: The Game Object must have a Rigid Body 2D.")]
	public class GetVelocity2d : ComponentAction<Rigidbody2D>
	{
		[TooltipAttribute( "The GameObject with the Rigidbody2D attached" )]
		[CheckForComponent(typeof(Rigidbody2D))]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		[UIHint(UIHint.Variable)]
		[TooltipAttribute( "The velocity" )]
		public FsmVector2 vector;
		
		[UIHint(UIHint.Variable)]
		[TooltipAttribute( "The x value of the velocity" )]
		public FsmFloat x;
		
		[UIHint(UIHint.Variable)]
		[TooltipAttribute( "The y value of the velocity" )]
		public FsmFloat y;
		
		[TooltipAttribute( "The space reference to express the velocity" )]
		public Space space;
		
		[TooltipAttribute( "Repeat every frame." )]
		public bool everyFrame;
		
		public override void Reset()
		{
			gameObject = null;
			vector = null;
			x = null;
			y = null;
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
			
			if (UpdateCache(go))
			{
				var velocity = rigidbody2d.linearVelocity;
				
				if (space == Space.Self)
				{ 
				    // The Vector2 widens to a Vector3 with z = 0 for the transform call. Assigning
				    // the result back to the Vector2 drops z, so only the rotated x and y remain.
				    var localVelocity = rigidbody2d.transform.InverseTransformDirection(velocity);
					velocity = localVelocity;
				}
				
				vector.Value = velocity;
				x.Value = velocity.x;
				y.Value = velocity.y;
			}
			
		}
	}
}
