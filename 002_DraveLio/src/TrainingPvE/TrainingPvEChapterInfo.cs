/*
 * Builds one chapter card for training PvE. A full card shows the chapter number and title,
 * background, mission progress or reward state, and a scrollable stage list. A reduced coming-soon
 * card appears instead when the chapter has no mission or its first stage is hidden. Init must run
 * first: it loads the chapter mission, hooks global drag events (removed again in OnDisable), and
 * picks one of the two layouts. Stage items are created and filled by a ScrollController through
 * CreateItem and UpdateItem, and tapping a stage opens its description and springs the scroll to
 * it. Claiming the reward sends a request and routes the result by reward type to a popup or a
 * queued toast.
 */
using Mission;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrainingPvE
{
    /// <summary>
    /// 훈련PvE 챕터정보
    /// </summary>
    public class TrainingPvEChapterInfo : MonoBehaviour
    {
        [SerializeField]
        private UILabel chapterLabel; //챕터 번호
        [SerializeField]
        private UILabel chapterTitleLabel; //챕터 타이틀
        [SerializeField]
        private Transform stageRoot;
        [SerializeField]
        private UIPanel stagePanel;
        [SerializeField]
        private UIScrollView stageScrollView;
        [SerializeField]
        private TrainingPvEStageInfo stagePrefab;
        [SerializeField]
        private GameObject gaugeObject; //진행중
        [SerializeField]
        private UISprite gaugeFillAmount; //진행바
        [SerializeField]
        private UILabel gaugeValue; //미션 진행 수치
        [SerializeField]
        private UILabel gaugePercent; //미션 진행 퍼센트
        [SerializeField]
        private GameObject rewardObject; //보상받기
        [SerializeField]
        private GameObject rewardComplete; //미션 완료
        [SerializeField]
        private GameObject commingSoon;
        [SerializeField]
        private AtlasDownloader downloader;
        [SerializeField]
        private UISprite background;
        [SerializeField]
        private MissionReward rewardIcon;
        [SerializeField]
        private UILabel rewardCount;
        [SerializeField]
        private BoxCollider2D touchCollider;
        [SerializeField]
        private Transform titleRoot;
        [SerializeField]
        private GameObject contentsRoot;
        [SerializeField]
        private Vector3 basicPagePos;
        [SerializeField]
        private Vector3 backPagePos;

        /// <summary>
        /// Every distinct stage item the scroll controller has filled through UpdateItem, in the
        /// order first seen; OnDrag scans it for an open description.
        /// </summary>
        private List<TrainingPvEStageInfo> stageUIList = new List<TrainingPvEStageInfo>();
        private bool isShowMessage;
        /// <summary>
        /// The stage whose description was opened last; OnStageDesc closes it before opening a
        /// different one, so that path keeps at most one open.
        /// </summary>
        private TrainingPvEStageInfo curStageDescInfo = null;
        private ScrollController<TrainingPvEStageInfo> scroll = new ScrollController<TrainingPvEStageInfo>();
        /// <summary>
        /// Kept so a new tap can stop the running focus coroutine before starting another.
        /// </summary>
        private Coroutine repositionCoroutine;
        private List<TrainingSignalPvEInfo> pveInfoList = new List<TrainingSignalPvEInfo>();
        private int chapterID;
        /// <summary>
        /// Reward toasts waiting to be shown one at a time; isShowMessage stays true while one is
        /// on screen.
        /// </summary>
        private Queue<ReceiveMSG> TostMessage = new Queue<ReceiveMSG>();
        private MissionWrapper chapterMission;
        /// <summary>
        /// Clip offset taken right after the stage list is built, used by OnDrag as the reference;
        /// it stays zero on the coming-soon path.
        /// </summary>
        private Vector3 startClipOffset;

        public List<TrainingPvEStageInfo> StageUIList { get { return stageUIList; } }
        public delegate void Callback_Default();
        public Callback_Default UpdateEvent;
        public Callback_Default RewardCompleteEvent;

        /// <summary>
        /// The chapter mission is looked up before anything else because IsCommingSoon and every
        /// Set method read it.
        /// </summary>
        public void Init(int _chapterID, List<TrainingSignalPvEInfo> _pveInfoList)
        {
            chapterID = _chapterID;
            pveInfoList = _pveInfoList;
            chapterMission = MainSystem.mission.GetPvEMission(chapterID);
        

            // UICamera events are static, so these handlers receive drags from anywhere, not only
            // on this card.
            UICamera.onDrag += OnDrag;
            UICamera.onDragEnd += OnDragEnd;

            if (IsCommingSoon() == true)
            {
                UpdateCommingSoonUI();
            }
            else
            {
                commingSoon.SetActive(false);
                SetStageList();
                UpdateUI();
                // Taken after SetStageList so it reflects the panel once the list is built.
                startClipOffset = stagePanel.clipOffset;
            }
        }

        private void OnDisable()
        {
            UICamera.onDrag -= OnDrag;
            UICamera.onDragEnd -= OnDragEnd;
        }

        #region StageList 세팅
        /// <summary>
        /// Handlers are attached before SetDataCount and Update(null) so they are in place when the
        /// controller first asks for items; the data count is the number of stage entries.
        /// </summary>
        private void SetStageList()
        {
            scroll.SetExtend(1f);
            scroll.Initialize(stageRoot, stagePanel, stageScrollView, 10f);
            scroll.CreateItem += CreateItem;
            scroll.UpdateItem += UpdateItem;
            scroll.SetDataCount(pveInfoList.Count);
            scroll.Update(null);
        }

        private TrainingPvEStageInfo CreateItem()
        {
            // Each created item forwards its description tap to OnStageDesc.
            TrainingPvEStageInfo item = ResourceManager.Instantiate<TrainingPvEStageInfo>(stagePrefab);
            item.DescEvent += OnStageDesc;
            return item;
        }

        private void UpdateItem(int _index, TrainingPvEStageInfo _item)
        {
            // Indexes outside pveInfoList are ignored, leaving the item as it was.
            if (pveInfoList != null && _index >= 0 && _index < pveInfoList.Count)
            {
                _item.Init(pveInfoList[_index]);

                // An item object passed again for another index is refilled but not added a second
                // time.
                if(stageUIList.Contains(_item) == false)
                {
                    stageUIList.Add(_item);
                }
            }
        }

        /// <summary>
        /// Returns the element at that position of stageUIList, or null when the index is negative
        /// or past the end.
        /// </summary>
        private TrainingPvEStageInfo GetStageInfo(int list_Index)
        {
            for (int i = 0; i < stageUIList.Count; i++)
            {
                if (i == list_Index)
                {
                    return stageUIList[i];
                }
            }

            return null;
        }
        #endregion

        #region 버튼 이벤트
        /// <summary>
        /// Handles three cases: the same stage again, a different stage while another is open, or
        /// the first stage tapped. When switching, the old description is closed, the new one
        /// opened and its mission text set. Afterwards the scroll is laid out again and focused on
        /// the current stage.
        /// </summary>
        public void OnStageDesc(TrainingPvEStageInfo info)
        {
            if (info != null)
            {
                if (curStageDescInfo == info)
                {
                    var isOpen = curStageDescInfo.IsOpenDesc;
                    curStageDescInfo.ActiveDesc(isOpen);
                }
                else if (curStageDescInfo != null && curStageDescInfo != info)
                {
                    curStageDescInfo.ActiveDesc(false);
                    curStageDescInfo = info;
                    curStageDescInfo.ActiveDesc(true);
                    curStageDescInfo.SetMissionDesc();
                }
                else
                {
                    curStageDescInfo = info;
                    curStageDescInfo.ActiveDesc(true);
                    curStageDescInfo.SetMissionDesc();
                }

                scroll.Reposition();

                // Stopping the previous focus coroutine keeps two springs from driving the panel
                // at once.
                if (repositionCoroutine != null)
                {
                    StopCoroutine(repositionCoroutine);
                }

                repositionCoroutine = StartCoroutine(RepositionAsync(curStageDescInfo));
            }
        }

        /// <summary>
        /// Re-lays out the scroll every frame for about a quarter second, keeping the panel's
        /// spring aimed at the focused item while layout settles. The first pass starts a spring
        /// with strength 8; later passes only retarget it. The time check runs before the yield, so
        /// at 60 frames per second (deltaTime about 0.0167) roughly 16 passes run, the last after
        /// time reaches 0.25.
        /// </summary>
        IEnumerator RepositionAsync(TrainingPvEStageInfo _focus)
        {
            SpringPanel _spring = null;
            float _t = 0;
            while (true)
            {
                scroll.Reposition();

                if (_focus != null)
                {
                    if (_spring == null)
                    {
                        _spring = scroll.MoveTo(_focus.transform.position, 8);
                    }
                    else
                    {
                        _spring.target = scroll.GetSpringPosition(_focus.transform.position);
                    }
                }

                if (_t >= 0.25f)
                {
                    break;
                }

                yield return null;

                _t += TimerManager.deltaTime;
            }
        }
        #endregion

        /// <summary>
        /// The basic page puts the title at basicPagePos and shows the contents; the other page
        /// moves the title to backPagePos and hides them.
        /// </summary>
        public void UpdatePageView(bool isBasicPage)
        {
            if (isBasicPage)
            {
                titleRoot.localPosition = basicPagePos;
            }
            else
            {
                titleRoot.localPosition = backPagePos;
            }

            contentsRoot.SetActive(isBasicPage);
        }

        /// <summary>
        /// Full layout, reached only when IsCommingSoon is false, which guarantees chapterMission
        /// is set for SetReward.
        /// </summary>
        private void UpdateUI()
        {
            SetChapterID();
            SetChapterTitle();
            SetMissionState();
            SetBackground();
            SetReward();
        }

        /// <summary>
        /// Reduced layout: number, title and background only, with gauge, reward objects and reward
        /// icon hidden and the coming-soon marker shown; SetBackground skips the download when
        /// there is no mission.
        /// </summary>
        private void UpdateCommingSoonUI()
        {
            SetChapterID();
            SetChapterTitle();
            SetBackground();
            gaugeObject.SetActive(false);
            rewardObject.SetActive(false);
            rewardComplete.SetActive(false);
            commingSoon.SetActive(true);
            rewardIcon.gameObject.SetActive(false);
            rewardCount.gameObject.SetActive(false);
        }

        private void SetChapterID()
        {
            chapterLabel.text = string.Format(StringTable.Get("PVE_CHAPTER_NUMBER"), chapterID);
        }

        private void SetChapterTitle()
        {
            // The title key is built from the id, so chapter 3 looks up "PVE_CHAPTER_3".
            chapterTitleLabel.text = StringTable.Get(string.Format("PVE_CHAPTER_{0}", chapterID));
        }

        /// <summary>
        /// Proceed, Complete and Receive each show exactly one of gauge, claim button or completed
        /// mark. Any other state, or no mission, leaves these objects as they are.
        /// </summary>
        private void SetMissionState()
        {
            if(chapterMission != null)
            {
                switch (chapterMission.CurrentMissionState)
                {
                    case Mission.MissionState.Proceed: //진행중
                        gaugeObject.SetActive(true);
                        rewardObject.SetActive(false);
                        rewardComplete.SetActive(false);
                        SetProceedMission();
                        break;
                    case Mission.MissionState.Complete: //완료
                        gaugeObject.SetActive(false);
                        rewardObject.SetActive(true);
                        rewardComplete.SetActive(false);
                        break;
                    case Mission.MissionState.Receive: //수령
                        gaugeObject.SetActive(false);
                        rewardObject.SetActive(false);
                        rewardComplete.SetActive(true);
                        break;
                }
            }
        }

        private void SetBackground()
        {
            if(chapterMission != null)
            {
                downloader.Download(background, chapterMission.CurMissionGroup.RESOURCE_URL, chapterMission.CurMissionGroup.RESOURCE);
            }
        }

        private void SetProceedMission()
        {
            if (chapterMission != null)
            {
                // Example: 3 of 8 gives 0.375, so the label reads "3/8", the bar fills to 0.375
                // and the percent reads "37%", truncated rather than rounded.
                var proceedPercent = (float)chapterMission.MissionProceed / (float)chapterMission.MissionMaximum;
                gaugeValue.text = string.Format("{0}/{1}", chapterMission.MissionProceed, chapterMission.MissionMaximum);
                gaugeFillAmount.fillAmount = proceedPercent;
                gaugePercent.text = string.Format("{0}%", Math.Truncate(proceedPercent * 100));
            }
        }

        private void SetReward()
        {
            // Requires chapterMission to be set; this runs only through UpdateUI, which is reached
            // only when a mission exists.
            var curM = chapterMission.CurMissionInfo;
            if(curM != null)
            {
                rewardIcon.UpdateUI(curM);
                rewardCount.text = MainSystem.mission.GetRewardText(curM.REWARD_TYPE, curM.REWARD_ID, curM.REWARD_VALUE);
            }
        }

        /// <summary>
        /// An empty stage list alone does not count as coming soon; only a missing mission or a
        /// first entry with VISIBLE equal to 0 does.
        /// </summary>
        private bool IsCommingSoon()
        {
            if(chapterMission == null)
            {
                return true;
            }

            if(pveInfoList.Count > 0 && pveInfoList[0].pveData.VISIBLE == 0)
            {
                return true;
            }

            return false;
        }

        #region 보상 관련 

        public void OnReward()
        {
            // Ignored while a reward toast is showing.
            if (isShowMessage) return;

            int RewardType = 0;
            int RewardID = 0;
            int RewardValue = 0;
            int MissionType = 0;
            int missionCode = 0;

            // Reward fields are read only in the Complete state; otherwise they all stay 0.
            if(chapterMission.CurrentMissionState == Mission.MissionState.Complete)
            {
                MissionType = chapterMission.CurMissionInfo.MISSION_Type;
                missionCode = chapterMission.MissionCode;
                RewardType = chapterMission.CurMissionInfo.REWARD_TYPE;
                RewardID = chapterMission.CurMissionInfo.REWARD_ID;
                RewardValue = chapterMission.CurMissionInfo.REWARD_VALUE;
            }

            // Reward type 10 goes to the card pack selection with ShowReceiveMessage as its
            // callback, and no request is sent from here.
            if (RewardType == 10)
            {
                MissionSelectCardPack.Show_PVE(chapterID, chapterMission, RewardID, ShowReceiveMessage);
                return;
            }

            // On a failed response nothing inside runs, so the claim button stays visible.
            MainSystem.mission.RequestPvEMissionReward(chapterID, missionCode, MissionType, 0, 0, (res) =>
            {
                if (WWWError.IsSuccess(res))
                {
                    MainSystem.user.ApplyResource(res);
                    // The ticket count is replaced by the response's mission_point value.
                    MainSystem.user.Ticket = res.mission_point;
                    // Type 7 opens OpenPopup and waits for it to close. Type 6 cards whose TYPE is
                    // 100 set the left menu alpha to 1 and go through the wild card popup. Every
                    // other case adds the cards and queues a toast.
                    if(RewardType == 7)
                    {
                        OpenPopup popup = OpenPopup.Show(RewardID, res, ProductEnum.Pack, null);
                        StartCoroutine(WaitRewardState(popup));
                    }
                    else if(RewardType == 6)
                    {
                        if(GameBridge.GetCardProperty(RewardID).TYPE.Value == 100)
                        {
                            MainSystem.ui.main.Menu.AlphaMenuGroup(FadeMenuEnum.LeftMenu, 1);
                            MainSystem.user.AddCardList(res.RewardCardList);
                            StartCoroutine(OpenWildCard(RewardID));
                        }
                        else
                        {
                            MainSystem.user.AddCardList(res.RewardCardList);
                            ShowReceiveMessage(RewardID, (int)RewardType, RewardValue);
                        }
                    }
                    else
                    {
                        MainSystem.user.AddCardList(res.RewardCardList);
                        ShowReceiveMessage(RewardID, (int)RewardType, RewardValue);
                    }
                        
                    // The claim button is swapped for the completed mark at once, before any popup
                    // or toast has finished.
                    rewardObject.SetActive(false);
                    rewardComplete.SetActive(true);
                }
            });
        }

        /// <summary>
        /// Polls every 0.2 seconds until the popup reports closed, then raises RewardCompleteEvent.
        /// </summary>
        private IEnumerator WaitRewardState(OpenPopup popup)
        {
            while(popup.IsClosed == false)
            {
                yield return new WaitForSeconds(0.2f);
            }

            if(RewardCompleteEvent != null)
            {
                RewardCompleteEvent();
            }
        }

        /// <summary>
        /// Waits for the wild card popup sequence, then until the main popup stack reports empty,
        /// before raising RewardCompleteEvent.
        /// </summary>
        private IEnumerator OpenWildCard(int cardID)
        {
            yield return StartCoroutine(WildCardPopup.ShowAsync(cardID, null));

            while (MainSystem.ui.main.Popup.IsEmpty == false)
            {
                yield return null;
            }

            if(RewardCompleteEvent != null)
            {
                RewardCompleteEvent();
            }
        }

        #endregion

        #region 보상 결과 메세지
        /// <summary>
        /// Queues the reward and starts a toast only if none is showing. Example: two rewards in a
        /// row show the first now and the second when the first finishes.
        /// </summary>
        public void ShowReceiveMessage(int RewardID, int RewardType, int RewardAmount)
        {
            TostMessage.Enqueue(new ReceiveMSG(RewardID, RewardType, RewardAmount));

            if (isShowMessage == false)
            {
                isShowMessage = true;
                CheckMessageQueue();
            }
        }

        public void CheckMessageQueue()
        {
            // Called only when the queue is not empty. Dequeue throws on an
            // empty queue.
            ReceiveMSG rs = TostMessage.Dequeue();

            if (rs != null)
            {
                MissionToast toast = MainSystem.ui.main.Popup.toastMission;
                // The shared mission toast calls OnFinishReward when done, which chains to the
                // next queued message.
                toast.OnFinishedAction = OnFinishReward;

                toast.ShowMessage((int)rs.RewardType, rs.RewardAmount, rs.RewardID, false, () => { });
            }
        }

        /// <summary>
        /// Shows the next queued entry if there is one; otherwise clears the flag so the next
        /// ShowReceiveMessage starts a toast.
        /// </summary>
        public void OnFinishReward()
        {
            isShowMessage = TostMessage.Count > 0;
            if (isShowMessage)
            {
                CheckMessageQueue();
            }

            // Raised after every finished toast, even when more are queued, so two queued rewards
            // raise it twice.
            if(RewardCompleteEvent != null)
            {
                RewardCompleteEvent();
            }
        }

        /// <summary>
        /// Holder for one queued toast's reward id, type and amount.
        /// </summary>
        public class ReceiveMSG
        {
            public int RewardID;
            public int RewardType;
            public int RewardAmount;

            public ReceiveMSG(int id, int type, int amount)
            {
                RewardID = id;
                RewardType = type;
                RewardAmount = amount;
            }
        }
        #endregion

        public void SetTouchBlock(bool isActive)
        {
            touchCollider.enabled = isActive;
        }

        public void ScrollReposition()
        {
            // Skips repositioning when the controller reports no data.
            if(scroll != null && scroll.GetDataCount() > 0)
            {
                scroll.Reposition();
            }
        }

        /// <summary>
        /// UIScrollView 스크롤 잠금 처리 
        /// </summary>
        private void OnDrag(GameObject _object, Vector2 _delta)
        {
            // Nothing to lock without stage items, as on the coming-soon card.
            if (stageUIList == null || stageUIList.Count <= 0)
            {
                return;
            }

            bool isExtend = false;

            for(int i = 0; i < stageUIList.Count; i++)
            {
                if(stageUIList[i].IsOpenDesc == true)
                {
                    isExtend = true;
                    break;
                }
            }

            // With no description open, dragging once the panel's clip offset y has moved past its
            // starting value turns the scroll view off until OnDragEnd. While a description is
            // open, scrolling stays free.
            if (isExtend == false && stagePanel.clipOffset.y > startClipOffset.y)
            {
                stageScrollView.enabled = false;
            }
        }

        private void OnDragEnd(GameObject _object)
        {
            // Re-enabled on any drag end, whichever object was dragged.
            stageScrollView.enabled = true;
        }

        private void OnDestroy()
        {
            // Clears messages held by the shared mission toast when this card is destroyed.
            MainSystem.ui.main.Popup.toastMission.ClearMessage();
        }
    }
}
