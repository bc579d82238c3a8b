/*
 * Two namespaces of Nettention ProudNet RMI glue for a matching server. In MatchingServerP2S, Stub
 * takes each received message, reads its RMI ID, unmarshals that call's arguments in a fixed
 * order, wraps the sender details in an RmiContext, and passes everything to a delegate field that
 * user code replaces. Proxy in the same namespace does the reverse: it writes the ID and then the
 * arguments in the same order and sends the message to one host or to several. MatchingServerC2S
 * holds the eight client-to-server IDs, numbered 7001 to 7008, and a send-only Proxy for them. The
 * writes in each Proxy method and the reads in the matching Stub method must stay in the same
 * order and use the same types.
 */
namespace MatchingServerP2S
{
	using System;
	using System.Collections.Generic;
	using Nettention.Proud;

	/// <summary>
	/// Receiving side. Each RMI has a delegate field that user code replaces with its handler; a
	/// handler returns true once it has processed the call.
	/// </summary>
	internal class Stub : RmiStub
	{
	    public Stub()
	    {
	    }

	    /// <summary>
	    /// These profiling hooks start as empty lambdas, so the profiling branches below can call
	    /// them without checking for null.
	    /// </summary>
	    public RmiStub.BeforeRmiInvocationDelegate BeforeRmiInvocation = (BeforeRmiSummary summary) => { };
	    public RmiStub.AfterRmiInvocationDelegate AfterRmiInvocation = (AfterRmiSummary summary) => { };
	    /// <summary>
	    /// Handler signature for CreateRoomResult. The default handler returns false, which makes
	    /// the dispatcher log a not-implemented warning instead of failing.
	    /// </summary>
	    public delegate bool CreateRoomResultDelegate(HostID remote, RmiContext rmiContext, UInt64 matchIndex, UInt32 roomNumber);
		public CreateRoomResultDelegate CreateRoomResult = (HostID remote, RmiContext rmiContext, UInt64 matchIndex, UInt32 roomNumber)=>{ return false; };
	    /// <summary>
	    /// Handler for MyInfo, which gets the IP string and port as they were unmarshalled, without
	    /// checking them.
	    /// </summary>
	    public delegate bool MyInfoDelegate(HostID remote, RmiContext rmiContext, string ipForClient, int portForClient);
		public MyInfoDelegate MyInfo = (HostID remote, RmiContext rmiContext, string ipForClient, int portForClient)=>{ return false; };
	    /// <summary>
	    /// Handler for RoomList, which gets the whole list read from the message in a single read.
	    /// </summary>
	    public delegate bool RoomListDelegate(HostID remote, RmiContext rmiContext, List<PktRoomUserInfoForMatchingServer> roomUserList);
		public RoomListDelegate RoomList = (HostID remote, RmiContext rmiContext, List<PktRoomUserInfoForMatchingServer> roomUserList)=>{ return false; };
	    /// <summary>
	    /// Handler for RemoveMatch, which gets the match index and the mode enum that was read
	    /// through grmar.
	    /// </summary>
	    public delegate bool RemoveMatchDelegate(HostID remote, RmiContext rmiContext, UInt64 matchIndex, eMatchMode mode);
		public RemoveMatchDelegate RemoveMatch = (HostID remote, RmiContext rmiContext, UInt64 matchIndex, eMatchMode mode)=>{ return false; };
	    /// <summary>
	    /// Handler for RemoveUser, which gets the single Int64 argument.
	    /// </summary>
	    public delegate bool RemoveUserDelegate(HostID remote, RmiContext rmiContext, Int64 usn);
		public RemoveUserDelegate RemoveUser = (HostID remote, RmiContext rmiContext, Int64 usn)=>{ return false; };

		public const string RmiName_CreateRoomResult = "";
		public const string RmiName_MyInfo = "";
		public const string RmiName_RoomList = "";
		public const string RmiName_RemoveMatch = "";
		public const string RmiName_RemoveUser = "";

