/*
 * Shows the notification count for one alarm category as a badge. The badge hides when the count
 * is zero or when its managed content is switched off. Awake draws the first count, then
 * subscribes UpdateUI to the alarm and SetContentsOff to the content switch, and OnDestroy removes
 * both.
 */
using UnityEngine;

public class Badge : MonoBehaviour
{

	[SerializeField] private UILabel label;
	[SerializeField] private ALARM_CATEGORY type;
	[SerializeField] private bool isTotalCount = true;
	[SerializeField] private ALARM_DIVISION[] divisions;
	[SerializeField] private MANAGED_CONTENTS contentsType;
	private readonly string _OVERHUNDRED = "99+";

	public bool IsContentOff
	{
		get
		{
			return !MainSystem.contents.GetContentsState(contentsType);
		}
	}

	private void Awake()
	{
		var alarm = MainSystem.alarm;
		if (alarm != null)
		{
			var count = alarm.GetNews(type, ALARM_DIVISION.Max);
			UpdateUI(count);
			alarm.AddEvent(type, UpdateUI);
			MainSystem.contents.AddCallBack(contentsType, SetContentsOff);
		}
	}

	public void UpdateUI(int _count)
	{
		if (IsContentOff)
		{
			gameObject.SetActive(false);
			return;
		}

		// With isTotalCount off, the pushed count is ignored and recomputed as the sum over the
		// listed divisions. An empty array gives 0, which hides the badge.
		if (!isTotalCount)
		{
			_count = 0;
			for (int i = 0; i < divisions.Length; i++)
			{
				_count += MainSystem.alarm.GetNews(type, divisions[i]);
			}
		}

		gameObject.SetActive(_count > 0);

		if (null != label)
		{
			// Example: a count of 100 shows as 99+, and 99 shows as 99.
			label.text = _count < 100 ? _count.ToString() : _OVERHUNDRED;
		}
	}

	private void OnDestroy()
	{
		var alarm = MainSystem.alarm;
		if (alarm != null)
		{
			alarm.RemoveEvent(type, UpdateUI);

			if (MainSystem.contents != null)
			{
				MainSystem.contents.RemoveCallBack(contentsType, SetContentsOff);
			}
		}
	}

	/// <summary>
	/// Ignores _active and re-reads the Max-division count, so UpdateUI alone decides visibility.
	/// </summary>
	public void SetContentsOff(MANAGED_CONTENTS _contentsType, bool _active)
	{
		if (contentsType == _contentsType)
		{
			UpdateUI(MainSystem.alarm.GetNews(type, ALARM_DIVISION.Max));
		}
	}
}
