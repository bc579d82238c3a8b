using System;
using System.Net;
using System.Collections.Generic;

namespace Nettention.Proud
{
	/// <summary>
	/// Represents pure network system as client role.
	/// </summary>
	public class NetClient : IRmiHost, IDisposable
	{
		const string DuplicatedRmiIDErrorText = "Duplicated RMI ID is found. Review RMI ID declaration in .PIDL files.";
		
		const string AsyncCallbackMayOccurErrorText = "Already async callback may occur! server start or client connection should have not been done before here!";
		
		const string BadRmiIDErrorText = "Wrong RMI ID is found. RMI ID should be >=1300 or <63000.";

		private bool m_disposed;

		NativeNetClient m_native_NetClient;

		public NativeNetClient NativeNetClient { get { return m_native_NetClient; } }

		internal ErrorInfoDelegate errorHandler;					public ErrorInfoDelegate ErrorHandler {set{errorHandler=value;}}
		internal ErrorInfoDelegate warningHandler;					public ErrorInfoDelegate WarningHandler {set{warningHandler=value;}}
		internal ErrorInfoDelegate informationHandler;				
		internal ExceptionDelegate exceptionHandler;				public ExceptionDelegate ExceptionHandler {set{exceptionHandler=value;}}
		internal NoRmiProcessedDelegate noRmiProcessedHandler;		public NoRmiProcessedDelegate NoRmiProcessedHandler {set{noRmiProcessedHandler=value;}}
		internal ReceiveUserMessageDelegate receivedUserMessageHandler;
		internal JoinServerCompleteDelegate joinServerCompleteHandler;							public JoinServerCompleteDelegate JoinServerCompleteHandler {set{joinServerCompleteHandler=value;}}
		internal LeaveServerDelegate leaveServerHandler;										public LeaveServerDelegate LeaveServerHandler {set{leaveServerHandler=value;}}
		internal P2PMemberJoinDelegate p2pMemberJoinHandler;									public P2PMemberJoinDelegate P2PMemberJoinHandler {set{p2pMemberJoinHandler=value;}}
		internal P2PMemberLeaveDelegate p2pMemberLeaveHandler;									public P2PMemberLeaveDelegate P2PMemberLeaveHandler {set{p2pMemberLeaveHandler=value;}}
		internal ChangeP2PRelayStateDelegate changeP2PRelayStateHandler;						public ChangeP2PRelayStateDelegate ChangeP2PRelayStateHandler {set{changeP2PRelayStateHandler=value;}}
		internal ChangeServerUdpStateDelegate changeServerUdpStateHandler;
		internal SynchronizeServerTimeDelegate synchronizeServerTimeHandler;
		internal ServerOfflineDelegate serverOfflineHandler;
		internal ServerOnlineDelegate serverOnlineHandler;
		internal P2PMemberOfflineDelegate p2pMemberOfflineHandler;
		internal P2PMemberOnlineDelegate p2pMemberOnlineHandler;
		
		#region Callback definition
		public delegate void ErrorInfoDelegate(ErrorInfo errorInfo);

		/// <summary>
		/// This is called when there is a problem on connection or sending. See ErrorType structure for detail.
		/// </summary>
		/// <param name="info">Struct containing error information. May be null.</param>
		/// <param name="replyFromServer">Val_Custom value on NetServer's OnClientJoin.</param>
		public delegate void JoinServerCompleteDelegate(ErrorInfo info, ByteArray replyFromServer);
		public delegate void LeaveServerDelegate(ErrorInfo info);
		public delegate void ReceiveUserMessageDelegate(HostID sender, RmiContext rmiContext, ByteArray payload);
		public delegate void ExceptionDelegate(HostID remoteID, Exception e);
		public delegate void NoRmiProcessedDelegate(RmiID rmiID);

		
		/// <summary>
		/// Notify that P2P group of connected server has new member.
		/// 
		/// The value memberCount is only approximated one if p2P group's member count is so big,
		/// so don't use memberCount for calculating some logical value.
		/// </summary>
		/// <param name="groupHostID">Host ID of P2P group of connected server.</param>
		public delegate void P2PMemberJoinDelegate(HostID memberHostID, HostID groupHostID, int memberCount, ByteArray customField);

