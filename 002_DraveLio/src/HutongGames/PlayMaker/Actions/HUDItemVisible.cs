/*
 * Shows or hides the HUD of every unit whose card id equals id, as a user-level visibility
 * request, then finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	// HUD
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("HUD Item Visible")]
	public class HUDItemVisible : FsmStateAction
	{
		public int id;
		public bool isVisible;
		
		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			// Prefab Setting
			for(int i = 0; i < UnitManager.UnitList.Count; i++)
			{
				// Null slots in the unit list are skipped.
				Unit go = UnitManager.UnitList.GetAt(i);
				if(go == null) continue;
				
				// ID로 찾기
				if(go.property.CardId == id)
				{
					// isVisible picks UV_User_On or UV_User_Off; every matching unit is updated,
					// not only the first.
					go.HUD.UpdateVisiblity(go, isVisible ? HUDItem.enumUpdateVisiblity.UV_User_On : HUDItem.enumUpdateVisiblity.UV_User_Off, true);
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
