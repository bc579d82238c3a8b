/*
 * Runs one client TCP session to a ProudNet server on its own background thread, which resolves
 * and connects, runs the startup handshake, sends keepalive pings and decodes incoming frames. The
 * I/O thread turns what it receives into PnEvent objects (join result, RMI, leave) in a queue
 * under m_lock, and a game thread drains them with TryDequeue. The state moves from Connecting to
 * Handshaking to Joined to Closed, and m_userClosed is a separate flag that silences any further
 * events. Outgoing frames go straight to the non-blocking socket when they can and otherwise wait
 * in a pending buffer under m_sendLock, which the loop flushes. A static registry aborts every
 * live session when the AppDomain unloads or the process exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Nettention.Proud
{
	/// <summary>
	/// One ProudNet TCP session to the server, driven by its own background thread.
	/// </summary>
	internal sealed class PnSession
	{
		/// <summary>
		/// Values of m_state, which starts at S_Connecting. The state only ever moves forward:
		/// ConnectSocket sets Handshaking, OnNotifyServerConnectSuccess sets Joined, and Drop or
		/// Run's finally block sets Closed.
		/// </summary>
		const int S_Connecting = 0;
		const int S_Handshaking = 1;
		const int S_Joined = 2;
		const int S_Closed = 3;

		// Unsent bytes above this (server not draining the socket) fail the session
		// instead of growing without bound.
		const int MaxPendingSendBytes = 8 * 1024 * 1024;

		// Monotonic clock. Only ever compared against deadlines computed the same way.
		static readonly Stopwatch s_clock = Stopwatch.StartNew();

		// Seed for NextRandom.
		static int s_seed = Environment.TickCount;

		// Every live session, so they can be stopped when the AppDomain is unloaded
		// or the process exits.
		static readonly object s_liveLock = new object();
		/// <summary>
		/// Sessions are added by Start and removed at the end of Run. OnDomainUnload takes a
		/// snapshot and clears the list, so a later Unregister simply finds nothing to remove.
		/// </summary>
		static readonly List<PnSession> s_live = new List<PnSession>();
		/// <summary>
		/// Guarded by s_liveLock. It is set before the hooks are attached, so a failed hook-up is
		/// never retried.
		/// </summary>
		static bool s_unloadHooked;

		/// <summary>
		/// Guards m_events and the state changes that decide whether an event is queued, so a
		/// closure from the I/O thread and a user close cannot both produce output.
		/// </summary>
		readonly object m_lock = new object();
		readonly Queue<PnEvent> m_events = new Queue<PnEvent>();

		readonly string m_host;
		readonly int m_port;
		readonly System.Guid m_protocolVersion;
		readonly int m_connectTimeoutMs;
		readonly int m_reliablePingIntervalMs;
		readonly int m_unreliablePingIntervalMs;
		readonly int m_gracefulDisconnectMs;
		readonly Action<string> m_log;
		readonly string m_name;

		/// <summary>
		/// These fields are volatile because the game thread's properties read them without taking
		/// a lock.
		/// </summary>
		volatile int m_state;
		volatile bool m_userClosed;
		volatile int m_hostId;
		volatile int m_lastPingMs;
		volatile int m_recentPingMs;
		/// <summary>
		/// Replaced by the server's ClientMessageMaxLength during startup. SendRmi uses it only to
		/// refuse oversized sends.
		/// </summary>
		volatile int m_maxMessageLength = PnProtocol.DefaultMessageMaxLength;

		/// <summary>
		/// NoteFrameMove increments this on the caller's thread, and SendReliablePing atomically
		/// swaps it back to zero.
		/// </summary>
		int m_frameMoveCount;

		// I/O-thread only (except where noted under m_sendLock)
		Socket m_socket;
		/// <summary>
		/// Bytes the socket has not yet accepted sit in m_pending between m_pendingStart and
		/// m_pendingEnd. Access goes through m_sendLock because SendRmi can reach SendFrame from
		/// the game thread.
		/// </summary>
		byte[] m_pending;
		int m_pendingStart;
		int m_pendingEnd;
		readonly object m_sendLock = new object();
		/// <summary>
		/// Becomes nonzero once a send fails or the pending buffer would exceed its cap. After that
		/// SendFrame refuses every frame, and Loop turns the error into a Drop.
		/// </summary>
		volatile int m_sendError;

		Thread m_thread;
		PnFrameDecoder m_decoder;
		long m_lastReceiveMs;
		/// <summary>
		/// Not readonly: the server may replace it through NotifyStartupEnvironment or
		/// NotifyChangedTimeoutTime, but only with values of at least 1000 ms.
		/// </summary>
		int m_noReceiveTimeoutMs;
		long m_nextReliablePingMs;
		long m_nextUnreliablePingMs;
		long m_lastRateSampleMs;
		long m_bytesReceivedSinceSample;
		long m_serverTimeOffsetMs;
		bool m_startupReceived;

		/// <summary>
		/// Clamps the settings: the connect and no-receive timeouts become at least 1 ms, the
		/// reliable ping interval at least 100 ms, and the graceful disconnect at least 0. The
		/// unreliable interval is kept as given, and a value of 0 or less disables unreliable
		/// pings. A null serverIP becomes empty, which ConnectSocket then reports as
		/// UnknownAddrPort.
		/// </summary>
		public PnSession(NetConnectionParam param)
		{
			m_host = (param.serverIP ?? "").Trim();
			m_port = param.serverPort;
			m_protocolVersion = param.protocolVersion != null ? param.protocolVersion.m_value : System.Guid.Empty;
			m_connectTimeoutMs = Math.Max(ProudNetClientSettings.TcpConnectTimeoutMs, 1);
			m_noReceiveTimeoutMs = Math.Max(ProudNetClientSettings.NoReceiveTimeoutMs, 1);
			m_reliablePingIntervalMs = Math.Max(ProudNetClientSettings.ReliablePingIntervalMs, 100);
			m_unreliablePingIntervalMs = ProudNetClientSettings.UnreliablePingIntervalMs;
			m_gracefulDisconnectMs = Math.Max(ProudNetClientSettings.GracefulDisconnectTimeoutMs, 0);
			m_log = ProudNetClientSettings.Log;
			m_name = m_host + ":" + m_port;
		}

		public void Start()
		{
			// The session is registered before the thread starts, so a domain unload during
			// connect still aborts it. As a background thread, it does not keep the process alive.
			Register(this);
			m_thread = new Thread(Run);
			m_thread.IsBackground = true;
			m_thread.Name = "ProudNet " + m_name;
			m_thread.Start();
		}

		static void Register(PnSession s)
		{
			lock (s_liveLock)
			{
				if (!s_unloadHooked)
				{
					s_unloadHooked = true;
					try
					{
						// Both events share one handler. Any exception from attaching them is
						// swallowed.
						AppDomain.CurrentDomain.DomainUnload += OnDomainUnload;
						AppDomain.CurrentDomain.ProcessExit += OnDomainUnload;
					}
					catch (Exception)
					{
					}
				}
				s_live.Add(s);
			}
		}

		static void Unregister(PnSession s)
		{
			lock (s_liveLock)
				s_live.Remove(s);
		}

		static void OnDomainUnload(object sender, EventArgs e)
		{
			PnSession[] sessions;
			lock (s_liveLock)
			{
				// The list is copied and cleared under the lock, but Abort runs outside it because
				// Abort takes m_lock and m_sendLock itself.
				sessions = s_live.ToArray();
				s_live.Clear();
			}
			foreach (PnSession s in sessions)
				s.Abort();
		}

		// Runs on an arbitrary thread during teardown: no further events are delivered
		// and the socket is closed.
		void Abort()
		{
			// Setting m_userClosed first means that when closing the socket makes the I/O thread's
			// Poll or Receive fail, Drop queues nothing and Run does not log the
			// ObjectDisposedException.
			lock (m_lock)
			{
				m_userClosed = true;
				m_events.Clear();
			}
			CloseSocket();
		}

		public bool IsActive
		{
			// True from construction through connect, handshake and joined, until the session
			// closes or the user closes it.
			get { return m_state != S_Closed && !m_userClosed; }
		}

		public bool IsServerConnected
		{
			get
			{
				// The volatile state is read once, so both comparisons see the same value.
				int s = m_state;
				return (s == S_Handshaking || s == S_Joined) && !m_userClosed;
			}
		}

		public HostID LocalHostID
		{
			get
			{
				// Returns HostID_None until the server assigns an id in
				// NotifyServerConnectSuccess, and again after any close.
				if (m_state != S_Joined || m_userClosed)
					return HostID.HostID_None;
				return (HostID)m_hostId;
			}
		}

		public int LastPingMs
		{
			get { return m_lastPingMs; }
		}

		// Smoothed ping from the server's ping reports
		public int RecentPingMs
		{
			get { return m_recentPingMs; }
		}

		public bool UserClosed
		{
			get { return m_userClosed; }
		}

		public int PendingEventCount
		{
			get
			{
				lock (m_lock)
					return m_events.Count;
			}
		}

		public bool TryDequeue(out PnEvent ev)
		{
			lock (m_lock)
			{
				// After a user close this returns false, even for events that might be queued
				// later.
				if (m_userClosed || m_events.Count == 0)
				{
					ev = null;
					return false;
				}
				ev = m_events.Dequeue();
				return true;
			}
		}

		public void NoteFrameMove()
		{
			// The count is interlocked because the I/O thread reads and resets it in
			// SendReliablePing.
			Interlocked.Increment(ref m_frameMoveCount);
		}

		/// <summary>
		/// This only sets the flag and clears queued events. The I/O loop then sends ShutdownTcp if
		/// the session had joined, and waits for ShutdownTcpAck or for m_gracefulDisconnectMs to
		/// pass. A second call returns early without logging.
		/// </summary>
		public void CloseByUser()
		{
			lock (m_lock)
			{
				if (m_userClosed)
					return;
				m_userClosed = true;
				m_events.Clear();
			}
			Log("Disconnect() called");
		}

		// TCP RMI. Returns false when the session is already closed or the command cannot
		// be put on the socket right now, so the facade's return value stays meaningful.
		public bool SendRmi(byte[] payload, int count)
		{
			if (m_userClosed || m_state != S_Joined || payload == null || count <= 0)
				return false;
			// The 1 counts the message-type byte placed before the payload. For example, with a
			// limit of 1000, a count of 999 passes and a count of 1000 is refused.
			if (1 + count > m_maxMessageLength)
			{
				Log("refused to send a message of " + (1 + count) +
					" bytes (limit " + m_maxMessageLength + ")");
				return false;
			}
			// A true result can also mean the frame was only queued in the pending buffer.
			return SendFrame(PnWriter.FrameRmi(payload, count));
		}

		// -- I/O thread ------------------------------------------------------

		void Run()
		{
			// Any exception from connecting or looping becomes an Unexpected error through Drop,
			// which does nothing if the session is already closed.
			try
			{
				if (ConnectSocket())
					Loop();
			}
			catch (Exception e)
			{
				// An ObjectDisposedException after a user close is expected, because Abort closes
				// the socket under the running thread, so it is not logged.
				if (!m_userClosed || !(e is ObjectDisposedException))
					Log("I/O thread failed: " + e);
				Drop(ErrorType.ErrorType_Unexpected, ErrorType.ErrorType_Ok,
					"Managed ProudNet client: " + e.Message, 0, null);
			}
			finally
			{
				CloseSocket();
				// When the loop ends through a user close, Drop is never called, so the state
				// reaches Closed only here.
				lock (m_lock)
					m_state = S_Closed;
				Unregister(this);
			}
		}

		// Queues exactly one event describing the closure. No-op once closed, so the
		// producer (I/O thread) and the consumer (game thread) never both signal.
		void Drop(ErrorType type, ErrorType detail, string comment, int socketError, byte[] reply)
		{
			lock (m_lock)
			{
				if (m_state == S_Closed)
					return;
				// Chooses the event kind: a joined session reports a Leave. A failure before
				// joining is reported as a Join event carrying the error and any reply from the
				// server, such as the denied-connection payload.
				bool joined = m_state == S_Joined;
				// Closed is set before the m_userClosed check, so a silenced closure still blocks
				// every later Drop.
				m_state = S_Closed;
				if (m_userClosed)
					return;
				ErrorInfo err = new ErrorInfo(type, detail, HostID.HostID_Server, comment, socketError);
				m_events.Enqueue(joined ? PnEvent.Leave(err) : PnEvent.Join(err, reply));
			}
			// Logging happens after the lock is released, so the log callback never runs while
			// m_lock is held.
			Log((type == ErrorType.ErrorType_Ok ? "closed" : "connection lost/failed") +
				": " + ErrorInfo.TypeToString(type) + " " + comment +
				(socketError != 0 ? " (socket error " + socketError + ")" : ""));
		}

		bool ConnectSocket()
		{
			// One deadline covers DNS and every connect attempt. For example, with a 5000 ms
			// timeout and a 1200 ms DNS lookup, the connects share the remaining 3800 ms.
			long deadline = NowMs + m_connectTimeoutMs;

			if (m_host.Length == 0)
			{
				Drop(ErrorType.ErrorType_UnknownAddrPort, ErrorType.ErrorType_Ok,
					"empty server address", 0, null);
				return false;
			}

			IPAddress[] candidates;
			IPAddress literal;
			// A literal IP address skips DNS entirely.
			if (IPAddress.TryParse(m_host, out literal))
			{
				candidates = new IPAddress[] { literal };
			}
			else
			{
				IAsyncResult pending;
				try
				{
					pending = Dns.BeginGetHostAddresses(m_host, null, null);
				}
				catch (Exception e)
				{
					Drop(ErrorType.ErrorType_UnknownAddrPort, ErrorType.ErrorType_Ok,
						"DNS lookup of " + m_host + " failed: " + e.Message, SocketErrorOf(e), null);
					return false;
				}
				// The wait runs in 20 ms slices, so a user close or a passed deadline is noticed
				// quickly. Returning on a user close queues no event.
				while (!pending.AsyncWaitHandle.WaitOne(20))
				{
					if (m_userClosed)
						return false;
					if (NowMs > deadline)
					{
						Drop(ErrorType.ErrorType_TCPConnectFailure, ErrorType.ErrorType_Ok,
							"HC: CFC (DNS lookup of " + m_host + " timed out)", 10060, null);
						return false;
					}
				}
				try
				{
					candidates = OrderAddresses(Dns.EndGetHostAddresses(pending));
				}
				catch (Exception e)
				{
					Drop(ErrorType.ErrorType_UnknownAddrPort, ErrorType.ErrorType_Ok,
						"DNS lookup of " + m_host + " failed: " + e.Message, SocketErrorOf(e), null);
					return false;
				}
				// The list can be empty even when DNS answered, because OrderAddresses drops
				// families other than IPv4 and IPv6.
				if (candidates.Length == 0)
				{
					Drop(ErrorType.ErrorType_UnknownAddrPort, ErrorType.ErrorType_Ok,
						"DNS lookup of " + m_host + " returned no address", 0, null);
					return false;
				}
			}

			Exception lastError = null;
			// Addresses are tried in order. A failure to create, start or finish a connect records
			// lastError and moves on, but a timeout ends the whole attempt.
			for (int i = 0; i < candidates.Length; i++)
			{
				if (m_userClosed)
					return false;
				IPAddress address = candidates[i];

				Socket socket;
				try
				{
					socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				}
				catch (Exception e)
				{
					lastError = e;
					continue;
				}
				try
				{
					// A failure here is ignored. OnNotifyStartupEnvironment later sets NoDelay
					// again from the server's Nagle setting.
					socket.NoDelay = true;
				}
				catch (Exception)
				{
				}

				IAsyncResult pending;
				try
				{
					pending = socket.BeginConnect(new IPEndPoint(address, m_port), null, null);
				}
				catch (Exception e)
				{
					lastError = e;
					CloseQuietly(socket);
					continue;
				}
				bool completed;
				while (!(completed = pending.AsyncWaitHandle.WaitOne(20)))
				{
					if (m_userClosed)
					{
						CloseQuietly(socket);
						return false;
					}
					if (NowMs > deadline)
						break;
				}
				// Because the deadline is shared, the remaining candidates are not tried once one
				// connect times out.
				if (!completed)
				{
					CloseQuietly(socket);
					Drop(ErrorType.ErrorType_TCPConnectFailure, ErrorType.ErrorType_Ok,
						"HC: CFC (TCP connect to " + m_name + " timed out after " +
						m_connectTimeoutMs + " ms)", 10060, null);
					return false;
				}

				try
				{
					socket.EndConnect(pending);
				}
				catch (Exception e)
				{
					lastError = e;
					CloseQuietly(socket);
					continue;
				}
				try
				{
					// Non-blocking mode makes Send and Receive in Loop and SendFrame report
					// WouldBlock instead of stalling the thread.
					socket.Blocking = false;
				}
				catch (Exception e)
				{
					lastError = e;
					CloseQuietly(socket);
					continue;
				}

				// The socket is published under m_sendLock because SendFrame and CloseSocket read
				// it there.
				lock (m_sendLock)
					m_socket = socket;
				lock (m_lock)
				{
					// If the user closed during the connect, this returns with the state still
					// Connecting. Run's finally block closes the socket and marks the session
					// Closed without an event.
					if (m_userClosed)
						return false;
					m_state = S_Handshaking;
				}
				Log("TCP connected to " + address + ":" + m_port);
				return true;
			}

			// Reached only after every candidate failed. The message and socket error come from
			// the last failure.
			Drop(ErrorType.ErrorType_TCPConnectFailure, ErrorType.ErrorType_Ok,
				"OCF (TCP connect to " + m_name + " failed: " +
				(lastError != null ? lastError.Message : "no address") + ")",
				SocketErrorOf(lastError), null);
			return false;
		}

		// IPv4 first, then IPv6; other address families are skipped.
		static IPAddress[] OrderAddresses(IPAddress[] list)
		{
			// For example, [v6a, v4a, v6b, v4b] becomes [v4a, v4b, v6a, v6b]. A null list gives an
			// empty array.
			List<IPAddress> v4 = new List<IPAddress>();
			List<IPAddress> v6 = new List<IPAddress>();
			if (list != null)
			{
				foreach (IPAddress a in list)
				{
					if (a.AddressFamily == AddressFamily.InterNetwork)
						v4.Add(a);
					else if (a.AddressFamily == AddressFamily.InterNetworkV6)
						v6.Add(a);
				}
			}
			v4.AddRange(v6);
			return v4.ToArray();
		}

		void Loop()
		{
			// One pass of the loop handles a user close, a stored send error, a poll, a receive
			// and decode, a flush, and then the timers. Any handler that returns false ends the
			// loop, and Run's finally block cleans up.
			byte[] buffer = new byte[65536];
			m_decoder = new PnFrameDecoder();
			long now = NowMs;
			// The no-receive timeout counts from the moment the loop starts, not from the connect.
			m_lastReceiveMs = now;
			m_lastRateSampleMs = now;

			long closeDeadline = -1;
			// Captured once; CloseSocket clears the field.
			Socket active = m_socket;

			while (true)
			{
				now = NowMs;

				// If the session has not joined, the loop returns at once with no event. If it
				// has, ShutdownTcp is sent once and the loop keeps running until the grace
				// deadline or the server's ack. With a grace of 0, it returns in the same pass.
				if (m_userClosed)
				{
					if (closeDeadline < 0)
					{
						if (m_state != S_Joined)
							return;
						SendFrame(BuildShutdownTcp());
						closeDeadline = now + m_gracefulDisconnectMs;
					}
					if (now >= closeDeadline)
						return;
				}

				// The error may come from SendFrame on the game thread or from FlushPending, and
				// it is reported as a remote disconnect.
				int error = m_sendError;
				if (error != 0)
				{
					Drop(ErrorType.ErrorType_DisconnectFromRemote,
						ErrorType.ErrorType_TCPConnectFailure,
						"I/O length=0, error code=" + error, error, null);
					return;
				}

				bool pendingSend = HasPendingSend();
				// While output is pending, the poll waits only 2 ms so that flushing is not held
				// back by the read wait.
				int waitMs = pendingSend ? 2 : WaitTimeMs(now, closeDeadline);

				bool readable;
				try
				{
					// Poll takes its timeout in microseconds, hence the multiplication by 1000.
					readable = active.Poll(waitMs * 1000, SelectMode.SelectRead);
				}
				catch (SocketException e)
				{
					Drop(ErrorType.ErrorType_DisconnectFromRemote,
						ErrorType.ErrorType_TCPConnectFailure,
						"I/O length=0, error code=" + (int)e.SocketErrorCode,
						(int)e.SocketErrorCode, null);
					return;
				}

				if (readable)
				{
					int received;
					SocketError error2;
					try
					{
						received = active.Receive(buffer, 0, buffer.Length, 0, out error2);
					}
					catch (SocketException e)
					{
						received = 0;
						error2 = e.SocketErrorCode;
					}

					// Setting received to -1 means there is nothing to process. The pass goes on
					// to flushing and timers without treating it as a close.
					if (error2 == SocketError.WouldBlock)
						received = -1;
					else if (error2 != SocketError.Success)
					{
						Drop(ErrorType.ErrorType_DisconnectFromRemote,
							ErrorType.ErrorType_TCPConnectFailure,
							"I/O length=0, error code=" + (int)error2,
							(int)error2, null);
						return;
					}
					else if (received == 0)
					{
						Drop(ErrorType.ErrorType_DisconnectFromRemote,
							ErrorType.ErrorType_TCPConnectFailure,
							"TCP graceful disconnect.", 0, null);
						return;
					}

					// Each read, even one that yields no complete frame, resets the no-receive
					// timer.
					if (received > 0)
					{
						m_lastReceiveMs = NowMs;
						m_bytesReceivedSinceSample += received;
						try
						{
							// The decoder rebuilds frames across reads and throws
							// PnFormatException for bad framing, carrying its own ErrorType.
							// Messages are handled in order, and a false result discards the rest
							// of this read.
							m_decoder.Feed(buffer, 0, received);
							byte[] msg;
							while (m_decoder.TryNext(out msg))
							{
								if (!OnMessage(msg))
									return;
							}
						}
						catch (PnFormatException e)
						{
							Drop(e.ErrorType, ErrorType.ErrorType_Ok, e.Message, 0, null);
							return;
						}
					}
				}

				if (pendingSend)
					FlushPending();

				// A fresh time is taken because receiving and flushing may have used up part of
				// the wait.
				if (!OnTimers(NowMs))
					return;
			}
		}

		/// <summary>
		/// Returns the smallest of 50 ms, the time until each ping is due, the time until the
		/// no-receive check fires, and the time to the close deadline, never less than 1. The +1
		/// matches the strict comparison in OnTimers. For example, with now 1000, a reliable ping
		/// due at 1030, last receive at 900 and a 10000 ms timeout, the result is min(50, 30, 9901)
		/// = 30.
		/// </summary>
		int WaitTimeMs(long now, long closeDeadline)
		{
			long waitMs = 50;
			if (m_state == S_Joined && !m_userClosed)
			{
				waitMs = Math.Min(waitMs, m_nextReliablePingMs - now);
				if (m_unreliablePingIntervalMs > 0)
					waitMs = Math.Min(waitMs, m_nextUnreliablePingMs - now);
			}
			waitMs = Math.Min(waitMs, m_lastReceiveMs + m_noReceiveTimeoutMs + 1 - now);
			if (closeDeadline >= 0)
				waitMs = Math.Min(waitMs, closeDeadline - now);
			return (int)Math.Max(waitMs, 1);
		}

		// False = closed.
		bool OnTimers(long now)
		{
			// A timeout during a user close ends the loop silently. Otherwise it is reported as
			// ConnectServerTimeout.
			if (now - m_lastReceiveMs > m_noReceiveTimeoutMs)
			{
				if (m_userClosed)
					return false;
				Drop(ErrorType.ErrorType_ConnectServerTimeout, ErrorType.ErrorType_Ok,
					"Local detected no receive.", 0, null);
				return false;
			}
			if (m_state == S_Joined && !m_userClosed)
			{
				if (now >= m_nextReliablePingMs)
				{
					SendReliablePing(now);
					// The next due time counts from when the ping was actually sent, so a late
					// wakeup shifts the schedule instead of causing catch-up bursts.
					m_nextReliablePingMs = now + m_reliablePingIntervalMs;
				}
				if (m_unreliablePingIntervalMs > 0 && now >= m_nextUnreliablePingMs)
				{
					SendUnreliablePing(now);
					m_nextUnreliablePingMs = now + m_unreliablePingIntervalMs;
				}
			}
			return true;
		}

		// -- Message dispatch ------------------------------------------------

		bool OnMessage(byte[] msg)
		{
			// The first byte is the message type. While handshaking, only handshake messages are
			// acted on. After joining, only RMIs, unreliable pongs and the server's timeout notice
			// are handled. A false result means the session has closed.
			if (msg.Length == 0)
				return true;
			byte id = msg[0];
			int state = m_state;

			if (state == S_Handshaking)
			{
				switch (id)
				{
					case PnProtocol.MT_NotifyStartupEnvironment:
						return OnNotifyStartupEnvironment(msg);

					case PnProtocol.MT_NotifyServerConnectSuccess:
						return OnNotifyServerConnectSuccess(msg);

					case PnProtocol.MT_NotifyProtocolVersionMismatch:
						Drop(ErrorType.ErrorType_ProtocolVersionMismatch, ErrorType.ErrorType_Ok,
							"The server rejected the protocol version (NotifyProtocolVersionMismatch).", 0, null);
						return false;

					case PnProtocol.MT_NotifyServerDeniedConnection:
					{
						byte[] reply = null;
						try
						{
							// The reply payload is optional. If it is malformed, the denial is
							// still reported, with a null reply.
							reply = new PnReader(msg, 1).ByteArray();
						}
						catch (PnFormatException)
						{
						}
						Drop(ErrorType.ErrorType_NotifyServerDeniedConnection, ErrorType.ErrorType_Ok,
							"Server denied connection attempt.", 0, reply);
						return false;
					}

					case PnProtocol.MT_NotifyLicenseMismatch:
						Drop(ErrorType.ErrorType_InvalidLicense, ErrorType.ErrorType_Ok,
							"NotifyLicenseMismatch", 0, null);
						return false;

					case PnProtocol.MT_ConnectServerTimedout:
						Drop(ErrorType.ErrorType_ConnectServerTimeout, ErrorType.ErrorType_Ok,
							"Remote detected no receive.", 0, null);
						return false;

					default:
						Log("ignored message type " + id + " before the handshake completed");
						return true;
				}
			}

			if (state != S_Joined)
				return true;

			switch (id)
			{
				case PnProtocol.MT_Rmi:
					return OnRmi(msg);

				case PnProtocol.MT_UnreliablePong:
					OnUnreliablePong(msg);
					return true;

				case PnProtocol.MT_ConnectServerTimedout:
					Drop(ErrorType.ErrorType_ConnectServerTimeout, ErrorType.ErrorType_Ok,
						"Remote detected no receive.", 0, null);
					return false;

				default:
					return true;
			}
		}

		/// <summary>
		/// Fields are read in sequence, and those this client does not use are read only to move
		/// past them. Trailing bytes count as a protocol version mismatch. If the message is
		/// accepted, the server's settings are applied and a ConnectionRequest is sent back with
		/// the suggested host id.
		/// </summary>
		bool OnNotifyStartupEnvironment(byte[] msg)
		{
			PnNetSettings settings;
			int suggestedHostId;
			try
			{
				PnReader r = new PnReader(msg, 1);
				r.Bool();
				settings = PnNetSettings.Read(r);
				r.ByteArray();
				suggestedHostId = r.I32();
				if (!r.AtEnd)
					throw new PnFormatException(ErrorType.ErrorType_ProtocolVersionMismatch,
						r.Remaining + " unexpected trailing bytes");
			}
			catch (PnFormatException e)
			{
				Drop(ErrorType.ErrorType_ProtocolVersionMismatch, ErrorType.ErrorType_TCPConnectFailure,
					"NSE-R4: bad NotifyStartupEnvironment (" + e.Message + ")", 0, null);
				return false;
			}

			// Encrypted messaging is not implemented: fail explicitly rather than
			// exchange messages the server cannot read.
			if (settings.EnableEncryptedMessaging)
			{
				Drop(ErrorType.ErrorType_EncryptFail, ErrorType.ErrorType_TCPConnectFailure,
					"The server requires encrypted messaging, which the managed ProudNet " +
					"client does not implement.", 0, null);
				return false;
			}

			m_startupReceived = true;
			// The timeout takes the same at-least-1000 ms rule as NotifyChangedTimeoutTime. A
			// positive ClientMessageMaxLength updates both the send check and the decoder's
			// receive limit.
			if (settings.DefaultTimeoutTimeMs >= 1000)
				m_noReceiveTimeoutMs = settings.DefaultTimeoutTimeMs;
			if (settings.ClientMessageMaxLength > 0)
			{
				m_maxMessageLength = settings.ClientMessageMaxLength;   // facade misuse checks only
				m_decoder.MaxMessageLength = settings.ClientMessageMaxLength;
			}
			try
			{
				m_socket.NoDelay = !settings.EnableNagleAlgorithm;
			}
			catch (Exception)
			{
			}

			// Connection request with the SDK version fields.
			PnWriter w = new PnWriter(64);
			// The false flag matches the refusal of encrypted messaging above.
			w.U8(PnProtocol.MT_ConnectionRequest)
				.I32(PnProtocol.RuntimePlatform)
				.Bool(false)                            // no encryption
				.I32(suggestedHostId)
				.ByteArray(null)
				.Guid(m_protocolVersion)
				.I32(PnProtocol.InternalNetVersion);
			SendFrame(PnWriter.Frame(w.Buffer, 0, w.Length));
			return true;
		}

		bool OnNotifyServerConnectSuccess(byte[] msg)
		{
			int hostId;
			byte[] spawnRmiReply;
			long now;
			try
			{
				// Only the host id and the spawn reply are kept. The remaining fields are read to
				// reach the end of the message, where any leftover bytes fail the handshake.
				PnReader r = new PnReader(msg, 1);
				hostId = r.I32();
				spawnRmiReply = r.ByteArray();
				r.StringA();
				r.U16();
				r.Guid();
				r.I32();
				r.I32();
				r.I32();
				r.SkipFieldMap();
				if (!r.AtEnd)
					throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat,
						r.Remaining + " unexpected trailing bytes");
			}
			catch (PnFormatException e)
			{
				Drop(ErrorType.ErrorType_InvalidPacketFormat, ErrorType.ErrorType_Ok,
					"Bad format in NotifyServerConnectSuccess (" + e.Message + ")", 0, null);
				return false;
			}

			if (!m_startupReceived)
				Log("NotifyServerConnectSuccess before NotifyStartupEnvironment (accepted)");

			now = NowMs;
			// The first reliable ping is due at once. The first unreliable ping is spread randomly
			// over half the interval: with an interval of 1000, it falls 0 to 499 ms after
			// joining.
			m_nextReliablePingMs = now;
			m_nextUnreliablePingMs = now + NextRandom(Math.Max(m_unreliablePingIntervalMs / 2, 1));

			lock (m_lock)
			{
				// Joined is reached only from Handshaking. The state still becomes Joined during a
				// user close, so Loop's close path sends ShutdownTcp, but no Join event is queued.
				if (m_state != S_Handshaking)
					return false;
				m_hostId = hostId;
				m_state = S_Joined;
				if (!m_userClosed)
					m_events.Enqueue(PnEvent.Join(
						new ErrorInfo(ErrorType.ErrorType_Ok, ErrorType.ErrorType_Ok, HostID.HostID_Server, "", 0),
						spawnRmiReply));
			}
			Log("joined, HostID " + hostId);
			return true;
		}

		bool OnRmi(byte[] msg)
		{
			// Messages shorter than the type byte plus the 16-bit id are ignored.
			if (msg.Length < 3)
				return true;
			// The id is little-endian. For example, the bytes 0x18 and 0xF6 give 0xF618, which is
			// 63000.
			int rmiId = msg[1] | (msg[2] << 8);

			// Ids from 63000 up are reserved: 63000..63999 are handled here,
			// higher ones are dropped.
			if (rmiId >= PnProtocol.InternalRmiFirst)
				return rmiId > PnProtocol.S2C_Last || OnProudS2C(rmiId, msg);

			lock (m_lock)
			{
				if (!m_userClosed && m_state == S_Joined)
					m_events.Enqueue(PnEvent.Rmi(msg));
			}
			return true;
		}

		bool OnProudS2C(int rmiId, byte[] msg)
		{
			try
			{
				// Reading starts at offset 3, after the type byte and the 16-bit id. Format errors
				// are logged, and the connection stays up.
				PnReader r = new PnReader(msg, 3);
				switch (rmiId)
				{
					case PnProtocol.S2C_ReliablePong:   // ping report from the server
					{
						int serverMidpointTime = r.I32();
						// The local clock is truncated to int, just as SendReliablePing truncates
						// the time it sends. For example, a local time of 5200 and a received
						// value of 5000 give a ping of 100.
						UpdateServerTcpPing(((int)NowMs - serverMidpointTime) / 2);
						return true;
					}

					case PnProtocol.S2C_ShutdownTcpAck:   // server confirms the user's close
						// An ack during a user close ends the loop silently. An ack without a user
						// close is reported as DisconnectFromLocal.
						if (m_userClosed)
							return false;
						Drop(ErrorType.ErrorType_DisconnectFromLocal, ErrorType.ErrorType_TCPConnectFailure,
							"User called Disconnect().", 0, null);
						return false;

					case PnProtocol.S2C_RequestAutoPrune:   // server orders the connection closed
						Drop(ErrorType.ErrorType_DisconnectFromRemote, ErrorType.ErrorType_TCPConnectFailure,
							"VIA-AP", 0, null);
						return false;

					case PnProtocol.S2C_NotifyChangedTimeoutTime:   // server applies a new no-receive timeout
					{
						int timeoutMs = r.I32();
						if (timeoutMs >= 1000)
							m_noReceiveTimeoutMs = timeoutMs;
						return true;
					}

					default:
						return true;   // unknown reserved id: ignored, connection stays up
				}
			}
			catch (PnFormatException e)
			{
				Log("bad ProudS2C RMI " + rmiId + ": " + e.Message);
				return true;
			}
		}

		void UpdateServerTcpPing(int ping)
		{
			// Non-positive samples become 1, so 0 keeps meaning that no sample exists yet. The new
			// sample is weighted 80%: recent 100 and sample 200 give 180. Integer division
			// truncates, so recent 100 and sample 101 stay at 100.
			int sample = ping > 0 ? ping : 1;
			m_lastPingMs = sample;
			int recent = m_recentPingMs;
			m_recentPingMs = recent == 0 ? sample : recent + (sample - recent) * 80 / 100;   // 0.8/0.2 EWMA
		}

		void OnUnreliablePong(byte[] msg)
		{
			try
			{
				// The round trip is measured from the send time the pong carries. Only values from
				// 0 up to ten minutes are accepted. For example, sent at 1000, received at 1100
				// with server time 50000 gives an rtt of 100 and an offset of 50000 + 50 - 1100 =
				// 48950.
				PnReader r = new PnReader(msg, 1);
				long clientUdpSend = r.I64();
				long serverTime = r.I64();
				long now = NowMs;
				long rtt = now - clientUdpSend;
				if (rtt >= 0 && rtt < 10 * 60 * 1000)
					m_serverTimeOffsetMs = serverTime + rtt / 2 - now;
			}
			catch (PnFormatException)
			{
			}
		}

		// -- Keepalive frames ------------------------------------------------

		void SendReliablePing(long now)
		{
			// The frame count is reset here, but elapsed is measured from m_lastRateSampleMs,
			// which only SendUnreliablePing advances. For example, 120 frames over 2000 ms gives
			// 60.0.
			int frameCount = Interlocked.Exchange(ref m_frameMoveCount, 0);
			long elapsed = now - m_lastRateSampleMs;
			double frameRate = elapsed > 0 ? frameCount * 1000.0 / elapsed : 0;

			PnWriter w = new PnWriter(40);
			w.U8(PnProtocol.MT_Rmi)
				.U16(PnProtocol.C2S_ReliablePing)
				.F64(frameRate)
				.I32((int)now)
				.I32(0)
				.I32(m_lastPingMs)
				.EmptyFieldMap();
			SendFrame(PnWriter.Frame(w.Buffer, 0, w.Length));
		}

		void SendUnreliablePing(long now)
		{
			long elapsed = now - m_lastRateSampleMs;
			// For example, 50000 bytes over 500 ms gives 100000. Both the byte counter and the
			// sample time start again from here.
			long bps = elapsed > 0 ? m_bytesReceivedSinceSample * 1000 / elapsed : 0;
			m_bytesReceivedSinceSample = 0;
			m_lastRateSampleMs = now;

			PnWriter w = new PnWriter(32);
			w.U8(PnProtocol.MT_UnreliablePing)
				.I64(now)
				.I32(m_recentPingMs)
				.Scalar(bps)
				.I32(0);
			SendFrame(PnWriter.Frame(w.Buffer, 0, w.Length));
		}

		static byte[] BuildShutdownTcp()
		{
			// A fresh frame is built on each call, since the frame may be queued in the pending
			// buffer.
			PnWriter w = new PnWriter(16);
			w.U8(PnProtocol.MT_Rmi)
				.U16(PnProtocol.C2S_ShutdownTcp)
				.ByteArray(null)
				.EmptyFieldMap();
			return PnWriter.Frame(w.Buffer, 0, w.Length);
		}

		// -- Socket I/O ------------------------------------------------------

		bool SendFrame(byte[] frame)
		{
			// SendFrame can be called from both the game thread and the I/O thread. A direct send
			// is tried only when nothing is queued, so frames never jump ahead of bytes that are
			// already waiting. A partial write or WouldBlock queues the remainder.
			lock (m_sendLock)
			{
				Socket socket = m_socket;
				if (socket == null || m_sendError != 0)
					return false;
				int written = 0;

				if (m_pendingEnd == m_pendingStart)
				{
					int n;
					SocketError error;
					try
					{
						n = socket.Send(frame, 0, frame.Length, 0, out error);
					}
					catch (ObjectDisposedException)
					{
						return false;
					}
					catch (SocketException e)
					{
						n = 0;
						error = e.SocketErrorCode;
					}
					if (error == SocketError.Success)
						written = n;
					else if (error != SocketError.WouldBlock)
					{
						m_sendError = (int)error;
						return false;
					}
					if (written >= frame.Length)
						return true;
				}

				int rest = frame.Length - written;
				// Once the 8 MiB cap would be exceeded, the stored error makes every later send
				// fail and Loop closes the session.
				if (m_pendingEnd - m_pendingStart + rest > MaxPendingSendBytes)
				{
					m_sendError = 10055;
					return false;
				}

				// The first allocation is at least 16 KiB. When the end would overflow, the live
				// bytes move to the front, and the array is replaced only if they still do not
				// fit. For example, with a 16384-byte buffer, start 10000, end 16000 and rest
				// 2000, the bytes are compacted in place and the new end is 8000. With 15000 live
				// bytes and a rest of 4000, the buffer grows to 32768.
				if (m_pending == null)
					m_pending = new byte[Math.Max(rest, 16 * 1024)];
				else if (m_pendingEnd + rest > m_pending.Length)
				{
					int live = m_pendingEnd - m_pendingStart;
					byte[] bigger = m_pending;
					if (live + rest > m_pending.Length)
						bigger = new byte[Math.Max(m_pending.Length * 2, live + rest)];
					Buffer.BlockCopy(m_pending, m_pendingStart, bigger, 0, live);
					m_pending = bigger;
					m_pendingStart = 0;
					m_pendingEnd = live;
				}
				Buffer.BlockCopy(frame, written, m_pending, m_pendingEnd, rest);
				m_pendingEnd += rest;
				return true;
			}
		}

		bool HasPendingSend()
		{
			lock (m_sendLock)
				return m_pendingEnd > m_pendingStart;
		}

		/// <summary>
		/// Sends until the buffer is empty, the socket would block, or an error occurs. Offsets
		/// reset to 0 when the buffer drains, so the next frames start at the front.
		/// </summary>
		void FlushPending()
		{
			lock (m_sendLock)
			{
				Socket socket = m_socket;
				if (socket == null)
					return;
				while (m_pendingEnd > m_pendingStart)
				{
					int n;
					SocketError error;
					try
					{
						n = socket.Send(m_pending, m_pendingStart, m_pendingEnd - m_pendingStart, 0, out error);
					}
					catch (ObjectDisposedException)
					{
						return;
					}
					catch (SocketException e)
					{
						n = 0;
						error = e.SocketErrorCode;
					}
					if (error == SocketError.WouldBlock)
						break;
					if (error != SocketError.Success)
					{
						m_sendError = (int)error;   // reported by Loop, never thrown here
						break;
					}
					if (n <= 0)
						break;
					m_pendingStart += n;
				}
				if (m_pendingStart == m_pendingEnd)
					m_pendingStart = m_pendingEnd = 0;
			}
		}

		void CloseSocket()
		{
			Socket socket;
			// The socket is cleared under the lock so a concurrent SendFrame sees null and returns
			// false. Any queued bytes are discarded, and Close runs outside the lock.
			lock (m_sendLock)
			{
				socket = m_socket;
				m_socket = null;
				m_pendingStart = m_pendingEnd = 0;
			}
			CloseQuietly(socket);
		}

		static void CloseQuietly(Socket s)
		{
			if (s == null)
				return;
			try
			{
				s.Close();
			}
			catch (Exception)
			{
			}
		}

		static int SocketErrorOf(Exception e)
		{
			// Returns 0 for null or for any exception that is not a SocketException.
			SocketException socketException = e as SocketException;
			return socketException != null ? (int)socketException.SocketErrorCode : 0;
		}

		// Xorshift; the unsigned modulo keeps the result non-negative.
		static int NextRandom(int max)
		{
			// The interlocked increment gives each call a different seed, even across sessions.
			// The result lies in [0, max), and a max of 0 or less is treated as 1, which always
			// gives 0.
			int seed = Interlocked.Increment(ref s_seed);
			int x = seed ^ (seed << 13);
			x ^= x >> 17;
			x ^= x << 5;
			return (int)(((uint)x) % (uint)Math.Max(max, 1));
		}

		internal static long NowMs
		{
			// Milliseconds since the class was first used. It does not change with the wall clock.
			get { return s_clock.ElapsedMilliseconds; }
		}

		void Log(string text)
		{
			if (m_log == null)
				return;
			// Every line is prefixed with host:port, and exceptions from the callback are
			// swallowed so logging cannot end the I/O thread.
			try
			{
				m_log("[ProudNet " + m_name + "] " + text);
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// Carries the ErrorType that Loop and the handshake handlers pass to Drop, along with the
	/// message text.
	/// </summary>
	internal sealed class PnFormatException : Exception
	{
		public readonly ErrorType ErrorType;

		public PnFormatException(ErrorType errorType, string message)
			: base(message)
		{
			ErrorType = errorType;
		}
	}
}
