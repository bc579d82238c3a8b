/*
 * Defines a set of six peer-to-peer calls on the Nettention Proud RMI layer, with IDs 5001 to
 * 5006. Proxy turns a call into a Message whose first field is the RMI ID, followed by the
 * arguments in declaration order, and passes it to RmiSend for one or many hosts. Stub does the
 * reverse: ProcessReceivedMessage reads the ID, routes to a per-call reader that reads the
 * arguments back in that same order, and invokes the matching public delegate field, which callers
 * replace with their own handlers. Proxy and Stub report the same ID list from Common.
 */
namespace GameRoomServerC2C
{
	/// <summary>
	/// Holds the ID of each call. Proxy and Stub write and match the same numbers as literals, so
	/// changing a value here alone leaves the two out of step.
	/// </summary>
	class Common
	{
		public const Nettention.Proud.RmiID Test1 = (Nettention.Proud.RmiID)5001;
		public const Nettention.Proud.RmiID SyncFrameData = (Nettention.Proud.RmiID)5002;
		public const Nettention.Proud.RmiID RpcP2P = (Nettention.Proud.RmiID)5003;
		public const Nettention.Proud.RmiID MyPing = (Nettention.Proud.RmiID)5004;
		public const Nettention.Proud.RmiID LoadingProgress = (Nettention.Proud.RmiID)5005;
		public const Nettention.Proud.RmiID Emotion = (Nettention.Proud.RmiID)5006;
		/// <summary>
		/// Both Proxy.GetRmiIDList and Stub.GetRmiIDList return this one array, so both sides
		/// report the same six IDs.
		/// </summary>
		public static Nettention.Proud.RmiID[] RmiIDList = { 
			Test1,
			SyncFrameData,
			RpcP2P,
			MyPing,
			LoadingProgress,
			Emotion,
		};
	}

	/// <summary>
	/// Sender side: each call has one overload for a single host and one for an array of hosts.
	/// Both build the same message.
	/// </summary>
	class Proxy : Nettention.Proud.RmiProxy
	{
		public const string RmiName_Test1 = "";
		public const string RmiName_SyncFrameData = "";
		public const string RmiName_RpcP2P = "";
		public const string RmiName_MyPing = "";
		public const string RmiName_LoadingProgress = "";
		public const string RmiName_Emotion = "";
		public const string RmiName_First = "";

		/// <summary>
		/// Writes the ID, then msg, and returns the result of RmiSend.
		/// </summary>
		public bool Test1(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string msg)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			// Copies the core's simple packet mode onto the new message before any field is
			// written.
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5001;
			// The ID must be written first, because Stub.ProcessReceivedMessage reads it before
			// any argument to choose the reader.
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, msg);

