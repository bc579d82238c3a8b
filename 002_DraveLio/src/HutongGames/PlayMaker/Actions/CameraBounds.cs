/*
 * Pushes one fixed four-component bound from the state machine onto the active follow camera and
 * finishes on the same frame. The same values go to the Min, Max and All modes, so one action sets
 * every mode at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Camera Bounds")]
    [ActionCategory("Starwars Spawn Entity")]
    public class CameraBounds : FsmStateAction
    {
        
        public Vector4 bounds;
        
        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {
            FollowCamera camera = FollowCamera.Active;

            // When no camera is active, nothing is changed, but the action still finishes.
            if (camera != null)
            {
                camera.SetBounds(FollowCamera.eMode.Min, bounds.x , bounds.y , bounds.z , bounds.w);
                camera.SetBounds(FollowCamera.eMode.Max, bounds.x , bounds.y , bounds.z , bounds.w);
                camera.SetBounds(FollowCamera.eMode.All, bounds.x , bounds.y , bounds.z , bounds.w);
            }

            base.Finish();
        }
        
        public override void OnUpdate()
        {
            
        }
        
        public override void OnExit()
        {
            
        }
    }
}
