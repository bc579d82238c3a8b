/*
 * Shows the daily mission page: the ticket row with its in-progress and complete groups, a
 * reusable list of MissionItem rows, and a countdown to the end of the mission period. Show stores
 * the reward-request callback and calls UpdateUI, which can be called again on each refresh.
 * UpdateUI creates rows from the prefab only when the list is too short and otherwise reuses them.
 * After the wrapper's own missions, it adds rows up to each higher tier's daily mission count and
 * fills them from that tier's data. OnClickCompleteMission passes a click to the stored callback
 * unless the row is locked or tickets are full, and the two lock methods set the flags it checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using DG.Tweening;

namespace Mission
{
    public class DailyMissionPage : MonoBehaviour
    {
        /// <summary>
        /// Label that TimerCoroutine rewrites every 0.1 seconds with the time left.
        /// </summary>
        [SerializeField] UILabel remainTiem;
        [SerializeField] UISprite ticketProgress;
        [SerializeField] BoxCollider2D[] clippingColliders;

        [SerializeField] GameObject allReceiveBtn;
        /// <summary>
        /// One object per ticket slot; it must hold at least DAILY_POINT_MAX entries, because
        /// UpdateUI indexes it up to that count.
        /// </summary>
        [SerializeField] GameObject[] tickets;
        [SerializeField] MissionItem prefab;
        [SerializeField] UIGrid grid;
        [SerializeField] GameObject groupProgressed;
        [SerializeField] GameObject groupComplete;
        [SerializeField] UILabel dailyMissionTitle;
        [SerializeField] UITweener[] tweenerList;

        [SerializeField] UILabel creditRewardMin;
        [SerializeField] UILabel creditRewardMax;

        /// <summary>
        /// Rows in grid order. The list only grows, so rows from an earlier, larger refresh stay in
        /// place on later calls.
        /// </summary>
        List<MissionItem> missionList = new List<MissionItem>();
        DailyMissionWrapper dailyMission;
        /// <summary>
        /// The running countdown; UpdateUI stops the previous one before starting a new one, so
        /// only one writes the label.
        /// </summary>
        Coroutine timerEnumerator = null;
        Action<DailyMissionInfoData> reqestMissionReward;
        /// <summary>
        /// Set once the time-out popup has been shown and never reset, so the popup appears at most
        /// once per page.
        /// </summary>
        private bool showWarning = false;

        /// <summary>
        /// Stops the countdown through the current UI object, and only when both that object and
        /// the coroutine exist.
        /// </summary>
        private void OnDestroy()
        {
            if (timerEnumerator != null && MainSystem.ui.current != null)
            {
                MainSystem.ui.current.StopCoroutine(timerEnumerator);
            }
        }

        /// <summary>
        /// The callback is stored before UpdateUI, so clicks on the rows built there can reach it.
        /// </summary>
        public void Show(DailyMissionWrapper wrapper, Action<DailyMissionInfoData> _reqestMissionReward)
        {
            reqestMissionReward = _reqestMissionReward;
            UpdateUI(wrapper);
        }

        public void UpdateUI(DailyMissionWrapper wrapper)
        {
            creditRewardMin.text = string.Format("{0}",StringTable.GetNumber("N0", MainSystem.config.CREDIT_PACK_REWARD_MIN));
            creditRewardMax.text = string.Format("~ {0}", StringTable.GetNumber("N0", MainSystem.config.CREDIT_PACK_REWARD_MAX));

            // Exactly one of the two groups is active: the in-progress group while tickets are
            // below DAILY_POINT_MAX, the complete group once they reach it.
            groupProgressed.SetActive((int)GameBridge.Setting.DAILY_POINT_MAX > MainSystem.user.Ticket);
            groupComplete.SetActive((int)GameBridge.Setting.DAILY_POINT_MAX <= MainSystem.user.Ticket);

            // The receive-all button shows only when at least one mission is in the Complete
            // state.
            allReceiveBtn.SetActive(wrapper.GetMissionStateCount(MissionState.Complete) > 0);
            dailyMission = wrapper;

            var titleLocalizeKey = $"GACHA_TITLE_{wrapper.REWARD_ID}";
            dailyMissionTitle.text = StringTable.Get(titleLocalizeKey);

            // Lights the first Ticket slots: with DAILY_POINT_MAX 5 and 3 tickets, slots 0 to 2
            // are shown and slots 3 and 4 are hidden.
            for (int i = 0; i < (int)GameBridge.Setting.DAILY_POINT_MAX; i++)
            {
                tickets[i].SetActive(i < MainSystem.user.Ticket);
            }

            for (int i = 0; i < wrapper.MissionCount; i++)
            {
                MissionItem missionItem = null;
                // Reuses the row at index i when it exists; otherwise instantiates a new one under
                // the grid with zero position and unit scale.
                if (missionList.Count <= i)
                {
                    missionItem = Instantiate(prefab);
                    missionList.Add(missionItem);
                    missionItem.gameObject.SetActive(true);
                    missionItem.transform.parent = grid.transform;
                    missionItem.transform.localPosition = Vector3.zero;
                    missionItem.transform.localScale = Vector3.one;
                }

                var state = dailyMission.GetAtState(i);
                var proceed = dailyMission.GetAtProceed(i);
                var maximum = dailyMission.GetAtMaximum(i);

                missionList[i].UpdateUI(wrapper.GetAtInfo(i), state);
                missionList[i].SetMissionProgress(proceed, maximum);
            }

            // Finds the first tier whose daily mission count equals the current row count, so rows
            // that already exist are not rebuilt. If no tier matches, the loop below starts from
            // tier index 1, which is tier 2.
            int startTierId = 1;
            int tierMaxCount = GameBridge.GetMaxTierId();

            // 기존에 만들어진 ui 들은 그대로 사용하도록한다.
            for (int i = 0; i < tierMaxCount; i++)
            {
                if ((int)GameBridge.FindTier(i + 1, 1).MISSION_DAILY_COUNT == missionList.Count)
                {
                    startTierId = i;
                    break;
                }
            }

            //새롭게 추가된 Tier로 인한 ui추가
            int length = GameBridge.GetMaxTierId();
            // Adds preview rows for each later tier's extra missions. Example: with 5 rows and
            // tier counts 5, 7 and 9, the search stops at index 0. Tier 1 then adds none, tier 2
            // fills rows 5 and 6, and tier 3 fills rows 7 and 8. A count that is not above the
            // current row count adds nothing.
            for (int tier = startTierId; tier < length; tier++)
            {
                int beforeMissionCount = missionList.Count;
                var tierProperty = GameBridge.FindTier(tier + 1, 1);
                int MissionCount = (int)tierProperty.MISSION_DAILY_COUNT - beforeMissionCount;   //목표 미션 개수

                for (var i = beforeMissionCount; i < beforeMissionCount + MissionCount; i++)
                {
                    MissionItem newMissionItem = null;
                    if (missionList.Count <= i)
                    {
                        newMissionItem = Instantiate(prefab);
                        missionList.Add(newMissionItem);
                        newMissionItem.gameObject.SetActive(true);
                        newMissionItem.transform.parent = grid.transform;
                        newMissionItem.transform.localPosition = Vector3.zero;
                        newMissionItem.transform.localScale = Vector3.one;
                    }

                    missionList[i].UpdateUI(tierProperty);
                }
            }

            // Runs after all rows exist, so new rows are laid out in the grid.
            grid.Reposition();

            if (timerEnumerator != null)
            {
                StopCoroutine(timerEnumerator);
            }

            // Restarts the countdown toward the wrapper's DisplayTime_End, using the
            // end-of-mission message.
            timerEnumerator = StartCoroutine(TimerCoroutine((LeftTimer)wrapper.DisplayTime_End, StringTable.Get("MISSION_MSG_END")));

            // With full tickets the tweens replay from their start; otherwise they are disabled.
            if ((int)GameBridge.Setting.DAILY_POINT_MAX <= MainSystem.user.Ticket)
            {
                for (int i = 0; i < tweenerList.Length; i++)
                {
                    tweenerList[i].ResetToBeginning();
                    tweenerList[i].enabled = true;
                }
            }
            else
            {
                for (int i = 0; i < tweenerList.Length; i++)
                {
                    tweenerList[i].enabled = false;
                }
            }
        }

        /// <summary>
        /// Ignores clicks on locked or delayed rows. When tickets are already at the maximum, it
        /// shows a full-ticket popup instead of sending a request.
        /// </summary>
        public void OnClickCompleteMission(MissionItem item)
        {
            if (item.isButtonLock || item.isDelayed)
            {
                return;
            }

            if (MainSystem.user.Ticket >= (int)GameBridge.Setting.DAILY_POINT_MAX)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "DAILY_MISSION_MSG_FULL_TICKET");
                return;
            }

            // Without a callback from Show, the click does nothing.
            if (reqestMissionReward != null)
            {
                reqestMissionReward(item.DailyMissionInfo);
            }
        }

        /// <summary>
        /// Refreshes the label every 0.1 seconds until the timer completes. Once showWarning is
        /// set, a completed timer no longer ends the loop, so a later restart keeps updating the
        /// label without a second popup or lock.
        /// </summary>
        IEnumerator TimerCoroutine(LeftTimer _timer, string timeOutMsg, System.Action timeOutProc = null)
        {
            while (true)
            {
                remainTiem.text = _timer.LeftTimeText;
                if (_timer.IsComplete && false == showWarning)
                    break;
                yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(0.1f));
            }

            // On time-out, locks every row and shows the message; timeOutProc, when given, runs
            // from the popup's callback.
            showWarning = true;
            DisableReceiveBTN();
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, timeOutMsg, false, () =>
            {
                if (null != timeOutProc)
                {
                    timeOutProc();
                }
            });
        }

        /// <summary>
        /// Sets isButtonLock on every existing row; no method of this class clears it.
        /// </summary>
        public void DisableReceiveBTN()
        {
            for (int i = 0; i < missionList.Count; i++)
            {
                missionList[i].isButtonLock = true;
            }
        }

        /// <summary>
        /// False marks every row as delayed, so OnClickCompleteMission ignores clicks on it; true
        /// clears the mark.
        /// </summary>
        public void SetReceiveButtonLock(bool isPossible)
        {
            for (int i = 0; i < missionList.Count; i++)
            {
                missionList[i].isDelayed = !isPossible;
            }
        }
    }
}
