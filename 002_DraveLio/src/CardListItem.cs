/*
 * A scroll-list row that holds a fixed number of CardItem cells: count of them (2 by default),
 * allocated in Awake and filled with prefab copies by Init. GetSize reports the fixed size value
 * the scroll controller reads.
 */
using UnityEngine;

public class CardListItem : MonoBehaviour, IScrollContollerItem
{
    [SerializeField]  private int           count = 2;
    [SerializeField]  private float         size = 243.0f;
    [SerializeField]  private CardItem  prefab;

    private CardItem[]                  list;
    public CardItem this[int _index]
    {
        get
        {
            return list[_index];
        }
        set
        {
            list[_index] = value;
        }
    }

    public int Length
    {
        get {return list.Length; }
    }
    
    void Awake()
    {
        list = new CardItem[count];
    }

    public float GetSize()
    {
        return size;
    }

    public void Init()
    {
        // Init must run after Awake has sized the array; calling it again instantiates new cards
        // and overwrites the stored references.
        for(int i = 0; i < list.Length; ++i)
        {
            CardItem            newItem = ResourceManager.Instantiate<CardItem>(prefab);
                                newItem.transform.parent = this.transform;
                                newItem.transform.localScale = Vector3.one;

            list[i]     = newItem;
        }
    }
}