		public const string RmiName_First = "";
		/// <summary>
		/// Gives the core the set of IDs this stub accepts. It is the same list that
		/// Proxy.GetRmiIDList returns.
		/// </summary>
		public override RmiID[] GetRmiIDList { get { return Common.RmiIDList; } }

		

		/// <summary>
		/// Returns true when the ID matched one of the five calls here, even if the handler
		/// returned false. It returns false when the ID could not be read or is not one of these
		/// calls, and in that case the read offset is put back so another stub can read the same
		/// message from its start.
		/// </summary>
		public override bool ProcessReceivedMessage(ReceivedMessage pa, Object hostTag)
		{
			HostID remote = pa.RemoteHostID;
			// A HostID_None sender only produces a warning, and the message is still dispatched.
			if (remote == HostID.HostID_None)
			{
				//P2P가 생성될 때 비정상적으로 빨리 들어오는 RMI를 잡기 위해 HandlerState_LocalDefined 단계에서
				//리스너와 핸들러를 생성한다. 이 과정에서 RemoteHostID가 HostID_none이 나오는데 처리해줄 필요가 있다.				
				ShowUnknownHostIDWarning(remote);
			}

			Message __msg = pa.ReadOnlyMessage;

			// RMI stub needs to reset offset of Message; because Message can be used by user code.
			int originalOffset = __msg.ReadOffset;
			// Starts at zero; the value is only used if Read succeeds.
			RmiID rmiID = 0;
			// Read fails when the message is too short to hold an ID. Control then falls through
			// to the offset restore and returns false.
			if (__msg.Read(out rmiID) == true)
			{
				// Each case hands over the same message, whose offset now points just past the ID,
				// so every per-call method reads only its own arguments.
				switch (rmiID)
				{
		            case  Common.CreateRoomResult :
						ProcessReceivedMessage_CreateRoomResult(__msg, pa, hostTag, remote);
						break;
		            case  Common.MyInfo :
						ProcessReceivedMessage_MyInfo(__msg, pa, hostTag, remote);
						break;
		            case  Common.RoomList :
						ProcessReceivedMessage_RoomList(__msg, pa, hostTag, remote);
						break;
		            case  Common.RemoveMatch :
						ProcessReceivedMessage_RemoveMatch(__msg, pa, hostTag, remote);
						break;
		            case  Common.RemoveUser :
						ProcessReceivedMessage_RemoveUser(__msg, pa, hostTag, remote);
						break;
		            // An ID outside this set belongs to some other stub, so the offset is rewound
		            // before reporting the message as unhandled.
		            default:
						__msg.ReadOffset = originalOffset;
						return false;
				}
				// A handler that returned false still counts as handled here; it only caused a
				// warning inside the per-call method.
				return true;
			}

			// RMI stub needs to restore offset of original message argument.
			// Because the same Message instance is shared to many P2P members.
			__msg.ReadOffset = originalOffset;
			return false;
		}

