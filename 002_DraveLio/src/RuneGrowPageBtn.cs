/*
 * Holds a page number and a UIToggle reference, both set in the inspector.
 */
using UnityEngine;

public class RuneGrowPageBtn : MonoBehaviour
{
    public int pageNo;
    [SerializeField]
    public UIToggle toggle;
}
