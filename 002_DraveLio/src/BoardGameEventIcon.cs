/*
 * Drives the lobby icon for the board game event. UpdateUI sets both toggles from whether the
 * event is ongoing, shows the title, and restarts a countdown coroutine that rewrites the time
 * label about once a second until the end time, then refreshes the toggles. A click first aborts
 * any pending lobby popup. If the event is still ongoing, it asks the server to enter the event:
 * success stores the response and fades into the board game scene, while failure shows a popup and
 * refreshes the toggles.
 */
using System.Collections;
using UnityEngine;

public class BoardGameEventIcon : EventIconBase
{
    [SerializeField, Header("-Icon")]
    private UIToggle eventToggle;
    [SerializeField]
    private UIToggle iconEnableToggle;
    [SerializeField]
    private UILabel iconTitleLabel;
    [SerializeField]
    private UILabel iconTimeLabel;
    private Coroutine timerCoroutine;
    private LeftTimer leftTimer;

    /// <summary>
    /// Both toggles start off until UpdateUI sets them from the event state.
    /// </summary>
    public void Awake()
    {
        eventToggle.value = false;
        iconEnableToggle.value = false;
    }

    public void UpdateUI()
    {
        this.UpdateState(this.IsOn());
        this.UpdateIconLabel();
        // Stops the earlier countdown so that repeated UpdateUI calls never leave two timers
        // writing the same label.
        if (this.timerCoroutine != null)
        {
            base.StopCoroutine(this.timerCoroutine);
        }
        this.leftTimer.EndTime = MainSystem.user.GameEvent.BoardGame.EndTime;
        this.timerCoroutine = base.StartCoroutine(this.TimerAsync(this.leftTimer));
    }

    private void UpdateIconLabel()
    {
        this.iconTitleLabel.text = MainSystem.user.GameEvent.BoardGame.Title;
    }

    private void UpdateState(bool state)
    {
        this.eventToggle.value = state;
        this.iconEnableToggle.value = state;
        // For an invalid user or a tier-0 menu guide, the event toggle is forced off even while
        // the event runs; the enable toggle still follows the state.
        if (MainSystem.user.IsInvalid || MainSystem.user.MenuGuide.IsTier0())
        {
            this.eventToggle.value = false;
        }
    }

    private IEnumerator TimerAsync(LeftTimer _timer)
    {
        // The do-while writes the label at least once, even if the timer is already complete, and
        // then once per second until it completes.
        do
        {
            this.iconTimeLabel.text = string.Format(StringTable.Get("BOOST_EVENT_BUTTON_TIME_01"), TimeUtil.GetTimeText(_timer.LeftTime));
            yield return base.StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(1f));
        }
        while (!_timer.IsComplete);
        // Once the timer completes, the toggles are refreshed and the handle is cleared, so the
        // next UpdateUI has nothing to stop.
        this.UpdateState(this.IsOn());
        this.timerCoroutine = null;
    }

    private bool IsOn()
    {
        return MainSystem.user.GameEvent.BoardGame.IsOngoing();
    }

    public void OnBoardGameEventClick()
    {
        Lobby lobby = MainSystem.ui.Get<Lobby>();
        if (lobby != null)
        {
            lobby.AbortShowingLobbyPopup();
        }
        // The pending lobby popup is aborted even when the event has ended and the click does
        // nothing else.
        if (!MainSystem.user.GameEvent.BoardGame.IsOngoing())
        {
            return;
        }
        // The callback returns true only on success. An expired event shows the end popup instead
        // of the generic error popup, and both failure paths refresh the toggles.
        WWWHelper.BoardGameEnter(delegate (WWWResponse.BoardGameEnter _response)
        {
            if (WWWError.IsSuccess(_response))
            {
                MainSystem.user.GameEvent.BoardGame.ReadFromResponse(_response);
                MainSystem.RunSystemCoroutine(this.LoadBoardGameEventAync(), null);
                return true;
            }
            else
            {
                if (WWWError.IsError(_response, WWWError.Expired))
                {
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_END", true, null, null, null, null);
                    this.UpdateState(this.IsOn());
                    return false;
                }
                MainSystem.ui.main.Popup.CreateErrorPopup(_response, null, null);
                this.UpdateState(this.IsOn());
                return false;
            }
        });
    }

    private IEnumerator LoadBoardGameEventAync()
    {
        // Camera events stay locked through the fade, the model hide and the scene change, until
        // the scope is disposed.
        using (DisableCameraEventScope.Lock())
        {
            yield return Loading.FadeInTransition(0f, 0.5f, true);
            MainSystem.ui.main.Model.Hide();
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.BoardGameEvent, null, null), null);
        }
    }
}
