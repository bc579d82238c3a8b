/*
 * Keeps only the items near the visible panel area alive for a long scrolling list, and reuses
 * item objects as they scroll out of range. Live items sit in a contiguous run of data indices,
 * dataFrom through dataTo, and objects that leave the run go to a cache. The panel's clip-move
 * callback drives Update. Update builds a rect around the panel, then adds or recycles items at
 * the head and tail depending on the drag direction. Call Initialize and SetDataCount before
 * scrolling. CreateItem and UpdateItem need subscribers before any item is fetched.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IScrollContollerItem {
    float GetSize();
}

public class ScrollController<T> where T : MonoBehaviour, IScrollContollerItem {
    public event System.Func<T> CreateItem;
    public event System.Action<int, T> UpdateItem;

    /// <summary>
    /// axis indexes Vector3 components (0 is x, 1 is y). factor flips the sign so later items go to
    /// lower y when vertical but higher x when horizontal (factor -1).
    /// </summary>
    private int axis = 1;
    private int factor = 1;
    /// <summary>
    /// Fraction of the panel size added on each side of the rect. With 0.5 and a 400-high panel,
    /// the rect spans 200 + 400 + 200 = 800.
    /// </summary>
    private float extend = 0.5f;

    private int dataCount;
    /// <summary>
    /// Inclusive data indices of list[0] and the last live item. They are equal when the list is
    /// empty or holds one item.
    /// </summary>
    private int dataFrom, dataTo;

    private Transform parent;
    private UIPanel panel;
    private UIScrollView scroll;
    private float space;

    private List<T> list = new List<T>();
    private List<T> cacheList = new List<T>();

    private bool isUpdating;
    private Rect rt;


    private T head {
        get {
            return list.Count > 0 ? list[0] : null;
        }
    }

    private T tail {
        get {
            return list.Count > 0 ? list[list.Count - 1] : null;
        }
    }


    public void Initialize(Transform _parent, UIPanel _panel, UIScrollView _scroll, float _space = 10f)
    {
        parent = _parent;
        scroll = _scroll;
        panel = _panel;
        // Every clip move of the panel now runs Update. Clear can detach it again.
        panel.onClipMove = Update;
        space = _space;
        dataCount = dataFrom = dataTo = 0;
        isUpdating = false;
    }

    public void SetDataCount(int _dataCount)
    {
        dataCount = _dataCount;
    }

    public int GetDataCount()
    {
        return dataCount;
    }

    public void SetAxis(int _axis)
    {
        axis = _axis;
        factor = _axis == 0 ? -1 : 1;
    }

    public void SetExtend(float _extend)
    {
        extend = _extend;
    }

    public void SetDataStart(int _dataStart)
    {
        dataFrom = dataTo = _dataStart;
    }

    private bool IsHorizontal()
    {
        return axis == 0;
    }

    private T GetItemFromCache()
    {
        if (cacheList.Count <= 0)
            return null;

        var item = cacheList[0];
        cacheList.RemoveAt(0);
        return item;
    }

    private T GetItem(int _index)
    {
        var item = GetItemFromCache();
        if (item == null)
            item = CreateItem();
        item.gameObject.SetActive(true);
        item.transform.parent = parent;
        item.transform.localScale = Vector3.one;
        UpdateItem(_index, item);
        scroll.InvalidateBounds();
        return item;
    }

    private void ReturnItem(T _item)
    {
        cacheList.Add(_item);
        _item.gameObject.SetActive(false);
        scroll.InvalidateBounds();
    }


    /// <summary>
    /// Keeps the live run aligned with the data after one entry is removed. dataCount is left
    /// unchanged here. For an index before the run, the same objects now stand for indices one
    /// lower.
    /// </summary>
    public void RemoveItem(int _index)
    {
        if (_index < dataFrom)
        {
            --dataFrom;
            --dataTo;
        }
        else if (_index <= dataTo)
        {
            --dataTo;

            var item = list[_index - dataFrom];
            list.RemoveAt(_index - dataFrom);

            ReturnItem(item);
        }
    }

    #region content logic

    private bool IsOverHead(float _p , float _min, float _max)
    {
        // Horizontal lists put the head at the low end (min x). Vertical lists put it at the high
        // end (max y).
        return IsHorizontal() ? _p < _min : _p > _max;
    }

    private bool IsOverTail(float _p, float _min, float _max)
    {
        return IsHorizontal() ? _p > _max : _p < _min;
    }

    private bool AddHead(float _min, float _max)
    {
        if (dataFrom - 1 < 0)
            return false;

        // If the head's own position is already past the rect's head edge, nothing more is needed
        // at that side.
        var p = head.transform.localPosition;
        if (IsOverHead(p[axis], _min, _max))
            return false;

        // add head item
        --dataFrom;
        var item = GetItem(dataFrom);
        // Vertical example: head at y=0, new item size 100, space 10, so the new head is placed at
        // y=110.
        p[axis] += factor*(space + item.GetSize());
        item.transform.localPosition = p;
        list.Insert(0, item);
        return true;
    }

    private bool RemoveHead(float _min, float _max)
    {
        // The guard keeps dataFrom below dataCount - 1, and there must be an item to remove.
        if (dataFrom + 1 >= dataCount || list.Count <= 0)
            return false;

        var p = head.transform.localPosition;
        // Far edge of the head. If even that lies beyond the head edge, the whole item is out of
        // range. For example, y=500 with size 100 gives 400, which is over a rect max of 350, so
        // the item is recycled.
        p[axis] -= factor * head.GetSize();
        if (!IsOverHead(p[axis], _min, _max))
            return false;

        // remove first item
        ++dataFrom;
        var item = list[0];
        list.RemoveAt(0);
        ReturnItem(item);
        return true;
    }

    private bool AddTail(float _min, float _max)
    {
        if (dataTo + 1 >= dataCount)
            return false;

        var p = tail.transform.localPosition;
        // Far edge of the tail. A new item is added only while this edge is still inside the rect.
        p[axis] -= factor * tail.GetSize();
        if (IsOverTail(p[axis], _min, _max))
            return false;

        // add tail item
        ++dataTo;
        var item = GetItem(dataTo);
        // Tail at y=-200, size 100, space 10: the new item goes to y=-310.
        p[axis] -= factor * space;
        item.transform.localPosition = p;
        list.Add(item);
        return true;
    }

    private bool RemoveTail(float _min, float _max)
    {
        int iCount = list.Count;
        if (dataTo - 1 < 0 || iCount <= 0)
            return false;

        var item = tail;
        // Tests the tail's own position, not its far edge, against the tail side of the rect.
        if (!IsOverTail(item.transform.localPosition[axis], _min, _max))
            return false;

        // remove tail item
        --dataTo;
        var item2 = list[iCount - 1];
        list.RemoveAt(iCount-1);
        ReturnItem(item2);
        return true;
    }

    private void ExpandHead()
    {
        float min = rt.min[axis];
        float max = rt.max[axis];
        bool b;
        // Both steps run on every pass so trimming and filling happen together. The loop stops
        // only when a pass changes nothing.
        do
        {
            bool b1 = RemoveTail(min, max);
            bool b2 = AddHead(min, max);
            b = b1 || b2;
        } while (b);
    }

    private void ExpandTail()
    {
        float min = rt.min[axis];
        float max = rt.max[axis];
        bool b;
        do
        {
            bool b1 = RemoveHead(min, max);
            bool b2 = AddTail(min, max);
            b = b1 || b2;
        } while (b);
    }

    private bool IsHeadWrongPosition()
    {
        var bds = scroll.bounds;

        var scrCorners = panel.localCorners;
        var ptLT = scrCorners[0];
        var ptRB = scrCorners[2];

        // True when the content bounds stop short of the panel corner on the head side, which
        // leaves an empty gap before the first item.
        return IsHorizontal() ? bds.min[axis] > ptLT[axis] : bds.max[axis] < ptRB[axis];
    }

    private bool IsTailWrongPosition()
    {
        var bds = scroll.bounds;

        var scrCorners = panel.localCorners;
        var ptLT = scrCorners[0];
        var ptRB = scrCorners[2];

        return IsHorizontal() ? bds.max[axis] < ptRB[axis] : bds.min[axis] > ptLT[axis];
    }

    private void CalculateRect()
    {
        Vector3[] scrWC = panel.worldCorners;
        // Item positions are local to parent, so the panel corners are brought into the same space
        // before being compared.
        scrWC[0] = parent.InverseTransformPoint(scrWC[0]);
        scrWC[2] = parent.InverseTransformPoint(scrWC[2]);

        Vector3 diff = (scrWC[2] - scrWC[0]);
        rt = new Rect();
        rt.max = scrWC[2] + diff * extend;
        rt.min = scrWC[0] - diff * extend;
    }

    #endregion

    public void Update(UIPanel _arg0 = null)
    {
        // The guard stops re-entry while items are being placed or recycled, and does nothing when
        // there is no data.
        if (isUpdating || dataCount <= 0)
            return;

        isUpdating = true;

        // Seeds the list with the item at dataFrom at the origin, so the head and tail properties
        // are not null below.
        if (list.Count <= 0 )
        {
            var item = GetItem(dataFrom);
            item.transform.localPosition = Vector3.zero;
            list.Add(item);
            scroll.ResetPosition();
        }

        CalculateRect();

        UICamera.MouseOrTouch curTouch = UICamera.currentTouch;
        if (curTouch == null)
        {
            ExpandTail();
            ExpandHead();
        }
        else
        {
            Vector2 delt = curTouch.delta;

            // After the factor is applied, a positive delta means content moves toward the tail.
            // Examples: dragging up on a vertical list, or left on a horizontal one.
            delt[axis] *= factor;
            if (delt[axis] > 0)
            {
                // move to tail
                ExpandTail();
            }
            else if (delt[axis] < 0)
            {
                // move to head
                ExpandHead();
            }
        }

        // At either end of the data, a gap at the edge means the list must be refilled from the
        // opposite side after the rect is recalculated.
        if (dataFrom == 0 && IsHeadWrongPosition())
        {
            CalculateRect();
            ExpandTail();
        }
        else if (dataTo == dataCount - 1 && IsTailWrongPosition())
        {
            CalculateRect();
            ExpandHead();
        }

        isUpdating = false;
    }

    /// <summary>
    /// Refreshes the contents of live items in place. Their positions are not changed.
    /// </summary>
    public void UpdateCurrent()
    { 
        if ( dataCount > 0 && list.Count > 0 )
        {
            int iIndex = dataFrom;
            for (int i = 0 ;  i < list.Count ; i++ )
            {
                UpdateItem(iIndex++, list[i]);
            }
        }
    }

    public void Clear(bool bRemoveClipMove = true)
    {
		if (panel != null && bRemoveClipMove)
		{
			panel.onClipMove = null;
		}

        // Returns every live item to the cache. Setting dataTo to dataFrom leaves an empty run, so
        // the next Update restarts from the same data index.
        for (int i = list.Count - 1; i >= 0; --i)
            ReturnItem(list[i]);

        list.Clear();
        dataTo = dataFrom;
    }

    public void Reposition()
    {
        int iCount = list.Count;
        if (iCount > 0)
        {
            var item = list[0];
            var p = item.transform.localPosition;
            // Lays each item out from the previous item's size, keeping the head where it is.
            // Update then fills or trims both ends.
            for (int i = 1; i < iCount; ++i)
            {
                p[axis] -= factor*(space + item.GetSize());
                item = list[i];
                item.transform.localPosition = p;
            }
        }
		Update();
    }

    public void Redraw()
    {
        int iCount = list.Count;
        if (iCount > 0)
        {
            T itemLast = null;
            for (int i = 0; i < iCount; ++i)
            {
                var item = list[i];
                // Refreshes each item before its size is used for the next item, so layout
                // reflects the new content.
                UpdateItem(dataFrom + i, item);
                if (itemLast != null)
                {
                    var p = itemLast.transform.localPosition;
                    p[axis] -= factor * (space + itemLast.GetSize());
                    item.transform.localPosition = p;
                }
                itemLast = item;
            }
        }
		Update();
    }

	/// <summary>
	/// Returns null when the data index has no live item.
	/// </summary>
	public T FindItem(int _index)
	{
		_index -= dataFrom;
		if (_index < 0 || _index >= list.Count)
			return null;
		return list[_index];
	}

    public int FindIndex(T _item)
    {
        var index = list.IndexOf(_item);
        return index < 0 ? -1 : dataFrom + index;
    }

    #region scroll function

    public Vector3 GetSpringPosition(Vector3 _position)
    {
        return MathUtil.GetScrollTargetPosition(scroll, _position, true);
    }

    public SpringPanel MoveTo(Vector3 _position, float _strength = 13f)
    {
        return SpringPanel.Begin(panel.cachedGameObject, GetSpringPosition(_position), _strength);
    }

    #endregion

    /// <summary>
    /// Coroutine that fills the cache with inactive items, one per frame, until it holds _capacity.
    /// Items already cached count toward the total.
    /// </summary>
    public System.Collections.IEnumerator AllocateAsync(int _capacity)
    {
        while ( cacheList.Count < _capacity)
        {
            var item = CreateItem();
            cacheList.Add(item);
            item.gameObject.SetActive(false);
            yield return null;
        }
    }
}
