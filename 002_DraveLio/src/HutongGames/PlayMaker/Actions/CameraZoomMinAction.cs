/*
 * Applies the four public values to the active follow camera's Min mode: rotation angle through
 * SetRotationAngle, then distance, height and field of view through SetZoomData, before finishing
 * in the same frame. Nothing is applied when no camera is active.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Camera Zoom Min")]
    [ActionCategory("Starwars Spawn Entity")]
    public class CameraZoomMinAction : FsmStateAction
    {
        public float Distance = 0;
        public float Height = 0;
        public float Fov = 0;
        public float RotateAngle = 0;
        
        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {
            FollowCamera camera = FollowCamera.Active;
            if (camera != null)
            {
                camera.SetRotationAngle(FollowCamera.eMode.Min, RotateAngle);
                camera.SetZoomData(FollowCamera.eMode.Min, Distance, Height, Fov);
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
