/*
 * Two value-type parameter bundles for FSM states: PullParameter for moving toward a position, and
 * PushParameter for being pushed from a focus point by a caster. Each clear() zeroes the fields
 * and sets collision back to true.
 */
using UnityEngine;

public struct PullParameter : IFSMParameter {
	public float time;
	public Vector3 position;
	public float speed;
	public bool collision;
	public Vector3 lookAt;

	public PullParameter(float t, Vector3 pos, float s, bool c = true) {
		time = t;
		position = pos;
		speed = s;
		collision = c;
		lookAt = Vector3.zero;
	}

	public PullParameter(float t, Vector3 pos, float s, bool c, Vector3 l) {
		time = t;
		position = pos;
		speed = s;
		collision = c;
		lookAt = l;
	}

	public void clear() {
		time = 0;
		position = Vector3.zero;
		speed = 0;
		// clear() sets collision to true to match the constructor default, whereas
		// default(PullParameter) leaves it false.
		collision = true;
		lookAt = Vector3.zero;
	}
}

public struct PushParameter : IFSMParameter {
	public int casterId;
	public float time;
	public float speed;
	public Vector3 focus;
	public AnimationCurve curve;
	public bool collision;

	public PushParameter(int id, float t, float s, Vector3 f, AnimationCurve c = null, bool col = true) {
		casterId = id;
		time = t;
		speed = s;
		focus = f;
		curve = c;
		collision = col;
	}

	public void clear() {
		casterId = 0;
		time = 0;
		speed = 0;
		focus = Vector3.zero;
		curve = null;
		collision = true;
	}
}
