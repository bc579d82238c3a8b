using System;
using UnityEngine;

/// <summary>
/// Wraps a pooled GameObject, caching its transform and every child UIWidget, inactive ones
/// included.
/// </summary>
public class RecycleGameObject : IDisposable
{
	public GameObject prefab { get; set; }

	public WeakReference parentObject { get; set; }

	public bool used { get; set; }

	public GameObject gameObject { get; private set; }

	public float destroyDelay { get; set; }

	public Transform transform { get; private set; }

	public UIWidget[] nguiObjects { get; private set; }

	public RecycleGameObject(GameObject orig)
	{
		gameObject = orig;
		transform = gameObject.transform;
		nguiObjects = orig.GetComponentsInChildren<UIWidget>(includeInactive: true);
	}

	/// <summary>
	/// Resets the object to the prefab's local position, rotation and scale, with null passed as
	/// the parent.
	/// </summary>
	public void ClearTransform()
	{
		Transform transform = prefab.transform;
		TransformExtention.SetTransform(this.transform, null, transform.localPosition, transform.localRotation, transform.localScale);
	}

	public void NGUIRemovePanel()
	{
		if (nguiObjects != null && nguiObjects.Length != 0)
		{
			for (int i = 0; i < nguiObjects.Length; i++)
			{
				nguiObjects[i].RemoveFromPanel();
			}
		}
	}

	/// <summary>
	/// Drops the widget cache and passes this wrapper to GameObjectPool.Pop.
	/// </summary>
	private void Dispose(bool isDisposing)
	{
		if (isDisposing)
		{
			nguiObjects = null;
			GameObjectPool.Pop(this);
		}
	}

	public void Dispose()
	{
		Dispose(isDisposing: true);
		GC.SuppressFinalize(this);
	}
}
