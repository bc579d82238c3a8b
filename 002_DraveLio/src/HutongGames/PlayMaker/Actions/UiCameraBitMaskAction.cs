/*
 * Swaps the event receiver mask of a chosen UICamera for uiMask on entering the state, and puts
 * the earlier mask back on exit. The value saved in OnEnter is what OnExit restores, so the two
 * calls must come in that order on the same instance.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("Camera Unit")]
	public class UiCameraBitMaskAction : FsmStateAction
	{
        public int uiMask;
        /// <summary>
        /// Mask that was in place before OnEnter changed it, kept so OnExit can put it back.
        /// </summary>
        int uiMaskDefault;
        public GameObject UiCameraGO;
        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
        {
            UICamera ui = UiCameraGO.GetComponent<UICamera>();

            // LayerMask is a struct, so it is read out, changed and assigned back; editing the
            // copy alone would leave the camera unchanged.
            LayerMask eventMask = ui.eventReceiverMask;
            uiMaskDefault = eventMask.value;

            // uiMask is a layer bit field: a value of 32 (bit 5) sends events only to objects on
            // layer 5.
            eventMask.value = uiMask;
            ui.eventReceiverMask = eventMask;

            Finish();
        }


        public override void OnUpdate()
        {
            base.OnUpdate();
        }



        public override void OnExit()
        {
            UICamera ui = UiCameraGO.GetComponent<UICamera>();

            LayerMask eventMask = ui.eventReceiverMask;

            eventMask.value = uiMaskDefault;
            ui.eventReceiverMask = eventMask;
        }
	}
}
