/*
 * Drives a credit-booster event icon from the user's booster data. UpdateUI is the entry point: it
 * picks an icon state, sets two toggles, fills the title and banner labels, then restarts a
 * coroutine that rewrites the remaining-time labels once per second. When the timer completes, the
 * coroutine hides the icon. The coroutine handle and the LeftTimer instance are shared between
 * UpdateUI and TimerAsync, and OnEventIconClick fills tooltip labels for the current state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

//-------------------------------------------------------------------------
#region # class EventIcon
public class EventIcon : EventIconBase
{
	[SerializeField] [Header("-Icon")] private UIToggle eventToggle;
	[SerializeField] private UIToggle iconEnableToggle;
	[SerializeField] private UILabel[] iconTitleLabel;
	[SerializeField] private UILabel[] iconTimeLabel;

	/// <summary>
	/// Tooltip arrays are indexed by IconState cast to int, so they need entries at index 0
	/// (ENABLE) and 1 (DISABLE).
	/// </summary>
	[SerializeField] [Header("-Tooltip")] private UILabel[] tooltipTitleLabel;
	[SerializeField] private UILabel[] tooltipDescLabel;

	[Header("-Banner")] public UILabel[] bannerTitleLabel;
	
	private enum IconState { ENABLE, DISABLE, OFF }
	
	private Coroutine timerCoroutine;
	/// <summary>
	/// One LeftTimer is reused; each UpdateUI call overwrites its EndTime rather than creating a
	/// new timer.
	/// </summary>
	private LeftTimer leftTimer = new LeftTimer();

	//--------------------------------------------------------------------
	public void Awake()
	{
		// Both toggles start off, so the icon stays hidden until UpdateUI runs.
		eventToggle.value = false;
		iconEnableToggle.value = false;
	}

	//--------------------------------------------------------------------
	// BGM 이벤트 아이콘 버튼 상태 검사
	private static IconState GetState()
	{
		var state = IconState.OFF;
		var booster = MainSystem.user.GameEvent.CreditBooster;
		// The icon shows only when the booster is Enabled or Disabled and has RemainTime above
		// zero; any other state, or zero time left, yields OFF.
		if (((int) booster.State == (int) GameEventData.CreditBoosterData.StateEnum.Enabled ||
			 (int) booster.State == (int) GameEventData.CreditBoosterData.StateEnum.Disabled) &&
			booster.RemainTime > 0)
		{
			state = (int) booster.State == (int) GameEventData.CreditBoosterData.StateEnum.Enabled
				? IconState.ENABLE
				: IconState.DISABLE;
		}

		return state;
	}

	//--------------------------------------------------------------------
	// UI 업데이트
	public void UpdateUI()
	{
		UpdateState(GetState());
		UpdateIconLabel();

		// Stopping the previous loop keeps a single coroutine writing the time labels after
		// repeated UpdateUI calls.
		if (null != this.timerCoroutine)
			StopCoroutine(this.timerCoroutine);

		this.leftTimer.EndTime = MainSystem.user.GameEvent.CreditBooster.EndTime;
		timerCoroutine = StartCoroutine(TimerAsync(this.leftTimer));
	}

	//--------------------------------------------------------------------
	// 아이콘 라벨 정보 업데이트
	private void UpdateIconLabel()
	{
		var title = string.Format(StringTable.Get(StringData.Code.BOOST_EVENT_POPUP_TITLE_01),
			MainSystem.user.GameEvent.CreditBooster.ItemValue1);
		
		for (var i = 0; i < iconTitleLabel.Length; ++i)
		{
			iconTitleLabel[i].text = title;
		}
		
		title = string.Format(StringTable.Get(StringData.Code.BOOST_EVENT_BUTTON_TITLE_01),
			MainSystem.user.GameEvent.CreditBooster.ItemValue1);
		for (var i = 0; i < bannerTitleLabel.Length; ++i)
		{
			bannerTitleLabel[i].text = title;
		}
	}

	//--------------------------------------------------------------------
	// 아이콘 상태 업데이트
	private void UpdateState(IconState state)
	{
		switch(state)
		{
			case IconState.ENABLE:
				eventToggle.value = true;
				iconEnableToggle.value = true;
				break;
			case IconState.DISABLE:
				eventToggle.value = true;
				iconEnableToggle.value = false;
				break;
			// OFF hides the icon but leaves iconEnableToggle as it was.
			default:
				eventToggle.value = false;
				break;
		}

		// An invalid user or a tier-0 menu guide hides the icon whatever the booster state.
		if (MainSystem.user.IsInvalid || MainSystem.user.MenuGuide.IsTier0())
		{
			eventToggle.value = false;
		}
	}

	//--------------------------------------------------------------------
	// 아이콘 남은 시간 체크
	private IEnumerator TimerAsync(LeftTimer _timer)
	{
		// As a do-while, the labels are written at least once even if the timer is already
		// complete, and the loop ends after the following one-second wait.
		do
		{
			var timeText = string.Format(StringTable.Get(StringData.Code.BOOST_EVENT_BUTTON_TIME_01),
				TimeUtil.GetTimeText(_timer.LeftTime));
			for (var i = 0; i < iconTimeLabel.Length; ++i)
			{
				iconTimeLabel[i].text = timeText;
			}

			yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1.0f));
		} while (!_timer.IsComplete);
		
		// Hides the icon and clears the handle once time runs out.
		UpdateState(IconState.OFF);
		timerCoroutine = null;
	}

	//--------------------------------------------------------------------
	// 이벤트 아이콘을 눌렀을 때 처리
	public void OnEventIconClick()
	{
		var state = GetState();
		// In the OFF state no tooltip label is changed.
		switch (state)
		{
			case IconState.ENABLE:
				var value = MainSystem.user.GameEvent.CreditBooster.ItemValue1;
				tooltipTitleLabel[(int) state].text = string.Format(StringTable.Get(StringData.Code.BOOST_EVENT_POPUP_TITLE_01), value);
				tooltipDescLabel[(int) state].text = string.Format(StringTable.Get(StringData.Code.BOOST_EVENT_POPUP_TEXT_01), value);
				break;
			case IconState.DISABLE:
				tooltipTitleLabel[(int) state].text = string.Format(StringTable.Get(StringData.Code.BOOST_EVENT_POPUP_TITLE_01), MainSystem.user.GameEvent.CreditBooster.ItemValue1);
				tooltipDescLabel[(int) state].text = StringTable.Get(StringData.Code.BOOST_EVENT_POPUP_TEXT_02);
				break;
		}
	}
}
#endregion

//-------------------------------------------------------------------------

#region # class EventIconBase
public class EventIconBase : MonoBehaviour
{
    /// <summary>
    /// Hides the icon by deactivating its own GameObject through NGUI.
    /// </summary>
    public void FadeOut()
    {
	    NGUITools.SetActiveSelf(gameObject, false);
    }
}
#endregion
