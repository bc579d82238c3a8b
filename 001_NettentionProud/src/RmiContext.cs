using System;
using System.Net;

namespace Nettention.Proud
{
	/// <summary>
	/// How an RMI is sent, or where a received one came from.
	/// </summary>
	public class RmiContext
	{
		/// <summary>
		/// Sending over the reliable (TCP) path, the only one this client has.
		/// </summary>
		public static readonly RmiContext ReliableSend = new RmiContext();

		public HostID sentFrom = HostID.HostID_None;
		public bool relayed;
		public object hostTag;
		public EncryptMode encryptMode = EncryptMode.EM_None;
		public CompressMode compressMode = CompressMode.CM_None;
	}

	/// <summary>
	/// A received RMI as a stub sees it: the message, its read offset past the packet type,
	/// and where it came from.
	/// </summary>
	public class ReceivedMessage
	{
		internal Message unsafeMessage;
		internal HostID remoteHostID = HostID.HostID_None;
		internal bool relayed;
		internal EncryptMode encryptMode;
		internal CompressMode compressMode;
		internal IPEndPoint remoteAddr_onlyUdp;

		public Message ReadOnlyMessage
		{
			get { return unsafeMessage; }
		}

		public HostID RemoteHostID
		{
			get { return remoteHostID; }
		}

		public bool IsRelayed
		{
			get { return relayed; }
		}

		public EncryptMode EncryptMode
		{
			get { return encryptMode; }
		}

		public CompressMode CompressMode
		{
			get { return compressMode; }
		}
	}
}
