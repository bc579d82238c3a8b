/*
 * Asset grouping ARReferenceImage assets under one resource group name, created from the editor
 * asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ARReferenceImagesSet", menuName = "UnityARKitPlugin/ARReferenceImagesSet", order = 3)]
public class ARReferenceImagesSet : ScriptableObject {

    public string resourceGroupName;
    public ARReferenceImage[] referenceImages;
}
