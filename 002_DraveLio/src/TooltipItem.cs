/*
 * Opens and closes a tooltip on click through a TooltipUtil. It forwards the tooltip's open and
 * close events to inspector UnityEvents. It fires onForceTouchEvent when a hard press happens
 * while the item is held.
 */
using UnityEngine;
using UnityEngine.Events;

public class TooltipItem : MonoBehaviour
{
	[SerializeField]
	private Collider2D exceptArea;

	[SerializeField]
	protected bool isStartOpen;

	[SerializeField]
	protected UnityEvent onOpenEvent;

	[SerializeField]
	protected UnityEvent onCloseEvent;

	[SerializeField]
	protected UnityEvent onForceTouchEvent;

	private bool isPressed;

	protected TooltipUtil tooltip { get; private set; }

	protected virtual void Awake()
	{
		tooltip = new TooltipUtil(exceptArea);
		tooltip.OnOpenEvent += onOpenEvent.Invoke;
		tooltip.OnCloseEvent += onCloseEvent.Invoke;
		// Closing first runs onCloseEvent and leaves a known closed state before the optional
		// start-open toggle.
		tooltip.Close();
		if (isStartOpen)
		{
			tooltip.Toggle(this);
		}
	}

	public void OnClick()
	{
		tooltip.Toggle(this);
	}

	public void ForceClose()
	{
		tooltip.Close();
	}

	private void OnDestroy()
	{
		tooltip.Close();
	}

	private void OnPress(bool _isPressed)
	{
		isPressed = _isPressed;
	}

	private void Update()
	{
		// Clearing isPressed makes one hard press fire the event only once per press.
		if (isPressed && TooltipUtil.CheckForceTouch())
		{
			isPressed = false;
			if (onForceTouchEvent != null)
			{
				onForceTouchEvent.Invoke();
			}
		}
	}
}