		/// <summary>
		/// Reads a UInt64 match index and then a UInt32 room number, the same order in which
		/// Proxy.CreateRoomResult writes them. After that it runs the optional notification, the
		/// before hook, the handler and the after hook.
		/// </summary>
		void ProcessReceivedMessage_CreateRoomResult(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			// The context passes on to the handler who sent the call, whether it was relayed, the
			// host tag, and the encryption and compression modes it arrived with.
			RmiContext __rmiContext = new RmiContext();
			__rmiContext.sentFrom = pa.RemoteHostID;
			__rmiContext.relayed = pa.IsRelayed;
			__rmiContext.hostTag = hostTag;
			__rmiContext.encryptMode = pa.EncryptMode;
			__rmiContext.compressMode = pa.CompressMode;

			UInt64 __matchIndex;
			Nettention.Proud.Marshaler.Read(__msg, out __matchIndex);
			UInt32 __roomNumber;
			Nettention.Proud.Marshaler.Read(__msg, out __roomNumber);

            // This runs after every argument has been read and before any user code sees the
            // values.
            core.PostCheckReadMessage(__msg, "");

			// The text is each argument followed by a comma. For matchIndex 5 and roomNumber 12 it
			// is "5,12,".
			if (enableNotifyCallFromStub) // check enalbled flag to boost more.
			{
				String __text = "";
				__text += __matchIndex.ToString() + ",";
				__text += __roomNumber.ToString() + ",";
				NotifyCallFromStub
				(Common.CreateRoomResult, "", __text);
			}

			// The before hook only runs when profiling is on; its summary holds the ID, the empty
			// name, the sender and the tag.
			if (enableStubProfiling)
			{
				BeforeRmiSummary __summary = new BeforeRmiSummary();
				__summary.rmiID = Common.CreateRoomResult;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				BeforeRmiInvocation(__summary);
			}

            // The start time is taken even when profiling is off. It is only used for elapsedTime,
            // in milliseconds.
            Int64 __profilingStarted = PreciseCurrentTime.GetTimeMs();
			// A false return does not throw; the core only shows a not-implemented warning.
			if (!CreateRoomResult(remote, __rmiContext , __matchIndex, __roomNumber))
			{
				core.ShowNotImplementedRmiWarning("");

			}
			// The after hook reports the time the handler took. For example, a start of 1000 and
			// an end of 1003 gives an elapsedTime of 3.
			if (enableStubProfiling)
			{
				AfterRmiSummary __summary = new AfterRmiSummary();
				__summary.rmiID = Common.CreateRoomResult;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				__summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __profilingStarted;
				AfterRmiInvocation(__summary);
			}
		}


		/// <summary>
		/// Reads a string and then an Int32, matching the order Proxy.MyInfo writes them. The rest
		/// follows the same notify, hook and handler sequence as CreateRoomResult.
		/// </summary>
		void ProcessReceivedMessage_MyInfo(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext __rmiContext = new RmiContext();
			__rmiContext.sentFrom = pa.RemoteHostID;
			__rmiContext.relayed = pa.IsRelayed;
			__rmiContext.hostTag = hostTag;
			__rmiContext.encryptMode = pa.EncryptMode;
			__rmiContext.compressMode = pa.CompressMode;

			string __ipForClient;
			Nettention.Proud.Marshaler.Read(__msg, out __ipForClient);
			Int32 __portForClient;
			Nettention.Proud.Marshaler.Read(__msg, out __portForClient);

            core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub) // check enalbled flag to boost more.
			{
				String __text = "";
				// The IP string is added to the text as it is, with no quoting, so an IP that
				// contains a comma would make the fields ambiguous.
				__text += __ipForClient + ",";
				__text += __portForClient.ToString() + ",";
				NotifyCallFromStub
				(Common.MyInfo, "", __text);
			}

			if (enableStubProfiling)
			{
				BeforeRmiSummary __summary = new BeforeRmiSummary();
				__summary.rmiID = Common.MyInfo;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				BeforeRmiInvocation(__summary);
			}

            Int64 __profilingStarted = PreciseCurrentTime.GetTimeMs();
			// The port reaches the handler as an int; nothing here checks that it is within a
			// valid port range.
			if (!MyInfo(remote, __rmiContext , __ipForClient, __portForClient))
			{
				core.ShowNotImplementedRmiWarning("");

			}
			if (enableStubProfiling)
			{
				AfterRmiSummary __summary = new AfterRmiSummary();
				__summary.rmiID = Common.MyInfo;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				__summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __profilingStarted;
				AfterRmiInvocation(__summary);
			}
		}


