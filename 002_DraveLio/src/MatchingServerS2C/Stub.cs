/*
 * Receives server-to-client RMI messages on top of the ProudNet RmiStub. ProcessReceivedMessage
 * reads the leading RmiID and passes the message to one handler per ID. Each handler unpacks its
 * parameters in wire order and may report the call as a comma-joined string. It may also wrap the
 * call in before and after profiling summaries, then invokes a public delegate field. Application
 * code supplies behaviour by assigning those delegate fields; each default returns false, which
 * makes the handler raise a not-implemented warning. The flags enableNotifyCallFromStub and
 * enableStubProfiling decide whether the optional reporting and profiling steps run.
 */
using System.Collections.Generic;
using Nettention.Proud;

namespace MatchingServerS2C
{
	 /// <summary>
	 /// Handles the nine IDs dispatched below. It holds no state of its own beyond the delegate
	 /// fields at the end of the class.
	 /// </summary>
	 internal class Stub : Nettention.Proud.RmiStub
	{
		/// <summary>
		/// Reports the ID table of the Common class in this namespace as the set of IDs this stub
		/// answers to.
		/// </summary>
		public override Nettention.Proud.RmiID[] GetRmiIDList {
			get {
				return Common.RmiIDList;
			}
		}

		/// <summary>
		/// Returns true when the leading ID matched a case and its handler ran. Otherwise it
		/// returns false with the message's read position put back, so the caller can offer the
		/// untouched message elsewhere.
		/// </summary>
		public override bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag)
		{
			Nettention.Proud.HostID remote = pa.RemoteHostID;
			// A message from HostID_None only raises a warning; dispatch still goes on with that
			// remote value.
			if (remote == HostID.HostID_None)
				ShowUnknownHostIDWarning(remote);
			Nettention.Proud.Message __msg = pa.ReadOnlyMessage;
			// Remembered so an unmatched or unreadable message can be rewound to where this method
			// found it.
			int start = __msg.ReadOffset;
			Nettention.Proud.RmiID rmiID = 0;
			// If the ID cannot be read, the switch is skipped and control falls through to the
			// rewind and false.
			if (__msg.Read(ref rmiID)) {
				switch (rmiID) {
				case Common.LoginResult:
					ProcessReceivedMessage_LoginResult(__msg,pa,hostTag,remote);
					return true;
				case Common.ConnectToServer:
					ProcessReceivedMessage_ConnectToServer(__msg,pa,hostTag,remote);
					return true;
				case Common.MatchedUserList:
					ProcessReceivedMessage_MatchedUserList(__msg,pa,hostTag,remote);
					return true;
				case Common.ChangeDeckResult:
					ProcessReceivedMessage_ChangeDeckResult(__msg,pa,hostTag,remote);
					return true;
				case Common.FreeMatchingOptionResult:
					ProcessReceivedMessage_FreeMatchingOptionResult(__msg,pa,hostTag,remote);
					return true;
				case Common.MatchingCancelResult:
					ProcessReceivedMessage_MatchingCancelResult(__msg,pa,hostTag,remote);
					return true;
				case Common.Pong:
					ProcessReceivedMessage_Pong(__msg,pa,hostTag,remote);
					return true;
				case Common.CloseReason:
					ProcessReceivedMessage_CloseReason(__msg,pa,hostTag,remote);
					return true;
				case Common.CheckServer:
					ProcessReceivedMessage_CheckServer(__msg,pa,hostTag,remote);
					return true;
				// Unknown IDs leave the switch without calling any handler, so they reach the
				// rewind below.
				default:
					break;
				}
			}
			// Only reached without a handler running; once a handler has been called, the method
			// has already returned true with the fields consumed.
			__msg.ReadOffset = start;
			return false;
		}

		/// <summary>
		/// Unpacks an error code, a waiting-time dictionary and a time value, then passes them to
		/// the LoginResult delegate. The other handlers follow the same five steps: build the
		/// context, read the fields, notify, profile, and call the delegate.
		/// </summary>
		void ProcessReceivedMessage_LoginResult(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			// The context gives the callback the sender, relay flag, host tag and the encrypt and
			// compress modes of this one message. A new context is built for each call.
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			eErrorCode result;
			// Fields are read strictly in the order the sender wrote them; reordering these reads
			// would misinterpret every later field. Custom types go through grmar, while
			// primitives use the library Marshaler.
			grmar.Read(__msg,out result);
			System.Collections.Generic.Dictionary<int, int> waitingTime;
			grmar.Read(__msg,out waitingTime);
			long currentTime;
			Marshaler.Read(__msg,out currentTime);
			// Called once every parameter has been read and before any callback, so nothing runs
			// on a message whose reading is unfinished.
			core.PostCheckReadMessage(__msg,"");

			// For example, result X with currentTime 5 gives "X,<dictionary type name>,5,",
			// because Dictionary.ToString returns the type name rather than the contents. Every
			// field, the last included, gets a trailing comma.
			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				tempstr += result.ToString() + ",";
				tempstr += waitingTime.ToString() + ",";
				tempstr += currentTime.ToString() + ",";
				NotifyCallFromStub(Common.LoginResult, "", tempstr);
			}

