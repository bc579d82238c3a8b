/*
 * Groups count RuneListItem rows (two by default) into one scroll entry. Awake sizes the array,
 * Init instantiates the prefab into every slot under this transform, and the indexer reads or
 * replaces entries.
 */
using UnityEngine;

public class RuneManageListItem : MonoBehaviour, IScrollContollerItem
{
    [SerializeField]
    private int count = 2;

    [SerializeField]
    private float size = 100;

    [SerializeField]
    private RuneListItem prefab;

    private RuneListItem[] list;
    public RuneListItem this[int _index]
    {
        get { return list[_index]; }
        set { list[_index] = value; }
    }
    public int Length { get { return list.Length; } }

    private void Awake()
    {
        list = new RuneListItem[count];
    }

    public float GetSize()
    {
        return size;
    }

    /// <summary>
    /// Must run after Awake; until it runs, every entry is null.
    /// </summary>
    public void Init()
    {
        for (int i = 0, len = list.Length; i < len; ++i)
        {
            RuneListItem instance = ResourceManager.Instantiate<RuneListItem>(prefab);
            instance.transform.parent = transform;
            instance.transform.localScale = Vector3.one;

            list[i] = instance;
        }
    }
}
