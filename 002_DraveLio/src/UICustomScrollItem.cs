using UnityEngine;

/// <summary>
/// Base of the row components that a UICustomScrollView's template carries.
/// </summary>
public class UICustomScrollItem : MonoBehaviour
{
}
