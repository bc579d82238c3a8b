/*
 * Tracks which GameObject has an open tooltip and closes the tooltip when a press lands somewhere
 * else. While it is open, it listens to UICamera.onPress. A press on the target itself or inside
 * the except collider keeps it open. CheckForceTouch separately reports a hard press.
 */
using System;
using UnityEngine;

public class TooltipUtil
{
	private GameObject target;

	private Collider2D except;

	public event Action OnOpenEvent;

	public event Action OnCloseEvent;

	public TooltipUtil()
	{
	}

	public TooltipUtil(Collider2D _except)
	{
		except = _except;
	}

	private void Open(GameObject _target)
	{
		// Removing the handler before adding it keeps it subscribed once even when Open runs
		// several times.
		UICamera.onPress -= OnFallbackPress;
		UICamera.onPress += OnFallbackPress;
		target = _target;
		if (this.OnOpenEvent != null)
		{
			this.OnOpenEvent();
		}
	}

	public void Close()
	{
		UICamera.onPress -= OnFallbackPress;
		if (this.OnCloseEvent != null)
		{
			this.OnCloseEvent();
		}
		target = null;
	}

	public bool Toggle(GameObject _target)
	{
		if (_target == null)
		{
			return false;
		}
		if (target == null)
		{
			Open(_target);
			return true;
		}
		// Toggling the same target closes it. A different target closes the old tooltip and opens
		// the new one.
		if (target == _target)
		{
			Close();
			return false;
		}
		Close();
		Open(_target);
		return true;
	}

	public bool Toggle(Component _target)
	{
		if (_target == null)
		{
			return false;
		}
		return Toggle(_target.gameObject);
	}

	public void SetExcept(Collider2D _except)
	{
		except = _except;
	}

	private void OnFallbackPress(GameObject _object, bool _isPress)
	{
		if (_isPress && (!(target != null) || !(target == _object)) && (!(except != null) || !except.OverlapPoint(UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos))))
		{
			Close();
		}
	}

	public static bool CheckForceTouch()
	{
		if (Input.stylusTouchSupported)
		{
			for (int i = 0; i < Input.touches.Length; i++)
			{
				Touch touch = Input.touches[i];
				// A press counts as forced at 90% of the maximum pressure. When stylus input is
				// supported, only stylus touches are checked.
				if (touch.type == TouchType.Stylus && touch.pressure >= touch.maximumPossiblePressure * 0.9f)
				{
					GameBridge.GenerateHeavyFeedback();
					return true;
				}
			}
		}
		else if (Input.touchPressureSupported)
		{
			for (int j = 0; j < Input.touches.Length; j++)
			{
				Touch touch2 = Input.touches[j];
				if (touch2.pressure >= touch2.maximumPossiblePressure * 0.9f)
				{
					GameBridge.GenerateHeavyFeedback();
					return true;
				}
			}
		}
		return false;
	}
}
