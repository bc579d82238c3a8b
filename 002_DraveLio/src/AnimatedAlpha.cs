/*
 * Copies the alpha field onto an NGUI widget and/or panel on the same object every LateUpdate, in
 * edit mode too, so animating the field drives the UI's alpha.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedAlpha : MonoBehaviour
{
    [Range(0f, 1f)]
    public float alpha = 1f;

    private UIWidget mWidget;
    private UIPanel mPanel;

    void OnEnable()
    {
        mWidget = GetComponent<UIWidget>();
        mPanel = GetComponent<UIPanel>();
        LateUpdate();
    }

    void LateUpdate()
    {
        if (mWidget != null)
            mWidget.alpha = alpha;
        if (mPanel != null)
            mPanel.alpha = alpha;
    }
}
