/*
 * Shows a credit-booster event icon: toggles for whether the event runs and is active, title and
 * banner labels, a per-second countdown, and tooltip text. UpdateUI reads the booster from
 * MainSystem.user and sets the toggles through UpdateState. It then fills the labels and restarts
 * the countdown, which switches the icon off when its timer completes. OnEventIconClick rereads
 * the state and fills only the tooltip labels for that state.
 */
using TordeVia;
using System.Collections;
using UnityEngine;

public class TicketEventIcon : MonoBehaviour {

	[SerializeField, Header("-Icon")]
	private UIToggle		eventToggle;
	[SerializeField]
	private UIToggle		iconEnableToggle;
	[SerializeField]
	private UILabel[]		iconTitleLabel;
	[SerializeField]
	private UILabel[]		iconTimeLabel;
	
	[SerializeField, Header("-Tooltip")]
	private UILabel[]		tooltipTitleLabel;
	[SerializeField]
	private UILabel[]		tooltipDescLabel;

	[Header("-Banner")]
	public UILabel[]		bannerTitleLabel;

	private Coroutine		timerCoroutine;
	private LeftTimer		leftTimer;

	public void Awake()
	{
		eventToggle.value		= false;
		iconEnableToggle.value	= false;
	}
	/// <summary>
	/// ENABLE and DISABLE (0 and 1) also index the tooltip label arrays in OnEventIconClick.
	/// </summary>
	private enum IconState :int
	{
		ENABLE,
		DISABLE,
		OFF,
	}

	static private IconState GetState()
	{
		// Enabled or Disabled with RemainTime above 0 map to ENABLE or DISABLE; any other case
		// stays OFF.
		IconState result = IconState.OFF;
		GameEventData.CreditBoosterData.StateEnum state = MainSystem.user.GameEvent.CreditBooster.State;

		if (state == GameEventData.CreditBoosterData.StateEnum.Enabled|| state == GameEventData.CreditBoosterData.StateEnum.Disabled)
		{
			if(MainSystem.user.GameEvent.CreditBooster.RemainTime > 0)
			{
				result = state == GameEventData.CreditBoosterData.StateEnum.Enabled ? IconState.ENABLE : IconState.DISABLE;
			}
		}
		return result;
	}

	public void UpdateUI()
	{
		UpdateState(GetState());
		UpdateIconLabel();

		// Stopping the old coroutine keeps a single countdown running, against the fresh end time.
		if (timerCoroutine != null)
			StopCoroutine(timerCoroutine);

		leftTimer.EndTime	= MainSystem.user.GameEvent.CreditBooster.EndTime;
		timerCoroutine		= StartCoroutine(TimerAsync(leftTimer));		
	}
	private void UpdateIconLabel()
	{
		string value = string.Format(StringTable.Get("BOOST_EVENT_POPUP_TITLE_01"), MainSystem.user.GameEvent.CreditBooster.ItemValue1);
		for (int i = 0; i < iconTitleLabel.Length; i++)
			iconTitleLabel[i].text = value;

		value = string.Format(StringTable.Get("BOOST_EVENT_BUTTON_TITLE_01"), MainSystem.user.GameEvent.CreditBooster.ItemValue1);
		for (int i = 0; i < bannerTitleLabel.Length; i++)
			bannerTitleLabel[i].text = value;
	}
	private void UpdateState(IconState state)
	{
		switch (state)
		{
			case IconState.ENABLE:
				eventToggle.value		= true;
				iconEnableToggle.value	= true;
				break;
			case IconState.DISABLE:
				eventToggle.value		= true;
				iconEnableToggle.value	= false;
				break;
			// OFF clears only eventToggle; iconEnableToggle keeps its last value.
			default:
				eventToggle.value = false;
				break;
		}
		// Checked after the switch, so an invalid user or a tier 0 guide state hides the icon
		// whatever the booster state.
		if(MainSystem.user.IsInvalid || MainSystem.user.MenuGuide.IsTier0())
			eventToggle.value = false;
	}

	private IEnumerator TimerAsync(LeftTimer _timer)
	{
		// A do-while writes the time labels at least once, even for a timer that has already
		// completed.
		do
		{
			string str = string.Format(StringTable.Get("BOOST_EVENT_BUTTON_TIME_01"), TimeUtil.GetTimeText(_timer.LeftTime));
			for (int i = 0; i < iconTimeLabel.Length; i++)
				iconTimeLabel[i].text = str;

			yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1f));
		}
		while (_timer.IsComplete == false);
		UpdateState(IconState.OFF);
		timerCoroutine = null;
	}

	public void OnEventIconClick()
	{
		// OFF has no case, so the tooltip labels keep their previous text.
		IconState state = GetState();
		switch (state)
		{
			case IconState.ENABLE:
				int ticketPoint	= MainSystem.user.GameEvent.CreditBooster.ItemValue1;
				tooltipTitleLabel[(int)state].text = string.Format(StringTable.Get("BOOST_EVENT_POPUP_TITLE_01"), ticketPoint);
				tooltipDescLabel[(int)state].text = string.Format(StringTable.Get("BOOST_EVENT_POPUP_TEXT_01"), ticketPoint);
				break;

			case IconState.DISABLE:
				tooltipTitleLabel[(int)state].text = string.Format(StringTable.Get("BOOST_EVENT_POPUP_TITLE_01"), MainSystem.user.GameEvent.CreditBooster.ItemValue1);
				tooltipDescLabel[(int)state].text = StringTable.Get("BOOST_EVENT_POPUP_TEXT_02");
				break;
		}
	}
}
