/*
 * Reusable host objects, each loading a named effect prefab as a child and disabling itself after
 * a duration. GetInstance() returns an inactive pooled host, or instantiates the base prefab,
 * which is loaded once and cached, and adds it to the pool. LoadPrefab attaches the child; Update
 * counts down with TimerManager.deltaTime unless the host is infinite; SetDisable destroys the
 * child and deactivates the host for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabLoadActionBaseItem : MonoBehaviour
{
	private int id;
	private GameObject instance;
	private bool isInfinity;

    /// <summary>
    /// Fills in the prefab name; for example, "X" becomes "PVE/Other/X.prefab".
    /// </summary>
    public static readonly string BASE_PREFAB_NAME = "PVE/Other/{0}.prefab";
	private float duration = float.MaxValue;
	private static List<PrefabLoadActionBaseItem> instances = new List<PrefabLoadActionBaseItem>();
	private static GameObject basePrefab = null;

	public static PrefabLoadActionBaseItem GetInstance() {
        PrefabLoadActionBaseItem result = null;
        for (int i = 0; i < instances.Count; ++i) {
            // Reuse depends only on activeSelf; the returned host is not activated here.
            if (!instances[i].gameObject.activeSelf) {
                result = instances[i];
                break;
            }
        }
        if (null == result) {
            if (null == basePrefab) {
                basePrefab = ResourceManager.Load<GameObject>("PVE/Other/PrefabLoadActionBaseItem.prefab", false);
            }
            result = ResourceManager.Instantiate(basePrefab).GetComponent<PrefabLoadActionBaseItem>();
            instances.Add(result);
        }
        return result;
    }

	/// <summary>
	/// Returns the first host whose id matches, active or not. A host that was never loaded keeps
	/// id 0.
	/// </summary>
	public static PrefabLoadActionBaseItem GetInstance(int id)
	{
		for (int i = 0; i < instances.Count; i++)
		{
			if (id == instances[i].id)
			{
				return instances[i];
			}
		}
		return null;
	}

	/// <summary>
	/// If the load returns null, no child is created, but duration, mode and id are still set.
	/// </summary>
	public void LoadPrefab(int _id, string prefabName, float _duration, bool _isInfinity) {
        GameObject fx = ResourceManager.Load<GameObject>(string.Format(BASE_PREFAB_NAME, prefabName), false);
        if (null != fx) {
            instance = ResourceManager.Instantiate(fx);
            instance.SetParent(base.gameObject);
        }
        duration = _duration;
        isInfinity = _isInfinity;
        id = _id;
    }

    public void Update()
    {
        if (!isInfinity)
        {
            duration -= TimerManager.deltaTime;
            if (0f > duration)
            {
                SetDisable();
            }
        }
    }

    public void SetDisable()
    {
        if (null != instance)
        {
            Destroy(instance);
        }
        NGUITools.SetActiveSelf(gameObject, false);
    }
}
