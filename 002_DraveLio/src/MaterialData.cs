/*
 * Serializable description of one stacked effect that MaterialController applies: its material or
 * override shader, the shader float it animates, the curve type and speed, its lifetime and an
 * optional end effect.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialData : EventData, ICloneable
{
    public object Clone()
    {
        // Copies the cascading array itself, but its entries stay shared with the source.
        return new MaterialData() 
        { FirstMaterial = FirstMaterial, ShaderName = ShaderName, factorSpeed = factorSpeed, materialCurve = materialCurve, name = name, EndEffectName = EndEffectName, effectTime = effectTime, cascadingData = cascadingData.Clone() as CascadingMaterialData[], ChangeMainTex = ChangeMainTex, OverrideShader = OverrideShader };
    }

    public Shader OverrideShader;
    public Material FirstMaterial;
    public string ShaderName = "_Fade";

    public float factorSpeed = 0.64f;
    public CommonCurveAsset.MaterialCurveType materialCurve = CommonCurveAsset.MaterialCurveType.Revive;

    public string EndEffectName;

    public CascadingMaterialData[] cascadingData;

    public bool ChangeMainTex = true;

    public float effectTime = 3.0f;
}
