/*
 * Fills the attendance event list popup with one row per running attendance event and lays the
 * rows out in a grid. Opening the popup rebuilds the rows before the base opening runs, with the
 * common attendance row placed before the seven-day row. Each row is handed this popup as its
 * manager. The tooltip handlers only toggle one optional object.
 */
using UnityEngine;

namespace AttendanceUI
{
    public class AttendanceEventListPopup : BasePopup
    {
        [SerializeField]
        private UIGrid gridRoot = null;

        [SerializeField]
        private AttendanceEventItem attendanceEventItemPrefab = null;

        [SerializeField]
        private GameObject tooltipObject = null;

        #region ### 인스턴스 메서드들 ###
        public void UpdateUI()
        {
            gridRoot.RemoveAllChild();

            // 28일 출석 제기능 하기 전 이벤트 출석을 표시해줍니다
            if (MainSystem.user.GameEvent.CommonAttendance.IsExists)
            {
                AttendanceEventItem item = ResourceManager.Instantiate<AttendanceEventItem>(attendanceEventItemPrefab);
                item.transform.parent = gridRoot.transform;
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // one to match the grid's space.
                item.transform.localScale = Vector3.one;
                item.SetManager(this);
                item.UpdateUI(MainSystem.user.GameEvent.CommonAttendance,
                              MainSystem.user.GameEvent.CommonAttendance.EndTime);
            }

            // 7일 출석 팝업도 있다면 표시해줍니다
            if (MainSystem.user.GameEvent.SevenDaysAttendance.IsExists)
            {
                AttendanceEventItem item = ResourceManager.Instantiate<AttendanceEventItem>(attendanceEventItemPrefab);
                item.transform.parent = gridRoot.transform;
                item.transform.localScale = Vector3.one;
                item.SetManager(this);
                item.UpdateUI(MainSystem.user.GameEvent.SevenDaysAttendance,
                              MainSystem.user.GameEvent.SevenDaysAttendance.EndTime);
            }

            // Reposition runs once, after both possible rows exist, so the grid lays out the final
            // set.
            gridRoot.Reposition();
        }

        public void OnShowTooltip()
        {
            if (tooltipObject != null)
            {
                tooltipObject.SetActive(true);
            }
        }

        public void OnHideTooltip()
        {
            if (tooltipObject != null)
            {
                tooltipObject.SetActive(false);
            }
        }

        private bool waitResponce = false;
        public bool RefreshReady()
        {
            return !waitResponce;
        }

        public override System.Collections.IEnumerator OpenPopupAsync(string parameter)
        {
            // The rows are built before the base open coroutine runs, so they exist by the time it
            // starts.
            UpdateUI();

            yield return base.OpenPopupAsync(parameter);
            yield return null;
        }
        #endregion ### 인스턴스 메서드들 ###
    }
}
