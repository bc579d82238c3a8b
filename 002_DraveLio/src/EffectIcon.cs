/*
 * UI icon that shows a tooltip while pressed and can move itself between an active grid and a
 * disabled group. OnPress first cancels any pending delayed-tooltip coroutine; CheckLongPressProc
 * waits UICamera's tooltip delay, shows the tooltip and clears that handle.
 */
using UnityEngine;
using System.Collections;
using TordeVia;

public class EffectIcon : MonoBehaviour
{
    [SerializeField]
    protected UIGrid activeGroup;
    [SerializeField]
    protected GameObject disableGroup;

    protected SWCoroutine pressEnumerator = null;

    protected virtual void ShowToolTip()
    { }
    protected virtual void HideToolTip()
    { }
    public void OnPress(bool isPressed)
    {
        if (pressEnumerator != null)
        {
            SWCoroutineManager.StopSWCoroutine(this, pressEnumerator);
            pressEnumerator = null;
        }

        if (isPressed)
            ShowToolTip();
        else
            HideToolTip();
    }

    IEnumerator CheckLongPressProc()
    {
        yield return SWCoroutineManager.WaitSWCoroutine(this, UICamera.current.tooltipDelay);
        ShowToolTip();

        pressEnumerator = null;

    }
    /// <summary>
    /// Reparents to the active grid or the disabled group only when both are assigned, then
    /// repositions the grid so it closes the gap or places the icon; the active state is set either
    /// way.
    /// </summary>
    public void SetActive(bool _active)
    {
        if (activeGroup && disableGroup)
        {
            if (_active)
                transform.parent = activeGroup.transform;
            else
                transform.parent = disableGroup.transform;

            activeGroup.Reposition();
        }

        NGUITools.SetActiveSelf(gameObject, _active);
    }
}
