/*
 * Runs a timed camera move toward a target position. OnEnter hands the curve, duration and start
 * time to the active follow camera and sets its pick position. OnUpdate then polls until the
 * camera reports its time is over, a tutorial game has ended, or a timeout passes. When isRevert
 * is set, camera properties are reset once, on completion or on exit, whichever comes first.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Camera Move")]
    [ActionCategory("Starwars Spawn Entity")]
    public class CameraMove : FsmStateAction
    {
        public FsmVector3 pos = null;
        public FsmAnimationCurve curve = null;
        public float maxTime = 0f;
        public float prevElapsedTime;
        public bool isRevert = false;

        private bool isReverted = false;
        private float elapsedTime = 0f;
        
        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {
            // Reset before the camera check, so each entry counts from zero even if it returns
            // early.
            elapsedTime = 0f;
            FollowCamera camera = FollowCamera.Active;
            
            if (camera == null)
            {
                return;
            }

            var game = MainSystem.ui.Get<SingleModeGame>();
            if (game != null)
            {
                Vector3 new_vec = new Vector3();
                
                // Each axis is scaled by the game's PosReverse and written back into pos; e.g. pos
                // (2, 1, 5) with PosReverse (-1, 1, 1) becomes (-2, 1, 5).
                new_vec.x = pos.Value.x * game.PosReverse.x;
                new_vec.y = pos.Value.y * game.PosReverse.y;
                new_vec.z = pos.Value.z * game.PosReverse.z;
                
                pos.Value = new_vec;
            }
            
            camera.SetCameraPropety(curve.curve, maxTime, prevElapsedTime);
            camera.SetPickPosition(pos.Value);

            isReverted = false;
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();

            FollowCamera camera = FollowCamera.Active;

            if (camera == null)
            {
                Finish();
                return;
            }

            var game = MainSystem.ui.Get<TutorialGame>();
            if (game != null && game.isGameOver)
            {
                Finish();
                return;
            }
            
            if (camera.IsTimeOver)
            {
                CheckRevert();
                base.Finish();
            }

            this.elapsedTime += TimerManager.deltaTime;

            // Fallback end three seconds past maxTime; e.g. maxTime 2 finishes once elapsed passes
            // 5.
            if (this.elapsedTime > maxTime + 3.0f)
            {
                base.Finish();
            }
        }
        
        public override void OnExit()
        {
            CheckRevert();
        }

        private void CheckRevert()
        {
            FollowCamera camera = FollowCamera.Active;
            
            if (camera == null)
            {
                return;
            }
            
            // isReverted stops the completion in OnUpdate and the later OnExit from resetting the
            // camera twice.
            if (isRevert && !isReverted)
            {
                camera.ResetCameraPropety();
                isReverted = true;
            }
        }

    }
}
