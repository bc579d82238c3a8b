/*
 * Destroys every HUDGameObject under the HUD root whose ID equals id, then finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	// HUD

	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("HUD Destroy")]
	public class HUDGameObjectDestroy : FsmStateAction
	{
		public int id;

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			// HUD Clear
			HUDGameObject[] ArrHUDs = HUDRoot.go.GetComponentsInChildren<HUDGameObject>();
			if(ArrHUDs != null && ArrHUDs.Length > 0)
			{
				for(int index = ArrHUDs.Length - 1; index >= 0; --index)
				{
					// All matches are removed, not just the first; when none match nothing happens
					// and the action still finishes.
					if(ArrHUDs[index].ID == id)
					{
						ArrHUDs[index].DestroyObject();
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
