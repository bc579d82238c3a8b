/*
 * Holds a material with a target object name, a parameter name and a main-texture flag. Clone
 * copies these fields but shares the same Material reference.
 */
using System;
using UnityEngine;

[Serializable]
public class CascadingMaterialData : ICloneable
{
	public Material material;

	public string gameObjectName = string.Empty;

	public string paramName = string.Empty;

	public bool changeMainTexture = true;

	public object Clone()
	{
		return new CascadingMaterialData
		{
			gameObjectName = this.gameObjectName,
			material = this.material,
			paramName = this.paramName,
			changeMainTexture = this.changeMainTexture
		};
	}
}
