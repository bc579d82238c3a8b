/*
 * Publishes the most recently awoken HUD root GameObject through a static property, clearing it
 * only when that same object is destroyed.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Ext/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	public static GameObject go
	{
		get;
		private set;
	}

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