		/// <summary>
		/// Notify that P2P group of connected server has somebody leaving.
		/// 
		/// The value memberCount is only approximated one if p2P group's member count is so big,
		/// so don't use memberCount for calculating some logical value.
		/// </summary>
		/// <param name="groupHostID">Host ID of P2P group of connected server.</param>
		public delegate void P2PMemberLeaveDelegate(HostID memberHostID, HostID groupHostID, int memberCount);
		
		public delegate void ChangeP2PRelayStateDelegate(HostID remoteHostID, ErrorType reason);
		public delegate void ChangeServerUdpStateDelegate(ErrorType reason);
		public delegate void SynchronizeServerTimeDelegate();
		public delegate void ServerOfflineDelegate(RemoteOfflineEventArgs args);
		public delegate void ServerOnlineDelegate(RemoteOnlineEventArgs args);
		public delegate void P2PMemberOfflineDelegate(RemoteOfflineEventArgs args);
		public delegate void P2PMemberOnlineDelegate(RemoteOnlineEventArgs args);
		#endregion

		private List<RmiProxy> m_proxyList = new List<RmiProxy>();
		private List<RmiStub> m_stubList = new List<RmiStub>();
		protected List<RmiID> m_proxyRmiIDList = new List<RmiID>();
		protected List<RmiID> m_stubRmiIDList = new List<RmiID>();
		
		// For debugging.
		bool m_allowExceptionEvent = true;

		/// <summary>
		/// The native client receives this instance so that it can call back into DispatchEvent,
		/// which handles joins, leaves and received RMIs.
		/// </summary>
		public NetClient()
		{
			m_native_NetClient = new NativeNetClient(this);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose Resources.
		/// Cleanup instance fields.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Dispose is idempotent, so later calls do nothing once the flag is set.
			if (m_disposed)
				return;
			
			if(disposing)
			{
				if (m_native_NetClient != null)
				{
					// The client disconnects before the native object is disposed. Nulling the
					// field afterwards is how every other member detects disposal: Connect throws
					// ObjectDisposedException, queries return None, 0 or false, and sends return
					// false.
					m_native_NetClient.Disconnect();

					m_native_NetClient.Dispose();
					m_native_NetClient = null;
				}
				
				// Release managed resources
				m_proxyList.Clear();
				m_proxyRmiIDList.Clear();
				m_stubList.Clear();
				m_stubRmiIDList.Clear();
			}
		  
			// The flag is set even when disposing is false, but only the managed cleanup above is
			// skipped in that case.
			m_disposed = true;
		}

		#region RmiHost Members

		/// <summary>
		/// Give a chance to handle exception triggered from Proud.NET framework.
		/// 
		/// This method is also called when exceptions are thrown by RMI handlers.
		/// </summary>
		/// <param name="hostID">Remote host ID which the exception relates to.</param>
		/// <param name="ex">Exception thrown.</param>
		public void NotifyException(HostID hostID, Exception ex)
		{
			if (exceptionHandler != null)
			{
				exceptionHandler(hostID, ex);
			}
		}

        /// <summary>
        /// When this returns false, exceptions thrown by user callbacks and stubs are not caught
        /// here and reach the caller of DispatchEvent.
        /// </summary>
        public bool IsExceptionEventAllowed()
        {
            return m_allowExceptionEvent;
        }

		/// <summary>
		/// Register RMI proxy that is to be able to call to remote host.
		/// </summary>
		/// <param name="proxy">RMI proxy to register</param>
		public void AttachProxy(RmiProxy proxy)
		{
			if (proxy == null)
			{
				throw new System.NullReferenceException();
			}
			
			// Check errors.
			RmiID[] ids = proxy.GetRmiIDList();
			// Proxy IDs must be unique across all attached proxies, and stub IDs across all
			// attached stubs. The two lists are separate, so a proxy and a stub may share an ID.
			for (int i = 0; i < proxy.RmiIDList.Length; i++)
			{
				// IDs below 100 are rejected. RmiID_Last is 65535, the largest 16-bit ID.
				if ((ushort)ids[i] < 100 || (ushort)ids[i] > (ushort)RmiID.RmiID_Last)
					throw new Exception(BadRmiIDErrorText);
				
				if (m_proxyRmiIDList.Contains(ids[i]))
					throw new Exception(DuplicatedRmiIDErrorText);
					
				m_proxyRmiIDList.Add(ids[i]);
			}
			
			// register to C# side list.
			proxy.m_core = this;
			m_proxyList.Add(proxy);
		}

