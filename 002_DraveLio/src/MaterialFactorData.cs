/*
 * Describes one named shader float animated from beginValue to endValue over duration along the
 * chosen curve type; a duration of zero or less makes MaterialController set beginValue at once.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialFactorData : ICloneable
{
    public string name = string.Empty;
    public float beginValue;
    public float endValue;
    public float duration;

    public CommonCurveAsset.MaterialCurveType materialCurve = CommonCurveAsset.MaterialCurveType.Revive;

    public object Clone()
    {
        return new MaterialFactorData() 
        { name = name, beginValue = beginValue, endValue = endValue, duration = duration, materialCurve = materialCurve};
    }
}
