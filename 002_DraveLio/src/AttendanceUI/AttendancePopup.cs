/*
 * Base for attendance calendar popups. It sorts reward entries into weeks of seven days and drives
 * the row of slot items for one week. data must be set before MakeCalendar, which fills the
 * calendar dictionary and works out the current and last days from data.CurrentDay. UpdateWeekUI
 * then marks each slot of a chosen week as collected, today or tomorrow relative to currentDay,
 * and remembers today's slot. Close checks that slot, so the popup stays open while its stamp
 * effect plays. Awake shrinks the popup on screens narrower than 16:9.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AttendanceUI
{
    public abstract class AttendancePopup : BasePopup
    {
        [SerializeField]
        protected UILabel infoAreaTitleLabel;
        [SerializeField]
        protected GameObject infoAreaTimeToggle;
        [SerializeField]
        private UILabel infoAreaTimeLabel;

        protected Dictionary<int, WWWResponse.AttendanceRewardItem[]> calendar
            = new Dictionary<int, WWWResponse.AttendanceRewardItem[]>();
        protected WWWResponse.IAttendanceData data;
        protected int currentWeek;
        protected AttendanceRewardItem currentItem;
        protected int currentDay = 1;
        protected int lastWeek = -1;
        protected int lastDay = 1;

        protected static readonly string[] nameList = new string[] { "0", "1", "2", "4", "5", "6", "3" };
        protected const int dayLength = 7;
        #region ### 인스턴스 메서드들 ###
        protected abstract string GetDayText(int _day);
        #endregion ### 인스턴스 메서드들 ###

        #region ### Unity Life Cycle 메서드들 ###
        private void Awake()
        {
            // 출석 이벤트 팝업만은, 가로비율을 기준으로만 정하면 안되고 세로비율까지 대응해주어야 한다. 
            float baseAspect = 16f / 9f;
            // The ratio is width over height relative to 16:9, capped at 1. For example, 1920x1080
            // gives 1, 1024x768 gives 1.333 / 1.778 = 0.75, and a wider screen such as 2340x1080
            // is clamped to 1.
            float attachScale = Mathf.Min(Screen.width / (float) Screen.height / baseAspect, 1f);
            this.transform.localScale = new Vector3(attachScale, attachScale, 1f);
        }
        #endregion ### Unity Life Cycle 메서드들 ###

        #region ### 인스턴스 메서드들 ###
        /// <summary>
        /// Entries are added to the existing dictionary, which is not cleared here. A later entry
        /// with the same day overwrites the earlier one in its slot.
        /// </summary>
        protected virtual void MakeCalendar(WWWResponse.AttendanceRewardItem[] _rdataList)
        {
            // An empty list returns before anything changes, which leaves currentDay at 1, lastDay
            // at 1 and lastWeek at -1.
            if (_rdataList.Length == 0)
            {
                return;
            }

            System.Array.Sort(_rdataList);

            foreach (WWWResponse.AttendanceRewardItem rItem in _rdataList)
            {
                int week = GetWeek(rItem.days);
                int day = GetDayOfWeek(rItem.days);
                // Days below 1 give a negative index. For example, day 0 yields week 0 but
                // day-of-week -1, so such entries are skipped.
                if (week < 0 || day < 0)
                {
                    continue;
                }

                WWWResponse.AttendanceRewardItem[] weekList = null;
                if (!calendar.TryGetValue(week, out weekList))
                {
                    weekList = calendar[week] = new WWWResponse.AttendanceRewardItem[dayLength];
                }

                weekList[day] = rItem;

                // If no entry matches data.CurrentDay, currentDay and currentWeek keep their
                // earlier values.
                if (rItem.days == data.CurrentDay)
                {
                    currentDay = rItem.days;
                    currentWeek = week;
                }
            }

            // After the sort, the final element supplies lastDay. A CurrentDay of 0 then falls
            // back to that last day and its week.
            lastDay = _rdataList[_rdataList.Length - 1].days;
            lastWeek = GetWeek(lastDay);
            if (data.CurrentDay == 0)
            {
                currentDay = lastDay;
                currentWeek = lastWeek;
            }
        }

        /// <summary>
        /// _list must hold at least dayLength slots, because slots are indexed by day-of-week.
        /// </summary>
        protected void UpdateWeekUI(int _week, AttendanceRewardItem[] _list)
        {
            WWWResponse.AttendanceRewardItem[] weekList;
            // A week with no entries returns without touching any slot.
            if (!calendar.TryGetValue(_week, out weekList))
            {
                return;
            }

            // Every slot is hidden first, so days without an entry stay hidden.
            for (int i = 0; i < _list.Length; ++i)
            {
                _list[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < weekList.Length; ++i)
            {
                WWWResponse.AttendanceRewardItem item = weekList[i];
                if (item == null)
                {
                    continue;
                }

                AttendanceRewardItem rItem = _list[i];
                rItem.gameObject.SetActive(true);
                rItem.UpdateUI(item, GetDayText(item.days));
                // For example, with currentDay 9, day 8 is stamped as collected, day 9 gets
                // today's stamp and becomes currentItem, day 10 shows the countdown, and later
                // days keep the plain look.
                if (item.days < currentDay)
                {
                    rItem.UpdateBeforeUI();
                }
                else if (item.days == currentDay)
                {
                    rItem.UpdateTodayUI(data.CurrentReward);
                    currentItem = rItem;
                }
                else if (item.days == currentDay + 1)
                {
                    rItem.UpdateTomorrowUI(data.NextTime);
                }
            }
        }

        /// <summary>
        /// Day numbers are 1-based: days 1 to 7 are week 0 and day 8 starts week 1.
        /// </summary>
        protected int GetWeek(int _day)
        {
            return (_day - 1) / dayLength;
        }

        /// <summary>
        /// Day 8 gives 0 and day 14 gives 6. Day 0 gives -1, because the C# remainder keeps the
        /// sign of the dividend.
        /// </summary>
        protected int GetDayOfWeek(int _day)
        {
            return (_day - 1) % dayLength;
        }

        public override bool Close()
        {
            // Returns true without calling base.Close while today's stamp effect runs, so the
            // popup stays open until IsPlaying clears.
            if (this.currentItem != null && currentItem.IsPlaying == true)
            {
                return true;
            }

            return base.Close();
        }

        /// <summary>
        /// Unlike the event row countdown, this loop ends once the timer completes and leaves its
        /// last text on the label.
        /// </summary>
        protected IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            while (true)
            {
                infoAreaTimeLabel.text = string.Format("{0}: {1}", StringTable.Get("ATTENDANCE_EVENT_POPUP_02"), _timer.LeftTimeText);

                if (_timer.IsComplete)
                {
                    break;
                }

                yield return null;
            }
        }
        #endregion ### 인스턴스 메서드들 ###
    }
}
