/*
 * Holds a serialized array of materials in a ScriptableObject asset.
 */
using UnityEngine;

public class CommonMaterialAsset : ScriptableObject
{
    [SerializeField]
    public Material[] materials;
}
