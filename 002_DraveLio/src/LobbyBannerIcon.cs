/*
 * Page indicator for the lobby banner. On toggles the highlight object, and OnSelect passes the
 * stored page index to the callback set by UpdateUI.
 */
using System;
using UnityEngine;

public class LobbyBannerIcon : MonoBehaviour
{
    [SerializeField] GameObject on;
    [SerializeField] GameObject off;

    public bool On
    {
        // Only the on object is read or toggled; a missing one reads as false and ignores writes.
        get { return on != null && on.activeSelf; }
        set
        {
            if (on != null) on.SetActive(value);
        }
    }
    int index = 0;
    Action<int> SelectedAction;

    public void UpdateUI(int _index, Action<int> _OnSelected)
    {
        index = _index;
        SelectedAction = _OnSelected;
    }
    public void OnSelect()
    {
        if (SelectedAction != null)
        {
            SelectedAction(index);
        }
    }
}
