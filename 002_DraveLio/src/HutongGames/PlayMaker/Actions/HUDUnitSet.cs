/*
 * Creates one HUD clone from prefab for each unit whose card id equals unitID, and binds it to
 * that unit's transform and height.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	// HUD

	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("HUD Unit Set")]
	public class HUDUnitSet : FsmStateAction
	{
		public GameObject prefab;
		public int unitID;
		
		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			// Prefab Setting
			prefab.SetActive(false);
			// The prefab is deactivated before the loop, so each clone starts inactive. With no
			// matching unit nothing is created, but the prefab still ends up inactive.
			for(int i = 0; i < UnitManager.UnitList.Count; i++)
			{
				Unit go = UnitManager.UnitList.GetAt(i);
				if(go == null) continue;
				
				// ID로 찾기
				if(go.property.CardId == unitID)
				{
					HUDGameObject newObj = ResourceManager.Instantiate(prefab).GetComponent<HUDGameObject>();
					if(newObj != null)
					{
						newObj.Init(unitID, go.transform, go.height);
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
