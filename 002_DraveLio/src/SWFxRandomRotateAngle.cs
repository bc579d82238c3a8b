/*
 * Each time the object is enabled, adds a random whole-degree turn from 0 to 359 on each selected
 * axis. The turn is added to the transform's current rotation, so turns accumulate across enables.
 */
using System;
using UnityEngine;

public class SWFxRandomRotateAngle : MonoBehaviour
{
    public bool RotateX;
    public bool RotateY;
    public bool RotateZ = true;

    Transform t;

    void Awake()
    {
        t = this.transform;
    }

    void OnEnable()
    {
        Vector3 rot = Vector3.zero;
        if (RotateX) rot.x = UnityEngine.Random.Range(0, 360);
        if (RotateY) rot.y = UnityEngine.Random.Range(0, 360);
        if (RotateZ) rot.z = UnityEngine.Random.Range(0, 360);
        t.Rotate(rot);
    }
}
