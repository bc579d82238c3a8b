using UnityEngine;

/// <summary>
/// One row object of a UICustomScrollView and the list index it currently shows.
/// </summary>
public class UIListNode
{
    public int Index;
    public GameObject Target;
}
