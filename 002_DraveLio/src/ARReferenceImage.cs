/*
 * Asset holding one reference image's name, texture and physical size, created from the editor
 * asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ARReferenceImage", menuName = "UnityARKitPlugin/ARReferenceImage", order = 2)]
public class ARReferenceImage : ScriptableObject {

    public string imageName;
    public Texture2D imageTexture;
    public float physicalSize;
}
