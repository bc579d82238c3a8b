/*
 * Places the active follow camera at a fixed position on entry and finishes the same frame. When
 * the single-mode game exists, the vector is first scaled per axis by its PosReverse. The result
 * is then used both to initialize the camera and as its pick position.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("Camera Position")]
    [ActionCategory("Starwars Spawn Entity")]
    public class CameraPosition : FsmStateAction
    {
        
        public FsmVector3 pos;
        
        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {
            FollowCamera camera = FollowCamera.Active;
            if (camera != null)
            {
                var game = MainSystem.ui.Get<SingleModeGame>();
                if (game != null)
                {
                    Vector3 new_vec = new Vector3();
                
                    // Component-wise product written back into pos; e.g. (3, 0, -4) times (1, 1,
                    // -1) gives (3, 0, 4).
                    new_vec.x = pos.Value.x * game.PosReverse.x;
                    new_vec.y = pos.Value.y * game.PosReverse.y;
                    new_vec.z = pos.Value.z * game.PosReverse.z;
                
                    pos.Value = new_vec;
                }
                
                camera.Initialize(pos.Value);
                camera.SetPickPosition(pos.Value);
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
