/*
 * Describes a push for the knock-back state: its duration, an optional curve, whether map
 * collision limits it, and the focus point it moves toward.
 */
using UnityEngine;

public struct PushParameter : IFSMParameter
{	
	public float time;
	public AnimationCurve curve;
	public bool collision;
	public Vector3 focus;

	public PushParameter(float _time, AnimationCurve _curve, bool _collision, Vector3 _focus)
	{
		time = _time;
		curve = _curve;
		collision = _collision;
		focus = _focus;
	}

	public void clear()
	{
        time = 0.0f;
        curve = null;
        // After clear, collision is on, unlike the other fields, which are zeroed.
        collision = true;
        focus = Vector3.zero;
	}
}
