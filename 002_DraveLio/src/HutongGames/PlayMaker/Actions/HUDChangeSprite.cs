/*
 * Sets one sprite name on the icon of every speech bubble and every HUDGameObject under the HUD
 * root, then finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	// HUD
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("HUD Change Sprite")]
	public class HUDChangeSprite : FsmStateAction
	{
		public string spriteName;
		
		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			// HUD Setting
			HUDSpeechBubble[] hudSpeechBubbles = HUDRoot.go.GetComponentsInChildren<HUDSpeechBubble>();
			if(hudSpeechBubbles != null && hudSpeechBubbles.Length > 0)
			{
				for(int i = 0; i < hudSpeechBubbles.Length; i++)
				{
					// Elements without an icon are skipped. Speech bubbles expose the icon as Icon
					// and HUDGameObjects as icon; both get the same spriteName.
					if(hudSpeechBubbles[i].Icon != null)
					{
						hudSpeechBubbles[i].Icon.spriteName = spriteName;
					}
				}
			}
			
			HUDGameObject[] hudGameObj = HUDRoot.go.GetComponentsInChildren<HUDGameObject>();
			if(hudGameObj != null && hudGameObj.Length > 0)
			{
				for(int i = 0; i < hudGameObj.Length; i++)
				{
					if(hudGameObj[i].icon != null)
					{
						hudGameObj[i].icon.spriteName = spriteName;
					}
				}
			}

			Finish();
		}

		public override void OnExit()
		{
			base.OnExit();
		}
	}
}
