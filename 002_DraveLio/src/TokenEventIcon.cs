/*
 * Drives the token event's menu icon and banners from the user's current token event. UpdateUI
 * sets the toggles and sprite, stops any running timer and then either waits for the event to
 * start or shows the title and counts down to the end. Each timer calls UpdateUI again when it
 * finishes, so the icon keeps itself up to date. Clicking while the event is ongoing fades out and
 * loads the event shop scene.
 */
using System.Collections;
using UnityEngine;

public class TokenEventIcon : EventIconBase
{
	[SerializeField]
	[Header("-Icon")]
	private UIToggle eventToggle;

	[SerializeField]
	private UIToggle iconEnableToggle;

	[SerializeField]
	private UISprite iconImage;

	[SerializeField]
	private UILabel iconTitleLabel;

	[SerializeField]
	private UILabel iconTimeLabel;

	[Header("-Banner")]
	public UILabel[] bannerTitleLabel;

	private Coroutine timerCoroutine;

	private LeftTimer leftTimer;

	public void Awake()
	{
		eventToggle.value = false;
		iconEnableToggle.value = false;
	}

	public void UpdateUI()
	{
		UpdateState(MainSystem.user.GameEvent.Token.CurrentEvent);
		// Only one timer may run at a time. Stopping the old one keeps two loops from both
		// updating the label and calling UpdateUI.
		if (timerCoroutine != null)
		{
			StopCoroutine(timerCoroutine);
		}
		// Before the event starts, the timer counts down to StartTime and leaves the labels
		// unchanged.
		if (!MainSystem.user.GameEvent.Token.IsOngoing() && MainSystem.user.GameEvent.Token.CurrentEvent.StartTime > TimerManager.currServerTime)
		{
			leftTimer.EndTime = MainSystem.user.GameEvent.Token.CurrentEvent.StartTime;
			timerCoroutine = StartCoroutine(StartTimerAsync(leftTimer));
		}
		else
		{
			UpdateIconLabel();
			leftTimer.EndTime = MainSystem.user.GameEvent.Token.CurrentEvent.EndTime;
			timerCoroutine = StartCoroutine(TimerAsync(leftTimer));
		}
	}

	private void UpdateIconLabel()
	{
		string text = MainSystem.user.GameEvent.Token.CurrentEvent.Title;
		iconTitleLabel.text = text;
		text = string.Format(StringTable.Get("BOOST_EVENT_BUTTON_TITLE_01"), MainSystem.user.GameEvent.CreditBooster.ItemValue1);
		for (int i = 0; i < bannerTitleLabel.Length; i++)
		{
			bannerTitleLabel[i].text = text;
		}
	}

	private void UpdateState(GameEventData.TokenEvent _data)
	{
		bool value = _data.IsOngoing();
		eventToggle.value = value;
		iconEnableToggle.value = value;
		Util.SetSpriteName(iconImage, _data.GetEventTokenSprite_A);
		// Invalid users and tier-0 guide users never see the event toggle on, whatever the event
		// state.
		if (MainSystem.user.IsInvalid || MainSystem.user.MenuGuide.IsTier0())
		{
			eventToggle.value = false;
		}
	}

	private IEnumerator StartTimerAsync(LeftTimer _timer)
	{
		do
		{
			// Completion is checked once per second, and the loop body runs once before the first
			// check.
			yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(1f));
		}
		while (!_timer.IsComplete);
		UpdateUI();
	}

	private IEnumerator TimerAsync(LeftTimer _timer)
	{
		do
		{
			string text = string.Format(StringTable.Get("BOOST_EVENT_BUTTON_TIME_01"), TimeUtil.GetTimeText(_timer.LeftTime));
			iconTimeLabel.text = text;
			yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(1f));
		}
		while (!_timer.IsComplete);
		// The field is cleared before UpdateUI, which starts a new timer and keeps its handle.
		timerCoroutine = null;
		UpdateUI();
	}

	public void OnEventIconClick()
	{
		if (MainSystem.user.GameEvent.Token.IsOngoing())
		{
			MainSystem.RunSystemCoroutine(LoadEventShopAync());
		}
	}

	private IEnumerator LoadEventShopAync()
	{
		using (DisableCameraEventScope disableCameraEventScope = DisableCameraEventScope.Lock())
		{
			yield return Loading.FadeInTransition(0f, 0.5f);
			MainSystem.ui.main.Model.Hide();
			yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.EventShop));
		}
	}
}
