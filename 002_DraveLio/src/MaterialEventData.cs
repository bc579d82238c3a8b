/*
 * Serializable event data holding a material type and curve ID, with Clone copying both fields.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialEventData : EventData, ICloneable
{
    public int materialType = 0;
    public int curveID = 0;

    public object Clone()
    {
        return new MaterialEventData() { materialType = this.materialType, curveID = this.curveID };
    }
}
