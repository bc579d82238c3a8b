/*
 * Tilts this object toward the mouse, up to range degrees about each axis, relative to its
 * starting rotation.
 */
using UnityEngine;

public class TiltWindow : MonoBehaviour
{
	public Vector2 range = new Vector2(5f, 3f);

	Vector2 mRot = Vector2.zero;

	void Start()
	{
		mTrans = transform;
		mStart = mTrans.localRotation;
	}
	void Update()
	{
		Vector3 pos = Input.mousePosition;
		float halfWidth = Screen.width	* 0.5f;
		float halfHeight = Screen.height * 0.5f;
		// The mouse offset from screen centre is scaled to -1..1, so the right edge gives x = 1
		// and a 5 degree turn with the default range; Lerp by deltaTime*5 eases toward it.
		float x = Mathf.Clamp((pos.x - halfWidth)	/ halfWidth, -1f, 1f);
		float y = Mathf.Clamp((pos.y - halfHeight)	/ halfHeight, -1f, 1f);
		mRot = Vector2.Lerp(mRot, new Vector2(x, y), Time.deltaTime * 5f);
		mTrans.localRotation = mStart * Quaternion.Euler(-mRot.y * range.y, mRot.x * range.x, 0f);
	}
	Transform mTrans;
	Quaternion mStart;
}
