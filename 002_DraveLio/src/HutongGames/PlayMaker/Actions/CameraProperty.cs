/*
 * Passes _maxTime to the active follow camera's SetCameraProperty on entry and finishes
 * immediately; when no camera is active it finishes without changing anything, and OnUpdate and
 * OnExit do nothing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Starwars Spawn Entity")]
    [Tooltip("Camera Property")]
    public class CameraProperty : FsmStateAction
    {
        public float _maxTime;

        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {
            FollowCamera camera = FollowCamera.Active;

            if (camera != null)
            {
                camera.SetCameraProperty(_maxTime);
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
