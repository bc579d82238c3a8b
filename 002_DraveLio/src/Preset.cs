/*
 * A serializable preset record that PresetContainer.Find looks up by Key. It holds a transform,
 * field of view, curves, focus data and offsets, with defaults for fog range and speed.
 */
using System;
using UnityEngine;

[Serializable]
public class Preset
{
	public PresetEnum Key;

	public int CardId;

	public Vector3 Position;

	public Vector3 Rotation;

	public float FieldOfView;

	public AnimationCurve Curve;

	public string Anim;

	public string FocusTransform;

	[HideInInspector]
	public Vector3 FocusPosition = Vector3.zero;

	[HideInInspector]
	public Vector3 FocusRotation = Vector3.zero;

	public AnimationCurve ScreenRatioToCamPosX;

	public AnimationCurve ScreenRatioToCamPosZ;

	public Vector3 LoadEffectPos = Vector3.zero;

	public bool ShowCharacter = true;

	public Vector3 UniqueCamPositionOffset = Vector3.zero;

	public Vector3 UniquePositionOffset = Vector3.zero;

	public Vector3 UniqueRotationOffset = Vector3.zero;

	/// <summary>
	/// This defaults to a fog start of 5 and end of 8.
	/// </summary>
	public Vector2 FogStartEnd = new Vector2(5f, 8f);

	public float NextSpeed = 1f;
}
