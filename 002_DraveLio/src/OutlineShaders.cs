/*
 * Serializable pair of an original shader and an outline shader.
 */
using UnityEngine;


[System.Serializable]
public class OutlineShaders
{
    public Shader oriShader;
    public Shader outlineShader;
}
