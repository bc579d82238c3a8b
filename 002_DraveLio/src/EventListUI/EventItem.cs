/*
 * Drives one row of the event list. UpdateUI takes an event's data and picks the banner, title and
 * description by event type. For board-game and consume events it also sets up an alarm badge. It
 * then starts a coroutine that counts the end time down on the label. CompareTo orders rows by end
 * time and then by event type, which is how the list sorts them. A click runs ShowPopupAsync,
 * which either moves to the event's scene behind fade transitions or shows an ended toast. The
 * board-game path first waits for a server enter request before it loads.
 */
namespace EventListUI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class EventItem : MonoBehaviour, System.IComparable<EventItem>
    {
        [SerializeField] private GameObject badgeToogle;
        [SerializeField] private UILabel badgeText;
        [SerializeField] private ALARM_CATEGORY badgeType;
        [SerializeField] private List<ALARM_DIVISION> badgeDivisions = new List<ALARM_DIVISION>();

        [SerializeField] private UISprite bannerSprite;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel timeLabel;
        [SerializeField] private UILabel effectLabel;
        [SerializeField] private UITable[] infoTable;

        [SerializeField] private GameObject openToggle;
        [SerializeField] private GameObject shortcutToggle;

        /// <summary>
        /// Badge text shown once the summed count reaches 100.
        /// </summary>
        private readonly string _OVERHUNDRED = "99+";

        /// <summary>
        /// Handle of the countdown coroutine so OnDestroy can stop it. It refers only to the most
        /// recent one that UpdateUI started.
        /// </summary>
        private Coroutine timerAsyncCoroutine;
        private GameEventData.CommonData data;

        public void OnDestroy()
        {
            if (timerAsyncCoroutine != null)
                StopCoroutine(timerAsyncCoroutine);
        }

        public void UpdateBadge()
        {
            // Adds up the unread counts of every division in badgeDivisions under badgeType. For
            // example, counts 60 and 45 give 105, so the badge shows "99+", while a total of 0
            // hides the badge.
            int totalNews = 0;
            for (int i = 0; i < badgeDivisions.Count; i++)
            {
                totalNews += MainSystem.alarm.GetNews(badgeType, badgeDivisions[i]);
            }

            badgeToogle.SetActive(totalNews > 0);

            // badgeText is optional, and the toggle is shown or hidden even without it.
            if (badgeText != null)
            {
                badgeText.text = (totalNews < 100) ? totalNews.ToString() : this._OVERHUNDRED;
            }
        }

        public void UpdateUI(GameEventData.CommonData _data)
        {
            this.data = _data;
            // Clears badge state before each refresh, so a reused row does not keep the previous
            // event's divisions or a visible badge.
            this.badgeToogle.SetActive(false);
            this.badgeType = ALARM_CATEGORY.None;
            this.badgeDivisions.Clear();

            // Event properties are looked up by the event type's integer value.
            GameEventProperty prop = GameBridge.GetGameEvent((int)this.data.EventType);

            string effect = string.Empty;
            string title = string.Empty;
            // Token, board-game and consume events take their banner and title from the user's
            // live event data. Other types build the banner name from prop.EVENT_TYPE and look up
            // the title by prop.TITLE_KEY.
            if (data.EventType == GameEventData.EventEnum.TokenEvent)
            {
                var d = MainSystem.user.GameEvent.Token;
                bannerSprite.spriteName = d.CurrentEvent.GetEventMenuBannerSprite;
                title = d.CurrentEvent.Title;
            }
            else if (data.EventType == GameEventData.EventEnum.BoardGameEvent)
            {
                var d = MainSystem.user.GameEvent.BoardGame;
                bannerSprite.spriteName = d.GetEventMenuBannerSprite;
                title = d.Title;

                this.badgeType = ALARM_CATEGORY.Event;
                this.badgeDivisions.Add(ALARM_DIVISION.Event_BoardGame);
                // Only board-game and consume rows get a badge, and it is refreshed right away
                // from the current alarm counts.
                this.UpdateBadge();
            }
            else if (data.EventType == GameEventData.EventEnum.ConsumeEvent)
            {
                var d = MainSystem.user.GameEvent.Consume;
                bannerSprite.spriteName = d.GetEventMenuBannerSprite;
                title = d.Title;

                this.badgeType = ALARM_CATEGORY.Event;
                this.badgeDivisions.Add(ALARM_DIVISION.Event_Consumption);
                this.UpdateBadge();
            }
            else
            {
                bannerSprite.spriteName = string.Format("Event_Banner_{0}", prop.EVENT_TYPE);
                title = StringTable.Get(prop.TITLE_KEY);
            }

            if (prop != null)
            {
                // For CreditBooster the description is a format string filled with ItemValue1, so
                // data must then be a CreditBoosterData.
                effect = (data.EventType == GameEventData.EventEnum.CreditBooster)
                    ? string.Format(StringTable.Get(prop.DESC_KEY), (this.data as GameEventData.CreditBoosterData).ItemValue1)
                    : StringTable.Get(prop.DESC_KEY);

                // EVENT_BUTTON 1 shows the open button and 2 shows the shortcut button; any other
                // value shows neither.
                openToggle.SetActive(prop.EVENT_BUTTON == 1);
                shortcutToggle.SetActive(prop.EVENT_BUTTON == 2);
            }

            titleLabel.text = title;
            effectLabel.text = effect;

            // A negative EndTime hides the time label, but the countdown below still starts.
            timeLabel.gameObject.SetActive(data.EndTime >= 0);
            timerAsyncCoroutine = StartCoroutine(UpdateTimeAsync((LeftTimer)data.EndTime));

            // Tables are repositioned last, after the labels and toggles have changed.
            for (int i = 0; i < infoTable.Length; i++)
            {
                infoTable[i].Reposition();
            }
        }

        public int CompareTo(EventItem _other)
        {
            // Earlier end times sort first, and ties fall back to ascending event-type order.
            int compare = data.EndTime.CompareTo(_other.data.EndTime);

            if (compare == 0)
                compare = data.EventType.CompareTo(_other.data.EventType);

            return compare;
        }

        /// <summary>
        /// 이벤트 타입에 따른 팝업이나 화면 출력
        /// </summary>
        public void OnButtonClick()
        {
            // Runs through MainSystem.RunSystemCoroutine rather than this component's
            // StartCoroutine.
            MainSystem.RunSystemCoroutine(ShowPopupAsync());
        }

        /// <summary>
        /// 이벤트 종료될 때까지 남은 시간 표시
        /// </summary>
        private IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            while (true)
            {
                // Completion is read before the text is written, so on the final pass the
                // countdown text is written and then replaced in the same frame by the end
                // message.
                bool isComplete = _timer.IsComplete;

                timeLabel.text = string.Format(StringTable.Get("EVENT_TIME_END"), _timer.LeftTimeText);

                if (isComplete)
                    break;

                // Refreshes once per frame.
                yield return null;
            }

            timeLabel.text = StringTable.Get("COIN_EVENT_END");
        }

        /// <summary>
        /// 이벤트 화면으로 등록
        /// </summary>
        private IEnumerator ShowPopupAsync()
        {
            switch (this.data.EventType)
            {
                case GameEventData.EventEnum.TokenEvent:
                    // The camera-event lock is held for the using block and is released on yield
                    // break or when the coroutine finishes.
                    using (DisableCameraEventScope.Lock())
                    {
                        // If the event is ongoing: fade in, clear popups, hide the model, switch
                        // to the event shop, then fade out. Otherwise only a toast is shown.
                        if (MainSystem.user.GameEvent.Token.IsOngoing())
                        {
                            // 페이드 아웃
                            yield return Loading.FadeInTransition();

                            // 팝업 제거
                            MainSystem.ui.main.Popup.ClearPopup();
                            MainSystem.ui.main.Model.Hide();

                            // 화면 변경
                            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.EventShop, null, null));

                            // 페이드 아웃
                            yield return Loading.FadeOutTransition();
                            yield break;
                        }
                        else
                        {
                            // 메세지
                            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("COIN_EVENT_END_POP"));
                        }
                    }
                    break;

                case GameEventData.EventEnum.ConsumeEvent:
                    using (DisableCameraEventScope.Lock())
                    {
                        if (!MainSystem.user.GameEvent.Consume.IsOngoing())
                        {
                            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("COIN_EVENT_END_POP"));
                            yield break;
                        }

                        // Scene loading runs as a separate system coroutine. Polling IsDone each
                        // frame keeps the camera lock held until loading finishes, and the
                        // fade-out runs only after that.
                        var coroutine = MainSystem.RunSystemCoroutine(LoadConsumeEventAync());
                        while (!coroutine.IsDone)
                            yield return null;

                        yield return Loading.FadeOutTransition();
                    }
                    break;

                case GameEventData.EventEnum.BoardGameEvent:
                    {
                        // Here the lock is taken without a using block and back-button handling is
                        // switched off. Both are restored with Clear and Use = true when the event
                        // has ended or the enter request fails.
                        DisableCameraEventScope.Lock();
                        BackButtonScope.Use = false;
                        if (MainSystem.user.GameEvent.BoardGame.IsOngoing())
                        {
                            // OnBoardGameEnterResponse continues the flow when the server answers,
                            // and this coroutine ends at once.
                            WWWHelper.BoardGameEnter(OnBoardGameEnterResponse);
                        }
                        else
                        {
                            DisableCameraEventScope.Clear();
                            BackButtonScope.Use = true;
                            MainSystem.ui.main.Popup.CreateToast(StringTable.Get("COIN_EVENT_END_POP"));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same fade, clear and hide steps as the consume loader, ending in the board-game scene.
        /// </summary>
        private IEnumerator LoadBoardGameEventAync()
        {
            yield return Loading.FadeInTransition();
            MainSystem.ui.main.Popup.ClearPopup();
            MainSystem.ui.main.Model.Hide();
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.BoardGameEvent));
        }

        private IEnumerator LoadConsumeEventAync()
        {
            yield return Loading.FadeInTransition();
            MainSystem.ui.main.Popup.ClearPopup();
            MainSystem.ui.main.Model.Hide();
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Consumption));
        }

        /// <summary>
        /// On success, stores the response in the board-game data before it loads the scene. On
        /// failure, restores the lock and back-button state set in ShowPopupAsync. Returns whether
        /// the response succeeded.
        /// </summary>
        private bool OnBoardGameEnterResponse(WWWResponse.BoardGameEnter _response)
        {
            if (WWWError.IsSuccess(_response))
            {
                MainSystem.user.GameEvent.BoardGame.ReadFromResponse(_response);

                MainSystem.RunSystemCoroutine(LoadBoardGameEventAync());

                return true;
            }

            DisableCameraEventScope.Clear();
            BackButtonScope.Use = true;
            return false;
        }
    }
}
