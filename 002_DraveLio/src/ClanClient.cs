/*
 * Keeps the game's connection to the clan server, built on a Proud NetClient. Init creates the
 * client, proxy and stub and wires every server message to a handler here; Update drives
 * reconnection and pumps FrameMove each frame. A successful join runs a fixed handshake:
 * OnJoinServer sends SyncConnection, its reply triggers SendLogin, and OnLoginResult moves the
 * state to Login. The handlers mostly copy packets into MainSystem.user data and refresh the clan
 * UI if it is showing. A pending-flag scheme and an invoke state let one history request be
 * tracked across the three list replies that complete it.
 */
using System;
using System.Collections.Generic;
using Nettention.Proud;
using UnityEngine;

/// <summary>
/// Uses client, state, server_ip, server_port, protocol_version, CloseReason and IsConnecting from
/// the base TCPClient_ class. The Send methods return false rather than send whenever IsConnecting
/// is false.
/// </summary>
public class ClanClient : TCPClient_
{
    #region Private Members
	/// <summary>
	/// Outgoing call proxy for client-to-server messages; Init recreates it and Clear sets it to
	/// null along with the client.
	/// </summary>
	ClanServerC2S.Proxy cs_proxy = null;
	/// <summary>
	/// Incoming stub whose events Init binds to the On handlers below; it only works after
	/// AttachStub.
	/// </summary>
	ClanServerS2C.Stub cs_stub = null;
	#endregion // Private Members

	public override ServerType ServerType { get { return ServerType.ClanServer; } }
	public Nettention.Proud.NetClient Client { get { return client; } }

    /// <summary>
    /// Guards the history request: None means a new request may be set up, Invoked means it is set
    /// up but not yet sent, Running means it has been sent and replies are awaited.
    /// </summary>
    public enum InvokeEnum
    {
        None,
        Invoked,
        Running
    }

    /// <summary>
    /// Bit flags for the history replies still awaited.
    /// </summary>
    public enum PendingEnum
    {
        None = 0,
        Chat = 1 << 0,
        ClanBattle = 1 << 1,
        /// <summary>
        /// The value 3 equals Chat | ClanBattle, so it has no bit of its own.
        /// IsPendingTypeExists(ClanEtcBattle) is true only while both of those bits are set, and
        /// RemovePendingType(ClanEtcBattle) clears both.
        /// </summary>
        ClanEtcBattle = 3,
    }

    /// <summary>
    /// Starts at None; InvokeRequestHistory sets it, and each list-reply handler clears its own
    /// bits.
    /// </summary>
    PendingEnum pendingType = PendingEnum.None;
    /// <summary>
    /// When the list handlers empty pendingType, they return this to None, which lets
    /// InvokeRequestHistory set up a new request.
    /// </summary>
    InvokeEnum invokeType = InvokeEnum.None;
    /// <summary>
    /// Update sets this when it drops the client; CheckRefreshProc then asks the main menu to
    /// refresh once before any reconnect attempt.
    /// </summary>
    bool isRefreshInfoRequired = false;

    /// <summary>
    /// Number of seconds Update waits between reconnect attempts; ConnectProc loads it into
    /// retryLeftTime.
    /// </summary>
    const float retryPeriodTime = 60.0f;
    /// <summary>
    /// Seconds left before Update may call ConnectProc again, counted down by
    /// TimerManager.deltaTime. Zero or below means connect now.
    /// </summary>
    float retryLeftTime = 0.0f;

    bool hasClan = false;
    /// <summary>
    /// Update only tries to reconnect while this is true.
    /// </summary>
    public bool HasClan
    {
        get { return hasClan; }
        set
        {
            // The setter acts only on a real change, so setting the same value again does not
            // reset the retry timer.
            if (hasClan != value)
            {
                hasClan = value;
                if(hasClan == true)
                {
                    // Setting HasClan to true cancels any wait, so the next Update can connect at
                    // once.
                    retryLeftTime = 0.0f;
                }
            }

        }
    }

    /// <summary>
    /// Needs a client from Init; without one the state becomes DontConnect. In that case server_ip
    /// and server_port are not updated, so the failure log shows the previous address.
    /// </summary>
    public override void Connect(string ip, int port)
	{
		if (client == null)
		{
			state = TCPClientConnectState.DontConnect;
		}
		else
		{
			// Drops any live session first so that one NetClient never holds two connections.
			// Disconnect also leaves the state at Disconnected until the next line overrides it.
			Disconnect();
			state = TCPClientConnectState.TryConnecting;
	
			server_ip = ip;
			server_port = port;

			Nettention.Proud.NetConnectionParam param = new Nettention.Proud.NetConnectionParam();
			param.serverIP = server_ip;
			// The port is narrowed to ushort, so values above 65535 wrap. For example, 65536
			// becomes 0.
			param.serverPort = (ushort) server_port;
			param.protocolVersion = protocol_version;

			try
			{
				// A false return and a thrown exception both end in DontConnect. A true return
				// only means the attempt started; OnJoinServer reports the outcome later.
				if (!client.Connect(param))
					state = TCPClientConnectState.DontConnect;
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				state = TCPClientConnectState.DontConnect;
			}
		}
		
		// Reached by the null-client path, the false return and the exception path.
		if (state == TCPClientConnectState.DontConnect)
			Logging(string.Format("[E] Connect fail [{0}:{1}].", server_ip, server_port));
	}

    /// <summary>
    /// Does nothing unless a server connection exists, so calling it twice or before Connect is
    /// harmless. Setting Disconnected here tells OnLeaveServer that the leave was requested by this
    /// client.
    /// </summary>
    public override void Disconnect()
	{
        if (client != null && client.HasServerConnection())
        {
			Logging("[I] Disconnect. Clan Server");
			client.Disconnect();
			state = TCPClientConnectState.Disconnected;
		}
    }
	
