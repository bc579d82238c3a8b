/*
 * Groups the effect, material, sound and UI prefab settings that CommonEffectAsset looks up by
 * abilityID or statusType.
 */
using System;

[Serializable]
public class CommonEffectData : EventData, ICloneable
{
    public int abilityID;
    public int statusType;


    public bool useEffect;
    public EffectData effect;

    public bool useLookAtEffect;

    public bool useMaterial;
    public MaterialData material;
    public MaterialFactorData[] materialFactor;

    public bool useSound;
    public SoundData sound;

    public string uiPrefabPath;
    
    /// <summary>
    /// effect, material and sound are copied through their own Clone methods, so none of them may
    /// be null. materialFactor gets a shallow array copy that shares its elements with the
    /// original.
    /// </summary>
    public object Clone()
    {
        CommonEffectData clonedObject = new CommonEffectData()
        {
            abilityID = this.abilityID,
            statusType = this.statusType,

            useEffect = this.useEffect,
            effect = this.effect.Clone() as EffectData,

            useLookAtEffect = this.useLookAtEffect,

            useMaterial = this.useMaterial,
            material = this.material.Clone() as MaterialData,
            materialFactor = this.materialFactor.Clone() as MaterialFactorData[],

            useSound = this.useSound,
            sound = this.sound.Clone() as SoundData,

            uiPrefabPath = this.uiPrefabPath,
        };

        return clonedObject;
    }


}
