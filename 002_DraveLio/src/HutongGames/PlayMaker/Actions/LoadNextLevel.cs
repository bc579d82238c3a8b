/*
 * Logs tutorial end with 0, then starts the current UI's next-level coroutine and finishes without
 * waiting for it.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("LoadNextLevel")]
	public class LoadNextLevel : FsmStateAction
	{
		public override void OnEnter()
		{
			NMLogSender.TutorialEnd(0);

			MainSystem.RunSystemCoroutine(MainSystem.ui.current.NextLoadLevel(), null);
			
			Finish();
		}
	}
}
