/*
 * Drives the clan donation tab: it shows the donation history list, the request and send cooldown
 * timers, the stacked donation amount and the player's own card request progress, all read from
 * MainSystem.user.clanData. Donation taps pass through CacheDonation into a per-requester batch
 * list, which the ProcessCardDonation coroutine drains with one server request per requester. Each
 * batch is sent after a short window or once a grade limit is reached. Each response updates clan
 * data, plays a credit effect and calls UpdateDonationInfo, which redraws the page and restarts
 * the timer coroutines. ProcessDonationValidTime removes requests whose valid time has passed, and
 * if the page is disabled or destroyed mid-batch, pending entries are sent in one call before all
 * SW coroutines stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using DraveLio;
using TordeVia;
using UnityEngine;
using AccountUI;

namespace ClanUI
{
    public class ClanDonationPage : MonoBehaviour
    {
        // 채팅 리스트 뷰어
        public UIChatScrollView scrollView;
        [Header("네비게이션 버튼")]
        public NavBtn[] navBtn;
        public UITable[] tables;

        [Header("기부 요청 버튼")]
        public GameObject enableDonationBtn;
        [Header("기부 보상 크레딧")]
        public GameObject rewardCreditObj;
        [Header("카드 기부 묶음 시간")]
        public float cardDonationCacheCycle = 0.5f;

        [Header("기부 정보")]
        public UILabel donationAmount;
        public UILabel reqestRefreshTime;
        public UILabel sendRefreshTime;
        public GameObject reqestRefreshTimer;

        /// <summary>
        /// Unity coroutine for the 30-second PvP state poll; it is started only in Awake and only
        /// while failRetryConnectPvPServer is set.
        /// </summary>
        private Coroutine checkPlayableCoroutine = null;
        /// <summary>
        /// While this handle is non-null and not done, the donations list may hold unsent entries;
        /// OnDisable and OnDestroy use it to decide whether to flush them.
        /// </summary>
        private SWCoroutine processDonationRoutine = null;
        /// <summary>
        /// Each of these handles is stopped before its coroutine is started again, so at most one
        /// copy of each runs for this page.
        /// </summary>
        private SWCoroutine processDonationValidTime = null;
        private SWCoroutine donationBtnUpdateRoutine = null;
        private SWCoroutine donationSendRefreshTimer = null;

        
        /// <summary>
        /// 현재 들어가 있는 클랜를 체크 클랜이 달라지면 Clear 부르기
        /// </summary>
        private long currentClanID;

        //카드 기부 대기 리스트
        private List<DonationCache> donations = new List<DonationCache>();

        /// <summary>클릭한 버튼의 다음 인덱스 </summary>
        private int nextIndex = 0;
        /// <summary>클릭한 버튼의 이전 인덱스 </summary>
        private int prevIndex = 0;

        private void Awake()
        {
            // The poll starts only when the flag is already set as the page is created; a flag set
            // later does not start it here.
            if (MainSystem.gameStartInfo.failRetryConnectPvPServer == true)
            {
                if (checkPlayableCoroutine != null)
                {
                    StopCoroutine(checkPlayableCoroutine);
                    checkPlayableCoroutine = null;
                }

                checkPlayableCoroutine = StartCoroutine(checkPlayableBattle());
            }

            // The request-card icon is created once here, and UpdateDonationInfo and
            // OnClickReqestCardInfo both use it, so they must not run before Awake.
            requestCardIcon = ResourceManager.Instantiate<CardItem>(requestCardPrefab);
            requestCardIcon.transform.parent = requestCardParent;
            requestCardIcon.transform.localPosition = Vector3.zero;
            requestCardIcon.transform.localScale = Vector3.one;
        }

        private void Start()
        {
            // Gives the scroll view a callback so it can push navigation button state back to this
            // page through SetNavigationBTN.
            scrollView.SetNavigation = SetNavigationBTN;
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);

            // ResetUI runs only when the clan changed since the last activation; currentClanID
            // starts at 0, so the first activation while in a clan resets the list, while
            // reopening the same clan keeps it.
            if (isActive == true && currentClanID != MainSystem.user.ClanId)
            {
                currentClanID = MainSystem.user.ClanId;
                ResetUI();
            }
        }

        /// <summary>
        /// 비활성화
        /// </summary>
        private void OnDisable()
        {
            // 코루틴(기부 보내기) 도중 UI가 Inactive 상태로 들어갈때.
            if (null != processDonationRoutine &&
                false == processDonationRoutine.IsDone)
            {
                // The drain is stopped first so it cannot send the same entries again; then every
                // pending entry goes out in one call with a copy of the list, so clearing the list
                // afterwards does not empty what was passed.
                SWCoroutineManager.StopSWCoroutine(this, processDonationRoutine);

                // 기부 횟수만큼 기부하자.
                WWWHelper.ClanCardDonations(new List<DonationCache>(this.donations));
                this.donations.Clear();
            }

            // This also stops the cooldown, send-timer and valid-time routines; they restart the
            // next time UpdateDonationInfo or SettingDonationValidTime is called.
            SWCoroutineManager.StopAllSWCoroutines(this);
        }

        /// <summary>
        /// 네비게이션 버튼 설정
        /// </summary>
        /// <param name="paramList">네비게이션 버튼 설정</param>
        public void SetNavigationBTN(List<NavBtn.Param> paramList)
        {
            // A null list leaves the buttons and tables untouched.
            if (paramList != null)
            {
                for (int i = 0; i < navBtn.Length; ++i)
                {
                    navBtn[i].UpdateButton(paramList);
                }

                for (int i = 0; i < tables.Length; ++i)
                {
                    // Tables are repositioned only after every button has updated, so the layout
                    // reflects the buttons' new state.
                    tables[i].Reposition();
                }
            }
        }

        #region ---------- 리스트 갱신 ----------

        /// <summary>
        /// UI가 보이지 않아도 갱신되고 있기 때문에 꼭 초기화 해줘야 된다.
        /// </summary>
        public void ResetUI()
        {
            scrollView.HideAll();

            for (int i = 0; i < navBtn.Length; ++i)
            {
                navBtn[i].gameObject.SetActive(false);
            }
        }

        public void UpdateUI()
        {
            // Recording the clan here keeps a later SetActive for the same clan from resetting the
            // list that was just built.
            currentClanID = MainSystem.user.ClanId;

            scrollView.Init(MainSystem.user.clanData.donationHistory);
            UpdateDonationInfo();
        }

        // 채팅 정보로 UI 업데이트
        public void AddChat()
        {
            List<ClanChatInfo> data = MainSystem.user.clanData.donationHistory;
            // Only the last entry of donationHistory is appended, so the list must be non-empty
            // and the new message must already be at its end.
            scrollView.AddItem(data[data.Count - 1]);
            scrollView.UpdateItem();

            // 자동 출력시 UI 셋업시 표기
            UpdateDonationInfo();
        }

        // 채팅 정보 더이상 출력
        public void RemoveChat(ClanChatInfo first)
        {
            // A null entry changes nothing; the valid-time scan passes null when it found no
            // matching history message.
            if (first == null)
            {
                return;
            }

            scrollView.RemoveItem(first);
            scrollView.UpdateItem();

            // 자동 출력시 UI 셋업시 표기
            UpdateDonationInfo();
        }

        // 채팅 정보로 갱신
        public void UpdateChat()
        {
            scrollView.ForceUpdateCurrentPosition();

            // 자동 출력시 UI 셋업시 표기
            UpdateDonationInfo();
        }

        public void UpdateDonationInfo()
        {
            // A positive remaining time means the request cooldown is still running; for example,
            // require_init_time 1000 and server time 940 give 60, so isValid is true, the request
            // button hides and the timer label shows 60 as formatted by TimeUtil.
            bool isValid = (0 < MainSystem.user.clanData.donationInfo.require_init_time - TimerManager.currServerTime);

            NGUITools.SetActiveSelf(enableDonationBtn.gameObject, !isValid);

            // 요청 쿨타임 표시
            long time = MainSystem.user.clanData.donationInfo.require_init_time - TimerManager.currServerTime;
            if (time > 0)
            {
                reqestRefreshTimer.SetActive(true);
                reqestRefreshTime.text = TimeUtil.GetTimeText(time);
            }
            else
            {
                reqestRefreshTimer.SetActive(false);
            }

            // 기부 쿨타임 표시
            time = MainSystem.user.clanData.donationInfo.donation_init_time - TimerManager.currServerTime;
            // Unlike the request timer, this label is always shown, and DonationSendCardUpdate
            // rewrites it every 0.1 seconds.
            sendRefreshTime.text = TimeUtil.GetTimeText(time);

            // 보유한 기부량 표시
            donationAmount.text = string.Format( "{0}/{1}",
                MainSystem.user.clanData.donationInfo.donation_stack_value,
                MainSystem.user.clanData.donationInfo.donation_max_stack_value);

            // 버튼 활성화 / 비활성화
            // 기부량이 있으면서, 시간이 된 딜레이 시간이 지나면 활성화 됨.
            if (null != donationBtnUpdateRoutine)
            {
                // UpdateDonationInfo is called from chat updates, donation responses and the end
                // of the cooldown routine itself, so the old cooldown routine is stopped to keep
                // only one running.
                SWCoroutineManager.StopSWCoroutine(this, donationBtnUpdateRoutine);
            }

            if (true == isValid)
            {
                // The routine redraws the request timer until the LeftTimer built from
                // require_init_time completes, then calls back into this method, which finds the
                // cooldown over and shows the request button.
                donationBtnUpdateRoutine = SWCoroutineManager.StartSWCoroutine(this, DonationBtnUpdateRoutine((LeftTimer)MainSystem.user.clanData.donationInfo.require_init_time));
            }

            if (null != donationSendRefreshTimer)
            {
                SWCoroutineManager.StopSWCoroutine(this, donationSendRefreshTimer);
                donationSendRefreshTimer = null;
            }

            // Like the cooldown routine, the send timer is restarted on every call.
            donationSendRefreshTimer = SWCoroutineManager.StartSWCoroutine(this, DonationSendCardUpdate());
            
            ClanDonationInfo donationInfo = MainSystem.user.GetClanDonationInfo(MainSystem.user.Usn);

            // The player's own open request takes priority over the last finished one; with
            // neither, the request info is hidden and the empty icon is shown.
            if (null != donationInfo) 
            {
                // 요청한 카드가 있다.
                requestCardIcon.UpdateUI(donationInfo.cardId, 0, CardInfoEnum.NONE);
                receiveCardPercent.text = string.Format("{0} / {1}",  donationInfo.cnt, donationInfo.cntMax);
                // The 1.0f factor forces float division: cnt 3 of cntMax 10 fills 0.3 of the
                // gauge, where integer division would give 0.
                receiveCardGauge.fillAmount = 1.0f * donationInfo.cnt / donationInfo.cntMax;

                receiveCardTogel.SetActive(true);
                requestCardInfoToggle.SetActive(true);
                noneReqestCardIcon.SetActive(false);
            }
            else if (MainSystem.user.clanData.LastDonationID != 0) 
            {
                // 요청한 카드가 없지만, 지난 기부카드가 있다면..
                requestCardIcon.UpdateUI(MainSystem.user.clanData.LastDonationID, 0, CardInfoEnum.NONE);
                // A finished request is shown as full, with maximum over maximum and a gauge of 1.
                receiveCardPercent.text = string.Format("{0} / {1}", MainSystem.user.clanData.LastDonationMaximum, MainSystem.user.clanData.LastDonationMaximum);
                receiveCardGauge.fillAmount = 1.0f;

                receiveCardTogel.SetActive(true);
                requestCardInfoToggle.SetActive(true);
                noneReqestCardIcon.SetActive(false);
            }
            else 
            {
                receiveCardTogel.SetActive(false);
                requestCardInfoToggle.SetActive(false);
                noneReqestCardIcon.SetActive(true);
            }
        }

        private IEnumerator DonationSendCardUpdate()
        {
            // The loop runs until the routine is stopped by UpdateDonationInfo, OnDisable or
            // OnDestroy, and it redraws the send cooldown every 0.1 seconds.
            while (true)
            {
                long time = MainSystem.user.clanData.donationInfo.donation_init_time - TimerManager.currServerTime;
                sendRefreshTime.text = TimeUtil.GetTimeText(time);

                yield return MainSystem.WaitSystemCoroutine(0.1f);
            }
        }

        private IEnumerator DonationBtnUpdateRoutine(LeftTimer _timer)
        {
            // This is the same drawing as in UpdateDonationInfo, repeated every 0.1 seconds so the
            // label counts down until the timer completes.
            while (false == _timer.IsComplete)
            {
                // 요청 쿨타임 표시
                long time = MainSystem.user.clanData.donationInfo.require_init_time - TimerManager.currServerTime;
                if (time > 0)
                {
                    reqestRefreshTimer.SetActive(true);
                    reqestRefreshTime.text = TimeUtil.GetTimeText(time);
                }
                else
                {
                    reqestRefreshTimer.SetActive(false);
                }

                yield return MainSystem.WaitSystemCoroutine(0.1f);
            }

            UpdateDonationInfo();
        }
        #endregion

        #region ---------- 대결신청 ----------

        /// <summary>
        /// 5분 이상 게임 방 얻기에 실패한 경우 길드 버튼을 누를 때 서버에 상태를 확인한다.
        /// </summary>
        private IEnumerator checkPlayableBattle()
        {
            // The flag is checked again only after each 30-second wait and request, so a callback
            // that has cleared it ends the polling at the next check.
            while (MainSystem.gameStartInfo.failRetryConnectPvPServer == true)
            {
                yield return new WaitForSeconds(30f);
                WWWHelper.GetGameInfo(_response =>
                {
                    if (WWWError.IsSuccess(_response) == true)
                    {
                        if (string.IsNullOrEmpty(_response.gameinfo) == true)
                        {
                            // An empty gameinfo clears the flag, which also lets
                            // OnClickCreateFriendshipGame open the battle popup again.
                            MainSystem.gameStartInfo.failRetryConnectPvPServer = false;
                            UpdateUI();
                        }

                        return true;
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// 대결 신청을 시도함
        /// </summary>
        public void OnClickCreateFriendshipGame()
        {
            if (MainSystem.gameStartInfo.failRetryConnectPvPServer == true)
            {
                // While the reconnect flag is set, a toast is shown in place of the
                // battle-creation popup.
                MainSystem.ui.main.Popup.CreateToast("MATCH_MSG_CANCEL_4");
            }
            else
            {
                MainSystem.ui.main.Popup.CreatePopup<FriendshipBattle_CreatePopup>().UpdateUI();
            }
        }

        /// <summary>
        /// 대결 신청을 취소함
        /// </summary>
        public void OnClickCancelFriendshipGame()
        {
            // 취소 신청
            MainSystem.clanClient.SendCancelBattle();
        }

        /// <summary>
        /// 대결 신청을 수락함
        /// </summary>
        public void OnClickFrindshipBattle(ClanBattleInfo battleInfo)
        {
        }

        /// <summary>
        /// 대결 신청을 취소하고 함수 수행
        /// </summary>
        public static void CancelFriendshipBattle(Action func)
        {
            // The confirm popup appears only when no battle list request is in progress; otherwise
            // nothing happens and func is not called.
            if (false == MainSystem.clanClient.IsRequestingBattleList())
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "CLAN_MSG_CHAT_BATTLE_WAITGUIDE", true,
                () =>
                {
                    // 현재 대결을 취소
                    MainSystem.clanClient.SendCancelBattle();

                    // 기존의 UI를 출력하도록 함
                    if (null != func)
                        func();
                });
            }
        }
        #endregion

        #region ---------- 버튼 메서드 ----------

        /// <summary>
        /// 필터 메뉴, 콜백
        /// </summary>
        private void OnChatFilterSelected(DropdownOptionItem option)
        {
            // The option must be a ClanChatFilterItem, because its Value is cast straight to
            // ChatMessageFilter.
            var value = ((ClanChatFilterItem)option).Value;
            scrollView.SetFilterMode((ChatMessageFilter)value);
        }

        /// <summary>
        /// 검증 메서드; 문자가 입력될때마다 동기적으로 동작한다
        /// </summary>
        /// <param name="text">입력필드의 텍스트</param>
        /// <param name="charIndex">현재 문자 인덱스</param>
        /// <param name="addedChar">현재 입력되는 문자</param>
        /// <returns></returns>
        private char OnInputValidate(string text, int charIndex, char addedChar)
        {
            // 서로게이트 문자 입력방지
            if (char.GetUnicodeCategory(addedChar) == UnicodeCategory.Surrogate)
            {
                // Surrogate halves carry characters outside the Basic Multilingual Plane, such as
                // many emoji, and each one is answered with '\0' instead of being returned.
                return '\0';
            }

            // 검증을 통과한 문자를 리턴한다
            return addedChar;
        }
        #endregion


        #region 카드 기부 관련 메서드
        public void OnDestroy()
        {
            // 코루틴(기부 보내기) 도중 UI가 파괴될때.
            if (null != processDonationRoutine &&
                false == processDonationRoutine.IsDone)
            {
                // This is the same flush as in OnDisable, for a page destroyed with entries still
                // queued.
                SWCoroutineManager.StopSWCoroutine(this, processDonationRoutine);

                // 기부 횟수만큼 기부하자.
                WWWHelper.ClanCardDonations(new List<DonationCache>(this.donations));
                this.donations.Clear();
            }

            SWCoroutineManager.StopAllSWCoroutines(this);
        }

        /// <summary>
        /// 현재 기부할 목록에 들어있는지 조사.
        /// </summary>
        /// <param name="usn"></param>
        /// <returns></returns>
        public bool IsDonationCaching(long usn)
        {
            // CacheDonation keeps at most one entry per usn, so a match means that requester has
            // taps waiting to be sent.
            DonationCache cache = donations.Find((item) => { return item.usn == usn; });

            return (null != cache);
        }

        /// <summary>
        /// 기부할 카드를 DB가 아닌 로컬 리스트에 캐싱 해 둔다.
        /// (DB에 요청하는 횟수를 줄이기 위함)
        /// 1. 한카드를 일단 캐시에 넣는다.
        /// 2. 보낼 수 있는 숫자에 의거해 DB에 기부 카드들을 몰아서 보낸다.
        /// 3. 들어온 응답을 캐싱했던 각 인스턴스에게 전한다.
        ///    기부 결과 UI에 데기지, 획득한 CR 표시.
        /// </summary>
        /// <param name="_card"></param>
        public void CacheDonation(ClanDonationInfo donation, Transform _trans)
        {
            long usn = donation.usn;
            int cardId = donation.cardId;

            // Entries are keyed by the requester's usn, so repeated taps on one request merge into
            // one batch.
            DonationCache _donation = donations.Find((item) => { return item.usn == usn; });

            // 로컬 캐싱 리스트에 해당 usn이 없으면 추가...
            if (null == _donation)
            {
                _donation = new DonationCache(donation, _trans, cardDonationCacheCycle);
                this.donations.Add(_donation);
            }
            else
            {
                // 로컬 캐싱 리스트에 해당 usn이 이미 있으면..
                // 추가된 카드 갯수를 증가시킨다.
                _donation.cnt++;
                // A repeat tap adds one card and moves the effect origin to the latest tapped
                // transform, but it keeps info from the first tap and does not reset time, so the
                // batch window still counts from the first tap.
                _donation.transform = _trans;
            }

            // 등급별 최대 장수에 도달하면 바로 서버에 송신해라
            TierProperty tp = GameBridge.FindTier(MainSystem.user.CurrentHighTier);
            // A grade outside 1 to 3 leaves gradeCount at -1, which any cnt reaches, so such a
            // card is forced out on the next pass.
            int gradeCount = -1;
            CardProperty card = GameBridge.GetCardProperty(cardId);
            // The per-grade limit is read from the player's current highest tier.
            switch ((int)(TORRALOR.NmValue<int, long>)card.GRADE)
            {
                case 1:
                    gradeCount = (int)(TORRALOR.NmValue<int, long>)tp.DONATION_CARD_GRADE1_VALUE;
                    break;
                case 2:
                    gradeCount = (int)(TORRALOR.NmValue<int, long>)tp.DONATION_CARD_GRADE2_VALUE;
                    break;
                case 3:
                    gradeCount = (int)(TORRALOR.NmValue<int, long>)tp.DONATION_CARD_GRADE3_VALUE;
                    break;
            }

            // Example: with a grade 2 card and a tier value of 3, the third tap makes cnt 3 and
            // sets time to float.MinValue, so the entry sorts first and is sent on the drain's
            // next pass without waiting out its window.
            if (_donation.cnt >= gradeCount)
            {
                _donation.time = float.MinValue;
            }

            // 코루틴 정지 했는지 체크
            if (null == processDonationRoutine || processDonationRoutine.IsDone == true)
            {
                // 정지 했다면
                processDonationRoutine = SWCoroutineManager.StartSWCoroutine(this, ProcessCardDonation());
            }
        }

        /// <summary>
        /// 기부카드 처리하는 코루틴.
        /// </summary>
        /// <returns></returns>
        private IEnumerator ProcessCardDonation()
        {
            // The loop ends once every entry has been sent; entries added while it runs are picked
            // up in later passes.
            while (this.donations.Count > 0)
            {
                // While the clan client is not connecting, entries stay queued; a connection
                // attempt is made only when the player is in a clan, and the check repeats every
                // 0.1 seconds.
                if (false == MainSystem.clanClient.IsConnecting)
                {
                    if (0 != MainSystem.user.ClanId)
                    {
                        MainSystem.clanClient.TryConnect();
                    }

                    yield return SWCoroutineManager.WaitForSeconds(0.1f);
                    continue;
                }

                // 로컬 리스트에 들어간 순서대로 돌지 않고,
                // 보낼 순바나 돈 애들을 보내줌.
                if (donations.Count > 1)
                {
                    // 남은 대기 시간이 적은 순서대로 정렬하자.
                    donations.Sort((DonationCache r, DonationCache l) => { return r.time.CompareTo(l.time); });
                }

                // Every waiting entry ages by the frame time, not only the front one, so entries
                // behind it keep counting down.
                for (int i = 0; i < donations.Count; ++i)
                {
                    donations[i].time -= Time.deltaTime;
                }

                // Only the entry with the least remaining time is examined; the others wait until
                // it has gone, even if they are also due.
                DonationCache processedDonation = this.donations[0];

                // A due front entry is sent and then removed before its response arrives, with no
                // yield, so several due entries can go out in one frame; if the front entry is not
                // due, the loop waits a frame.
                if (processedDonation.time < 0.0f)
                {
                    // DB에 기부 카드를 보내고 응답을 기다린다.
                    WWWHelper.ClanCardDonation(processedDonation.usn,
                                               processedDonation.cardId,
                                               processedDonation.cnt,
                    _response =>
                    {
                        // This runs for success and failure alike, resetting the cache count on
                        // the request info that the entry refers to.
                        processedDonation.info.cacheCnt = 0;

                        if (WWWError.IsSuccess(_response))
                        {
                            // The negative count takes from the player's collection the number the
                            // server reports in card_cnt, not the local cnt.
                            MainSystem.user.AddCard(new CustomRewardCard(processedDonation.cardId, -_response.card_cnt));

                            // 카드 요청시에 DB에 넘기는 최대치보다 카드종류별 최대치가 더 커질수 있다.
                            // 이땐 클라이언트 쪽에서 DB에 넘기는 최대치 만큼만 마일리지를 차감해 주도록 한다.
                            // 그렇기 때문에 기부 응답받을 때 보유카드 갱신 대신 기부후 보유 마일리지를
                            // 받아와 변경해 주도록 함.
                            MainSystem.user.clanData.donationInfo.donation_stack_value = _response.balance_stack_value;
                            MainSystem.user.clanData.donationInfo.donation_max_stack_value = _response.day_limit;
                            MainSystem.user.clanData.donationInfo.donation_list = _response.donation_list;
                            MainSystem.user.ApplyResource(_response);
                            
                            // The list is refreshed only when the clan screen is current and is
                            // showing the donation page.
                            Clan _clanUI = MainSystem.ui.current as Clan;
                            if (null != _clanUI &&
                                ClanUIPage.ClanDonation == _clanUI.CurrentPage)
                            {
                                _clanUI.clanDonation.scrollView.ForceUpdateCurrentPosition();
                            }
                            
                            NMLogSender.CardDonation(MainSystem.user.ClanId,
                                                     processedDonation.usn,
                                                     _response.card_id,
                                                     _response.card_cnt,
                                                     _response.added_gold,
                                                     MainSystem.user.Gold,
                                                     _response.added_stack_value,
                                                     _response.balance_stack_value,
                                                     _response.ranking_type,
                                                     _response.ranking_score,
                                                     _response.ranking_score_prev);

                            // 크레딧 연출
                            StartCoroutine(CreateRewardCredit(processedDonation, _response.added_gold));

                            UpdateDonationInfo();
                        }
                        else
                        {
                            // A closed-content error shows its own popup and returns before the
                            // generic toast; pressing OK clears popups and moves to the lobby.
                            if (WWWError.IsError(_response, WWWError.ClosedContents))
                            {
                                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CONTENT_CLOSE_MSG_2", false,
                                    () =>
                                    {
                                        MainSystem.ui.main.Popup.ClearPopup();
                                        MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
                                    });

                                return true;
                            }

                            string reason = StringTable.Get("DONATION_MSG_FAIL2");
                            // The toast key comes from the absolute result code, so -12 looks up
                            // DONATION_MSG_FAIL_12, with the DONATION_MSG_FAIL2 text also passed
                            // to the lookup; the text found is then formatted with the code.
                            string key = string.Format("DONATION_MSG_FAIL_{0}", Mathf.Abs(_response.resultCode));
                            MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get( key, reason), _response.resultCode);

                            Clan _clanUI = MainSystem.ui.current as Clan;
                            if (null != _clanUI &&
                                ClanUIPage.ClanDonation == _clanUI.CurrentPage)
                            {
                                _clanUI.clanDonation.scrollView.ForceUpdateCurrentPosition();
                            }
                        }

                        return true;
                    });

                    // 다음 갱신때 다시 캐싱되면 불문하고 하나 보냈으니 삭제
                    this.donations.Remove(processedDonation);
                }
                else
                {
                    yield return null;
                }
            }

            // 남은 기부 카드가 없으니 이젠 쉬도록 할까?
            yield return null;
        }

        /// <summary>
        /// 크레딧 획득 연출
        /// </summary>
        private IEnumerator CreateRewardCredit(DonationCache _cache, long addCredit)
        {
            // One credit object is spawned per donated card, 0.05 seconds apart, around the last
            // tapped transform of the batch.
            for (int i = 0; i < _cache.cnt; ++i)
            {
                GameObject obj = ResourceManager.Instantiate(rewardCreditObj, _cache.transform);
                obj.transform.localScale = Vector3.one;

                // Each object gets a random point within 0.15 of the origin, lifted 0.1 on y, with
                // z set to 0.
                Vector3 position = UnityEngine.Random.insideUnitSphere * 0.15f;
                position.y += 0.1f;
                position.z = 0;

                obj.transform.position = _cache.transform.position + position;
                NGUITools.SetActive(obj, true);
                // Each effect shows an equal share found by long integer division, so 100 credits
                // over 3 cards shows 33 on each.
                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Gold, obj, addCredit / _cache.cnt, 0.0f, 1.0f);
                yield return SWCoroutineManager.WaitForSeconds(0.05f);
            }
        }
        #endregion
        

        #region 기부 유효시간 체크 관련 메서드

        /// <summary>
        /// 기부 유효시간 체크
        /// </summary>
        public void SettingDonationValidTime()
        {
            // Restarting the routine instead of starting a second copy keeps a single scan over
            // donationList.
            if (null != processDonationValidTime)
            {
                SWCoroutineManager.StopSWCoroutine(this, processDonationValidTime);
            }

            processDonationValidTime = SWCoroutineManager.StartSWCoroutine(this, ProcessDonationValidTime());
        }

        /// <summary>
        /// 기부 유효시간이 짧은순서대로 정렬
        /// </summary>
        /// <returns></returns>
        private IEnumerator ProcessDonationValidTime()
        {
            // The loop runs while any donation request remains; the removals below shrink the list
            // over time.
            while (0 < MainSystem.user.clanData.donationList.Count)
            {
                // 정렬
                long firstTime = long.MaxValue;
                ClanDonationInfo firstDonationInfo = null;
                for (int i = 0; i < MainSystem.user.clanData.donationList.Count; ++i)
                {
                    // The strict comparison keeps the earliest listed entry when several share the
                    // smallest validTime.
                    if (firstTime > MainSystem.user.clanData.donationList[i].validTime)
                    {
                        firstDonationInfo = MainSystem.user.clanData.donationList[i];
                        firstTime = firstDonationInfo.validTime;
                    }
                }

                // firstTime stays long.MaxValue only when every entry has that validTime.
                if (firstTime != long.MaxValue)
                {
                    // 대기
                    if (0 < (firstTime - TimerManager.currServerTime))
                    {
                        // The routine waits out the difference between validTime and server time;
                        // an entry that has already expired skips the wait.
                        yield return SWCoroutineManager.WaitForSeconds(firstTime - TimerManager.currServerTime);
                    }

                    // Removal happens only while the donation page is open. Otherwise the expired
                    // entry stays and is checked again on the next frame.
                    Clan _clanUI = MainSystem.ui.current as Clan;
                    if (null != _clanUI &&
                        ClanUIPage.ClanDonation == _clanUI.CurrentPage)
                    {
                        // The history message is matched by donation message type and usn; when
                        // none matches, Remove gets null and RemoveChat returns early.
                        ClanChatInfo _info = MainSystem.user.clanData.donationHistory.Find(item => item.messageType == MessageType.Chat_Donation && item.usn == firstDonationInfo.usn);

                        MainSystem.user.clanData.donationHistory.Remove(_info);
                        MainSystem.user.clanData.donationList.Remove(firstDonationInfo);
                        // 유효시간이 지난 기부정보 정보를 지워준다
                        MainSystem.user.clanData.donationInfo.donation_list.RemoveAll((item) => { return item.usn == firstDonationInfo.usn; });

                        // The call goes through the current Clan screen's page, which drops the
                        // list item and redraws the donation info.
                        _clanUI.clanDonation.RemoveChat(_info);
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }

            yield return null;
        }

        #endregion
        

        #region---------- 기부 팝업 -----
        public void OnClickReqestCardInfo()
        {
            // Shows the card that UpdateDonationInfo last set on the request icon.
            CardInfoPopup.Show(requestCardIcon.CardId, CardInfoEnum.SHOP_CARDINFO);
        }

        [SerializeField]
        private CardItem requestCardPrefab;
        [SerializeField]
        private Transform requestCardParent;
        [SerializeField]
        private GameObject requestCardInfoToggle;
        [SerializeField]
        private GameObject noneReqestCardIcon;

        [SerializeField]
        private GameObject receiveCardTogel;
        [SerializeField]
        private UISprite receiveCardGauge;
        [SerializeField]
        private UILabel receiveCardPercent;

        /// <summary>
        /// Created in Awake from requestCardPrefab under requestCardParent, at zero local position
        /// and unit scale.
        /// </summary>
        private CardItem requestCardIcon;

        /// <summary>
        /// 기부 정보 팝업.
        /// </summary>
        public void OnClickDonationInfo()
        {
            MainSystem.ui.main.Popup.CreatePopup<ClanDonationInfoPopup>().UpdateUI();
        }
        #endregion

        /// <summary>
        /// 기부 대기 관리 내부 클래스
        /// </summary>
        public class DonationCache
        {
            /// <summary>
            /// Request info captured from the first tap; usn and cardId are read through it, and
            /// its cacheCnt is reset when the server answers.
            /// </summary>
            public ClanDonationInfo info;
            /// <summary>
            /// Number of cards tapped for this request in the current batch; it starts at 1 and is
            /// sent as the donation count.
            /// </summary>
            public int cnt;
            /// <summary>
            /// Seconds left before sending; it starts at the cache cycle, drops by Time.deltaTime
            /// each pass, and float.MinValue forces the entry to the front.
            /// </summary>
            public float time;
            /// <summary>
            /// The last tapped transform, used as the origin of the credit effect.
            /// </summary>
            public Transform transform;

            public long usn
            {
                get { return info.usn; }
            }

            public int cardId
            {
                get { return info.cardId; }
            }

            public DonationCache(ClanDonationInfo _donation, Transform _trans, float cacheCycle)
            {
                info = _donation;
                transform = _trans;
                time = cacheCycle;
                cnt = 1;
            }
        }
    }
}
