/*
 * Resolves a T component by loading it from the inherited path once and caching it. It falls back
 * to the serialized link when the path is empty or the load finds nothing, and Invalidate forces
 * the next Get to reload.
 */
using UnityEngine;

public abstract class MonoBehaviourRef<T> : MonoBehaviourRef where T : MonoBehaviour
{
	[SerializeField]
	private T link;

	private bool isCached;

	private T cache;

	public T Get()
	{
		if (!string.IsNullOrEmpty(path))
		{
			if (!isCached)
			{
				GameObject gameObject = ResourceManager.Load<GameObject>(path);
				if (gameObject != null)
				{
					cache = gameObject.GetComponent<T>();
					Debug.Log(string.Format("[MonoBehaviourRef] [{0}] path: {1}", typeof(T).Name, path));
				}
				isCached = true;
			}
			if (cache != null)
			{
				return cache;
			}
		}
		return link;
	}

	public void Set(T _link)
	{
		link = _link;
	}

	public bool Invalidate()
	{
		if (!isCached)
		{
			return false;
		}
		isCached = false;
		cache = null;
		return true;
	}
}
