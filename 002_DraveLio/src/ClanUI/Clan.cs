/*
 * Drives the clan screen: it picks which clan page to show, keeps the tab toggles in sync with it,
 * and fetches page data through WWWHelper callbacks. Every Get*Proc method sets CurrentPage first
 * and then calls the matching Open* method, which hides all pages, redraws the tabs from
 * CurrentPage and shows the chosen page. Pages that need fresh clan details go through
 * RequestClanInfoDetail, which also restarts the donation-point countdown shown in remainTiem.
 * Battle entry runs through StartBattle into NextLoadLevel for players or NextLoadLevelObserver
 * for spectators; each connects a TCP client, then polls its state every frame until it logs in or
 * fails.
 */
using DG.Tweening;
using TordeVia;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClanUI.RankingUI;
using UnityEngine;
using UnityEngine.UI;

namespace ClanUI
{
    public class Clan : SceneUIRoot
    {
        public ClanListPage clanList;
        public ClanInfoPage clanInfo;
        public ClanChatPage clanChat;
        public ClanDonationPage clanDonation;
        public RankingPage clanRanking;
        public ClanMissionPage clanMission;
        /// <summary>
        /// Page the UI is on now. UpdateTabUI reads it, so it must be set before any Open* call.
        /// OnBackButton, OnApplicationPause and TimerCoroutine also branch on it.
        /// </summary>
        public ClanUIPage CurrentPage { get; private set; }

        /// <summary>
        /// Tab groups toggled by UpdateTabUI: the independent group is shown only on the clan list,
        /// the dependent group on info, chat, donation and mission, and the ranking group on every
        /// page except ranking.
        /// </summary>
        public GameObject DependentTabGroup;
        public GameObject IndependentTabGroup;
        public GameObject RankingTabGroup;
        public GameObject infoButtonOnToggle;
        public GameObject chatButtonOnToggle;
        public GameObject donationButtonOnToggle;
        public GameObject missionButtonOnToggle;
        /// <summary>
        /// Only the two clan-list toggles are switched directly by the list request callbacks. They
        /// mark whether the join-request view or the normal clan list is shown.
        /// </summary>
        public GameObject joinClanListOnToggle;
        public GameObject clanListOnToggle;

        /// <summary>
        /// True while the join-request view is the chosen list. GetClanProc and CancelClanJoin use
        /// it to decide which list to reload.
        /// </summary>
        private bool isReqestClanList;

        /// <summary>
        /// Server address saved by StartBattle. The NextLoadLevel coroutines read it when they call
        /// Connect.
        /// </summary>
        private string ip;
        private int port;

        /// <summary>
        /// Guards StartBattle so only one level load starts at a time. NextLoadLevel sets it and
        /// clears it again only when no scene change was started. OnApplicationPause skips its
        /// refresh while it is set.
        /// </summary>
        public bool isLoadNextLevel;

        [SerializeField]
        private UILabel remainTiem;
        /// <summary>
        /// Handle of the running TimerCoroutine. It is kept so that each restart in
        /// RequestClanInfoDetail stops the previous countdown first.
        /// </summary>
        private Coroutine timerEnumerator;
        private long donationPointExpireTime;
        /// <summary>
        /// Reset to false before each countdown starts and set to true once it ends. The countdown
        /// loop can exit only while this is false.
        /// </summary>
        private bool showWarning;

        protected override void Awake()
        {
            // The JoinInduction key moves from 1 to 2 on the first visit, so the menu's guide hand
            // for the clan entry is hidden only once.
            if (DraveLioDK.GetInt("Clan.JoinInduction", 0) == 1)
            {
                DraveLioDK.SetInt("Clan.JoinInduction", 2);
                MainSystem.ui.main.Menu.ShowGuideHand(false, GlobalMenuEnum.Clan);
            }
            base.Awake();
            // The screen starts on the list page with every page hidden; Start then loads
            // whichever page applies.
            CurrentPage = ClanUIPage.ClanList;
            HideAllPage();
        }

        /// <summary>
        /// Updates the label every 0.1 seconds until the timer completes. It then flags user data
        /// as stale and, if the info page is showing, reloads it. That reload goes through
        /// RequestClanInfoDetail, which fetches new data and starts a fresh countdown.
        /// </summary>
        private IEnumerator TimerCoroutine(LeftTimer _timer)
        {
            while (true)
            {
                remainTiem.text = _timer.LeftTimeText;
                if(_timer.IsComplete && !showWarning) break;
                yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.1f));
            }

