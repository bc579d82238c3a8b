/*
 * Decodes incoming server-to-client remote calls and hands each one to a handler field that the
 * application can assign. ProcessReceivedMessage reads a numeric RmiID from the front of the
 * message and switches on it to one of 31 ProcessReceivedMessage_ methods. Each of these builds an
 * RmiContext from the received message, reads that call's parameters (if any) in wire order, calls
 * core.PostCheckReadMessage, and then goes through InvokeHandler. InvokeHandler wraps the handler
 * call with optional call notification and before/after profiling summaries, and warns through
 * core when the handler returns false. The handler fields start as lambdas that return false, so a
 * call is reported as not implemented until the application assigns its own delegate.
 */
using System;
using System.Collections.Generic;
using Nettention.Proud;

namespace ClanServerS2C
{
	/// <summary>
	/// RMI stub of S2C
	/// </summary>
	class Stub : RmiStub
	{
		/// <summary>
		/// Each name constant is passed, with its ID, to the post-read check, the notification, the
		/// profiling summaries and the not-implemented warning of the matching handler path. It
		/// plays no part in dispatch, which goes by numeric ID only.
		/// </summary>
		public const string RmiName_LoginResult = "";
		public const string RmiName_CloseReason = "";
		public const string RmiName_NewUser = "";
		public const string RmiName_ChatRoomUserList = "";
		public const string RmiName_Chat = "";
		public const string RmiName_ChatList = "";
		public const string RmiName_CardDonation = "";
		public const string RmiName_CardDonationList = "";
		public const string RmiName_CardDonor = "";
		public const string RmiName_CardDonorList = "";
		public const string RmiName_NewBattle = "";
		public const string RmiName_BattleList = "";
		public const string RmiName_RemoveBattle = "";
		public const string RmiName_UpdateBattle = "";
		public const string RmiName_MatchingServerInfo = "";
		public const string RmiName_CreateBattleResult = "";
		public const string RmiName_JoinBattleResult = "";
		public const string RmiName_Pong = "";
		public const string RmiName_StartCountDown = "";
		public const string RmiName_SyncConnection = "";
		public const string RmiName_CheckBattleResult = "";
		public const string RmiName_UpdateMissionState = "";
		public const string RmiName_SharingReplay = "";
		public const string RmiName_SharingReplayList = "";
		public const string RmiName_SharingReplayCount = "";
		public const string RmiName_ChangeActiveStatusResult = "";
		public const string RmiName_MemberBattleStart = "";
		public const string RmiName_MemberNotBattle = "";
		public const string RmiName_MemberBattleServerInfo = "";
		public const string RmiName_UpdateBattle_NotFriendship = "";
		public const string RmiName_BattleList_NotFriendship = "";
		public const string RmiName_First = "Proud.First";
		public override RmiID[] GetRmiIDList { get { return Common.RmiIDList; } }