		/// <summary>
		/// Register RMI stub that is to receive calls from remote host.
		/// </summary>
		/// <param name="stub">RMI stub to register</param>
		public void AttachStub(RmiStub stub)
		{
			if (stub == null)
			{
				throw new System.NullReferenceException();
			}
			
			// Check errors.
			RmiID[] ids = stub.GetRmiIDList;
			// Stub IDs pass the same range and duplicate checks as proxy IDs, but against the stub
			// list.
			for (int i = 0; i < ids.Length; i++)
			{
				if ((ushort)ids[i] < 100 || (ushort)ids[i] > (ushort)RmiID.RmiID_Last)
					throw new Exception(BadRmiIDErrorText);
				
				if (m_stubRmiIDList.Contains(ids[i]))
					throw new Exception(DuplicatedRmiIDErrorText);
					
				m_stubRmiIDList.Add(ids[i]);
			}

			// register to C# list.
			stub.m_core = this;
			m_stubList.Add(stub);				
		}

		public void ShowNotImplementedRmiWarning(string RMIName) { }
		public void PostCheckReadMessage(Message msg, string RMIName) { }
		public bool IsSimplePacketMode() { return false; }
			
		#endregion


		/// <summary>
		/// Perform server connection.
		/// The connection parameter must not be null and must hold a valid server port;
		/// otherwise an exception is thrown.
		/// 
		/// The Connect function just returns right away when it succeeds requesting to start connection sequence to the NetServer.
		/// The JoinServerCompleteHandler will be called after connection success or failure.
		/// </summary>
		/// <param name="param">Configuration information to be used for this connection server.</param>
		/// <returns>true when requested connection is accepted, and false when not.</returns>
		public bool Connect(NetConnectionParam param)
		{
			string comment = "";
			// Parameters are validated before the disposal check, so a null or port-0 parameter
			// throws a plain Exception even on a disposed client.
			if (!IsValidConnectionParam(param, ref comment))
			{				
				throw new Exception(comment);
			}

			if (m_native_NetClient == null)
				throw new System.ObjectDisposedException("NetClient");
			
			return m_native_NetClient.Connect(param);
		}