            // Marks the countdown as done. A timer that is already complete then keeps refreshing
            // the label instead of triggering another reload at once.
            showWarning = true;
            MainSystem.user.NeedToUpdateData = true;
            if(CurrentPage == ClanUIPage.ClanInfo) GetClanInfoProc();
        }

        protected override IEnumerator Start()
        {
            // A ClanId of 0 means the user has no clan, so only the clan list can be shown.
            // Members reopen the page stored in user.ClanPage and connect the clan client if it is
            // not already logged in.
            if (MainSystem.user.ClanId == 0L)
                GetClanListProc();
            else
            {
                GetClanProc(MainSystem.user.ClanPage);

                if (MainSystem.clanClient.state != TCPClientConnectState.Login)
                    MainSystem.clanClient.TryConnect();
            }

            yield return base.StartCoroutine(base.Start());

            // Sending the card donor list is left to a separate coroutine, which waits until
            // season changes and popups are out of the way.
            SWCoroutineManager.StartSWCoroutine(gameObject, SendCardDonorListAsync());
           
            // Passes nulls to the reward message setup once the base Start has finished.
            MainSystem.ui.main.Popup.InitReceiveRewardMessage(null, null);
        }
    
        public override IEnumerator LoadingProcess(string parameter)
        {
            // The parameter must be a ClanUIPage name. Enum.Parse throws for any other text, and
            // ClanList has no case here, so it loads nothing. The base LoadingProcess runs only
            // when a parameter is given.
            MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.Clan);

            if (parameter != string.Empty)
            {
                ClanUIPage type = (ClanUIPage)System.Enum.Parse(typeof(ClanUIPage), parameter);

                switch (type)
                {
                    case ClanUIPage.ClanInfo:
                        GetClanInfoProc();
                        break;
                    case ClanUIPage.ClanChat:
                        GetClanChatProc();
                        break;
                    case ClanUIPage.ClanDonation:
                        GetClanDonationProc();
                        break;
                    
                    case ClanUIPage.ClanMission:
                        GetClanMissionProc();
                        break;
                    case ClanUIPage.ClanRanking:
                        GetClanRankingProc();
                        break;
                }

                yield return base.LoadingProcess(parameter);
            }
        }

        /// <summary>
        /// Waits while the current guild mission is changing season, then until no popup is open,
        /// and checks for open popups again before sending. This keeps the donor list request from
        /// landing while popups are on screen.
        /// </summary>
        private IEnumerator SendCardDonorListAsync()
        {
            var mission = MainSystem.mission.CurrentGuildMission;
            if (mission != null)
            {
                while (mission.IsSeasonChange)
                {
                    yield return null;
                }
            }
                
            while (!MainSystem.ui.main.Popup.IsEmpty) yield return null;
            
            SWCoroutineManager.WaitSWCoroutine(gameObject, 5.0f);

            while (!MainSystem.ui.main.Popup.IsEmpty) yield return null;

            MainSystem.clanClient.SendCardDonorList();
        }

        /// <summary>
        /// Going back from the clan screen always moves the menu to the lobby, then yields a single
        /// frame.
        /// </summary>
        public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
        {
            MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
            yield return null;
        }

        //클랜배틀 매칭 시작
        public void ResponseChgeckBattleStatus(eBattleStatus RoomStatus)
        {
            // Only the CreateRoom status starts a battle. The address comes from the waiting
            // battle info kept in clanData, not from the caller.
            if (RoomStatus == eBattleStatus.CreateRoom)
            {
                StartBattle(MainSystem.user.clanData.waitBattleInfo.ip, MainSystem.user.clanData.waitBattleInfo.port);
            }
        }

        public void StartBattleProc(string ip, int port, eMatchMode mode, long battleKey, string hash, string timeStamp)
        {
            StartCoroutine(WaitStartBattle(ip, port, mode, battleKey, hash, timeStamp));
        }

        /// <summary>
        /// Waits at least 0.5 seconds, and keeps waiting while the clan client is still requesting
        /// the battle list. The battle starts only if the user is still in a friendship battle and
        /// the clan client is connecting, so a cancel during the wait drops the start.
        /// </summary>
        public IEnumerator WaitStartBattle(string ip, int port, eMatchMode mode, long battleKey, string hash, string timeStamp)
        {
            do
            {
                yield return SWCoroutineManager.WaitSWCoroutine(this, 0.5f);
            } while (MainSystem.clanClient.IsRequestingBattleList());

            if (MainSystem.user.EnterFriendshipBattle && MainSystem.clanClient.IsConnecting)
            {
                MainSystem.ui.main.Popup.ClearPopup();
                // The match mode is cast straight to BattleEnum, and the battle key, hash and
                // timestamp are stored in clanData before the level load begins.
                MainSystem.level.SetMode((BattleEnum)mode);
                MainSystem.user.clanData.battleTimestamp = timeStamp;
                MainSystem.user.clanData.battleHash = hash;
                MainSystem.user.clanData.battleKey = battleKey;
                StartBattle(ip, port);
            }
        }

        /// <summary>
        /// Fills observerInfo with the room credentials and finds the game settings to watch. It
        /// looks first among general battle members and then among clan battles by battleKey; if
        /// neither matches, targetGameInfo keeps its earlier value. It then starts the observer
        /// level load.
        /// </summary>
        public void StartObserverProc(string ip, int port, eMatchMode mode, long battleKey, string hash, string timeStamp, uint target_room_number)
        {
            MainSystem.ui.main.Popup.ClearPopup();
            MainSystem.level.SetMode(BattleEnum.Observer);
            MainSystem.observerInfo.battleKey = battleKey;
            MainSystem.observerInfo.hash = hash;
            MainSystem.observerInfo.timeStamp = timeStamp;
            MainSystem.observerInfo.roomNumber = target_room_number;
            GeneralBattleMember member = MainSystem.user.GetGeneralBattleMember(battleKey);
            if (member != null)
            {
                MainSystem.observerInfo.targetGameInfo = member.gameSettingInfo;
            }
            else
            {
                ClanBattleInfo info = MainSystem.user.GetClanBattleInfo(battleKey);
                if (info != null)
                {
                    MainSystem.observerInfo.targetGameInfo = info.gameSettingInfo;
                }
            }
            
            Observer.SetMatchingInfo(MainSystem.observerInfo.targetGameInfo);
            StartBattle(ip, port);
        }

        /// <summary>
        /// Repeated calls are ignored while a level load is running. The address is stored in
        /// fields because the load coroutines read ip and port later, not as arguments.
        /// </summary>
        public void StartBattle(string _ip, int _port)
        {
            if (!isLoadNextLevel)
            {
                ip = _ip;
                port = _port;

                // Arcade battles started from here record that they came through a clan match.
                if (GameLevel.IsArcadeMode(MainSystem.level.mode))
                {
                    var user = MainSystem.user;
                    user.arcade.withClanMatch = true;
                }

                // MainSystem.IsObserver chooses the coroutine. StartObserverProc sets Observer
                // mode just before calling this.
                if (MainSystem.IsObserver)
                    MainSystem.RunSystemCoroutine(NextLoadLevelObserver());
                else
                    MainSystem.RunSystemCoroutine(NextLoadLevel());
            }
        }

        /// <summary>
        /// Connects the match client and switches to the Match scene once the connection succeeds.
        /// Camera events stay locked for the whole attempt and the back button is disabled.
        /// </summary>
        public override IEnumerator NextLoadLevel()
        {
            BackButtonScope.Use = false;
            
            isLoadNextLevel = true;
            using (var _disableCameraEventScope = DisableCameraEventScope.Lock())
            {
                var client = MainSystem.matchClient;
                SWCoroutine _loadlevel_coroutine = null;

                client.Init();
                // onConnect is the only place the scene change starts. The coroutine handle is
                // captured so the polling code below can wait on it. On failure the client is
                // dropped, the camera lock is released early and a match-failed popup is shown.
                client.onConnect += delegate (ITCPClient _client)
                {
                    if (client.state == TCPClientConnectState.Connected)
                    {
                        MainSystem.ui.main.UnloadMenu();
                        MainSystem.ui.main.Model.Hide();
                        _loadlevel_coroutine = MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));
                    }
                    else
                    {
                        client.Disconnect();
                        DisableCameraEventScope.Release();
                        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MATCH_MSG_FAIL");
                    }
                };

                // A ClanMatchingCancel close sends the player to the lobby with a cancel popup,
                // releasing the camera lock only if this client sent the cancel itself. Any other
                // close goes to LeftServer. The client is disconnected in every case.
                client.onLeaveServer += delegate (ITCPClient _client, Nettention.Proud.ErrorInfo error)
                {
                    if (client.state == TCPClientConnectState.LeftServer)
                    {
                        if (client.CloseReason == eErrorCode.ErrorCode_GameRoom_ClanMatchingCancel)
                        {
                            if (client.isSendCancelMatch)
                            {
                                DisableCameraEventScope.Release();
                            }
                            MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby));
                            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("CLAN_MSG_FAIL_BATTLE_CANCEL_TEAM"));

                        }
                        else
                            LeftServer(client);
                    }

                    client.Disconnect();
                };

                client.Connect(ip, port);

                // Polls once per frame. It stops when the client becomes invalid or reaches Login
                // or any failure state; Connected alone does not stop it, because onConnect
                // handles that step.
                bool isContinue = true;
                while (isContinue)
                {
                    yield return null;
                    if (client.IsValid == false)
                        isContinue = false;
                    else
                    {
                        switch (client.state)
                        {
                            case TCPClientConnectState.LeftServer:
                            case TCPClientConnectState.DontConnect:
                            case TCPClientConnectState.DontLogin:
                            case TCPClientConnectState.NoServerList:
                            case TCPClientConnectState.FailGetServerList:
                            case TCPClientConnectState.Login:
                                isContinue = false;
                                break;
                        }
                    }
                }

                // One more frame lets a scene change started by onConnect be recorded. If none was
                // started, isLoadNextLevel is cleared so StartBattle can be tried again.
                yield return null;
                if (_loadlevel_coroutine != null)
                    yield return _loadlevel_coroutine;
                else
                    isLoadNextLevel = false;
            }
        }

        /// <summary>
        /// Connects the observer client and logs in as a spectator, making up to three attempts 0.5
        /// seconds apart. retryCount counts down 2, 1, 0 across the attempts, so the handlers treat
        /// 0 as the last attempt. Handlers that set it to 0 end the loop after the current attempt.
        /// </summary>
        private IEnumerator NextLoadLevelObserver()
        {
            var client = MainSystem.pvpClient;
            int retryCount = 3;
            SWCoroutine _loadlevel_coroutine = null;

            BackButtonScope.Use = false;

            using (var _disableCameraEventScope = DisableCameraEventScope.Lock())
            {
                while (--retryCount >= 0)
                {
                    client.Init();
                    // On connect the spectator login is sent. A failed connect reports an error
                    // and disconnects only on the final attempt, so earlier failures fall through
                    // to a retry.
                    client.onConnect += delegate (ITCPClient _client)
                    {
                        if (client.state == TCPClientConnectState.Connected)
                        {
                            client.SendLoginByObserver();
                        }
                        else
                        {
                            if (retryCount == 0)
                            {
                                MainSystem.observerInfo.Clear();
                                MainSystem.ui.main.Popup.CreateToast("BATTLEWATCH_CANNOT_2");
                                client.Disconnect();
                            }
                        }
                    };

                    client.onLeaveServer += delegate (ITCPClient _client, Nettention.Proud.ErrorInfo error)
                    {
                        if (client.state == TCPClientConnectState.LeftServer)
                        {
                            NMLogSender.ObserverJoinStatus("Error_LeaveServer", client.state.ToString());
                            // A TCP connect failure stops retrying and maps the close reason to a
                            // toast for a destroyed room or a full room. If a Game UI exists it is
                            // sent on to its next level, with the toast shown after the lobby
                            // loads; otherwise observer state is cleared here.
                            if (error.errorType == Nettention.Proud.ErrorType.ErrorType_TCPConnectFailure)
                            {
                                retryCount = 0;
                                string msg = string.Empty;
                                switch (client.CloseReason)
                                {
                                    case eErrorCode.ErrorCode_Watch_RoomDestroy:
                                        msg = "BATTLEWATCH_CANNOT_4";
                                        break;
                                    case eErrorCode.ErrorCode_Watch_Full:
                                        msg = "BATTLEWATCH_CANNOT_3";
                                        break;
                                }
                                
                                Game game = MainSystem.ui.Get<Game>();
                                if (game != null)
                                {
                                    MainSystem.RunSystemCoroutine(game.NextLoadLevel());
                                    if (!string.IsNullOrEmpty(msg))
                                        MainSystem.RunSystemCoroutine(MainSystem.ui.main.Popup.SceneStartToast(msg, SceneEnum.Lobby));
                                }
                                else
                                {
                                    MainSystem.observerInfo.Clear();
                                    if (!string.IsNullOrEmpty(msg))
                                        MainSystem.ui.main.Popup.CreateToast(msg);
                                    client.Disconnect();
                                }
                            }
                            else
                            {
                                // Any other way of leaving the server also ends the retries and
                                // hands over to LeftServer.
                                retryCount = 0;
                                LeftServer(client); ;
                            }
                        }
                    };

                    client.onLoginResult += delegate (ITCPClient _client, eErrorCode result) 
                    {
                        if (client.state == TCPClientConnectState.Login)
                        {
                            NMLogSender.ObserverJoinStatus("SendLogin", "res");
                        }
                        else
                        {
                            // If the room no longer exists or the game has ended, the spectator is
                            // told the battle cannot be watched and the clan history is requested
                            // again. Any other login failure shows a toast only on the last
                            // attempt. Observer info is cleared and the client disconnected in
                            // both cases.
                            if (result == eErrorCode.ErrorCode_GameRoom_NotExistRoom || result == eErrorCode.ErrorCode_GameRoom_GameEnded)
                            {
                                MainSystem.ui.main.Popup.CreateToast("BATTLEWATCH_CANNOT_1");
                                MainSystem.clanClient.InvokeRequestHistory();
                                MainSystem.clanClient.SendRequestHistory(eClanHistoryType.All);
                            }
                            else
                            {
                                if (retryCount == 0)
                                {
                                    MainSystem.ui.main.Popup.CreateToast("BATTLEWATCH_CANNOT_2");
                                }
                            }
                            MainSystem.observerInfo.Clear();
                            client.Disconnect();
                        }
                    };

                    client.onLoadLevel += delegate (ITCPClient _client, int level, int stageId)
                    {
                        // A stageId of 0 means there is nothing to load and is treated as failure,
                        // which also stops retries. Otherwise the level, stage and Observer mode
                        // are set before the Match scene is loaded.
                        if (stageId != 0)
                        {
                            NMLogSender.ObserverJoinStatus("LoadLevel", "res");
                            MainSystem.level.SetId(level);
                            MainSystem.level.SetStageId(stageId);
                            MainSystem.level.SetMode(BattleEnum.Observer);

                            // In no-leader modes each player's hero ID is set again from its own
                            // unitId before the match scene loads.
                            if (MainSystem.level.mode.IsNoLeader())
                            {
                                for (int i = 0; i < UnitManager.PlayerDatas.Count; ++i)
                                {
                                    UnitManager.PlayerDatas[i].SetHeroID(UnitManager.PlayerDatas[i].unitId, false);
                                }
                            }

                            MainSystem.ui.main.UnloadMenu();
                            MainSystem.ui.main.Model.Hide();
                            MatchUserData? member;
                            // The camera follows the team of the user the spectator joined
                            // through, when that user's match data is found.
                            if (MainSystem.GetMatchUserData(MainSystem.observerInfo.joinRoomTargetUsn, out member))
                            {
                                UnitManager.ChooseTeam(member.Value.team, TeamType.Unknown);
                            }
                            MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));
                        }
                        else
                        {
                            MainSystem.observerInfo.Clear();
                            MainSystem.ui.main.Popup.CreateToast("BATTLEWATCH_CANNOT_1");
                            client.Disconnect();
                            retryCount = 0;
                        }
                    };

                    client.Connect(ip, port);

                    // Set to 1 when login succeeds, which breaks out of the retry loop. Set to -1
                    // when the client is invalid, left the server, or failed to connect or log in,
                    // which leads to the 0.5-second wait and the next attempt.
                    int continueFlag = 0;
                    while (continueFlag == 0)
                    {
                        yield return null;
                        if (client.IsValid == false)
                            continueFlag = -1;
                        else
                        {
                            switch (client.state)
                            {
                                case TCPClientConnectState.Login:
                                    {
                                        continueFlag = 1;
                                    }
                                    break;
                                case TCPClientConnectState.LeftServer:
                                case TCPClientConnectState.DontConnect:
                                case TCPClientConnectState.DontLogin:
                                    {
                                        continueFlag = -1;
                                    }
                                    break;
                            }
                        }
                    }

                    yield return null;
                    if (_loadlevel_coroutine != null)
                        yield return _loadlevel_coroutine;

                    if (continueFlag == 1)
                        break;

                    yield return MainSystem.WaitSystemCoroutine(0.5f);
                }
            }
        }

        public void OnKickedClanProc()
        {            
            StartCoroutine(CheckOpenPopup());
        }

        /// <summary>
        /// Clears all local clan state after being kicked: the clan client, clan data, guild
        /// mission, clan news and chat. It then returns to the clan list and waits until the kick
        /// popup and any other popups are closed.
        /// </summary>
        private IEnumerator CheckOpenPopup()
        {
            MainSystem.clanClient.Disconnect();
            MainSystem.user.clanData.Clear();
            MainSystem.mission.CurrentGuildMission.Clear();
            MainSystem.mission.CurrentGuildMission.ClearLastWeek();
            MainSystem.alarm.ClearClanNews();
            clanChat.ResetUI();
            // On the ranking page the list is not loaded now. Only the stored return page is set
            // to ClanList, so leaving ranking does not bring back a page the user no longer has.
            if (CurrentPage == ClanUIPage.ClanRanking)
                MainSystem.user.ClanPage = ClanUIPage.ClanList;
            else
                GetClanListProc();

            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("CLAN_MSG_KICKED"));

            while (!MainSystem.ui.main.Popup.IsEmpty)
                yield return null;
        }

        private void UpdateTabUI()
        {
            IndependentTabGroup.SetActive(CurrentPage == ClanUIPage.ClanList );
            DependentTabGroup.SetActive(CurrentPage == ClanUIPage.ClanInfo || CurrentPage == ClanUIPage.ClanChat || CurrentPage == ClanUIPage.ClanDonation || CurrentPage == ClanUIPage.ClanMission);
            RankingTabGroup.SetActive((CurrentPage != ClanUIPage.ClanRanking));
            infoButtonOnToggle.SetActive(CurrentPage == ClanUIPage.ClanInfo);
            chatButtonOnToggle.SetActive(CurrentPage == ClanUIPage.ClanChat);
            donationButtonOnToggle.SetActive(CurrentPage == ClanUIPage.ClanDonation);
            missionButtonOnToggle.SetActive(CurrentPage == ClanUIPage.ClanMission);
        }

        /// <summary>
        /// Loads page 1 of the user's join-request view. Like the other web callbacks, it returns
        /// true without touching the UI if this component has been destroyed. On failure the result
        /// of the clan client's error popup is passed back to WWWHelper.
        /// </summary>
        public void GetReqestClanListProc()
        {
            CurrentPage = ClanUIPage.ClanList;
            WWWHelper.ClanJoinReqView(1, (WWWResponse.ClanJoinReqView res) =>
            {
                if (this == null) return true;

                if (WWWError.IsSuccess(res))
                {
                    clanListOnToggle.SetActive(false);
                    joinClanListOnToggle.SetActive(true);
                    OpenClanList(res);                   
                    return true;
                }
                else
                    return MainSystem.clanClient.ShowErrorPopup(res);
            }
            );
        }

        /// <summary>
        /// Loads the general clan list starting at page 0 and marks the normal list toggle as
        /// active instead of the join-request one.
        /// </summary>
        public void GetClanListProc()
        {
            CurrentPage = ClanUIPage.ClanList;
            WWWHelper.ClanList(0, (WWWResponse.ClanList res) =>
            {
                if (this == null) return true;

                if (WWWError.IsSuccess(res))
                {
                    clanListOnToggle.SetActive(true);
                    joinClanListOnToggle.SetActive(false);
                    OpenClanList(res);
                    return true;
                }
                else
                    return MainSystem.clanClient.ShowErrorPopup(res);
            }
            );
        }

        public void GetClanInfoProc()
        {
            CurrentPage = ClanUIPage.ClanInfo;
            OpenClanInfo();
        }

        public void GetClanChatProc()
        {         
            CurrentPage = ClanUIPage.ClanChat;
            OpenClanChat();
        }

        /// <summary>
        /// The optional flag scrolls the donation list to the user's own entry once the page is
        /// open.
        /// </summary>
        public void GetClanDonationProc(bool _GotoMyDonation = false)
        {
            CurrentPage = ClanUIPage.ClanDonation;
            OpenClanDonation();

            if(_GotoMyDonation)
                clanDonation.scrollView.GoToMyDonation();
        }

        public void GetClanMissionProc()
        {
            CurrentPage = ClanUIPage.ClanMission;
            OpenClanMission();
        }

        /// <summary>
        /// Saves the page shown before ranking into user.ClanPage, the value Start uses to pick the
        /// opening page. It then switches to ranking.
        /// </summary>
        public void GetClanRankingProc()
        {
            MainSystem.user.ClanPage = CurrentPage;
            CurrentPage = ClanUIPage.ClanRanking;
            OpenClanRanking();
        }

        /// <summary>
        /// Routes a stored page value to its loader. ClanList uses the join-request view or the
        /// normal list, depending on which was last chosen.
        /// </summary>
        public void GetClanProc(ClanUIPage _pageType)
        {
            switch (_pageType)
            {
                case ClanUIPage.ClanList:
                    if (isReqestClanList)
                        GetReqestClanListProc();
                    else
                        GetClanListProc();
                    break;
                case ClanUIPage.ClanInfo:
                    GetClanInfoProc();
                    break;
                case ClanUIPage.ClanChat:
                    GetClanChatProc();
                    break;
                case ClanUIPage.ClanDonation:
                    GetClanDonationProc();
                    break;
                case ClanUIPage.ClanMission:
                    GetClanMissionProc();
                    break;
                case ClanUIPage.ClanRanking:
                    GetClanRankingProc();
                    break;
            }
        }

        public void OpenClanList(WWWResponse.ClanList res)
        {
            HideAllPage();
            UpdateTabUI();
            clanList.gameObject.SetActive(true);
            // The normal list passes its response page number along; the join-request overload
            // below passes true instead.
            clanList.UpdateUI(res, res.page);
        }

        public void OpenClanList(WWWResponse.ClanJoinReqView res)
        {
            HideAllPage();
            UpdateTabUI();
            clanList.gameObject.SetActive(true);
            clanList.UpdateUI(res, true);
        }

        public void OpenClanInfo()
        {
            HideAllPage();
            UpdateTabUI();
            clanInfo.gameObject.SetActive(true);
            // Page content is filled only after the clan details are current. The applicant news
            // and the first-join mission check run before the info UI updates.
            RequestClanInfoDetail(() => {
                MainSystem.alarm.CheckClanApplicantNews();
                CheckFirstJoinMission();
                clanInfo.UpdateUI();
            });
        }

        public void OpenClanDonation()
        {
            HideAllPage();
            UpdateTabUI();
            // Donation opens from cached data without RequestClanInfoDetail, clearing the
            // donation-request news first.
            MainSystem.alarm.ClearClanDonationRequireNews();
            clanDonation.SetActive(true);
            CheckFirstJoinMission();
            clanDonation.UpdateUI();                        
        }

        public void OpenClanChat()
        {
            HideAllPage();
            UpdateTabUI();
            
            // Chat news is cleared right away. The chat UI itself waits for the clan details
            // request.
            MainSystem.alarm.ClearClanChatNews();
            clanChat.SetActive(true);
            RequestClanInfoDetail(() => {
                CheckFirstJoinMission();
                clanChat.UpdateUI();
            });
        }

        public void OpenClanMission()
        {
            HideAllPage();
            UpdateTabUI();
            clanMission.SetActive(true);
            RequestClanInfoDetail(() => {
                CheckFirstJoinMission();
                clanMission.UpdateUI();
                // Besides the normal update, the mission page sets up its contribute items once
                // details are loaded.
                clanMission.InitContributeItem();
            });
        }

        public void OpenClanRanking()
        {
            HideAllPage();
            UpdateTabUI();
            clanRanking.SetActive(true);
            clanRanking.UpdateUI();
        }

        public void SetConnectMember()
        {
            clanChat.SetConnectMember();
        }

        /// <summary>
        /// If data is not marked stale, it restarts the countdown from the cached expiry and runs
        /// the action at once. Otherwise it fetches the clan details and runs the action only after
        /// a successful response, so callers must not rely on it running synchronously.
        /// </summary>
        private void RequestClanInfoDetail(System.Action _action)
        {
            if (MainSystem.user.NeedToUpdateData == false)
            {
                if (timerEnumerator != null)
                    StopCoroutine(timerEnumerator);

                showWarning = false;
                timerEnumerator = StartCoroutine(TimerCoroutine(MainSystem.user.ClanInfo.donationPointExpireTime));
                
                if (_action != null)
                {
                    _action();
                }
                return;
            }
            WWWHelper.ClanInfoDetail(MainSystem.user.ClanId, (WWWResponse.ClanInfoDetail res) =>
            {
                if (this == null) return true;

                if (WWWError.IsSuccess(res))
                {
                    // The user may have left the clan while the request was pending; the response
                    // is then dropped and the action is not run.
                    if (MainSystem.user.ClanId == 0) return true;

                    // When the server reports a leader change, the new leader's grade is set to
                    // Leader and the previous leader's to Staff on the stored member entries.
                    // Either member may be missing, in which case that entry is skipped.
                    if (res.master_modify_result.master_modify_flag == 1)
                    {
                        ClanMemberInfo newMaster = MainSystem.user.GetClanMemberInfo(res.master_modify_result.next_master_usn);
                        ClanMemberInfo oldMaster = MainSystem.user.GetClanMemberInfo(res.master_modify_result.prev_master_usn);

                        if (newMaster != null)
                            newMaster.grade = MemberStatus.Leader;

                        if (oldMaster != null)
                            oldMaster.grade = MemberStatus.Staff;
                    }
                    MainSystem.user.SetClanData(res.clan_info.clan_no, res.clan_info, res.member_list, res.clan_mission_yearweek);
                    MainSystem.user.clanData.donationInfo.Set(res.donation_info);
                    MainSystem.user.ClanInfo.donationPointExpireTime = res.total_donation_expiretime;
                    MainSystem.alarm.CheckClanDonationCooltimeNews();

                    // The old countdown is stopped and showWarning reset, so the new expiry time
                    // drives a fresh countdown.
                    if (timerEnumerator != null)
                        StopCoroutine(timerEnumerator);

                    showWarning = false;
                    timerEnumerator = StartCoroutine(TimerCoroutine(MainSystem.user.ClanInfo.donationPointExpireTime));
                
                    if (_action != null)
                    {
                        _action();
                    }
                    return true;
                }
                else
                {
                    return MainSystem.clanClient.ShowErrorPopup(res);
                }
            }
            );
        }


        /// <summary>
        /// Switching between the two list buttons records the choice in isReqestClanList, so later
        /// reloads reopen the same list.
        /// </summary>
        public void OnClickClanList()
        {
            isReqestClanList = false;
            GetClanListProc();
        }

        public void OnClickReqestClanList()
        {
            isReqestClanList = true;
            GetReqestClanListProc();
        }

        public void OnClickClanInfo()
        {
            GetClanInfoProc();
        }

        public void OnClickClanChat()
        {
            GetClanChatProc();
        }

        public void OnClickClanDonation()
        {
            GetClanDonationProc();
        }

        public void OnClickClanMission()
        {
            GetClanMissionProc();
        }

        public void OnRankingClick()
        {
            GetClanRankingProc();
        }

        public void HideAllPage()
        {
            // List and info are toggled through their GameObjects; the other pages through their
            // own SetActive.
            clanList.gameObject.SetActive(false);
            clanInfo.gameObject.SetActive(false);
            clanChat.SetActive(false);
            clanDonation.SetActive(false);
            clanRanking.SetActive(false);
            clanMission.SetActive(false);
        }

        /// <summary>
        /// Starts the battle countdown and refreshes chat so the countdown state shows there.
        /// </summary>
        public void OnStartBattleCountDown(float sec)
        {
            SWCoroutineManager.StartSWCoroutine(this, StartCountDown(sec));
            
            clanChat.UpdateChat();
        }

        /// <summary>
        /// Subtracts one for each second waited until sec drops to 0 or below. For example, 2.5
        /// becomes 1.5, 0.5 and then -0.5, taking three one-second waits.
        /// </summary>
        private IEnumerator StartCountDown(float sec)
        {
            while (sec > 0f)
            {
                yield return SWCoroutineManager.WaitSWCoroutine(this, 1.0f);

                sec -= 1;
            }
        }

        void OnApplicationPause(bool pause)
        {

            // On resume, nothing happens without a clan or during a level load. The battle wait
            // start time is reset to 0, or taken from the countdown if a friendship battle is
            // pending. History is requested again, and when connected only the chat or info page
            // is reloaded with fresh data.
            if(pause == false)
            {
                if (!MainSystem.clanClient.HasClan || isLoadNextLevel) return;

                MainSystem.user.clanData.waitBattleStartTime = 0;
                if (MainSystem.user.EnterFriendshipBattle)
                {
                    MainSystem.user.clanData.waitBattleStartTime = MainSystem.user.clanData.waitBattleInfo.startCountDownTime;
                }

                MainSystem.clanClient.SendRequestHistory(eClanHistoryType.All);

                if (MainSystem.clanClient.IsConnecting)
                {
                    MainSystem.user.NeedToUpdateData = true;

                    if (CurrentPage == ClanUIPage.ClanChat)
                        GetClanChatProc();
                    else if (CurrentPage == ClanUIPage.ClanInfo)
                        GetClanInfoProc();
                }
            }
            else
            {
                // On pause, a member's clan history request is invoked through the clan client.
                if(MainSystem.clanClient.HasClan)
                    MainSystem.clanClient.InvokeRequestHistory();
            }
        }

        /// <summary>
        /// Shows the clan first-join reward popup at most once per Clan instance. This happens only
        /// when the join mission's current entry exists, is not the group entry, and is in the
        /// Complete state.
        /// </summary>
        public void CheckFirstJoinMission()
        {
            if (isShowJoinRewardPopup == true) return;

            Mission.MissionWrapper ClanJoinMission = MainSystem.mission.CurrentGuildJoinMission;
            if (ClanJoinMission != null)
            {
                MissionInfoData curMissionInfo = ClanJoinMission.CurMissionInfo;
                if (curMissionInfo != null && curMissionInfo != ClanJoinMission.CurGroupMissionInfo)
                {
                    if (ClanJoinMission.CurrentMissionState == Mission.MissionState.Complete)
                    {
                        isShowJoinRewardPopup = true;

                        var popup = MainSystem.ui.main.Popup.CreatePopup<Mission.ClanFirstJoinRewardPopup>();
                        popup.UpdateUI();
                    }
                }
            }
        }

        bool isShowJoinRewardPopup = false;

        protected override bool OnBackButton()
        {
            // A pending friendship battle or battle list request is cancelled before going back to
            // the lobby. On ranking the back press just closes ranking. Returning false leaves the
            // press unhandled here.
            if (MainSystem.user.EnterFriendshipBattle || MainSystem.clanClient.IsRequestingBattleList())
            {
                MainSystem.clanClient.CancelFriendshipBattle(() =>
                {
                    MainSystem.RunSystemCoroutine(PrevLoadLevel());
                });
                return true;
            }
            else if (CurrentPage == ClanUIPage.ClanRanking)
            {
                clanRanking.OnCloseClick();
                return true;
            }
            return false;
        }        

        /// <summary>
        /// In the join-request view the whole list is reloaded. In the normal list only that clan's
        /// join button is locked or unlocked.
        /// </summary>
        public void CancelClanJoin(long clanCode, bool isReqest)
        {
            if (isReqestClanList)
                GetReqestClanListProc();
            else
                clanList.SetJoinButtonLock(clanCode, isReqest);
        }

        protected override void OnDestroy()
        {
            // A pending friendship battle is cancelled on destroy only when the GUILD content
            // state is false.
            if (MainSystem.user.EnterFriendshipBattle && !MainSystem.contents.GetContentsState(MANAGED_CONTENTS.GUILD))
            {
                MainSystem.clanClient.SendCancelBattle();
            }

            // The countdown handle is stopped through the current UI root as well, before this
            // component stops all of its own coroutines.
            if(timerEnumerator != null && MainSystem.ui.current != null)
            {
                MainSystem.ui.current.StopCoroutine(timerEnumerator);
            }

            StopAllCoroutines();
            base.OnDestroy();
        }

        protected override void Update()
        {
            base.Update();
        }

        public override void Fadein()
        {
            base.Fadein();
            // After the base fade-in, the model moves to the FADEOUT preset frame.
            MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
        }
    }
}
