using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Drag and Drop Container")]
public class UIDragDropContainer : MonoBehaviour
{
	/// <summary>
	/// If set, the item being dragged will be reparented to this object.
	/// </summary>

	public Transform reparentTarget;

	protected virtual void Start ()
	{
		// Falls back to itself so a drop always has a parent to attach to.
		if (reparentTarget == null) reparentTarget = transform;
	}
}
