/*
 * Serializable asset path for an effect object. hitEffect strips the bundle prefix, loads the
 * object on first use and caches it, while CachingFx queues the path with FxCachingManager
 * instead.
 */
using System;
using UnityEngine;

[Serializable]
public class FxPathObject
{
	[HideInInspector]
	public string _guid = string.Empty;

	[AssetPath.Attribute(typeof(GameObject))]
	public string pathObject;

	[NonSerialized]
	GameObject cachedHitEffect = null;
	public GameObject hitEffect
	{
		set { cachedHitEffect = value; }
		get
		{
			if (pathObject == null || pathObject == string.Empty )
			{
				return null;
			}
			else if (cachedHitEffect == null)
			{
				// pathAdjust is worked out once; a later change to pathObject does not update it.
				if( pathAdjust == null )
				{
					pathAdjust = pathObject.Replace("Assets/_Bundle/GameResource/", string.Empty);
				}
				cachedHitEffect = ResourceManager.Load<GameObject>(pathAdjust);
			}
			return cachedHitEffect;
		}
	}

	[NonSerialized]
	string pathAdjust = null;

	[NonSerialized]
	string prevPathAdjust = null;

	public void SetDirectCache( string fxPath)
	{
		this.cachedHitEffect = ResourceManager.Load(fxPath);
		// A non-empty pathObject lets the getter return the directly loaded object.
		this.pathObject = "Assets/Resources";
	}

	public void CachingFx()
	{
		if (pathObject != string.Empty || pathObject == null)
		{
            FxCachingManager.RegisterFxCaching(pathObject);
        }
	}
}
