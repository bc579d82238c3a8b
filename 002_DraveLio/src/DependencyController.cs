/*
 * Exposes a serialized, inspector-hidden array of path strings, read by count and index, on an
 * object that must also carry an Actor.
 */
using UnityEngine;

[RequireComponent(typeof(Actor))]
public class DependencyController : MonoBehaviour
{
    [System.Serializable]
    public class DependencyItem
    {
        public string path;
    }

    [SerializeField, HideInInspector]
    private DependencyItem[] dependencyList;

    public int GetCount()
    {
        return dependencyList.Length;
    }

    public string GetAt(int _index)
    {
        return dependencyList[_index].path;
    }
}
