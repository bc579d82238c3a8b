/*
 * Each LateUpdate, in edit mode too, pushes the color field onto the required UIWidget, so
 * animating the field tints the widget.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget)), ExecuteInEditMode]
public class AnimatedColor : MonoBehaviour
{
    public Color color = Color.white;

    UIWidget mWidget;

    void OnEnable()
    {
        mWidget = GetComponent<UIWidget>();
        LateUpdate();
    }

    void LateUpdate()
    {
        mWidget.color = color;
    }
}
