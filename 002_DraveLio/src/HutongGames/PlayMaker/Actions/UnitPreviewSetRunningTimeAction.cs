/*
 * Sets how long the unit preview popup runs, by finding the popup once through its clone name and
 * calling SetRunningTime with RunningTime. It finishes right away, whether or not a popup was
 * found.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("UnitPreview Set RunTime Action")]
	public class UnitPreviewSetRunningTimeAction : FsmStateAction
    {
        UnitPreviewPlayerPopup player;
        /// <summary>
        /// Passed to the popup as is. It is 10.0 unless changed in the editor, since Reset does not
        /// set it.
        /// </summary>
        public float RunningTime = 10.0f;

        public override void Reset()
		{
			base.Reset();
		}

	    public override void OnEnter()
	    {
            if (player == null )
            {
                GameObject popup = GameObject.Find("UnitPreviewPlayer_Popup(Clone)");
                if (popup != null)
                    player = popup.GetComponent<UnitPreviewPlayerPopup>();
            }

            // If the popup is absent or destroyed, the running time is not sent anywhere.
            if (player)
                player.SetRunningTime(RunningTime);

            

			Finish();
		}


		public override void OnUpdate()
		{
			base.OnUpdate();
		}
	}
}