	/// <summary>
	/// Builds a new session from scratch and resets the history flags. It must run before Connect,
	/// because Connect needs the client and the handlers must be registered before any reply can
	/// arrive.
	/// </summary>
	public override void Init()
    {
        pendingType = PendingEnum.None;
        invokeType = InvokeEnum.None;
        // Clear only drops the references to the previous client, proxy and stub; it does not
        // disconnect them.
        Clear();

		state = TCPClientConnectState.NotConnect;
		CloseReason = eErrorCode.ErrorCode_Ok;

        client = new Nettention.Proud.NetClient();

        string internalVersion = "client.NativeNetClient is Null";
        if (client.NativeNetClient != null)
        {
            internalVersion = client.NativeNetClient.GetInternalVersion().ToString();
        }

        Debug.LogWarning("ClanClient InternalVersion : " + internalVersion, null, LogFilter.SYSTEM);

        // Register proud events.
        client.JoinServerCompleteHandler = new Nettention.Proud.NetClient.JoinServerCompleteDelegate(OnJoinServer);
		client.LeaveServerHandler = new Nettention.Proud.NetClient.LeaveServerDelegate(OnLeaveServer);
		client.ErrorHandler = new Nettention.Proud.NetClient.ErrorInfoDelegate(OnError);
		client.ExceptionHandler = new Nettention.Proud.NetClient.ExceptionDelegate(OnException);
		client.WarningHandler = new Nettention.Proud.NetClient.ErrorInfoDelegate(OnWarning);
		client.NoRmiProcessedHandler = new Nettention.Proud.NetClient.NoRmiProcessedDelegate(OnNoRMI);

		cs_proxy = new ClanServerC2S.Proxy();
		cs_stub = new ClanServerS2C.Stub();

		cs_stub.SyncConnection += new ClanServerS2C.Stub.SyncConnectionDelegate(OnSyncConnect);
       	cs_stub.LoginResult +=new ClanServerS2C.Stub.LoginResultDelegate(OnLoginResult);
       	cs_stub.Chat +=new ClanServerS2C.Stub.ChatDelegate(OnChat);
       	cs_stub.ChatList +=new ClanServerS2C.Stub.ChatListDelegate(OnChatList);
       	cs_stub.NewBattle +=new ClanServerS2C.Stub.NewBattleDelegate(OnNewBattle);
       	cs_stub.BattleList +=new ClanServerS2C.Stub.BattleListDelegate(OnBattleList);
       	cs_stub.RemoveBattle +=new ClanServerS2C.Stub.RemoveBattleDelegate(OnRemoveBattle);
		cs_stub.UpdateBattle +=new ClanServerS2C.Stub.UpdateBattleDelegate(OnUpdateBattle);
		cs_stub.CheckBattleResult +=new ClanServerS2C.Stub.CheckBattleResultDelegate(OnCheckBattleStatus);
       	cs_stub.MatchingServerInfo +=new ClanServerS2C.Stub.MatchingServerInfoDelegate(OnMatchingServerInfo);
       	cs_stub.CreateBattleResult +=new ClanServerS2C.Stub.CreateBattleResultDelegate(OnCreateBattleResult);
       	cs_stub.JoinBattleResult +=new ClanServerS2C.Stub.JoinBattleResultDelegate(OnJoinBattleResult);
       	cs_stub.StartCountDown +=new ClanServerS2C.Stub.StartCountDownDelegate(OnStartBattleCountDown);
       	cs_stub.ChatRoomUserList +=new ClanServerS2C.Stub.ChatRoomUserListDelegate(OnChatRoomUserList);
		cs_stub.UpdateMissionState += new ClanServerS2C.Stub.UpdateMissionStateDelegate(OnUpdateMissionState);	//### 기간제 미션 갱신
		cs_stub.ChangeActiveStatusResult +=new ClanServerS2C.Stub.ChangeActiveStatusResultDelegate(ChangedActiveStatus);
		// The replay messages are bound only when the server feature flag is on, so with the flag
		// off those messages reach no handler.
		if (MainSystem.server.feature.replay_yn)
		{
			cs_stub.SharingReplay += new ClanServerS2C.Stub.SharingReplayDelegate(OnSharingReplay);
			cs_stub.SharingReplayList += new ClanServerS2C.Stub.SharingReplayListDelegate(OnSharingReplayList);
			cs_stub.SharingReplayCount += new ClanServerS2C.Stub.SharingReplayCountDelegate(OnSharingReplayCount);
		}
		cs_stub.CloseReason +=new ClanServerS2C.Stub.CloseReasonDelegate(OnCloseReason);
        cs_stub.CardDonation += new ClanServerS2C.Stub.CardDonationDelegate(OnCardDonation);
        cs_stub.CardDonationList += new ClanServerS2C.Stub.CardDonationListDelegate(OnCardDonationList);

        cs_stub.CardDonor += new ClanServerS2C.Stub.CardDonorDelegate(OnCardDonor);
        cs_stub.CardDonorList += new ClanServerS2C.Stub.CardDonorListDelegate(OnCardDonorList);

        cs_stub.MemberBattleStart += new ClanServerS2C.Stub.MemberBattleStartDelegate(OnMemberBattleStart);
        cs_stub.MemberBattleServerInfo += new ClanServerS2C.Stub.MemberBattleServerInfoDelegate(OnMemberBattleServerInfo);
        cs_stub.MemberNotBattle += new ClanServerS2C.Stub.MemberNotBattleDelegate(OnMemberNotBattle);

        cs_stub.UpdateBattle_NotFriendship += new ClanServerS2C.Stub.UpdateBattle_NotFriendshipDelegate(OnUpdateBattle_NotFriendship);
        cs_stub.BattleList_NotFriendship += new ClanServerS2C.Stub.BattleList_NotFriendshipDelegate(OnBattleList_NotFriendship);

        // Attached after all stub events are bound, so no incoming message is processed before its
        // handler exists.
        client.AttachProxy(cs_proxy);
		client.AttachStub(cs_stub);
    }

	/// <summary>
	/// Runs every frame. With a clan, no live connection and a UI other than SingleModeGame, it
	/// only manages reconnection and returns without pumping the client. In every other case it
	/// pumps FrameMove and drops the client once IsConnecting is false.
	/// </summary>
	public override void Update() 
	{
		if (HasClan == true && IsConnecting == false && (MainSystem.ui.current as SingleModeGame) == null)
		{
            // The wait applies both to the menu-refresh gate and to a game reconnect request.
            if(CheckRefreshProc() == true || MainSystem.reConnectGame == true)
            {
                // Example: ConnectProc sets 60; at 0.02 seconds per frame, about 3000 frames pass
                // before the next attempt.
                if (retryLeftTime > 0.0f)
                {
                    retryLeftTime -= TimerManager.deltaTime;
                    return;
                }

                // ConnectProc has its own checks, so this call can still do nothing.
                ConnectProc();
            }
            return;
		}

		// Reached after Clear or before the first Init.
		if (client == null)
			return;

		// FrameMove is where the Proud client delivers queued events, so the handlers in this
		// class run from inside this call.
		client.FrameMove();

        // Reached when IsConnecting is false but the first branch did not apply, for example with
        // HasClan false or while SingleModeGame is current. The client is then discarded.
        if(IsConnecting == false)
        {
            Clear();

            if ((MainSystem.ui.current as ClanUI.Clan) != null && MainSystem.user.ClanId != 0)
            {
                MainSystem.ui.main.Popup.CreateToast("CLAN_SERVER_DISCONNECT");
            }

            // Makes the next reconnect wait until the main menu has refreshed, via
            // CheckRefreshProc.
            isRefreshInfoRequired = true;
        }
    }

