/*
 * Turns incoming Nettention.Proud messages into typed calls on handler delegates that the
 * application assigns. ProcessReceivedMessage reads the RMI ID at the head of a received message.
 * When the ID matches a case in its switch, it hands the message to a private method for that ID;
 * otherwise it rewinds the read position and returns false. Each per-ID method copies the sender's
 * metadata into a fresh RmiContext, reads the arguments in a fixed wire order and runs the
 * post-read check. It then optionally emits trace text and before/after profiling summaries around
 * the delegate call. A delegate that returns false, as every default one does, makes the stub
 * report that call as not implemented.
 */
using System;
using Nettention.Proud;
using GameRoomServerC2S;

namespace GameRoomServerS2C
{
	/// <summary>
	/// The class is not declared partial, so the members used here without a declaration come from
	/// the RmiStub base class. These are core, enableNotifyCallFromStub, enableStubProfiling,
	/// NotifyCallFromStub, ShowUnknownHostIDWarning and the summary and delegate types.
	/// </summary>
	internal class Stub : RmiStub
	{
		/// <summary>
		/// Each name constant labels one RMI in trace text, profiling summaries, not-implemented
		/// warnings and the post-read check. As const fields, their values are copied at compile
		/// time into any code that references them, so a change reaches that code only after it is
		/// rebuilt.
		/// </summary>
		public const string RmiName_LoginResult = "";
		public const string RmiName_JoinRoomResult = "";
		public const string RmiName_JoinNewPlayerNotify = "";
		public const string RmiName_ExitRoomNotify = "";
		public const string RmiName_ResultGoodResult = "";
		public const string RmiName_ResultGoodNotify = "";
		public const string RmiName_AiCreateEntity = "";
		public const string RmiName_AiUpdateEntity = "";
		public const string RmiName_AiDestroyEntity = "";
		public const string RmiName_Demo_StartGame = "";
		public const string RmiName_LoadLevel = "";
		public const string RmiName_GameOver = "";
		public const string RmiName_CanceledMatching = "";
		public const string RmiName_GameOverDetail = "";
		public const string RmiName_GameRoomDestroyed = "";
		public const string RmiName_ReconnectData = "";
		public const string RmiName_PingAlarmNotify = "";
		public const string RmiName_EmotionAlarmNotify = "";
		public const string RmiName_AiUpdateMergePacket = "";
		public const string RmiName_IntroStart = "";
		public const string RmiName_LevelResourceData = "";
		public const string RmiName_Pong = "";
		public const string RmiName_InvalidGameRoom = "";
		public const string RmiName_GameRoomStatus = "";
		public const string RmiName_CloseReason = "";
		public const string RmiName_ReMatch_Request = "";
		public const string RmiName_ReMatch_Response = "";
		public const string RmiName_ReMatch_MatchingServerInfo = "";
		public const string RmiName_GameOver_WatchUser = "";
		/// <summary>
		/// Alias for the LoginResult name, the first ID handled by the switch below. It always
		/// holds the same value as that constant.
		/// </summary>
		public const string RmiName_First = RmiName_LoginResult;

		/// <summary>
		/// The same Common class also supplies the case labels in ProcessReceivedMessage, so the
		/// list and the switch should name the same IDs. An ID that is listed but has no case lands
		/// in the default branch and makes the method return false.
		/// </summary>
		public override RmiID[] GetRmiIDList { get { return Common.RmiIDList; } }
		public override bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag)
		{
			// The sender ID is captured once and passed to every per-ID method as remote. A
			// HostID_None sender only raises a warning, and processing still continues.
			HostID remote = pa.RemoteHostID;
			if (remote == HostID.HostID_None)
				ShowUnknownHostIDWarning(remote);
			// The starting read offset is saved before anything is consumed, so a message this
			// stub does not handle can be handed back at its original position.
			Message __msg = pa.ReadOnlyMessage;
			int __msgPosOffset = __msg.ReadOffset;
			RmiID __rmiID = RmiID.RmiID_None;
			// When the ID cannot be read, Read returns false. No case runs, and control drops
			// straight to the rewind below.
			if (__msg.Read(ref __rmiID))
			{
				// Each case leaves all argument reading to its own method and returns true, which
				// tells the caller the message was consumed here. The offset is not restored on
				// this path, so the read position stays after the arguments that were read.
				switch (__rmiID)
				{
				case Common.LoginResult:
					ProcessReceivedMessage_LoginResult(__msg, pa, hostTag, remote);
					return true;
				case Common.JoinRoomResult:
					ProcessReceivedMessage_JoinRoomResult(__msg, pa, hostTag, remote);
					return true;
				case Common.JoinNewPlayerNotify:
					ProcessReceivedMessage_JoinNewPlayerNotify(__msg, pa, hostTag, remote);
					return true;
				case Common.ExitRoomNotify:
					ProcessReceivedMessage_ExitRoomNotify(__msg, pa, hostTag, remote);
					return true;
				case Common.ResultGoodResult:
					ProcessReceivedMessage_ResultGoodResult(__msg, pa, hostTag, remote);
					return true;
				case Common.ResultGoodNotify:
					ProcessReceivedMessage_ResultGoodNotify(__msg, pa, hostTag, remote);
					return true;
				case Common.AiCreateEntity:
					ProcessReceivedMessage_AiCreateEntity(__msg, pa, hostTag, remote);
					return true;
				case Common.AiUpdateEntity:
					ProcessReceivedMessage_AiUpdateEntity(__msg, pa, hostTag, remote);
					return true;
				case Common.AiDestroyEntity:
					ProcessReceivedMessage_AiDestroyEntity(__msg, pa, hostTag, remote);
					return true;
				case Common.Demo_StartGame:
					ProcessReceivedMessage_Demo_StartGame(__msg, pa, hostTag, remote);
					return true;
				case Common.LoadLevel:
					ProcessReceivedMessage_LoadLevel(__msg, pa, hostTag, remote);
					return true;
				case Common.GameOver:
					ProcessReceivedMessage_GameOver(__msg, pa, hostTag, remote);
					return true;
				case Common.CanceledMatching:
					ProcessReceivedMessage_CanceledMatching(__msg, pa, hostTag, remote);
					return true;
				case Common.GameOverDetail:
					ProcessReceivedMessage_GameOverDetail(__msg, pa, hostTag, remote);
					return true;
				case Common.GameRoomDestroyed:
					ProcessReceivedMessage_GameRoomDestroyed(__msg, pa, hostTag, remote);
					return true;
				case Common.ReconnectData:
					ProcessReceivedMessage_ReconnectData(__msg, pa, hostTag, remote);
					return true;
				case Common.PingAlarmNotify:
					ProcessReceivedMessage_PingAlarmNotify(__msg, pa, hostTag, remote);
					return true;
				case Common.EmotionAlarmNotify:
					ProcessReceivedMessage_EmotionAlarmNotify(__msg, pa, hostTag, remote);
					return true;
				case Common.AiUpdateMergePacket:
					ProcessReceivedMessage_AiUpdateMergePacket(__msg, pa, hostTag, remote);
					return true;
				case Common.IntroStart:
					ProcessReceivedMessage_IntroStart(__msg, pa, hostTag, remote);
					return true;
				case Common.LevelResourceData:
					ProcessReceivedMessage_LevelResourceData(__msg, pa, hostTag, remote);
					return true;
				case Common.Pong:
					ProcessReceivedMessage_Pong(__msg, pa, hostTag, remote);
					return true;
				case Common.InvalidGameRoom:
					ProcessReceivedMessage_InvalidGameRoom(__msg, pa, hostTag, remote);
					return true;
				case Common.GameRoomStatus:
					ProcessReceivedMessage_GameRoomStatus(__msg, pa, hostTag, remote);
					return true;
				case Common.CloseReason:
					ProcessReceivedMessage_CloseReason(__msg, pa, hostTag, remote);
					return true;
				case Common.ReMatch_Request:
					ProcessReceivedMessage_ReMatch_Request(__msg, pa, hostTag, remote);
					return true;
				case Common.ReMatch_Response:
					ProcessReceivedMessage_ReMatch_Response(__msg, pa, hostTag, remote);
					return true;
				case Common.ReMatch_MatchingServerInfo:
					ProcessReceivedMessage_ReMatch_MatchingServerInfo(__msg, pa, hostTag, remote);
					return true;
				case Common.GameOver_WatchUser:
					ProcessReceivedMessage_GameOver_WatchUser(__msg, pa, hostTag, remote);
					return true;
				// An ID that none of the cases name lands here and falls through to the rewind.
				default:
					break;
				}
			}
			// Restoring the saved offset undoes the ID read, so a caller that tries other stubs
			// sees the message unchanged. For example, if the offset was 0 and reading the ID
			// moved it forward, it is set back to 0.
			__msg.ReadOffset = __msgPosOffset;
			// False signals that this stub did not handle the message, for an unread ID and an
			// unknown ID alike.
			return false;
		}

