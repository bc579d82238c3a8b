/*
 * Shows the clan cooperation mission: season time left, the step pages, and members ranked by
 * contribution. UpdateUI draws the current state and starts coroutines for a pending step change,
 * a season reward request and the countdown. While a step change or reward runs, isPending makes
 * UpdateUI return early. Each of those coroutines ends by calling UpdateUI and InitContributeItem
 * again. The step-change coroutine locks the back button and camera events, and EndStageAlert
 * releases them once per lock, whether called from its finally block or from OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WWWResponse;

namespace ClanUI
{
    public class ClanMissionPage : MonoBehaviour
    {
        [SerializeField]
        private UILabel timeLabel;
        [SerializeField]
        private UILabel noticeLabel;
        [SerializeField]
        private ClanMissionStepPageList stepListItem;
        [SerializeField]
        private GameObject completeToggle;
        [SerializeField]
        private UILabel completeLabel;

        [SerializeField]
        private ClanMissionRankItem contributeMyItem;
        [SerializeField]
        private UICustomScrollView contributeScroll;

        /// <summary>
        /// Holds references to the clan members sorted by contribution; the scroll view callbacks
        /// index into it.
        /// </summary>
        private List<ClanMemberInfo> contributeDataList = new List<ClanMemberInfo>();

        /// <summary>
        /// True while a step change or reward coroutine is working; UpdateUI ignores calls then and
        /// the countdown waits for it to clear.
        /// </summary>
        private bool isPending = false;

        private Coroutine updateTimeCoroutine;
        private Coroutine changeStepCoroutine;
        private Coroutine rewardCoroutine;

        /// <summary>
        /// Set when the locks are taken, so EndStageAlert releases them only once even when it is
        /// called twice.
        /// </summary>
        private bool isAlertLocked = false;

        private void Awake()
        {
            // 기본 세팅
            timeLabel.text = string.Empty;
            stepListItem.Init();
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

		public void UpdateUI()
        {
            // Calls made while a coroutine is pending are dropped; that coroutine calls UpdateUI
            // itself when it finishes.
            if (isPending == true)
            {
                return;
            }
            
            // Only one countdown runs: the previous one is stopped before a new one starts at the
            // end of this method.
            if (updateTimeCoroutine != null)
            {
                StopCoroutine(updateTimeCoroutine);
            }

            var mission = MainSystem.mission.CurrentGuildMission;

            //달성 마일리지 설정
            int missionPoint = (mission.CurGroup != null)? mission.CurGroup.GUILD_MISSION_REWARD_LIMIT_POINT : 0;
            // The notice shows the current group's reward limit point, or 0 when there is no
            // current group.
            noticeLabel.text = string.Format(StringTable.Get("COOPERATION_MISSION_CONTRIBUTION"), missionPoint);

            // 업데이트 반영
            if (mission.IsStepChange == true && mission.IsSeasonChange == false)
            {
                // A step change is animated only when the season did not also change, and the null
                // handle keeps a second run from starting while one is active.
                if(changeStepCoroutine == null)
                {
                    changeStepCoroutine = StartCoroutine(ChangeStepAsync(mission));
                }
            }
            else
            {
                // Otherwise the page list is drawn directly at the current step.
                stepListItem.UpdateUI(mission, 0, mission.CurStep, true);
            }           

            //시즌 리워드 반영
            if (mission.IsSeasonChange == true)
            {
                // The same null-handle guard keeps a single reward request running.
                if (rewardCoroutine == null)
                {
                    rewardCoroutine = StartCoroutine(RequestClanMissionRewardAsync(mission));
                }
            }

            // 시간 반영
            updateTimeCoroutine = StartCoroutine(UpdateTimeAsync(mission));
        }

        /// <summary>
        /// 클랜미션 UI 업데이트(스크롤)
        /// </summary>
        public void UpdateContributeItem()
        {
            // Re-sorts and re-ranks the existing list and refreshes the visible rows without
            // reinitialising the scroll view, unlike InitContributeItem.
            contributeDataList.Sort(SortToContribute);
            SetMemberRank();
            contributeScroll.UpdateItem();
            SetMyContributeData();
        }

        /// <summary>
        /// Orders by contribution, highest first, counting a missing record as 0; equal
        /// contributions fall back to nickname order.
        /// </summary>
        private int SortToContribute(ClanMemberInfo _a, ClanMemberInfo _b)
        {
            var missionContributionA = MainSystem.user.GetContribution(_a.userCode);
            var missionContributionB = MainSystem.user.GetContribution(_b.userCode);
            var contributeA = (missionContributionA != null) ? missionContributionA.curContribution : 0;
            var contributeB = (missionContributionB != null) ? missionContributionB.curContribution : 0;
            if (contributeA != contributeB)
            {
                return contributeB.CompareTo(contributeA);
            }
            else
            {
                return string.Compare(_a.nickName, _b.nickName);
            }
        }

        /// <summary>
        /// 클랜미션 UI 초기화(스크롤 초기화)
        /// </summary>
        public void InitContributeItem()
        {
            // Rebuilds the list from the clan's members on each call, so members added or removed
            // since the last call are picked up.
            contributeDataList.Clear();
            var members = MainSystem.user.clanData.clanMembers;
            for (int i = 0; i < members.Count; i++)
            {
                contributeDataList.Add(members[i]);
            }

            contributeDataList.Sort(SortToContribute);

            SetMemberRank();

            contributeScroll.Init(contributeDataList.Count, UpdateContributeItemUI);
            SetMyContributeData();
        }

        /// <summary>
        /// Tied contributions share a rank; otherwise the rank is list position plus one, so
        /// contributions 50, 50, 30 give ranks 1, 1, 3. Members with no record or no positive
        /// contribution are skipped. This relies on the list already being sorted by
        /// SortToContribute.
        /// </summary>
        private void SetMemberRank()
        {
            if(contributeDataList.Count <= 0)
            {
                return;
            }

            var contributeA = MainSystem.user.GetContribution(contributeDataList[0].userCode);
            int rank = 1;
            for (int i = 0; i < contributeDataList.Count; i++)
            {
                var contributeB = MainSystem.user.GetContribution(contributeDataList[i].userCode);
                if (contributeB == null || contributeB.curContribution <= 0)
                {
                    continue;
                }

                if (contributeB.curContribution == contributeA.curContribution)
                {
                    contributeB.curRanking = rank;
                }
                else
                {
                    contributeB.curRanking = i + 1;
                }

                rank = contributeB.curRanking;
                contributeA = contributeB;
            }
        }

        private void SetMyContributeData()
        {
            var contribute = MainSystem.user.GetContribution(MainSystem.user.Usn);
            if (contribute != null)
            {
                contributeMyItem.UpdateUI(MainSystem.user.Nick, contribute.curContribution, contribute.curRanking);
            }
            else
            {
                // Without a record, the user's own row shows 0 with rank -1, the same values used
                // for list rows without a record.
                contributeMyItem.UpdateUI(MainSystem.user.Nick, 0, -1);
            }
        }

        /// <summary>
        /// 클랜미션 UI 업데이트(스크롤)
        /// </summary>
        private void UpdateContributeItemUI(UIListNode _node, int index)
        {
            _node.Target.SetActive(true);

            ClanMissionRankItem item = _node.Target.GetComponent<ClanMissionRankItem>();

            var itemNick = contributeDataList[index].nickName;
            var itemContribute = MainSystem.user.GetContribution(contributeDataList[index].userCode);
            if (itemContribute == null)
            {
                item.UpdateUI(itemNick, 0, -1);
                return;
            }

            item.UpdateUI(itemNick, itemContribute.curContribution, itemContribute.curRanking);
        }

        /// <summary>
        /// 단계 변경 시 업데이트 하는 태스크
        /// </summary>
        /// <param name="_mission">업데이트 여부</param>
        private IEnumerator ChangeStepAsync(Mission.GuildMissionWrapper _mission)
        {
            // First waits while the joined mission is in the Complete state and until no popup is
            // open.
            var mission = MainSystem.mission.CurrentGuildJoinMission;
            while (mission.CurrentMissionState == Mission.MissionState.Complete)
            {
                yield return null;
            }

            while (!(MainSystem.ui.main.Popup.IsEmpty))
            {
                yield return null;
            }

            // From here on UpdateUI is blocked until this coroutine finishes.
            isPending = true;

            int step = _mission.CurStep;
            int value = _mission.CurValue;
            bool isComplete = _mission.IsCurComplete;
            // isEqual means the page stays on the current step, which happens at step 0 or when
            // the current step is already complete. For example, step 3 not complete draws step 2
            // first, then scrolls to the next page and animates it. Step 3 complete draws step 3
            // and does not scroll.
            bool isEqual = (step - 1 < 0 || isComplete);

            stepListItem.UpdateUI(_mission, 0, isEqual ? step : step - 1, true);
            
            while (!(MainSystem.ui.main.Popup.IsEmpty))
            {
                yield return null;
            }
            
            DisableCameraEventScope.Lock();
            BackButtonScope.Lock();

            // The flag is set together with the locks, so EndStageAlert releases them whether it
            // is reached from finally or from OnDisable.
            isAlertLocked = true;
            try
            {
                _mission.LastStep = step;
                _mission.LastValue = value;
                MainSystem.alarm.CheckClanMissionNews();
                
                // The alert number is step + 1 when the current step is complete and step
                // otherwise; for example, step 3 complete shows 4.
                completeLabel.text = string.Format(StringTable.Get("COOPERATION_MISSION_SUCCESS_ALERT"), isComplete ? step + 1 : step);
                completeToggle.SetActive(true);
                yield return new WaitForSeconds(1.5f);
                completeToggle.SetActive(false);
                yield return new WaitForSeconds(0.2f);
                
                if (isEqual == false)
                {
                    // Runs the next page's progress animation to its end before the locks are
                    // released.
                    yield return StartCoroutine(stepListItem.FocusNextPage());
                }
            }
            finally
            {
                EndStageAlert();
                changeStepCoroutine = null;
            }
            
            // Reached only when the coroutine finishes normally; OnDisable clears the flag
            // otherwise.
            isPending = false;

            UpdateUI();

            InitContributeItem();
        }

        private void EndStageAlert()
        {
            completeToggle.SetActive(false);
            if (isAlertLocked == true)
            {
                isAlertLocked = false;

                BackButtonScope.Release();
                DisableCameraEventScope.Release();
            }
        }
        
        /// <summary>
        /// 리워드 요청을 보내는 Task
        /// </summary>
        public IEnumerator RequestClanMissionRewardAsync(Mission.GuildMissionWrapper _mission)
        {
            var mission = MainSystem.mission.CurrentGuildJoinMission;
            while (mission.CurrentMissionState == Mission.MissionState.Complete)
            {
                yield return null;
            }

            // isPending is set before waiting for popups, so UpdateUI stays blocked until the
            // reward request is done.
            isPending = true;

            while (!(MainSystem.ui.main.Popup.IsEmpty))
            {
                yield return null;
            }

            WWWRequest request = _mission.RequestClanMissionReward();

            // Polls the request each frame rather than using a callback.
            while (!request.IsDone)
            {
                yield return null;
            }

            isPending = false;
            rewardCoroutine = null;

            UpdateUI();

            InitContributeItem();
        }

        /// <summary>
        /// 시간 업데이트를 하는 Task
        /// </summary>
        private IEnumerator UpdateTimeAsync(Mission.GuildMissionWrapper _mission)
        {
            // Writes the left-time text every frame until the timer completes. It then waits for
            // pending work and open popups before asking for a guild mission sync.
            LeftTimer _timer = _mission.SeasonEndTime;
            
            bool isComplete = false;
            do
            {
                timeLabel.text = _timer.LeftTimeText;
                isComplete = _timer.IsComplete;
                yield return null;
            }
            while (isComplete == false);

            while (isPending == true)
            {
                yield return null;
            }

            while (!(MainSystem.ui.main.Popup.IsEmpty))
            {
                yield return null;
            }

            MainSystem.mission.SynchronizeGuildMission(true);
        }

        void OnDisable()
        {
            // Unity stops this component's coroutines when it is disabled, so the handles are
            // cleared and the locks released here. Without this, the null checks in UpdateUI would
            // never start those coroutines again.
            changeStepCoroutine = null;
            rewardCoroutine = null;

            EndStageAlert();
            
            isPending = false;
        }

        //임무 목록 버튼
        public void OnClickMissionList()
        {
            MainSystem.ui.main.Popup.CreatePopup<Mission.ClanMissionPopup>().UpdateUI(false);
        }
    }
}
