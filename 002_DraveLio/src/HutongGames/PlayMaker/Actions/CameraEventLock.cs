/*
 * Sets the active follow camera's event zoom lock to isLock on entry and finishes at once; with no
 * active camera it only finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Camera Event Control")]
    [ActionCategory("Starwars Camera Control")]
    public class CameraEventLock : FsmStateAction
    {
        [Tooltip("Camera Event Lock/UnLock")] public bool isLock = false;
        
        public override void OnEnter()
        {
            if (null != FollowCamera.Active)
            {
                FollowCamera.Active.EventCameraZoomLock = isLock;
            }

            base.Finish();
        }
    }
}
