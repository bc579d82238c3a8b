using System;
using UnityEngine;

/// <summary>
/// A swipeable pager of three page objects - prev, current and next - in a scroll view centred
/// by a UICenterOnChild. When a swipe or CenterOn settles on a neighbour, the pages turn so that
/// it becomes current and UpdateUI is asked to fill it; settling back on the current page calls
/// UpdateFail.
/// </summary>
[Serializable]
public abstract class PageListUtil<T> where T : Component
{
    [SerializeField]
    protected UICenterOnChild center;

    /// <summary>The three pages, laid out side by side from the first.</summary>
    [SerializeField]
    private T[] items = new T[3];

    protected T prev;
    protected T current;
    protected T next;

    /// <summary>The distance from one page to the next, as the pages are first laid out.</summary>
    private Vector3 pageStep;

    public void Init()
    {
        current = items[0];
        next = items[1];
        prev = items[2];
        pageStep = next.transform.localPosition - current.transform.localPosition;
        center.onFinished = OnCenterFinished;
    }

    public T GetItem(int index)
    {
        return items[index];
    }

    /// <summary>
    /// Turns the pages by offset (1: the next page becomes current, -1: the previous one) and
    /// puts the neighbours beside the current page, shown only where there is one.
    /// </summary>
    protected void Reposition(int offset, bool hasPrev, bool hasNext)
    {
        if (offset != 0)
        {
            Turn(offset);
        }

        Vector3 position = current.transform.localPosition;
        prev.transform.localPosition = position - pageStep;
        next.transform.localPosition = position + pageStep;
        current.gameObject.SetActive(true);
        prev.gameObject.SetActive(hasPrev);
        next.gameObject.SetActive(hasNext);
    }

    private void OnCenterFinished()
    {
        GameObject centered = center.centeredObject;
        if (centered != null && centered == next.gameObject)
        {
            Turn(1);
            UpdateUI(current);
        }
        else if (centered != null && centered == prev.gameObject)
        {
            Turn(-1);
            UpdateUI(current);
        }
        else
        {
            UpdateFail(current);
        }
    }

    private void Turn(int offset)
    {
        T old = offset > 0 ? prev : next;
        if (offset > 0)
        {
            prev = current;
            current = next;
            next = old;
        }
        else
        {
            next = current;
            current = prev;
            prev = old;
        }
    }

    /// <summary>A swipe settled on a neighbour page, which is now current.</summary>
    protected abstract void UpdateUI(T _item);

    /// <summary>A swipe settled back on the current page.</summary>
    protected abstract void UpdateFail(T _item);
}
