/*
 * Spawns a HUD prefab and, in tutorial mode, attaches the clone to the object registered under
 * targetID in the tutorial UI's call-method component.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	// HUD
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("HUD Follow PlayMaker GameObject Set")]
	public class HUDGameObjectSet : FsmStateAction
	{
		public GameObject loadPrefab;
		public int ID;
		public int targetID;
		
		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			// Prefab Setting
			loadPrefab.SetActive(false);
			// The prefab was just deactivated, so the clone starts inactive, and the prefab itself
			// stays inactive afterwards.
			HUDGameObject go = ResourceManager.Instantiate(loadPrefab).GetComponent<HUDGameObject>();
			if(go != null)
			{
				// Outside tutorial mode, or when the UI or the component is absent, the clone
				// exists but Init is never called.
				if(MainSystem.level.mode == BattleEnum.Off_Tutorial)
				{
					TutorialGame ui = MainSystem.ui.Get<TutorialGame>();
					if(ui != null)
					{
						PlayMakerCallMethodImpl playMakerCallMethodImpl = ui.GetPlayMakerFSM().GetComponent<PlayMakerCallMethodImpl>();
						if(playMakerCallMethodImpl != null)
						{
							// An unknown targetID logs an error and finishes early, leaving the
							// clone without Init.
							if(!playMakerCallMethodImpl.instances.ContainsKey(targetID))
							{
								Debug.LogError("PlayMakerCallMethodImpl dic - not find targetID : " + targetID.ToString());
								Finish();
								return ;
							}
							
							Transform target = playMakerCallMethodImpl.instances[targetID].transform;						
							// The height passed in is the target's world y position at this
							// moment.
							go.Init(ID, target, target.transform.position.y);
						}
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
