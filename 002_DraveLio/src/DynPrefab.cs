/*
 * Serializable entry pairing an integer id with a prefab and a parent Transform.
 */
using UnityEngine;

[System.Serializable]
public class DynPrefab
{
	public int id;

	public GameObject prefab;

	public Transform parent;
}
