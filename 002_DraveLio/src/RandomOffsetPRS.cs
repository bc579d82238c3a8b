/*
 * Serializable random offset ranges. Each position and rotation axis is drawn uniformly within
 * plus or minus its component. Scale draws one value between _minScale and _maxScale and uses it
 * for all three axes. The defaults give zero offsets and a scale of 1.
 */
using UnityEngine;

[System.Serializable]
public class RandomOffsetPRS {
	public Vector3 _position;
	public Vector3 _rotation;
	public float _minScale;
	public float _maxScale;

	public RandomOffsetPRS() {
		_position = Vector3.zero;
		_rotation = Vector3.zero;
		_minScale = 1f;
		_maxScale = 1f;
	}

	public Vector3 GetRandomPosition() {
		return new Vector3(Random.Range(-1f, 1f) * _position.x, Random.Range(-1f, 1f) * _position.y, Random.Range(-1f, 1f) * _position.z);
	}
	public Vector3 GetRandomRotation() {
		return new Vector3(Random.Range(-1f, 1f) * _rotation.x, Random.Range(-1f, 1f) * _rotation.y, Random.Range(-1f, 1f) * _rotation.z);
	}
	public Vector3 GetRandomScale() {
		float scale = Random.Range(_minScale, _maxScale);
		return new Vector3(scale, scale, scale);
	}
}
