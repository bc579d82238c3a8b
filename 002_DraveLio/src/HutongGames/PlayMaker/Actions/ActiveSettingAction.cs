/*
 * Sets each non-null GameObject in the array to the plain active flag, then finishes immediately,
 * even when the array has no values.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("Object Group Active Setting")]
	public class ActiveSettingAction : FsmStateAction
	{
		[Tooltip("The GameObjects.")]
		[ArrayEditor(VariableType.GameObject)]
		[RequiredField]
		public FsmArray array;

		public bool active;

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			if (array.Values != null)
			{
				object[] values = array.Values;
				foreach (object obj in values)
				{
					// A null entry is skipped; a non-null entry that is not a GameObject makes the
					// cast throw.
					if ((GameObject)obj != null)
					{
						((GameObject)obj).SetActive(active);
					}
				}
			}
			Finish();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
		}
	}
}
