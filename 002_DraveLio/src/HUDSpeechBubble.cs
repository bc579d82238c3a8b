/*
 * Builds a speech bubble that parents itself under the HUD root, follows a world target through
 * UIFollowTarget and shows a localized string at an offset.
 */
using UnityEngine;

public class HUDSpeechBubble : MonoBehaviour
{
	[SerializeField]
	private UIFollowTarget follow;

	public Transform TextBox;

	public UILabel text;

	public Vector3 offset;

	public string stringKey;

	public Vector3 textboxOffset;

	public Transform line;

	public Transform center;

	public Transform target;

	public UISprite LineSprite;

	public UISprite Icon;

	public void init(Transform target, float height, string key, Vector3 offset)
	{
		// HUDRoot.go must already be set, because the bubble is parented under it.
		base.transform.parent = HUDRoot.go.transform;
		base.transform.position = Vector3.zero;
		base.transform.localScale = Vector3.one;
		follow.target = target;
		follow.gameCamera = Camera.main;
		follow.uiCamera = MainSystem.ui.camera.cachedCamera;
		follow.height = height;
		follow.enabled = true;
		stringKey = key;
		textboxOffset = offset;
		SetSpeechBubble(key, offset);
	}

	private void SetSpeechBubble(string key, Vector3 offset)
	{
		// The key is looked up in StringTable, and the offset moves only the text box, not the
		// bubble.
		text.text = StringTable.Get(key);
		TextBox.localPosition = offset;
	}

	private void Test()
	{
		// Points the line from center toward target and sets its x scale to half their distance;
		// 57.29578 converts radians to degrees.
		Vector3 vector = target.position - center.position;
		Vector3 normalized = vector.normalized;
		float magnitude = vector.magnitude;
		Vector3 one = Vector3.one;
		one.x = magnitude / 2f;
		float eulerAngles = Mathf.Atan2(normalized.y, normalized.x) * 57.29578f;
		Quaternion quaternion = new Quaternion();
		quaternion.eulerAngles = new Vector3(0f, 0f, eulerAngles);
		line.rotation = quaternion;
		line.localScale = one;
	}
}