		/// <summary>
		/// The whole list comes from one grmar.Read overload, and Proxy.RoomList writes it with the
		/// matching grmar.Write.
		/// </summary>
		void ProcessReceivedMessage_RoomList(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext __rmiContext = new RmiContext();
			__rmiContext.sentFrom = pa.RemoteHostID;
			__rmiContext.relayed = pa.IsRelayed;
			__rmiContext.hostTag = hostTag;
			__rmiContext.encryptMode = pa.EncryptMode;
			__rmiContext.compressMode = pa.CompressMode;

			List<PktRoomUserInfoForMatchingServer> __roomUserList;
			grmar.Read(__msg, out __roomUserList);

            core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub) // check enalbled flag to boost more.
			{
				String __text = "";
				// List<T>.ToString gives the list's type name, so this notification text does not
				// list the elements.
				__text += __roomUserList.ToString() + ",";
				NotifyCallFromStub
				(Common.RoomList, "", __text);
			}

			if (enableStubProfiling)
			{
				BeforeRmiSummary __summary = new BeforeRmiSummary();
				__summary.rmiID = Common.RoomList;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				BeforeRmiInvocation(__summary);
			}

            Int64 __profilingStarted = PreciseCurrentTime.GetTimeMs();
			// The handler receives the list object that was just read from this message.
			if (!RoomList(remote, __rmiContext , __roomUserList))
			{
				core.ShowNotImplementedRmiWarning("");

			}
			if (enableStubProfiling)
			{
				AfterRmiSummary __summary = new AfterRmiSummary();
				__summary.rmiID = Common.RoomList;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				__summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __profilingStarted;
				AfterRmiInvocation(__summary);
			}
		}


		/// <summary>
		/// Reads the UInt64 index with Marshaler and then the mode with grmar, in the same order
		/// Proxy.RemoveMatch uses.
		/// </summary>
		void ProcessReceivedMessage_RemoveMatch(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext __rmiContext = new RmiContext();
			__rmiContext.sentFrom = pa.RemoteHostID;
			__rmiContext.relayed = pa.IsRelayed;
			__rmiContext.hostTag = hostTag;
			__rmiContext.encryptMode = pa.EncryptMode;
			__rmiContext.compressMode = pa.CompressMode;

			UInt64 __matchIndex;
			Nettention.Proud.Marshaler.Read(__msg, out __matchIndex);
			eMatchMode __mode;
			grmar.Read(__msg, out __mode);

            core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub) // check enalbled flag to boost more.
			{
				String __text = "";
				__text += __matchIndex.ToString() + ",";
				// For an enum, ToString gives the member name when the value is defined and the
				// number otherwise.
				__text += __mode.ToString() + ",";
				NotifyCallFromStub
				(Common.RemoveMatch, "", __text);
			}

			if (enableStubProfiling)
			{
				BeforeRmiSummary __summary = new BeforeRmiSummary();
				__summary.rmiID = Common.RemoveMatch;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				BeforeRmiInvocation(__summary);
			}

            Int64 __profilingStarted = PreciseCurrentTime.GetTimeMs();
			if (!RemoveMatch(remote, __rmiContext , __matchIndex, __mode))
			{
				core.ShowNotImplementedRmiWarning("");

			}
			if (enableStubProfiling)
			{
				AfterRmiSummary __summary = new AfterRmiSummary();
				__summary.rmiID = Common.RemoveMatch;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				__summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __profilingStarted;
				AfterRmiInvocation(__summary);
			}
		}


		/// <summary>
		/// Reads a single Int64 and then follows the same notify, hook and handler sequence as the
		/// other calls.
		/// </summary>
		void ProcessReceivedMessage_RemoveUser(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext __rmiContext = new RmiContext();
			__rmiContext.sentFrom = pa.RemoteHostID;
			__rmiContext.relayed = pa.IsRelayed;
			__rmiContext.hostTag = hostTag;
			__rmiContext.encryptMode = pa.EncryptMode;
			__rmiContext.compressMode = pa.CompressMode;

			Int64 __usn;
			Nettention.Proud.Marshaler.Read(__msg, out __usn);

            core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub) // check enalbled flag to boost more.
			{
				String __text = "";
				__text += __usn.ToString() + ",";
				NotifyCallFromStub
				(Common.RemoveUser, "", __text);
			}

			if (enableStubProfiling)
			{
				BeforeRmiSummary __summary = new BeforeRmiSummary();
				__summary.rmiID = Common.RemoveUser;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				BeforeRmiInvocation(__summary);
			}

            Int64 __profilingStarted = PreciseCurrentTime.GetTimeMs();
			// The Int64 is passed to the handler without any range check.
			if (!RemoveUser(remote, __rmiContext , __usn))
			{
				core.ShowNotImplementedRmiWarning("");

			}
			if (enableStubProfiling)
			{
				AfterRmiSummary __summary = new AfterRmiSummary();
				__summary.rmiID = Common.RemoveUser;
				__summary.rmiName = "";
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				__summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __profilingStarted;
				AfterRmiInvocation(__summary);
			}
		}



	}

	/// <summary>
	/// Sending side of the same five calls. Each call has an overload for one host and one for
	/// several, and both build an identical message.
	/// </summary>
	internal class Proxy : RmiProxy
	{
		public const string RmiName_CreateRoomResult = "";
		public const string RmiName_MyInfo = "";
		public const string RmiName_RoomList = "";
		public const string RmiName_RemoveMatch = "";
		public const string RmiName_RemoveUser = "";

		public const string RmiName_First = "";

		/// <summary>
		/// Writes the ID first, because the receiving stub reads the ID before anything else to
		/// choose a handler. The arguments follow in the order the stub reads them.
		/// </summary>
		public bool CreateRoomResult(HostID remote, RmiContext rmiContext , UInt64 matchIndex, UInt32 roomNumber)
		{
			Message __msg = new Message();
			// The packet mode is copied from the core, so the message format matches the mode the
			// core is using.
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.CreateRoomResult;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			Nettention.Proud.Marshaler.Write(__msg, roomNumber);
			// A single remote is wrapped in a one-element array, so both overloads go through the
			// same RmiSend. The result of RmiSend is returned unchanged.
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.CreateRoomResult);
		}
		/// <summary>
		/// Builds the same message once and hands the whole remotes array to RmiSend.
		/// </summary>
		public bool CreateRoomResult(HostID[] remotes, RmiContext rmiContext , UInt64 matchIndex, UInt32 roomNumber)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.CreateRoomResult;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			Nettention.Proud.Marshaler.Write(__msg, roomNumber);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.CreateRoomResult);
		}
		/// <summary>
		/// Writes the string and then the int. Swapping them would make Stub read the wrong types.
		/// </summary>
		public bool MyInfo(HostID remote, RmiContext rmiContext , string ipForClient, int portForClient)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MyInfo;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, ipForClient);
			Nettention.Proud.Marshaler.Write(__msg, portForClient);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.MyInfo);
		}
		public bool MyInfo(HostID[] remotes, RmiContext rmiContext , string ipForClient, int portForClient)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MyInfo;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, ipForClient);
			Nettention.Proud.Marshaler.Write(__msg, portForClient);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.MyInfo);
		}
		/// <summary>
		/// The list is written with grmar.Write and read back on the other side with the matching
		/// grmar.Read.
		/// </summary>
		public bool RoomList(HostID remote, RmiContext rmiContext , List<PktRoomUserInfoForMatchingServer> roomUserList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.RoomList;
			__msg.Write(__msg_rmiID);
			grmar.Write(__msg, roomUserList);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.RoomList);
		}
		public bool RoomList(HostID[] remotes, RmiContext rmiContext , List<PktRoomUserInfoForMatchingServer> roomUserList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.RoomList;
			__msg.Write(__msg_rmiID);
			grmar.Write(__msg, roomUserList);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.RoomList);
		}
		/// <summary>
		/// The match index goes through Marshaler and the mode through grmar, in the same order as
		/// ProcessReceivedMessage_RemoveMatch.
		/// </summary>
		public bool RemoveMatch(HostID remote, RmiContext rmiContext , UInt64 matchIndex, eMatchMode mode)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.RemoveMatch;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			grmar.Write(__msg, mode);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.RemoveMatch);
		}
		public bool RemoveMatch(HostID[] remotes, RmiContext rmiContext , UInt64 matchIndex, eMatchMode mode)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.RemoveMatch;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			grmar.Write(__msg, mode);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.RemoveMatch);
		}
		/// <summary>
		/// Sends a single Int64 after the ID.
		/// </summary>
		public bool RemoveUser(HostID remote, RmiContext rmiContext , Int64 usn)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.RemoveUser;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, usn);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.RemoveUser);
		}
		public bool RemoveUser(HostID[] remotes, RmiContext rmiContext , Int64 usn)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.RemoveUser;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, usn);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.RemoveUser);
		}

		/// <summary>
		/// Gives the same ID list as Stub, so both sides register the same set.
		/// </summary>
		public override RmiID[] GetRmiIDList() { return Common.RmiIDList; }

	}

}

