/*
 * Pairs a curve ID with an AnimationCurve for CommonCurveAsset lookups.
 */
using System;
using UnityEngine;

[Serializable]
public class CommonCurveData : EventData, ICloneable
{
    public int curveID; 
    public AnimationCurve curve;

    /// <summary>
    /// The copy shares the same AnimationCurve instance, since only the reference is assigned.
    /// </summary>
    public object Clone()
    {
        CommonCurveData clonedObject = new CommonCurveData()
        {
            curveID = this.curveID,
            curve = this.curve,

        };

        return clonedObject;
    }
}
