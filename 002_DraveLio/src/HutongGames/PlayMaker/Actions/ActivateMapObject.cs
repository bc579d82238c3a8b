/*
 * Looks up a child of the current level's map by path and sets its active flag, either alone or
 * along with every descendant. The state finishes only when both the map and the child are found.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.GUI)]
	public class ActivateMapObject : FsmStateAction
	{
		public FsmString name;

		public FsmBool activate;

		public FsmBool recursive;

		public override void OnEnter()
		{
			Map map = MainSystem.level.map;
			if (!(map == null))
			{
				Transform transform = ((Component)map).transform.Find(name.Value);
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
					Finish();
				}
			}
		}

		/// <summary>
		/// Sets this object's flag first, then recurses depth-first through each child transform,
		/// so every descendant gets the same flag regardless of nesting depth.
		/// </summary>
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
