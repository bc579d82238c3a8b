/*
 * Swaps which child is visible on each HUD element. Under every speech bubble and every
 * HUDGameObject below the HUD root, the child named hideName is deactivated and the child named
 * showName is activated, then the action finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	// HUD
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("HUD Change GameObject")]
	public class HUDChangeGameObject : FsmStateAction
	{
		public string hideName;
		public string showName;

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
					// Transform.Find matches a direct child name or a slash-separated path; a
					// missing child is skipped without error.
					Transform hideObj = hudSpeechBubbles[i].transform.Find(hideName);
					if(hideObj != null)
					{
						hideObj.gameObject.SetActive(false);
					}
					
					// Show runs after hide, so when both names are the same the child ends up
					// active.
					Transform showObj = hudSpeechBubbles[i].transform.Find(showName);
					if(showObj != null)
					{
						showObj.gameObject.SetActive(true);
					}
				}
			}
			
			// Components are gathered from active objects only, so inactive HUDs keep their
			// current children as they are.
			HUDGameObject[] hudGameObj = HUDRoot.go.GetComponentsInChildren<HUDGameObject>();
			if(hudGameObj != null && hudGameObj.Length > 0)
			{
				for(int i = 0; i < hudGameObj.Length; i++)
				{
					Transform hideObj = hudGameObj[i].transform.Find(hideName);
					if(hideObj != null)
					{
						hideObj.gameObject.SetActive(false);
					}
					
					Transform showObj = hudGameObj[i].transform.Find(showName);
					if(showObj != null)
					{
						showObj.gameObject.SetActive(true);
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
