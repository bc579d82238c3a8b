/*
 * Carries a jump's duration and landing point to the jump state; clear zeroes both, so a reused
 * value starts empty.
 */
using UnityEngine;


public struct JumpParameter : IFSMParameter
{
    public float time;
    public Vector3 arrivalPosition;

    public JumpParameter(float t, Vector3 pos)
    {
        time = t;
        arrivalPosition = pos;
    }

    public void clear()
    {
        time = 0.0f;
        arrivalPosition = Vector3.zero;
    }

}
