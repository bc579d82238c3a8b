/*
 * Each LateUpdate, in edit mode too, rounds the float width and height fields to whole pixels and
 * applies them to a UIWidget if one is present.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedWidget : MonoBehaviour
{
    public float width = 1f;
    public float height = 1f;

    private UIWidget mWidget;

    void OnEnable()
    {
        mWidget = GetComponent<UIWidget>();
        LateUpdate();
    }

    void LateUpdate()
    {
        if (mWidget != null)
        {
            mWidget.width = Mathf.RoundToInt(width);
            mWidget.height = Mathf.RoundToInt(height);
        }
    }
}
