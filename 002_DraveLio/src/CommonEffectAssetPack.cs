/*
 * Keeps an inspector-editable list of CommonEffectAsset references on a GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonEffectAssetPack : MonoBehaviour 
{
    public List<CommonEffectAsset> commonEffectAssetList = new List<CommonEffectAsset>();
}