namespace MatchingServerC2S
{
	using System;
	using System.Collections.Generic;
	using Nettention.Proud;

	/////////////////////////////////////////////////////////////////////////////////
	// RMI common constant that are shared by Stub/Proxy//
	/////////////////////////////////////////////////////////////////////////////////
	class Common
	{
		/// <summary>
		/// The IDs run from 7001 to 7008 with no gaps. A receiving stub tells calls apart by these
		/// numbers alone, so both ends must agree on them.
		/// </summary>
		public const RmiID MatchingRequest = (RmiID)7001;
		public const RmiID MatchingChangeDeck = (RmiID)7002;
		public const RmiID MatchingFreeMatchingOption = (RmiID)7003;
		public const RmiID MatchingCancel = (RmiID)7004;
		public const RmiID Ping = (RmiID)7005;
		public const RmiID MessageResult = (RmiID)7006;
		public const RmiID MatchingStatus = (RmiID)7007;
		public const RmiID CheckServer = (RmiID)7008;
		/// <summary>
		/// All eight IDs in declaration order. GetRmiIDList returns this list.
		/// </summary>
		public static RmiID[] RmiIDList = new RmiID[] // 모든 RMI ID를 모은 리스트
		{
			MatchingRequest,
			MatchingChangeDeck,
			MatchingFreeMatchingOption,
			MatchingCancel,
			Ping,
			MessageResult,
			MatchingStatus,
			CheckServer,
		}; 
	}

