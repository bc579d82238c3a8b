/*
 * Exposes the latest awakened instance's GameObject statically, clearing it only when that same
 * object is destroyed.
 */
using UnityEngine;

public class FXRoot : MonoBehaviour
{
	public static GameObject go { get; private set; }

	private void Awake()
	{
		go = base.gameObject;
	}

	private void OnDestroy()
	{
		if (!(go == null) && go.Equals(base.gameObject))
		{
			go = null;
		}
	}
}
