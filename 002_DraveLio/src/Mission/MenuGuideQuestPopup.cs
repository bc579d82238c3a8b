/*
 * Shows the current menu-guide mission (title, explanation, reward, step progress) and lets the
 * player claim its reward, follow its quick link or open its guide. A claim asks
 * MainSystem.mission for the reward. The response is routed by reward type into card or inventory
 * updates, then either to a reward-opening popup that refreshes through OpenPopupActionProc or to
 * ShowReceiveMessage. Toasts are queued and played one at a time: CheckMessageQueue shows one, its
 * callback plays the reward effect, and after a delay the queue is checked again. Once UpdateUI
 * latches isClosed and the queue is empty, the popup notifies Lobby and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mission;
using TordeVia;


using BestHTTP.Extensions;


namespace Mission
{


    public class MenuGuideQuestPopup : BasePopup
    {

        /// <summary>
        /// Pending reward toasts in arrival order; CheckMessageQueue removes one per call, so
        /// several rewards play one after another.
        /// </summary>
        Queue<ReceiveMSG> ToastMessage = new Queue<ReceiveMSG>();

        /// <summary>
        /// Refreshed on every UpdateUI; the click handlers act on this cached mission, not on a
        /// fresh read.
        /// </summary>
        MissionWrapper curGuideMission = null;

        //가이드 미션
        [SerializeField] UILabel currMissionTitle;
        [SerializeField] UILabel currMissionExplain;
        [SerializeField] MissionReward currRewardIcon;
        [SerializeField] UILabel currRewardName;
        [SerializeField] UILabel guideQuestProgress;
        [SerializeField] UIToggle ReceiveBtnToggle;
        [SerializeField] UIToggle QuickBtnToggle;
        [SerializeField] UIToggle GuideBtnToggle;

        /// <summary>
        /// True while a toast and effect chain is running; ShowReceiveMessage only starts a new
        /// chain when it is false.
        /// </summary>
        bool isShowMessage = false;
        /// <summary>
        /// Kept so CheckEffectEnd can stop a pending delay before starting another.
        /// </summary>
        Coroutine reviceDelayed = null;

        /// <summary>
        /// Set when a toast starts and cleared when its effect finishes or is skipped;
        /// OnClickReceive ignores taps while it is set.
        /// </summary>
        bool isLockReceiveBtn = false;
        /// <summary>
        /// Latched by UpdateUI when there is no further step to show and never cleared here; once
        /// set, UpdateUI does nothing, and CheckMessageQueue and Close report the finish to Lobby.
        /// </summary>
        bool isClosed = false;

        public override void Start()
        {
            base.Start();

            MainSystem.ui.main.Popup.InitReceiveRewardMessage();
        }

        public void UpdateUI()
        {
            if (isClosed)
                return;

            // Set on every refresh, even when there is no current guide mission.
            MainSystem.mission.IsOpenGuideMission = true;
            curGuideMission = MainSystem.mission.CurrentMenuGuideMission;

            //가이드 미션이 있다면
            if (curGuideMission != null)
            {
                int total = curGuideMission.MissionCount;
                int cur = curGuideMission.CurrentStep;
                MissionInfoData currMissionInfo = curGuideMission.CurMissionInfo;

                // Captured before the progress adjustments below and used only to choose which
                // buttons are visible.
                bool isMissionComplete = curGuideMission.CurrentMissionState == MissionState.Complete;


                //그룹 미션 마지막 스탭일 때
                if (currMissionInfo == curGuideMission.CurGroupMissionInfo)
                {
                    // The last group step pins progress to total and shows the final step's info
                    // at index total-1 (total 5 reads index 4), then marks the guide finished.
                    cur = total;
                    currMissionInfo = curGuideMission.GetMissionInfo(total - 1);
                    isClosed = true;
                }//그룹미션 보상을 받은 직후 개별미션일 때
                else if (curGuideMission.CurrentMissionState == MissionState.Receive)
                {
                    // State Receive means the group reward was already claimed, so progress is
                    // pinned to total and the guide is treated as finished.
                    cur = total;
                    isClosed = true;
                }

                // A completed step counts as done in the display: CurrentStep 2 of 5 in state
                // Complete shows "3 / 5".
                if (curGuideMission.CurrentMissionState == MissionState.Complete)
                    cur += 1;



                //UI 업데이트
                if (!isClosed)
                {
                    //보상 카드
                    currRewardIcon.UpdateUI(currMissionInfo, true);

                    //타이틀, 설명
                    currMissionTitle.text = currMissionInfo.Title;
                    currMissionExplain.text = currMissionInfo.Explain;

                    //보상 이름
                    currRewardName.text = MainSystem.mission.GetRewardText(currMissionInfo.REWARD_TYPE, currMissionInfo.REWARD_ID, currMissionInfo.REWARD_VALUE, false);

                    //진행 상태
                    guideQuestProgress.text = String.Format("{0} / {1}", cur, total);

                    //버튼
                    ReceiveBtnToggle.Set(isMissionComplete, true);
                    // Receive is shown only when the step is complete; quick link and guide are
                    // shown only while it is not, so the two sets never show together.
                    QuickBtnToggle.Set(!isMissionComplete, true);
                    GuideBtnToggle.Set(!isMissionComplete, true);
                }
                else
                {
                    // When finished, all three buttons are hidden and the labels keep their
                    // previous text.
                    ReceiveBtnToggle.Set(false, true);
                    QuickBtnToggle.Set(false, true);
                    GuideBtnToggle.Set(false, true);
                }

            }

        }

        /// <summary>
        /// Set as afterAction on the reward-opening popups, so those rewards refresh through this
        /// method instead of the toast queue; if the refresh finds the guide finished, Lobby is
        /// told and the popup closes.
        /// </summary>
        void OpenPopupActionProc()
        {
            // 갱신
            UpdateUI();

            //완료면 닫기
            if (isClosed)
            {
                Lobby _lobby = MainSystem.ui.Get<Lobby>();
                if (_lobby != null) _lobby.ShowMenuGuideFinish();

                Close();
            }
        }

        public void OnClickReceive()
        {
            // Effect 재생 대기중에 다시 터치하여 보상을 중복으로 받으려는 것을 방지
            if (isLockReceiveBtn)
            {
                return;
            }

            MissionWrapper _mission = this.curGuideMission;

            int _type = 0;
            int _missionId = 0;
            int _rewardType = 0;
            int _rewardID = 0;
            int _rewardValue = 0;

            // Any state other than Receive claims the current step by MissionCode; state Receive
            // claims the group reward by its MISSION_List_ID with the group's reward fields.
            if (_mission.CurrentMissionState != MissionState.Receive)
            {
                _type = _mission.CurMissionInfo.MISSION_Type;
                _missionId = _mission.MissionCode;

                _rewardType = _mission.CurMissionInfo.REWARD_TYPE;
                _rewardID = _mission.CurMissionInfo.REWARD_ID;
                _rewardValue = _mission.CurMissionInfo.REWARD_VALUE;
            }
            else
            {
                _type = _mission.CurGroupMissionInfo.MISSION_Type;
                _missionId = _mission.CurGroupMissionInfo.MISSION_List_ID;

                _rewardType = _mission.CurGroupMissionInfo.REWARD_TYPE;
                _rewardID = _mission.CurGroupMissionInfo.REWARD_ID;
                _rewardValue = _mission.CurGroupMissionInfo.REWARD_VALUE;
            }

            // Card-pack rewards make no request here; the selection popup is handed
            // ShowReceiveMessage so the choice enters the toast queue.
            if (_rewardType == (int)ProductEnum.CARD_PACK)
            {
                ReceiveBtnToggle.Set(false, true);

                MissionSelectCardPack.Show(_mission, _rewardID, ShowReceiveMessage);
                return;
            }

            // The receive button is hidden first and shown again only if the request fails, so the
            // player can retry.
            MainSystem.mission.RequestMissionReward(_missionId, _type, 0, 0, (int)MainSystem.mission.CurrentWeek, (WWWResponse.MissionReward res) =>
            {
                ReceiveBtnToggle.Set(false, true);

                MainSystem.alarm.ClearMenuGuideNews();

                if (!WWWError.IsSuccess(res))
                {
                    ReceiveBtnToggle.Set(true, true);
                    return;
                }

                MainSystem.user.ApplyResource(res);
                // The ticket count is overwritten with the server's mission_point rather than
                // incremented.
                MainSystem.user.Ticket = res.mission_point;

                //보따리, 카드 팩, 챔프 뽑기 티켓 같은 경우
                if (_rewardType == (int)ProductEnum.BUNDLE || _rewardType == (int)ProductEnum.PACK_CARD)
                {
                    // BUNDLE and PACK_CARD open a reward popup with the reward ID and type, while
                    // BUNDLEPACK opens one with an empty name; neither adds a toast.
                    var pop = OpenPopup.Show(_rewardID, (IRewardCardPack)res, (ProductEnum)_rewardType);
                    pop.afterAction = OpenPopupActionProc;
                }
                else if (_rewardType == (int)ProductEnum.BUNDLEPACK)//랜덤팩
                {
                    var pop = OpenPopup.Show("", (IRewardCardPack)res);
                    pop.afterAction = OpenPopupActionProc;
                }
                else if (_rewardType == (int)ProductEnum.PERSONAL_CARD)
                {
                    // Wild cards let the player pick a card in WildCardPopup, and the picked card
                    // ID and count become the toast; other cards toast the reward ID and value
                    // directly.
                    CardProperty property = GameBridge.GetCardProperty(_rewardID);

                    //중첩 카드라면
                    if (property.IsWildCard)
                    {
                        MainSystem.user.AddCardList(res.RewardCardList);

                        var pop = MainSystem.ui.main.Popup.CreatePopup<WildCardPopup>();
                        pop.UpdateUI(property, false, (cardID, cardCount) =>
                        {
                            ShowReceiveMessage(cardID, _rewardType, cardCount);
                        });
                    }
                    else
                    {
                        MainSystem.user.AddCardList(res.RewardCardList);
                        ShowReceiveMessage(_rewardID, _rewardType, _rewardValue);
                    }
                }
                else if (_rewardType == (int)ProductEnum.EQUIPMENT)//장비
                {
                    // Each inventory type reads its own list from the response before toasting the
                    // configured reward.
                    InventorySystem.Equip.AddItemList(res.RewardRuneList);
                    ShowReceiveMessage(_rewardID, _rewardType, _rewardValue);
                }
                else if (_rewardType == (int)ProductEnum.RUNE_FIELD_COLLECTION)//소울 스톤
                {
                    InventorySystem.Common.AddList(res.RewardRuneMaterialList);
                    ShowReceiveMessage(_rewardID, _rewardType, _rewardValue);
                }
                else if (_rewardType == (int)ProductEnum.ETC_INVENTORY)//기타 재료(강화석, 다이아몬드2, 다이아몬드2 패키지(카드팩), 다이아몬드 패키지(카드팩))
                {
                    InventorySystem.Common.AddList(res.RewardCommonItemList);
                    ShowReceiveMessage(_rewardID, _rewardType, _rewardValue);
                }
                else
                {
                    // Every other reward type is treated as card rewards and toasted with the
                    // configured ID and value.
                    MainSystem.user.AddCardList(res.RewardCardList);

                    ShowReceiveMessage(_rewardID, _rewardType, _rewardValue);
                }
            });
        }

        /// <summary>
        /// Queues a toast, refreshes the labels (which may latch isClosed) and starts playback only
        /// when no chain is already running.
        /// </summary>
        public void ShowReceiveMessage(int RewardID, int RewardType, int RewardAmount)
        {
            // 보상획득 메시지 지연재생을 위해 데이터를 넣어 두자
            ToastMessage.Enqueue(new ReceiveMSG(RewardID, RewardType, RewardAmount));

            //메시지 갱신
            UpdateUI();

            //재생 중이 아니라면 재생
            if (!isShowMessage)
            {
                isShowMessage = true;
                CheckMessageQueue();
            }
        }

        /// <summary>
        /// Plays at most one queued toast per call and locks the receive button until that toast's
        /// effect finishes. With an empty queue it closes only if the guide is finished; otherwise
        /// it leaves the popup open.
        /// </summary>
        public void CheckMessageQueue()
        {
            if (ToastMessage.Count > 0)
            {
                ReceiveMSG msg = ToastMessage.Dequeue();
                if (msg != null)
                {
                    isLockReceiveBtn = true;

                    MissionToast toast = MainSystem.ui.main.Popup.toastMission;
                    // The toast's receive callback starts the effect from the toast's own reward
                    // root, so the flying icon starts where the toast drew it.
                    toast.ShowMessage(msg.RewardType, msg.RewardAmount, msg.RewardID, true, receiveCallback: () =>
                    {
                        ReceiveRewardEffect(msg.RewardType, toast.rewardRoot, msg.RewardAmount);
                    });
                }
            }
            else if (isClosed)
            {
                Lobby _lobby = MainSystem.ui.Get<Lobby>();
                if (_lobby != null) _lobby.ShowMenuGuideFinish();

                Close();
            }
            
        }

        /// <summary>
        /// Listed reward types fly a floating copy of the icon and then wait for CheckEffectEnd;
        /// any other type skips the effect and at once unlocks and moves to the next toast.
        /// </summary>
        public void ReceiveRewardEffect(int rewardType, GameObject rewardIcon, int amount)
        {
            if (rewardIcon == null)
            {
                return;
            }

            switch (rewardType)
            {
                case (int)ProductEnum.DIAMOND:
                case (int)ProductEnum.COIN:
                case (int)ProductEnum.ENERGY:
                case (int)ProductEnum.PERSONAL_CARD:
                case (int)ProductEnum.CHAMP_FISH_TICKET:
                case (int)ProductEnum.ETC_INVENTORY:
                case (int)ProductEnum.EQUIPMENT:
                case (int)ProductEnum.RUNE_FIELD_COLLECTION:
                case (int)ProductEnum.CARD_PACK:
                case (int)ProductEnum.PACK_CARD:
                    MainSystem.ui.main.Menu.ShowRewardEffect((ProductEnum)rewardType, Util.ToFloating(Util.ToCopy(rewardIcon)));
                    CheckEffectEnd();
                    break;

                default:
                    isLockReceiveBtn = false;
                    isShowMessage = false;
                    CheckMessageQueue();
                    break;
            }

        }

        /// <summary>
        /// Waits 0.55 s by default; a call made while a wait is pending restarts the wait instead
        /// of stacking a second one.
        /// </summary>
        public void CheckEffectEnd(float _delay = 0.55f)
        {
            if (reviceDelayed != null)
                StopCoroutine(reviceDelayed);

            reviceDelayed = StartCoroutine(ChechEffectEnd(_delay));
        }

        /// <summary>
        /// Both flags are cleared before the queue is checked again, so the next toast or the final
        /// close can proceed.
        /// </summary>
        IEnumerator ChechEffectEnd(float _delay)
        {
            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(_delay));

            isLockReceiveBtn = false;
            isShowMessage = false;
            CheckMessageQueue();

            Debug.LogWarning("MissionPopup >> ChechEffectEnd() - Camera Unlock", null, LogFilter.SYSTEM);

        }

        /// <summary>
        /// Does nothing without a current mission; otherwise it opens the guide popup with the
        /// step's MISSION_GUIDE_LINK when there is step info, and closes in both cases.
        /// </summary>
        public void OnClickMenuGuide()
        {
            if(curGuideMission != null)
            {
                MissionInfoData currMissionInfo = curGuideMission.CurMissionInfo;
                if (currMissionInfo != null)
                    MainSystem.ui.main.Popup.CreatePopup<MenuGuideUI.MenuGuidePopup>().UpdateGuideQuestUI(currMissionInfo.MISSION_GUIDE_LINK);
                Close();
            }
        }

        /// <summary>
        /// Looks up banner parameters by the step's MISSION_QUICK_LINK_SCENE and runs the
        /// navigation on MainSystem; a missing entry does nothing.
        /// </summary>
        public void OnClickQuickLink()
        {
            if (curGuideMission == null)
                return;

            MissionInfoData currMissionInfo = curGuideMission.CurMissionInfo;
            if(currMissionInfo != null)
            {
                BannerParametersData data = GameBridge.GetBannerParameterData(currMissionInfo.MISSION_QUICK_LINK_SCENE);
                if(data != null)
                {
                    MainSystem.RunSystemCoroutine(LinkedActionProc(data));
                }
            }
        }

        /// <summary>
        /// Links of type event_url or event_product_code skip navigation. Other links first load a
        /// different, non-empty scene, then open the named popup. The popup closes in every case.
        /// </summary>
        IEnumerator LinkedActionProc(BannerParametersData data)
        {
            // 링크 ID 가 상점이나, 장터를 가리키지 않는경우만 이동 ( 스킬재련 외 링크들이 존재하지 않음 )
            if (data.LINK_ID != (int)WWWRequestedMessageType.event_url &&
                data.LINK_ID != (int)WWWRequestedMessageType.event_product_code)
            {
                //씬이 다르다면 우선 이동
                if (data.SCENE != string.Empty && !MainSystem.GetCurScene().Equals(data.SCENE))
                {
                    yield return MainSystem.RunSystemCoroutine(LoadNextSceneAync(data.SCENE, data.SCENE_TAB));
                }

                //팝업 작업
                if (data.POPUP != string.Empty)
                {
                    yield return MainSystem.RunSystemCoroutine(OpenPopupAync(data.POPUP, data.POPUP_TAB));
                }

            }
           // 이동 처리가 완료되면 팝업을 닫아줌
            Close();
            yield return null;
        }

        /// <summary>
        /// Camera events stay locked for the whole step; the popup is hidden while OpenPopupAsync
        /// switches to the requested tab and is shown only afterwards.
        /// </summary>
        IEnumerator OpenPopupAync(string name, string tab)
        {
            using (var scope = DisableCameraEventScope.Lock())
            {
                var popup = MainSystem.ui.main.Popup.CreatePopup(name);
                popup.HidePopupRoot();

                //지정 탭 전환까지 대기
                yield return MainSystem.RunSystemCoroutine(popup.OpenPopupAsync(tab));

                popup.HidePopupRoot(false);
                yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// Fades out over 0.5 s with no hold, then loads the scene and tab; the camera lock is
        /// released when the using block ends after loading.
        /// </summary>
        IEnumerator LoadNextSceneAync(string scene, string tab)
        {
            using (var scope = DisableCameraEventScope.Lock())
            {
                // 화면 가리고
                yield return Loading.FadeInTransition(stayTime: 0.0f, fadeTime: 0.5f);

                // 원하는 장소로 이동
                yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(scene, tab));
            }
        }

        /// <summary>
        /// Labels are filled before the base open runs, so the popup never appears with stale text.
        /// </summary>
        public override IEnumerator OpenPopupAsync(string parameter)
        {
            UpdateUI();

            return base.OpenPopupAsync(parameter);
        }

        /// <summary>
        /// Clears any toast still showing and rechecks the guide alarm on every close; when the
        /// guide is finished, Lobby is told to show the finish.
        /// </summary>
        public override bool Close()
        {
            MainSystem.ui.main.Popup.toastMission.ClearMessage();
            MainSystem.alarm.CheckMenuGuideNews();
            if (isClosed)
            {
                //Main이 Active인 경우에만 다음 단계 가이드 퀘스트를 실행
                Lobby _lobby = MainSystem.ui.Get<Lobby>();
                if (_lobby != null) _lobby.ShowMenuGuideFinish();
            }

            return base.Close();
        }
    }
}
