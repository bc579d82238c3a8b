/*
 * Keeps an inspector-editable list of CommonCurveAsset references on a GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonCurveAssetPack : MonoBehaviour 
{
    public List<CommonCurveAsset> commonCurveAssetList = new List<CommonCurveAsset>();
}
