// Stands in for the game's servers (matching, game room, clan) on the network side: a plain TCP
// listener on 127.0.0.1 that speaks what the client library's PnSession expects - the handshake
// (NotifyStartupEnvironment, the client's ConnectionRequest, then success, denial or protocol
// version mismatch), RMI frames, reliable and unreliable ping and pong, and the client's shutdown
// with its acknowledgement. Each received RMI goes to RmiReceived; Send puts RMIs back. No
// encryption, UDP or P2P, as in the client.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Nettention.Proud;

namespace GameServer
{
	public class NetServer : IDisposable
	{
		/// <summary>
		/// Decides whether a client may join; what the handler adds to reply reaches the client's
		/// JoinServerComplete (or its denial).
		/// </summary>
		public delegate bool ConnectionRequestDelegate(HostID remote, ByteArray reply);

		/// <summary>
		/// msg is the whole RMI with ReadOffset just past its id.
		/// </summary>
		public delegate void RmiReceivedDelegate(HostID remote, RmiID rmiID, Message msg);

		/// <summary>
		/// Left null, every client is accepted with an empty reply.
		/// </summary>
		public ConnectionRequestDelegate ConnectionRequest;
		public RmiReceivedDelegate RmiReceived;
		public Action<HostID> ClientJoined;
		public Action<HostID> ClientLeft;
		public Action<string> Log;

		/// <summary>
		/// Clients sending another protocol version are told of the mismatch and dropped.
		/// Guid.Empty accepts any.
		/// </summary>
		public System.Guid ProtocolVersion = System.Guid.Empty;

		/// <summary>
		/// Sent to clients as their no-receive timeout; a client silent this long is dropped.
		/// </summary>
		public int TimeoutMs = 20000;

		const int MaxMessageLength = 65536;

		static readonly Stopwatch s_clock = Stopwatch.StartNew();

		readonly TcpListener m_listener;
		readonly Thread m_acceptThread;
		readonly object m_lock = new object();
		readonly Dictionary<HostID, Client> m_clients = new Dictionary<HostID, Client>();
		int m_lastHostId = (int)HostID.HostID_Last;
		volatile bool m_disposed;

		sealed class Client
		{
			public HostID HostID;
			public Socket Socket;
			public volatile bool Joined;
			public readonly object SendLock = new object();
		}

		/// <summary>
		/// Listens on 127.0.0.1:port at once; port 0 takes a free one (see Port).
		/// </summary>
		public NetServer(int port)
		{
			m_listener = new TcpListener(IPAddress.Loopback, port);
			m_listener.Start();
			Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			m_acceptThread = new Thread(AcceptLoop);
			m_acceptThread.IsBackground = true;
			m_acceptThread.Name = "GameServer accept :" + Port;
			m_acceptThread.Start();
		}

		public int Port { get; private set; }

