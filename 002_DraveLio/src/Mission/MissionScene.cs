/*
 * Drives the mission screen. It switches among light, dark, time-limited and daily mission pages,
 * and asks MainSystem.mission for reward claims. On a successful claim it updates user resources
 * and inventories, then queues a reward toast. ChangeView and the tab handlers set currentPage,
 * and UpdateMissionState redraws the tabs, shows one page object and refreshes the matching page
 * list or daily page. Toasts flow through a queue: ShowReceiveMessage enqueues, CheckMessageQueue
 * shows one toast whose callback plays a flying-icon effect, and ChechEffectEnd, run after the
 * effect delay, clears isShowMessage and pulls the next message.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Mission
{
    /// <summary>
    /// Scene root for missions; the nested page lists reach into its private fields, which C#
    /// allows for nested types.
    /// </summary>
    public class MissionScene : SceneUIRoot
    {
        /// <summary>
        /// Indexed by UpdateMissionState: entry 0 is shared by the light and dark pages, entry 1
        /// holds the daily page and entry 2 the time-limited page, so at least three entries are
        /// needed.
        /// </summary>
        [SerializeField]
        private GameObject[] missionPages;

        [SerializeField]
        private SideMissionPageList sideMissionPage;

        [SerializeField]
        private DailyMissionPage dailyMissionPage = null;

        [SerializeField]
        private NewDailyMissionPage newDailyMissionPage;

        [SerializeField]
        private TimeLimitMissionPageList timeLimitMissionPage;

        [SerializeField]
        private Color[] missionTitleColor;

        /// <summary>
        /// Tab i is switched on when i equals (int)currentPage, so the array must follow
        /// MissionUIPage order: light, dark, limited, daily.
        /// </summary>
        [SerializeField]
        private UIToggle[] tabs;

        /// <summary>
        /// Shown for the light, dark and limited pages and hidden on the daily page.
        /// </summary>
        [SerializeField]
        private GameObject controlToggle;

        /// <summary>
        /// The nested lists play this forward when their scroll view starts dragging, and reverse
        /// it when they update or fail to.
        /// </summary>
        [SerializeField]
        private UITweener controlTween;

        /// <summary>
        /// Made visible by MissionPageList.UpdateUI only when an earlier group or step exists;
        /// nextArrowToggle follows the same rule for a later one.
        /// </summary>
        [SerializeField]
        private GameObject prevArrowToggle;

        [SerializeField]
        private GameObject nextArrowToggle;

        // 현재 페이지
        private MissionUIPage currentPage;

        // 현재 선택 중인 미션
        private MissionWrapper darkSelectMission;
        /// <summary>
        /// Light and dark selections are kept apart so each tab walks its own group chain;
        /// UpdateMissionState resets both to the mission system's current group whenever their tab
        /// is drawn.
        /// </summary>
        private MissionWrapper lightSelectMission;
        /// <summary>
        /// Index of the shown time-limited step; the prev and next handlers keep it between 0 and
        /// TimelimitMissionsCount - 1.
        /// </summary>
        private int curMissionGroupStep;

        // -- 미션 리워드 이펙트

        [SerializeField]
        private GameObject effAreaTrail;

        /// <summary>
        /// Its worldCenter is the target that every mission-ticket icon flies to in
        /// ReceiveRewardEffect.
        /// </summary>
        public UISprite ticketDest;

        /// <summary>
        /// Duration of the move and shrink tweens; the icon is destroyed and the queue resumed at
        /// 1.1 times this, which is 0.55 seconds with the default 0.5.
        /// </summary>
        [SerializeField]
        private float effAreaEaseTime = 0.5f;

        [SerializeField]
        private Ease effAreaMoveEaseType = Ease.InOutExpo;
        
        [SerializeField]
        private AudioClip effAreaTicket;

        [SerializeField]
        private GameObject channelAreaGoogleToggle;

        [SerializeField]
        private GameObject channelAreaAppleToggle;
        /// <summary>
        /// Toggled by OnChannelClick, and set back to closed in Start after the tweeners are
        /// sampled to their start.
        /// </summary>
        private bool isChannelOpened = false;

        [SerializeField]
        private UITweener[] channelAreaTweener;

        /// <summary>
        /// Pending reward toasts, shown one at a time in arrival order.
        /// </summary>
        private Queue<ReceiveMSG> ToastMessage = new Queue<ReceiveMSG>();
        /// <summary>
        /// True while a toast or its effect is in progress; ShowReceiveMessage starts dequeuing
        /// only when it is false.
        /// </summary>
        private bool isShowMessage = false;
        private int savedTicketIdx = 0;
        /// <summary>
        /// Handle of the pending ChechEffectEnd coroutine, kept so that a newer effect can cancel
        /// it and only one queue resume stays scheduled.
        /// </summary>
        private Coroutine reviceDelayed;

        /// <summary>
        /// Flips the open state and plays every channel tweener in that direction: forward when
        /// opening, reversed when closing.
        /// </summary>
        public void OnChannelClick()
        {
            this.isChannelOpened = !this.isChannelOpened;

            for( int i = 0; i < this.channelAreaTweener.Length; i++ )
            {
                this.channelAreaTweener[i].Play( this.isChannelOpened );
            }
        }

        /// <summary>
        /// A negative channel code does nothing. Otherwise achievements are shown if the channel is
        /// connected; if not, this call only starts a connection and shows nothing afterward.
        /// </summary>
        public void OnAchievementClick()
        {
            int channelId = DraveLio.Google.CHANNEL_CODE;

            if( channelId >= 0 )
            {
                if( DraveLioDK.IsChannelConnected( channelId ) )
                {
                    DraveLioDK.ShowAchievement();
                }
                else
                {
                    DraveLioDK.ConnectChannel( channelId );
                }
            }
        }

        /// <summary>
        /// Same flow as OnAchievementClick, but opens the BEST_SCORE leaderboard once the channel
        /// is connected.
        /// </summary>
        public void OnLeaderboardClick()
        {
            int channelId = DraveLio.Google.CHANNEL_CODE;

            if( channelId >= 0 )
            {
                if( DraveLioDK.IsChannelConnected( channelId ) )
                {
                    DraveLioDK.ShowLeaderboard( DraveLioDK.Leaderboard.BEST_SCORE );
                }
                else
                {
                    DraveLioDK.ConnectChannel( channelId );
                }
            }
        }

        /// <summary>
        /// Picks the page to open from parameter, the name of a MissionGroupType value. An empty
        /// string keeps DailyMission, and so does a string that Enum.Parse rejects. For example
        /// "TimeLimit" opens the limited page at step 0. The method then waits half a second
        /// through SWCoroutineManager before loading ends.
        /// </summary>
        public override IEnumerator LoadingProcess(string parameter = "")
        {
            MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.Mission);
            MissionGroupType missionGroupType = MissionGroupType.DailyMission;

            if (parameter == string.Empty)
            {
                ChangeView(missionGroupType, 0);
            }
            else
            {
                try
                {
                    // Enum.Parse throws for undefined names, and the catch falls back to the daily
                    // page; a numeric string is accepted even when no member has that value.
                    missionGroupType = (MissionGroupType)System.Enum.Parse(typeof (MissionGroupType), parameter);
                }
                catch(System.Exception)
                {
                    missionGroupType = MissionGroupType.DailyMission;
                }
            }

            ChangeView(missionGroupType, 0);
            yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(gameObject, 0.5f);
        }

        /// <summary>
        /// Sets up the screen before base.Start runs: platform channel buttons, closed channel
        /// tweeners, every page hidden, and both page lists bound to this scene. Only after
        /// base.Start finishes is the back button scope enabled and the daily page shown.
        /// </summary>
        protected override IEnumerator Start()
        {
            // At most one of the two channel toggles is active, and neither is on platforms other
            // than Android and iPhone.
            this.channelAreaGoogleToggle.SetActive( Application.platform == RuntimePlatform.Android );
            this.channelAreaAppleToggle.SetActive( Application.platform == RuntimePlatform.IPhonePlayer );

            for( int i = 0; i < this.channelAreaTweener.Length; i++ )
            {
                // Sampling at factor 0 puts each tweener at its start pose, which matches
                // isChannelOpened being false.
                this.channelAreaTweener[i].Sample( 0, false );
            }

            this.isChannelOpened = false;

            this.HideAll();
            // Init must run before any UpdateUI call, because the lists read parent for the
            // control tween and the arrow toggles.
            sideMissionPage.Init(this);
            timeLimitMissionPage.Init(this);

            yield return StartCoroutine(base.Start());

            BackButtonScope.Use = true;

            ChangeView(MissionGroupType.DailyMission, 0);
        }

        /// <summary>
        /// Deactivates every page object; UpdateMissionState calls it first so that only the chosen
        /// page ends up active.
        /// </summary>
        private void HideAll()
        {
            for (int i = 0; i < missionPages.Length; i++)
            {
                missionPages[i].SetActive(false);
            }
        }

        /// <summary>
        /// Leaving this screen always moves the menu to the lobby, whatever isClickBtn is.
        /// </summary>
        public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
        {
            MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
            yield return null;
        }

        public override void Fadein()
        {
            base.Fadein();
            MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Sets currentPage from a group type, records the starting selection for that page, and
        /// redraws. Light and dark take the mission system's current group, and only TimeLimit uses
        /// step. A type outside these four leaves currentPage as it was, but the screen is still
        /// redrawn.
        /// </summary>
        public void ChangeView(MissionGroupType _type, int step)
        {
            switch (_type)
            {
                case MissionGroupType.LightMission:
                    currentPage = MissionUIPage.Light_Mission;
                    lightSelectMission = MainSystem.mission.CurrentLightMission;
                    break;
                case MissionGroupType.DarkMission:
                    currentPage = MissionUIPage.Dark_Mission;
                    darkSelectMission = MainSystem.mission.CurrentDarkMission;
                    break;
                case MissionGroupType.TimeLimit:
                    currentPage = MissionUIPage.Limited_Mission;
                    curMissionGroupStep = step;
                    break;
                case MissionGroupType.DailyMission:
                    currentPage = MissionUIPage.Daily_Mission;
                    break;
            }

            UpdateMissionState();
        }

        /// <summary>
        /// Redraws the screen for currentPage. It hides every page, lights only the tab whose index
        /// equals the page's enum value, then shows and refreshes one page. Light and dark reset
        /// their selection to the current group, so a redraw returns the side page to it, while the
        /// limited page keeps curMissionGroupStep. It runs after every claim and from the daily
        /// synchronisation callback.
        /// </summary>
        public void UpdateMissionState()
        {
            HideAll();

            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].Set(i == (int)currentPage);
            }

            switch (currentPage)
            {
                case MissionUIPage.Light_Mission:
                    missionPages[0].SetActive(true);
                    controlToggle.SetActive(true);
                    lightSelectMission = MainSystem.mission.CurrentLightMission;
                    // ResetPosition puts item 0 back at the origin before UpdateUI with offset 0
                    // fills it.
                    sideMissionPage.ResetPosition();
                    sideMissionPage.UpdateUI(0, lightSelectMission, MissionGroupType.LightMission, true);
                    break;
                case MissionUIPage.Dark_Mission:
                    missionPages[0].SetActive(true);
                    controlToggle.SetActive(true);
                    darkSelectMission = MainSystem.mission.CurrentDarkMission;
                    sideMissionPage.ResetPosition();
                    sideMissionPage.UpdateUI(0, darkSelectMission, MissionGroupType.DarkMission, true);
                    break;
                case MissionUIPage.Daily_Mission:
                    missionPages[1].SetActive(true);
                    controlToggle.SetActive(false);
                    newDailyMissionPage.Show(OnClickReceiveDailyReward, OnClickReceiveDailyBonusReward);
                    // Removing before adding keeps a single subscription however often the daily
                    // page is redrawn; OnDestroy removes it for good.
                    MainSystem.mission.SynchroProcDelegate -= RefreshDailyMissionProc;
                    MainSystem.mission.SynchroProcDelegate += RefreshDailyMissionProc;
                    break;
                case MissionUIPage.Limited_Mission:
                    missionPages[2].SetActive(true);
                    controlToggle.SetActive(true);
                    timeLimitMissionPage.ResetPosition();
                    timeLimitMissionPage.UpdateUI(0, curMissionGroupStep, MissionGroupType.TimeLimit, true);
                    break;
                
            }
        }

        /// <summary>
        /// Returns the serialized array itself, so a caller that changes its entries changes the
        /// scene's colours.
        /// </summary>
        public Color[] GetMissionTitleColor()
        {
            return missionTitleColor;
        }

        protected override void OnDestroy()
        {
            MainSystem.mission.SynchroProcDelegate -= RefreshDailyMissionProc;
            base.OnDestroy();
        }

        /// <summary>
        /// Set as the toast's finish action. It clears isShowMessage but does not dequeue;
        /// ChechEffectEnd or the next ShowReceiveMessage does that.
        /// </summary>
        public void OnFinished()
        {
            isShowMessage = false;
        }

        #region Event Handler
        /// <summary>
        /// Each tab handler does nothing when its page is already shown, so repeated taps keep the
        /// current selection and scroll position.
        /// </summary>
        public void OnClickLightSideMission()
        {
            if (currentPage != MissionUIPage.Light_Mission)
            {
                currentPage = MissionUIPage.Light_Mission;
                lightSelectMission = MainSystem.mission.CurrentLightMission;
                UpdateMissionState();
            }
        }

        public void OnClickDarkSideMission()
        {
            if (currentPage != MissionUIPage.Dark_Mission)
            {
                currentPage = MissionUIPage.Dark_Mission;
                darkSelectMission = MainSystem.mission.CurrentDarkMission;
                UpdateMissionState();
            }
        }

        public void OnClickDailyMission()
        {
            if (currentPage != MissionUIPage.Daily_Mission)
            {
                currentPage = MissionUIPage.Daily_Mission;
                UpdateMissionState();
            }
        }

        /// <summary>
        /// Shows an empty-list toast instead of opening when there are no time-limited missions.
        /// Otherwise it opens the first step that still has an unclaimed mission or group reward;
        /// if every step is fully received or has a null wrapper, step 0 is used. For example, with
        /// steps 0 and 1 fully received and step 2 not, the page opens at step 2.
        /// </summary>
        public void OnClickLimitedMission()
        {
            if (currentPage != MissionUIPage.Limited_Mission)
            {
                if (MainSystem.mission.TimelimitMissionsCount <= 0)
                {
                    MainSystem.ui.main.Popup.CreateToast(StringTable.Get("MISSION_MSG_EMPTY"));
                    return;
                }
                curMissionGroupStep = 0;
                for (int i = 0; i < MainSystem.mission.TimelimitMissionsCount; ++i)
                {
                    MissionWrapper missionWrapper = MainSystem.mission.StepToMissionWrapper(
                        (int)MissionGroupType.TimeLimit, i);

                    if (missionWrapper != null)
                    {
                        // A step counts as done only when both the group and its current mission
                        // are in the Receive state.
                        if (missionWrapper.CurrentGroupState != MissionState.Receive
                            || missionWrapper.CurrentMissionState != MissionState.Receive)
                        {
                            curMissionGroupStep = i;
                            break;
                        }
                    }
                }
                currentPage = MissionUIPage.Limited_Mission;
                UpdateMissionState();
            }
        }

        /// <summary>
        /// Entry point for every successful claim. It queues the toast, redraws so the claimed
        /// state shows, and starts the queue only when no toast is in progress; later messages wait
        /// until ChechEffectEnd pulls them.
        /// </summary>
        public void ShowReceiveMessage(int RewardID, int RewardType, int RewardAmount)
        {
            ToastMessage.Enqueue(new ReceiveMSG(RewardID, RewardType, RewardAmount));
            UpdateMissionState();

            if (!isShowMessage)
            {
                isShowMessage = true;
                CheckMessageQueue();
            }
        }

        /// <summary>
        /// Shows the oldest queued reward, if there is one. On the daily page it passes false to
        /// the receive button lock, and ChechEffectEnd passes true afterward. The toast's finish
        /// action is OnFinished, and its callback starts ReceiveRewardEffect with the toast's
        /// reward root as the icon.
        /// </summary>
        public void CheckMessageQueue()
        {
            if (ToastMessage.Count <= 0)
                return;

            ReceiveMSG msg = ToastMessage.Dequeue();
            
            if (msg != null)
            {
                if (currentPage == MissionUIPage.Daily_Mission)
                {
                    newDailyMissionPage.SetReceiveButtonLock(false);
                }
                savedTicketIdx = MainSystem.user.Ticket - 1;
                MissionToast mission = MainSystem.ui.main.Popup.toastMission;
                mission.OnFinishedAction = OnFinished;
                mission.ShowMessage(msg.RewardType, msg.RewardAmount, msg.RewardID, false, () =>
                {
                    ReceiveRewardEffect(msg.RewardType, mission.rewardRoot, msg.RewardAmount);
                });
            }
        }

        /// <summary>
        /// Chooses the effect by reward type. Currency and pack types hand a floating copy of the
        /// icon to the menu's reward effect and resume the queue after 0.55 seconds. Mission
        /// tickets fly one copy per unit to ticketDest, but only on the daily page; on other pages
        /// no effect or delayed resume is started. Any other type skips the effect.
        /// </summary>
        public void ReceiveRewardEffect(int rewardType, GameObject rewardIcon, int amount)
        {
            // A null icon returns without touching the queue or the flag.
            if (rewardIcon == null) 
                return;

            switch (rewardType)
            {
                case (int) ProductEnum.SILVER:
                case (int) ProductEnum.LEAF:
                case (int) ProductEnum.BLUE_CRYSTAL:
                case (int) ProductEnum.CARD_ENHANCE_TICKET:
                case (int) ProductEnum.CARD_PACK:
                case (int) ProductEnum.MYSTERIUM:
                case (int) ProductEnum.DAILY_MISSION_TICKET:
                case (int) ProductEnum.RUNE_PIECE:
                case (int) ProductEnum.RUNE_STONE:
                case (int) ProductEnum.WILD_CARD_PACK:
                    {
                        MainSystem.ui.main.Menu.ShowRewardEffect((ProductEnum) rewardType
                            , rewardIcon.ToCopy().ToFloating());
                        CheckEffectEnd(0.55f);
                        break;
                    }
                case (int) ProductEnum.MISSION_TICKET:
                    {
                        if (currentPage == MissionUIPage.Daily_Mission)
                        {
                            AudioManager.PlaySFX2D(effAreaTicket, AudioLoopType.NonLoop);

                            // Each unit gets its own icon, and each ShowRewardEffect restarts the
                            // end timer. With amount 3 the queue therefore resumes once, 0.55
                            // seconds after the last icon at the default ease time.
                            for (int i = 0; i < amount; ++i)
                            {
                                Vector3 dest = ticketDest.worldCenter;
                                ShowRewardEffect(rewardIcon.ToCopy().ToFloating(), dest);
                            }
                        }
                    }
                    break;
                default:
                    // With no effect to wait for, the next message is shown at once and the flag
                    // is then cleared.
                    CheckMessageQueue();
                    isShowMessage = false;
                    break;
            }
        }

        /// <summary>
        /// Animates one detached icon to _dest. A UIPanel at depth 9999 draws it above the rest of
        /// the UI, and it is reparented to the main UI root at unit scale. A trail instance is
        /// attached just in front of it, at local z -1. The move and shrink-to-zero tweens share
        /// the ease time and curve, so the icon vanishes as it arrives; destruction and the queue
        /// resume wait 10% longer so both tweens finish first.
        /// </summary>
        public void ShowRewardEffect(GameObject rewardIcon, Vector3 _dest)
        {
            rewardIcon.AddComponent<UIPanel>().depth = 9999;
            Transform rewardTransform = rewardIcon.transform;
            rewardTransform.parent = MainSystem.ui.main.transform;
            rewardTransform.localScale = Vector3.one;
            GameObject trail = ResourceManager.Instantiate(effAreaTrail, rewardTransform);
            trail.transform.localPosition = new Vector3(0, 0, -1);
            rewardTransform.DOMove(_dest, effAreaEaseTime).SetEase(effAreaMoveEaseType);
            rewardTransform.DOScale(0, effAreaEaseTime).SetEase(effAreaMoveEaseType);
            Destroy(rewardTransform.gameObject, effAreaEaseTime * 1.1f);
            CheckEffectEnd(effAreaEaseTime * 1.1f);
        }

        /// <summary>
        /// Handler for the mission system's synchronisation delegate; it redraws only while the
        /// daily page is shown.
        /// </summary>
        public void RefreshDailyMissionProc()
        {
            if (currentPage == MissionUIPage.Daily_Mission)
            {
                UpdateMissionState();
            }
        }

        /// <summary>
        /// Restarts the end timer. A pending ChechEffectEnd is stopped first, so overlapping
        /// effects resume the queue once, after the delay of the latest call.
        /// </summary>
        public void CheckEffectEnd(float _delay)
        {
            if (reviceDelayed != null)
            { StopCoroutine(reviceDelayed); }

            reviceDelayed = StartCoroutine(ChechEffectEnd(_delay));
        }

        /// <summary>
        /// Runs after the effect delay. It passes true to the daily page's receive lock, clears
        /// isShowMessage and shows the next queued message, which repeats the cycle until the queue
        /// is empty.
        /// </summary>
        private IEnumerator ChechEffectEnd( float _delay )
        {
            yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(_delay));

            if (currentPage == MissionUIPage.Daily_Mission)
            {
                newDailyMissionPage.SetReceiveButtonLock(true);
            }

            isShowMessage = false;
            CheckMessageQueue();
            Debug.LogWarning("MissionPopup >> ChechEffectEnd() - Camera Unlock", null, LogFilter.SYSTEM);
        }

        // 일일 로그인 미션
        public void OnClickReceiveDailyGroupItem()
        {
            // Claims the current week's daily group reward and sends the bonus mission's last
            // proceed count. On success, resources and the ticket count come from the response.
            // Pack rewards open the pack popup and redraw; rune stones, rune pieces, items and any
            // other type are added to the matching store and announced through the toast queue.
            DailyMissionWrapper dailyMission = MainSystem.mission.CurrentDailyMission;

            int REWARD_TYPE = dailyMission.REWARD_TYPE;

            int lastProceedCount = MainSystem.mission.CurrentDailyBonusMission.LastMissionProceed;

            MainSystem.mission.RequestDailyGroupMissionReward((int) MainSystem.mission.CurrentWeek, 
                0, lastProceedCount,
                delegate(WWWResponse.MissionReward res){
                    if (WWWError.IsSuccess(res))
                    {
                        MainSystem.user.ApplyResource(res, 0, 0, 0);
                        // The ticket count is replaced by the server's mission_point, not
                        // incremented.
                        MainSystem.user.Ticket = res.mission_point;

                        if (dailyMission.REWARD_TYPE == PRODUCT_TYPE.CARDPACK_PLATINUM
                            || dailyMission.REWARD_TYPE == PRODUCT_TYPE.LOGIN_MISSTION_REWARD_CARDPACK)
                        {
                            // 일반 상자
                            OpenPopup.Show(dailyMission.REWARD_ID, res, (ProductEnum)dailyMission.REWARD_TYPE);
                            UpdateMissionState();
                        }
                        else if (dailyMission.REWARD_TYPE == PRODUCT_TYPE.WILDCARDPACK)
                        {
                            OpenPopup.Show(dailyMission.RESOURCE, res);
                            UpdateMissionState();
                        }
                        else
                        {
                            if (REWARD_TYPE == PRODUCT_TYPE.RUNE_STONE)
                            {
                                InventorySystem.Equip.AddItemList(res.RewardRuneList);
                                ShowReceiveMessage(dailyMission.REWARD_ID, dailyMission.REWARD_TYPE, dailyMission.REWARD_VALUE);
                            }
                            else if (REWARD_TYPE == PRODUCT_TYPE.RUNE_PIECE)
                            {
                                InventorySystem.Common.AddList(res.RewardRuneMaterialList);
                                ShowReceiveMessage(dailyMission.REWARD_ID, dailyMission.REWARD_TYPE, dailyMission.REWARD_VALUE);
                            }
                            else if (REWARD_TYPE == PRODUCT_TYPE.ITEM)
                            {
                                InventorySystem.Common.AddList(res.RewardCommonItemList);
                                ShowReceiveMessage(dailyMission.REWARD_ID, dailyMission.REWARD_TYPE, dailyMission.REWARD_VALUE);
                            }
                            else
                            {
                                MainSystem.user.AddCardList(res.RewardCardList);
                                ShowReceiveMessage(dailyMission.REWARD_ID, dailyMission.REWARD_TYPE, dailyMission.REWARD_VALUE);
                            }
                        }

                    }
                }
            );
        }

        // 일일 로그인 미션 - 일일 티켓 수령 혜택
        public void OnClickReceiveDailyRewardAll()
        {
            // Shows a full-ticket popup when tickets are already at or above DAILY_POINT_MAX, and
            // returns silently when no daily mission is Complete.
            if (MainSystem.user.Ticket >=(int)GameBridge.Setting.DAILY_POINT_MAX)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "DAILY_MISSION_MSG_FULL_TICKET");
                return;
            }

            if (MainSystem.mission.CurrentDailyMission.GetMissionStateCount(MissionState.Complete) <= 0)
                return;

            // The count before the request is kept so the toast can show the gain. For example, 3
            // before and 7 read in the callback gives a toast of 4 daily mission tickets.
            int prevTicketCount = MainSystem.user.Ticket;

            MainSystem.mission.RequestDailyMissionRewardAll(
                (int) MainSystem.mission.CurrentWeek,
                delegate(WWWResponse.MissionDailyRewardAll res){
                    if (WWWError.IsSuccess(res))
                    {
                        int dif = MainSystem.user.Ticket - prevTicketCount;
                        ShowReceiveMessage(0, (int)ProductEnum.DAILY_MISSION_TICKET, dif);
                    }
                }
            );
        }

        // 일일 로그인 미션 - 보상함
        public void OnClickReceiveDailyBonusReward(DailyMissionInfoData mission, DailyMissionBonusData bonusMission)
        {
            // Claims the bonus box of one daily mission, with reward fields copied from
            // bonusMission before the request for use in the callback. Platinum, login and red
            // packs open the pack popup. A card is added to the user's cards; a wild card first
            // shows WildCardPopup, which queues the toast with the card id and count it returns.
            // Runes, rune pieces and items go to their inventories, and any other type is added as
            // cards.
            int DAILY_MISSION_ID = mission.DAILY_MISSION_ID;
            int MISSION_TYPE = mission.MISSION_Type;

            int REWARD_TYPE = bonusMission.REWARD_TYPE;
            int REWARD_ID = bonusMission.REWARD_ID;
            int REWARD_VALUE = bonusMission.REWARD_VALUE;

            MainSystem.mission.RequestDailyMissionBonusReward(DAILY_MISSION_ID, MISSION_TYPE, 
                delegate(WWWResponse.MissionReward res){
                    if (WWWError.IsSuccess(res))
                    {
                        MainSystem.user.ApplyResource(res, 0, 0, 0);
                        MainSystem.user.Ticket = res.mission_point;

                        if (REWARD_TYPE == PRODUCT_TYPE.CARDPACK_PLATINUM
                            || REWARD_TYPE == PRODUCT_TYPE.LOGIN_MISSTION_REWARD_CARDPACK)
                        {
                            // 일반 상자
                            OpenPopup.Show(REWARD_ID, res, (ProductEnum)REWARD_TYPE);
                            UpdateMissionState();
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.REDCARDPACK)
                        {
                            // 레드 상자
                            OpenPopup.Show(REWARD_ID, res, (ProductEnum)REWARD_TYPE);
                            UpdateMissionState();
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.CARD)
                        {
                            CardProperty property = GameBridge.GetCardProperty(REWARD_ID);

                            if (property.IsWildCard)
                            {
                                // 배틀용 카드
                                MainSystem.user.AddCardList(res.RewardCardList);
                                MainSystem.ui.main.Popup.CreatePopup<WildCardPopup>().UpdateUI(property, false, delegate(int cardID, int cardCount){
                                    ShowReceiveMessage(cardID, REWARD_TYPE, cardCount);
                                });
                            }
                            else 
                            {
                                // 강화용 카드
                                MainSystem.user.AddCardList(res.RewardCardList);
                                ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);                        
                            }
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.RUNE_STONE)
                        {
							InventorySystem.Equip.AddItemList(res.RewardRuneList);
                            ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.RUNE_PIECE)
                        {
                            InventorySystem.Common.AddList(res.RewardRuneMaterialList);
                            ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.ITEM)
                        {
                            InventorySystem.Common.AddList(res.RewardCommonItemList);
                            ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                        }
                        else 
                        {
                            MainSystem.user.AddCardList(res.RewardCardList);
                            ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                        }

                    }
                }
            );
        }

        /// <summary>
        /// Claims one daily mission's reward, passing 1 as the Missions_STATUS argument, 0 as the
        /// target number, and the current week. On success it applies resources, tickets and cards
        /// whatever the reward type, then queues the toast.
        /// </summary>
        public void OnClickReceiveDailyReward(DailyMissionInfoData mission)
        {
            int DAILY_MISSION_ID = mission.DAILY_MISSION_ID;
            int MISSION_TYPE = mission.MISSION_Type;

            int REWARD_TYPE = mission.REWARD_TYPE;
            int REWARD_ID = mission.REWARD_ID;
            int REWARD_VALUE = mission.REWARD_VALUE;

            MainSystem.mission.RequestMissionReward(DAILY_MISSION_ID, MISSION_TYPE, 
                1,  /* Missions_STATUS */ 
                0, /* Target Number */ 
                (int) MainSystem.mission.CurrentWeek,
                delegate(WWWResponse.MissionReward res){
                    if (WWWError.IsSuccess(res))
                    {
                        MainSystem.user.ApplyResource(res, 0, 0, 0);
                        MainSystem.user.Ticket = res.mission_point;

                        MainSystem.user.AddCardList(res.RewardCardList);
                        ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                    }
                }
            );
        }

        // UIMission에 상자처럼 보이는 아이템들 클릭시 수령하는 것.
        public void OnClickReceiveItem(MissionWrapper mission)
        {
            // Claims the reward shown on a side or time-limited mission box. While the current
            // mission is not yet received, it claims that mission by MissionCode. Once it is
            // received, it claims the group reward by MISSION_List_ID, and each case takes its own
            // type and reward fields.
            int missionType = 0;
            int groupOrMissionStep = 0;

            int REWARD_TYPE = 0;
            int REWARD_ID = 0;
            int REWARD_VALUE = 0;

            if (mission.CurrentMissionState != MissionState.Receive)
            {
                missionType = mission.CurMissionInfo.MISSION_Type;
                groupOrMissionStep = mission.MissionCode;

                REWARD_TYPE = mission.CurMissionInfo.REWARD_TYPE;
                REWARD_ID = mission.CurMissionInfo.REWARD_ID;
                REWARD_VALUE = mission.CurMissionInfo.REWARD_VALUE;
            }
            else
            {
                missionType = mission.CurGroupMissionInfo.MISSION_Type;
                groupOrMissionStep = mission.CurGroupMissionInfo.MISSION_List_ID;

                REWARD_TYPE = mission.CurGroupMissionInfo.REWARD_TYPE;
                REWARD_ID = mission.CurGroupMissionInfo.REWARD_ID;
                REWARD_VALUE = mission.CurGroupMissionInfo.REWARD_VALUE;
            }
			// A card select pack is not requested here; MissionSelectCardPack.Show takes over and
			// reports back through ShowReceiveMessage.
			if (REWARD_TYPE 
                == PRODUCT_TYPE.CARDSELECTPACK)
            {
                // 카드팩 선택 상자인경우
                MissionSelectCardPack.Show(mission, 
                    REWARD_ID, ShowReceiveMessage);
                return;
            }
            else if (REWARD_TYPE == PRODUCT_TYPE.RUNE_PICK_STONE
                || REWARD_TYPE == PRODUCT_TYPE.RUNE_STONE
                || REWARD_TYPE == PRODUCT_TYPE.RUNE_PIECE)
            {
                // Rune rewards stop before any request when the rune inventory check reports full.
                if (InventorySystem.CheckRuneInventoryFull())
                {
                    return;
                }
            }

            // Passes 0 as Missions_STATUS, where the daily claim passes 1. The success branches
            // mirror OnClickReceiveDailyBonusReward, except that a red pack falls through to the
            // card branch.
            MainSystem.mission.RequestMissionReward(groupOrMissionStep, missionType, 
                0, /* Missions_STATUS */ 
                0, /* Target Number */ 
                (int) MainSystem.mission.CurrentWeek,
                delegate(WWWResponse.MissionReward res){
                    if (WWWError.IsSuccess(res))
                    {
                        MainSystem.user.ApplyResource(res, 0, 0, 0);
                        MainSystem.user.Ticket = res.mission_point;

                        if (REWARD_TYPE == PRODUCT_TYPE.CARDPACK_PLATINUM
                            || REWARD_TYPE == PRODUCT_TYPE.LOGIN_MISSTION_REWARD_CARDPACK)
                        {
                            // 일반 상자
                            OpenPopup.Show(REWARD_ID, res, (ProductEnum)REWARD_TYPE);
                            UpdateMissionState();
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.CARD)
                        {
                            CardProperty property = GameBridge.GetCardProperty(REWARD_ID);

                            if (property.IsWildCard)
                            {
                                // 배틀용 카드
                                MainSystem.user.AddCardList(res.RewardCardList);
                                MainSystem.ui.main.Popup.CreatePopup<WildCardPopup>().UpdateUI(property, false, delegate(int cardID, int cardCount){
                                    ShowReceiveMessage(cardID, REWARD_TYPE, cardCount);
                                });
                            }
                            else 
                            {
                                // 강화용 카드
                                MainSystem.user.AddCardList(res.RewardCardList);
                                ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);                        
                            }
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.RUNE_STONE)
                        {
							InventorySystem.Equip.AddItemList(res.RewardRuneList);
                            ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.RUNE_PIECE)
                        {
                            InventorySystem.Common.AddList(res.RewardRuneMaterialList);
                            ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                        }
                        else if (REWARD_TYPE == PRODUCT_TYPE.ITEM)
                        {
                            InventorySystem.Common.AddList(res.RewardCommonItemList);
                            ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                        }
                        else 
                        {
                            MainSystem.user.AddCardList(res.RewardCardList);
                            ShowReceiveMessage(REWARD_ID, REWARD_TYPE, REWARD_VALUE);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Steps back one group or step on the current page when one exists, passing offset -1 so
        /// the list can reposition. At the first group nothing happens, and the daily page is
        /// ignored.
        /// </summary>
        public void OnClickPrevMissionGroup()
        {
            switch (currentPage)
            {
                case MissionUIPage.Limited_Mission:
                    if (curMissionGroupStep > 0)
                    {
                        curMissionGroupStep--;
                        timeLimitMissionPage.UpdateUI(-1, curMissionGroupStep, MissionGroupType.TimeLimit, true);
                    }
                    break;
                case MissionUIPage.Light_Mission:
                    if (lightSelectMission.PrevMissionGroup != null)
                    {
                        lightSelectMission = lightSelectMission.PrevMissionGroup;
                        sideMissionPage.UpdateUI(-1, lightSelectMission, MissionGroupType.LightMission, true);
                    }
                    break;
                case MissionUIPage.Dark_Mission:
                    if (darkSelectMission.PrevMissionGroup != null)
                    {
                        darkSelectMission = darkSelectMission.PrevMissionGroup;
                        sideMissionPage.UpdateUI(-1, darkSelectMission, MissionGroupType.DarkMission, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirror of OnClickPrevMissionGroup with offset 1. The limited page stops at
        /// TimelimitMissionsCount - 1; with 4 steps, step 3 is the last.
        /// </summary>
        public void OnClickNextMissionGroup()
        {
            switch (currentPage)
            {
                case MissionUIPage.Limited_Mission:
                    if (curMissionGroupStep < MainSystem.mission.TimelimitMissionsCount - 1)
                    {
                        curMissionGroupStep++;
                        timeLimitMissionPage.UpdateUI(1, curMissionGroupStep, MissionGroupType.TimeLimit, true);
                    }
                    break;
                case MissionUIPage.Light_Mission:
                    if (lightSelectMission.NextMissionGroup != null)
                    {
                        lightSelectMission = lightSelectMission.NextMissionGroup;
                        sideMissionPage.UpdateUI(1, lightSelectMission, MissionGroupType.LightMission, true);
                    }
                    break;
                case MissionUIPage.Dark_Mission:
                    if (darkSelectMission.NextMissionGroup != null)
                    {
                        darkSelectMission = darkSelectMission.NextMissionGroup;
                        sideMissionPage.UpdateUI(1, darkSelectMission, MissionGroupType.DarkMission, true);
                    }
                    break;
            }
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// The values double as tab indices in UpdateMissionState, so reordering them changes which
        /// tab lights up.
        /// </summary>
        public enum MissionUIPage
        {
            Light_Mission = 0,
            Dark_Mission = 1,
            Limited_Mission = 2,
            Daily_Mission = 3
        }

        /// <summary>
        /// Shared logic for a three-slot paging list over data of type T. The base PageListUtil
        /// supplies the prev, current and next items and the centering, while subclasses say how to
        /// fill an item and how to reach neighbouring data.
        /// </summary>
        [System.Serializable]
        public abstract class MissionPageList<T> : PageListUtil<SideMissionPage>
        {
            protected MissionScene parent;

            [SerializeField]
            private UIScrollView scroll;

            /// <summary>
            /// Must run before UpdateUI. It stores the scene, hooks the scroll view so that
            /// dragging plays the shared control tween forward, then runs the base initialisation.
            /// </summary>
            public void Init(MissionScene _parent)
            {
                this.parent = _parent;

                this.scroll.onDragStarted = delegate()
                {
                    this.parent.controlTween.PlayForward();
                };

                base.Init();
            }

            public virtual void UpdateFail()
            {
                this.parent.controlTween.PlayReverse();
            }

            /// <summary>
            /// Repositions the slots by _offset (-1, 0 or 1 from the callers) and the neighbour
            /// availability, reverses the control tween, and fills the current slot. Prev and next
            /// are filled only when their data exists, with the arrows toggled to match, and only
            /// manual calls re-center. For example, at time-limited step 0 of 3, prev and its arrow
            /// are hidden and next shows step 1.
            /// </summary>
            public virtual void UpdateUI(int _offset, T _data, MissionGroupType _type, bool _isManual)
            {
                bool isPrevAvailable = IsPrevAvailable(_data);
                bool isNextAvailable = IsNextAvailable(_data);
                Reposition(_offset, isPrevAvailable, isNextAvailable);
                this.parent.controlTween.PlayReverse();
                UpdateItemUI(current, _data, _type);

                this.parent.prevArrowToggle.SetActive(isPrevAvailable);

                if (isPrevAvailable)
                {
                    UpdateItemUI(prev, GetPrevData(_data), _type);
                }

                this.parent.nextArrowToggle.SetActive(isNextAvailable);

                if (isNextAvailable)
                {
                    UpdateItemUI(next, GetNextData(_data), _type);
                }

                if (_isManual)
                {
                    center.CenterOn(current.transform);
                }
            }

            /// <summary>
            /// Takes item 0 as the current slot and moves it to the origin, undoing any earlier
            /// scroll.
            /// </summary>
            public void ResetPosition()
            {
                this.current = this.GetItem(0);
                this.current.transform.localPosition = Vector3.zero;
            }

            protected abstract void UpdateItemUI(SideMissionPage _item, T _data, MissionGroupType _type);
            protected abstract T GetPrevData(T _current);
            protected abstract bool IsPrevAvailable(T _current);
            protected abstract T GetNextData(T _current);
            protected abstract bool IsNextAvailable(T _current);
        }

        /// <summary>
        /// Pages through light or dark mission groups by following each wrapper's PrevMissionGroup
        /// and NextMissionGroup; a null link ends the chain.
        /// </summary>
        [System.Serializable]
        public class SideMissionPageList : MissionPageList<MissionWrapper>
        {
            protected override void UpdateItemUI(SideMissionPage _item, MissionWrapper _data, MissionGroupType _type)
            {
                _item.Show(_data, _type, this.parent.OnClickReceiveItem);
            }

            protected override MissionWrapper GetPrevData(MissionWrapper _current)
            {
                return _current.PrevMissionGroup;
            }

            protected override bool IsPrevAvailable(MissionWrapper _current)
            {
                return _current.PrevMissionGroup != null;
            }

            protected override MissionWrapper GetNextData(MissionWrapper _current)
            {
                return _current.NextMissionGroup;
            }

            protected override bool IsNextAvailable(MissionWrapper _current)
            {
                return _current.NextMissionGroup != null;
            }

            /// <summary>
            /// Takes the item that became current after a swipe: its group type picks whether the
            /// scene's light or dark selection is replaced, and the neighbours are refilled without
            /// re-centering.
            /// </summary>
            protected override void UpdateUI(SideMissionPage _item)
            {
                MissionGroupType type = _item.GetGroupType();
                MissionWrapper wrapper = _item.GetSideData();

                switch (type)
                {
                    case MissionGroupType.LightMission:
                        this.parent.lightSelectMission = wrapper;
                        break;
                    case MissionGroupType.DarkMission:
                        this.parent.darkSelectMission = wrapper;
                        break;
                }

                UpdateUI(0, wrapper, type, false);
            }

            /// <summary>
            /// Only reverses the control tween; the selection stays as it was.
            /// </summary>
            protected override void UpdateFail(SideMissionPage _item)
            {
                UpdateFail();
            }
        }

        /// <summary>
        /// Pages through time-limited steps as plain indices, from 0 to TimelimitMissionsCount - 1.
        /// </summary>
        [System.Serializable]
        public class TimeLimitMissionPageList : MissionPageList<int>
        {
            protected override void UpdateItemUI(SideMissionPage _item, int _data, MissionGroupType _type)
            {
                _item.Show(_data, _type, this.parent.OnClickReceiveItem);
            }

            protected override int GetPrevData(int _current)
            {
                return _current - 1;
            }

            protected override bool IsPrevAvailable(int _current)
            {
                return _current - 1 >= 0;
            }

            protected override int GetNextData(int _current)
            {
                return _current + 1;
            }

            protected override bool IsNextAvailable(int _current)
            {
                return _current + 1 < MainSystem.mission.TimelimitMissionsCount;
            }

            /// <summary>
            /// Adopts the swiped-to item's step only for TimeLimit items, then refills the
            /// neighbours without re-centering.
            /// </summary>
            protected override void UpdateUI(SideMissionPage _item)
            {
                MissionGroupType type = _item.GetGroupType();
                int wrapper = _item.GetTimeLimitStep();

                if (type == MissionGroupType.TimeLimit)
                {
                    this.parent.curMissionGroupStep = wrapper;
                }

                UpdateUI(0, wrapper, type, false);
            }

            protected override void UpdateFail(SideMissionPage _item)
            {
                UpdateFail();
            }
        }
        #endregion
    }
}
