/*
 * Shows one attendance event as a banner row in the event list and opens its reward calendar when
 * the row is clicked. The list popup calls SetManager and then UpdateUI. UpdateUI picks the title,
 * description and banner sprite by attendance type and, for every type except the monthly one,
 * starts a per-frame countdown of the time left. The countdown sets expireEvent once its timer
 * completes. OnClickShowReward runs ShowPopupAsync, which reads that flag and opens no calendar
 * for an event whose countdown has finished.
 */
using System.Collections;
using UnityEngine;

namespace AttendanceUI
{
    public class AttendanceEventItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel attendanceTitleLabel = null;
        [SerializeField]
        private UILabel attendanceDescLabel = null;
        [SerializeField]
        private UILabel attendanceExpireLabel = null;

        [SerializeField]
        private UISprite uiSprite = null;


        private AttendanceEventListPopup itemManager = null;
        private GameEventData.AttendanceData attendanceData = null;
        private bool expireEvent = false;

        /// <summary>
        /// Clears expireEvent so that an item set up again starts as not expired until its next
        /// countdown completes.
        /// </summary>
        public void SetManager(AttendanceEventListPopup manager)
        {
            this.itemManager = manager;
            this.expireEvent = false;
        }

        public void UpdateUI(GameEventData.AttendanceData _attendanceData, long endTime)
        {
            attendanceData = _attendanceData;
            // Any other attendance type leaves the labels and sprite as they were. Seven-day
            // events take their title and message from the event data itself, while the other
            // three use fixed string table keys.
            switch (attendanceData.AttendanceType)
            {
                case GameEventData.AttendanceEventEnum.NewAttendance:
                    attendanceTitleLabel.text = StringTable.Get("EVENT_TITLE_ATTENDANCE_NEWBIE");
                    attendanceDescLabel.text = StringTable.Get("EVENT_DESC_ATTENDANCE_NEWBIE");
                    attendanceExpireLabel.gameObject.SetActive(true);
                    uiSprite.spriteName = "ATTENDANCE_BANNER_NEW";
                    break;
                case GameEventData.AttendanceEventEnum.ReturnAttendance:
                    attendanceTitleLabel.text = StringTable.Get("EVENT_TITLE_ATTENDANCE_RETURN");
                    attendanceDescLabel.text = StringTable.Get("EVENT_DESC_ATTENDANCE_RETURN");
                    attendanceExpireLabel.gameObject.SetActive(true);
                    uiSprite.spriteName = "ATTENDANCE_BANNER_COMEBACK";
                    break;
                case GameEventData.AttendanceEventEnum.SevenDaysAttendance:
                    attendanceTitleLabel.text = attendanceData.AttendanceTitle;
                    attendanceDescLabel.text = attendanceData.EventMsg;
                    attendanceExpireLabel.gameObject.SetActive(true);
                    uiSprite.spriteName = "ATTENDANCE_BANNER_EVENT";
                    break;
                case GameEventData.AttendanceEventEnum.MonthlyAttendance:
                    attendanceTitleLabel.text = StringTable.Get("EVENT_TITLE_ATTENDANCE_28");
                    attendanceDescLabel.text = StringTable.Get("EVENT_DESC_ATTENDANCE_28");
                    attendanceExpireLabel.gameObject.SetActive(false);
                    uiSprite.spriteName = "ATTENDANCE_BANNER_28DAY";
                    break;
            }

            // 보상 수령 하기 이전에는 현재 날짜 등을 잘 모르니 expire 표시 자체를 하지 않도록 한다.
            if (attendanceData.AttendanceType != GameEventData.AttendanceEventEnum.MonthlyAttendance) {
                StartCoroutine(UpdateTimeAsync(endTime));
            }
        }

        /// <summary>
        /// The loop has no exit of its own. It rewrites the label every frame for as long as the
        /// coroutine runs, and once the timer completes it leaves expireEvent true.
        /// </summary>
        protected IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            while (true)
            {
                attendanceExpireLabel.text = string.Format("{0}: {1}", StringTable.Get("ATTENDANCE_EVENT_POPUP_02"), _timer.LeftTimeText);
                if (_timer.IsComplete)
                {
                    this.expireEvent = true;
                }
                yield return null;
            }
        }

        private IEnumerator ShowPopupAsync()
        {
            // The reward history is loaded on first use and awaited before CachedResponse is
            // checked below.
            if(MainSystem.user.GameEvent.IsAttendanceRewardHistoryCached == false) {
                yield return MainSystem.RunSystemCoroutine(MainSystem.user.GameEvent.CacheAttendanceRewardHistoryAsync());
            }

            // Nothing opens when there is no cached response or when the countdown has already
            // completed.
            if (attendanceData.CachedResponse != null && this.expireEvent == false)
            {
                CommonAttendancePopup popup = MainSystem.ui.main.Popup.CreatePopup<CommonAttendancePopup>();

                // 7일 출석의 경우에는 별도로 처리해준다
                if(attendanceData.AttendanceType == GameEventData.AttendanceEventEnum.SevenDaysAttendance) {
                    popup.UpdateUI(MainSystem.user.GameEvent.SevenDaysAttendance);
                } else {
                    popup.UpdateUI(MainSystem.user.GameEvent.CommonAttendance);
                }
            }
        }

        public void OnClickShowReward()
        {
            MainSystem.RunSystemCoroutine(ShowPopupAsync());
        }
    }
}