		public HostID[] GetClientHostIDs()
		{
			List<HostID> list = new List<HostID>();
			lock (m_lock)
			{
				foreach (Client c in m_clients.Values)
					if (c.Joined)
						list.Add(c.HostID);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Sends msg (an RmiID first, then its arguments) to a joined client. False when there is
		/// no such client or the socket failed.
		/// </summary>
		public bool Send(HostID remote, Message msg)
		{
			Client c = Find(remote);
			if (c == null || !c.Joined)
				return false;
			return SendFrame(c, PnWriter.FrameRmi(msg.RawBuffer, msg.Length));
		}

		/// <summary>
		/// Closes the client's connection; its client sees the server go away.
		/// </summary>
		public void Disconnect(HostID remote)
		{
			Client c = Find(remote);
			if (c != null)
				Close(c);
		}

		public void Dispose()
		{
			m_disposed = true;
			m_listener.Stop();
			Client[] all;
			lock (m_lock)
			{
				all = new Client[m_clients.Count];
				m_clients.Values.CopyTo(all, 0);
			}
			foreach (Client c in all)
				Close(c);
			m_acceptThread.Join(1000);
		}

		Client Find(HostID remote)
		{
			Client c;
			lock (m_lock)
				return m_clients.TryGetValue(remote, out c) ? c : null;
		}

		void AcceptLoop()
		{
			while (!m_disposed)
			{
				Socket s;
				try
				{
					s = m_listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;                     // listener stopped
				}
				Client c = new Client();
				c.Socket = s;
				c.HostID = (HostID)Interlocked.Increment(ref m_lastHostId);
				s.NoDelay = true;
				s.ReceiveTimeout = TimeoutMs;
				lock (m_lock)
					m_clients[c.HostID] = c;
				Thread t = new Thread(() => Run(c));
				t.IsBackground = true;
				t.Name = "GameServer client " + (int)c.HostID;
				t.Start();
			}
		}

		void Run(Client c)
		{
			try
			{
				SendMessage(c, BuildStartupEnvironment(c.HostID));
				PnFrameDecoder decoder = new PnFrameDecoder();
				decoder.MaxMessageLength = MaxMessageLength;
				byte[] buffer = new byte[65536];
				while (true)
				{
					int n = c.Socket.Receive(buffer);
					if (n == 0)
						return;                 // the client closed
					decoder.Feed(buffer, 0, n);
					byte[] msg;
					while (decoder.TryNext(out msg))
						if (!OnMessage(c, msg))
							return;
				}
			}
			catch (Exception e)
			{
				// A socket closed under Receive (Disconnect, Dispose) or timed out ends the client
				// quietly; anything else is reported.
				if (!(e is SocketException || e is ObjectDisposedException))
					WriteLog("client " + (int)c.HostID + " dropped: " + e);
			}
			finally
			{
				Close(c);
				bool joined;
				lock (m_lock)
				{
					m_clients.Remove(c.HostID);
					joined = c.Joined;
					c.Joined = false;
				}
				if (joined && ClientLeft != null)
					ClientLeft(c.HostID);
			}
		}

		/// <summary>
		/// False ends the connection.
		/// </summary>
		bool OnMessage(Client c, byte[] msg)
		{
			if (msg.Length == 0)
				return true;
			PnReader r = new PnReader(msg, 1);
			switch (msg[0])
			{
				case PnProtocol.MT_ConnectionRequest:
					return c.Joined || OnConnectionRequest(c, r);

				case PnProtocol.MT_UnreliablePing:
				{
					long clientTime = r.I64();
					PnWriter w = new PnWriter(24);
					w.U8(PnProtocol.MT_UnreliablePong).I64(clientTime).I64(s_clock.ElapsedMilliseconds);
					SendMessage(c, w);
					return true;
				}

				case PnProtocol.MT_Rmi:
					if (!c.Joined)
						return true;
					return OnRmi(c, msg, r.U16());

				default:
					return true;
			}
		}

		bool OnConnectionRequest(Client c, PnReader r)
		{
			r.I32();                            // runtime platform
			r.Bool();                           // encryption (never on)
			r.I32();                            // the host id suggested in the startup environment
			r.ByteArray();                      // user data
			System.Guid version = r.Guid();
			r.I32();                            // library version

			if (ProtocolVersion != System.Guid.Empty && version != ProtocolVersion)
			{
				SendMessage(c, new PnWriter(1).U8(PnProtocol.MT_NotifyProtocolVersionMismatch));
				return false;
			}

			ByteArray reply = new ByteArray();
			bool accept = ConnectionRequest == null || ConnectionRequest(c.HostID, reply);
			if (!accept)
			{
				SendMessage(c, new PnWriter(16).U8(PnProtocol.MT_NotifyServerDeniedConnection).ByteArray(reply.data));
				return false;
			}

			// The reply, then fields the client reads past: a string, a 16-bit value, a GUID,
			// three 32-bit values and an empty field map.
			PnWriter w = new PnWriter(64);
			w.U8(PnProtocol.MT_NotifyServerConnectSuccess)
				.I32((int)c.HostID)
				.ByteArray(reply.data)
				.ByteArray(null)
				.U16(0)
				.Guid(ProtocolVersion)
				.I32(0).I32(0).I32(0)
				.EmptyFieldMap();
			SendMessage(c, w);
			c.Joined = true;
			if (ClientJoined != null)
				ClientJoined(c.HostID);
			return true;
		}

		bool OnRmi(Client c, byte[] msg, ushort id)
		{
			switch (id)
			{
				case PnProtocol.C2S_ReliablePing:
				{
					PnReader r = new PnReader(msg, 3);
					r.I64();                    // frame rate
					int clientTime = r.I32();
					// The pong echoes the client's clock; the client halves the round trip.
					PnWriter w = new PnWriter(8);
					w.U8(PnProtocol.MT_Rmi).U16(PnProtocol.S2C_ReliablePong).I32(clientTime);
					SendMessage(c, w);
					return true;
				}

				case PnProtocol.C2S_ShutdownTcp:
					SendMessage(c, new PnWriter(3).U8(PnProtocol.MT_Rmi).U16(PnProtocol.S2C_ShutdownTcpAck));
					return false;

				default:
					// The library's own ids are not the game's.
					if (id >= 63000)
						return true;
					if (RmiReceived != null)
					{
						Message m = new Message(new ByteArray(msg, msg.Length));
						m.ReadOffset = 3;
						RmiReceived(c.HostID, (RmiID)id, m);
					}
					return true;
			}
		}

		PnWriter BuildStartupEnvironment(HostID hostId)
		{
			PnWriter w = new PnWriter(96);
			w.U8(PnProtocol.MT_NotifyStartupEnvironment)
				.Bool(false)
				.U8(0)                          // fallback method
				.I32(MaxMessageLength)          // server message max length
				.I32(MaxMessageLength)          // client message max length
				.I32(TimeoutMs)                 // the client's no-receive timeout
				.I32(0)                         // auto connection recovery timeout
				.U8(0)                          // direct P2P start condition
				.I32(0)                         // over-send suspecting threshold
				.Bool(false)                    // Nagle
				.I32(0).I32(0)                  // encryption key lengths
				.Bool(false)                    // server as P2P group member
				.Bool(false).Bool(false)        // encrypted messaging, P2P encrypted messaging
				.Bool(false).Bool(false)        // UPnP
				.Bool(false).Bool(false).Bool(false)
				.I32(0)
				.ByteArray(null)
				.I32((int)hostId);
			return w;
		}

		void SendMessage(Client c, PnWriter w)
		{
			SendFrame(c, PnWriter.Frame(w.Buffer, 0, w.Length));
		}

		bool SendFrame(Client c, byte[] frame)
		{
			lock (c.SendLock)
			{
				try
				{
					c.Socket.Send(frame);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		static void Close(Client c)
		{
			try
			{
				c.Socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			c.Socket.Close();
		}

		void WriteLog(string text)
		{
			if (Log != null)
				Log("[GameServer :" + Port + "] " + text);
		}
	}
}
