/*
 * Turns a fixed set of named children of the current SingleModeGame UI on or off. Each pass looks
 * the children up again, records the ones it finds in a list, and sets their active flag,
 * recursively if asked. OnEnter clears the list and runs one pass, and OnUpdate repeats the pass
 * while everyFrame keeps the action running. OnExit can then set the recorded objects to the
 * opposite state.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.GameObject)]
	[Tooltip("Activates/deactivates in a inGame UiObject. Use this to hide/show areas, or enable/disable many Behaviours at once.")]
	public class InGameUiActiveAction : FsmStateAction
	{
		[RequiredField]
		[Tooltip("Check to activate, uncheck to deactivate Game Object.")]
		public FsmBool activate;
		
		[Tooltip("Recursively activate/deactivate all children.")]
		public FsmBool recursive;

		[Tooltip("Reset the game objects when exiting this state. Useful if you want an object to be active only while this state is active.\nNote: Only applies to the last Game Object activated/deactivated (won't work if Game Object changes).")]
		public bool resetOnExit;
		
		[Tooltip("Repeat this action every frame. Useful if Activate changes over time.")]
		public bool everyFrame;

		/// <summary>
		/// Holds the objects touched by the latest pass that found a SingleModeGame; OnExit reads
		/// this list.
		/// </summary>
		private List<GameObject> activatedGameObject;

		public override void Reset()
		{
			activate = true;
			recursive = true;
			resetOnExit = false;
			
			everyFrame = false;
			
			if(activatedGameObject != null)
			{
				activatedGameObject.Clear();
			}
		}

		public override void OnEnter()
		{
			if(activatedGameObject == null)
			{
				activatedGameObject = new List<GameObject>();
			}

			// The list is cleared here because DoActivateGameObject returns before clearing when
			// the current UI is not a SingleModeGame. An empty list makes OnExit do nothing.
			activatedGameObject.Clear();

			DoActivateGameObject();
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			DoActivateGameObject();
		}
		
		public override void OnExit()
		{
			for(int i = 0; i < activatedGameObject.Count; i++)
			{
				GameObject go = activatedGameObject[i];
			
				// Objects are set to the opposite of activate, not restored to their earlier
				// state. With activate true, every recorded object ends inactive even if it was
				// inactive before entry. The value of activate is read at exit time.
				if( resetOnExit )
				{
					if (recursive.Value) 
					{
						SetActiveRecursively(go, !activate.Value);
					}
					else
					{
						go.SetActive(!activate.Value);
					}
				}
			}
		}

		void DoActivateGameObject()
		{
			SingleModeGame ui = MainSystem.ui.current as SingleModeGame;
			if(ui == null)
				return ;

			activatedGameObject.Clear();

			// Find matches direct children of the UI root only; names that are not found are left
			// out of the list.
			GameObject go = FindChildObject(ui.transform, "HUDRoot");
			if(go != null)
			{
				activatedGameObject.Add(go);
			}

			go = FindChildObject(ui.transform, "MinimapUtilityContainer");
			if(go != null)
			{
				activatedGameObject.Add(go);
			}

			go = FindChildObject(ui.transform, "TowerPointInfoGroup");
			if(go != null)
			{
				activatedGameObject.Add(go);
			}

			go = FindChildObject(ui.transform, "CardGroupContrainer");
			if(go != null)
			{
				activatedGameObject.Add(go);
			}

			go = FindChildObject(ui.transform, "InGameInfo");
			if(go != null)
			{
				activatedGameObject.Add(go);
			}

			go = FindChildObject(ui.transform, "CreateCoolTimeRoot");
			if(go != null)
			{
				activatedGameObject.Add(go);
			}

			go = FindChildObject(ui.transform, "Camera");
			if(go != null)
			{
				activatedGameObject.Add(go);
			}

			// Non-recursive mode changes only each root's own flag, so a child switched off
			// earlier stays off. Recursive mode overwrites the flag of every descendant.
			for(int i = 0; i < activatedGameObject.Count; i++)
			{
				GameObject targetGo = activatedGameObject[i];
				
				if (recursive.Value)
				{
					SetActiveRecursively(targetGo, activate.Value);
				}
				else
				{
					targetGo.SetActive(activate.Value);
				}
			}
		}

		GameObject FindChildObject(Transform parent, string childName)
		{
			Transform child = parent.Find(childName);
			return child != null ? child.gameObject : null;
		}

		public void SetActiveRecursively(GameObject go, bool state)
		{

			go.SetActive(state);

			// Iterating a Transform walks its direct children, so the recursion reaches the whole
			// subtree depth-first.
			foreach (Transform child in go.transform)
			{

				SetActiveRecursively(child.gameObject, state);

			}

		}

	}
}
