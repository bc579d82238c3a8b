/*
 * Serializable read-only signal record that ties an animation name, a frames string and a
 * parameter string to the Projectile signal type, with forced always true.
 */
using System;
using UnityEngine;

[Serializable]
public struct ProjectileSignal : ISignalData {
	[SerializeField]
	string _animation;
	[SerializeField]
	string _frames;
	[SerializeField]
	string _param;

	public eSignalType	type { get { return eSignalType.Projectile; } }
	public string animation{ get { return _animation; } }
	public string frames { get { return _frames; } }
	public string param { get { return _param; } }
	public bool forced { get { return true; } }

	public ProjectileSignal(string anim, string frames, string param) {
		_animation = anim;
		_frames = frames;
		_param = param;
	}
}
