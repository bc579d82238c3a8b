/*
 * Looks up the open unit preview popup by its instantiated object name, closes it, then finishes.
 * If no popup is found, nothing happens.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
    [Tooltip("UnitPreview Close Player Action")]
    public class UnitPreviewClosePlayerAction : FsmStateAction
    {
        /// <summary>
        /// Kept between entries so the scene search runs only when no live popup is cached.
        /// </summary>
        UnitPreviewPlayerPopup player;
        public override void Reset()
		{
			base.Reset();
		}

        public override void OnEnter()
        {
            // Unity's null check is also true for a destroyed popup, so a closed and recreated
            // popup is found again.
            if (player == null )
            {
                GameObject popup = GameObject.Find("UnitPreviewPlayer_Popup(Clone)");
                if (popup != null)
                    player = popup.GetComponent<UnitPreviewPlayerPopup>();
            }
            
            // Unity's bool conversion for objects skips a missing or destroyed component.
            if(player)
                player.Close();

			Finish();
		}


		public override void OnUpdate()
		{
			base.OnUpdate();
		}
	}
}
