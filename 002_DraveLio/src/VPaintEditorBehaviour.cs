using UnityEngine;

/// <summary>
/// Runs in the editor as well, so OnEnable hides the object there too.
/// </summary>
[ExecuteInEditMode]
public class VPaintEditorBehaviour : MonoBehaviour
{
	// 버텍스 페인트 툴에서 생성되는 객체 숨기기.
	public void OnEnable()
	{
		gameObject.hideFlags = HideFlags.HideInHierarchy;
	}
}