    /// <summary>
    /// Returns true only when the main menu exists, the user is valid, and no menu refresh is
    /// running. If a refresh was requested it starts one first, and the IsRefreshing check below
    /// runs right after that call.
    /// </summary>
    public bool CheckRefreshProc()
    {
        if (MainSystem.ui.main == null)
            return false;

        if (MainSystem.ui.main.Menu == null)
            return false;

        if (MainSystem.user.IsInvalid == true)
            return false;

        // The flag is cleared as soon as the refresh is started, so RefreshInfo is requested once
        // per drop rather than every frame.
        if (isRefreshInfoRequired == true && MainSystem.ui.main.Menu.IsRefreshing == false)
        {
            MainSystem.ui.main.Menu.RefreshInfo();
            isRefreshInfoRequired = false;
        }

        // While a refresh runs, reconnection waits for it to finish.
        if (MainSystem.ui.main.Menu.IsRefreshing == true)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Starts an attempt only if the state is ordered before TryConnecting and the GUILD content is
    /// enabled. It then rebuilds the session, arms the 60-second retry timer and connects to the
    /// clan server address stored on the user.
    /// </summary>
    public void ConnectProc()
    {
        if (MainSystem.clanClient.state < TCPClientConnectState.TryConnecting
            && MainSystem.contents.GetContentsState(MANAGED_CONTENTS.GUILD))
        {
            Debug.LogWarning("################ ClanClient - ConnectProc() - start", null, LogFilter.SYSTEM);
            Init();
            // The timer is set before Connect, so a failed attempt waits the full period unless
            // OnLeaveServer, TryConnect or the HasClan setter resets it to zero.
            retryLeftTime = retryPeriodTime;
            MainSystem.clanClient.Connect(MainSystem.user.ClanServerIP, MainSystem.user.ClanServerPort);
        }
    }
    /// <summary>
    /// Drops the client and the RMI objects so that a later Init starts fresh. Every null check on
    /// client in this class depends on this.
    /// </summary>
    private void Clear()
    {
        client = null;
		cs_proxy = null;
		cs_stub = null;
        Debug.LogWarning("######### ClanServer Clear###########", null, LogFilter.SYSTEM);
    }

    /// <summary>
    /// Shows a toast and disconnects. It also zeroes the retry timer, so Update may reconnect on
    /// its next pass once its other conditions hold.
    /// </summary>
    public void TryConnect()
    {
        MainSystem.ui.main.Popup.CreateToast(StringTable.Get("CLAN_SERVER_RESPONSE_ERROR"));
        Disconnect();
        retryLeftTime = 0.0f;
    }

	/// <summary>
	/// The third step of the handshake, called from OnSyncConnect. It sends the user's clan
	/// credentials, and the server answers with OnLoginResult.
	/// </summary>
	public bool SendLogin() 
	{
        if (IsConnecting == false)
        {
            return false;
        }

        // The state moves to TryLogin before the send, so it stays TryLogin even when the proxy
        // call returns false.
        state = TCPClientConnectState.TryLogin;
        string timeStamp = MainSystem.user.ClanTimestamp.ToString();
        Int64 _usn = MainSystem.usn;
        string nickName = MainSystem.user.Nick;
        string hash = MainSystem.user.ClanChatHash;
        Int64 clanId = MainSystem.user.ClanId;
        int clanGrade = MainSystem.user.ClanGrade;
        Logging(string.Format("[I] Send Login Hash = {0}", hash));

        // The timestamp is sent as a string and the hash is sent exactly as stored on the user.
        return cs_proxy.LoginToClanServer(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, hash, _usn, nickName, timeStamp, clanId, clanGrade);
	}

	/// <summary>
	/// Like the other Send methods, it only tries to reconnect when the user has a clan (ClanId
	/// nonzero); without one it just returns false.
	/// </summary>
	public bool SendEmoticon(int idx)
	{
        if (IsConnecting == false)
        {
            if (MainSystem.user.ClanId != 0)
            {
                TryConnect();
            }

            return false;
         }

        cs_proxy.ClanEmotion(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, idx, MainSystem.user.GetCurrentLeaderCardId());
        return true;
	}

	public bool SendChat(string message)
	{
        if (IsConnecting == false)
        {
            if (MainSystem.user.ClanId != 0)
            {
                TryConnect();
            }

            return false;
        }

		// Empty or null messages return false, but only after the connection check, so a
		// disconnected user with a clan gets the reconnect toast even for an empty message.
		if (string.IsNullOrEmpty(message))
			return false;

		int deckId = MainSystem.user.GetCurrentLeaderCardId();
		cs_proxy.Chat(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, message, deckId);
		return true;
	}

	public bool SendCreateBattle(int mode)
	{
        if (IsConnecting == false)
        {
            if (MainSystem.user.ClanId != 0)
            {
                TryConnect();
            }

            return false;
        }

        // The battle is created with the current deck id; the int mode is cast directly to
        // eMatchMode without a range check.
        int deckId = MainSystem.user.CurrentDeckId;
        return cs_proxy.CreateBattle(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, (eMatchMode)mode, deckId);
    }

	public bool SendJoinBattle(ClanUI.ClanBattleInfo battle, int team)
	{
        if (IsConnecting == false)
        {
            if (MainSystem.user.ClanId != 0)
            {
                TryConnect();
            }

            return false;
        }

        int deckId = MainSystem.user.CurrentDeckId;
        return cs_proxy.JoinBattle(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, battle.battleKey, deckId, team);
    }

	/// <summary>
	/// Unlike create and join, this calls TryConnect whether or not the user has a clan.
	/// </summary>
	public bool SendCancelBattle()
	{
        if (IsConnecting == false)
        {
            TryConnect();
            return false;
        }

        return cs_proxy.CancelBattle(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend);
    }

    /// <summary>
    /// OR-merges the flag. Example: with Chat set, adding ClanBattle gives 3.
    /// </summary>
    public void AddPendingType(PendingEnum _type)
    {
        pendingType |= _type;
    }

    public void RemovePendingType(PendingEnum _type)
    {
        pendingType &= ~(_type);
    }

    /// <summary>
    /// Checks that every bit of _type is set. Example: with pendingType 2, asking about
    /// ClanEtcBattle (3) gives 2 &amp; 3 = 2, which is not 3, so the result is false.
    /// </summary>
    public bool IsPendingTypeExists(PendingEnum _type)
    {
        return (pendingType & _type) == _type;
    }

    /// <summary>
    /// Sets up a full history request only when none is in flight. Adding the three flags gives 1 |
    /// 2 | 3 = 3, so the request is done when both the Chat and the ClanBattle bits have been
    /// cleared.
    /// </summary>
    public void InvokeRequestHistory()
    {
        if (invokeType == InvokeEnum.None)
        {
            invokeType = InvokeEnum.Invoked;
            pendingType = PendingEnum.None;
            AddPendingType(PendingEnum.Chat);
            AddPendingType(PendingEnum.ClanBattle);
            AddPendingType(PendingEnum.ClanEtcBattle);
        }
    }
    
	/// <summary>
	/// Sends only once per InvokeRequestHistory call. The move to Running makes later calls return
	/// true without sending, until the list handlers clear pendingType and reset the state to None.
	/// </summary>
	public bool SendRequestHistory(eClanHistoryType historyType = eClanHistoryType.All)
	{
        if (IsConnecting == false)
        {
            TryConnect();
            return false;
        }

	    if (invokeType == InvokeEnum.Invoked && pendingType != PendingEnum.None)
	    {
	        invokeType = InvokeEnum.Running;
	        return cs_proxy.RequestHistory(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, historyType);
	    }
        // True here means nothing needed sending, not that a request went out.
        return true;
    }

	/// <summary>
	/// The second step of the handshake, sent from OnJoinServer. The server's SyncConnection reply
	/// leads to OnSyncConnect and then to login.
	/// </summary>
	public bool SendSyncConnection()
	{
        Logging(string.Format("[I] SendSyncConnection."));

        if (IsConnecting == false)
        {
            TryConnect();

            return false;
        }

        string timeStamp = MainSystem.user.ClanTimestamp.ToString();
        Int64 _usn = MainSystem.usn;
        string hash = MainSystem.user.ClanChatHash;
        Int64 clanId = MainSystem.user.ClanId;
        return cs_proxy.SyncConnection(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, hash, _usn, timeStamp, clanId);
    }

	public void SendActiveStatus(BattleEnum state)
	{
		if (IsConnecting == false)
        {
            TryConnect();
        }
	}

	/// <summary>
	/// Asks the server about the friendship battle the user is waiting in; OnCheckBattleStatus
	/// receives the answer.
	/// </summary>
	public bool SendBattleStatus()
	{
		Logging(string.Format("[I] SendBattleStatus."));
        // Without a friendship battle there is no waitBattleInfo key to ask about, so nothing is
        // sent and no reconnect is attempted.
        if (MainSystem.user.EnterFriendshipBattle == false)
        {
            Logging(string.Format("[I] EmptyBattleInfo."));
            return false;
        }

        if (IsConnecting == false)
        {
            TryConnect();
            return false;
        }

        cs_proxy.CheckBattle(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, MainSystem.user.clanData.waitBattleInfo.battleKey);
        return true;
	}

    /// <summary>
    /// With donations disabled it returns true without sending; false means only that the
    /// connection was missing.
    /// </summary>
    public bool SendCardDonorList()
    {
        if (MainSystem.server.feature.donation_yn == true)
        {
            Logging(string.Format("[I] SendCardDonorList."));

            if (IsConnecting == false)
            {
                if (MainSystem.user.ClanId != 0)
                {
                    TryConnect();
                }

                return false;
            }

            cs_proxy.CardDonorList(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend);
        }

        return true;
    }

    /// <summary>
    /// A target usn of 0 means there is no one to watch. When a target is set, the server answers
    /// with OnMemberBattleServerInfo or OnMemberNotBattle.
    /// </summary>
    public bool SendWatchBattle()
    {
        if(MainSystem.observerInfo.joinRoomTargetUsn == 0)
        {
            return false;
        }

        Logging(string.Format("[I] SendWatchBattle."));

        if (IsConnecting == false)
        {
            TryConnect();
            return false;
        }

        NMLogSender.ObserverJoinStatus("SendClanLogin", MainSystem.observerInfo.joinRoomTargetUsn.ToString());
        cs_proxy.WatchBattle(HostID.HostID_Server, Nettention.Proud.RmiContext.ReliableSend, MainSystem.observerInfo.joinRoomTargetUsn);
        return true;
    }

    /// <summary>
    /// The whole member list goes to the user data, which updates the clan member info.
    /// </summary>
    bool OnChatRoomUserList(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktChatRoomUserInfo> userList)
	{
        MainSystem.user.UpdateClanMember(userList);

        return true;
    }

	bool OnConnectedUserCount(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int userCnt)
	{
		return true;
	}

    /// <summary>
    /// Called by the Proud client when a join attempt ends. Only ErrorType_Ok moves on to the sync
    /// step; any other result leaves the state at DontConnect.
    /// </summary>
    void OnJoinServer(Nettention.Proud.ErrorInfo  info, Nettention.Proud.ByteArray replyFromServer) 
	{
        // Check connection error
        if (info.errorType == Nettention.Proud.ErrorType.ErrorType_Ok)
        {
            state = TCPClientConnectState.Connected;

            Logging(string.Format("[I] Connect success Clan Server [{0}:{1}].", server_ip, server_port));
            // Handshake order is join, then SyncConnection, then Login; skipping this step means
            // no login is ever sent.
            SendSyncConnection();
        }
        else
        {
            state = TCPClientConnectState.DontConnect;
            Logging(string.Format("[E] Connect fail Clan Server [{0}:{1}]. == [{2}]", server_ip, server_port,info.errorType));
        }
	}

	/// <summary>
	/// Stores a member's new game mode and redraws the connected-member list if the clan chat page
	/// is open. It returns false when the usn is not in the cached member list.
	/// </summary>
	bool ChangedActiveStatus(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, Int64 usn, int status)
	{
		Logging(string.Format("[I] ChangedActiveStatus." + status));
        // Status arrives as an int and is cast to BattleEnum without a range check.
        ClanUI.ClanMemberInfo memberInfo = MainSystem.user.GetClanMemberInfo((long)usn);
        if (memberInfo == null)
        {
            return false;
        }

        memberInfo.curGameMode = (BattleEnum)status;

        ClanUI.Clan clanUI = (MainSystem.ui.current)as ClanUI.Clan;
        if (clanUI != null)
        {
            if (clanUI.CurrentPage == ClanUI.ClanUIPage.ClanChat)
            {
                clanUI.SetConnectMember();
            }
        }

        return true;
	}

    bool OnUpdateMissionState(HostID remote, RmiContext rmiContext, int week, int value, long memberUsn, int memberValue)	//### 기간제 미션 갱신
    {
        Logging(string.Format("[I] OnUpdateMissionState."));
        MainSystem.mission.CurrentGuildMission.UpdateMission(week, value, memberUsn, memberValue);

        return true;
    }

	/// <summary>
	/// Tells a requested leave apart from a server-side drop. Disconnect sets Disconnected before
	/// this runs, and Clear leaves client null; either case only logs. Any other state counts as a
	/// drop.
	/// </summary>
	void OnLeaveServer(Nettention.Proud.ErrorInfo error)
	{
		// if state is disconnect, then this is called by user.
		// if state is not disconnect this is called by system kicked.

		if (state == TCPClientConnectState.Disconnected || client == null)
		{
			Logging(string.Format("[W] {0}", ProudNetErrorString(error.detailType)));
		}
		else
		{
			// LeftServer marks a drop the client did not request.
			state = TCPClientConnectState.LeftServer;

			// Keeps any reason the server sent earlier through OnCloseReason and fills in
			// Disconnect_Unknown only when none arrived.
			if (CloseReason == eErrorCode.ErrorCode_Ok)
				CloseReason = eErrorCode.ErrorCode_Disconnect_Unknown;

			Logging(string.Format("[W] {0}", ProudNetErrorString(error.detailType)));
			Logging(string.Format("[I] Close Connect Clan Server [{0}:{1}].", server_ip, server_port));

			// A drop cancels the retry wait so Update can reconnect at once.
			retryLeftTime = 0.0f;
		}
	}

	void OnWarning(Nettention.Proud.ErrorInfo error)
	{
		Logging(string.Format("[W] {0}", ProudNetErrorString(error.errorType)));
	}
	void OnError(Nettention.Proud.ErrorInfo error)
	{
		Logging(string.Format("[E] {0}", ProudNetErrorString(error.errorType)));
		Disconnect();
		// Set after Disconnect, so the final state is Error rather than the Disconnected that
		// Disconnect leaves.
		state = TCPClientConnectState.Error;
	}

	/// <summary>
	/// Same order as OnError: the exception is logged, the session is dropped, and the state ends
	/// at Exception.
	/// </summary>
	void OnException(Nettention.Proud.HostID host_id, Exception e)
	{
		Debug.LogException(e);
		Disconnect();
		state = TCPClientConnectState.Exception;
	}

	void OnNoRMI(Nettention.Proud.RmiID rmi_id)
	{
		Logging(string.Format("[I] Rmi ID : {0}", rmi_id));
	}

	bool OnPong(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, double lastPingMs, double recentPingMs, int clientKey)
    {
		return true;
    }

	/// <summary>
	/// The result value is ignored; any SyncConnection reply moves on to login.
	/// </summary>
	bool OnSyncConnect(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int result)
	{
        Logging(string.Format("[I] Sync Server Connection"));

        SendLogin();

        return true;
    }

	/// <summary>
	/// On success it clears the cached history so that later lists start clean. If the clan UI is
	/// current, it also reloads the page shown. On failure it drops the session and marks
	/// DontLogin.
	/// </summary>
	bool OnLoginResult(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eErrorCode result)
	{
        Logging(string.Format("[I] OnLoginResult"));

        if (result == eErrorCode.ErrorCode_Ok)
		{
			state = TCPClientConnectState.Login;
            Logging(string.Format("[I] Login success Clan Server [{0}:{1}].", server_ip, server_port));
            // Clearing here means history is fetched again after each new login.
            MainSystem.user.clanData.ClearHistory();

            // The reload and the toast only happen when the clan UI is current; otherwise the next
            // visit to the clan UI fetches data.
            ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
			if (clan != null)
			{
				MainSystem.user.NeedToUpdateData = true;

				if (clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
				{
					clan.GetClanChatProc();
				}
				else if (clan.CurrentPage == ClanUI.ClanUIPage.ClanInfo)
				{
					clan.GetClanInfoProc();
				}

                MainSystem.ui.main.Popup.CreateToast("CLAN_SERVER_CONNECT");
            }
        }
		else
		{
            // Disconnect runs first so that DontLogin, not Disconnected, is the final state.
            Disconnect();
			state = TCPClientConnectState.DontLogin;
			Logging(string.Format("[E] Login fail Clan Server [{0}:{1}].", server_ip, server_port));
		}

		return true;
	}

	/// <summary>
	/// Only records the reason; OnLeaveServer reads it when the connection actually closes.
	/// </summary>
	bool OnCloseReason(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eErrorCode reason)
	{
		Logging(string.Format("[W] OnCloseReason:{0}", reason.ToString()));
		CloseReason = reason;
		return true;
	}

	bool OnNewUser(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktChatRoomUserInfo userInfo)
	{
		Logging(string.Format("[I] OnNewUser"));
		return true;
	}

	bool OnEmoticon(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktChatInfo chatInfo)
	{
		return true;
	}

	/// <summary>
	/// Two chat types are control messages and are not added to the chat log. ClanNotAvailable
	/// switches the guild content state, and ClanRedisInit resets the donation data. All other
	/// chats are stored only while the user has a clan.
	/// </summary>
	bool OnChat(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktChatInfo chatInfo)
	{
		Logging(string.Format("[I] OnChat"));

        if (chatInfo.chatType == eChatType.Chat_ClanNotAvailable)
        {
            // extraValue carries the new content state. If the guild is now disabled, the session
            // is closed, and ConnectProc will not reconnect until the content is enabled again.
            MainSystem.contents.SetContentsState(MANAGED_CONTENTS.GUILD, (CONTENTS_STATE)chatInfo.extraValue);
            if (MainSystem.contents.GetContentsState(MANAGED_CONTENTS.GUILD) == false)
            {
                Disconnect();
            }
            return true;
        }
        else if(chatInfo.chatType == eChatType.Chat_ClanRedisInit)
        {
            // Resets all donation lists, the daily init time, the last donation and the donation
            // news, then redraws the donation page if it is the current clan page.
            MainSystem.user.clanData.donationList.Clear();
            MainSystem.user.clanData.donationHistory.Clear();
            MainSystem.user.clanData.donationInfo.Clear();
            MainSystem.user.clanData.donationInfo.require_init_time = 0; //### 당일 기부 관련 컨텐츠를 당일 초기화,redis 버전
            MainSystem.user.clanData.ClearLastDonation();
            MainSystem.alarm.ClearClanDonationRequireNews(); //### 기부 왔다뿅 알림
            ClanUI.Clan clanUI = MainSystem.ui.Get<ClanUI.Clan>();
            if(clanUI != null && clanUI.CurrentPage == ClanUI.ClanUIPage.ClanDonation)
            {
                clanUI.clanDonation.UpdateUI();
            }
            return true;
        }

        // Chats that arrive after the user has left the clan (ClanId 0) are dropped.
        if (MainSystem.user.ClanId != 0)
        {
            MainSystem.user.AddClanChat(chatInfo);
        }

        return true;
    }

	/// <summary>
	/// Adds the shared replay to the chat log and adds one unread news entry unless the clan chat
	/// page is open.
	/// </summary>
	bool OnSharingReplay(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktSharingReplay sharingReplay)
	{
        Logging(string.Format("[I] OnSharingReplay"));
		MainSystem.user.AddReplayChat(sharingReplay);

		// Uses ui.Get rather than ui.current, so the page check applies to the clan UI even when
		// it is not the current UI.
		ClanUI.Clan clanUI = MainSystem.ui.Get<ClanUI.Clan>();
		if( clanUI != null)
		{
			// 채팅창이 열려 있지 않은 상태라면.
			if( clanUI.CurrentPage != ClanUI.ClanUIPage.ClanChat)
			{
				MainSystem.alarm.AddClanChatNews(1);
			}
		}
		else
		{
			MainSystem.alarm.AddClanChatNews(1);
		}
		// 채팅창이 열려 있지 않을 경우. 알림창에 추가.

        return true;
    }
    
	bool OnSharingReplayList(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktSharingReplay> sharingReplay)
	{
		Logging(string.Format("[I] OnSharingReplayList"));
		MainSystem.user.AddClanReplayList(sharingReplay);

		return true;
	}

	/// <summary>
	/// Updates one counter of a cached replay: type 1 sets the view count, type 2 sets the good
	/// count, and other types change nothing but still refresh the scroll view.
	/// </summary>
	bool OnSharingReplayCount(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int type, string key, int value)
	{
		Logging(string.Format("[I] OnSharingReplayCount"));

		ClanUI.ClanReplayInfo info = MainSystem.user.GetClanReplayInfo(key);
		if (info != null)
		{
			switch (type)
			{
				case 1: info.log.view_count	= value;	break;
				case 2: info.log.good_count	= value;	break;
			}

			ClanUI.Clan clanUI = MainSystem.ui.current as ClanUI.Clan;
			if (clanUI != null)
			{
				//### 채팅창 갱신
				if( clanUI.CurrentPage == ClanUI.ClanUIPage.ClanChat)
					clanUI.clanChat.scrollView.ForceUpdateCurrentPosition();
			}
		}

        return true;
    }
    
	/// <summary>
	/// One of the three replies that complete a history request; it clears the Chat flag.
	/// </summary>
	public bool OnChatList(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, List<PktChatInfo> chatList)
	{
        Logging(string.Format("[I] OnChatList,"+ chatList.Count));

        // Clears the old history only while both the Chat and ClanBattle bits are set. Example:
        // after InvokeRequestHistory the flags are 3, so the first of this handler or OnBattleList
        // to arrive clears the old history and the second does not.
        if (IsPendingTypeExists(PendingEnum.ClanEtcBattle) == true)
        {
            MainSystem.user.clanData.ClearHistory();
        }

        MainSystem.user.AddClanChatHistory(chatList);

        // Returns the invoke state to None once no flags remain, which allows a new request.
        RemovePendingType(PendingEnum.Chat);
        if (pendingType == PendingEnum.None)
        {
            invokeType = InvokeEnum.None;
        }

        return true;
    }

    public bool OnNewBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktClanMemberBattleInfo battleInfo)
	{
        Logging(string.Format("[I] OnNewBattle"));

        MainSystem.user.AddClanBattle(battleInfo);
        if (MainSystem.ui.main.Menu != null)
            MainSystem.ui.main.Menu.ShowClanTooltip();

        return true;
    }

    /// <summary>
    /// Replaces the battle list, checks the waiting friendship battle, and clears the ClanBattle
    /// flag. If the user is in a friendship battle, it then asks the server for that battle's
    /// status.
    /// </summary>
    public bool OnBattleList(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktClanMemberBattleInfo> battleList)
	{
        Logging(string.Format("[I] OnBattleList,"+ battleList.Count));

        if (IsPendingTypeExists(PendingEnum.ClanEtcBattle) == true)
        {
            MainSystem.user.clanData.ClearHistory();
        }

        // Appended after the optional clear; see the note in OnChatList for when that clear
        // happens.
        MainSystem.user.AddClanBattleList(battleList);

        //### 친선전 입장 유무 확인
        MainSystem.user.CheckWaitFriendshipBattleProc(false);

        if(MainSystem.ui.main.Menu != null)
            MainSystem.ui.main.Menu.ShowClanTooltip();

        // Clears bit 2. Example: after OnChatList has cleared Chat, the flags go from 2 to 0 and
        // the invoke state returns to None.
        RemovePendingType(PendingEnum.ClanBattle);
        if (pendingType == PendingEnum.None)
        {
            invokeType = InvokeEnum.None;
        }

        // Leads to OnCheckBattleStatus through CheckBattle with the waiting battle's key.
        if (MainSystem.user.EnterFriendshipBattle == true)
        {
            SendBattleStatus();
        }
        return true;
    }

    /// <summary>
    /// The battle is removed by key, and the menu tooltip is refreshed if the menu exists.
    /// </summary>
    public bool OnRemoveBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, System.Int64 battleKey)
	{
        Logging(string.Format("[I] OnRemoveBattle"));

        MainSystem.user.RemoveClanBattle(battleKey);

        if(MainSystem.ui.main.Menu != null)
            MainSystem.ui.main.Menu.ShowClanTooltip();

        return true;
    }