		private bool IsValidConnectionParam(NetConnectionParam param, ref string comment)
		{
			if (param == null)
			{
				comment = "Nettention.Proud.NetConnectionParam is null";
				return false;
			}

			// serverPort is a ushort, so only 0 fails this check.
			if (param.serverPort <= 0)
			{
				comment = string.Format("{0}, serverPort = {1}", "NetConnectionParam.serverPort is invalid value", param.serverPort);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Make connected NetClient object disconnected. Allow Connect function call after calling this.
		/// Additional calling on disconnected status is no effect.
		/// </summary>
        public void Disconnect()
        {
            if (m_native_NetClient != null)
                m_native_NetClient.Disconnect();
        }

		/// <summary>
		/// Return HostID value of proud core local object after connecting to NetServer.
		/// The value of this function would meaningless in RMI method. Instead, use argument remote in RMI method.
		/// </summary>
		/// <returns>HostID value of proud core</returns>
		public HostID GetLocalHostID()
		{
            if (m_native_NetClient == null)
				return HostID.HostID_None;
            return m_native_NetClient.GetLocalHostID();
		}

		/// <summary>
		/// Return bool value whether connecting to the NetServer or not.
		/// </summary>
		/// <returns>
		/// bool value that is true after calling Connect function and server connection success,
		/// otherwise false.
		/// </returns>
		public bool HasServerConnection()
		{
	        return m_native_NetClient != null && m_native_NetClient.HasServerConnection();
		}

		/// <summary>
		/// Exceptions from the native frame step go to the exception handler instead of reaching
		/// the caller. After disposal the call does nothing.
		/// </summary>
		public void FrameMove()
		{
			try
			{
				if (m_native_NetClient != null)
                    m_native_NetClient.FrameMove();
			}
			catch(Exception e)
			{
				// If the native client is gone by now, the reported host ID is HostID_None.
				NotifyException(GetLocalHostID(), e);
			}
		}
		
		/// <summary>
		/// Check reliable ping to remote host.
		/// </summary>
		/// <param name="remoteHostID">remote host to check.</param>
		/// <returns>value of reliable ping in ms. Returns 0 after the client has been disposed.</returns>
		public int GetLastReliablePingMs(HostID remoteHostID)
		{
			if (m_native_NetClient == null)
				return 0;
            return m_native_NetClient.GetLastReliablePingMs(remoteHostID);
		}

		/// <summary>
		/// Send RMI message.
		/// </summary>
		/// <param name="remotes">The target end-points of message.</param>
		/// <param name="rmiContext">Extra information for sending parameters.</param>
		/// <param name="data">The message body to be sent.</param>
		/// <param name="count">The size of <code>data</code>. not reference.length</param>
		internal bool RmiSendInternal(HostID[] remotes, RmiContext rmiContext, byte[] data, int count)
		{
			if (m_native_NetClient == null)
				return false;
            // Only the first count bytes of data are sent, so a reused buffer can be longer than
            // the message.
            return m_native_NetClient.SendRmi(remotes, data, count);
		}

		internal void DispatchEvent(PnEvent ev, PnSession session)
		{
			// Event types other than the three handled here are ignored.
			switch (ev.Type)
			{
				case PnEventType.JoinServerComplete:
					OnJoinServerComplete(ev.Error, ToByteArray(ev.Data));
					break;
				case PnEventType.LeaveServer:
					OnLeaveServer(ev.Error);
					break;
				case PnEventType.Rmi:
					OnReceiveRmi(ev.Data, session);
					break;
			}
		}

		/// <summary>
		/// Returns null for a null or empty array, so an empty join reply arrives at
		/// JoinServerCompleteHandler as null.
		/// </summary>
		private static ByteArray ToByteArray(byte[] data)
		{
			if (data == null || data.Length == 0)
				return null;

			ByteArray result = new ByteArray();
			result.SetCount(data.Length);
			Buffer.BlockCopy(data, 0, result.data, 0, data.Length);
			return result;
		}

		private void HandleCallbackException(HostID hostID, Exception ex)
		{
			if (exceptionHandler != null)
				exceptionHandler(hostID, ex);
		}

		private void OnJoinServerComplete(ErrorInfo errorInfo, ByteArray replyFromServer)
		{
			if (IsExceptionEventAllowed())
			{
				try
				{
					if (joinServerCompleteHandler != null)
						joinServerCompleteHandler(errorInfo, replyFromServer);
				}
				catch (Exception ex)
				{
					// A null errorInfo is reported against HostID_None.
					HandleCallbackException(errorInfo != null ? errorInfo.remote : HostID.HostID_None, ex);
				}
			}
			else
			{
				if (joinServerCompleteHandler != null)
					joinServerCompleteHandler(errorInfo, replyFromServer);
			}
		}

		private void OnLeaveServer(ErrorInfo errorInfo)
		{
			if (IsExceptionEventAllowed())
			{
				try
				{
					if (leaveServerHandler != null)
						leaveServerHandler(errorInfo);
				}
				catch (Exception ex)
				{
					HandleCallbackException(errorInfo != null ? errorInfo.remote : HostID.HostID_None, ex);
				}
			}
			else
			{
				if (leaveServerHandler != null)
					leaveServerHandler(errorInfo);
			}
		}
		
		private void OnNoRmiProcessed(RmiID rmiID)
		{
			if (IsExceptionEventAllowed())
			{
				try
				{
					if (noRmiProcessedHandler != null)
						noRmiProcessedHandler(rmiID);
				}
				catch (Exception ex)
				{
					HandleCallbackException(HostID.HostID_None, ex);
				}
			}
			else
			{
				if (noRmiProcessedHandler != null)
					noRmiProcessedHandler(rmiID);
			}
		}

        /// <summary>
        /// Exceptions thrown by the logging sink are swallowed so that a faulty logger cannot
        /// interrupt RMI dispatch.
        /// </summary>
        private static void ReportHandlerException(RmiID rmiID, RmiStub stub, System.Exception ex)
        {
            var log = ProudNetClientSettings.HandlerException;
            if (log == null) return;
            try
            {
                log("[ProudNet] RMI " + ((int)rmiID).ToString() +
                    " (" + stub.GetType().FullName + "): the handler threw; the RMI counts as handled and the connection stays open",
                    ex);
            }
            catch (System.Exception) { }
        }

		private void OnReceiveRmi(byte[] message, PnSession session)
		{
			// The message must hold at least 3 bytes. Byte 0 is the packet type and bytes 1–2 are
			// the RMI ID, low byte first. For example, bytes 0x2C and 0x05 give 0x052C, which is
			// 1324.
			RmiID msgRMINoPeek = (RmiID)(message[1] | (message[2] << 8)); 
			
			ByteArray message2 = ToByteArray(message);

			/////////////////////////////////////////////////////
			System.Boolean processed = false;
			// The count is captured at the start, so stubs attached by a handler during this
			// dispatch are not tried for this message. The live Count check stops the loop if
			// Dispose clears the list part-way through.
			for (int stubCount = m_stubList.Count, i = 0; i < stubCount && i < m_stubList.Count; i++)
            {
                RmiStub stub = m_stubList[i];

                // Make received message object.
            	ReceivedMessage recvMsg = new ReceivedMessage();
				// Each stub gets a new Message whose read offset is reset to the start, so what an
				// earlier stub consumed does not shift the next one.
				recvMsg.unsafeMessage = new Message(message2);
            	recvMsg.unsafeMessage.ReadOffset = 1; // skip the S->C packet type
				// Every RMI received by a client is attributed to the server.
				recvMsg.remoteHostID = HostID.HostID_Server;

				// In client, useless.
				recvMsg.relayed = false;
				recvMsg.encryptMode = EncryptMode.EM_None;
				recvMsg.compressMode = CompressMode.CM_None;
				recvMsg.remoteAddr_onlyUdp =  new IPEndPoint(IPAddress.Any, 0);
				
                // RMI별 context 관리하는 방식에 대해서 고심을 해보았으나.. 
                // 아직은 딱히 방법이 없어서.. 잠시 0으로 세팅해둔다..
                Object context = 0L;
				
                // Exceptions are caught only when the stub's own host allows exception events.
                if (stub.m_core != null && stub.m_core.IsExceptionEventAllowed())
                {
                    try
                    {
                        processed = stub.ProcessReceivedMessage(recvMsg, context);
                    }
                    catch (System.Exception ex)
                    {
                        // With this setting on, a throwing handler counts as having handled the
                        // RMI. Dispatch stops and no NoRmiProcessed event is raised.
                        if (ProudNetClientSettings.KeepSessionOnHandlerException)
                        {
                            processed = true;
                            ReportHandlerException(msgRMINoPeek, stub, ex);
                        }
                        else
                        {
                            // With the setting off, the exception is reported and the next stub
                            // still gets a chance at the message.
                            processed = false;
                            stub.core.NotifyException(recvMsg.remoteHostID, ex);
                        }
                    }
                }
                else
                {
                    processed = stub.ProcessReceivedMessage(recvMsg, context);
                }

                // The first stub that reports the message as processed wins, and later stubs never
                // see it.
                if (processed)
                {
                    return;
                }

                // dispose가 되었는지도 체크해주어야만 한다 -ㅅ-;;
                // ProcessStub 안에서 Dispose가 될 수도 있으니까...
                if (m_native_NetClient == null || !m_native_NetClient.IsCurrent(session))
                {// 이미 다 종료되었다면..
                    // this object has been disposed.
                    return;
                }
			}
			
			// NoRmiProcessed fires only while the client is alive and the session is still
			// current. A message left over from a replaced session is dropped silently.
			if (m_native_NetClient != null && m_native_NetClient.IsCurrent(session))
			{
				// can't find stub for rmi.
				OnNoRmiProcessed(msgRMINoPeek);
			}

		}

	}
}
