using System;
using System.Net;

namespace Nettention.Proud
{
	/// <summary>
	/// Runtime settings that apply to every NetClient in the process.
	/// </summary>
	/// <remarks>
	/// Change them before the first connect rather than in the middle of a session.
	/// </remarks>
	public static class ProudNetClientSettings
	{
		/// <summary>
		/// Sink for diagnostic messages. Left null, the stack goes silent. On Unity,
		/// point this at a logger of your choice.
		/// </summary>
		public static Action<string> Log;

		/// <summary>
		/// Sink for exceptions thrown by RMI handlers that are swallowed deliberately.
		/// Left null, those exceptions are dropped.
		/// </summary>
		public static Action<string, System.Exception> HandlerException;

		/// <summary>How long the TCP connect may take before it fails.</summary>
		public static int TcpConnectTimeoutMs = 30000;

		/// <summary>
		/// How long a connection may go without traffic before it is declared dead.
		/// </summary>
		public static int NoReceiveTimeoutMs = 20000;

		/// <summary>
		/// Interval between reliable pings once a TCP session is up.
		/// </summary>
		public static int ReliablePingIntervalMs = 4300;

		/// <summary>Interval between unreliable (UDP) pings over an established connection.</summary>
		public static int UnreliablePingIntervalMs = 4300;

		/// <summary>
		/// How long Disconnect waits for the socket thread to confirm its shutdown
		/// before tearing the socket out from under it.
		/// </summary>
		public static int GracefulDisconnectTimeoutMs = 2000;

		/// <summary>
		/// When an RMI handler throws, treat the RMI as handled (the connection is
		/// protocol-synchronized then and can carry on) rather than unmatched.
		/// On by default; turned off, the exception goes to the exception handler
		/// and the RMI counts as unmatched.
		/// </summary>
		public static bool KeepSessionOnHandlerException = true;
	}

	public class MessageSummary
	{
		/// <summary>
		/// Only payload, not Proud's internal header.
		/// </summary>
		public int payloadLength; //out

		public RmiID rmiID; //out

		public string rmiName = ""; //out

		public EncryptMode encryptMode;
		public CompressMode compressMode;
	}

	public class BeforeRmiSummary
	{
		public HostID hostID;

		public object hostTag;

		public RmiID rmiID;

		public string rmiName = "";
	}

	public class AfterRmiSummary
	{
		public HostID hostID;

		public object hostTag;
		
		public RmiID rmiID;

		public string rmiName = "";

		public long elapsedTime;
	}

	/// <summary>
	/// Returns milliseconds since the first call in the process, so the first call returns 0. A
	/// tick is 100 ns and there are 10,000 ticks per ms. For example, 25,000,000 ticks after the
	/// base gives 2500.
	/// </summary>
	public class PreciseCurrentTime
	{
		private static object timeCritSec = new object();
		static long baseTime = 0;
		private static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
		public static long GetTimeMs()
		{
			// The lock ensures the base time is set exactly once when several threads make the
			// first call concurrently.
			lock (timeCritSec)
			{
				// The stopwatch is monotonic, so clock adjustments do not affect it.
				if (!clock.IsRunning)
					clock.Start();
				// C# uses 100ns Tick
				long tickTime = clock.Elapsed.Ticks;
				// Zero marks "no base yet". The stopwatch starts on the first call, so the base is at most a few ticks.
				if (baseTime == 0)
					baseTime = tickTime;

				long currTime = (tickTime - baseTime) / 10000;

				return currTime;						
			}
		}
	}

	/// <summary>
	/// This is a wrapper around System.Guid. The parameterless constructor gives System.Guid.Empty.
	/// </summary>
	public class Guid : IDisposable
	{
		internal System.Guid m_value;

		public Guid()
		{
			this.m_value = System.Guid.Empty; 
		}

		public Guid(System.Guid managedGuid)
		{
			this.m_value = managedGuid;
		}

		public System.Guid ToManaged()
		{ 
			return this.m_value; 
		}

		public virtual void Dispose()
		{
			// Dispose only suppresses finalization, because the wrapper holds no native resource.
			System.GC.SuppressFinalize(this);
		}

		public override string ToString()
		{
			// The "B" format puts the value in braces, as in
			// {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
			return m_value.ToString("B");
		}
	}

	public class NetConnectionParam : IDisposable
	{
		private string m_serverIP = string.Empty;

