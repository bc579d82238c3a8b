/*
 * Shrinks the object uniformly to its aspect scale on enable, never above 1.
 */
using UnityEngine;

public class ResolutionScaleRatio : MonoBehaviour {
	void OnEnable()
	{
		float ratio = MathUtil.GetAspectScale(transform);
		transform.localScale = Vector3.one * Mathf.Min(ratio, 1);
	}
}
