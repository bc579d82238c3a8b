/*
 * Negates a Vector2 variable once on entry, or again on every frame while the state is active when
 * everyFrame is set.
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Vector2)]
	[Tooltip("Reverses the direction of a Vector2 Variable. Same as multiplying by -1.")]
	public class Vector2Invert : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("The vector to invert")]
		public FsmVector2 vector2Variable;

		[Tooltip("Repeat every frame")]
		public bool everyFrame;

		public override void Reset()
		{
			vector2Variable = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			// (3, -2) becomes (-3, 2).
			vector2Variable.Value *= -1;
			// Without Finish, the action stays active and OnUpdate keeps running.
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			// Each frame flips the sign again, so the value switches between (-3, 2) and (3, -2)
			// on alternate frames.
			vector2Variable.Value *= -1;
		}
	}
}
