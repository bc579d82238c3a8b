/*
 * PlayMaker action that turns the main UI camera's touch events back on when its state is entered,
 * then finishes at once. It is the counterpart of UICameraEventOFF.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Starwars Spawn Entity")]
    [Tooltip("Camera Touch Event ON")]
    public class UICameraEventON : FsmStateAction
    {
        public override void Reset()
        {
            base.Reset();
        }
        public override void OnEnter()
        {
            // Without a UI camera, nothing changes, but Finish still runs so the state can move
            // on.
            if (MainSystem.ui.camera != null)
                NGUIExtentsion.EnableEventMask(MainSystem.ui.camera, true);

            Finish();
        }


        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override void OnExit()
        {
        }
    }
}
