/*
 * Passes the two show flags to the current UI's HUD switch when that UI is a UnitPreviewGame; any
 * other UI is left alone, and the action finishes at once.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	//System
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("HUD Active Setting")]
	public class InGameHUDActiveAction : FsmStateAction
	{
		public bool hpShow;
		public bool otherUIShow;

		protected float timer = 0.0f;

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			UnitPreviewGame ui = MainSystem.ui.current as UnitPreviewGame;
			if(ui != null)
			{
				ui.OnGameHUD_UI(hpShow, otherUIShow);
			}
			
			Finish();
		}
	}
}
