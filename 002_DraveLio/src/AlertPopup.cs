/*
 * Shows a localized alert message with one or two buttons, chosen by an AlertEnum layout, and
 * routes OK, cancel and close actions to callbacks the caller supplies. UpdateUI sets the text,
 * the button labels and which buttons are visible, then adds the callbacks to the popup's events.
 * The click handlers and Close pop the owning popup from MainSystem's popup stack before raising
 * the matching event. The close button raises the cancel event, while Close raises the close event
 * and acts only when the popup was set up as closeable.
 */
using System;
using UnityEngine;

public class AlertPopup : BasePopup
{
#region inspector

    [SerializeField]
    private UILabel defaultLabel;
    [SerializeField]
    private UIGrid buttonGrid;
    [SerializeField]
    private GameObject okToggle;
    [SerializeField]
    private UILabel okLabel;
    [SerializeField]
    private GameObject cancelToggle;
    [SerializeField]
    private UILabel cancelLabel;

#endregion

    /// <summary>
    /// Set by UpdateUI; decides whether Close pops the popup and what Close returns.
    /// </summary>
    private bool isCloseable;

    public int Selected { get; private set; }
    public event Action OnOkEvent;
    public event Action OnCancelEvent;
    public event Action OnCloseEvent;

    public void UpdateUI(AlertEnum _buttonType, string _key, bool _isCloseable, Action _onOkEvent = null, Action _onCancelEvent = null, Action _onCloseEvent = null, string _addString = null)
    {
		isCloseable = _isCloseable;
        // The key is looked up in StringTable, but _addString is appended as given, without
        // translation.
        defaultLabel.text = StringTable.Get(_key) + (!string.IsNullOrEmpty(_addString) ? _addString : string.Empty);

        switch (_buttonType)
        {
            case AlertEnum.OK:
                okToggle.SetActive(true);
                cancelToggle.SetActive(false);
                okLabel.text = StringTable.Get("BTN_OK");
                cancelLabel.text = string.Empty;
                break;
            case AlertEnum.YES_NO:
                okToggle.SetActive(true);
                cancelToggle.SetActive(true);
                okLabel.text = StringTable.Get("BTN_YES");
                cancelLabel.text = StringTable.Get("BTN_NO");
                break;
            case AlertEnum.YES_LATER:
                okToggle.SetActive(true);
                cancelToggle.SetActive(true);
                okLabel.text = StringTable.Get("BTN_YES");
                cancelLabel.text = StringTable.Get("BTN_NEWVERSION_2");
                break;
            case AlertEnum.RETRY:
                okToggle.SetActive(true);
                cancelToggle.SetActive(false);
                okLabel.text = StringTable.Get("BTN_RETRY");
                cancelLabel.text = string.Empty;
                break;
            case AlertEnum.RETRY_NO:
                okToggle.SetActive(true);
                cancelToggle.SetActive(true);
                okLabel.text = StringTable.Get("BTN_RETRY");
                cancelLabel.text = StringTable.Get("BTN_NO");
                break;
        }
		// Runs after the toggles change, so the grid lays out its children again for the new set
		// of active buttons.
		buttonGrid.Reposition();

		// Handlers are added, not replaced, so calling UpdateUI again on the same popup adds more
		// handlers to each event.
		if (null != _onOkEvent)
		{
			OnOkEvent += _onOkEvent;
		}
		if (null != _onCancelEvent)
		{
			OnCancelEvent += _onCancelEvent;
		}
		if (null != _onCloseEvent)
		{
			OnCloseEvent += _onCloseEvent;
		}
	}

    public void UpdateDefaultLabel(string _text)
    {
        defaultLabel.text = _text;
    }

	public UILabel DefaultLabel { get { return defaultLabel; } }

	public UIGrid ButtonGrid { get { return buttonGrid; } }

	public GameObject OkToggle { get { return okToggle; } }

	public void SetButtonLabels(string _ok, string _cancel)
    {
        okLabel.text = _ok;
        cancelLabel.text = _cancel;
    }

    // UI Event
    public void OnOkClick()
	{
		if (false == IsClosed)
		{
			// Pops first, then raises the event; the IsClosed check keeps a click on a popup that
			// is already closed from doing either.
			MainSystem.ui.main.Popup.PopPopup(parent);
			if (null != OnOkEvent)
			{
				OnOkEvent();
			}
		}
    }

	public override void OnCloseClick()
	{
		if (false == IsClosed)
		{
			// The close button counts as cancel: it raises OnCancelEvent, not OnCloseEvent.
			MainSystem.ui.main.Popup.PopPopup(parent);
			if (null != OnCancelEvent)
			{
				OnCancelEvent();
			}
		}
	}

    // Popup Event
    public override bool Close()
    {
		// A popup that is not closeable ignores the close request, raises nothing and returns
		// false.
		if (isCloseable)
		{
			MainSystem.ui.main.Popup.PopPopup(parent);
			if (null != OnCloseEvent)
			{
				OnCloseEvent();
			}
		}

        return isCloseable;
    }
}
