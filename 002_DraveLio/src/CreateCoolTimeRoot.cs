/*
 * Exposes the GameObject of the most recently awakened instance statically, clearing it only when
 * that same instance is destroyed.
 */
using UnityEngine;

public class CreateCoolTimeRoot : MonoBehaviour
{
	static public GameObject go
	{
		get;
		private set;
	}

	void Awake()
	{
		go = gameObject;
	}

	void OnDestroy()
	{
		if (go != null && go.Equals(gameObject))
		{
			go = null;
		}
	}
}
