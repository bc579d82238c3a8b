/*
 * Finds a child of the owner or a given object by name or slash path and stores it in a GameObject
 * variable, or stores null when the child is absent.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Finds the Child of a GameObject by Name.\nNote, you can specify a path to the child, e.g., LeftShoulder/Arm/Hand/Finger. If you need to specify a tag, use GetChild.")]
	[ActionCategory(ActionCategory.GameObject)]
	public class FindChild : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to search.")]
		public FsmOwnerDefault gameObject;
		
		[RequiredField]
		[Tooltip("The name of the child. Note, you can specify a path to the child, e.g., LeftShoulder/Arm/Hand/Finger")]
		public FsmString childName;
		
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the child in a GameObject variable.")]
		public FsmGameObject storeResult;
		
		public override void Reset()
		{
			gameObject = null;
			childName = string.Empty;
			storeResult = null;
		}
		
		public override void OnEnter()
		{
			DoFindChild();
			Finish();
		}
		
		private void DoFindChild()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			// With no target object, storeResult is left unchanged instead of being set to null.
			if (go == null)
			{
				return;
			}
			
			var child = go.transform.Find(childName.Value);
			storeResult.Value = (child != null ? child.gameObject : null);
		}
	}
}