		public string serverIP
		{
			get { return m_serverIP; }
			set
			{
				// A null value is stored as an empty string, so the getter never returns null.
				m_serverIP = value ?? string.Empty;
			}
		}
		/// <summary>
		/// The default is 0, which Connect rejects, so this must be set before connecting.
		/// </summary>
		public ushort serverPort
		{
			get;
			set;
		}

		private Guid m_protocolVersion = new Guid();
		public Guid protocolVersion
		{
			get { return m_protocolVersion; }
			set
			{
				// A null value is replaced by a wrapper around an empty GUID, so the getter never
				// returns null.
				m_protocolVersion = value ?? new Guid();
			}
		}

		public NetConnectionParam()
		{
		}

		public virtual void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// IP/port value class with string type IP
	/// </summary>
	public class NamedAddrPort : IDisposable
	{
		private string m_addr = string.Empty;

		public string addr
		{
			get { return m_addr; }
			set
			{
				// A null value is stored as an empty string, so the getter never returns null.
				m_addr = value ?? string.Empty;
			}
		}
		public ushort port
		{
			get;
			set;
		}

		public NamedAddrPort()
		{
		}

		public virtual void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// IP/port pair
	/// </summary>
	public class AddrPort : IDisposable
	{
		readonly System.Net.IPAddress m_addr;

		public ushort port
		{
			get;
			private set;
		}

		internal AddrPort(System.Net.IPAddress addr, ushort port)
		{
			// A null address becomes IPAddress.Any, so GetIPAddr never returns null.
			m_addr = addr ?? System.Net.IPAddress.Any;
			this.port = port;
		}

		public System.Net.IPAddress GetIPAddr()
		{
			return m_addr;
		}

		public virtual void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	public class RemoteOfflineEventArgs : IDisposable
	{
		public HostID remoteHostID
		{
			get;
			internal set;
		}

		public RemoteOfflineEventArgs()
		{
			// remoteHostID stays HostID_None until it is set from inside the assembly.
			this.remoteHostID = HostID.HostID_None;
		}

		public virtual void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}
	}


	public class RemoteOnlineEventArgs : IDisposable
	{
		public HostID remoteHostID
		{
			get;
			internal set;
		}

		public RemoteOnlineEventArgs()
		{
			this.remoteHostID = HostID.HostID_None;
		}

