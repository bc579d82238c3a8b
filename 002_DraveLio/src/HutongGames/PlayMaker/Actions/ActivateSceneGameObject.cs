/*
 * Finds a child by path under the current scene UI root and sets it active or inactive, optionally
 * for its whole subtree, then finishes the state.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.GUI)]
	public class ActivateSceneGameObject : FsmStateAction
	{
		public FsmString name;

		public FsmBool activate;

		public FsmBool recursive;

		public override void OnEnter()
		{
			SceneUIRoot current = MainSystem.ui.current;
			// Casting to Object uses Unity's overloaded equality, so a destroyed root counts as
			// null.
			if (!((Object)current == (Object)null))
			{
				Transform transform = ((Component)current).transform.Find(name.Value);
				if (!(transform == null))
				{
					if (recursive.Value)
					{
						SetActiveRecursively(((Component)transform).gameObject, activate.Value);
					}
					else
					{
						((Component)transform).gameObject.SetActive(activate.Value);
					}
					// Only reached when root and child exist; otherwise OnEnter returns without
					// finishing.
					Finish();
				}
			}
		}

		public void SetActiveRecursively(GameObject go, bool state)
		{
			go.SetActive(state);
			foreach (Transform item in go.transform)
			{
				SetActiveRecursively(((Component)item).gameObject, state);
			}
		}
	}
}
