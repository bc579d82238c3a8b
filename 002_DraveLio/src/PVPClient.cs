/*
 * Keeps the match's connection to the game room server over a Proud NetClient, with a peer-to-peer
 * group used for loading progress and ping sharing. Init builds the client, its proxies and stubs
 * and binds every callback. Connect starts an attempt that OnJoinServer completes, and
 * OnJoinServer then starts a once-per-second ping loop. Outgoing requests go through guarded Send
 * methods, and incoming RMIs reach the stub handlers during Update's FrameMove. The entity create,
 * update and destroy handlers either queue into the shared PacketBuffer or apply to UnitManager at
 * once, depending on its mode. Shared state is the connection state field, CloseReason,
 * p2p_group_id and the PacketBuffer mode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Nettention.Proud;
using TordeVia;

public class PVPClient : TCPClientBase
{
	/// <summary>
	/// Proxy sends client-to-server RMIs and the stub receives server-to-client RMIs; Init creates
	/// both and Clear nulls them.
	/// </summary>
	private GameRoomServerC2S.Proxy				cs_proxy = null;
	private GameRoomServerS2C.Stub				cs_stub = null;

	/// <summary>
	/// Proxy and stub for the peer-to-peer group; only MyPing is bound on the stub.
	/// </summary>
	private GameRoomServerC2C.Proxy				p2p_proxy = null;
	private GameRoomServerC2C.Stub				p2p_stub = null;
	/// <summary>
	/// Target for the P2P sends, set by OnP2PMemberJoin; until the first join arrives it stays
	/// HostID_None.
	/// </summary>
	private Nettention.Proud.HostID           	p2p_group_id = HostID.HostID_None;

	/// <summary>
	/// Handle of the running ping coroutine; null means no loop is running, which StartUpdatePing
	/// checks so a second loop is never started.
	/// </summary>
	private SWCoroutine					updatePingRoutine;

	public override global::ServerType ServerType => global::ServerType.GameroomServer;
	
	public override void Init()
	{
		// Drops any previous client and proxies first, so a repeated Init never reuses a stale
		// connection.
		Clear();
		state = TCPClientConnectState.NotConnect;
		CloseReason = eErrorCode.ErrorCode_Ok;
		client = new NetClient();

		// Callbacks must be bound before Connect, because the join result and any errors arrive
		// only through these handlers.
		client.JoinServerCompleteHandler = OnJoinServer;
		client.LeaveServerHandler = OnLeaveServer;
		client.ErrorHandler = OnError;
		client.ExceptionHandler = OnException;
		client.WarningHandler = OnWarning;
		client.NoRmiProcessedHandler = OnNoRMI;

		client.P2PMemberJoinHandler = OnP2PMemberJoin;
		client.P2PMemberLeaveHandler = OnP2PMemberLeave;
		client.ChangeP2PRelayStateHandler = OnChangeP2PRelayState;

		cs_proxy = new GameRoomServerC2S.Proxy();
		cs_stub = new GameRoomServerS2C.Stub();
		p2p_proxy = new GameRoomServerC2C.Proxy();
		p2p_stub = new GameRoomServerC2C.Stub();

		cs_stub.LoginResult = OnLoginResult;
		cs_stub.Pong = OnPong;

		cs_stub.Demo_StartGame = OnDemoStartGame;
		cs_stub.LoadLevel = OnLoadLevel;
		cs_stub.InvalidGameRoom = OnInvalidGameRoom;
		
		cs_stub.ResultGoodNotify = OnReceiveGoodPointNotify;
		cs_stub.ResultGoodResult = OnReceiveGoodPoint;

		cs_stub.GameOverDetail = OnGameOverDetail;

		cs_stub.JoinRoomResult = OnGameRoomJoin;
		cs_stub.JoinNewPlayerNotify = OnGamePlayerJoin;
		cs_stub.ExitRoomNotify = OnGameRoomExit;

		cs_stub.PingAlarmNotify = OnPingAlarmNotify;

		cs_stub.IntroStart = OnIntroStartFromServer;

		cs_stub.GameRoomStatus = OnGameRoomStatus;

		cs_stub.AiCreateEntity = OnAiCreateEntity;
		cs_stub.AiUpdateEntity = OnAiUpdateEntity;
		cs_stub.AiDestroyEntity = OnAiDestroyEntity;

		cs_stub.ReconnectData = OnReconnectEntityList;

		cs_stub.LevelResourceData = OnLevelResourceData;

		cs_stub.CloseReason = OnCloseReason;

		cs_stub.EmotionAlarmNotify = OnEmotion;

		cs_stub.GameOver_WatchUser = OnGameOverObserver;

		// Rematch handlers are inline delegates that log and pass only the payload on; returning
		// true marks the RMI as handled.
		cs_stub.ReMatch_Request = delegate (HostID remote, RmiContext rmiContext, long usn)
		{
			TCPClient_.Logging("[i] OnReMatchRequest");
			OnReMatchRequest(usn);
			
			return true;
		};

		cs_stub.ReMatch_Response = delegate (HostID remote, RmiContext reiContext, long usn, bool isApply)
		{
			TCPClient_.Logging("[i] onReMatchResponse");
			OnReMatchResponse(isApply, usn);
		
			return true;
		};

		cs_stub.ReMatch_MatchingServerInfo = delegate (HostID remote, RmiContext rmiContext, PktReMatchInfo matchInfo)
		{
			TCPClient_.Logging("[I] OnReMatchServerInfo");
			OnReMatchServerInfo(matchInfo);
			return true;
		};

		p2p_stub.MyPing = OnMyPing;

		// Proxies and stubs only send and receive once attached to the client.
		client.AttachProxy(cs_proxy);
		client.AttachProxy(p2p_proxy);
		client.AttachStub(cs_stub);
		client.AttachStub(p2p_stub);
	}

	/// <summary>
	/// Nulls the client and all four RMI objects, then clears the base. Update calls this whenever
	/// IsConnecting is false, so after a drop Init must run again before Connect can do anything.
	/// </summary>
	private void Clear()
	{
		client = null;
		cs_proxy = null;
		cs_stub = null;
		p2p_proxy = null;
		p2p_stub = null;
		base.Clear();
	}
	
	public override void Connect(string ip, int port)
	{
		// Without Init there is no client, so the attempt fails at once and is reported through
		// OnConnect below.
		if (client == null)
		{
			state = TCPClientConnectState.DontConnect;
		}
		else
		{
			// Closes any existing link and empties the packet buffer, so queued entity packets
			// from an earlier session are never replayed into a new one.
			Disconnect();
			PacketBuffer.StreamClear();
			PacketBuffer.CloseBuffer();

			state = TCPClientConnectState.TryConnecting;

			server_ip = ip;
			server_port = port;

			NetConnectionParam connectParam = new NetConnectionParam();
			connectParam.serverIP = server_ip;
			// The port is narrowed to ushort; a value above 65535 wraps, for example 70000 becomes
			// 4464.
			connectParam.serverPort = (ushort)server_port;
			connectParam.protocolVersion = TCPClient_.protocol_version;

			try
			{
				// A true result only means the attempt started; success or failure arrives later
				// in OnJoinServer, which also calls OnConnect.
				if (!client.Connect(connectParam))
				{
					state = TCPClientConnectState.DontConnect;
				}
			}
			catch(Exception e)
			{
				Debug.LogError(e.ToString());
				state = TCPClientConnectState.DontConnect;
			}
		}

		// Failures found here call OnConnect at once, so callers hear the outcome on both the
		// immediate and the asynchronous path.
		if (state == TCPClientConnectState.DontConnect)
		{
			OnConnect();
			TCPClient_.Logging(string.Format("[E] Connect fail [{0}:{1}].", server_ip, server_port));
		}
	}

	public override void Disconnect()
	{
		// Acts only while a server connection exists. Setting Disconnected lets OnLeaveServer
		// recognise a close made here and skip the base leave notification.
		if (client != null && client.HasServerConnection())
		{
			TCPClient_.Logging("[I] Disconnect. PVP Server");
			StopUpdatePing();

			client.Disconnect();
			state = TCPClientConnectState.Disconnected;
		}
	}

	public override void Update()
	{
		if (client == null) return;
		// FrameMove is where the Proud client delivers queued events and RMIs, so every handler
		// below runs inside this call.
		client.FrameMove();
		if (IsConnecting)
		{
			// Buffered entity packets drain only in Processing mode, paced by the frame delta. In
			// Open mode they only accumulate.
			if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferProcessing)
			{
				PacketBuffer.UpdateConsume(TimerManager.deltaTime);
			}
		}
		else Clear();
	}
	/* server rmi calls */
	public bool SendLogin()
	{
		// Login needs an established connection; the answer arrives in OnLoginResult, which moves
		// state to Login or DontLogin.
		if (!IsConnecting) return false;

		state = TCPClientConnectState.TryLogin;

		string timestamp = MainSystem.user.Timestamp;
		string nick = MainSystem.user.Nick;
		string hash = MainSystem.user.Hash;
		// The reconnect flag goes out as 1 or 0, and the same MainSystem.reConnectGame flag
		// decides in OnLoginResult whether the packet buffer opens.
		int isReconnect = MainSystem.reConnectGame ? 1 : 0;

		TCPClient_.Logging("[I] Send Login");
		return cs_proxy.LoginByHash(HostID.HostID_Server, RmiContext.ReliableSend, hash, MainSystem.usn, nick, timestamp, 12, isReconnect);
	}


	/// <summary>
	/// Observer login sends the room number and the user being watched. Unlike SendLogin it leaves
	/// state unchanged.
	/// </summary>
	public bool SendLoginByObserver()
	{
		if (!IsConnecting) return false;

		string timestamp = MainSystem.user.Timestamp;
		string nick = MainSystem.user.Nick;
		string hash = MainSystem.user.Hash;
		long userKey = MainSystem.usn;
		uint roomNumber = MainSystem.observerInfo.roomNumber;
		long joinRoomTargetUsn = MainSystem.observerInfo.joinRoomTargetUsn;


		NMLogSender.ObserverJoinStatus("SendPvPLogin", "req");

		return cs_proxy.LoginByWatch(
			HostID.HostID_Server,
			RmiContext.ReliableSend,
			hash,
			timestamp,
			12,
			userKey,
			nick,
			roomNumber,
			joinRoomTargetUsn
		);
	}

	/// <summary>
	/// Each request method below returns false without sending when IsConnecting is false.
	/// Otherwise it returns the proxy's result for a reliable send to the server.
	/// </summary>
	public override bool SendRequestCreateEntity(int parentId, int entity_flag, float x, float y, float z, float dirX, float dirY, float dirZ, ulong usn)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.AiCreateEntity(HostID.HostID_Server, RmiContext.ReliableSend, parentId, entity_flag, x, y, z, dirX, dirY, dirZ, usn);
	}

	public bool SendRequestUpdateEntity(int entityId, int update_property, ByteArray buf)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.AiUpdateEntity(HostID.HostID_Server, RmiContext.ReliableSend, entityId, update_property, buf);
	}

	/// <summary>
	/// The RMI takes skillId before the coordinates, so the arguments are reordered here; skillId
	/// defaults to -1.
	/// </summary>
	public override bool SendRequestPathfindEntity(int entityId, float x, float y, float z, int SmartArea, int skillId = -1)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.AiGoPosition(HostID.HostID_Server, RmiContext.ReliableSend, entityId, skillId, x, y, z, SmartArea);
	}

	public override bool SendRequestDeltaMove(int entityId, float x, float y, float z)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.AiDeltaMove(HostID.HostID_Server, RmiContext.ReliableSend, entityId, x, y, z);
	}

	public override bool SendRequestSquadFormation(int entityId, int doFormation)
	{
		if (!IsConnecting) return false;

		return cs_proxy.AiSquadFormation(HostID.HostID_Server, RmiContext.ReliableSend, entityId, doFormation);
	}

	public override bool SendRequestAttackToTarget(int attackerId, int defnederId, int skillId = -1)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.AiAttackToTarget(HostID.HostID_Server, RmiContext.ReliableSend, attackerId, defnederId, skillId);
	}

	public bool SendRequestReviveEntity(int entityId)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.AiReviveEntity(HostID.HostID_Server, RmiContext.ReliableSend, entityId);
	}

	public override bool SendRequestWakeupEntity(int entityId)
	{
		if (!IsConnecting) return false;

		return cs_proxy.AiWakeupEntity(HostID.HostID_Server, RmiContext.ReliableSend, entityId);
	}

	public override bool SendRequestFinishSkillEntity(int entityId, int skillId)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.AiFinishSkillEntity(HostID.HostID_Server, RmiContext.ReliableSend, entityId, skillId);
	}

	public override bool SendRequestCastSkill(int skillId, int casterId, int targetId)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.UseSkill(HostID.HostID_Server, RmiContext.ReliableSend, skillId, casterId, targetId);
	}

	/// <summary>
	/// Overload for a skill aimed at a position instead of a target entity; it maps to the
	/// UsePositionSkill RMI.
	/// </summary>
	public override bool SendRequestCastSkill(int skillId, int casterId, float x, float y, float z, int isAutoPosition)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.UsePositionSkill(HostID.HostID_Server, RmiContext.ReliableSend, skillId, casterId, x, y, z, isAutoPosition);
	}

	public override bool SendRequestActivateAiCard(ulong usn, bool onoff)
	{
		if (!IsConnecting) return false;

		return cs_proxy.ActivateAiCard(HostID.HostID_Server, RmiContext.ReliableSend, usn, onoff);
	}

	public override bool SendRequestActivatePlayerAiControl(ulong usn, bool onoff)
	{
		if (!IsConnecting) return false;

		return cs_proxy.ActivatePlayerAiControl(HostID.HostID_Server, RmiContext.ReliableSend, usn, onoff);
	}

	public override bool SendRequestActivatePlayerAiCard(ulong usn, bool onoff)
	{
		if (!IsConnecting) return false;

		return cs_proxy.ActivatePlayerAiCard(HostID.HostID_Server, RmiContext.ReliableSend, usn, onoff);
	}

	public override bool SendRequestSkillCastMode(int casterId, int mode)
	{
		if (!IsConnecting) return false;

		return cs_proxy.AiPlayerSkillMode(HostID.HostID_Server, RmiContext.ReliableSend, casterId, mode);
	}

	public bool SendRequestResultGood(long usnTo)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.ResultGood(HostID.HostID_Server, RmiContext.ReliableSend, usnTo);
	}

	public bool SendRequestPingAlarm(int faction, float x, float y, float z)
	{
		if (!IsConnecting) return false;
		
		return cs_proxy.PingAlarm(HostID.HostID_Server, RmiContext.ReliableSend, faction, -1, x, y, z);
	}
	/* p2p rmi calls */
	public bool SendLoadingProgress(int percent)
	{
		if(!IsConnecting) return false;
		return p2p_proxy.LoadingProgress(p2p_group_id, RmiContext.ReliableSend, MainSystem.usn, percent);
	}
	/// <summary>
	/// Sent to the server through cs_proxy, with an extra observer status log when watching.
	/// </summary>
	public override bool SendResourceLoadingComplete()
	{
		if(!IsConnecting) return false;

		if (MainSystem.IsObserver)
		{
			NMLogSender.ObserverJoinStatus("SendResourceLoadingComplete", "req");

		}
		return cs_proxy.Demo_LoadingComplete(HostID.HostID_Server, RmiContext.ReliableSend);
	}

	public override bool SendIntroComplete()
	{
		if (!IsConnecting) return false;

		if (MainSystem.IsObserver)
		{
			NMLogSender.ObserverJoinStatus("SendIntroComplete", "req");
		}
		return cs_proxy.IntroComplete(HostID.HostID_Server, RmiContext.ReliableSend);
	}
	public bool SendEmoticon(int iEmoticon)
	{
		if (!IsConnecting) return false;

		return cs_proxy.EmotionAlarm(HostID.HostID_Server, RmiContext.ReliableSend, iEmoticon);
	}

	/// <summary>
	/// Asks for the full entity snapshot, which arrives in OnReconnectEntityList.
	/// </summary>
	public bool SendRequestAllEntityList()
	{
		if(!IsConnecting) return false;

		if (MainSystem.IsObserver)
		{
			NMLogSender.ObserverJoinStatus("SendRequestAllEntityList", "req");
		}

		return cs_proxy.RequestAllEntityList(HostID.HostID_Server, RmiContext.ReliableSend);
	}

	public override bool SendGameRoomStatus()
	{
		if(!IsConnecting) return false;

		if (MainSystem.IsObserver)
		{
			NMLogSender.ObserverJoinStatus("SendGameRoomStatus", "req");
		}

		return cs_proxy.GameRoomStatus(HostID.HostID_Server, RmiContext.ReliableSend);
	}

	public override bool SendRequestGameOver()
	{
		if (!IsConnecting) return false;
		return cs_proxy.RequestGameOver(HostID.HostID_Server, RmiContext.ReliableSend);
	}

	public bool SendReMatchRequest()
	{
		if (!IsConnecting) return false;
		return cs_proxy.ReMatch_Request(HostID.HostID_Server, RmiContext.ReliableSend);
	}

	public bool SendReMatchResponse(bool isApply)
	{
		if (!IsConnecting) return false;
		return cs_proxy.ReMatch_Response(HostID.HostID_Server, RmiContext.ReliableSend, isApply);
	}
	/* client.Event handler */
	private void OnJoinServer(ErrorInfo info, ByteArray replyFromServer)
	{
		// The ping loop starts only on a successful join. OnConnect runs on both outcomes, after
		// state is set, so listeners can read the result.
		if (info.errorType == ErrorType.ErrorType_Ok)
		{
			state = TCPClientConnectState.Connected;
			TCPClient_.Logging(string.Format("[I] Connect success PVP Server [{0}:{1}].", server_ip, server_port));

			StartUpdatePing();
		}
		else
		{
			state = TCPClientConnectState.DontConnect;
			TCPClient_.Logging(string.Format("[E] Connect fail PVP Server [{0}:{1}]. == [{2}]", server_ip, server_port, info.errorType));
		}
		OnConnect();
	}

	private void OnLeaveServer(ErrorInfo error)
	{
		// Stops the repeating LatencyLog invoke that OnDemoStartGame schedules, when that feature
		// is on and a Game screen is current.
		if(MainSystem.server.ping_log_feature.yn)
		{
			var game = MainSystem.ui.current as Game;
			if (game != null && game.IsInvoking("LatencyLog"))
			{
				game.CancelInvoke("LatencyLog");
			}
		}
		
		StopUpdatePing();
		// A close started by Disconnect, or one after Clear, is only logged. The base leave
		// handling below runs only for drops this client did not request.
		if (state == TCPClientConnectState.Disconnected || client == null)
		{
			TCPClient_.Logging(string.Format("[W] {0}", TCPClient_.ProudNetErrorString(error.detailType)));
			return;
		}

		state = TCPClientConnectState.LeftServer;
		
		// A reason sent earlier through OnCloseReason is kept. Only when none arrived is the close
		// marked unknown.
		if((int)CloseReason == (int)eErrorCode.ErrorCode_Ok)
		{
			CloseReason = eErrorCode.ErrorCode_Disconnect_Unknown;
		}
		

		base.OnLeaveServer(error);
		
		TCPClient_.Logging(string.Format("[W] {0}", TCPClient_.ProudNetErrorString(error.detailType)));
		TCPClient_.Logging(string.Format("[I] Close Connect PVP Server [{0}:{1}].", server_ip, server_port));
	}

	private void OnWarning(ErrorInfo error)
	{
		TCPClient_.Logging(string.Format("[W] {0}", TCPClient_.ProudNetErrorString(error.errorType)));
	}
	
	/// <summary>
	/// Proud errors end the session: the client disconnects, the state becomes Error and a popup
	/// offers only a return to the title screen.
	/// </summary>
	private void OnError(ErrorInfo error)
	{
		TCPClient_.Logging(string.Format("[E] {0}", TCPClient_.ProudNetErrorString(error.errorType)));
		Disconnect();
		state = TCPClientConnectState.Error;
		DisableCameraEventScope.Clear();

		string errorMessage = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"), error.GetErrorCode(ErrorGroup.PVPServer));
		MainSystem.ui.main.Popup.CreatePopup(
			AlertEnum.OK,
			errorMessage,
			false,
			() => MainSystem.ReturnToTitle());
	}

	/// <summary>
	/// Exceptions take the same path as errors but report a generic unknown network error code.
	/// </summary>
	private void OnException(HostID host_id, Exception e)
	{
		Debug.LogException(e);
		Disconnect();
		state = TCPClientConnectState.Exception;
		DisableCameraEventScope.Clear();
		string errorMessage = string.Format(StringTable.Get("NETWORK_ERROR_DESCRIPTION"),
			(NetworkError.Unknown).GetErrorCode(ErrorGroup.PVPServer));

		MainSystem.ui.main.Popup.CreatePopup(
			AlertEnum.OK,
			errorMessage,
			false,
			() => MainSystem.ReturnToTitle());
	}

	private void OnNoRMI(RmiID rmi_id)
	{
		TCPClient_.Logging(string.Format("[I] Rmi ID : {0}", rmi_id));
	}

	/// <summary>
	/// Each join overwrites the stored group id, so P2P sends always target the most recently
	/// reported group.
	/// </summary>
	private void OnP2PMemberJoin(HostID memberHostID, HostID groupHostID, int memberCount, ByteArray customField)
	{
		p2p_group_id = groupHostID;
		TCPClient_.Logging(string.Format("[I] OnP2PMemberJoin : group = {0}, member {1}", groupHostID, memberHostID));
	}

	private void OnP2PMemberLeave(HostID memberHostID, HostID groupHostID, int memberCount)
	{
		TCPClient_.Logging(string.Format("[I] OnP2PMemberLeave : {0} count : {1}", groupHostID, memberHostID));
	}

	private void OnChangeP2PRelayState(HostID remoteHostID, ErrorType reason)
	{
		TCPClient_.Logging(string.Format("[I] OnChangeP2PRelayState : {0} - {1}", remoteHostID, TCPClient_.ProudNetErrorString(reason)));
	}

	void StartUpdatePing()
	{
		TCPClient_.Logging("[I] Ping Start at PvP Server.");

		// The latency monitor restarts on every call, but the coroutine is created only when none
		// is running.
		NetworkLatencyMonitor.Init();

		if (updatePingRoutine == null)
		{
			updatePingRoutine = MainSystem.RunSystemCoroutine(PeriodicSendPing());
		}
	}

	void StopUpdatePing()
	{
		TCPClient_.Logging("[I] Ping Stop at PvP Server.");

		// The monitor stops even when no coroutine exists, so this is harmless to call more than
		// once, as the leave and game-over paths do.
		NetworkLatencyMonitor.Stop();

		if (updatePingRoutine != null)
		{
			MainSystem.KillSystemCoroutine(updatePingRoutine);
			updatePingRoutine = null;
		}
	}

	IEnumerator PeriodicSendPing()
	{
		// The period is fixed at one second; the check below only keeps it from going under one
		// second.
		float period = 1.0f;

		if (period < 1f)
		{
			period = 1.0f;
		}

		while (true)
		{
			// After Clear nulls the proxy, the loop keeps waiting without sending until
			// StopUpdatePing kills it.
			if (cs_proxy != null)
			{
				cs_proxy.Ping(HostID.HostID_Server, RmiContext.ReliableSend, 0);
				NetworkLatencyMonitor.SendPing();
			}

			yield return MainSystem.WaitSystemCoroutine(period);
		}
	}

	// stub calls
	private bool OnPong(HostID remote, RmiContext rmiContext, double lastPingMs, double recentPingMs, int clientKey)
	{
		// Each server pong is relayed to the P2P group so other players can show this player's
		// latency, and it also feeds the local latency monitor.
		p2p_proxy.MyPing(p2p_group_id, RmiContext.ReliableSend, MainSystem.usn, lastPingMs);
		
		NetworkLatencyMonitor.SetLatestPong((float)lastPingMs);

		// Only pongs slower than the configured bad-speed threshold are logged, with a timestamp
		// and both ping values.
		if(lastPingMs > MainSystem.config.LantencySetting.BadSpeedLatency)
		{
			Debug.LogWarning(Debug.Append(TimeUtil.GetCurrentTimestamp()).Append(",LastPingMs:").Append(lastPingMs).Append(",RecentPingMs").Append(recentPingMs), null, LogFilter.SYSTEM);
		}
		return true;
	}

	bool OnLoginResult(HostID remote, RmiContext rmiContext, eErrorCode result)
	{
		TCPClient_.Logging("[I] OnLoginResult");
		if (result == eErrorCode.ErrorCode_Ok)
		{
			state = TCPClientConnectState.Login;
			TCPClient_.Logging(string.Format("[I] Login success PVP Server [{0}:{1}].", server_ip, server_port));

			// On a reconnect the buffer opens, so entity packets that arrive before the snapshot
			// in OnReconnectEntityList are queued rather than applied to missing units.
			if (MainSystem.reConnectGame)
			{
				PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferOpen;
			}
		}
		else
		{
			state = TCPClientConnectState.DontLogin;
			TCPClient_.Logging(string.Format("[I] Login fail PVP Server [{0}:{1}].", server_ip, server_port));
			if(result == eErrorCode.ErrorCode_Login_GameEnd)
			{
				TCPClient_.Logging("[I]Game  already finished.");
			}
		}

		OnLoginResult(result);
		return true;
	}

	bool OnDemoStartGame(HostID remote, RmiContext rmiContext, float timeScale, string gameKey, long serverTime)
	{
		TCPClient_.Logging("[I] OnDemoStartGame");
		if (MainSystem.server.ping_log_feature.yn)
		{
			var game = MainSystem.ui.current as Game;
			if (game != null)
			{
				// Starts LatencyLog after start_log seconds and repeats it every leave_freq
				// seconds; the leave and game-over handlers cancel it.
				game.InvokeRepeating("LatencyLog",
					(float)MainSystem.server.ping_log_feature.start_log, 
					(float)MainSystem.server.ping_log_feature.leave_freq);
			}
		}
		
		if(MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_DemoStartGame(timeScale);
		}

		// The server time is stored before the start is forwarded, so start handling can read it.
		TimerManager.lastServerTime = serverTime;

		// With no start listener registered yet, the start is kept in gameStartInfo and marked
		// ready so it can be run later.
		if (IsNull_onStartGame() == false)
		{
			base.OnStartGame(timeScale, gameKey);
		}
		else
		{
			TCPClient_.Logging("[I] Delay DemoStartGame");

			MainSystem.gameStartInfo.isReadyPvPGame = true;
			MainSystem.gameStartInfo.KeepStartPvPGame(timeScale, gameKey);
		}

		return true;
	}

	bool OnLoadLevel(HostID remote, RmiContext rmi_conetext, int level, int stageId)
	{
		if(MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_LoadLevel(level, MainSystem.level.mode);
		}

		// Opening a closed buffer here makes entity packets that arrive during level loading queue
		// instead of reaching units that may not exist yet.
		if(PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferClose)
		{
			PacketBuffer.Mode = PacketBuffer.PackBufferMode.PacketBufferOpen;
		}
		
		TCPClient_.Logging("[I] OnLoadLevel");
		OnLoadLevel(level, stageId);
		return true;
	}

	bool OnReceiveGoodPoint(HostID remote, RmiContext rmi_context, eErrorCode result, long uidTo)
	{
		TCPClient_.Logging("[I] OnResultGoodResult");
		OnReceiveGoodPoint(result, uidTo);
		return true;
	}

	bool OnReceiveGoodPointNotify(HostID remote, RmiContext rmi_context, long uidFrom, long uidTo)
	{
		TCPClient_.Logging("[I] OnResultGoodNotify");
		OnReceiveGoodPointNotify(uidFrom, uidTo);
		return true;
	}

	bool OnGameOverDetail(HostID remote, RmiContext rmi_context, string detail, List<PktLeaderBattleRecord> leaderBattleRecord, PktAiLevelInfo aiLevelInfo, int reMatchCnt, string uuid)
	{
		TCPClient_.Logging("[I] OnGameOverDetail");

		if (MainSystem.server.ping_log_feature.yn)
		{
			var game = MainSystem.ui.current as Game;
			if(game != null && game.IsInvoking("LatencyLog"))
			{
				game.CancelInvoke("LatencyLog");
			}
		}
		
		// Pinging stops before game-over handling, so no pings go out while the result screen is
		// shown.
		StopUpdatePing();

		if (MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_GameOver_byClient(detail, leaderBattleRecord);
		}
		OnGameOver(detail, leaderBattleRecord, aiLevelInfo, reMatchCnt, uuid);
		return true;
	}
	/* p2p stub calls */
	bool OnMyPing(HostID remote, RmiContext rmiContext, long uid, double seconds)
	{
		// The peer's value is treated as seconds and stored in milliseconds, for example 0.05
		// becomes 50. Unknown uids are skipped, but the event is still forwarded.
		PlayerData p = UnitManager.GetPlayerData(uid);
		if(p != null)
		{
			p.ping = (int)(seconds * 1000.0);
		}
		OnMyPing(uid, seconds);
		return true;
	}

	bool OnEmotion(HostID remote, RmiContext rmiContext, long uid, int type)
	{
		TCPClient_.Logging("[I] OnEmotion");
		if(MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_EmotionAlarm(uid, type);
		}
		OnEmotion(uid, type);
		return true;
	}

	bool OnGameOverObserver(HostID remote, RmiContext rmiContext, int winFaction, List<PktLeaderBattleRecord> leaderBattleRecord, string uuid)
	{
		TCPClient_.Logging("[I] OnGameOverObserver");

		if (MainSystem.server.ping_log_feature.yn)
		{
			var game = MainSystem.ui.current as Game;
			if(game != null && game.IsInvoking("LatencyLog"))
			{
				game.CancelInvoke("LatencyLog");
			}
		}
		
		StopUpdatePing();

		OnGameOverObserver(winFaction, leaderBattleRecord, uuid);
		return true;
	}

	bool OnGameRoomJoin(HostID remote, RmiContext rmiContext, eErrorCode result, PktRoomInfo room_info, List<PktRoomUserInfo> room_user_list)
	{
		TCPClient_.Logging("[I] OnGameRoomJoin");

		// The result code and room_info are not checked here; every listed user is added through
		// AddPlayerData.
		for (int i = 0; i < room_user_list.Count; i++)
		{
			PktRoomUserInfo _info = room_user_list[i];
			AddPlayerData(_info);
		}

		return true;
	}

	bool OnGamePlayerJoin(HostID remote, RmiContext rmiContext, PktRoomUserInfo new_player_info)
	{
		TCPClient_.Logging("[I] OnGamePlayerJoin");

		PlayerData playerData = UnitManager.GetPlayerData(new_player_info.uid);
		bool isRejoin = false;
		// A uid that is already known counts as a rejoin: its escaped flag clears and no second
		// record is created.
		if (playerData == null)
		{
			playerData = AddPlayerData(new_player_info);
		}
		else
		{
			playerData.isEscaped = false;
			isRejoin = true;
		}

		OnGamePlayerJoin(playerData, isRejoin);
		return true;
	}

	bool OnGameRoomExit(HostID remote, RmiContext rmiContext, long exi_uid)
	{
		TCPClient_.Logging("[I] OnGameRoomExit");

		OnGameRoomExit(exi_uid);

		return true;
	}

	bool OnPingAlarmNotify(HostID remote, RmiContext rmiContext, long uid, int entityId, float x, float y, float z)
	{
		TCPClient_.Logging("[I] OnPingAlarmNotify");

		if(MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_PingAlarm(uid, entityId, x, y, z);
		}

		// Outside a SingleModeGame screen the ping is recorded for replay but not shown on the
		// minimap.
		SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();

		if(game == null) return true;
		
		game.minimapHandler.onReceivePingSignal(entityId, x, y, z);

		return true;
	}

	bool OnInvalidGameRoom(HostID remote, RmiContext rmi_context)
	{
		TCPClient_.Logging("[I] OnInvalidGameRoom");
		OnInvalidGameRoom();

		return true;
	}

	bool OnIntroStartFromServer(HostID remote, RmiContext rmiContext)
	{
		TCPClient_.Logging("[I] OnIntroStartFromServer");
		OnIntroStartFromServer();

		return true;
	}

	bool OnGameRoomStatus(HostID remote, RmiContext rmiContext, int result)
	{
		TCPClient_.Logging("[I] OnGameRoomStatus");
		OnGameRoomStatus(result);
		return true;
	}

	bool OnAiCreateEntity(HostID remote, RmiContext rmi_context, int parentId, int entityId, int teamType, int unitId, float x, float y, float z, float dirX, float dirY, float dirZ, float skillCoolTime, PktEntityCreateData createData)
	{
		if (MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_AiCreateEntity(parentId, entityId, teamType, unitId, x, y, z, dirX, dirY, dirZ, skillCoolTime, createData);
		}

		// While the buffer is Open or Processing, the create is queued as one record: arrival
		// time, tag 0, the entity fields and the four HP values from createData. The count is then
		// raised.
		if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferOpen ||
		    PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferProcessing)
		{
			PacketBuffer.Add(Time.time);
			PacketBuffer.Add(0);
			PacketBuffer.Add(parentId);
			PacketBuffer.Add(entityId);
			PacketBuffer.Add(teamType);
			PacketBuffer.Add(unitId);
			PacketBuffer.Add(x);
			PacketBuffer.Add(y);
			PacketBuffer.Add(z);
			PacketBuffer.Add(dirX);
			PacketBuffer.Add(dirY);
			PacketBuffer.Add(dirZ);
			PacketBuffer.Add(skillCoolTime);
			PacketBuffer.Add(createData.hp);
			PacketBuffer.Add(createData.maxHP);
			PacketBuffer.Add(createData.secondHP);
			PacketBuffer.Add(createData.maxSecondHP);
			PacketBuffer.PacketCount++;

			return true;
		}

		// With the buffer closed, the entity is created at once.
		UnitManager.ListenCreateEntity(0, parentId, entityId, teamType, unitId, x, y, z, dirX, dirY, dirZ, skillCoolTime, createData);
		return true;
	}

	bool OnAiUpdateEntity(HostID remote, RmiContext rmi_context, int entityId, int updateState, ByteArray data)
	{
		if (MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_AiUpdateEntity(entityId, updateState, data);
		}

		// Reconnecting or observing clients apply game-time-mode updates immediately, ahead of the
		// buffer check, so the clock is correct before queued packets drain.
		if(MainSystem.reConnectGame == true || MainSystem.IsObserver == true)
		{
			if(updateState == (int)UnitStateUpdator_V1.EntityUpdateStateType.Update_GameTime_Mode)
			{
				UnitManager.ListenUpdateEntity(0, entityId, updateState, data);
				return true;
			}
		}

		// Training and equip updates are never buffered, whatever the buffer mode.
		if (updateState == (int)UnitStateUpdator_V1.EntityUpdateStateType.Update_Training || updateState == (int)UnitStateUpdator_V1.EntityUpdateStateType.Update_Equip)
		{
			UnitManager.ListenUpdateEntity(0, entityId, updateState, data);
			return true;
		}

		if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferOpen ||
		    PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferProcessing)
		{
			PacketBuffer.Add(Time.time);
			// Tag 1 marks an update record, next to 0 for create and 2 for destroy.
			PacketBuffer.Add(1);
			PacketBuffer.Add(entityId);
			PacketBuffer.Add(updateState);
			PacketBuffer.Add(data);
			PacketBuffer.PacketCount++;

			return true;
		}

		UnitManager.ListenUpdateEntity(0, entityId, updateState, data);
		return true;
	}

	bool OnAiDestroyEntity(HostID remote, RmiContext rmi_context, int entityId)
	{
		if (MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_AiDestroyEntity(entityId);
		}

		if (PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferOpen ||
		    PacketBuffer.Mode == PacketBuffer.PackBufferMode.PacketBufferProcessing)
		{
			PacketBuffer.Add(Time.time);
			// A destroy record holds only arrival time, tag 2 and the entity id.
			PacketBuffer.Add(2);
			PacketBuffer.Add(entityId);
			PacketBuffer.PacketCount++;

			return true;
		}

		UnitManager.ListenDestroyEntity(0, entityId);
		return true;
	}

	bool OnReconnectEntityList(HostID remote, RmiContext rmi_context, List<PktReconnectData> reconnectData, List<PktReconnectDataUpdateEntity> reconnectEffectData,
		List<PktLeaderReconnectInfo> leaderReconnectInfo, ByteArray data)
	{
		if (MainSystem.IsObserver)
		{
			NMLogSender.ObserverJoinStatus("SendRequestAllEntityList", "res");
		}

		// Leaderless modes use the total-war game-time update; every other mode uses the standard
		// one.
		if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
		{
			UnitManager.UpdateGameTimeMode_TotalWar(data.data);
		}
		else
		{
			UnitManager.UpdateGameTimeMode(data.data);
		}

		CardUnit.ClearReservedSummon();

		// Records when reconnect processing began, in real time since startup.
		UnitManager.cachedReconnectStartTime = Time.realtimeSinceStartup;

		// Entries with a nonzero usn sort ahead of those with usn 0. List.Sort is not stable, so
		// order inside each group is not preserved.
		reconnectData.Sort(delegate(PktReconnectData dataA, PktReconnectData dataB)
		{
			if(dataA.usn != 0 && dataB.usn != 0) return 0;
			if(dataA.usn != 0) return -1;	// Player
			if(dataB.usn != 0) return 1;
				
			return 0;
		});

		UnitManager.ReconnectEntityList(0, reconnectData, reconnectEffectData, leaderReconnectInfo);
		
		// Once the snapshot is applied, the buffered stream is cleared, because the snapshot
		// already covers what those packets described.
		PacketBuffer.StreamClear();
		return true;
	}

	bool OnLevelResourceData(HostID remote, RmiContext rmi_context, List<PktLevelResourceData> levelResourceData)
	{
		if(MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_LevelResourceData(levelResourceData);
		}

		UnitManager.CreateLevelResources(levelResourceData);

		return true;
	}

	bool OnCloseReason(HostID remote, RmiContext rmi_context, eErrorCode reason)
	{
		TCPClient_.Logging(string.Format("[W] OnCloseReason:{0}", reason.ToString()));
		// Stored so that OnLeaveServer reports this reason instead of the unknown-disconnect
		// default.
		CloseReason = reason;
		return true;
	}

	PlayerData AddPlayerData(PktRoomUserInfo _info)
	{
		PlayerData playerData = null;

		playerData = new PlayerData();
		playerData.usn = _info.uid;
		playerData.team = (TeamType)_info.team;
		playerData.SetHeroID(_info.user_hero, false);
		playerData.slotIndex = _info.slot_id;
		playerData.ladder_rank = _info.ladder_rank;
		playerData.isEscaped = false;
		playerData.nickname = _info.nick;

		// AI entries take the local user's current ranking point instead of the ladder rank sent
		// by the server.
		if (_info.ai_id > 0)
		{
			playerData.ladder_rank = MainSystem.user.CurrentRankingPoint;
			playerData.ai = true;
		}

		// The era skill is filled only for the local player's own entry, or for every entry when
		// observing, and only if match data exists for that usn.
		if (playerData.usn == MainSystem.user.Usn || MainSystem.IsObserver)
		{
			MatchUserData? myMatchData;
			if (MainSystem.GetMatchUserData(playerData.usn, out myMatchData))
			{
				playerData.eraSkillId = Util.GetEraSkillId(myMatchData.Value.decks);
			}
		}

		playerData.accountLevel = _info.account_level;

		// The new record is registered with UnitManager before it is returned, so callers get the
		// instance UnitManager holds.
		UnitManager.AddPlayerData(playerData);

		if(MainSystem.config.isSaveAndPlayReplay)
		{
			ReplaySystem.Recorder.Record_UserInfo_byClient(_info);
		}

		return playerData;
	}
	public int ReceivePingMs()
	{
		// Returns 0 when not connected, so callers cannot tell that case from a real 0 ms ping.
		if (!IsConnecting) return 0;
		return client.GetLastReliablePingMs(HostID.HostID_Server);
	}
}
