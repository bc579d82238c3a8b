/*
 * PlayMaker action that turns off touch and click events on the main UI camera as soon as its
 * state is entered, then finishes. It can turn them back on when the state exits.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("Camera Touch Event OFF")]
	public class UICameraEventOFF : FsmStateAction
	{
		/// <summary>
		/// When true, OnExit turns the camera's event mask back on, so the block lasts only while
		/// this state is active.
		/// </summary>
		public bool isRevertPrevMask;
		public override void Reset()
		{
			base.Reset();
		}

	    public override void OnEnter()
		{
            // A missing UI camera is skipped, and the action still finishes.
            if (MainSystem.ui.camera != null)
                NGUIExtentsion.EnableEventMask(MainSystem.ui.camera , false);
            
			Finish();
		}

	
		public override void OnUpdate()
		{
			base.OnUpdate();
		}

        public override void OnExit()
		{
            // When the flag is false, events stay off after the state exits until some other code
            // turns them on.
            if (isRevertPrevMask && MainSystem.ui.camera != null)
                NGUIExtentsion.EnableEventMask(MainSystem.ui.camera , true);
		}
	}
}