		/// <summary>
		/// Handles LoginResult, whose only argument is an eErrorCode read through grmar. It then
		/// runs the sequence every handler below repeats: context setup, post-read check, optional
		/// trace, optional profiling and the delegate call.
		/// </summary>
		private void ProcessReceivedMessage_LoginResult(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			// A new context is built for every call. It carries the sender, the relay flag, the
			// host tag and the encryption and compression modes, so a handler can tell how the
			// message travelled without access to pa.
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			eErrorCode result;
			// Arguments must be read with the same types and in the same order the sender wrote
			// them. Reading a different type or order would shift every later value in the
			// message.
			grmar.Read(__msg,out result);
			// The post-read check runs once every argument has been read and before any trace or
			// handler code. The RMI name is passed for its reports.
			core.PostCheckReadMessage(__msg,RmiName_LoginResult);
			if(enableNotifyCallFromStub)
			{
				// Trace text is built only when call notification is on. Each argument's ToString
				// is appended and followed by a comma, so one argument gives its text plus a
				// trailing comma.
				string __text="";
				__text += result.ToString();
				__text += ",";
				NotifyCallFromStub(Common.LoginResult, RmiName_LoginResult, __text);
			}
			// The before summary is raised only when profiling is on. It names the RMI by ID and
			// name, along with the sender and the host tag.
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.LoginResult;
				before.rmiName = RmiName_LoginResult;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			// The start time is taken whether or not profiling is on. The later elapsed value
			// covers the handler call and any not-implemented warning, but not the reads or the
			// trace text.
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The handler's return value decides whether the call counts as implemented. The
			// default delegate returns false, so until a handler is assigned, every LoginResult
			// raises the warning.
			if (!LoginResult.Invoke(remote, rmiContext, result )) {
				core.ShowNotImplementedRmiWarning(RmiName_LoginResult);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.LoginResult;
				after.rmiName = RmiName_LoginResult;
				after.hostID = remote;
				after.hostTag = hostTag;
				// Elapsed time is the difference of two millisecond readings: for example, 5003
				// minus 5000 gives 3. A call that finishes within the same reading reports 0.
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles JoinRoomResult, which has three arguments in this wire order: an eErrorCode, a
		/// PktRoomInfo and a list of PktRoomUserInfo, all read through grmar.
		/// </summary>
		private void ProcessReceivedMessage_JoinRoomResult(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			eErrorCode result;
			grmar.Read(__msg,out result);
			PktRoomInfo room_info;
			grmar.Read(__msg,out room_info);
			System.Collections.Generic.List<PktRoomUserInfo> room_user_list;
			// The user list is the last value in the message, so the post-read check that follows
			// runs only after the whole list has been read.
			grmar.Read(__msg,out room_user_list);
			core.PostCheckReadMessage(__msg,RmiName_JoinRoomResult);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += result.ToString();
				__text += ",";
				__text += room_info.ToString();
				__text += ",";
				// For a List, ToString yields the list's type name rather than its elements. The
				// trace therefore shows what kind of list arrived, but not how many users it
				// holds.
				__text += room_user_list.ToString();
				__text += ",";
				NotifyCallFromStub(Common.JoinRoomResult, RmiName_JoinRoomResult, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.JoinRoomResult;
				before.rmiName = RmiName_JoinRoomResult;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The three values are passed in read order, and an assigned handler must take them in
			// exactly the JoinRoomResultDelegate signature.
			if (!JoinRoomResult.Invoke(remote, rmiContext, result , room_info , room_user_list )) {
				core.ShowNotImplementedRmiWarning(RmiName_JoinRoomResult);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.JoinRoomResult;
				after.rmiName = RmiName_JoinRoomResult;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles JoinNewPlayerNotify, whose only argument is a PktRoomUserInfo read through
		/// grmar. The same read, check, trace, profile and dispatch sequence as LoginResult
		/// follows.
		/// </summary>
		private void ProcessReceivedMessage_JoinNewPlayerNotify(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			PktRoomUserInfo new_player_info;
			grmar.Read(__msg,out new_player_info);
			core.PostCheckReadMessage(__msg,RmiName_JoinNewPlayerNotify);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += new_player_info.ToString();
				__text += ",";
				NotifyCallFromStub(Common.JoinNewPlayerNotify, RmiName_JoinNewPlayerNotify, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.JoinNewPlayerNotify;
				before.rmiName = RmiName_JoinNewPlayerNotify;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// A handler returning true suppresses the not-implemented warning. One returning false
			// has still received the player data, but the warning is logged anyway.
			if (!JoinNewPlayerNotify.Invoke(remote, rmiContext, new_player_info )) {
				core.ShowNotImplementedRmiWarning(RmiName_JoinNewPlayerNotify);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.JoinNewPlayerNotify;
				after.rmiName = RmiName_JoinNewPlayerNotify;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles ExitRoomNotify, whose only argument is a 64-bit integer read through Marshaler.
		/// This follows the split used throughout: built-in types and ByteArray go through
		/// Marshaler, while the Pkt types, lists and eErrorCode go through grmar.
		/// </summary>
		private void ProcessReceivedMessage_ExitRoomNotify(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			Int64 exi_uid;
			Marshaler.Read(__msg,out exi_uid);
			core.PostCheckReadMessage(__msg,RmiName_ExitRoomNotify);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				// With an exi_uid of 42, the trace text becomes 42 followed by a comma.
				__text += exi_uid.ToString();
				__text += ",";
				NotifyCallFromStub(Common.ExitRoomNotify, RmiName_ExitRoomNotify, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.ExitRoomNotify;
				before.rmiName = RmiName_ExitRoomNotify;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The uid is passed to the handler exactly as read; the stub does no lookup or
			// validation of it.
			if (!ExitRoomNotify.Invoke(remote, rmiContext, exi_uid )) {
				core.ShowNotImplementedRmiWarning(RmiName_ExitRoomNotify);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.ExitRoomNotify;
				after.rmiName = RmiName_ExitRoomNotify;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles ResultGoodResult: an eErrorCode through grmar, then a 64-bit uidTo through
		/// Marshaler. The two readers share one message cursor, so they must run in this order.
		/// </summary>
		private void ProcessReceivedMessage_ResultGoodResult(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			eErrorCode result;
			grmar.Read(__msg,out result);
			Int64 uidTo;
			Marshaler.Read(__msg,out uidTo);
			core.PostCheckReadMessage(__msg,RmiName_ResultGoodResult);
			if(enableNotifyCallFromStub)
			{
				// If uidTo is 7, the trace text is the result's ToString, a comma, 7 and a final
				// comma.
				string __text="";
				__text += result.ToString();
				__text += ",";
				__text += uidTo.ToString();
				__text += ",";
				NotifyCallFromStub(Common.ResultGoodResult, RmiName_ResultGoodResult, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.ResultGoodResult;
				before.rmiName = RmiName_ResultGoodResult;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!ResultGoodResult.Invoke(remote, rmiContext, result , uidTo )) {
				core.ShowNotImplementedRmiWarning(RmiName_ResultGoodResult);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.ResultGoodResult;
				after.rmiName = RmiName_ResultGoodResult;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles ResultGoodNotify, which has two 64-bit values, uidFrom then uidTo. Both have the
		/// same type, so swapping their read order would still parse but would hand the handler the
		/// values reversed.
		/// </summary>
		private void ProcessReceivedMessage_ResultGoodNotify(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			Int64 uidFrom;
			Marshaler.Read(__msg,out uidFrom);
			Int64 uidTo;
			Marshaler.Read(__msg,out uidTo);
			core.PostCheckReadMessage(__msg,RmiName_ResultGoodNotify);
			if(enableNotifyCallFromStub)
			{
				// For uidFrom 3 and uidTo 9, the trace text is 3,9 followed by a trailing comma.
				string __text="";
				__text += uidFrom.ToString();
				__text += ",";
				__text += uidTo.ToString();
				__text += ",";
				NotifyCallFromStub(Common.ResultGoodNotify, RmiName_ResultGoodNotify, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.ResultGoodNotify;
				before.rmiName = RmiName_ResultGoodNotify;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!ResultGoodNotify.Invoke(remote, rmiContext, uidFrom , uidTo )) {
				core.ShowNotImplementedRmiWarning(RmiName_ResultGoodNotify);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.ResultGoodNotify;
				after.rmiName = RmiName_ResultGoodNotify;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles AiCreateEntity, the widest message here: four ints, seven floats and a
		/// PktEntityCreateData, in that order. All twelve are handed to the handler by position.
		/// </summary>
		private void ProcessReceivedMessage_AiCreateEntity(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int int1;
			// The names int1 to int4 and float1 to float7 carry no meaning, so each value's role
			// rests solely on its position. The handler receives them in the same sequence as they
			// are read.
			Marshaler.Read(__msg,out int1);
			int int2;
			Marshaler.Read(__msg,out int2);
			int int3;
			Marshaler.Read(__msg,out int3);
			int int4;
			Marshaler.Read(__msg,out int4);
			float float1;
			Marshaler.Read(__msg,out float1);
			float float2;
			Marshaler.Read(__msg,out float2);
			float float3;
			Marshaler.Read(__msg,out float3);
			float float4;
			Marshaler.Read(__msg,out float4);
			float float5;
			Marshaler.Read(__msg,out float5);
			float float6;
			Marshaler.Read(__msg,out float6);
			float float7;
			Marshaler.Read(__msg,out float7);
			PktEntityCreateData createData;
			grmar.Read(__msg,out createData);
			// The check comes after all twelve reads and before any trace text or handler call.
			core.PostCheckReadMessage(__msg,RmiName_AiCreateEntity);
			if(enableNotifyCallFromStub)
			{
				// Trace text joins all twelve values in read order, each followed by a comma, so
				// it contains twelve commas. Floats use the current culture's ToString, so in some
				// cultures the decimal separator is itself a comma.
				string __text="";
				__text += int1.ToString();
				__text += ",";
				__text += int2.ToString();
				__text += ",";
				__text += int3.ToString();
				__text += ",";
				__text += int4.ToString();
				__text += ",";
				__text += float1.ToString();
				__text += ",";
				__text += float2.ToString();
				__text += ",";
				__text += float3.ToString();
				__text += ",";
				__text += float4.ToString();
				__text += ",";
				__text += float5.ToString();
				__text += ",";
				__text += float6.ToString();
				__text += ",";
				__text += float7.ToString();
				__text += ",";
				__text += createData.ToString();
				__text += ",";
				NotifyCallFromStub(Common.AiCreateEntity, RmiName_AiCreateEntity, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.AiCreateEntity;
				before.rmiName = RmiName_AiCreateEntity;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The argument order must match AiCreateEntityDelegate exactly. The compiler checks
			// types, but swapping two ints or two floats would still compile.
			if (!AiCreateEntity.Invoke(remote, rmiContext, int1 , int2 , int3 , int4 , float1 , float2 , float3 , float4 , float5 , float6 , float7 , createData )) {
				core.ShowNotImplementedRmiWarning(RmiName_AiCreateEntity);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.AiCreateEntity;
				after.rmiName = RmiName_AiCreateEntity;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles AiUpdateEntity: two ints followed by a ByteArray payload, all read through
		/// Marshaler. The payload is passed on unparsed, so its layout is defined only by whatever
		/// handler decodes it.
		/// </summary>
		private void ProcessReceivedMessage_AiUpdateEntity(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int int1;
			Marshaler.Read(__msg,out int1);
			int int2;
			Marshaler.Read(__msg,out int2);
			Nettention.Proud.ByteArray data;
			Marshaler.Read(__msg,out data);
			core.PostCheckReadMessage(__msg,RmiName_AiUpdateEntity);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += int1.ToString();
				__text += ",";
				__text += int2.ToString();
				__text += ",";
				// How the payload appears in trace text depends on ByteArray's own ToString; the
				// stub adds only the separator.
				__text += data.ToString();
				__text += ",";
				NotifyCallFromStub(Common.AiUpdateEntity, RmiName_AiUpdateEntity, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.AiUpdateEntity;
				before.rmiName = RmiName_AiUpdateEntity;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The stub passes the ByteArray object it read straight to the handler.
			if (!AiUpdateEntity.Invoke(remote, rmiContext, int1 , int2 , data )) {
				core.ShowNotImplementedRmiWarning(RmiName_AiUpdateEntity);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.AiUpdateEntity;
				after.rmiName = RmiName_AiUpdateEntity;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles AiDestroyEntity, whose only argument is an int. With an int1 of 15, the trace
		/// text is 15 and a comma.
		/// </summary>
		private void ProcessReceivedMessage_AiDestroyEntity(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int int1;
			Marshaler.Read(__msg,out int1);
			core.PostCheckReadMessage(__msg,RmiName_AiDestroyEntity);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += int1.ToString();
				__text += ",";
				NotifyCallFromStub(Common.AiDestroyEntity, RmiName_AiDestroyEntity, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.AiDestroyEntity;
				before.rmiName = RmiName_AiDestroyEntity;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The int is the handler's only way to tell which entity the message refers to; the
			// stub keeps no entity state of its own.
			if (!AiDestroyEntity.Invoke(remote, rmiContext, int1 )) {
				core.ShowNotImplementedRmiWarning(RmiName_AiDestroyEntity);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.AiDestroyEntity;
				after.rmiName = RmiName_AiDestroyEntity;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles Demo_StartGame: a float timeScale, a string gameKey and a 64-bit currentTime,
		/// read through Marshaler in that order. The string sits between two fixed-size reads, so
		/// its encoded length determines where currentTime starts.
		/// </summary>
		private void ProcessReceivedMessage_Demo_StartGame(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			float timeScale;
			Marshaler.Read(__msg,out timeScale);
			string gameKey;
			Marshaler.Read(__msg,out gameKey);
			Int64 currentTime;
			Marshaler.Read(__msg,out currentTime);
			core.PostCheckReadMessage(__msg,RmiName_Demo_StartGame);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				// For timeScale 1.5, gameKey abc and currentTime 100, the trace text is
				// 1.5,abc,100 with a trailing comma, under a culture that prints 1.5 with a
				// period.
				__text += timeScale.ToString();
				__text += ",";
				__text += gameKey.ToString();
				__text += ",";
				__text += currentTime.ToString();
				__text += ",";
				NotifyCallFromStub(Common.Demo_StartGame, RmiName_Demo_StartGame, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.Demo_StartGame;
				before.rmiName = RmiName_Demo_StartGame;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The three values reach the handler as read; the stub does no scaling or clock
			// conversion.
			if (!Demo_StartGame.Invoke(remote, rmiContext, timeScale , gameKey , currentTime )) {
				core.ShowNotImplementedRmiWarning(RmiName_Demo_StartGame);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.Demo_StartGame;
				after.rmiName = RmiName_Demo_StartGame;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles LoadLevel, which has two ints, levelId then stageId. Both are int, so the read
		/// order is the only thing that tells them apart.
		/// </summary>
		private void ProcessReceivedMessage_LoadLevel(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int levelId;
			Marshaler.Read(__msg,out levelId);
			int stageId;
			Marshaler.Read(__msg,out stageId);
			core.PostCheckReadMessage(__msg,RmiName_LoadLevel);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				// For levelId 2 and stageId 5, the trace text is 2,5 followed by a trailing comma.
				__text += levelId.ToString();
				__text += ",";
				__text += stageId.ToString();
				__text += ",";
				NotifyCallFromStub(Common.LoadLevel, RmiName_LoadLevel, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.LoadLevel;
				before.rmiName = RmiName_LoadLevel;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!LoadLevel.Invoke(remote, rmiContext, levelId , stageId )) {
				core.ShowNotImplementedRmiWarning(RmiName_LoadLevel);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.LoadLevel;
				after.rmiName = RmiName_LoadLevel;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles GameOver: an unsigned 64-bit playedMilliSeconds read through Marshaler, then a
		/// list of sKDA read through grmar.
		/// </summary>
		private void ProcessReceivedMessage_GameOver(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			UInt64 playedMilliSeconds;
			// The played time is unsigned, so its range runs from 0 to UInt64.MaxValue and the
			// handler never receives a negative value.
			Marshaler.Read(__msg,out playedMilliSeconds);
			System.Collections.Generic.List<sKDA> kdaList;
			grmar.Read(__msg,out kdaList);
			core.PostCheckReadMessage(__msg,RmiName_GameOver);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += playedMilliSeconds.ToString();
				__text += ",";
				// As with the other lists, the trace shows the list's type name, not the sKDA
				// entries.
				__text += kdaList.ToString();
				__text += ",";
				NotifyCallFromStub(Common.GameOver, RmiName_GameOver, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.GameOver;
				before.rmiName = RmiName_GameOver;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!GameOver.Invoke(remote, rmiContext, playedMilliSeconds , kdaList )) {
				core.ShowNotImplementedRmiWarning(RmiName_GameOver);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.GameOver;
				after.rmiName = RmiName_GameOver;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles CanceledMatching, which has no arguments. Nothing is read after the ID, and the
		/// handler gets only the sender and the context.
		/// </summary>
		private void ProcessReceivedMessage_CanceledMatching(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			// The check is still called even though nothing is read, which keeps the sequence the
			// same as in every other handler.
			core.PostCheckReadMessage(__msg,RmiName_CanceledMatching);
			if(enableNotifyCallFromStub)
			{
				// The trace text stays empty because there are no arguments to append.
				string __text="";
				NotifyCallFromStub(Common.CanceledMatching, RmiName_CanceledMatching, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.CanceledMatching;
				before.rmiName = RmiName_CanceledMatching;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!CanceledMatching.Invoke(remote, rmiContext)) {
				core.ShowNotImplementedRmiWarning(RmiName_CanceledMatching);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.CanceledMatching;
				after.rmiName = RmiName_CanceledMatching;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles GameOverDetail, which has five arguments in this order: a string detail, a list
		/// of PktLeaderBattleRecord, a PktAiLevelInfo, an int reMatchCnt and a string uuid.
		/// Marshaler and grmar alternate, but both read from the one shared message.
		/// </summary>
		private void ProcessReceivedMessage_GameOverDetail(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			string detail;
			Marshaler.Read(__msg,out detail);
			System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord;
			grmar.Read(__msg,out leaderBattleRecord);
			PktAiLevelInfo aiLevelInfo;
			grmar.Read(__msg,out aiLevelInfo);
			int reMatchCnt;
			Marshaler.Read(__msg,out reMatchCnt);
			string uuid;
			Marshaler.Read(__msg,out uuid);
			core.PostCheckReadMessage(__msg,RmiName_GameOverDetail);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				// detail and uuid are both strings, so the trace carries two free-form fields. A
				// comma inside either one makes the comma-separated text ambiguous to split.
				__text += detail.ToString();
				__text += ",";
				__text += leaderBattleRecord.ToString();
				__text += ",";
				__text += aiLevelInfo.ToString();
				__text += ",";
				__text += reMatchCnt.ToString();
				__text += ",";
				__text += uuid.ToString();
				__text += ",";
				NotifyCallFromStub(Common.GameOverDetail, RmiName_GameOverDetail, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.GameOverDetail;
				before.rmiName = RmiName_GameOverDetail;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// All five values reach the handler in read order; reMatchCnt is passed as a plain int
			// with no range check here.
			if (!GameOverDetail.Invoke(remote, rmiContext, detail , leaderBattleRecord , aiLevelInfo , reMatchCnt , uuid )) {
				core.ShowNotImplementedRmiWarning(RmiName_GameOverDetail);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.GameOverDetail;
				after.rmiName = RmiName_GameOverDetail;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles GameRoomDestroyed, which has no arguments. The call itself is the signal, and
		/// the handler learns the sender from remote and rmiContext.
		/// </summary>
		private void ProcessReceivedMessage_GameRoomDestroyed(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			core.PostCheckReadMessage(__msg,RmiName_GameRoomDestroyed);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				NotifyCallFromStub(Common.GameRoomDestroyed, RmiName_GameRoomDestroyed, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.GameRoomDestroyed;
				before.rmiName = RmiName_GameRoomDestroyed;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// With the default delegate, this message is only reported as not implemented and
			// nothing else happens.
			if (!GameRoomDestroyed.Invoke(remote, rmiContext)) {
				core.ShowNotImplementedRmiWarning(RmiName_GameRoomDestroyed);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.GameRoomDestroyed;
				after.rmiName = RmiName_GameRoomDestroyed;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles ReconnectData, which has four arguments read in order: three lists through grmar
		/// (PktReconnectData, PktReconnectDataUpdateEntity and PktLeaderReconnectInfo), then a
		/// trailing ByteArray through Marshaler.
		/// </summary>
		private void ProcessReceivedMessage_ReconnectData(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			System.Collections.Generic.List<PktReconnectData> reconnectData;
			grmar.Read(__msg,out reconnectData);
			System.Collections.Generic.List<PktReconnectDataUpdateEntity> effectData;
			// The second list's element type is PktReconnectDataUpdateEntity, while its parameter
			// is named effectData. The handler receives it in the second position either way.
			grmar.Read(__msg,out effectData);
			System.Collections.Generic.List<PktLeaderReconnectInfo> leaderReconnectInfo;
			grmar.Read(__msg,out leaderReconnectInfo);
			Nettention.Proud.ByteArray data;
			Marshaler.Read(__msg,out data);
			core.PostCheckReadMessage(__msg,RmiName_ReconnectData);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				// All three lists show only their type names in the trace, so the trace cannot
				// tell an empty reconnect list from a full one.
				__text += reconnectData.ToString();
				__text += ",";
				__text += effectData.ToString();
				__text += ",";
				__text += leaderReconnectInfo.ToString();
				__text += ",";
				__text += data.ToString();
				__text += ",";
				NotifyCallFromStub(Common.ReconnectData, RmiName_ReconnectData, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.ReconnectData;
				before.rmiName = RmiName_ReconnectData;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The ByteArray is read last and passed last. Any handler decoding it depends on the
			// three lists having been read first, which advances the cursor to it.
			if (!ReconnectData.Invoke(remote, rmiContext, reconnectData , effectData , leaderReconnectInfo , data )) {
				core.ShowNotImplementedRmiWarning(RmiName_ReconnectData);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.ReconnectData;
				after.rmiName = RmiName_ReconnectData;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles PingAlarmNotify: a 64-bit uid, an int entityId and three floats x, y and z, read
		/// in that order and passed on unchanged.
		/// </summary>
		private void ProcessReceivedMessage_PingAlarmNotify(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			Int64 uid;
			Marshaler.Read(__msg,out uid);
			int entityId;
			Marshaler.Read(__msg,out entityId);
			float x;
			Marshaler.Read(__msg,out x);
			float y;
			Marshaler.Read(__msg,out y);
			float z;
			Marshaler.Read(__msg,out z);
			core.PostCheckReadMessage(__msg,RmiName_PingAlarmNotify);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				// For uid 10, entityId 4 and x, y, z of 1, 2 and 3, the trace text is 10,4,1,2,3
				// followed by a trailing comma.
				__text += uid.ToString();
				__text += ",";
				__text += entityId.ToString();
				__text += ",";
				__text += x.ToString();
				__text += ",";
				__text += y.ToString();
				__text += ",";
				__text += z.ToString();
				__text += ",";
				NotifyCallFromStub(Common.PingAlarmNotify, RmiName_PingAlarmNotify, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.PingAlarmNotify;
				before.rmiName = RmiName_PingAlarmNotify;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The three floats are passed as separate values; the stub does not combine them into
			// any vector type.
			if (!PingAlarmNotify.Invoke(remote, rmiContext, uid , entityId , x , y , z )) {
				core.ShowNotImplementedRmiWarning(RmiName_PingAlarmNotify);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.PingAlarmNotify;
				after.rmiName = RmiName_PingAlarmNotify;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles EmotionAlarmNotify, which has a 64-bit uid and an int type. No range check is
		/// made on type here, so any int value reaches the handler.
		/// </summary>
		private void ProcessReceivedMessage_EmotionAlarmNotify(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			Int64 uid;
			Marshaler.Read(__msg,out uid);
			int type;
			Marshaler.Read(__msg,out type);
			core.PostCheckReadMessage(__msg,RmiName_EmotionAlarmNotify);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += uid.ToString();
				__text += ",";
				// For uid 5 and type 2, the trace text is 5,2 followed by a trailing comma.
				__text += type.ToString();
				__text += ",";
				NotifyCallFromStub(Common.EmotionAlarmNotify, RmiName_EmotionAlarmNotify, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.EmotionAlarmNotify;
				before.rmiName = RmiName_EmotionAlarmNotify;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!EmotionAlarmNotify.Invoke(remote, rmiContext, uid , type )) {
				core.ShowNotImplementedRmiWarning(RmiName_EmotionAlarmNotify);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.EmotionAlarmNotify;
				after.rmiName = RmiName_EmotionAlarmNotify;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles AiUpdateMergePacket, whose only argument is a ByteArray. The stub does no
		/// splitting or decoding, so the handler receives the whole payload as read.
		/// </summary>
		private void ProcessReceivedMessage_AiUpdateMergePacket(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			Nettention.Proud.ByteArray data;
			Marshaler.Read(__msg,out data);
			core.PostCheckReadMessage(__msg,RmiName_AiUpdateMergePacket);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += data.ToString();
				__text += ",";
				NotifyCallFromStub(Common.AiUpdateMergePacket, RmiName_AiUpdateMergePacket, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.AiUpdateMergePacket;
				before.rmiName = RmiName_AiUpdateMergePacket;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// Any unpacking of the merged payload happens inside the assigned handler.
			if (!AiUpdateMergePacket.Invoke(remote, rmiContext, data )) {
				core.ShowNotImplementedRmiWarning(RmiName_AiUpdateMergePacket);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.AiUpdateMergePacket;
				after.rmiName = RmiName_AiUpdateMergePacket;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles IntroStart, which has no arguments. Like CanceledMatching, it reads nothing
		/// after the ID and passes only remote and rmiContext.
		/// </summary>
		private void ProcessReceivedMessage_IntroStart(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			core.PostCheckReadMessage(__msg,RmiName_IntroStart);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				// No arguments means the trace text passed along is empty.
				NotifyCallFromStub(Common.IntroStart, RmiName_IntroStart, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.IntroStart;
				before.rmiName = RmiName_IntroStart;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!IntroStart.Invoke(remote, rmiContext)) {
				core.ShowNotImplementedRmiWarning(RmiName_IntroStart);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.IntroStart;
				after.rmiName = RmiName_IntroStart;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles LevelResourceData, whose only argument is a list of PktLevelResourceData read
		/// through grmar.
		/// </summary>
		private void ProcessReceivedMessage_LevelResourceData(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			System.Collections.Generic.List<PktLevelResourceData> levelResourceData;
			grmar.Read(__msg,out levelResourceData);
			core.PostCheckReadMessage(__msg,RmiName_LevelResourceData);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += levelResourceData.ToString();
				__text += ",";
				NotifyCallFromStub(Common.LevelResourceData, RmiName_LevelResourceData, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.LevelResourceData;
				before.rmiName = RmiName_LevelResourceData;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The handler receives the list as read; the stub neither inspects nor counts its
			// elements.
			if (!LevelResourceData.Invoke(remote, rmiContext, levelResourceData )) {
				core.ShowNotImplementedRmiWarning(RmiName_LevelResourceData);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.LevelResourceData;
				after.rmiName = RmiName_LevelResourceData;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles Pong: two doubles, lastPingMs then recentPingMs, then an int clientKey. The
		/// doubles share a type, so only their order separates them.
		/// </summary>
		private void ProcessReceivedMessage_Pong(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			double lastPingMs;
			Marshaler.Read(__msg,out lastPingMs);
			double recentPingMs;
			Marshaler.Read(__msg,out recentPingMs);
			int clientKey;
			Marshaler.Read(__msg,out clientKey);
			core.PostCheckReadMessage(__msg,RmiName_Pong);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				// For 12.5, 11 and 3, the trace text is 12.5,11,3 with a trailing comma, under a
				// culture that prints the fraction with a period.
				__text += lastPingMs.ToString();
				__text += ",";
				__text += recentPingMs.ToString();
				__text += ",";
				__text += clientKey.ToString();
				__text += ",";
				NotifyCallFromStub(Common.Pong, RmiName_Pong, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.Pong;
				before.rmiName = RmiName_Pong;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// The stub passes both ping values as read and computes nothing from them; any
			// averaging or comparison belongs to the handler.
			if (!Pong.Invoke(remote, rmiContext, lastPingMs , recentPingMs , clientKey )) {
				core.ShowNotImplementedRmiWarning(RmiName_Pong);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.Pong;
				after.rmiName = RmiName_Pong;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles InvalidGameRoom, which has no arguments, so only the sender and the context
		/// reach the handler.
		/// </summary>
		private void ProcessReceivedMessage_InvalidGameRoom(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			core.PostCheckReadMessage(__msg,RmiName_InvalidGameRoom);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				NotifyCallFromStub(Common.InvalidGameRoom, RmiName_InvalidGameRoom, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.InvalidGameRoom;
				before.rmiName = RmiName_InvalidGameRoom;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!InvalidGameRoom.Invoke(remote, rmiContext)) {
				core.ShowNotImplementedRmiWarning(RmiName_InvalidGameRoom);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.InvalidGameRoom;
				after.rmiName = RmiName_InvalidGameRoom;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles GameRoomStatus, whose only argument is an int status passed to the handler
		/// unchanged. For example, a status of 3 traces as 3 and a comma.
		/// </summary>
		private void ProcessReceivedMessage_GameRoomStatus(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int status;
			Marshaler.Read(__msg,out status);
			core.PostCheckReadMessage(__msg,RmiName_GameRoomStatus);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += status.ToString();
				__text += ",";
				NotifyCallFromStub(Common.GameRoomStatus, RmiName_GameRoomStatus, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.GameRoomStatus;
				before.rmiName = RmiName_GameRoomStatus;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!GameRoomStatus.Invoke(remote, rmiContext, status )) {
				core.ShowNotImplementedRmiWarning(RmiName_GameRoomStatus);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.GameRoomStatus;
				after.rmiName = RmiName_GameRoomStatus;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles CloseReason, whose only argument is an eErrorCode reason. It is read through
		/// grmar, the same reader used for the result codes of LoginResult, JoinRoomResult and
		/// ResultGoodResult.
		/// </summary>
		private void ProcessReceivedMessage_CloseReason(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			eErrorCode reason;
			grmar.Read(__msg,out reason);
			core.PostCheckReadMessage(__msg,RmiName_CloseReason);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += reason.ToString();
				__text += ",";
				NotifyCallFromStub(Common.CloseReason, RmiName_CloseReason, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.CloseReason;
				before.rmiName = RmiName_CloseReason;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!CloseReason.Invoke(remote, rmiContext, reason )) {
				core.ShowNotImplementedRmiWarning(RmiName_CloseReason);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.CloseReason;
				after.rmiName = RmiName_CloseReason;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles ReMatch_Request, whose only argument is a 64-bit usn read through Marshaler.
		/// </summary>
		private void ProcessReceivedMessage_ReMatch_Request(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			Int64 usn;
			Marshaler.Read(__msg,out usn);
			core.PostCheckReadMessage(__msg,RmiName_ReMatch_Request);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += usn.ToString();
				__text += ",";
				NotifyCallFromStub(Common.ReMatch_Request, RmiName_ReMatch_Request, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.ReMatch_Request;
				before.rmiName = RmiName_ReMatch_Request;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!ReMatch_Request.Invoke(remote, rmiContext, usn )) {
				core.ShowNotImplementedRmiWarning(RmiName_ReMatch_Request);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.ReMatch_Request;
				after.rmiName = RmiName_ReMatch_Request;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles ReMatch_Response: a 64-bit usn, then a bool isApply.
		/// </summary>
		private void ProcessReceivedMessage_ReMatch_Response(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			Int64 usn;
			Marshaler.Read(__msg,out usn);
			bool isApply;
			Marshaler.Read(__msg,out isApply);
			core.PostCheckReadMessage(__msg,RmiName_ReMatch_Response);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += usn.ToString();
				__text += ",";
				// bool.ToString gives True or False, so for usn 8 and isApply true the trace text
				// is 8,True followed by a trailing comma.
				__text += isApply.ToString();
				__text += ",";
				NotifyCallFromStub(Common.ReMatch_Response, RmiName_ReMatch_Response, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.ReMatch_Response;
				before.rmiName = RmiName_ReMatch_Response;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!ReMatch_Response.Invoke(remote, rmiContext, usn , isApply )) {
				core.ShowNotImplementedRmiWarning(RmiName_ReMatch_Response);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.ReMatch_Response;
				after.rmiName = RmiName_ReMatch_Response;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles ReMatch_MatchingServerInfo, whose only argument is a PktReMatchInfo read through
		/// grmar. Its trace text depends on that type's own ToString.
		/// </summary>
		private void ProcessReceivedMessage_ReMatch_MatchingServerInfo(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			PktReMatchInfo matchInfo;
			grmar.Read(__msg,out matchInfo);
			core.PostCheckReadMessage(__msg,RmiName_ReMatch_MatchingServerInfo);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += matchInfo.ToString();
				__text += ",";
				NotifyCallFromStub(Common.ReMatch_MatchingServerInfo, RmiName_ReMatch_MatchingServerInfo, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.ReMatch_MatchingServerInfo;
				before.rmiName = RmiName_ReMatch_MatchingServerInfo;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			if (!ReMatch_MatchingServerInfo.Invoke(remote, rmiContext, matchInfo )) {
				core.ShowNotImplementedRmiWarning(RmiName_ReMatch_MatchingServerInfo);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.ReMatch_MatchingServerInfo;
				after.rmiName = RmiName_ReMatch_MatchingServerInfo;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Handles GameOver_WatchUser: an int winFaction, a list of PktLeaderBattleRecord and a
		/// string uuid. It shares the record list and the uuid string with GameOverDetail, but
		/// lacks that message's detail, AI level info and rematch count.
		/// </summary>
		private void ProcessReceivedMessage_GameOver_WatchUser(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int winFaction;
			Marshaler.Read(__msg,out winFaction);
			System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord;
			grmar.Read(__msg,out leaderBattleRecord);
			string uuid;
			Marshaler.Read(__msg,out uuid);
			core.PostCheckReadMessage(__msg,RmiName_GameOver_WatchUser);
			if(enableNotifyCallFromStub)
			{
				string __text="";
				__text += winFaction.ToString();
				__text += ",";
				__text += leaderBattleRecord.ToString();
				__text += ",";
				__text += uuid.ToString();
				__text += ",";
				NotifyCallFromStub(Common.GameOver_WatchUser, RmiName_GameOver_WatchUser, __text);
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary before = new BeforeRmiSummary();
				before.rmiID = Common.GameOver_WatchUser;
				before.rmiName = RmiName_GameOver_WatchUser;
				before.hostID = remote;
				before.hostTag = hostTag;
				BeforeRmiInvocation.Invoke(before);
			}
			long beginTime = PreciseCurrentTime.GetTimeMs();
			// winFaction is passed as a plain int, and no check against known factions is made
			// here.
			if (!GameOver_WatchUser.Invoke(remote, rmiContext, winFaction , leaderBattleRecord , uuid )) {
				core.ShowNotImplementedRmiWarning(RmiName_GameOver_WatchUser);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary after = new AfterRmiSummary();
				after.rmiID = Common.GameOver_WatchUser;
				after.rmiName = RmiName_GameOver_WatchUser;
				after.hostID = remote;
				after.hostTag = hostTag;
				after.elapsedTime = PreciseCurrentTime.GetTimeMs()-beginTime;
				AfterRmiInvocation.Invoke(after);
			}
		}

		/// <summary>
		/// Each RMI has a delegate type and a public field of that type. The field starts as a
		/// lambda returning false, so the matching method raises the not-implemented warning until
		/// the application assigns its own handler.
		/// </summary>
		public delegate bool LoginResultDelegate(HostID remote, RmiContext rmiContext, eErrorCode result);
		/// <summary>
		/// Assigning with = replaces the default. Combining with += keeps the default in the
		/// invocation list, and a multicast delegate returns the last handler's result, so the
		/// added handler's return value is the one that counts.
		/// </summary>
		public LoginResultDelegate LoginResult = (HostID remote, RmiContext rmiContext, eErrorCode result )=>{ return false; };
		public delegate bool JoinRoomResultDelegate(HostID remote, RmiContext rmiContext, eErrorCode result, PktRoomInfo room_info, System.Collections.Generic.List<PktRoomUserInfo> room_user_list);
		/// <summary>
		/// The handler gets the result code, the room info and the user list in the order they are
		/// read.
		/// </summary>
		public JoinRoomResultDelegate JoinRoomResult = (HostID remote, RmiContext rmiContext, eErrorCode result, PktRoomInfo room_info, System.Collections.Generic.List<PktRoomUserInfo> room_user_list )=>{ return false; };
		public delegate bool JoinNewPlayerNotifyDelegate(HostID remote, RmiContext rmiContext, PktRoomUserInfo new_player_info);
		public JoinNewPlayerNotifyDelegate JoinNewPlayerNotify = (HostID remote, RmiContext rmiContext, PktRoomUserInfo new_player_info )=>{ return false; };
		public delegate bool ExitRoomNotifyDelegate(HostID remote, RmiContext rmiContext, Int64 exi_uid);
		public ExitRoomNotifyDelegate ExitRoomNotify = (HostID remote, RmiContext rmiContext, Int64 exi_uid )=>{ return false; };
		public delegate bool ResultGoodResultDelegate(HostID remote, RmiContext rmiContext, eErrorCode result, Int64 uidTo);
		public ResultGoodResultDelegate ResultGoodResult = (HostID remote, RmiContext rmiContext, eErrorCode result, Int64 uidTo )=>{ return false; };
		public delegate bool ResultGoodNotifyDelegate(HostID remote, RmiContext rmiContext, Int64 uidFrom, Int64 uidTo);
		public ResultGoodNotifyDelegate ResultGoodNotify = (HostID remote, RmiContext rmiContext, Int64 uidFrom, Int64 uidTo )=>{ return false; };
		public delegate bool AiCreateEntityDelegate(HostID remote, RmiContext rmiContext, int int1, int int2, int int3, int int4, float float1, float float2, float float3, float float4, float float5, float float6, float float7, PktEntityCreateData createData);
		/// <summary>
		/// The parameter list mirrors the twelve values read in
		/// ProcessReceivedMessage_AiCreateEntity, in the same order.
		/// </summary>
		public AiCreateEntityDelegate AiCreateEntity = (HostID remote, RmiContext rmiContext, int int1, int int2, int int3, int int4, float float1, float float2, float float3, float float4, float float5, float float6, float float7, PktEntityCreateData createData )=>{ return false; };
		public delegate bool AiUpdateEntityDelegate(HostID remote, RmiContext rmiContext, int int1, int int2, Nettention.Proud.ByteArray data);
		public AiUpdateEntityDelegate AiUpdateEntity = (HostID remote, RmiContext rmiContext, int int1, int int2, Nettention.Proud.ByteArray data )=>{ return false; };
		public delegate bool AiDestroyEntityDelegate(HostID remote, RmiContext rmiContext, int int1);
		public AiDestroyEntityDelegate AiDestroyEntity = (HostID remote, RmiContext rmiContext, int int1 )=>{ return false; };
		public delegate bool Demo_StartGameDelegate(HostID remote, RmiContext rmiContext, float timeScale, string gameKey, Int64 currentTime);
		public Demo_StartGameDelegate Demo_StartGame = (HostID remote, RmiContext rmiContext, float timeScale, string gameKey, Int64 currentTime )=>{ return false; };
		public delegate bool LoadLevelDelegate(HostID remote, RmiContext rmiContext, int levelId, int stageId);
		public LoadLevelDelegate LoadLevel = (HostID remote, RmiContext rmiContext, int levelId, int stageId )=>{ return false; };
		public delegate bool GameOverDelegate(HostID remote, RmiContext rmiContext, UInt64 playedMilliSeconds, System.Collections.Generic.List<sKDA> kdaList);
		public GameOverDelegate GameOver = (HostID remote, RmiContext rmiContext, UInt64 playedMilliSeconds, System.Collections.Generic.List<sKDA> kdaList )=>{ return false; };
		public delegate bool CanceledMatchingDelegate(HostID remote, RmiContext rmiContext);
		/// <summary>
		/// No-argument RMIs such as this one take only the sender and the context.
		/// </summary>
		public CanceledMatchingDelegate CanceledMatching = (HostID remote, RmiContext rmiContext )=>{ return false; };
		public delegate bool GameOverDetailDelegate(HostID remote, RmiContext rmiContext, string detail, System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord, PktAiLevelInfo aiLevelInfo, int reMatchCnt, string uuid);
		public GameOverDetailDelegate GameOverDetail = (HostID remote, RmiContext rmiContext, string detail, System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord, PktAiLevelInfo aiLevelInfo, int reMatchCnt, string uuid )=>{ return false; };
		public delegate bool GameRoomDestroyedDelegate(HostID remote, RmiContext rmiContext);
		public GameRoomDestroyedDelegate GameRoomDestroyed = (HostID remote, RmiContext rmiContext )=>{ return false; };
		public delegate bool ReconnectDataDelegate(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktReconnectData> reconnectData, System.Collections.Generic.List<PktReconnectDataUpdateEntity> effectData, System.Collections.Generic.List<PktLeaderReconnectInfo> leaderReconnectInfo, Nettention.Proud.ByteArray data);
		/// <summary>
		/// The handler gets the three lists and the trailing payload in read order.
		/// </summary>
		public ReconnectDataDelegate ReconnectData = (HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktReconnectData> reconnectData, System.Collections.Generic.List<PktReconnectDataUpdateEntity> effectData, System.Collections.Generic.List<PktLeaderReconnectInfo> leaderReconnectInfo, Nettention.Proud.ByteArray data )=>{ return false; };
		public delegate bool PingAlarmNotifyDelegate(HostID remote, RmiContext rmiContext, Int64 uid, int entityId, float x, float y, float z);
		public PingAlarmNotifyDelegate PingAlarmNotify = (HostID remote, RmiContext rmiContext, Int64 uid, int entityId, float x, float y, float z )=>{ return false; };
		public delegate bool EmotionAlarmNotifyDelegate(HostID remote, RmiContext rmiContext, Int64 uid, int type);
		public EmotionAlarmNotifyDelegate EmotionAlarmNotify = (HostID remote, RmiContext rmiContext, Int64 uid, int type )=>{ return false; };
		public delegate bool AiUpdateMergePacketDelegate(HostID remote, RmiContext rmiContext, Nettention.Proud.ByteArray data);
		public AiUpdateMergePacketDelegate AiUpdateMergePacket = (HostID remote, RmiContext rmiContext, Nettention.Proud.ByteArray data )=>{ return false; };
		public delegate bool IntroStartDelegate(HostID remote, RmiContext rmiContext);
		public IntroStartDelegate IntroStart = (HostID remote, RmiContext rmiContext )=>{ return false; };
		public delegate bool LevelResourceDataDelegate(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktLevelResourceData> levelResourceData);
		public LevelResourceDataDelegate LevelResourceData = (HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktLevelResourceData> levelResourceData )=>{ return false; };
		public delegate bool PongDelegate(HostID remote, RmiContext rmiContext, double lastPingMs, double recentPingMs, int clientKey);
		/// <summary>
		/// lastPingMs and recentPingMs share a type, so a handler must rely on parameter position
		/// to tell them apart.
		/// </summary>
		public PongDelegate Pong = (HostID remote, RmiContext rmiContext, double lastPingMs, double recentPingMs, int clientKey )=>{ return false; };
		public delegate bool InvalidGameRoomDelegate(HostID remote, RmiContext rmiContext);
		public InvalidGameRoomDelegate InvalidGameRoom = (HostID remote, RmiContext rmiContext )=>{ return false; };
		public delegate bool GameRoomStatusDelegate(HostID remote, RmiContext rmiContext, int status);
		public GameRoomStatusDelegate GameRoomStatus = (HostID remote, RmiContext rmiContext, int status )=>{ return false; };
		public delegate bool CloseReasonDelegate(HostID remote, RmiContext rmiContext, eErrorCode reason);
		public CloseReasonDelegate CloseReason = (HostID remote, RmiContext rmiContext, eErrorCode reason )=>{ return false; };
		public delegate bool ReMatch_RequestDelegate(HostID remote, RmiContext rmiContext, Int64 usn);
		public ReMatch_RequestDelegate ReMatch_Request = (HostID remote, RmiContext rmiContext, Int64 usn )=>{ return false; };
		public delegate bool ReMatch_ResponseDelegate(HostID remote, RmiContext rmiContext, Int64 usn, bool isApply);
		public ReMatch_ResponseDelegate ReMatch_Response = (HostID remote, RmiContext rmiContext, Int64 usn, bool isApply )=>{ return false; };
		public delegate bool ReMatch_MatchingServerInfoDelegate(HostID remote, RmiContext rmiContext, PktReMatchInfo matchInfo);
		public ReMatch_MatchingServerInfoDelegate ReMatch_MatchingServerInfo = (HostID remote, RmiContext rmiContext, PktReMatchInfo matchInfo )=>{ return false; };
		public delegate bool GameOver_WatchUserDelegate(HostID remote, RmiContext rmiContext, int winFaction, System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord, string uuid);
		public GameOver_WatchUserDelegate GameOver_WatchUser = (HostID remote, RmiContext rmiContext, int winFaction, System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord, string uuid )=>{ return false; };

		/// <summary>
		/// Both profiling hooks default to no-ops and are invoked only when enableStubProfiling is
		/// set. Turning profiling on without assigning them costs only the summary allocations and
		/// clock reads.
		/// </summary>
		public BeforeRmiInvocationDelegate BeforeRmiInvocation = (BeforeRmiSummary summary)=>{};
		/// <summary>
		/// Unlike the before summary, the after summary also carries elapsedTime in milliseconds,
		/// measured around the handler call.
		/// </summary>
		public AfterRmiInvocationDelegate AfterRmiInvocation = (AfterRmiSummary summary)=>{};
	}
}