			// The before-summary carries the ID, name, remote and tag; only the after-summary adds
			// the elapsed time.
			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.LoginResult;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			// The clock starts after unpacking and notification, so elapsedTime measures only the
			// delegate call, in milliseconds.
			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			// A false return, which is what the default delegate gives, triggers the
			// not-implemented warning; true suppresses it.
			if(!LoginResult(remote, rmiContext, result, waitingTime, currentTime))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.LoginResult;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}
		/// <summary>
		/// Unpacks an address string, a port, a room number, a match index and a uuid string, then
		/// calls the ConnectToServer delegate with them.
		/// </summary>
		void ProcessReceivedMessage_ConnectToServer(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			string ip;
			// All five fields use the library Marshaler. The order is ip, port, roomNumber,
			// matchIndex, uuid, and it must match the sender.
			Marshaler.Read(__msg,out ip);
			int port;
			Marshaler.Read(__msg,out port);
			uint roomNumber;
			Marshaler.Read(__msg,out roomNumber);
			ulong matchIndex;
			Marshaler.Read(__msg,out matchIndex);
			string uuid;
			Marshaler.Read(__msg,out uuid);
			core.PostCheckReadMessage(__msg,"");

			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				tempstr += ip.ToString() + ",";
				tempstr += port.ToString() + ",";
				// roomNumber is unsigned 32-bit and matchIndex unsigned 64-bit, so both print
				// without a sign.
				tempstr += roomNumber.ToString() + ",";
				tempstr += matchIndex.ToString() + ",";
				tempstr += uuid.ToString() + ",";
				NotifyCallFromStub(Common.ConnectToServer, "", tempstr);
			}

			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.ConnectToServer;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!ConnectToServer(remote, rmiContext, ip, port, roomNumber, matchIndex, uuid))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.ConnectToServer;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}
		/// <summary>
		/// Unpacks a single list of PktMatchUserSimpleInfo and passes it to the MatchedUserList
		/// delegate.
		/// </summary>
		void ProcessReceivedMessage_MatchedUserList(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			System.Collections.Generic.List<PktMatchUserSimpleInfo> userList;
			// The list type is custom, so it goes through grmar rather than Marshaler.
			grmar.Read(__msg,out userList);
			core.PostCheckReadMessage(__msg,"");

			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				// This records only the list's type name, not its count or elements.
				tempstr += userList.ToString() + ",";
				NotifyCallFromStub(Common.MatchedUserList, "", tempstr);
			}

			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.MatchedUserList;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!MatchedUserList(remote, rmiContext, userList))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.MatchedUserList;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}
		/// <summary>
		/// Unpacks a result and a waiting-time dictionary for the ChangeDeckResult delegate.
		/// </summary>
		void ProcessReceivedMessage_ChangeDeckResult(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int result;
			// Unlike in LoginResult, result here is a plain int read with Marshaler, not an
			// eErrorCode.
			Marshaler.Read(__msg,out result);
			System.Collections.Generic.Dictionary<int, int> waitingTime;
			// The dictionary uses the same grmar reader as the one in LoginResult.
			grmar.Read(__msg,out waitingTime);
			core.PostCheckReadMessage(__msg,"");

			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				tempstr += result.ToString() + ",";
				tempstr += waitingTime.ToString() + ",";
				NotifyCallFromStub(Common.ChangeDeckResult, "", tempstr);
			}

			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.ChangeDeckResult;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!ChangeDeckResult(remote, rmiContext, result, waitingTime))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.ChangeDeckResult;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}
		/// <summary>
		/// Reads one int result and hands it to the FreeMatchingOptionResult delegate.
		/// </summary>
		void ProcessReceivedMessage_FreeMatchingOptionResult(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int result;
			Marshaler.Read(__msg,out result);
			core.PostCheckReadMessage(__msg,"");

			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				tempstr += result.ToString() + ",";
				NotifyCallFromStub(Common.FreeMatchingOptionResult, "", tempstr);
			}

			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.FreeMatchingOptionResult;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!FreeMatchingOptionResult(remote, rmiContext, result))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.FreeMatchingOptionResult;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}
		/// <summary>
		/// Same shape as the handler above: one int result, passed to the MatchingCancelResult
		/// delegate.
		/// </summary>
		void ProcessReceivedMessage_MatchingCancelResult(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int result;
			Marshaler.Read(__msg,out result);
			core.PostCheckReadMessage(__msg,"");

			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				tempstr += result.ToString() + ",";
				NotifyCallFromStub(Common.MatchingCancelResult, "", tempstr);
			}

			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.MatchingCancelResult;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!MatchingCancelResult(remote, rmiContext, result))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.MatchingCancelResult;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}
		/// <summary>
		/// Reads two doubles and an int key, then passes them to the Pong delegate.
		/// </summary>
		void ProcessReceivedMessage_Pong(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			double lastPingSec;
			// The two doubles are read before clientKey; CheckServer below ends with these same
			// three fields in the same order.
			Marshaler.Read(__msg,out lastPingSec);
			double recentPingSec;
			Marshaler.Read(__msg,out recentPingSec);
			int clientKey;
			Marshaler.Read(__msg,out clientKey);
			core.PostCheckReadMessage(__msg,"");

			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				// Doubles are formatted with the current culture's ToString, so the decimal
				// separator in this string may differ between machines.
				tempstr += lastPingSec.ToString() + ",";
				tempstr += recentPingSec.ToString() + ",";
				tempstr += clientKey.ToString() + ",";
				NotifyCallFromStub(Common.Pong, "", tempstr);
			}

			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.Pong;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!Pong(remote, rmiContext, lastPingSec, recentPingSec, clientKey))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.Pong;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}
		/// <summary>
		/// Reads a single eErrorCode through grmar and passes it to the CloseReason delegate.
		/// </summary>
		void ProcessReceivedMessage_CloseReason(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			eErrorCode reason;
			grmar.Read(__msg,out reason);
			core.PostCheckReadMessage(__msg,"");

			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				// An enum prints its member name, or the number if the value matches no member.
				tempstr += reason.ToString() + ",";
				NotifyCallFromStub(Common.CloseReason, "", tempstr);
			}

			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.CloseReason;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!CloseReason(remote, rmiContext, reason))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.CloseReason;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}
		/// <summary>
		/// Reads two user counts followed by the same ping fields and key as Pong, then calls the
		/// CheckServer delegate.
		/// </summary>
		void ProcessReceivedMessage_CheckServer(Nettention.Proud.Message __msg,Nettention.Proud.ReceivedMessage pa,object hostTag,HostID remote)
		{
			Nettention.Proud.RmiContext rmiContext = new Nettention.Proud.RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int currentUserCount;
			// currentUserCount comes first, then maxUserCount; swapping these reads would silently
			// exchange the two values.
			Marshaler.Read(__msg,out currentUserCount);
			int maxUserCount;
			Marshaler.Read(__msg,out maxUserCount);
			double lastPingSec;
			Marshaler.Read(__msg,out lastPingSec);
			double recentPingSec;
			Marshaler.Read(__msg,out recentPingSec);
			int clientKey;
			Marshaler.Read(__msg,out clientKey);
			core.PostCheckReadMessage(__msg,"");

			if (this.enableNotifyCallFromStub) {
				string tempstr = "";
				tempstr += currentUserCount.ToString() + ",";
				tempstr += maxUserCount.ToString() + ",";
				tempstr += lastPingSec.ToString() + ",";
				tempstr += recentPingSec.ToString() + ",";
				tempstr += clientKey.ToString() + ",";
				NotifyCallFromStub(Common.CheckServer, "", tempstr);
			}

			if(enableStubProfiling)
			{
				Nettention.Proud.BeforeRmiSummary bs = new BeforeRmiSummary();
				bs.rmiID = Common.CheckServer;
				bs.rmiName = "";
				bs.hostID = remote;
				bs.hostTag = hostTag;
				BeforeRmiInvocation(bs);
			}

			long __fpstart = Nettention.Proud.PreciseCurrentTime.GetTimeMs();
			if(!CheckServer(remote, rmiContext, currentUserCount, maxUserCount, lastPingSec, recentPingSec, clientKey))
				core.ShowNotImplementedRmiWarning("");

			if(enableStubProfiling)
			{
				Nettention.Proud.AfterRmiSummary asi = new AfterRmiSummary();
				asi.rmiID = Common.CheckServer;
				asi.rmiName = "";
				asi.hostID = remote;
				asi.hostTag = hostTag;
				asi.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __fpstart;
				AfterRmiInvocation(asi);
			}
		}

		/// <summary>
		/// These default to empty delegates, so turning on enableStubProfiling without assigning
		/// them still calls something valid.
		/// </summary>
		public Nettention.Proud.RmiStub.AfterRmiInvocationDelegate AfterRmiInvocation = delegate(AfterRmiSummary summary) {};
		public Nettention.Proud.RmiStub.BeforeRmiInvocationDelegate BeforeRmiInvocation = delegate(BeforeRmiSummary summary) {};

		public const string RmiName_LoginResult = "";
		public delegate bool LoginResultDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, eErrorCode result, /*[in]*/ System.Collections.Generic.Dictionary<int, int> waitingTime, long currentTime);
		/// <summary>
		/// The default returns false, so an unassigned handler still consumes its message and
		/// returns true from dispatch, but it raises the not-implemented warning.
		/// </summary>
		public LoginResultDelegate LoginResult=
			delegate(HostID remote, RmiContext rmiContext, eErrorCode result, /*[in]*/ System.Collections.Generic.Dictionary<int, int> waitingTime, long currentTime)
			{
				return false;
			};

		public const string RmiName_ConnectToServer = "";
		public delegate bool ConnectToServerDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, string ip, int port, uint roomNumber, ulong matchIndex, string uuid);
		/// <summary>
		/// Assign a delegate that returns true to accept the call. The strings and ulong arrive
		/// already unpacked in the order shown.
		/// </summary>
		public ConnectToServerDelegate ConnectToServer = 
			delegate(HostID remote, RmiContext rmiContext, string ip, int port, uint roomNumber, ulong matchIndex, string uuid)
			{
				return false;
			};

		public const string RmiName_MatchedUserList = "";
		public delegate bool MatchedUserListDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, /*[in]*/ System.Collections.Generic.List<PktMatchUserSimpleInfo> userList);
		/// <summary>
		/// The list instance comes straight from grmar and is handed to the callback as read.
		/// </summary>
		public MatchedUserListDelegate MatchedUserList=
			delegate(HostID remote, RmiContext rmiContext, /*[in]*/ System.Collections.Generic.List<PktMatchUserSimpleInfo> userList)
			{
				return false;
			};

		public const string RmiName_ChangeDeckResult = "";
		public delegate bool ChangeDeckResultDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, int result, /*[in]*/ System.Collections.Generic.Dictionary<int, int> waitingTime);
		/// <summary>
		/// Shares the shape of LoginResultDelegate except that result is an int and no time value
		/// follows.
		/// </summary>
		public ChangeDeckResultDelegate ChangeDeckResult=
			delegate(HostID remote, RmiContext rmiContext, int result, /*[in]*/ System.Collections.Generic.Dictionary<int, int> waitingTime)
			{
				return false;
			};

		public const string RmiName_FreeMatchingOptionResult = "";
		public delegate bool FreeMatchingOptionResultDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, int result);
		/// <summary>
		/// Same default as every other delegate here: it returns false until replaced.
		/// </summary>
		public FreeMatchingOptionResultDelegate FreeMatchingOptionResult=
			delegate(HostID remote, RmiContext rmiContext, int result)
			{
				return false;
			};

		public const string RmiName_MatchingCancelResult = "";
		public delegate bool MatchingCancelResultDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, int result);
		/// <summary>
		/// Same default as every other delegate here: it returns false until replaced.
		/// </summary>
		public MatchingCancelResultDelegate MatchingCancelResult=
			delegate(HostID remote, RmiContext rmiContext, int result)
			{
				return false;
			};

		public const string RmiName_Pong = "";
		public delegate bool PongDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, double lastPingSec, double recentPingSec, int clientKey);
		/// <summary>
		/// clientKey is handed through unchanged from the message.
		/// </summary>
		public PongDelegate Pong=
			delegate(HostID remote, RmiContext rmiContext, double lastPingSec, double recentPingSec, int clientKey)
			{
				return false;
			};

		public const string RmiName_CloseReason = "";
		public delegate bool CloseReasonDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, eErrorCode reason);
		/// <summary>
		/// The callback receives the enum value exactly as grmar produced it.
		/// </summary>
		public CloseReasonDelegate CloseReason=
			delegate(HostID remote, RmiContext rmiContext, eErrorCode reason)
			{
				return false;
			};

		public const string RmiName_CheckServer = "";
		public delegate bool CheckServerDelegate(HostID remote, /*[in]*/ RmiContext rmiContext, int currentUserCount, int maxUserCount, double lastPingSec, double recentPingSec, int clientKey);
		/// <summary>
		/// The last delegate here. Like the others, it must be assigned before messages arrive, or
		/// each call only produces the warning.
		/// </summary>
		public CheckServerDelegate CheckServer=
			delegate(HostID remote, RmiContext rmiContext, int currentUserCount, int maxUserCount, double lastPingSec, double recentPingSec, int clientKey)
			{
				return false;
			};

		public const string RmiName_First = "";
	}
}