    /// <summary>
    /// Applies a battle change, refreshes the menu tooltip, and redraws the member list on the chat
    /// page.
    /// </summary>
    public bool OnUpdateBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktClanMemberBattleInfo battleInfo)
	{
        Logging(string.Format("[I] OnUpdateBattle:"+ battleInfo.battleKey + "," + battleInfo.status));

        MainSystem.user.UpdateClanBattle(battleInfo);

        if (MainSystem.ui.main.Menu != null)
            MainSystem.ui.main.Menu.ShowClanTooltip();

        ClanUI.Clan clanUI = MainSystem.ui.current as ClanUI.Clan;
        if (clanUI != null)
        {

            if (clanUI.CurrentPage == ClanUI.ClanUIPage.ClanChat)
            {
                clanUI.SetConnectMember();
            }
        }
        return true;
    }

	/// <summary>
	/// Only acts on replies about the battle the user is still waiting in; replies with an older
	/// key are ignored.
	/// </summary>
	public bool OnCheckBattleStatus(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eBattleStatus RoomStatus, System.Int64 battleKey)
	{
		Logging(string.Format("[I] OnCheckBattleStatus:"+ RoomStatus.ToString()));

        if (MainSystem.user.EnterFriendshipBattle == false)
            return true;

        if (MainSystem.user.clanData.waitBattleInfo.battleKey != battleKey)
            return true;

		ClanUI.Clan clanUI = MainSystem.ui.current as ClanUI.Clan;
		if(clanUI != null)
		{
			clanUI.ResponseChgeckBattleStatus(RoomStatus);
		}
		return true;
	}

	public delegate void OnMatchingServerInfoImpl(ITCPClient _client, string ip, int port, int mode, System.Int64 battleKey, string hash, string timeStamp);

    /// <summary>
    /// Passes the match server address and credentials to the clan UI to start the battle; if the
    /// clan UI is not current, the message is dropped.
    /// </summary>
    public bool OnMatchingServerInfo(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string ip, int port, eMatchMode mode, System.Int64 battleKey, string hash, string timeStamp)
	{
        Logging(string.Format("[I] OnMatchingServerInfo"));

        ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
        if (clan != null)
        {
            clan.StartBattleProc(ip, port, mode, battleKey, hash, timeStamp);
        }

        return true;
    }

    /// <summary>
    /// Only a listed failure code shows a toast; any other code, battleKey included, is not used.
    /// </summary>
    public bool OnCreateBattleResult(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eClanBattleErrorCode result, System.Int64 battleKey)
	{
        Logging(string.Format("[I] OnCreateBattleResult"));
        switch(result)
        {
            case eClanBattleErrorCode.CBE_AlreadyStarted:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_ALREADYSTART");
                break;
            // AlreadyInBattle shows the same text as AlreadyStarted.
            case eClanBattleErrorCode.CBE_AlreadyInBattle:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_ALREADYSTART");
                break;
            case eClanBattleErrorCode.CBE_FullBattle:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_FULL");
                break;
            case eClanBattleErrorCode.CBE_LeaderExist:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_LEADERCHOICE");
                break;
            case eClanBattleErrorCode.CBE_NoBattle:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_CANCEL");
                break;

        }

		return true;
	}

	/// <summary>
	/// Handles error codes the same way as OnCreateBattleResult.
	/// </summary>
	public bool OnJoinBattleResult(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eClanBattleErrorCode result, System.Int64 battleKey)
	{
        Logging(string.Format("[I] OnJoinBattleResult"));

        switch (result)
        {
            case eClanBattleErrorCode.CBE_AlreadyStarted:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_ALREADYSTART");
                break;
            case eClanBattleErrorCode.CBE_AlreadyInBattle:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_ALREADYSTART");
                break;
            case eClanBattleErrorCode.CBE_FullBattle:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_FULL");
                break;
            case eClanBattleErrorCode.CBE_LeaderExist:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_LEADERCHOICE");
                break;
            case eClanBattleErrorCode.CBE_NoBattle:
                MainSystem.ui.main.Popup.CreateToast("CLAN_MSG_FAIL_BATTLE_CANCEL");
                break;

        }
        return true;
    }

	/// <summary>
	/// Starts the countdown of the waiting friendship battle, stamped with the current server time;
	/// it is ignored if the user has not entered one.
	/// </summary>
	public bool OnStartBattleCountDown(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
	{
        Logging(string.Format("[I] OnStartBattleCountDown"));

        if (MainSystem.user.EnterFriendshipBattle == false)
            return true;

        MainSystem.user.clanData.waitBattleInfo.status = eBattleStatus.CountDown;
        MainSystem.user.clanData.waitBattleInfo.startCountDownTime = TimerManager.currServerTime;

        return true;
    }

    /// <summary>
    /// Stores a donation event. For an actual donation it also copies the donor's running total
    /// onto the member entry, then refreshes the valid time on the donation page if that page is
    /// shown.
    /// </summary>
    public bool OnCardDonation(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktCardDonationInfo cardDonationInfo)
    {
        if (MainSystem.server.feature.donation_yn == true)
        {
            Logging(string.Format("[I] OnCardDonation"));

            MainSystem.user.AddClanDonation(cardDonationInfo, true);

            if (cardDonationInfo.cardDonationType == eCardDonationType.Card_Donation)
            {
                ClanUI.ClanMemberInfo memberInfo = MainSystem.user.GetClanMemberInfo(cardDonationInfo.donationUsn);
                if (memberInfo != null)
                {
                    memberInfo.donationCount = cardDonationInfo.totalDonationCount;
                }
            }

            ClanUI.Clan clanUI = MainSystem.ui.current as ClanUI.Clan;
            if (clanUI != null)
            {
                if (clanUI.CurrentPage == ClanUI.ClanUIPage.ClanDonation)
                    clanUI.clanDonation.SettingDonationValidTime();
            }
        }
        return true;
    }

    /// <summary>
    /// Ignores a list that has no Card_Require entry. When at least one entry is a request, the
    /// whole list, other types included, is added.
    /// </summary>
    public bool OnCardDonationList(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, List<PktCardDonationInfo> cardDonationInfoList)
    {
        if (MainSystem.server.feature.donation_yn == true)
        {
            Logging(string.Format("[I] OnCardDonationList"));

            if (cardDonationInfoList != null)
            {
                List<PktCardDonationInfo> requireInfoList = cardDonationInfoList.FindAll(item => item.cardDonationType == eCardDonationType.Card_Require); //### 기부 요청
                if (requireInfoList != null && requireInfoList.Count > 0)
                {
                    MainSystem.user.AddClanDonationList(cardDonationInfoList);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Gives the donated cards to the user at once. Out of game it shows an alert. In game it adds
    /// the donor to donorInfoList, and OnCardDonorList later shows and empties that list.
    /// </summary>
    public bool OnCardDonor(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktCardDonorInfo cardDonor)
    {
        if (MainSystem.server.feature.donation_yn == true)
        {
            Logging(string.Format("[I] OnCardDonorList"));

            CardProperty cardProp = GameBridge.GetCardProperty(cardDonor.cardId);
            if (cardProp != null)
            {
                if (MainSystem.GetCurScene().IsOutGameScene())
                {
                    if (MainSystem.ui.main.Menu != null)
                    {
                        MainSystem.ui.main.Menu.alertSystem.AddDonatoinMessage(cardDonor.donorUsn, Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(cardDonor.donorNick)), StringTable.GetCardName(cardDonor.cardId), cardProp.GRADE.Value, cardDonor.cardCnt);
                    }
                }
                else
                {
                    // The list may be null before the first in-game donation, so it is created on
                    // demand.
                    if (MainSystem.user.clanData.donorInfoList == null)
                    {
                        MainSystem.user.clanData.donorInfoList = new List<PktCardDonorInfo>();
                    }

                    // Merges by donor usn by adding to the stored entry's cardCnt. Example: donor
                    // A gives 2 cards, then 3 cards in game, and the list holds one entry for A
                    // with 5.
                    var findItem = MainSystem.user.clanData.donorInfoList.Find(item => item.donorUsn == cardDonor.donorUsn);
                    if (findItem == null)
                    {
                        MainSystem.user.clanData.donorInfoList.Add(cardDonor);
                    }
                    else
                    {
                        findItem.cardCnt += cardDonor.cardCnt;
                    }
                }

                // Add ClanDonation Item
                MainSystem.user.AddCard(new CustomRewardCard(cardDonor.cardId, cardDonor.cardCnt));

                ClanUI.Clan clanUI = MainSystem.ui.current as ClanUI.Clan;
                if (clanUI != null)
                {
                    if (clanUI.CurrentPage == ClanUI.ClanUIPage.ClanDonation)
                        clanUI.clanDonation.UpdateChat();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Merges the server's donor list into the in-game list by donor usn, shows one popup with the
    /// combined list, then empties it so the same donors are not shown twice.
    /// </summary>
    public bool OnCardDonorList(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, List<PktCardDonorInfo> cardDonorList)
    {
        if (MainSystem.server.feature.donation_yn == true)
        {
            if (MainSystem.user.clanData.donorInfoList == null)
            {
                MainSystem.user.clanData.donorInfoList = new List<PktCardDonorInfo>();
            }

            //### 지연등장시 우호도 정산에 의해 아이템이 들어올 경우 수령대상이 복수가 될 수 있음, 체크 로직
            if(cardDonorList != null && cardDonorList.Count > 0)
            {
                // Same merge rule as OnCardDonor. Example: two entries from one donor with 1 and 4
                // cards become one entry with 5.
                for(int i = 0; i < cardDonorList.Count; i++)
                {
                    var findItem = MainSystem.user.clanData.donorInfoList.Find(item => item.donorUsn == cardDonorList[i].donorUsn);
                    if (findItem == null)
                    {
                        MainSystem.user.clanData.donorInfoList.Add(cardDonorList[i]);
                    }
                    else
                    {
                        findItem.cardCnt += cardDonorList[i].cardCnt;
                    }
                }
            }

            //### 선물 수령 목록
            if (MainSystem.user.clanData.donorInfoList.Count > 0)
            {
                ClanUI.DonationCardTakePopup.Show(MainSystem.user.clanData.donorInfoList);
                // Emptied right after Show is called, so the next list starts empty.
                MainSystem.user.clanData.donorInfoList.Clear();
            }
        }

        return true;
    }

    public bool OnMemberBattleStart(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktChatRoomUserInfo> listBattle)
    {
        Logging(string.Format("[I] OnMemberBattleStart"));
        return true;
    }

    public bool OnMemberBattleServerInfo(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string ip, int port, eMatchMode mode, System.Int64 battleKey, string hash, string timeStamp, System.UInt32 target_room_number)
    {
        Logging(string.Format("[I] OnMemberBattleServerInfo"));

        ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
        if (clan != null)
        {
            NMLogSender.ObserverJoinStatus("SendClanLogin", "res");
            clan.StartObserverProc(ip, port, mode, battleKey, hash, timeStamp, target_room_number);
        }

        return true;
    }

    /// <summary>
    /// The watch target is not in a battle. The handler clears the observer target, starts a fresh
    /// history request and tells the user.
    /// </summary>
    public bool OnMemberNotBattle(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
    {
        Logging(string.Format("[I] OnMemberNotBattle"));

        MainSystem.observerInfo.Clear();

        // InvokeRequestHistory sets the request up only if none is in flight. If one is,
        // SendRequestHistory sends nothing new and returns true.
        InvokeRequestHistory();
        SendRequestHistory();

        MainSystem.ui.main.Popup.CreateToast("BATTLEWATCH_CANNOT_1");

        return true;
    }

    /// <summary>
    /// A battle key of 0 removes the member from the general battle list; any other key adds the
    /// member.
    /// </summary>
    public bool OnUpdateBattle_NotFriendship(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktBattleInfo battleInfo)
    {
        Logging(string.Format("[I] OnUpdateBattle_NotFriendship"));

        if(battleInfo.battleKey == 0)
        {
            MainSystem.user.RemoveGeneralBattleMember(battleInfo);
        }
        else
        {
            MainSystem.user.AddGeneralBattleMember(battleInfo);
        }

        ClanUI.Clan clanUI = MainSystem.ui.current as ClanUI.Clan;
        if (clanUI != null)
        {
            if (clanUI.CurrentPage == ClanUI.ClanUIPage.ClanChat)
            {
                clanUI.SetConnectMember();
            }
        }
        return true;
    }

    /// <summary>
    /// Replaces the general battle list with the server's list, then clears pending flags.
    /// </summary>
    public bool OnBattleList_NotFriendship(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktBattleInfo> battleInfo)
    {
        Logging(string.Format("[I] OnBattleList_NotFriendship"));

        MainSystem.user.clanData.generalBattleMemberList.Clear();
        for (int i = 0; i < battleInfo.Count; i++)
        {
            MainSystem.user.AddGeneralBattleMember(battleInfo[i]);
        }


        // ClanEtcBattle is 3, so this clears both the Chat and ClanBattle bits and usually
        // completes the request even if those replies have not arrived. Example: with flags 3,
        // pendingType becomes 0 and the invoke state returns to None.
        RemovePendingType(PendingEnum.ClanEtcBattle);
        if (pendingType == PendingEnum.None)
        {
            invokeType = InvokeEnum.None;
        }

        ClanUI.Clan clanUI = MainSystem.ui.current as ClanUI.Clan;
        if (clanUI != null)
        {
            if (clanUI.CurrentPage == ClanUI.ClanUIPage.ClanChat)
            {
                clanUI.SetConnectMember();
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true only when an error message or popup was shown for a failed response. It returns
    /// false on success and for codes it does not handle.
    /// </summary>
    public bool ShowErrorPopup(WWWResponse.Empty _response)
    {
        if (WWWError.IsSuccess(_response) == false)
        {
            int result = _response.resultCode;

            string msgFormat = string.Empty;
            switch (result)
            {
                case -100:
                    ShopUI.ChargePopup.Show(ProductPriceEnum.Gold, null);
                    return true;
                case -151:
                    // The key uses the absolute code padded to three digits. Example: -151 gives
                    // "CLAN_WEB_RESPONSE_ERROR_151", and -5 would give "..._005".
                    msgFormat = string.Format("CLAN_WEB_RESPONSE_ERROR_{0:000}", Mathf.Abs(result));
                    string timeFormat = TimeUtil.GetTimeText((int)(TORRALOR.NmValue<int, long>)GameBridge.Setting.CLAN_JOIN_COOLTIME);
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get(msgFormat), timeFormat), true);
                    return true;
                case -157:
                    msgFormat = string.Format("CLAN_WEB_RESPONSE_ERROR_{0:000}", Mathf.Abs(result));
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get(msgFormat), true);
                    MainSystem.ui.main.Menu.RefreshInfo();
                    return true;
                case -110:
                    msgFormat = string.Format("CLAN_WEB_RESPONSE_ERROR_{0:000}", Mathf.Abs(result));
                    MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get(msgFormat), GameBridge.Setting.CLAN_OPEN_TIER));
                    return true;
                // The staff-limit toast needs a ClanMemberGradeModify response with max_staff
                // above 0; otherwise it breaks out and the method returns false.
                case -166:
                    var response1 = _response as WWWResponse.ClanMemberGradeModify;
                    if(response1 != null && response1.max_staff > 0)
                    {
                        string msg = string.Format(StringTable.Get("CLAN_WEB_RESPONSE_ERROR_166"), response1.max_staff);
                        MainSystem.ui.main.Popup.CreateToast(msg);
                        return true;
                    }
                    break;
                // Shows its popup but then breaks, so the method still returns false for this
                // code.
                case -21:
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("COOPERATION_MISSION_REWARD_FAIL"), result), true);
                    break;
                case -13:
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("MISSION_MSG_FAIL1"), result), true);
                    return true;
                case -14:
                case -15:
                case -16:
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("MISSION_MSG_FAIL2"), result), true);
                    return true;
                case -18:
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "DAILY_MISSION_MSG_FULL_TICKET", true);
                    return true;
                case -1:
                case -10:
                case -11:
                case -12:
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("MISSION_MSG_FAIL3"), result), true);
                    return true;
                default:
                    // A code is shown only if a string key exists for it; unknown codes return
                    // false so that the caller can handle them.
                    msgFormat = string.Format("CLAN_WEB_RESPONSE_ERROR_{0:000}", Mathf.Abs(result));
                    if (StringTable.Has(msgFormat))
                    {
                        MainSystem.ui.main.Popup.CreateToast(StringTable.Get(msgFormat));
                        return true;
                    }
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// True while a history request still awaits the battle list, which means the Chat and
    /// ClanBattle bits are both set or only ClanBattle remains.
    /// </summary>
    public bool IsRequestingBattleList()
    {
        return (IsConnecting == true && IsPendingTypeExists(PendingEnum.ClanBattle) == true);
    }

    /// <summary>
    /// Asks for confirmation, then cancels the waiting battle. The callback runs after the cancel
    /// is sent, whether or not the send succeeded.
    /// </summary>
    public void CancelFriendshipBattle(Action func)
    {
        // While the battle list is still loading, it returns without a popup and without calling
        // func.
        if (IsRequestingBattleList())
            return;

        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "CLAN_MSG_CHAT_BATTLE_WAITGUIDE", true, () =>
        {
            SendCancelBattle();
            if (func != null)
                func();
        });
    }
}
