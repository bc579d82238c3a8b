/*
 * Finds the unit preview popup by its clone name, caching it across entries, and asks it to show
 * the text sequence at index showTextSequence, then finishes. With no popup in the scene, it only
 * finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("UnitPreview Player Text Action")]
	public class UnitPreviewPlayerAction : FsmStateAction
    {
        UnitPreviewPlayerPopup player;
        /// <summary>
        /// Sequence number handed straight to ShowTextSequence; its range is set by the popup.
        /// </summary>
        public int showTextSequence;

        public override void Reset()
		{
			base.Reset();
		}

	    public override void OnEnter()
	    {
            // Searches again only when the cache is empty or holds a destroyed object, because
            // GameObject.Find scans the scene.
            if (player == null)
            {
                GameObject popup = GameObject.Find("UnitPreviewPlayer_Popup(Clone)");
                if (popup != null)
                    player = popup.GetComponent<UnitPreviewPlayerPopup>();
            }

            if( player )
                player.ShowTextSequence( showTextSequence );
            
			Finish();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
		}
	}
}
