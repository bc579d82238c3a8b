/*
 * PlayMaker action that finds every active Rigidbody in the loaded scenes and calls WakeUp on
 * each, once on entry and again on every update when everyFrame is set.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Physics)]
	[Tooltip("Rigid bodies start sleeping when they come to rest. This action wakes up all rigid bodies in the scene. E.g., if you Set Gravity and want objects at rest to respond.")]
  public class WakeAllRigidBodies : FsmStateAction
  {
    public override void Reset()
    {
			everyFrame = false;
    }

    public override void OnEnter()
    {
      bodies = UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
      DoWakeAll();
      // Finishing only when everyFrame is false keeps the state running, so OnUpdate repeats the
      // wake.
      if (everyFrame == false)
        Finish();
    }

    public override void OnUpdate()
    {
      DoWakeAll();
    }

    private void DoWakeAll()
    {
      // Querying again on each call picks up bodies created since the last frame.
      bodies = UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
		  if (bodies != null)
      {
        Rigidbody[] array = bodies;
        foreach (Rigidbody rigidbody in array)
        {
          rigidbody.WakeUp();
        }
      }
    }

    public bool everyFrame;

    private Rigidbody[] bodies;
  }
}