		public virtual void Dispose()
		{
			System.GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Message compression option.
	/// </summary>
	public enum CompressMode
	{
		CM_None,
		CM_Zip,
	}

	/// <summary>
	/// Message encryption option.
	/// </summary>
	public enum EncryptMode
	{
		EM_None,
		EM_Secure,
		EM_Fast,
		/// <summary>
		/// EM_LAST counts the modes above it and is not itself a usable mode.
		/// </summary>
		EM_LAST,
	}

	/// <summary>
	/// Network system error/reason code.
	/// </summary>
	public enum ErrorType
	{
		/// <summary>
		/// Values are numbered by declaration order starting at 0. The Reserved entries hold their
		/// slots, and inserting a member anywhere except the end renumbers everything after it.
		/// </summary>
		ErrorType_Ok,
		ErrorType_Unexpected,
		ErrorType_AlreadyConnected,
		ErrorType_TCPConnectFailure,
		ErrorType_InvalidSessionKey,
		ErrorType_EncryptFail,
		ErrorType_DecryptFail,
		ErrorType_ConnectServerTimeout,
		ErrorType_ProtocolVersionMismatch,
		ErrorType_InvalidLicense,
		ErrorType_NotifyServerDeniedConnection,
		ErrorType_Reserved01,
		ErrorType_DisconnectFromRemote,
		ErrorType_DisconnectFromLocal,
		ErrorType_Reserved02,
		ErrorType_UnknownAddrPort,
		ErrorType_Reserved03,
		ErrorType_ServerPortListenFailure,
		ErrorType_AlreadyExists,
		ErrorType_PermissionDenied,
		ErrorType_BadSessionGuid,
		ErrorType_InvalidCredential,
		ErrorType_InvalidHeroName,
		ErrorType_Reserved06,
		ErrorType_Reserved07,
		ErrorType_Reserved08,
		ErrorType_UnitTestFailed,
		ErrorType_P2PUdpFailed,
		ErrorType_ReliableUdpFailed,
		ErrorType_ServerUdpFailed,
		ErrorType_NoP2PGroupRelation,
		ErrorType_ExceptionFromUserFunction,
		ErrorType_UserRequested,
		ErrorType_InvalidPacketFormat,
		ErrorType_TooLargeMessageDetected,
		ErrorType_NoNeedWebSocketEncryption,
		ErrorType_ValueNotExist,
		ErrorType_TimeOut,
		ErrorType_LoadedDataNotFound,
		ErrorType_SendQueueIsHeavy,
		ErrorType_TooSlowHeartbeatWarning,
		ErrorType_CompressFail,
		ErrorType_LocalSocketCreationFailed,
		Error_NoneAvailableInPortPool,
		ErrorType_InvalidPortPool,
		ErrorType_InvalidHostID,
		ErrorType_MessageOverload,
		ErrorType_DatabaseAccessFailed,
		ErrorType_OutOfMemory,
		ErrorType_AutoConnectionRecoveryFailed,
		ErrorType_NotImplementedRmi,
	}

	/// <summary>
	/// Represents identity of message's origin/destination that is used for sending/receiving message.
	/// </summary>
	public enum HostID
	{
		HostID_None = 0,
		/// <summary>
		/// OnReceiveRmi attributes every received RMI to this value.
		/// </summary>
		HostID_Server = 1,
		HostID_Last = 2,
	}

	public interface IRmiHost
	{
		/// <summary>
		/// Register proxy object with NetClient and NetServer.
		/// </summary>
		/// <param name="proxy"></param>
		void AttachProxy(RmiProxy proxy);

		/// <summary>
		/// Register stub object with NetClient and NetServer.
		/// </summary>
		/// <param name="stub"></param>
		void AttachStub(RmiStub stub);

        void ShowNotImplementedRmiWarning(String RMIName);

        void PostCheckReadMessage(Message msg, String RMIName);

        bool IsSimplePacketMode();

		/// <summary>
		/// Give a chance to handle exception triggered from Proud.NET framework.
		/// This method is also called when exceptions are thrown by RMI handlers.
		/// </summary>
		/// <param name="hostID">Remote host ID which the exception relates to.</param>
		/// <param name="ex">Exception thrown.</param>
		void NotifyException(HostID hostID, System.Exception ex);

        /// <summary>
        /// isExceptionEventAllowed와 대체 목적으로 여기로 옮겨온다.
        /// </summary>
        bool IsExceptionEventAllowed();
	}

	/// <summary>
	/// Message priority.
	/// </summary>
	public enum MessagePriority
	{
		/// <summary>
		/// priority 0 is for critical validation check and move out sender which cause serious error. Never allow message with this.
		/// </summary>
		MessagePriority_Ring0,

		/// <summary>
		/// priority 1 is for critical RMI call that must be serviced in high priority. You shouldn't allow message with this.
		/// </summary>
		MessagePriority_Ring1,

		/// <summary>
		/// For urgent message.
		/// </summary>
		MessagePriority_High,

		/// <summary>
		/// For medium priority message.
		/// </summary>
		MessagePriority_Medium,

		/// <summary>
		/// For non-urgent message. We can wait the time on this type be serviced.
		/// </summary>
		MessagePriority_Low,

		/// <summary>
		/// Only have name. Never be accepted the message with priority this.
		/// </summary>
		MessagePriority_Ring99,

		/// <summary>
		/// MessagePriority_LAST counts the priorities above it and is not itself a priority.
		/// </summary>
		MessagePriority_LAST
	}

	/// <summary>
	/// 메시지의 송수신에 있어 신뢰성 지정. 전송중 메시지를 잃어버리는 것을 방지하느냐에 대한 것이다.
	/// </summary>
	public enum MessageReliability
	{
		MessageReliability_Unreliable,

		MessageReliability_Reliable,

		/// <summary>
		/// MessageReliability_LAST counts the reliabilities above it and is not itself a
		/// reliability.
		/// </summary>
		MessageReliability_LAST
	}

	/// <summary>
	/// RMI ID reserved by Proud.NET framework.
	/// </summary>
	public enum RmiID
	{
		RmiID_None = 0,

		/// <summary>
		/// Only the two bounds are named here. Other IDs are 16-bit values cast to RmiID.
		/// </summary>
		RmiID_Last = UInt16.MaxValue,
	}

	/// <summary>
	/// Values for eGrowPolicy of AllocPolicy.
	/// </summary>
	public enum eGrowPolicy
	{
		/// <summary>
		/// M/16 is used as parameter for rehashing function. (Default).
		/// </summary>
		Normal = 0,

		/// <summary>
		/// M/4 is used as parameter for rehashing function.
		/// </summary>
		HighSpeed = 1,

		/// <summary>
		/// M/64 is used as parameter for rehashing function.
		/// </summary>
		LowMemory = 2,
	}
}
