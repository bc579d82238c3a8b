/*
 * PlayMaker action that wakes the Rigidbody on a chosen GameObject once on entering the state,
 * then finishes immediately.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics)]
	[HutongGames.PlayMaker.Tooltip("Forces a Game Object's Rigid Body to wake up.")]
  public class WakeUp : ComponentAction<Rigidbody>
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
      // UseOwner targets the FSM's owner, and otherwise the GameObject stored in the field is
      // used. The wake runs only when UpdateCache succeeds for that object.
      var go = (this.gameObject.OwnerOption == OwnerDefaultOption.UseOwner) ? this.Owner : this.gameObject.GameObject.Value;
      if (UpdateCache(go))
      {
        rigidbody.WakeUp();
      }
    }
   
		[RequiredField]
		[CheckForComponent(typeof(Rigidbody))]
		public FsmOwnerDefault gameObject;
  }
}
