/*
 * Turns the follow camera's blocker effect on or off over fadeDuration. If there is no single-mode
 * screen or camera, it just finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity"),Tooltip("Fade In Out Camera")]
	public class FadeInOutCamera : FsmStateAction
	{
		public bool fadeActive = false;
		public float fadeDuration = 1f;

		public override void OnEnter()
		{			
			SingleModeGame singleMode = MainSystem.ui.Get<SingleModeGame>();

			FollowCamera followCamera = null;
			if (singleMode != null)
			{
				followCamera = singleMode.followCamera;
			}
			
			if(followCamera)
			{
				followCamera.SetBlockerEffect(fadeActive, fadeDuration);
			}		

			this.Finish();
		}
	}

}