		/// <summary>
		/// Returns true when the leading RmiID matched one of the cases below and its handler path
		/// ran. Returns false when the ID was unknown or could not be read. hostTag is not
		/// inspected here; it is only passed through into the RmiContext and the profiling
		/// summaries.
		/// </summary>
		public override bool ProcessReceivedMessage(ReceivedMessage pa, Object hostTag)
		{
			// remote is read once here and passed to the per-call method, which uses it both as
			// the handler argument and in the profiling summaries. CreateRmiContext reads the same
			// value again from pa for ctx.sentFrom.
			HostID remote = pa.RemoteHostID;
			
			// A HostID_None sender only triggers a warning. Decoding and dispatch still go ahead,
			// with that value as remote.
			if (remote == HostID.HostID_None)
				ShowUnknownHostIDWarning(remote);

			// The same message object supplies the ID here and the parameters later, so the read
			// position carries over from this method into the per-call methods.
			Message __msg = pa.ReadOnlyMessage;
			// Saved so that a message this stub does not handle is returned with its read position
			// exactly where it was on entry.
			int oldReadOffset = __msg.ReadOffset;
			RmiID rmiID = 0;
			// A successful Read moves ReadOffset past the ID. The per-call methods continue from
			// there, so the ID must be consumed before any parameter is read.
			if (__msg.Read(out rmiID))
			{
				// The case IDs run consecutively from 21001 to 21031. The same literal is written
				// again in the matching method's InvokeHandler call, so if an ID is changed here
				// it must be changed there too, or notifications and profiling will report the old
				// one.
				switch (rmiID)
				{
				case (RmiID)21001:
					ProcessReceivedMessage_LoginResult(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21002:
					ProcessReceivedMessage_CloseReason(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21003:
					ProcessReceivedMessage_NewUser(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21004:
					ProcessReceivedMessage_ChatRoomUserList(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21005:
					ProcessReceivedMessage_Chat(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21006:
					ProcessReceivedMessage_ChatList(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21007:
					ProcessReceivedMessage_CardDonation(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21008:
					ProcessReceivedMessage_CardDonationList(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21009:
					ProcessReceivedMessage_CardDonor(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21010:
					ProcessReceivedMessage_CardDonorList(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21011:
					ProcessReceivedMessage_NewBattle(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21012:
					ProcessReceivedMessage_BattleList(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21013:
					ProcessReceivedMessage_RemoveBattle(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21014:
					ProcessReceivedMessage_UpdateBattle(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21015:
					ProcessReceivedMessage_MatchingServerInfo(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21016:
					ProcessReceivedMessage_CreateBattleResult(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21017:
					ProcessReceivedMessage_JoinBattleResult(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21018:
					ProcessReceivedMessage_Pong(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21019:
					ProcessReceivedMessage_StartCountDown(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21020:
					ProcessReceivedMessage_SyncConnection(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21021:
					ProcessReceivedMessage_CheckBattleResult(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21022:
					ProcessReceivedMessage_UpdateMissionState(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21023:
					ProcessReceivedMessage_SharingReplay(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21024:
					ProcessReceivedMessage_SharingReplayList(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21025:
					ProcessReceivedMessage_SharingReplayCount(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21026:
					ProcessReceivedMessage_ChangeActiveStatusResult(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21027:
					ProcessReceivedMessage_MemberBattleStart(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21028:
					ProcessReceivedMessage_MemberNotBattle(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21029:
					ProcessReceivedMessage_MemberBattleServerInfo(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21030:
					ProcessReceivedMessage_UpdateBattle_NotFriendship(__msg,pa, hostTag, remote);
					break;
				case (RmiID)21031:
					ProcessReceivedMessage_BattleList_NotFriendship(__msg,pa, hostTag, remote);
					break;
				// Unknown ID: rewind the offset so that the false result comes with the message
				// positioned as it arrived.
				default:
					__msg.ReadOffset = oldReadOffset;
					return false;
				}
				// Known ID: the offset stays after the last parameter that was read. No rewind
				// happens on this path, even when the handler returned false.
				return true;
			}

			// Reached when even the ID could not be read, for example in a message shorter than an
			// RmiID. It does the same rewind and returns false, like the default case.
			__msg.ReadOffset = oldReadOffset;
			return false;
		}

		/// <summary>
		/// Builds a fresh context for each received message from the sender's HostID, the relay
		/// flag, the encryption and compression modes and the caller's hostTag. The handler
		/// receives this object as its rmiContext argument.
		/// </summary>
		RmiContext CreateRmiContext(ReceivedMessage pa, Object hostTag)
		{
			RmiContext ctx = new RmiContext();
			ctx.sentFrom = pa.RemoteHostID;
			ctx.relayed = pa.IsRelayed;
			ctx.hostTag = hostTag;
			ctx.encryptMode = pa.EncryptMode;
			ctx.compressMode = pa.CompressMode;
			return ctx;
		}

		/// <summary>
		/// Shared wrapper for every handler call. describeParameters is a function rather than a
		/// string, so the parameter text is built only when enableNotifyCallFromStub is set. The
		/// handler's bool result is the only sign of whether the call was handled; false produces
		/// core.ShowNotImplementedRmiWarning with rmiName.
		/// </summary>
		void InvokeHandler(RmiID rmiID, String rmiName, HostID remote, Object hostTag, Func<String> describeParameters, Func<bool> handler)
		{
			// Runs before the start time is taken, so the cost of formatting the parameters stays
			// outside elapsedTime.
			if (enableNotifyCallFromStub)
				NotifyCallFromStub(rmiID, rmiName, describeParameters());

			if (enableStubProfiling)
			{
				// A new summary object is created per call and is not reused afterwards in this
				// class.
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = rmiID;
				before.rmiName = rmiName;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation(before);
			}

			// Taken whether or not profiling is on. Because it comes after BeforeRmiInvocation,
			// the measured time covers the handler and any not-implemented warning, but not the
			// before callback.
			long startTime = PreciseCurrentTime.GetTimeMs();

			// A false result, including from the default field lambdas, leads to the warning.
			// Exceptions thrown by the handler are not caught here, so they skip the
			// after-profiling step and propagate out of ProcessReceivedMessage.
			if (!handler())
				core.ShowNotImplementedRmiWarning(rmiName);

			if (enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = rmiID;
				after.rmiName = rmiName;
				after.hostID = remote;
				after.hostTag = hostTag;
				// Elapsed time is a difference in milliseconds: a start of 5000 and an end of 5012
				// give an elapsedTime of 12. A handler that finishes within the same millisecond
				// reports 0.
				after.elapsedTime = PreciseCurrentTime.GetTimeMs() - startTime;
				AfterRmiInvocation(after);
			}
		}

		/// <summary>
		/// The same pattern is followed by the methods below. The context is built before any
		/// parameter is read, the parameters are read in sequence, and the post-read check runs
		/// before the handler. The handler lambda reads the LoginResult field only when
		/// InvokeHandler calls it, so whichever delegate is assigned at that moment is the one
		/// used.
		/// </summary>
		void ProcessReceivedMessage_LoginResult(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// In this file, enum, packet and list types are read through grmar.Read, and long,
			// int, uint, double and String values through Marshaler.Read. A new parameter of an
			// existing kind should use the same reader.
			eErrorCode result; grmar.Read(__msg, out result);
			// Runs after the last parameter read and before the handler, and receives the call's
			// name.
			core.PostCheckReadMessage(__msg, RmiName_LoginResult);
			// The notification text is each value's ToString followed by a comma. A single enum
			// result therefore becomes its name plus a trailing comma.
			InvokeHandler((RmiID)21001, RmiName_LoginResult, remote, hostTag,
				() => result.ToString() + ",",
				() => LoginResult(remote, ctx, result));
		}

		void ProcessReceivedMessage_CloseReason(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			// Same layout as LoginResult, a single eErrorCode; only the ID, the name and the
			// handler field differ.
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			eErrorCode reason; grmar.Read(__msg, out reason);
			core.PostCheckReadMessage(__msg, RmiName_CloseReason);
			InvokeHandler((RmiID)21002, RmiName_CloseReason, remote, hostTag,
				() => reason.ToString() + ",",
				() => CloseReason(remote, ctx, reason));
		}

		void ProcessReceivedMessage_NewUser(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// A single packet object decoded by grmar.Read. Nothing in this file inspects its
			// fields; the handler receives it as read.
			PktChatRoomUserInfo userInfo; grmar.Read(__msg, out userInfo);
			core.PostCheckReadMessage(__msg, RmiName_NewUser);
			InvokeHandler((RmiID)21003, RmiName_NewUser, remote, hostTag,
				() => userInfo.ToString() + ",",
				() => NewUser(remote, ctx, userInfo));
		}

		void ProcessReceivedMessage_ChatRoomUserList(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// The list goes to the handler exactly as read. The notification text for a list
			// parameter comes from List<T>.ToString, which gives the list's type name and does not
			// list its elements.
			List<PktChatRoomUserInfo> userList; grmar.Read(__msg, out userList);
			core.PostCheckReadMessage(__msg, RmiName_ChatRoomUserList);
			InvokeHandler((RmiID)21004, RmiName_ChatRoomUserList, remote, hostTag,
				() => userList.ToString() + ",",
				() => ChatRoomUserList(remote, ctx, userList));
		}

		void ProcessReceivedMessage_Chat(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			PktChatInfo chatInfo; grmar.Read(__msg, out chatInfo);
			core.PostCheckReadMessage(__msg, RmiName_Chat);
			InvokeHandler((RmiID)21005, RmiName_Chat, remote, hostTag,
				() => chatInfo.ToString() + ",",
				() => Chat(remote, ctx, chatInfo));
		}

		void ProcessReceivedMessage_ChatList(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			List<PktChatInfo> chatList; grmar.Read(__msg, out chatList);
			core.PostCheckReadMessage(__msg, RmiName_ChatList);
			InvokeHandler((RmiID)21006, RmiName_ChatList, remote, hostTag,
				() => chatList.ToString() + ",",
				() => ChatList(remote, ctx, chatList));
		}

		void ProcessReceivedMessage_CardDonation(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			PktCardDonationInfo cardDonationInfo; grmar.Read(__msg, out cardDonationInfo);
			core.PostCheckReadMessage(__msg, RmiName_CardDonation);
			InvokeHandler((RmiID)21007, RmiName_CardDonation, remote, hostTag,
				() => cardDonationInfo.ToString() + ",",
				() => CardDonation(remote, ctx, cardDonationInfo));
		}

		void ProcessReceivedMessage_CardDonationList(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// List counterpart of CardDonation. It has the same element type and reads the whole
			// list in one grmar.Read call.
			List<PktCardDonationInfo> cardDonationList; grmar.Read(__msg, out cardDonationList);
			core.PostCheckReadMessage(__msg, RmiName_CardDonationList);
			InvokeHandler((RmiID)21008, RmiName_CardDonationList, remote, hostTag,
				() => cardDonationList.ToString() + ",",
				() => CardDonationList(remote, ctx, cardDonationList));
		}

		void ProcessReceivedMessage_CardDonor(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			PktCardDonorInfo cardDonorInfo; grmar.Read(__msg, out cardDonorInfo);
			core.PostCheckReadMessage(__msg, RmiName_CardDonor);
			InvokeHandler((RmiID)21009, RmiName_CardDonor, remote, hostTag,
				() => cardDonorInfo.ToString() + ",",
				() => CardDonor(remote, ctx, cardDonorInfo));
		}

		void ProcessReceivedMessage_CardDonorList(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			List<PktCardDonorInfo> cardDonorList; grmar.Read(__msg, out cardDonorList);
			core.PostCheckReadMessage(__msg, RmiName_CardDonorList);
			InvokeHandler((RmiID)21010, RmiName_CardDonorList, remote, hostTag,
				() => cardDonorList.ToString() + ",",
				() => CardDonorList(remote, ctx, cardDonorList));
		}

		void ProcessReceivedMessage_NewBattle(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			PktClanMemberBattleInfo battleInfo; grmar.Read(__msg, out battleInfo);
			core.PostCheckReadMessage(__msg, RmiName_NewBattle);
			InvokeHandler((RmiID)21011, RmiName_NewBattle, remote, hostTag,
				() => battleInfo.ToString() + ",",
				() => NewBattle(remote, ctx, battleInfo));
		}

		void ProcessReceivedMessage_BattleList(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			List<PktClanMemberBattleInfo> battleList; grmar.Read(__msg, out battleList);
			core.PostCheckReadMessage(__msg, RmiName_BattleList);
			InvokeHandler((RmiID)21012, RmiName_BattleList, remote, hostTag,
				() => battleList.ToString() + ",",
				() => BattleList(remote, ctx, battleList));
		}

		void ProcessReceivedMessage_RemoveBattle(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// The only parameter is a long battleKey, read with Marshaler.Read. It is a long in
			// every call in this file that carries a battleKey.
			long battleKey; Marshaler.Read(__msg, out battleKey);
			core.PostCheckReadMessage(__msg, RmiName_RemoveBattle);
			InvokeHandler((RmiID)21013, RmiName_RemoveBattle, remote, hostTag,
				() => battleKey.ToString() + ",",
				() => RemoveBattle(remote, ctx, battleKey));
		}

		void ProcessReceivedMessage_UpdateBattle(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// Reads the same layout as NewBattle, one PktClanMemberBattleInfo. Only the ID, the
			// name and the handler field tell the two apart.
			PktClanMemberBattleInfo battleInfo; grmar.Read(__msg, out battleInfo);
			core.PostCheckReadMessage(__msg, RmiName_UpdateBattle);
			InvokeHandler((RmiID)21014, RmiName_UpdateBattle, remote, hostTag,
				() => battleInfo.ToString() + ",",
				() => UpdateBattle(remote, ctx, battleInfo));
		}

		void ProcessReceivedMessage_MatchingServerInfo(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// Six parameters are read strictly in this order: ip, port, mode, battleKey, hash,
			// timeStamp. The reads consume the message in sequence, so swapping two of them would
			// misread every later value. MemberBattleServerInfo reads these same six in the same
			// order and then one more value, so a change to one layout should be checked against
			// the other.
			String ip; Marshaler.Read(__msg, out ip);
			int port; Marshaler.Read(__msg, out port);
			eMatchMode mode; grmar.Read(__msg, out mode);
			long battleKey; Marshaler.Read(__msg, out battleKey);
			String hash; Marshaler.Read(__msg, out hash);
			String timeStamp; Marshaler.Read(__msg, out timeStamp);
			core.PostCheckReadMessage(__msg, RmiName_MatchingServerInfo);
			// The notification text joins the six values with commas. For example, port 7000 and
			// battleKey 42 give a string of the form ip,7000,mode,42,hash,timeStamp with a
			// trailing comma.
			InvokeHandler((RmiID)21015, RmiName_MatchingServerInfo, remote, hostTag,
				() => ip.ToString() + "," + port.ToString() + "," + mode.ToString() + "," + battleKey.ToString() + "," + hash.ToString() + "," + timeStamp.ToString() + ",",
				() => MatchingServerInfo(remote, ctx, ip, port, mode, battleKey, hash, timeStamp));
		}

		void ProcessReceivedMessage_CreateBattleResult(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// CreateBattleResult and JoinBattleResult share a layout, an eClanBattleErrorCode
			// followed by a long battleKey. They differ only in ID, name and handler field.
			eClanBattleErrorCode result; grmar.Read(__msg, out result);
			long battleKey; Marshaler.Read(__msg, out battleKey);
			core.PostCheckReadMessage(__msg, RmiName_CreateBattleResult);
			InvokeHandler((RmiID)21016, RmiName_CreateBattleResult, remote, hostTag,
				() => result.ToString() + "," + battleKey.ToString() + ",",
				() => CreateBattleResult(remote, ctx, result, battleKey));
		}

		void ProcessReceivedMessage_JoinBattleResult(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			eClanBattleErrorCode result; grmar.Read(__msg, out result);
			long battleKey; Marshaler.Read(__msg, out battleKey);
			core.PostCheckReadMessage(__msg, RmiName_JoinBattleResult);
			InvokeHandler((RmiID)21017, RmiName_JoinBattleResult, remote, hostTag,
				() => result.ToString() + "," + battleKey.ToString() + ",",
				() => JoinBattleResult(remote, ctx, result, battleKey));
		}

		void ProcessReceivedMessage_Pong(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// The two doubles are read first and the int clientKey last. Notification text for the
			// doubles follows the current culture's ToString, so 0.5 may appear as 0.5 or as 0,5.
			double lastPingSec; Marshaler.Read(__msg, out lastPingSec);
			double recentPingSec; Marshaler.Read(__msg, out recentPingSec);
			int clientKey; Marshaler.Read(__msg, out clientKey);
			core.PostCheckReadMessage(__msg, RmiName_Pong);
			InvokeHandler((RmiID)21018, RmiName_Pong, remote, hostTag,
				() => lastPingSec.ToString() + "," + recentPingSec.ToString() + "," + clientKey.ToString() + ",",
				() => Pong(remote, ctx, lastPingSec, recentPingSec, clientKey));
		}

		void ProcessReceivedMessage_StartCountDown(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// No parameters are read between the ID and the post-read check, and no parameter text
			// is produced for notification.
			core.PostCheckReadMessage(__msg, RmiName_StartCountDown);
			InvokeHandler((RmiID)21019, RmiName_StartCountDown, remote, hostTag,
				() => String.Empty,
				() => StartCountDown(remote, ctx));
		}

		void ProcessReceivedMessage_SyncConnection(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// ok arrives as an int, not a bool, and goes to the handler unchanged.
			int ok; Marshaler.Read(__msg, out ok);
			core.PostCheckReadMessage(__msg, RmiName_SyncConnection);
			InvokeHandler((RmiID)21020, RmiName_SyncConnection, remote, hostTag,
				() => ok.ToString() + ",",
				() => SyncConnection(remote, ctx, ok));
		}

		void ProcessReceivedMessage_CheckBattleResult(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// battleStatus is an enum read through grmar.Read and is followed by battleKey. With a
			// battleKey of 42, the notification text is the status name, then 42, each followed by
			// a comma.
			eBattleStatus battleStatus; grmar.Read(__msg, out battleStatus);
			long battleKey; Marshaler.Read(__msg, out battleKey);
			core.PostCheckReadMessage(__msg, RmiName_CheckBattleResult);
			InvokeHandler((RmiID)21021, RmiName_CheckBattleResult, remote, hostTag,
				() => battleStatus.ToString() + "," + battleKey.ToString() + ",",
				() => CheckBattleResult(remote, ctx, battleStatus, battleKey));
		}

		void ProcessReceivedMessage_UpdateMissionState(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// The four values come in a fixed order: the int week, the int value, the long
			// memberUsn and the int memberValue. Because the widths differ, reordering them would
			// shift every later read.
			int week; Marshaler.Read(__msg, out week);
			int value; Marshaler.Read(__msg, out value);
			long memberUsn; Marshaler.Read(__msg, out memberUsn);
			int memberValue; Marshaler.Read(__msg, out memberValue);
			core.PostCheckReadMessage(__msg, RmiName_UpdateMissionState);
			InvokeHandler((RmiID)21022, RmiName_UpdateMissionState, remote, hostTag,
				() => week.ToString() + "," + value.ToString() + "," + memberUsn.ToString() + "," + memberValue.ToString() + ",",
				() => UpdateMissionState(remote, ctx, week, value, memberUsn, memberValue));
		}

		void ProcessReceivedMessage_SharingReplay(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			PktSharingReplay sharingReplay; grmar.Read(__msg, out sharingReplay);
			core.PostCheckReadMessage(__msg, RmiName_SharingReplay);
			InvokeHandler((RmiID)21023, RmiName_SharingReplay, remote, hostTag,
				() => sharingReplay.ToString() + ",",
				() => SharingReplay(remote, ctx, sharingReplay));
		}

		void ProcessReceivedMessage_SharingReplayList(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			List<PktSharingReplay> listSharingReplay; grmar.Read(__msg, out listSharingReplay);
			core.PostCheckReadMessage(__msg, RmiName_SharingReplayList);
			InvokeHandler((RmiID)21024, RmiName_SharingReplayList, remote, hostTag,
				() => listSharingReplay.ToString() + ",",
				() => SharingReplayList(remote, ctx, listSharingReplay));
		}

		void ProcessReceivedMessage_SharingReplayCount(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// type, replayId and value are read as an int, a String and an int, in that order, and
			// passed on unchanged.
			int type; Marshaler.Read(__msg, out type);
			String replayId; Marshaler.Read(__msg, out replayId);
			int value; Marshaler.Read(__msg, out value);
			core.PostCheckReadMessage(__msg, RmiName_SharingReplayCount);
			InvokeHandler((RmiID)21025, RmiName_SharingReplayCount, remote, hostTag,
				() => type.ToString() + "," + replayId.ToString() + "," + value.ToString() + ",",
				() => SharingReplayCount(remote, ctx, type, replayId, value));
		}

		void ProcessReceivedMessage_ChangeActiveStatusResult(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// usn is read as a long and status as an int.
			long usn; Marshaler.Read(__msg, out usn);
			int status; Marshaler.Read(__msg, out status);
			core.PostCheckReadMessage(__msg, RmiName_ChangeActiveStatusResult);
			InvokeHandler((RmiID)21026, RmiName_ChangeActiveStatusResult, remote, hostTag,
				() => usn.ToString() + "," + status.ToString() + ",",
				() => ChangeActiveStatusResult(remote, ctx, usn, status));
		}

		void ProcessReceivedMessage_MemberBattleStart(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// Reads a list of PktChatRoomUserInfo, the same element type used by NewUser and
			// ChatRoomUserList, here under the name listBattle.
			List<PktChatRoomUserInfo> listBattle; grmar.Read(__msg, out listBattle);
			core.PostCheckReadMessage(__msg, RmiName_MemberBattleStart);
			InvokeHandler((RmiID)21027, RmiName_MemberBattleStart, remote, hostTag,
				() => listBattle.ToString() + ",",
				() => MemberBattleStart(remote, ctx, listBattle));
		}

		void ProcessReceivedMessage_MemberNotBattle(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// Like StartCountDown, this call carries nothing after its ID.
			core.PostCheckReadMessage(__msg, RmiName_MemberNotBattle);
			InvokeHandler((RmiID)21028, RmiName_MemberNotBattle, remote, hostTag,
				() => String.Empty,
				() => MemberNotBattle(remote, ctx));
		}

		void ProcessReceivedMessage_MemberBattleServerInfo(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			String ip; Marshaler.Read(__msg, out ip);
			int port; Marshaler.Read(__msg, out port);
			eMatchMode mode; grmar.Read(__msg, out mode);
			long battleKey; Marshaler.Read(__msg, out battleKey);
			String hash; Marshaler.Read(__msg, out hash);
			String timeStamp; Marshaler.Read(__msg, out timeStamp);
			// The only unsigned value in this file. It is read last, after the six parameters
			// shared with MatchingServerInfo.
			uint target_room_number; Marshaler.Read(__msg, out target_room_number);
			core.PostCheckReadMessage(__msg, RmiName_MemberBattleServerInfo);
			InvokeHandler((RmiID)21029, RmiName_MemberBattleServerInfo, remote, hostTag,
				() => ip.ToString() + "," + port.ToString() + "," + mode.ToString() + "," + battleKey.ToString() + "," + hash.ToString() + "," + timeStamp.ToString() + "," + target_room_number.ToString() + ",",
				() => MemberBattleServerInfo(remote, ctx, ip, port, mode, battleKey, hash, timeStamp, target_room_number));
		}

		void ProcessReceivedMessage_UpdateBattle_NotFriendship(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// These two calls use PktBattleInfo, whereas NewBattle, BattleList and UpdateBattle
			// use PktClanMemberBattleInfo.
			PktBattleInfo battleInfo; grmar.Read(__msg, out battleInfo);
			core.PostCheckReadMessage(__msg, RmiName_UpdateBattle_NotFriendship);
			InvokeHandler((RmiID)21030, RmiName_UpdateBattle_NotFriendship, remote, hostTag,
				() => battleInfo.ToString() + ",",
				() => UpdateBattle_NotFriendship(remote, ctx, battleInfo));
		}

		void ProcessReceivedMessage_BattleList_NotFriendship(Message __msg, ReceivedMessage pa, Object hostTag, HostID remote)
		{
			RmiContext ctx = CreateRmiContext(pa, hostTag);
			// Here battleInfo holds a List<PktBattleInfo>, not a single entry.
			List<PktBattleInfo> battleInfo; grmar.Read(__msg, out battleInfo);
			core.PostCheckReadMessage(__msg, RmiName_BattleList_NotFriendship);
			InvokeHandler((RmiID)21031, RmiName_BattleList_NotFriendship, remote, hostTag,
				() => battleInfo.ToString() + ",",
				() => BattleList_NotFriendship(remote, ctx, battleInfo));
		}

		/// <summary>
		/// Every handler signature takes the sender's HostID and the per-message RmiContext first,
		/// then the decoded parameters in read order. Each returns whether the call was handled;
		/// returning false makes InvokeHandler raise the not-implemented warning.
		/// </summary>
		public delegate bool LoginResultDelegate(HostID remote, RmiContext rmiContext,eErrorCode result);
		public delegate bool CloseReasonDelegate(HostID remote, RmiContext rmiContext,eErrorCode reason);
		public delegate bool NewUserDelegate(HostID remote, RmiContext rmiContext,PktChatRoomUserInfo userInfo);
		public delegate bool ChatRoomUserListDelegate(HostID remote, RmiContext rmiContext,List<PktChatRoomUserInfo> userList);
		public delegate bool ChatDelegate(HostID remote, RmiContext rmiContext,PktChatInfo chatInfo);
		public delegate bool ChatListDelegate(HostID remote, RmiContext rmiContext,List<PktChatInfo> chatList);
		public delegate bool CardDonationDelegate(HostID remote, RmiContext rmiContext,PktCardDonationInfo cardDonationInfo);
		public delegate bool CardDonationListDelegate(HostID remote, RmiContext rmiContext,List<PktCardDonationInfo> cardDonationList);
		public delegate bool CardDonorDelegate(HostID remote, RmiContext rmiContext,PktCardDonorInfo cardDonorInfo);
		public delegate bool CardDonorListDelegate(HostID remote, RmiContext rmiContext,List<PktCardDonorInfo> cardDonorList);
		public delegate bool NewBattleDelegate(HostID remote, RmiContext rmiContext,PktClanMemberBattleInfo battleInfo);
		public delegate bool BattleListDelegate(HostID remote, RmiContext rmiContext,List<PktClanMemberBattleInfo> battleList);
		public delegate bool RemoveBattleDelegate(HostID remote, RmiContext rmiContext,long battleKey);
		public delegate bool UpdateBattleDelegate(HostID remote, RmiContext rmiContext,PktClanMemberBattleInfo battleInfo);
		public delegate bool MatchingServerInfoDelegate(HostID remote, RmiContext rmiContext,String ip,int port,eMatchMode mode,long battleKey,String hash,String timeStamp);
		public delegate bool CreateBattleResultDelegate(HostID remote, RmiContext rmiContext,eClanBattleErrorCode result,long battleKey);
		public delegate bool JoinBattleResultDelegate(HostID remote, RmiContext rmiContext,eClanBattleErrorCode result,long battleKey);
		public delegate bool PongDelegate(HostID remote, RmiContext rmiContext,double lastPingSec,double recentPingSec,int clientKey);
		public delegate bool StartCountDownDelegate(HostID remote, RmiContext rmiContext);
		public delegate bool SyncConnectionDelegate(HostID remote, RmiContext rmiContext,int ok);
		public delegate bool CheckBattleResultDelegate(HostID remote, RmiContext rmiContext,eBattleStatus battleStatus,long battleKey);
		public delegate bool UpdateMissionStateDelegate(HostID remote, RmiContext rmiContext,int week,int value,long memberUsn,int memberValue);
		public delegate bool SharingReplayDelegate(HostID remote, RmiContext rmiContext,PktSharingReplay sharingReplay);
		public delegate bool SharingReplayListDelegate(HostID remote, RmiContext rmiContext,List<PktSharingReplay> listSharingReplay);
		public delegate bool SharingReplayCountDelegate(HostID remote, RmiContext rmiContext,int type,String replayId,int value);
		public delegate bool ChangeActiveStatusResultDelegate(HostID remote, RmiContext rmiContext,long usn,int status);
		public delegate bool MemberBattleStartDelegate(HostID remote, RmiContext rmiContext,List<PktChatRoomUserInfo> listBattle);
		public delegate bool MemberNotBattleDelegate(HostID remote, RmiContext rmiContext);
		public delegate bool MemberBattleServerInfoDelegate(HostID remote, RmiContext rmiContext,String ip,int port,eMatchMode mode,long battleKey,String hash,String timeStamp,uint target_room_number);
		public delegate bool UpdateBattle_NotFriendshipDelegate(HostID remote, RmiContext rmiContext,PktBattleInfo battleInfo);
		public delegate bool BattleList_NotFriendshipDelegate(HostID remote, RmiContext rmiContext,List<PktBattleInfo> battleInfo);
		/// <summary>
		/// This default handler and all the ones below return false. Until the application assigns
		/// a delegate, every received call of that kind is decoded and then reported as not
		/// implemented. Assigning a field replaces the default; if several delegates are combined
		/// into one field, InvokeHandler sees only the bool returned by the last of them.
		/// </summary>
		public LoginResultDelegate LoginResult = (remote,rmiContext,result) => 
		{
			// LoginResult alternative handler is not assigned.
			return false;
		};
		public CloseReasonDelegate CloseReason = (remote,rmiContext,reason) => 
		{
			// CloseReason alternative handler is not assigned.
			return false;
		};
		public NewUserDelegate NewUser = (remote,rmiContext,userInfo) => 
		{
			// NewUser alternative handler is not assigned.
			return false;
		};
		public ChatRoomUserListDelegate ChatRoomUserList = (remote,rmiContext,userList) => 
		{
			// ChatRoomUserList alternative handler is not assigned.
			return false;
		};
		public ChatDelegate Chat = (remote,rmiContext,chatInfo) => 
		{
			// Chat alternative handler is not assigned.
			return false;
		};
		public ChatListDelegate ChatList = (remote,rmiContext,chatList) => 
		{
			// ChatList alternative handler is not assigned.
			return false;
		};
		public CardDonationDelegate CardDonation = (remote,rmiContext,cardDonationInfo) => 
		{
			// CardDonation alternative handler is not assigned.
			return false;
		};
		public CardDonationListDelegate CardDonationList = (remote,rmiContext,cardDonationList) => 
		{
			// CardDonationList alternative handler is not assigned.
			return false;
		};
		public CardDonorDelegate CardDonor = (remote,rmiContext,cardDonorInfo) => 
		{
			// CardDonor alternative handler is not assigned.
			return false;
		};
		public CardDonorListDelegate CardDonorList = (remote,rmiContext,cardDonorList) => 
		{
			// CardDonorList alternative handler is not assigned.
			return false;
		};
		public NewBattleDelegate NewBattle = (remote,rmiContext,battleInfo) => 
		{
			// NewBattle alternative handler is not assigned.
			return false;
		};
		public BattleListDelegate BattleList = (remote,rmiContext,battleList) => 
		{
			// BattleList alternative handler is not assigned.
			return false;
		};
		public RemoveBattleDelegate RemoveBattle = (remote,rmiContext,battleKey) => 
		{
			// RemoveBattle alternative handler is not assigned.
			return false;
		};
		public UpdateBattleDelegate UpdateBattle = (remote,rmiContext,battleInfo) => 
		{
			// UpdateBattle alternative handler is not assigned.
			return false;
		};
		public MatchingServerInfoDelegate MatchingServerInfo = (remote,rmiContext,ip,port,mode,battleKey,hash,timeStamp) => 
		{
			// MatchingServerInfo alternative handler is not assigned.
			return false;
		};
		public CreateBattleResultDelegate CreateBattleResult = (remote,rmiContext,result,battleKey) => 
		{
			// CreateBattleResult alternative handler is not assigned.
			return false;
		};
		public JoinBattleResultDelegate JoinBattleResult = (remote,rmiContext,result,battleKey) => 
		{
			// JoinBattleResult alternative handler is not assigned.
			return false;
		};
		/// <summary>
		/// The assigned handler gets both ping values as doubles and clientKey exactly as read.
		/// </summary>
		public PongDelegate Pong = (remote,rmiContext,lastPingSec,recentPingSec,clientKey) => 
		{
			// Pong alternative handler is not assigned.
			return false;
		};
		/// <summary>
		/// For the calls without parameters, the handler gets only remote and rmiContext.
		/// </summary>
		public StartCountDownDelegate StartCountDown = (remote,rmiContext) => 
		{
			// StartCountDown alternative handler is not assigned.
			return false;
		};
		public SyncConnectionDelegate SyncConnection = (remote,rmiContext,ok) => 
		{
			// SyncConnection alternative handler is not assigned.
			return false;
		};
		public CheckBattleResultDelegate CheckBattleResult = (remote,rmiContext,battleStatus,battleKey) => 
		{
			// CheckBattleResult alternative handler is not assigned.
			return false;
		};
		public UpdateMissionStateDelegate UpdateMissionState = (remote,rmiContext,week,value,memberUsn,memberValue) => 
		{
			// UpdateMissionState alternative handler is not assigned.
			return false;
		};
		public SharingReplayDelegate SharingReplay = (remote,rmiContext,sharingReplay) => 
		{
			// SharingReplay alternative handler is not assigned.
			return false;
		};
		public SharingReplayListDelegate SharingReplayList = (remote,rmiContext,listSharingReplay) => 
		{
			// SharingReplayList alternative handler is not assigned.
			return false;
		};
		public SharingReplayCountDelegate SharingReplayCount = (remote,rmiContext,type,replayId,value) => 
		{
			// SharingReplayCount alternative handler is not assigned.
			return false;
		};
		public ChangeActiveStatusResultDelegate ChangeActiveStatusResult = (remote,rmiContext,usn,status) => 
		{
			// ChangeActiveStatusResult alternative handler is not assigned.
			return false;
		};
		public MemberBattleStartDelegate MemberBattleStart = (remote,rmiContext,listBattle) => 
		{
			// MemberBattleStart alternative handler is not assigned.
			return false;
		};
		public MemberNotBattleDelegate MemberNotBattle = (remote,rmiContext) => 
		{
			// MemberNotBattle alternative handler is not assigned.
			return false;
		};
		/// <summary>
		/// The assigned handler receives the same six values as MatchingServerInfo plus
		/// target_room_number, in the order they were read.
		/// </summary>
		public MemberBattleServerInfoDelegate MemberBattleServerInfo = (remote,rmiContext,ip,port,mode,battleKey,hash,timeStamp,target_room_number) => 
		{
			// MemberBattleServerInfo alternative handler is not assigned.
			return false;
		};
		public UpdateBattle_NotFriendshipDelegate UpdateBattle_NotFriendship = (remote,rmiContext,battleInfo) => 
		{
			// UpdateBattle_NotFriendship alternative handler is not assigned.
			return false;
		};
		public BattleList_NotFriendshipDelegate BattleList_NotFriendship = (remote,rmiContext,battleInfo) => 
		{
			// BattleList_NotFriendship alternative handler is not assigned.
			return false;
		};
		/// <summary>
		/// Called only while enableStubProfiling is set, after the handler, with elapsedTime filled
		/// in. By default it does nothing.
		/// </summary>
		public AfterRmiInvocationDelegate AfterRmiInvocation = (AfterRmiSummary summary) => {  };
		/// <summary>
		/// Called only while enableStubProfiling is set, before the start time is taken, so its own
		/// cost is not counted in elapsedTime. By default it does nothing.
		/// </summary>
		public BeforeRmiInvocationDelegate BeforeRmiInvocation = (BeforeRmiSummary summary) => {  };
	}
}