			// A single remote is wrapped in a one-element array, so both overloads go through the
			// same RmiSend call.
			return RmiSend (new Nettention.Proud.HostID[]{remote}, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5001);
		}

		/// <summary>
		/// Builds the same message as the single-host overload and sends it to every host in
		/// remotes with one RmiSend call.
		/// </summary>
		public bool Test1(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string msg)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5001;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, msg);

			return RmiSend (remotes, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5001);
		}
		/// <summary>
		/// frame_data is written as one ByteArray after the ID, and
		/// ProcessReceivedMessage_SyncFrameData reads it back with the matching Marshaler.Read.
		/// </summary>
		public bool SyncFrameData(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray frame_data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5002;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, frame_data);

			return RmiSend (new Nettention.Proud.HostID[]{remote}, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5002);
		}

		public bool SyncFrameData(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray frame_data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5002;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, frame_data);

			return RmiSend (remotes, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5002);
		}
		/// <summary>
		/// Uses the same layout as SyncFrameData under ID 5003: the ID, then one ByteArray.
		/// </summary>
		public bool RpcP2P(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray rpc_data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5003;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, rpc_data);

			return RmiSend (new Nettention.Proud.HostID[]{remote}, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5003);
		}

		public bool RpcP2P(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray rpc_data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5003;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, rpc_data);

			return RmiSend (remotes, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5003);
		}
		/// <summary>
		/// Fields are written as uid then seconds. ProcessReceivedMessage_MyPing reads them in that
		/// order, so reordering them on only one side would misread both values.
		/// </summary>
		public bool MyPing(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, double seconds)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5004;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, seconds);

			return RmiSend (new Nettention.Proud.HostID[]{remote}, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5004);
		}

		public bool MyPing(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long uid, double seconds)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5004;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, seconds);

			return RmiSend (remotes, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5004);
		}
		/// <summary>
		/// Writes uid as a long and then percent as an int. Nothing here limits percent to a range.
		/// </summary>
		public bool LoadingProgress(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, int percent)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5005;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, percent);

			return RmiSend (new Nettention.Proud.HostID[]{remote}, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5005);
		}

		public bool LoadingProgress(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long uid, int percent)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5005;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, percent);

			return RmiSend (remotes, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5005);
		}
		/// <summary>
		/// Writes uid and then type, the same long-then-int layout as LoadingProgress, so only the
		/// ID at the front tells the two apart.
		/// </summary>
		public bool Emotion(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, int type)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5006;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, type);

			return RmiSend (new Nettention.Proud.HostID[]{remote}, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5006);
		}

		public bool Emotion(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long uid, int type)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = this.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)5006;
			__msg.Write(__msgid);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, type);

			return RmiSend (remotes, rmiContext, __msg, string.Empty, (Nettention.Proud.RmiID)5006);
		}
		/// <summary>
		/// Returns Common's shared list rather than a copy of its own.
		/// </summary>
		public override Nettention.Proud.RmiID[] GetRmiIDList()
		{
			return Common.RmiIDList;
		}
	}

	/// <summary>
	/// Receiver side: each call is a public delegate field whose default returns false. A handler
	/// must return true to count as implemented; otherwise the core's not-implemented warning fires
	/// each time that call arrives.
	/// </summary>
	class Stub : Nettention.Proud.RmiStub
	{
		public const string RmiName_Test1 = "";
		public const string RmiName_SyncFrameData = "";
		public const string RmiName_RpcP2P = "";
		public const string RmiName_MyPing = "";
		public const string RmiName_LoadingProgress = "";
		public const string RmiName_Emotion = "";
		public const string RmiName_First = "";
		public delegate bool Test1Delegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string msg);
		public Test1Delegate Test1 = new Test1Delegate ( delegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string msg) 
		{ 
			return false;
		} );
		public delegate bool SyncFrameDataDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray frame_data);
		public SyncFrameDataDelegate SyncFrameData = new SyncFrameDataDelegate ( delegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray frame_data) 
		{ 
			return false;
		} );
		public delegate bool RpcP2PDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray rpc_data);
		public RpcP2PDelegate RpcP2P = new RpcP2PDelegate ( delegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray rpc_data) 
		{ 
			return false;
		} );
		public delegate bool MyPingDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, double seconds);
		public MyPingDelegate MyPing = new MyPingDelegate ( delegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, double seconds) 
		{ 
			return false;
		} );
		public delegate bool LoadingProgressDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, int percent);
		public LoadingProgressDelegate LoadingProgress = new LoadingProgressDelegate ( delegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, int percent) 
		{ 
			return false;
		} );
		public delegate bool EmotionDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, int type);
		public EmotionDelegate Emotion = new EmotionDelegate ( delegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, int type) 
		{ 
			return false;
		} );

		/// <summary>
		/// Reports the same list as Proxy, so the receiving side lists exactly the IDs the proxy
		/// can send.
		/// </summary>
		public override Nettention.Proud.RmiID[] GetRmiIDList {get{ return Common.RmiIDList;}}

		/// <summary>
		/// Returns true when the leading ID belongs to this set and its reader has run. Otherwise
		/// it returns false with the read position put back where it started.
		/// </summary>
		public override bool ProcessReceivedMessage(Nettention.Proud.ReceivedMessage pa, object hostTag)
		{
			Nettention.Proud.HostID remote = pa.RemoteHostID;
			// A sender with no host ID only raises a warning; the message is still dispatched.
			if(remote == Nettention.Proud.HostID.HostID_None)
			{
				this.ShowUnknownHostIDWarning(remote);
			}

			Nettention.Proud.Message __msg = pa.ReadOnlyMessage;
			// Saved so a message that does not belong to this set can be rewound to where it
			// started.
			int __first_offset1 = __msg.ReadOffset;
			Nettention.Proud.RmiID __msgid = (Nettention.Proud.RmiID)0;
			// If even the ID cannot be read, the switch is skipped and the offset is rewound.
			if(__msg.Read(ref __msgid))
			{
				// For example, a message starting with 5004 goes to ProcessReceivedMessage_MyPing
				// and returns true, while 5099 matches no case and falls through to the rewind.
				switch ((int)__msgid)
				{
				case (int)(Nettention.Proud.RmiID)5001: 
					// Each case returns true once its reader has run, whatever the user delegate
					// returned. A missing handler shows up as a warning, not as false here.
					ProcessReceivedMessage_Test1(__msg, pa, hostTag, remote);
					return true;
				case (int)(Nettention.Proud.RmiID)5002: 
					ProcessReceivedMessage_SyncFrameData(__msg, pa, hostTag, remote);
					return true;
				case (int)(Nettention.Proud.RmiID)5003: 
					ProcessReceivedMessage_RpcP2P(__msg, pa, hostTag, remote);
					return true;
				case (int)(Nettention.Proud.RmiID)5004: 
					ProcessReceivedMessage_MyPing(__msg, pa, hostTag, remote);
					return true;
				case (int)(Nettention.Proud.RmiID)5005: 
					ProcessReceivedMessage_LoadingProgress(__msg, pa, hostTag, remote);
					return true;
				case (int)(Nettention.Proud.RmiID)5006: 
					ProcessReceivedMessage_Emotion(__msg, pa, hostTag, remote);
					return true;


				}
			}

			// Rewinds past the ID bytes already consumed, so the message is left as it arrived.
			__msg.ReadOffset = __first_offset1;
			return false;
		}

		/// <summary>
		/// Called after each handler only when enableStubProfiling is set; the default does
		/// nothing.
		/// </summary>
		public AfterRmiInvocationDelegate AfterRmiInvocation = new AfterRmiInvocationDelegate(
			delegate(Nettention.Proud.AfterRmiSummary summary)
			{
				;
			}
		);

		/// <summary>
		/// Called before each handler under the same flag; the default does nothing.
		/// </summary>
		public BeforeRmiInvocationDelegate BeforeRmiInvocation = new BeforeRmiInvocationDelegate(
			delegate(Nettention.Proud.BeforeRmiSummary summary)
			{
				;
			}
		);

		/// <summary>
		/// Each per-call reader follows the same order: build the context, read the arguments, run
		/// the read check, optionally log and profile, then invoke the delegate.
		/// </summary>
		void ProcessReceivedMessage_Test1( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			// The context copies the sender, relay flag, host tag, encryption mode and compression
			// mode from the received message, so the handler sees how the call arrived.
			Nettention.Proud.RmiContext rmiContext1 = new Nettention.Proud.RmiContext();
			rmiContext1.sentFrom = pa.RemoteHostID;
			rmiContext1.relayed = pa.IsRelayed;
			rmiContext1.hostTag = hostTag;
			rmiContext1.encryptMode = pa.EncryptMode;
			rmiContext1.compressMode = pa.CompressMode;
			string msg;
			// Reads msg at the position Proxy.Test1 wrote it.
			Nettention.Proud.Marshaler.Read(__msg, out msg);

			// Placed after the last Read, so the core sees the read position at the end of all
			// arguments.
			this.core.PostCheckReadMessage(__msg, string.Empty);

			if(this.enableNotifyCallFromStub)
			{
				// Builds a display string in which each argument is followed by a comma; a msg of
				// "hi" becomes "hi,".
				string __rmiNameToDisplay=string.Empty;
				__rmiNameToDisplay += msg+",";
				NotifyCallFromStub((Nettention.Proud.RmiID)5001, string.Empty, __rmiNameToDisplay);

			}
			if(this.enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary __before = new Nettention.Proud.BeforeRmiSummary();
				__before.rmiID = (Nettention.Proud.RmiID)5001;
				__before.rmiName = string.Empty;
				__before.hostID = remote;
				__before.hostTag = hostTag;
				BeforeRmiInvocation(__before);
			}

			// The start time is taken even when profiling is off, but it is only used for
			// elapsedTime.
			long __stubProfilingStartTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// A false result, including the default delegate's, raises the not-implemented
			// warning, and the message still counts as processed.
			if (!Test1(remote, rmiContext1, msg))
			{
				this.core.ShowNotImplementedRmiWarning(string.Empty);
			}

			if(this.enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary __after = new Nettention.Proud.AfterRmiSummary();
				__after.rmiID = (Nettention.Proud.RmiID)5001;
				__after.rmiName = string.Empty;
				__after.hostID = remote;
				__after.hostTag = hostTag;
				// The elapsed time in milliseconds covers only the delegate call and the warning;
				// a start at 1000 and an end at 1004 gives 4.
				__after.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				AfterRmiInvocation(__after);
			}
		}
		void ProcessReceivedMessage_SyncFrameData( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext1 = new Nettention.Proud.RmiContext();
			rmiContext1.sentFrom = pa.RemoteHostID;
			rmiContext1.relayed = pa.IsRelayed;
			rmiContext1.hostTag = hostTag;
			rmiContext1.encryptMode = pa.EncryptMode;
			rmiContext1.compressMode = pa.CompressMode;
			Nettention.Proud.ByteArray frame_data;
			// Reads frame_data as one ByteArray, matching Proxy.SyncFrameData.
			Nettention.Proud.Marshaler.Read(__msg, out frame_data);

			this.core.PostCheckReadMessage(__msg, string.Empty);

			if(this.enableNotifyCallFromStub)
			{
				string __rmiNameToDisplay=string.Empty;
				// The log text uses the ByteArray's string conversion followed by a comma.
				__rmiNameToDisplay += frame_data+",";
				NotifyCallFromStub((Nettention.Proud.RmiID)5002, string.Empty, __rmiNameToDisplay);

			}
			if(this.enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary __before = new Nettention.Proud.BeforeRmiSummary();
				__before.rmiID = (Nettention.Proud.RmiID)5002;
				__before.rmiName = string.Empty;
				__before.hostID = remote;
				__before.hostTag = hostTag;
				BeforeRmiInvocation(__before);
			}

			long __stubProfilingStartTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// The value the assigned handler returns decides only whether the warning is shown.
			if (!SyncFrameData(remote, rmiContext1, frame_data))
			{
				this.core.ShowNotImplementedRmiWarning(string.Empty);
			}

			if(this.enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary __after = new Nettention.Proud.AfterRmiSummary();
				__after.rmiID = (Nettention.Proud.RmiID)5002;
				__after.rmiName = string.Empty;
				__after.hostID = remote;
				__after.hostTag = hostTag;
				__after.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				AfterRmiInvocation(__after);
			}
		}
		void ProcessReceivedMessage_RpcP2P( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext1 = new Nettention.Proud.RmiContext();
			rmiContext1.sentFrom = pa.RemoteHostID;
			rmiContext1.relayed = pa.IsRelayed;
			rmiContext1.hostTag = hostTag;
			rmiContext1.encryptMode = pa.EncryptMode;
			rmiContext1.compressMode = pa.CompressMode;
			Nettention.Proud.ByteArray rpc_data;
			// Reads rpc_data as one ByteArray, matching Proxy.RpcP2P.
			Nettention.Proud.Marshaler.Read(__msg, out rpc_data);

			this.core.PostCheckReadMessage(__msg, string.Empty);

			if(this.enableNotifyCallFromStub)
			{
				string __rmiNameToDisplay=string.Empty;
				__rmiNameToDisplay += rpc_data+",";
				NotifyCallFromStub((Nettention.Proud.RmiID)5003, string.Empty, __rmiNameToDisplay);

			}
			if(this.enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary __before = new Nettention.Proud.BeforeRmiSummary();
				__before.rmiID = (Nettention.Proud.RmiID)5003;
				__before.rmiName = string.Empty;
				__before.hostID = remote;
				__before.hostTag = hostTag;
				BeforeRmiInvocation(__before);
			}

			long __stubProfilingStartTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// A handler that returns false, or the default one, leaves RpcP2P counted as
			// processed, with a warning.
			if (!RpcP2P(remote, rmiContext1, rpc_data))
			{
				this.core.ShowNotImplementedRmiWarning(string.Empty);
			}

			if(this.enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary __after = new Nettention.Proud.AfterRmiSummary();
				__after.rmiID = (Nettention.Proud.RmiID)5003;
				__after.rmiName = string.Empty;
				__after.hostID = remote;
				__after.hostTag = hostTag;
				__after.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				AfterRmiInvocation(__after);
			}
		}
		void ProcessReceivedMessage_MyPing( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext1 = new Nettention.Proud.RmiContext();
			rmiContext1.sentFrom = pa.RemoteHostID;
			rmiContext1.relayed = pa.IsRelayed;
			rmiContext1.hostTag = hostTag;
			rmiContext1.encryptMode = pa.EncryptMode;
			rmiContext1.compressMode = pa.CompressMode;
			long uid;
			// uid is read before seconds, the order in which Proxy.MyPing writes them.
			Nettention.Proud.Marshaler.Read(__msg, out uid);
			double seconds;
			Nettention.Proud.Marshaler.Read(__msg, out seconds);

			this.core.PostCheckReadMessage(__msg, string.Empty);

			if(this.enableNotifyCallFromStub)
			{
				string __rmiNameToDisplay=string.Empty;
				// For example, uid 7 and seconds 2 produce "7,2,".
				__rmiNameToDisplay += uid+",";
				__rmiNameToDisplay += seconds+",";
				NotifyCallFromStub((Nettention.Proud.RmiID)5004, string.Empty, __rmiNameToDisplay);

			}
			if(this.enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary __before = new Nettention.Proud.BeforeRmiSummary();
				__before.rmiID = (Nettention.Proud.RmiID)5004;
				__before.rmiName = string.Empty;
				__before.hostID = remote;
				__before.hostTag = hostTag;
				BeforeRmiInvocation(__before);
			}

			long __stubProfilingStartTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if (!MyPing(remote, rmiContext1, uid, seconds))
			{
				this.core.ShowNotImplementedRmiWarning(string.Empty);
			}

			if(this.enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary __after = new Nettention.Proud.AfterRmiSummary();
				__after.rmiID = (Nettention.Proud.RmiID)5004;
				__after.rmiName = string.Empty;
				__after.hostID = remote;
				__after.hostTag = hostTag;
				__after.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				AfterRmiInvocation(__after);
			}
		}
		void ProcessReceivedMessage_LoadingProgress( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext1 = new Nettention.Proud.RmiContext();
			rmiContext1.sentFrom = pa.RemoteHostID;
			rmiContext1.relayed = pa.IsRelayed;
			rmiContext1.hostTag = hostTag;
			rmiContext1.encryptMode = pa.EncryptMode;
			rmiContext1.compressMode = pa.CompressMode;
			long uid;
			// Reads uid then percent, matching Proxy.LoadingProgress; percent is passed on without
			// a range check.
			Nettention.Proud.Marshaler.Read(__msg, out uid);
			int percent;
			Nettention.Proud.Marshaler.Read(__msg, out percent);

			this.core.PostCheckReadMessage(__msg, string.Empty);

			if(this.enableNotifyCallFromStub)
			{
				string __rmiNameToDisplay=string.Empty;
				__rmiNameToDisplay += uid+",";
				// For example, uid 7 and percent 50 produce "7,50,".
				__rmiNameToDisplay += percent+",";
				NotifyCallFromStub((Nettention.Proud.RmiID)5005, string.Empty, __rmiNameToDisplay);

			}
			if(this.enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary __before = new Nettention.Proud.BeforeRmiSummary();
				__before.rmiID = (Nettention.Proud.RmiID)5005;
				__before.rmiName = string.Empty;
				__before.hostID = remote;
				__before.hostTag = hostTag;
				BeforeRmiInvocation(__before);
			}

			long __stubProfilingStartTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if (!LoadingProgress(remote, rmiContext1, uid, percent))
			{
				this.core.ShowNotImplementedRmiWarning(string.Empty);
			}

			if(this.enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary __after = new Nettention.Proud.AfterRmiSummary();
				__after.rmiID = (Nettention.Proud.RmiID)5005;
				__after.rmiName = string.Empty;
				__after.hostID = remote;
				__after.hostTag = hostTag;
				__after.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				AfterRmiInvocation(__after);
			}
		}
		void ProcessReceivedMessage_Emotion( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext1 = new Nettention.Proud.RmiContext();
			rmiContext1.sentFrom = pa.RemoteHostID;
			rmiContext1.relayed = pa.IsRelayed;
			rmiContext1.hostTag = hostTag;
			rmiContext1.encryptMode = pa.EncryptMode;
			rmiContext1.compressMode = pa.CompressMode;
			long uid;
			// Reads uid then type, the same long-then-int layout as LoadingProgress.
			Nettention.Proud.Marshaler.Read(__msg, out uid);
			int type;
			Nettention.Proud.Marshaler.Read(__msg, out type);

			this.core.PostCheckReadMessage(__msg, string.Empty);

			if(this.enableNotifyCallFromStub)
			{
				string __rmiNameToDisplay=string.Empty;
				__rmiNameToDisplay += uid+",";
				__rmiNameToDisplay += type+",";
				NotifyCallFromStub((Nettention.Proud.RmiID)5006, string.Empty, __rmiNameToDisplay);

			}
			if(this.enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary __before = new Nettention.Proud.BeforeRmiSummary();
				__before.rmiID = (Nettention.Proud.RmiID)5006;
				__before.rmiName = string.Empty;
				__before.hostID = remote;
				__before.hostTag = hostTag;
				BeforeRmiInvocation(__before);
			}

			long __stubProfilingStartTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// type reaches the handler as a raw int; this reader gives it no meaning.
			if (!Emotion(remote, rmiContext1, uid, type))
			{
				this.core.ShowNotImplementedRmiWarning(string.Empty);
			}

			if(this.enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary __after = new Nettention.Proud.AfterRmiSummary();
				__after.rmiID = (Nettention.Proud.RmiID)5006;
				__after.rmiName = string.Empty;
				__after.hostID = remote;
				__after.hostTag = hostTag;
				// Measured the same way as in the other readers, from just before the delegate
				// call to just after it.
				__after.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				AfterRmiInvocation(__after);
			}
		}
	}
}
