/*
 * PlayMaker action that wakes the Rigidbody2D on the target GameObject once on entering the state,
 * then finishes.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics2D)]
	[Tooltip("Forces a Game Object's Rigid Body 2D to wake up.")]
  public class WakeUp2d : ComponentAction<Rigidbody2D>
  {
		public override void Reset()
    {
      gameObject = null;
    }

    public override void OnEnter()
    {
      DoWakeUp();
      Finish();
    }

    private void DoWakeUp()
    {
      // The FSM resolves the owner-or-specified choice here, and the wake runs only when
      // UpdateCache succeeds for the result.
      var go = Fsm.GetOwnerDefaultTarget(gameObject);
      if (UpdateCache(go))
      {
        rigidbody2d.WakeUp();
      }
    }

		[CheckForComponent(typeof(Rigidbody2D))]
		[RequiredField]
		[Tooltip("The GameObject with a Rigidbody2d attached")]
		public FsmOwnerDefault gameObject;
  }
}
