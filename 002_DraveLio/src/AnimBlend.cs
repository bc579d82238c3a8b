/*
 * Serializable record of a blend time between two animation names, set once by its constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimBlend
{
    public string beginAni = string.Empty;
    public string endAni = string.Empty;
    public float blendTime;

    public AnimBlend(string beginAni, string endAni, float blendTime)
    {
        this.beginAni = beginAni;
        this.endAni = endAni;
        this.blendTime = blendTime;
    }
}
