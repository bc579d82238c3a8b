/*
 * Connects to a matching server, logs in with a matching request built from the current battle
 * mode, and passes server replies on to subscribers through events. ConnectWithList fetches the
 * server list over the web and picks a server in one of two ways: by user counts nearest the
 * average, or by probing each server with a throwaway MatchingClient. A non-negative serverIndex
 * turns an instance into such a probe, which changes what OnJoinServer, OnLeaveServer, OnError and
 * OnException do. Probe results are collected in the static ServerInfoList, indexed by clientKey
 * minus one. The expected order is Init or Connect, then SendLogin after onConnect reports a join,
 * then the matching requests.
 */
using Nettention.Proud;
using TordeVia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class MatchingClient : TCPClient_
{
	/// <summary>
	/// A value of -1 marks the normal client; any value of 0 or more marks a probe, and that value
	/// is sent as the clientKey of the CheckServer request.
	/// </summary>
	private int serverIndex = -1;

	public override ServerType ServerType => ServerType.MatchingServer;

	/// <summary>
	/// Holds the map received in a successful login or deck change; it is null before login and
	/// after any failed login or deck change.
	/// </summary>
	public Dictionary<int, int> waitingTimes { get; private set; }

	private MatchingServerC2S.Proxy cs_proxy;

	private MatchingServerS2C.Stub cs_stub;

	private PktMatchingRequest m_pktMatchingRequest = new PktMatchingRequest();

	/// <summary>
	/// Set once the server sends the game-server address, so the disconnect that follows is treated
	/// as expected in OnLeaveServer.
	/// </summary>
	private bool isSuccedMatching;

	public bool isSendCancelMatch;

	private double start_connect_time;

	private SWCoroutine updatePingRoutine;

	/// <summary>
	/// Static, so it is shared by the real client and its probe instance; slot i holds the probe
	/// result for server_list[i].
	/// </summary>
	private static List<MatchingServerInfo> ServerInfoList = new List<MatchingServerInfo>();

	public event Action<ITCPClient> onConnect;

	public event Action<ITCPClient, ErrorInfo> onLeaveServer;

	public event Action<ITCPClient> onLoginResult;

	public event Action<ITCPClient, string, int, string> onConnectToServer;

	public event Action<ITCPClient, List<PktMatchUserSimpleInfo>> onMatchedUserList;

	public event Action<ITCPClient, int> onChangeDeckResult;

	public event Action<ITCPClient, int> onMatchingCancelResult;

	public override void Init()
	{
		// Clear disconnects any earlier client and drops every event subscriber, so listeners must
		// subscribe again after each Init.
		Clear();
		state = TCPClientConnectState.NotConnect;
		CloseReason = eErrorCode.ErrorCode_Ok;
		isSuccedMatching = false;
		serverIndex = -1;
		isSendCancelMatch = false;
		// A fresh NetClient, proxy and stub are built on every Init; the stub handlers are bound
		// before AttachStub so no server message arrives unhandled.
		client = new NetClient();
		string text = "client.NativeNetClient is Null";
		if (client.NativeNetClient != null)
		{
			text = client.NativeNetClient.GetInternalVersion().ToString();
		}
		Debug.LogWarning("MatchingClient InternalVersion : " + text, null, LogFilter.SYSTEM);
		client.JoinServerCompleteHandler = OnJoinServer;
		client.LeaveServerHandler = OnLeaveServer;
		client.ErrorHandler = OnError;
		client.ExceptionHandler = OnException;
		client.WarningHandler = OnWarning;
		client.NoRmiProcessedHandler = OnNoRMI;
		cs_proxy = new MatchingServerC2S.Proxy();
		cs_stub = new MatchingServerS2C.Stub();
		cs_stub.LoginResult = OnLoginResult;
		cs_stub.Pong = OnPong;
		cs_stub.ConnectToServer = OnConnectToServer;
		cs_stub.MatchedUserList = OnMatchedUserList;
		cs_stub.ChangeDeckResult = OnChangeDeckResult;
		cs_stub.MatchingCancelResult = OnMatchingCancelResult;
		cs_stub.CloseReason = OnCloseReason;
		cs_stub.CheckServer = OnCheckServer;
		client.AttachProxy(cs_proxy);
		client.AttachStub(cs_stub);
		waitingTimes = null;
	}

	/// <summary>
	/// Resets to an uninitialised state (client null). Update calls this automatically, and the
	/// next Connect(ip, port) then runs Init again.
	/// </summary>
	private void Clear()
	{
		DisconnectImmediate();
		client = null;
		cs_proxy = null;
		cs_stub = null;
		this.onConnect = null;
		this.onLeaveServer = null;
		this.onLoginResult = null;
		this.onConnectToServer = null;
		this.onMatchedUserList = null;
		this.onChangeDeckResult = null;
		this.onMatchingCancelResult = null;
		isSuccedMatching = false;
		isSendCancelMatch = false;
		waitingTimes = null;
	}

	/// <summary>
	/// Immediate failures (no client, Connect returning false, or a thrown exception) fire
	/// onConnect right away with state DontConnect. A pending connection instead reports later
	/// through OnJoinServer.
	/// </summary>
	private void ConnectImpl(string ip, int port)
	{
		if (client == null)
		{
			state = TCPClientConnectState.DontConnect;
		}
		else
		{
			// Drops any existing connection first so one NetClient never holds two server
			// connections.
			Disconnect();
			state = TCPClientConnectState.TryConnecting;
			server_ip = ip;
			server_port = port;
			NetConnectionParam netConnectionParam = new NetConnectionParam();
			netConnectionParam.serverIP = server_ip;
			netConnectionParam.serverPort = (ushort)server_port;
			netConnectionParam.protocolVersion = TCPClient_.protocol_version;
			try
			{
				if (!client.Connect(netConnectionParam))
				{
					state = TCPClientConnectState.DontConnect;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.ToString(), null);
				state = TCPClientConnectState.DontConnect;
			}
		}
		if (state == TCPClientConnectState.DontConnect)
		{
			if (this.onConnect != null)
			{
				this.onConnect(this);
			}
			TCPClient_.Logging($"[E] Connect fail [{server_ip}:{server_port}].");
		}
	}

	/// <summary>
	/// Used for probes: records the start time read by IsConnectTimeout and stores the probe index
	/// before connecting.
	/// </summary>
	public void Connect(string ip, int port, int index)
	{
		start_connect_time = TimerManager.currServerTime;
		serverIndex = index;
		ConnectImpl(ip, port);
	}

	public override void Connect(string ip, int port)
	{
		// Resets to normal-client mode. If Update has already cleared the client, Init rebuilds it
		// and the Match scene re-attaches its handlers, because Clear removed them.
		serverIndex = -1;
		if (client == null)
		{
			Init();
			if (MainSystem.ui.current is Match)
			{
				((MainSystem.ui.current as Match)).ResetSceneDelegateWithScene(this);
			}
		}
		ConnectImpl(ip, port);
	}

	/// <summary>
	/// Asynchronous: state stays WaitServerList until the web response arrives, and the actual
	/// Connect happens from the selection method called in the callback.
	/// </summary>
	public void ConnectWithList()
	{
		if (client == null)
		{
			state = TCPClientConnectState.DontConnect;
			if (this.onConnect != null)
			{
				this.onConnect(this);
			}
			TCPClient_.Logging($"[E] Connect fail [{server_ip}:{server_port}].");
		}
		else
		{
			state = TCPClientConnectState.WaitServerList;
			WWWHelper.MatchingServerList(delegate(WWWResponse.MatchingServerList _response)
			{
				if (MainSystem.ui.current is Match)
				{
					BackButtonScope.Use = false;
				}
				if (WWWError.IsSuccess(_response))
				{
					// An empty list shows a maintenance popup and stops here, which also
					// guarantees that both selection methods get a non-empty array.
					if (_response.matching_server_list.Length == 0)
					{
						MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "TITLE_MSG_MAINTENANCE", false, delegate
						{
							MainSystem.ReturnToLogo();
						});
						state = TCPClientConnectState.NoServerList;
						return false;
					}
					// The server feature flag chooses between probing every server and the simple
					// user-count balance.
					if (MainSystem.server.match_feature.yn)
					{
						MainSystem.RunSceneCoroutine(SelectMatchingServerAsync(_response.matching_server_list));
					}
					else
					{
						SelectMatchingServer(_response.matching_server_list);
					}
					return true;
				}
				state = TCPClientConnectState.FailGetServerList;
				return false;
			});
		}
	}

	/// <summary>
	/// Picks the server whose user_cnt is closest to the integer average. For counts 10, 40 and 70
	/// the average is 40, so index 1 is chosen. Ties keep the earliest index because the comparison
	/// is strict.
	/// </summary>
	private void SelectMatchingServer(WWWResponse.MatchingServerList.MatchingServer[] server_list)
	{
		int num = 0;
		for (int i = 0; i < server_list.Length; i++)
		{
			num += server_list[i].user_cnt;
		}
		num /= server_list.Length;
		int num2 = -1;
		int num3 = int.MaxValue;
		for (int j = 0; j < server_list.Length; j++)
		{
			int num4 = Mathf.Abs(server_list[j].user_cnt - num);
			if (num4 < num3)
			{
				num3 = num4;
				num2 = j;
			}
		}
		Connect(server_list[num2].ip, server_list[num2].port);
	}

	/// <summary>
	/// Probes servers one at a time on a throwaway MatchingClient. Each probe reaches the server
	/// through OnJoinServer, which sends CheckServer; OnCheckServer then scores the reply, and the
	/// server closes with ErrorCode_CheckServer. The lowest successful ping wins, with the highest
	/// score used as the fallback.
	/// </summary>
	private IEnumerator SelectMatchingServerAsync(WWWResponse.MatchingServerList.MatchingServer[] server_list)
	{
		ServerInfoList.Clear();
		int curSelect = -1;
		CacheMatchServerRegion.CheckRegionList(server_list.Length);
		string CacheRegion = CacheMatchServerRegion.GetCacheMatchServerRegion();
		MatchingClient test_match = new MatchingClient();
		int fastPingMs = int.MaxValue;
		for (int i = 0; i < server_list.Length; i++)
		{
			// A slot is added for every server, including skipped ones, so slot indices stay
			// aligned with server_list. After this Add, Count is i + 1, and that value becomes the
			// clientKey that OnCheckServer turns back into index i.
			ServerInfoList.Add(default(MatchingServerInfo));
			// A cached region restricts probing to that region's servers; "none" means probe all
			// of them.
			if (CacheRegion != "none" && server_list[i].region != CacheRegion)
			{
				continue;
			}
			test_match.Init();
			test_match.Connect(server_list[i].ip, server_list[i].port, ServerInfoList.Count);
			while (true)
			{
				// Waits one frame per pass and pumps the probe client by hand, because the probe
				// is not driven by Update.
				yield return null;
				test_match.client.FrameMove();
				server_list[i].ping = int.MaxValue;
				if (test_match.IsConnectTimeout())
				{
					test_match.state = TCPClientConnectState.DontConnect;
					CacheMatchServerRegion.FailConnect();
					break;
				}
				if (test_match.state == TCPClientConnectState.LeftServer)
				{
					// Only a close with ErrorCode_CheckServer means the probe finished and its
					// slot was filled; any other close abandons this server.
					if (test_match.CloseReason != eErrorCode.ErrorCode_CheckServer)
					{
						break;
					}
					server_list[i].ping = ServerInfoList[i].ping;
					if (ServerInfoList[i].success && fastPingMs > ServerInfoList[i].ping)
					{
						fastPingMs = ServerInfoList[i].ping;
						curSelect = i;
					}
					break;
				}
				// This relies on the enum order. Any state ordered below Connected at this point
				// counts as a failed probe; a joined probe (Connected) waits for its answer.
				if (test_match.state < TCPClientConnectState.Connected)
				{
					CacheMatchServerRegion.FailConnect();
					break;
				}
				if (test_match.state == TCPClientConnectState.DontConnect || test_match.state == TCPClientConnectState.DontLogin)
				{
					CacheMatchServerRegion.FailConnect();
					break;
				}
			}
		}
		// Tears down the probe and clears its handlers before the real connection is made on this
		// instance.
		test_match.Clear();
		// Fallback when no probe completed with success: take the slot with the highest positive
		// point. If every point is 0, curSelect stays -1.
		if (curSelect == -1)
		{
			int num = 0;
			for (int j = 0; j < ServerInfoList.Count; j++)
			{
				if (ServerInfoList[j].point > num)
				{
					curSelect = j;
					num = ServerInfoList[j].point;
				}
			}
		}
		if (curSelect >= 0 && curSelect < server_list.Length && ServerInfoList.Count > curSelect)
		{
			NMLogSender.SelectMatchingServer(server_list, curSelect, CacheMatchServerRegion.GetCacheMatchServerRegion() != "none");
			CacheMatchServerRegion.CurrentRegion = server_list[curSelect].region;
			ServerInfoList.Clear();
			// ServerInfoList is emptied before Connect because the real client's serverIndex is -1
			// and it no longer uses the slots.
			Connect(server_list[curSelect].ip, server_list[curSelect].port);
		}
		else if (CacheRegion == "none")
		{
			ServerInfoList.Clear();
			state = TCPClientConnectState.DontConnect;
			Match match = MainSystem.ui.current as Match;
			if ((bool)match)
			{
				match.DoMatchingFailProc();
			}
		}
		else
		{
			// With a region filter that found nothing, the cache is invalidated and the whole list
			// is probed again from a new coroutine.
			Debug.LogWarning("Invalidate Cache Region Disabled.", null, LogFilter.SYSTEM);
			CacheMatchServerRegion.InvalidateCache();
			MainSystem.RunSceneCoroutine(SelectMatchingServerAsync(server_list));
		}
	}

	/// <summary>
	/// Measures from start_connect_time, which only the three-argument Connect sets, so it is
	/// meaningful for probes only.
	/// </summary>
	private bool IsConnectTimeout()
	{
		if (TimerManager.currServerTime - start_connect_time > (double)MainSystem.server.match_feature.connect_timeout)
		{
			return true;
		}
		return false;
	}

	public override void Disconnect()
	{
		ClearServerInfo();
		// The connection is closed only when one exists; otherwise only ClearServerInfo runs and
		// state is left as it was.
		if (client != null && client.HasServerConnection())
		{
			DisconnectImmediate();
		}
	}

	private void DisconnectImmediate()
	{
		if (client != null)
		{
			TCPClient_.Logging("[I] Disconnect. Matching Server");
			StopUpdatePing();
			client.Disconnect();
			state = TCPClientConnectState.Disconnected;
		}
	}

	/// <summary>
	/// Pumps the NetClient so its handlers run on this frame. The state comparison depends on the
	/// enum order, and the clear it triggers means the next Connect has to re-initialise.
	/// </summary>
	public override void Update()
	{
		if (client != null)
		{
			client.FrameMove();
			if (!IsConnecting && state < TCPClientConnectState.DontLogin)
			{
				Clear();
			}
		}
	}

	/// <summary>
	/// Fills the single reused request packet. Every field is assigned on every call so that
	/// nothing leaks over from an earlier mode.
	/// </summary>
	private void MakePacketMatchLogin()
	{
		m_pktMatchingRequest.usn = MainSystem.usn;
		m_pktMatchingRequest.current_version = 12;
		m_pktMatchingRequest.mode = (eMatchMode)MainSystem.level.mode;
		m_pktMatchingRequest.deck_id = MainSystem.user.CurrentDeckId;
		m_pktMatchingRequest.rematch_count = 0;
		m_pktMatchingRequest.is_free_matching = false;
		switch (MainSystem.level.mode)
		{
		// Clan battles authenticate with the clan's battle credentials instead of the user's own
		// hash and timestamp.
		case BattleEnum.Clan_Friendly_1vs1:
		case BattleEnum.Clan_Friendly_2vs2:
		case BattleEnum.Clan_Other_2vs2:
			m_pktMatchingRequest.hash = MainSystem.user.clanData.battleHash;
			m_pktMatchingRequest.time_stamp = MainSystem.user.clanData.battleTimestamp;
			m_pktMatchingRequest.battle_key = MainSystem.user.clanData.battleKey;
			m_pktMatchingRequest.team = MainSystem.user.clanData.battleTeam;
			break;
		case BattleEnum.Arcade_2vs2:
			if (MainSystem.user.arcade.withClanMatch)
			{
				m_pktMatchingRequest.hash = MainSystem.user.clanData.battleHash;
				m_pktMatchingRequest.time_stamp = MainSystem.user.clanData.battleTimestamp;
				m_pktMatchingRequest.battle_key = MainSystem.user.clanData.battleKey;
				m_pktMatchingRequest.team = MainSystem.user.clanData.battleTeam;
			}
			else
			{
				m_pktMatchingRequest.hash = MainSystem.user.Hash;
				m_pktMatchingRequest.time_stamp = MainSystem.user.Timestamp;
				m_pktMatchingRequest.battle_key = 0L;
				m_pktMatchingRequest.team = 0;
			}
			break;
		case BattleEnum.Arcade_TotalWar:
			// Total war ignores CurrentDeckId and picks a fixed deck id from the selected faction.
			m_pktMatchingRequest.deck_id = ((MainSystem.user.arcade.selectFaction != TeamType.Dark) ? 101 : 201);
			m_pktMatchingRequest.hash = MainSystem.user.Hash;
			m_pktMatchingRequest.time_stamp = MainSystem.user.Timestamp;
			m_pktMatchingRequest.battle_key = 0L;
			m_pktMatchingRequest.team = 0;
			break;
		case BattleEnum.On_1vs1:
			// Stored rematch info is used once and then cleared, so the next 1vs1 request falls
			// back to a normal request with the free-matching option.
			if (MainSystem.user.reMatchInfo != null)
			{
				PktReMatchInfo _reMatchInfo = MainSystem.user.reMatchInfo;
				m_pktMatchingRequest.hash = _reMatchInfo.hash;
				m_pktMatchingRequest.time_stamp = _reMatchInfo.time_stamp;
				m_pktMatchingRequest.battle_key = _reMatchInfo.battle_key;
				m_pktMatchingRequest.team = _reMatchInfo.team;
				m_pktMatchingRequest.rematch_count = _reMatchInfo.rematch_count;
				MainSystem.user.reMatchInfo = null;
			}
			else
			{
				m_pktMatchingRequest.hash = MainSystem.user.Hash;
				m_pktMatchingRequest.time_stamp = MainSystem.user.Timestamp;
				m_pktMatchingRequest.battle_key = 0L;
				m_pktMatchingRequest.team = 0;
				m_pktMatchingRequest.is_free_matching = DraveLioDK.GetBool("Option.FreeMatching", false);
				Debug.LogWarning("Request Free Matching:" + m_pktMatchingRequest.is_free_matching, null, LogFilter.SYSTEM);
			}
			break;
		default:
			m_pktMatchingRequest.hash = MainSystem.user.Hash;
			m_pktMatchingRequest.time_stamp = MainSystem.user.Timestamp;
			m_pktMatchingRequest.battle_key = 0L;
			m_pktMatchingRequest.team = 0;
			break;
		}
		StringBuilder stringBuilder = Debug.Append("[I] LoginToMatchingServer [").Append(DateTime.Now).Append(']')
			.AppendLine();
		stringBuilder.Append("hash: ").Append(m_pktMatchingRequest.hash).AppendLine();
		stringBuilder.Append("time_stamp: ").Append(m_pktMatchingRequest.time_stamp).AppendLine();
		stringBuilder.Append("current_version: ").Append(m_pktMatchingRequest.current_version).AppendLine();
		stringBuilder.Append("usn: ").Append(m_pktMatchingRequest.usn).AppendLine();
		stringBuilder.Append("mode: ").Append(m_pktMatchingRequest.mode).AppendLine();
		stringBuilder.Append("deck_id: ").Append(m_pktMatchingRequest.deck_id).AppendLine();
	}

	/// <summary>
	/// Moves to TryLogin before sending; OnLoginResult later moves the state to Login or DontLogin.
	/// </summary>
	public bool SendLogin()
	{
		if (!IsConnecting)
		{
			return false;
		}
		state = TCPClientConnectState.TryLogin;
		MakePacketMatchLogin();
		return cs_proxy.MatchingRequest(HostID.HostID_Server, RmiContext.ReliableSend, m_pktMatchingRequest);
	}

	public bool SendChangeDeck(int wantDeckId)
	{
		if (!IsConnecting)
		{
			return false;
		}
		return cs_proxy.MatchingChangeDeck(HostID.HostID_Server, RmiContext.ReliableSend, wantDeckId);
	}

	public bool SendMatchingCancel()
	{
		if (!IsConnecting)
		{
			return false;
		}
		// An arcade 2vs2 joined with a clan match also cancels the clan battle, but only when the
		// clan client is connected and the user has a clan.
		if (MainSystem.level.mode == BattleEnum.Arcade_2vs2 && MainSystem.user.arcade.withClanMatch)
		{
			MainSystem.user.arcade.withClanMatch = false;
			if (MainSystem.clanClient.IsConnecting && MainSystem.clanClient.HasClan)
			{
				MainSystem.clanClient.SendCancelBattle();
			}
		}
		// Set before the send and cleared only by Init or Clear; other code reads the public
		// field.
		isSendCancelMatch = true;
		return cs_proxy.MatchingCancel(HostID.HostID_Server, RmiContext.ReliableSend);
	}

	public bool SendMessageResult(int result)
	{
		if (!IsConnecting)
		{
			return false;
		}
		return cs_proxy.MessageResult(HostID.HostID_Server, RmiContext.ReliableSend, result);
	}

	public bool SendMatchingState()
	{
		if (!IsConnecting)
		{
			return false;
		}
		return cs_proxy.MatchingStatus(HostID.HostID_Server, RmiContext.ReliableSend);
	}

	public bool SendCheckServer(int clientKey, bool isRetry = false)
	{
		if (!IsConnecting)
		{
			return false;
		}
		return cs_proxy.CheckServer(HostID.HostID_Server, RmiContext.ReliableSend, clientKey, isRetry);
	}

	/// <summary>
	/// Always requests free matching enabled, whatever the local option is.
	/// </summary>
	public bool SendRequestFreeMatchingOption()
	{
		if (!IsConnecting)
		{
			return false;
		}
		Debug.LogWarning("SendRequestFreeMatchingOption: Always true", null, LogFilter.SYSTEM);
		return cs_proxy.MatchingFreeMatchingOption(HostID.HostID_Server, RmiContext.ReliableSend, is_free_matching: true);
	}

	/// <summary>
	/// For the normal client, onConnect fires on success and on failure, so subscribers must check
	/// state. A probe instead sends CheckServer, which does nothing if the join failed because
	/// SendCheckServer checks IsConnecting first.
	/// </summary>
	private void OnJoinServer(ErrorInfo info, ByteArray replyFromServer)
	{
		if (info.errorType == ErrorType.ErrorType_Ok)
		{
			state = TCPClientConnectState.Connected;
			TCPClient_.Logging($"[I] Connect success Matching Server [{server_ip}:{server_port}].");
			// Ping updates run only on the normal client, never on probes.
			if (serverIndex < 0)
			{
				StartUpdatePing();
			}
		}
		else
		{
			state = TCPClientConnectState.DontConnect;
			TCPClient_.Logging($"[E] Connect fail Matching Server [{server_ip}:{server_port}]. == [{info.errorType}]\n{info.comment}");
		}
		if (serverIndex < 0)
		{
			CacheMatchServerRegion.SuccessConnect();
			if (this.onConnect != null)
			{
				this.onConnect(this);
			}
		}
		else
		{
			SendCheckServer(serverIndex);
		}
	}

	private void OnLeaveServer(ErrorInfo error)
	{
		// A probe only records LeftServer; the probe loop in SelectMatchingServerAsync reads this
		// state together with CloseReason.
		if (serverIndex >= 0)
		{
			state = TCPClientConnectState.LeftServer;
			return;
		}
		StopUpdatePing();
		if (state == TCPClientConnectState.Disconnected || client == null)
		{
			return;
		}
		// After matching succeeded, the server dropping this connection is expected: the state
		// becomes Disconnected without raising onLeaveServer.
		if (isSuccedMatching)
		{
			state = TCPClientConnectState.Disconnected;
			return;
		}
		state = TCPClientConnectState.LeftServer;
		// Keeps a reason sent earlier through OnCloseReason; without one, the close is reported as
		// unknown.
		if (CloseReason == eErrorCode.ErrorCode_Ok)
		{
			CloseReason = eErrorCode.ErrorCode_Disconnect_Unknown;
		}
		TCPClient_.Logging($"[W] {TCPClient_.ProudNetErrorString(error.detailType)}");
		TCPClient_.Logging($"[I] Close Connect Matching Server [{server_ip}:{server_port}].");
		// The address is cleared only after it has been logged.
		server_ip = string.Empty;
		server_port = -1;
		if (this.onLeaveServer != null)
		{
			this.onLeaveServer(this, error);
		}
	}

	private void OnWarning(ErrorInfo error)
	{
		TCPClient_.Logging($"[W] {TCPClient_.ProudNetErrorString(error.errorType)}");
	}

	/// <summary>
	/// Disconnects, then sets Error; the order matters because Disconnect otherwise leaves state as
	/// Disconnected. Only the normal client shows the popup that returns to the title screen.
	/// </summary>
	private void OnError(ErrorInfo error)
	{
		TCPClient_.Logging($"[E] {TCPClient_.ProudNetErrorString(error.errorType)}");
		Disconnect();
		state = TCPClientConnectState.Error;
		if (serverIndex < 0)
		{
			DisableCameraEventScope.Clear();
			string text = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), error.GetErrorCode(ErrorGroup.MatchServer));
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, text, false, delegate
			{
				MainSystem.ReturnToTitle();
			});
		}
	}

	/// <summary>
	/// Same flow as OnError, but uses the generic unknown error code because an exception carries
	/// no ErrorInfo.
	/// </summary>
	private void OnException(HostID host_id, Exception e)
	{
		Debug.LogException(e, null);
		Disconnect();
		state = TCPClientConnectState.Exception;
		if (serverIndex < 0)
		{
			DisableCameraEventScope.Clear();
			string text = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), NetworkError.Unknown.GetErrorCode(ErrorGroup.MatchServer));
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, text, false, delegate
			{
				MainSystem.ReturnToTitle();
			});
		}
	}

	private void OnNoRMI(RmiID rmi_id)
	{
		TCPClient_.Logging($"[I] Rmi ID : {rmi_id}");
	}

	/// <summary>
	/// The null check keeps a second join from starting a second ping loop.
	/// </summary>
	private void StartUpdatePing()
	{
		TCPClient_.Logging("[I] Ping Start at Matching Server.");
		NetworkLatencyMonitor.Init();
		if (updatePingRoutine == null)
		{
			updatePingRoutine = MainSystem.RunSystemCoroutine(PeriodicSendPing());
		}
	}

	private void StopUpdatePing()
	{
		TCPClient_.Logging("[I] Ping Stop at Matching Server.");
		NetworkLatencyMonitor.Stop();
		if (updatePingRoutine != null)
		{
			MainSystem.KillSystemCoroutine(updatePingRoutine);
			updatePingRoutine = null;
		}
	}

	/// <summary>
	/// Sends one reliable ping about every second for as long as the proxy exists; StopUpdatePing
	/// kills the loop.
	/// </summary>
	private IEnumerator PeriodicSendPing()
	{
		float period = 1f;
		if (period < 1f)
		{
			period = 1f;
		}
		while (true)
		{
			if (cs_proxy != null)
			{
				cs_proxy.Ping(HostID.HostID_Server, RmiContext.ReliableSend, 0);
				NetworkLatencyMonitor.SendPing();
			}
			yield return MainSystem.WaitSystemCoroutine(period);
		}
	}

	/// <summary>
	/// Passes the latest round trip to the latency monitor and logs only the samples above the
	/// configured bad-speed latency.
	/// </summary>
	private bool OnPong(HostID remote, RmiContext rmi_context, double lastPingMs, double recentPingMs, int clientKey)
	{
		NetworkLatencyMonitor.SetLatestPong((float)lastPingMs);
		if (lastPingMs > (double)MainSystem.config.LantencySetting.BadSpeedLatency)
		{
			Debug.LogWarning(Debug.Append(TimeUtil.GetCurrentTimestamp()).Append(",LastPingMs:").Append(lastPingMs)
				.Append(",RecentPingMs")
				.Append(recentPingMs), null, LogFilter.SYSTEM);
		}
		return true;
	}

	private bool OnLoginResult(HostID remote, RmiContext rmiContext, eErrorCode result, Dictionary<int, int> waitingTime, long serverTime)
	{
		TCPClient_.Logging("[I] OnLoginResult");
		// A reconnect login counts as success. Both success codes store the server's waiting times
		// and server time.
		if (result == eErrorCode.ErrorCode_Ok || result == eErrorCode.ErrorCode_Login_Reconnect)
		{
			state = TCPClientConnectState.Login;
			waitingTimes = waitingTime;
			TimerManager.lastServerTime = serverTime;
			TCPClient_.Logging($"[I] Login success Matching Server [{server_ip}:{server_port}].");
		}
		else
		{
			state = TCPClientConnectState.DontLogin;
			TCPClient_.Logging($"[E] Login fail Matching Server [{server_ip}:{server_port}].");
			switch (result)
			{
			// The server refused the reconnect, so the stored reconnect state is dropped to stop
			// the client from trying it again.
			case eErrorCode.ErrorCode_Login_CannotReconnect:
				MainSystem.reconnect = null;
				MainSystem.isCurrentProcessReconnect = false;
				Debug.LogWarning("TCPClient::OnMatchingServerLoginResult::Reconnect", null, LogFilter.SYSTEM);
				break;
			case eErrorCode.ErrorCode_Login_GameEnd:
				TCPClient_.Logging("[I]  Game already finished.");
				break;
			}
			waitingTimes = null;
		}
		if (this.onLoginResult != null)
		{
			this.onLoginResult(this);
		}
		return true;
	}

	private bool OnConnectToServer(HostID remote, RmiContext rmiContext, string ip, int port, uint roomNumber, ulong matchIndex, string uuid)
	{
		TCPClient_.Logging("[I] OnConnectToServer");
		// Set before notifying subscribers so that a disconnect they trigger is already treated as
		// expected.
		isSuccedMatching = true;
		if (this.onConnectToServer != null)
		{
			this.onConnectToServer(this, ip, port, uuid);
		}
		return true;
	}

	private bool OnMatchedUserList(HostID remote, RmiContext rmiContext, List<PktMatchUserSimpleInfo> userList)
	{
		TCPClient_.Logging("[I] OnMatchedUserList");
		if (this.onMatchedUserList != null)
		{
			this.onMatchedUserList(this, userList);
		}
		return true;
	}

	private bool OnChangeDeckResult(HostID remote, RmiContext rmiContext, int result, Dictionary<int, int> waitingTime)
	{
		TCPClient_.Logging("[I] OnChangeDeckResult");
		// Result 1 is the only success path: it refreshes waitingTimes and shows a toast. Any
		// other result clears waitingTimes.
		if (result == 1)
		{
			waitingTimes = waitingTime;
			MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("MATCH_MSG_CHANGE_LEADER_2"), 2.5));
		}
		else
		{
			waitingTimes = null;
		}
		if (this.onChangeDeckResult != null)
		{
			this.onChangeDeckResult(this, result);
		}
		return true;
	}

	private bool OnMatchingCancelResult(HostID remote, RmiContext rmiContext, int result)
	{
		TCPClient_.Logging("[I] OnMatchingCancelResult");
		if (this.onMatchingCancelResult != null)
		{
			this.onMatchingCancelResult(this, result);
		}
		return true;
	}

	private bool OnMatchingStatusResult(HostID remote, RmiContext rmiContext, int result)
	{
		TCPClient_.Logging("[I] OnMatchingStatusResult");
		return true;
	}

	/// <summary>
	/// Stores the reason for OnLeaveServer and for the probe loop, where ErrorCode_CheckServer
	/// marks a finished probe.
	/// </summary>
	private bool OnCloseReason(HostID remote, RmiContext rmi_context, eErrorCode reason)
	{
		TCPClient_.Logging($"[W] OnCloseReason:{reason.ToString()}");
		CloseReason = reason;
		return true;
	}

	/// <summary>
	/// Scores one probed server as a load factor times a latency factor. For example, max 1000 and
	/// user_ratio 0.5 give a threshold of 500; 750 users gives a load of 100 - 250*100/500 = 50.
	/// With a latency limit of 0.1 s, a ping of 0.05 s gives a latency factor of 100 + 50 = 150, so
	/// the point is 7500, while a ping of 0.3 s gives 100 - 20 = 80.
	/// </summary>
	private bool OnCheckServer(HostID remote, RmiContext rmi_context, int currentUserCount, int maxUserCount, double lastPingSec, double recentPingSec, int clientKey)
	{
		TCPClient_.Logging("[I] OnCheckServer");
		// clientKey is the slot count at probe time, that is the index plus one.
		int index = clientKey - 1;
		// MatchingServerInfo is a struct, so this is a copy; every path writes it back through the
		// list indexer.
		MatchingServerInfo value = ServerInfoList[index];
		// A full server is recorded as failed with a point of 0, so neither selection pass can
		// choose it.
		if (currentUserCount >= maxUserCount)
		{
			value.point = 0;
			value.success = false;
			value.ping = (int)(lastPingSec * 1000.0);
			value.userCnt = currentUserCount;
			ServerInfoList[index] = value;
			return true;
		}
		int num = 0;
		int num2 = 0;
		int num3 = Mathf.Max(1, (int)((float)maxUserCount * MainSystem.server.match_feature.user_ratio));
		if (num3 > currentUserCount)
		{
			num = 100;
		}
		else
		{
			num = 100 - (currentUserCount - num3) * 100 / (maxUserCount - num3);
			num = Mathf.Max(0, num);
		}
		if (lastPingSec <= (double)MainSystem.server.match_feature.latency)
		{
			num2 = 100 + (int)(((double)MainSystem.server.match_feature.latency - lastPingSec) * 1000.0);
		}
		else
		{
			num2 = 100 - (int)((lastPingSec - (double)MainSystem.server.match_feature.latency) * 100.0);
			num2 = Mathf.Max(0, num2);
		}
		value.point = num * num2;
		value.success = true;
		// A load factor of 0 marks the server as failed even when its latency is good.
		if (num == 0)
		{
			value.success = false;
		}
		value.ping = (int)(lastPingSec * 1000.0);
		value.userCnt = currentUserCount;
		ServerInfoList[index] = value;
		return true;
	}

	/// <summary>
	/// Per-server probe result. The default value (success false, point 0, ping 0) stays in any
	/// slot whose server was skipped or never answered.
	/// </summary>
	private struct MatchingServerInfo
	{
		public bool success;

		public int point;

		public int ping;

		public int userCnt;
	}
}