	/// <summary>
	/// Client-to-server send side; this namespace has no stub. Every call writes its ID followed by
	/// its arguments and has a one-host and a many-host overload.
	/// </summary>
	internal class Proxy : RmiProxy
	{
		public const string RmiName_MatchingRequest = "";
		/// <summary>
		/// Writes the request object with grmar.Write, so the receiver needs the matching
		/// grmar.Read.
		/// </summary>
		public bool MatchingRequest(HostID remote, RmiContext rmiContext , PktMatchingRequest requestInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingRequest;
			__msg.Write(__msg_rmiID);
			grmar.Write(__msg, requestInfo);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.MatchingRequest);
		}
		public bool MatchingRequest(HostID[] remotes, RmiContext rmiContext , PktMatchingRequest requestInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingRequest;
			__msg.Write(__msg_rmiID);
			grmar.Write(__msg, requestInfo);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.MatchingRequest);
		}
		public const string RmiName_MatchingChangeDeck = "";
		/// <summary>
		/// Sends a single int deck id after the ID.
		/// </summary>
		public bool MatchingChangeDeck(HostID remote, RmiContext rmiContext , int deck_id)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingChangeDeck;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, deck_id);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.MatchingChangeDeck);
		}
		public bool MatchingChangeDeck(HostID[] remotes, RmiContext rmiContext , int deck_id)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingChangeDeck;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, deck_id);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.MatchingChangeDeck);
		}
		public const string RmiName_MatchingFreeMatchingOption = "";
		/// <summary>
		/// Sends one bool after the ID.
		/// </summary>
		public bool MatchingFreeMatchingOption(HostID remote, RmiContext rmiContext , bool is_free_matching)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingFreeMatchingOption;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, is_free_matching);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.MatchingFreeMatchingOption);
		}
		public bool MatchingFreeMatchingOption(HostID[] remotes, RmiContext rmiContext , bool is_free_matching)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingFreeMatchingOption;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, is_free_matching);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.MatchingFreeMatchingOption);
		}
		public const string RmiName_MatchingCancel = "";
		/// <summary>
		/// Carries no arguments; the message holds only the ID.
		/// </summary>
		public bool MatchingCancel(HostID remote, RmiContext rmiContext )
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingCancel;
			__msg.Write(__msg_rmiID);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.MatchingCancel);
		}
		public bool MatchingCancel(HostID[] remotes, RmiContext rmiContext )
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingCancel;
			__msg.Write(__msg_rmiID);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.MatchingCancel);
		}
		public const string RmiName_Ping = "";
		/// <summary>
		/// Sends one int client key after the ID.
		/// </summary>
		public bool Ping(HostID remote, RmiContext rmiContext , int clientKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.Ping;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, clientKey);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.Ping);
		}
		public bool Ping(HostID[] remotes, RmiContext rmiContext , int clientKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.Ping;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, clientKey);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.Ping);
		}
		public const string RmiName_MessageResult = "";
		/// <summary>
		/// Sends one int after the ID.
		/// </summary>
		public bool MessageResult(HostID remote, RmiContext rmiContext , int msgType)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MessageResult;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, msgType);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.MessageResult);
		}
		public bool MessageResult(HostID[] remotes, RmiContext rmiContext , int msgType)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MessageResult;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, msgType);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.MessageResult);
		}
		public const string RmiName_MatchingStatus = "";
		/// <summary>
		/// Like MatchingCancel, the message holds only the ID.
		/// </summary>
		public bool MatchingStatus(HostID remote, RmiContext rmiContext )
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingStatus;
			__msg.Write(__msg_rmiID);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.MatchingStatus);
		}
		public bool MatchingStatus(HostID[] remotes, RmiContext rmiContext )
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.MatchingStatus;
			__msg.Write(__msg_rmiID);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.MatchingStatus);
		}
		public const string RmiName_CheckServer = "";
		/// <summary>
		/// Writes clientKey and then isRetry. The receiver has to read an int and then a bool, in
		/// that order.
		/// </summary>
		public bool CheckServer(HostID remote, RmiContext rmiContext , int clientKey, bool isRetry)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.CheckServer;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, clientKey);
			Nettention.Proud.Marshaler.Write(__msg, isRetry);
			return base.RmiSend(new HostID[]{remote},rmiContext,__msg, "" , Common.CheckServer);
		}
		public bool CheckServer(HostID[] remotes, RmiContext rmiContext , int clientKey, bool isRetry)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			RmiID __msg_rmiID = Common.CheckServer;
			__msg.Write(__msg_rmiID);
			Nettention.Proud.Marshaler.Write(__msg, clientKey);
			Nettention.Proud.Marshaler.Write(__msg, isRetry);
			return base.RmiSend(remotes,rmiContext,__msg, "" , Common.CheckServer);
		}

		public const string RmiName_First = "";

		/// <summary>
		/// Gives the list of all eight C2S IDs.
		/// </summary>
		public override RmiID[] GetRmiIDList() { return Common.RmiIDList; }

	}

}
