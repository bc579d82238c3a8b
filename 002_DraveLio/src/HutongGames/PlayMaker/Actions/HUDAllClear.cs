/*
 * Destroys every HUDGameObject found under the HUD root on state entry, then finishes immediately.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	// HUD
	// 월드에 있는 전체 HUDGameObject를 Destroy 한다

	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("HUD All Destroy")]
	public class HUDAllClear : FsmStateAction
	{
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
				// The array is a snapshot taken before the loop, so destroying entries does not
				// shift it. GetComponentsInChildren skips inactive objects by default, so those
				// are left alone.
				for(int index = ArrHUDs.Length - 1; index >= 0; --index)
				{
					ArrHUDs[index].DestroyObject();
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
