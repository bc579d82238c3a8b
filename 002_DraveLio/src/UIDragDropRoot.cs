using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Drag and Drop Root")]
public class UIDragDropRoot : MonoBehaviour
{
	/// <summary>
	/// Keep track of the drag and drop root.
	/// </summary>

	static public Transform root;

	void OnEnable () { root = transform; }
	/// <summary>
	/// Only clears the shared root if it still points here, so another enabled root is not lost.
	/// </summary>
	void OnDisable () { if (root == transform) root = null; }
}
