// 이 소스 코드는 Proud에서 RMI 정의에 기반하여 뽑아낸 클래스입니다. 
// 파라미터들의 순서나 명칭 등은 반드시 이 파일의 C# 코드와 같아야 합니다.
// 이 소스는 grit에서 자동 생성된 것으로서, 직접 수정할 필요가 없습니다.


using Nettention.Proud;

namespace GameRoomServerC2S
{
	/// <summary>
	/// Receives incoming ProudNet RMI messages for the game room and turns each one into a call on
	/// a replaceable handler delegate. ProcessReceivedMessage reads the RMI ID at the front of the
	/// message and switches to one private ProcessReceivedMessage_ method for that ID. That method
	/// copies the packet's sender, relay, encryption and compression details into an RmiContext,
	/// reads the parameters in wire order with Marshaler.Read, and then invokes the matching public
	/// delegate field. Tracing (NotifyCallFromStub) and profiling
	/// (BeforeRmiInvocation/AfterRmiInvocation) wrap the call only when the base class's enable
	/// flags are on. Every handler field starts as a delegate that returns false, so the stub warns
	/// that the RMI is not implemented until the application assigns its own handler.
	/// </summary>
	internal class Stub : RmiStub
	{
		/// RMI 함수 "LoginByHash"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_LoginByHash = "";

		/// RMI 함수 "LoginByWatch"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_LoginByWatch = "";

		/// RMI 함수 "Demo_LoadingComplete"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_Demo_LoadingComplete = "";

		/// RMI 함수 "AiCreateEntity"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiCreateEntity = "";

		/// RMI 함수 "AiUpdateEntity"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiUpdateEntity = "";

		/// RMI 함수 "AiDestroyEntity"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiDestroyEntity = "";

		/// RMI 함수 "AiGoPosition"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiGoPosition = "";

		/// RMI 함수 "AiSetPosition"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiSetPosition = "";

		/// RMI 함수 "AiDeltaMove"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiDeltaMove = "";

		/// RMI 함수 "AiAttackToTarget"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiAttackToTarget = "";

		/// RMI 함수 "AiSquadFormation"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiSquadFormation = "";

		/// RMI 함수 "AiReviveEntity"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiReviveEntity = "";

		/// RMI 함수 "AiWakeupEntity"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiWakeupEntity = "";

		/// RMI 함수 "AiFinishSkillEntity"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiFinishSkillEntity = "";

		/// RMI 함수 "AiPlayerSkillMode"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_AiPlayerSkillMode = "";

		/// RMI 함수 "UseSkill"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_UseSkill = "";

		/// RMI 함수 "UsePositionSkill"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_UsePositionSkill = "";

		/// RMI 함수 "ActivateAiCard"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_ActivateAiCard = "";

		/// RMI 함수 "ActivatePlayerAiCard"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_ActivatePlayerAiCard = "";

		/// RMI 함수 "ActivatePlayerAiControl"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_ActivatePlayerAiControl = "";

		/// RMI 함수 "ResultGood"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_ResultGood = "";

		/// RMI 함수 "PingAlarm"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_PingAlarm = "";

		/// RMI 함수 "EmotionAlarm"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_EmotionAlarm = "";

		/// RMI 함수 "IntroComplete"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_IntroComplete = "";

		/// RMI 함수 "Ping"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_Ping = "";

		/// RMI 함수 "RequestAllEntityList"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_RequestAllEntityList = "";

		/// RMI 함수 "GameRoomStatus"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_GameRoomStatus = "";

		/// RMI 함수 "RequestGameOver"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_RequestGameOver = "";

		/// RMI 함수 "ReMatch_Request"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_ReMatch_Request = "";

		/// RMI 함수 "ReMatch_Response"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_ReMatch_Response = "";

		/// RMI 함수 "First"의 이름입니다. RMI 이름을 문자열 비교를 통해 처리해야 할 경우만 사용합니다.
		public const string RmiName_First = "";

		/// 이 RmiStub에 해당하는 Proxy와 Stub 클래스가 보유한 모든 RMI의 배열입니다.
		public override RmiID[] GetRmiIDList
		{
			// Hands the framework the shared ID table from Common. The constants that label the
			// switch cases in ProcessReceivedMessage come from the same place, so the IDs this
			// stub claims and the IDs it dispatches share one source.
			get { return Common.RmiIDList; }
		}

		/// <summary>
		/// Called once for each received message. It returns true only when the leading RMI ID
		/// matches one of the cases below, and by then that ID and all of its parameters have been
		/// consumed. The return value reports that the ID was recognised, not that a handler
		/// succeeded: a handler that returns false still yields true here.
		/// </summary>
		public override bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag)
		{
			HostID remote = pa.RemoteHostID;
			// A message without a known sender only raises a warning. Dispatch still goes ahead
			// with HostID_None as the remote, so every handler may see that value.
			if (remote == HostID.HostID_None)
				ShowUnknownHostIDWarning(remote);
			Nettention.Proud.Message __msg = pa.ReadOnlyMessage;
			// The offset is saved before the ID is read so that each rejecting path can put it
			// back. Without the restore, a rejected message would come back with its ID already
			// consumed.
			int msgOffset = __msg.ReadOffset;
			RmiID rmiID = RmiID.RmiID_None;
			// Read reports false when no RMI ID can be taken from the message. That path skips the
			// switch and reaches the rewind at the end of the method.
			if (__msg.Read(out rmiID))
			{
				// Each case passes the same message object onward, so the chosen method carries on
				// reading from the byte right after the ID.
				switch(rmiID)
				{
				case Common.LoginByHash:
					ProcessReceivedMessage_LoginByHash(__msg, pa, hostTag, remote);
					break;
				case Common.LoginByWatch:
					ProcessReceivedMessage_LoginByWatch(__msg, pa, hostTag, remote);
					break;
				case Common.Demo_LoadingComplete:
					ProcessReceivedMessage_Demo_LoadingComplete(__msg, pa, hostTag, remote);
					break;
				case Common.AiCreateEntity:
					ProcessReceivedMessage_AiCreateEntity(__msg, pa, hostTag, remote);
					break;
				case Common.AiUpdateEntity:
					ProcessReceivedMessage_AiUpdateEntity(__msg, pa, hostTag, remote);
					break;
				case Common.AiDestroyEntity:
					ProcessReceivedMessage_AiDestroyEntity(__msg, pa, hostTag, remote);
					break;
				case Common.AiGoPosition:
					ProcessReceivedMessage_AiGoPosition(__msg, pa, hostTag, remote);
					break;
				case Common.AiSetPosition:
					ProcessReceivedMessage_AiSetPosition(__msg, pa, hostTag, remote);
					break;
				case Common.AiDeltaMove:
					ProcessReceivedMessage_AiDeltaMove(__msg, pa, hostTag, remote);
					break;
				case Common.AiAttackToTarget:
					ProcessReceivedMessage_AiAttackToTarget(__msg, pa, hostTag, remote);
					break;
				case Common.AiSquadFormation:
					ProcessReceivedMessage_AiSquadFormation(__msg, pa, hostTag, remote);
					break;
				case Common.AiReviveEntity:
					ProcessReceivedMessage_AiReviveEntity(__msg, pa, hostTag, remote);
					break;
				case Common.AiWakeupEntity:
					ProcessReceivedMessage_AiWakeupEntity(__msg, pa, hostTag, remote);
					break;
				case Common.AiFinishSkillEntity:
					ProcessReceivedMessage_AiFinishSkillEntity(__msg, pa, hostTag, remote);
					break;
				case Common.AiPlayerSkillMode:
					ProcessReceivedMessage_AiPlayerSkillMode(__msg, pa, hostTag, remote);
					break;
				case Common.UseSkill:
					ProcessReceivedMessage_UseSkill(__msg, pa, hostTag, remote);
					break;
				case Common.UsePositionSkill:
					ProcessReceivedMessage_UsePositionSkill(__msg, pa, hostTag, remote);
					break;
				case Common.ActivateAiCard:
					ProcessReceivedMessage_ActivateAiCard(__msg, pa, hostTag, remote);
					break;
				case Common.ActivatePlayerAiCard:
					ProcessReceivedMessage_ActivatePlayerAiCard(__msg, pa, hostTag, remote);
					break;
				case Common.ActivatePlayerAiControl:
					ProcessReceivedMessage_ActivatePlayerAiControl(__msg, pa, hostTag, remote);
					break;
				case Common.ResultGood:
					ProcessReceivedMessage_ResultGood(__msg, pa, hostTag, remote);
					break;
				case Common.PingAlarm:
					ProcessReceivedMessage_PingAlarm(__msg, pa, hostTag, remote);
					break;
				case Common.EmotionAlarm:
					ProcessReceivedMessage_EmotionAlarm(__msg, pa, hostTag, remote);
					break;
				case Common.IntroComplete:
					ProcessReceivedMessage_IntroComplete(__msg, pa, hostTag, remote);
					break;
				case Common.Ping:
					ProcessReceivedMessage_Ping(__msg, pa, hostTag, remote);
					break;
				case Common.RequestAllEntityList:
					ProcessReceivedMessage_RequestAllEntityList(__msg, pa, hostTag, remote);
					break;
				case Common.GameRoomStatus:
					ProcessReceivedMessage_GameRoomStatus(__msg, pa, hostTag, remote);
					break;
				case Common.RequestGameOver:
					ProcessReceivedMessage_RequestGameOver(__msg, pa, hostTag, remote);
					break;
				case Common.ReMatch_Request:
					ProcessReceivedMessage_ReMatch_Request(__msg, pa, hostTag, remote);
					break;
				case Common.ReMatch_Response:
					ProcessReceivedMessage_ReMatch_Response(__msg, pa, hostTag, remote);
					break;
				default:
					// An ID outside this stub's list is not treated as an error here: the offset
					// goes back to where it was, and false tells the caller the message was not
					// handled.
					__msg.ReadOffset = msgOffset;
					return false;
				}
				// Reached after any handler method returns, whatever its delegate reported. A
				// handler that is not implemented only causes a warning inside the per-RMI method.
				return true;
			}
			__msg.ReadOffset = msgOffset;
			return false;
		}

		/// <summary>
		/// Decodes a LoginByHash call by reading hash, usn, nick, time_stamp, current_version and
		/// reconnect in exactly that order. The order must match the order the sender wrote them,
		/// because the reads are purely sequential: a swapped pair of same-typed values would be
		/// read without complaint. After the post-read check, optional trace and profiling hooks
		/// run around LoginByHash.Invoke.
		/// </summary>
		private void ProcessReceivedMessage_LoginByHash(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			// The context gives the handler the packet's transport facts (sender, relayed flag,
			// encryption and compression modes) plus the host tag. None of these appear among the
			// decoded parameters.
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			string hash;
			Marshaler.Read(__msg, out hash);
			long usn;
			Marshaler.Read(__msg, out usn);
			string nick;
			Marshaler.Read(__msg, out nick);
			string time_stamp;
			Marshaler.Read(__msg, out time_stamp);
			int current_version;
			Marshaler.Read(__msg, out current_version);
			int reconnect;
			Marshaler.Read(__msg, out reconnect);

			// Called only after every parameter has been read, so any check it makes on the
			// message sees the final read position. A read added below this call would fall
			// outside that check.
			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				// In the trace text the hash is replaced by a fixed three-asterisk placeholder, so
				// the hash value never enters the notification string. For example, usn 42, nick
				// "abc", time_stamp "t", version 3 and reconnect 0 give "***,42,abc,t,3,0,".
				s += "***,";
				s += ((object)usn).ToString() + ",";
				s += ((object)nick).ToString() + ",";
				s += ((object)time_stamp).ToString() + ",";
				s += ((object)current_version).ToString() + ",";
				s += ((object)reconnect).ToString() + ",";
				NotifyCallFromStub(Common.LoginByHash, "LoginByHash", s);
			}

			if (enableStubProfiling)
			{
				// Profiling hooks receive the ID, name, remote and host tag before the handler
				// runs. The default BeforeRmiInvocation field does nothing with them.
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.LoginByHash;
				summary.rmiName = "LoginByHash";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			// The start time is taken whether or not profiling is on, so a disabled profiler still
			// costs one clock read per call.
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			// The delegate's return value means "handled". False, including the default handler's
			// result, only produces a not-implemented warning and does not change what
			// ProcessReceivedMessage returns.
			if(!LoginByHash.Invoke(remote, rmiContext, hash, usn, nick, time_stamp, current_version, reconnect))
			{
				core.ShowNotImplementedRmiWarning("LoginByHash");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.LoginByHash;
				summary.rmiName = "LoginByHash";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				// Elapsed time is the difference of two millisecond clock reads. For example, a
				// start of 1000 and an end of 1003 give 3. It covers only the handler call, not
				// decoding or tracing.
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Follows the same decode, trace, profile and invoke sequence as LoginByHash, but with its
		/// own wire order: hash, time_stamp, current_version, usn, nick, then a uint
		/// target_room_number and a long target_usn. usn is second in LoginByHash but fourth here,
		/// so the two layouts cannot be read with shared code.
		/// </summary>
		private void ProcessReceivedMessage_LoginByWatch(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			string hash;
			Marshaler.Read(__msg, out hash);
			string time_stamp;
			Marshaler.Read(__msg, out time_stamp);
			int current_version;
			Marshaler.Read(__msg, out current_version);
			long usn;
			Marshaler.Read(__msg, out usn);
			string nick;
			Marshaler.Read(__msg, out nick);
			uint target_room_number;
			Marshaler.Read(__msg, out target_room_number);
			long target_usn;
			Marshaler.Read(__msg, out target_usn);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				// As in LoginByHash, the hash is masked in the trace text. The visible fields then
				// follow this RMI's read order, starting with time_stamp rather than usn.
				s += "***,";
				s += ((object)time_stamp).ToString() + ",";
				s += ((object)current_version).ToString() + ",";
				s += ((object)usn).ToString() + ",";
				s += ((object)nick).ToString() + ",";
				s += ((object)target_room_number).ToString() + ",";
				s += ((object)target_usn).ToString() + ",";
				NotifyCallFromStub(Common.LoginByWatch, "LoginByWatch", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.LoginByWatch;
				summary.rmiName = "LoginByWatch";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			// Nine arguments are passed by position. Renaming the delegate's parameters changes
			// nothing on the wire; only the read order above decides which value lands where.
			if(!LoginByWatch.Invoke(remote, rmiContext, hash, time_stamp, current_version, usn, nick, target_room_number, target_usn))
			{
				core.ShowNotImplementedRmiWarning("LoginByWatch");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.LoginByWatch;
				summary.rmiName = "LoginByWatch";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Handles an RMI that carries no parameters. Nothing is read after the ID, the post-read
		/// check still runs, and the trace string stays empty. The handler learns who sent the call
		/// only through remote and rmiContext.
		/// </summary>
		private void ProcessReceivedMessage_Demo_LoadingComplete(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				NotifyCallFromStub(Common.Demo_LoadingComplete, "Demo_LoadingComplete", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.Demo_LoadingComplete;
				summary.rmiName = "Demo_LoadingComplete";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!Demo_LoadingComplete.Invoke(remote, rmiContext))
			{
				core.ShowNotImplementedRmiWarning("Demo_LoadingComplete");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.Demo_LoadingComplete;
				summary.rmiName = "Demo_LoadingComplete";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads the largest layout in this stub: two ints, six floats and a trailing ulong usn,
		/// nine values in all, passed by position to AiCreateEntity. The six floats share one type,
		/// so if either side reordered them only the handler's behaviour would show it, not the
		/// decoder.
		/// </summary>
		private void ProcessReceivedMessage_AiCreateEntity(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int int1;
			Marshaler.Read(__msg, out int1);
			int int2;
			Marshaler.Read(__msg, out int2);
			float float1;
			Marshaler.Read(__msg, out float1);
			float float2;
			Marshaler.Read(__msg, out float2);
			float float3;
			Marshaler.Read(__msg, out float3);
			float float4;
			Marshaler.Read(__msg, out float4);
			float float5;
			Marshaler.Read(__msg, out float5);
			float float6;
			Marshaler.Read(__msg, out float6);
			// usn here is unsigned 64-bit, while the login RMIs use a signed long usn. Sender and
			// stub must agree on width and signedness separately for each RMI.
			ulong usn;
			Marshaler.Read(__msg, out usn);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				// Trace example with invariant-style number formatting: int1 1, int2 2, floats 0.5
				// through 3 in steps of 0.5, and usn 9 give "1,2,0.5,1,1.5,2,2.5,3,9,".
				s += ((object)int1).ToString() + ",";
				s += ((object)int2).ToString() + ",";
				s += ((object)float1).ToString() + ",";
				s += ((object)float2).ToString() + ",";
				s += ((object)float3).ToString() + ",";
				s += ((object)float4).ToString() + ",";
				s += ((object)float5).ToString() + ",";
				s += ((object)float6).ToString() + ",";
				s += ((object)usn).ToString() + ",";
				NotifyCallFromStub(Common.AiCreateEntity, "AiCreateEntity", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiCreateEntity;
				summary.rmiName = "AiCreateEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiCreateEntity.Invoke(remote, rmiContext, int1, int2, float1, float2, float3, float4, float5, float6, usn))
			{
				core.ShowNotImplementedRmiWarning("AiCreateEntity");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiCreateEntity;
				summary.rmiName = "AiCreateEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Decodes two ints followed by a ByteArray payload that this stub does not interpret. The
		/// handler receives the ByteArray as read and must parse its contents itself.
		/// </summary>
		private void ProcessReceivedMessage_AiUpdateEntity(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int int1;
			Marshaler.Read(__msg, out int1);
			int int2;
			Marshaler.Read(__msg, out int2);
			ByteArray data;
			Marshaler.Read(__msg, out data);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)int1).ToString() + ",";
				s += ((object)int2).ToString() + ",";
				s += ((object)data).ToString() + ",";
				NotifyCallFromStub(Common.AiUpdateEntity, "AiUpdateEntity", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiUpdateEntity;
				summary.rmiName = "AiUpdateEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiUpdateEntity.Invoke(remote, rmiContext, int1, int2, data))
			{
				core.ShowNotImplementedRmiWarning("AiUpdateEntity");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiUpdateEntity;
				summary.rmiName = "AiUpdateEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// A single-int RMI: int1 is read, checked and passed through. The trace string is that
		/// value followed by a comma, so int1 7 gives "7,".
		/// </summary>
		private void ProcessReceivedMessage_AiDestroyEntity(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int int1;
			Marshaler.Read(__msg, out int1);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)int1).ToString() + ",";
				NotifyCallFromStub(Common.AiDestroyEntity, "AiDestroyEntity", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiDestroyEntity;
				summary.rmiName = "AiDestroyEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiDestroyEntity.Invoke(remote, rmiContext, int1))
			{
				core.ShowNotImplementedRmiWarning("AiDestroyEntity");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiDestroyEntity;
				summary.rmiName = "AiDestroyEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads entityId and skillId, then three floats, then int3, and invokes AiGoPosition with
		/// them in that order. int3 comes after the floats, so a sender that wrote it before them
		/// would shift every value.
		/// </summary>
		private void ProcessReceivedMessage_AiGoPosition(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int entityId;
			Marshaler.Read(__msg, out entityId);
			int skillId;
			Marshaler.Read(__msg, out skillId);
			float float1;
			Marshaler.Read(__msg, out float1);
			float float2;
			Marshaler.Read(__msg, out float2);
			float float3;
			Marshaler.Read(__msg, out float3);
			int int3;
			Marshaler.Read(__msg, out int3);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)entityId).ToString() + ",";
				s += ((object)skillId).ToString() + ",";
				s += ((object)float1).ToString() + ",";
				s += ((object)float2).ToString() + ",";
				s += ((object)float3).ToString() + ",";
				s += ((object)int3).ToString() + ",";
				NotifyCallFromStub(Common.AiGoPosition, "AiGoPosition", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiGoPosition;
				summary.rmiName = "AiGoPosition";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiGoPosition.Invoke(remote, rmiContext, entityId, skillId, float1, float2, float3, int3))
			{
				core.ShowNotImplementedRmiWarning("AiGoPosition");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiGoPosition;
				summary.rmiName = "AiGoPosition";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// The layout is entityId plus three floats, identical to AiDeltaMove below. Only the RMI
		/// ID in the switch decides which handler gets the values, so a message sent under the
		/// wrong ID decodes cleanly into the other handler.
		/// </summary>
		private void ProcessReceivedMessage_AiSetPosition(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int entityId;
			Marshaler.Read(__msg, out entityId);
			float float1;
			Marshaler.Read(__msg, out float1);
			float float2;
			Marshaler.Read(__msg, out float2);
			float float3;
			Marshaler.Read(__msg, out float3);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)entityId).ToString() + ",";
				s += ((object)float1).ToString() + ",";
				s += ((object)float2).ToString() + ",";
				s += ((object)float3).ToString() + ",";
				NotifyCallFromStub(Common.AiSetPosition, "AiSetPosition", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiSetPosition;
				summary.rmiName = "AiSetPosition";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiSetPosition.Invoke(remote, rmiContext, entityId, float1, float2, float3))
			{
				core.ShowNotImplementedRmiWarning("AiSetPosition");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiSetPosition;
				summary.rmiName = "AiSetPosition";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Decodes the same four-value layout as AiSetPosition and passes it to the AiDeltaMove
		/// handler. No range or sanity check is applied to the floats, so NaN or infinite values
		/// reach the handler exactly as read.
		/// </summary>
		private void ProcessReceivedMessage_AiDeltaMove(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int entityId;
			Marshaler.Read(__msg, out entityId);
			float float1;
			Marshaler.Read(__msg, out float1);
			float float2;
			Marshaler.Read(__msg, out float2);
			float float3;
			Marshaler.Read(__msg, out float3);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)entityId).ToString() + ",";
				s += ((object)float1).ToString() + ",";
				s += ((object)float2).ToString() + ",";
				s += ((object)float3).ToString() + ",";
				NotifyCallFromStub(Common.AiDeltaMove, "AiDeltaMove", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiDeltaMove;
				summary.rmiName = "AiDeltaMove";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiDeltaMove.Invoke(remote, rmiContext, entityId, float1, float2, float3))
			{
				core.ShowNotImplementedRmiWarning("AiDeltaMove");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiDeltaMove;
				summary.rmiName = "AiDeltaMove";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads attackerId, defenderId and skillId. All three are ints, so their wire order is the
		/// only thing that keeps attacker and defender apart. Compare UseSkill, where skillId is
		/// read first instead of last.
		/// </summary>
		private void ProcessReceivedMessage_AiAttackToTarget(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int attackerId;
			Marshaler.Read(__msg, out attackerId);
			int defenderId;
			Marshaler.Read(__msg, out defenderId);
			int skillId;
			Marshaler.Read(__msg, out skillId);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)attackerId).ToString() + ",";
				s += ((object)defenderId).ToString() + ",";
				s += ((object)skillId).ToString() + ",";
				NotifyCallFromStub(Common.AiAttackToTarget, "AiAttackToTarget", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiAttackToTarget;
				summary.rmiName = "AiAttackToTarget";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiAttackToTarget.Invoke(remote, rmiContext, attackerId, defenderId, skillId))
			{
				core.ShowNotImplementedRmiWarning("AiAttackToTarget");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiAttackToTarget;
				summary.rmiName = "AiAttackToTarget";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads leaderId and doFormation. doFormation travels as an int, not a bool, so any int
		/// value, not just 0 or 1, reaches the handler unchanged.
		/// </summary>
		private void ProcessReceivedMessage_AiSquadFormation(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int leaderId;
			Marshaler.Read(__msg, out leaderId);
			int doFormation;
			Marshaler.Read(__msg, out doFormation);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)leaderId).ToString() + ",";
				s += ((object)doFormation).ToString() + ",";
				NotifyCallFromStub(Common.AiSquadFormation, "AiSquadFormation", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiSquadFormation;
				summary.rmiName = "AiSquadFormation";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiSquadFormation.Invoke(remote, rmiContext, leaderId, doFormation))
			{
				core.ShowNotImplementedRmiWarning("AiSquadFormation");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiSquadFormation;
				summary.rmiName = "AiSquadFormation";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// One of the RMIs that carry only an entityId. Its layout matches AiWakeupEntity, so only
		/// the RMI ID in the switch separates a revive from a wakeup.
		/// </summary>
		private void ProcessReceivedMessage_AiReviveEntity(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int entityId;
			Marshaler.Read(__msg, out entityId);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)entityId).ToString() + ",";
				NotifyCallFromStub(Common.AiReviveEntity, "AiReviveEntity", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiReviveEntity;
				summary.rmiName = "AiReviveEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiReviveEntity.Invoke(remote, rmiContext, entityId))
			{
				core.ShowNotImplementedRmiWarning("AiReviveEntity");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiReviveEntity;
				summary.rmiName = "AiReviveEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads a single entityId and passes it to AiWakeupEntity. With entityId 15 the trace
		/// string is "15,".
		/// </summary>
		private void ProcessReceivedMessage_AiWakeupEntity(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int entityId;
			Marshaler.Read(__msg, out entityId);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)entityId).ToString() + ",";
				NotifyCallFromStub(Common.AiWakeupEntity, "AiWakeupEntity", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiWakeupEntity;
				summary.rmiName = "AiWakeupEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiWakeupEntity.Invoke(remote, rmiContext, entityId))
			{
				core.ShowNotImplementedRmiWarning("AiWakeupEntity");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiWakeupEntity;
				summary.rmiName = "AiWakeupEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads entityId and then skillId. AiPlayerSkillMode below has the same two-int shape with
		/// castMode second, so a message carrying the wrong RMI ID would pass a skill ID on as a
		/// cast mode without any error.
		/// </summary>
		private void ProcessReceivedMessage_AiFinishSkillEntity(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int entityId;
			Marshaler.Read(__msg, out entityId);
			int skillId;
			Marshaler.Read(__msg, out skillId);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)entityId).ToString() + ",";
				s += ((object)skillId).ToString() + ",";
				NotifyCallFromStub(Common.AiFinishSkillEntity, "AiFinishSkillEntity", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiFinishSkillEntity;
				summary.rmiName = "AiFinishSkillEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiFinishSkillEntity.Invoke(remote, rmiContext, entityId, skillId))
			{
				core.ShowNotImplementedRmiWarning("AiFinishSkillEntity");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiFinishSkillEntity;
				summary.rmiName = "AiFinishSkillEntity";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Decodes entityId and castMode and calls AiPlayerSkillMode. castMode arrives as a raw int
		/// and is not range-checked here.
		/// </summary>
		private void ProcessReceivedMessage_AiPlayerSkillMode(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int entityId;
			Marshaler.Read(__msg, out entityId);
			int castMode;
			Marshaler.Read(__msg, out castMode);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)entityId).ToString() + ",";
				s += ((object)castMode).ToString() + ",";
				NotifyCallFromStub(Common.AiPlayerSkillMode, "AiPlayerSkillMode", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.AiPlayerSkillMode;
				summary.rmiName = "AiPlayerSkillMode";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!AiPlayerSkillMode.Invoke(remote, rmiContext, entityId, castMode))
			{
				core.ShowNotImplementedRmiWarning("AiPlayerSkillMode");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.AiPlayerSkillMode;
				summary.rmiName = "AiPlayerSkillMode";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads skillId, usedEntityId and targetId in that order and forwards them. A trace for
		/// skillId 3, usedEntityId 10 and targetId 20 reads "3,10,20,".
		/// </summary>
		private void ProcessReceivedMessage_UseSkill(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int skillId;
			Marshaler.Read(__msg, out skillId);
			int usedEntityId;
			Marshaler.Read(__msg, out usedEntityId);
			int targetId;
			Marshaler.Read(__msg, out targetId);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)skillId).ToString() + ",";
				s += ((object)usedEntityId).ToString() + ",";
				s += ((object)targetId).ToString() + ",";
				NotifyCallFromStub(Common.UseSkill, "UseSkill", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.UseSkill;
				summary.rmiName = "UseSkill";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!UseSkill.Invoke(remote, rmiContext, skillId, usedEntityId, targetId))
			{
				core.ShowNotImplementedRmiWarning("UseSkill");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.UseSkill;
				summary.rmiName = "UseSkill";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Like UseSkill but with a position instead of a target: skillId and usedEntityId, then x,
		/// y and z as floats, then isAutoPosition as an int. isAutoPosition is not a bool on the
		/// wire, so the handler decides which int values count as set.
		/// </summary>
		private void ProcessReceivedMessage_UsePositionSkill(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int skillId;
			Marshaler.Read(__msg, out skillId);
			int usedEntityId;
			Marshaler.Read(__msg, out usedEntityId);
			float x;
			Marshaler.Read(__msg, out x);
			float y;
			Marshaler.Read(__msg, out y);
			float z;
			Marshaler.Read(__msg, out z);
			int isAutoPosition;
			Marshaler.Read(__msg, out isAutoPosition);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)skillId).ToString() + ",";
				s += ((object)usedEntityId).ToString() + ",";
				s += ((object)x).ToString() + ",";
				s += ((object)y).ToString() + ",";
				s += ((object)z).ToString() + ",";
				s += ((object)isAutoPosition).ToString() + ",";
				NotifyCallFromStub(Common.UsePositionSkill, "UsePositionSkill", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.UsePositionSkill;
				summary.rmiName = "UsePositionSkill";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!UsePositionSkill.Invoke(remote, rmiContext, skillId, usedEntityId, x, y, z, isAutoPosition))
			{
				core.ShowNotImplementedRmiWarning("UsePositionSkill");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.UsePositionSkill;
				summary.rmiName = "UsePositionSkill";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads an unsigned 64-bit usn and a bool onoff. ActivatePlayerAiCard and
		/// ActivatePlayerAiControl use the same two-field layout, and each message reaches its own
		/// delegate only because of its RMI ID.
		/// </summary>
		private void ProcessReceivedMessage_ActivateAiCard(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			ulong usn;
			Marshaler.Read(__msg, out usn);
			bool onoff;
			Marshaler.Read(__msg, out onoff);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				// The bool is traced with .NET's standard bool text, so usn 5 with onoff true
				// gives "5,True,".
				s += ((object)usn).ToString() + ",";
				s += ((object)onoff).ToString() + ",";
				NotifyCallFromStub(Common.ActivateAiCard, "ActivateAiCard", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.ActivateAiCard;
				summary.rmiName = "ActivateAiCard";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!ActivateAiCard.Invoke(remote, rmiContext, usn, onoff))
			{
				core.ShowNotImplementedRmiWarning("ActivateAiCard");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.ActivateAiCard;
				summary.rmiName = "ActivateAiCard";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Decodes usn and then onoff into the ActivatePlayerAiCard handler. The field order is
		/// fixed, so a sender that wrote the bool first would misalign both values.
		/// </summary>
		private void ProcessReceivedMessage_ActivatePlayerAiCard(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			ulong usn;
			Marshaler.Read(__msg, out usn);
			bool onoff;
			Marshaler.Read(__msg, out onoff);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)usn).ToString() + ",";
				s += ((object)onoff).ToString() + ",";
				NotifyCallFromStub(Common.ActivatePlayerAiCard, "ActivatePlayerAiCard", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.ActivatePlayerAiCard;
				summary.rmiName = "ActivatePlayerAiCard";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!ActivatePlayerAiCard.Invoke(remote, rmiContext, usn, onoff))
			{
				core.ShowNotImplementedRmiWarning("ActivatePlayerAiCard");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.ActivatePlayerAiCard;
				summary.rmiName = "ActivatePlayerAiCard";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// The third RMI with the usn-plus-onoff layout. The ActivatePlayerAiControl handler gets
		/// the values exactly as read, and nothing here checks that the usn relates to the sending
		/// host.
		/// </summary>
		private void ProcessReceivedMessage_ActivatePlayerAiControl(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			ulong usn;
			Marshaler.Read(__msg, out usn);
			bool onoff;
			Marshaler.Read(__msg, out onoff);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)usn).ToString() + ",";
				s += ((object)onoff).ToString() + ",";
				NotifyCallFromStub(Common.ActivatePlayerAiControl, "ActivatePlayerAiControl", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.ActivatePlayerAiControl;
				summary.rmiName = "ActivatePlayerAiControl";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!ActivatePlayerAiControl.Invoke(remote, rmiContext, usn, onoff))
			{
				core.ShowNotImplementedRmiWarning("ActivatePlayerAiControl");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.ActivatePlayerAiControl;
				summary.rmiName = "ActivatePlayerAiControl";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads one signed 64-bit uid and hands it to ResultGood. A negative uid passes through
		/// unchanged, because no range is enforced here.
		/// </summary>
		private void ProcessReceivedMessage_ResultGood(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			long uid;
			Marshaler.Read(__msg, out uid);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)uid).ToString() + ",";
				NotifyCallFromStub(Common.ResultGood, "ResultGood", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.ResultGood;
				summary.rmiName = "ResultGood";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!ResultGood.Invoke(remote, rmiContext, uid))
			{
				core.ShowNotImplementedRmiWarning("ResultGood");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.ResultGood;
				summary.rmiName = "ResultGood";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads faction and entityId as ints, followed by x, y and z as floats, five values in
		/// all. Its layout has nothing in common with the Ping RMI below, which carries only
		/// clientKey.
		/// </summary>
		private void ProcessReceivedMessage_PingAlarm(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int faction;
			Marshaler.Read(__msg, out faction);
			int entityId;
			Marshaler.Read(__msg, out entityId);
			float x;
			Marshaler.Read(__msg, out x);
			float y;
			Marshaler.Read(__msg, out y);
			float z;
			Marshaler.Read(__msg, out z);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)faction).ToString() + ",";
				s += ((object)entityId).ToString() + ",";
				s += ((object)x).ToString() + ",";
				s += ((object)y).ToString() + ",";
				s += ((object)z).ToString() + ",";
				NotifyCallFromStub(Common.PingAlarm, "PingAlarm", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.PingAlarm;
				summary.rmiName = "PingAlarm";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!PingAlarm.Invoke(remote, rmiContext, faction, entityId, x, y, z))
			{
				core.ShowNotImplementedRmiWarning("PingAlarm");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.PingAlarm;
				summary.rmiName = "PingAlarm";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads a single int named type and passes it straight to EmotionAlarm. Any int value is
		/// accepted.
		/// </summary>
		private void ProcessReceivedMessage_EmotionAlarm(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int type;
			Marshaler.Read(__msg, out type);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)type).ToString() + ",";
				NotifyCallFromStub(Common.EmotionAlarm, "EmotionAlarm", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.EmotionAlarm;
				summary.rmiName = "EmotionAlarm";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!EmotionAlarm.Invoke(remote, rmiContext, type))
			{
				core.ShowNotImplementedRmiWarning("EmotionAlarm");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.EmotionAlarm;
				summary.rmiName = "EmotionAlarm";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Takes no parameters, like Demo_LoadingComplete. The handler gets only the remote host
		/// and the context, and the trace string is empty.
		/// </summary>
		private void ProcessReceivedMessage_IntroComplete(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				NotifyCallFromStub(Common.IntroComplete, "IntroComplete", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.IntroComplete;
				summary.rmiName = "IntroComplete";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!IntroComplete.Invoke(remote, rmiContext))
			{
				core.ShowNotImplementedRmiWarning("IntroComplete");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.IntroComplete;
				summary.rmiName = "IntroComplete";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads clientKey and forwards it. Ping's profiled elapsed time covers only the handler
		/// call on this host, not any network delay.
		/// </summary>
		private void ProcessReceivedMessage_Ping(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			int clientKey;
			Marshaler.Read(__msg, out clientKey);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)clientKey).ToString() + ",";
				NotifyCallFromStub(Common.Ping, "Ping", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.Ping;
				summary.rmiName = "Ping";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!Ping.Invoke(remote, rmiContext, clientKey))
			{
				core.ShowNotImplementedRmiWarning("Ping");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.Ping;
				summary.rmiName = "Ping";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// A request with no parameters. Nothing beyond the ID is decoded, so the handler must
		/// build its answer from remote, the context or state it already holds.
		/// </summary>
		private void ProcessReceivedMessage_RequestAllEntityList(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				NotifyCallFromStub(Common.RequestAllEntityList, "RequestAllEntityList", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.RequestAllEntityList;
				summary.rmiName = "RequestAllEntityList";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!RequestAllEntityList.Invoke(remote, rmiContext))
			{
				core.ShowNotImplementedRmiWarning("RequestAllEntityList");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.RequestAllEntityList;
				summary.rmiName = "RequestAllEntityList";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Another RMI with no parameters. A message with this ID is fully decoded once the ID has
		/// been read.
		/// </summary>
		private void ProcessReceivedMessage_GameRoomStatus(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				NotifyCallFromStub(Common.GameRoomStatus, "GameRoomStatus", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.GameRoomStatus;
				summary.rmiName = "GameRoomStatus";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!GameRoomStatus.Invoke(remote, rmiContext))
			{
				core.ShowNotImplementedRmiWarning("GameRoomStatus");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.GameRoomStatus;
				summary.rmiName = "GameRoomStatus";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Decodes nothing after the ID and calls RequestGameOver with only the remote and the
		/// context. Nothing in this method checks which host is allowed to send it.
		/// </summary>
		private void ProcessReceivedMessage_RequestGameOver(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				NotifyCallFromStub(Common.RequestGameOver, "RequestGameOver", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.RequestGameOver;
				summary.rmiName = "RequestGameOver";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!RequestGameOver.Invoke(remote, rmiContext))
			{
				core.ShowNotImplementedRmiWarning("RequestGameOver");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.RequestGameOver;
				summary.rmiName = "RequestGameOver";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Takes no parameters and is paired by name with ReMatch_Response below, which carries the
		/// answer as a bool. This stub keeps no state linking the two calls.
		/// </summary>
		private void ProcessReceivedMessage_ReMatch_Request(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				NotifyCallFromStub(Common.ReMatch_Request, "ReMatch_Request", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.ReMatch_Request;
				summary.rmiName = "ReMatch_Request";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!ReMatch_Request.Invoke(remote, rmiContext))
			{
				core.ShowNotImplementedRmiWarning("ReMatch_Request");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.ReMatch_Request;
				summary.rmiName = "ReMatch_Request";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// Reads one bool isApply and passes it on. With isApply false the trace string is
		/// "False,". This is the last case handled by the switch.
		/// </summary>
		private void ProcessReceivedMessage_ReMatch_Response(Nettention.Proud.Message __msg, ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote)
		{
			RmiContext rmiContext = new RmiContext();
			rmiContext.sentFrom = pa.RemoteHostID;
			rmiContext.relayed = pa.IsRelayed;
			rmiContext.hostTag = hostTag;
			rmiContext.encryptMode = pa.EncryptMode;
			rmiContext.compressMode = pa.CompressMode;
			bool isApply;
			Marshaler.Read(__msg, out isApply);

			core.PostCheckReadMessage(__msg, "");

			if (enableNotifyCallFromStub)
			{
				string s = string.Empty;
				s += ((object)isApply).ToString() + ",";
				NotifyCallFromStub(Common.ReMatch_Response, "ReMatch_Response", s);
			}

			if (enableStubProfiling)
			{
				var summary = new BeforeRmiSummary();
				summary.rmiID = Common.ReMatch_Response;
				summary.rmiName = "ReMatch_Response";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				this.BeforeRmiInvocation( summary );
			}
		
			long __stubProfilingStartTime = PreciseCurrentTime.GetTimeMs();
			if(!ReMatch_Response.Invoke(remote, rmiContext, isApply))
			{
				core.ShowNotImplementedRmiWarning("ReMatch_Response");
			}
			if(enableStubProfiling)
			{
				var summary = new AfterRmiSummary();
				summary.rmiID = Common.ReMatch_Response;
				summary.rmiName = "ReMatch_Response";
				summary.hostID = remote;
				summary.hostTag = hostTag;
				summary.elapsedTime = PreciseCurrentTime.GetTimeMs() - __stubProfilingStartTime;
				this.AfterRmiInvocation(summary);
			}
		
		}

		/// <summary>
		/// This is the summary of every RMI calls. You can assign a function that will be called
		/// once when any RMI calls was done. For example,
		/// you can establish a debugging code like this:
		/// 
		/// stub.AfterRmiInvocation = delegate(AfterRmiSummary summary)
		/// {
		///   System.Diagnostics.Trace.WriteLine(summary.rmiName + " time: " + summary.elapsedTime);
		/// };
		/// 
		/// </summary>
		/// <seealso cref="Stub" />
		public RmiStub.AfterRmiInvocationDelegate AfterRmiInvocation = delegate(AfterRmiSummary summary) { };

		/// <summary>
		/// This is the summary of every RMI calls. You can assign a function that will be called
		/// once when any RMI calls was begun. For example,
		/// you can establish a debugging code like this:
		/// 
		/// stub.BeforeRmiInvocation = delegate(BeforeRmiSummary summary)
		/// {
		///   System.Diagnostics.Trace.WriteLine(summary.rmiName + " is called ");
		/// };
		/// 
		/// </summary>
		/// <seealso cref="Stub" />
		public RmiStub.BeforeRmiInvocationDelegate BeforeRmiInvocation = delegate(BeforeRmiSummary summary) { };



		///<summary>
		///서버가 OpCode가 "LoginByHash"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public LoginByHashDelegate LoginByHash =
			delegate(HostID remote, RmiContext rmiContext, string hash, long usn, string nick, string time_stamp, int current_version, int reconnect)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "LoginByWatch"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public LoginByWatchDelegate LoginByWatch =
			delegate(HostID remote, RmiContext rmiContext, string hash, string time_stamp, int current_version, long usn, string nick, uint target_room_number, long target_usn)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "Demo_LoadingComplete"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public Demo_LoadingCompleteDelegate Demo_LoadingComplete =
			delegate(HostID remote, RmiContext rmiContext)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiCreateEntity"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiCreateEntityDelegate AiCreateEntity =
			delegate(HostID remote, RmiContext rmiContext, int int1, int int2, float float1, float float2, float float3, float float4, float float5, float float6, ulong usn)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiUpdateEntity"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiUpdateEntityDelegate AiUpdateEntity =
			delegate(HostID remote, RmiContext rmiContext, int int1, int int2, ByteArray data)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiDestroyEntity"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiDestroyEntityDelegate AiDestroyEntity =
			delegate(HostID remote, RmiContext rmiContext, int int1)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiGoPosition"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiGoPositionDelegate AiGoPosition =
			delegate(HostID remote, RmiContext rmiContext, int entityId, int skillId, float float1, float float2, float float3, int int3)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiSetPosition"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiSetPositionDelegate AiSetPosition =
			delegate(HostID remote, RmiContext rmiContext, int entityId, float float1, float float2, float float3)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiDeltaMove"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiDeltaMoveDelegate AiDeltaMove =
			delegate(HostID remote, RmiContext rmiContext, int entityId, float float1, float float2, float float3)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiAttackToTarget"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiAttackToTargetDelegate AiAttackToTarget =
			delegate(HostID remote, RmiContext rmiContext, int attackerId, int defenderId, int skillId)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiSquadFormation"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiSquadFormationDelegate AiSquadFormation =
			delegate(HostID remote, RmiContext rmiContext, int leaderId, int doFormation)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiReviveEntity"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiReviveEntityDelegate AiReviveEntity =
			delegate(HostID remote, RmiContext rmiContext, int entityId)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiWakeupEntity"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiWakeupEntityDelegate AiWakeupEntity =
			delegate(HostID remote, RmiContext rmiContext, int entityId)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiFinishSkillEntity"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiFinishSkillEntityDelegate AiFinishSkillEntity =
			delegate(HostID remote, RmiContext rmiContext, int entityId, int skillId)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "AiPlayerSkillMode"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public AiPlayerSkillModeDelegate AiPlayerSkillMode =
			delegate(HostID remote, RmiContext rmiContext, int entityId, int castMode)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "UseSkill"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public UseSkillDelegate UseSkill =
			delegate(HostID remote, RmiContext rmiContext, int skillId, int usedEntityId, int targetId)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "UsePositionSkill"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public UsePositionSkillDelegate UsePositionSkill =
			delegate(HostID remote, RmiContext rmiContext, int skillId, int usedEntityId, float x, float y, float z, int isAutoPosition)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "ActivateAiCard"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public ActivateAiCardDelegate ActivateAiCard =
			delegate(HostID remote, RmiContext rmiContext, ulong usn, bool onoff)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "ActivatePlayerAiCard"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public ActivatePlayerAiCardDelegate ActivatePlayerAiCard =
			delegate(HostID remote, RmiContext rmiContext, ulong usn, bool onoff)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "ActivatePlayerAiControl"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public ActivatePlayerAiControlDelegate ActivatePlayerAiControl =
			delegate(HostID remote, RmiContext rmiContext, ulong usn, bool onoff)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "ResultGood"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public ResultGoodDelegate ResultGood =
			delegate(HostID remote, RmiContext rmiContext, long uid)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "PingAlarm"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public PingAlarmDelegate PingAlarm =
			delegate(HostID remote, RmiContext rmiContext, int faction, int entityId, float x, float y, float z)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "EmotionAlarm"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public EmotionAlarmDelegate EmotionAlarm =
			delegate(HostID remote, RmiContext rmiContext, int type)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "IntroComplete"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public IntroCompleteDelegate IntroComplete =
			delegate(HostID remote, RmiContext rmiContext)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "Ping"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public PingDelegate Ping =
			delegate(HostID remote, RmiContext rmiContext, int clientKey)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "RequestAllEntityList"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public RequestAllEntityListDelegate RequestAllEntityList =
			delegate(HostID remote, RmiContext rmiContext)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "GameRoomStatus"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public GameRoomStatusDelegate GameRoomStatus =
			delegate(HostID remote, RmiContext rmiContext)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "RequestGameOver"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public RequestGameOverDelegate RequestGameOver =
			delegate(HostID remote, RmiContext rmiContext)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "ReMatch_Request"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public ReMatch_RequestDelegate ReMatch_Request =
			delegate(HostID remote, RmiContext rmiContext)
			{ return false; };

		///<summary>
		///서버가 OpCode가 "ReMatch_Response"인 RMI를 수신 했을 시 호출될 delegate를지정
		///</summary>
		public ReMatch_ResponseDelegate ReMatch_Response =
			delegate(HostID remote, RmiContext rmiContext, bool isApply)
			{ return false; };

		/// <summary>
		/// Every handler signature starts with the sending HostID and the RmiContext, then lists
		/// the decoded values in the exact order its ProcessReceivedMessage_ method reads them. The
		/// bool result decides whether the stub prints a not-implemented warning.
		/// </summary>
		public delegate bool LoginByHashDelegate(HostID remote, RmiContext rmiContext, string hash, long usn, string nick, string time_stamp, int current_version, int reconnect);
		/// <summary>
		/// Parameters follow LoginByWatch's wire order, which differs from LoginByHash: here usn
		/// comes after current_version.
		/// </summary>
		public delegate bool LoginByWatchDelegate(HostID remote, RmiContext rmiContext, string hash, string time_stamp, int current_version, long usn, string nick, uint target_room_number, long target_usn);
		/// <summary>
		/// A context-only signature: Demo_LoadingComplete carries no decoded values.
		/// </summary>
		public delegate bool Demo_LoadingCompleteDelegate(HostID remote, RmiContext rmiContext);
		/// <summary>
		/// Nine values by position after the context: int1 and int2 come before the six floats, and
		/// usn comes last and is unsigned.
		/// </summary>
		public delegate bool AiCreateEntityDelegate(HostID remote, RmiContext rmiContext, int int1, int int2, float float1, float float2, float float3, float float4, float float5, float float6, ulong usn);
		/// <summary>
		/// The ByteArray is passed on as the object Marshaler.Read produced. The stub keeps no
		/// other reference to it after the call.
		/// </summary>
		public delegate bool AiUpdateEntityDelegate(HostID remote, RmiContext rmiContext, int int1, int int2, ByteArray data);
		/// <summary>
		/// A single int after the context, the same shape as the entity-only handlers but named
		/// int1.
		/// </summary>
		public delegate bool AiDestroyEntityDelegate(HostID remote, RmiContext rmiContext, int int1);
		/// <summary>
		/// entityId, skillId, three floats and then int3, mirroring the read order in
		/// ProcessReceivedMessage_AiGoPosition.
		/// </summary>
		public delegate bool AiGoPositionDelegate(HostID remote, RmiContext rmiContext, int entityId, int skillId, float float1, float float2, float float3, int int3);
		/// <summary>
		/// Has the same parameter list as AiDeltaMoveDelegate, but the two are distinct types. One
		/// method can back both fields, yet an instance of one type cannot be stored in the other's
		/// field without wrapping it.
		/// </summary>
		public delegate bool AiSetPositionDelegate(HostID remote, RmiContext rmiContext, int entityId, float float1, float float2, float float3);
		/// <summary>
		/// Mirrors AiSetPositionDelegate's parameters. Keep each signature in step with its own
		/// read method rather than with the other delegate.
		/// </summary>
		public delegate bool AiDeltaMoveDelegate(HostID remote, RmiContext rmiContext, int entityId, float float1, float float2, float float3);
		/// <summary>
		/// attackerId comes before defenderId. Both are plain ints, so type checking cannot catch a
		/// handler that swaps them.
		/// </summary>
		public delegate bool AiAttackToTargetDelegate(HostID remote, RmiContext rmiContext, int attackerId, int defenderId, int skillId);
		/// <summary>
		/// doFormation is typed int, matching how it is read.
		/// </summary>
		public delegate bool AiSquadFormationDelegate(HostID remote, RmiContext rmiContext, int leaderId, int doFormation);
		/// <summary>
		/// An entity-only signature, the same shape as AiWakeupEntityDelegate.
		/// </summary>
		public delegate bool AiReviveEntityDelegate(HostID remote, RmiContext rmiContext, int entityId);
		/// <summary>
		/// Receives the single entityId read by ProcessReceivedMessage_AiWakeupEntity.
		/// </summary>
		public delegate bool AiWakeupEntityDelegate(HostID remote, RmiContext rmiContext, int entityId);
		/// <summary>
		/// entityId comes first and skillId second, as read.
		/// </summary>
		public delegate bool AiFinishSkillEntityDelegate(HostID remote, RmiContext rmiContext, int entityId, int skillId);
		/// <summary>
		/// castMode stays a raw int; no conversion happens between the wire and this handler.
		/// </summary>
		public delegate bool AiPlayerSkillModeDelegate(HostID remote, RmiContext rmiContext, int entityId, int castMode);
		/// <summary>
		/// skillId comes first here, unlike AiAttackToTargetDelegate, where it is last.
		/// </summary>
		public delegate bool UseSkillDelegate(HostID remote, RmiContext rmiContext, int skillId, int usedEntityId, int targetId);
		/// <summary>
		/// The position comes as three separate floats x, y and z, followed by the int flag
		/// isAutoPosition.
		/// </summary>
		public delegate bool UsePositionSkillDelegate(HostID remote, RmiContext rmiContext, int skillId, int usedEntityId, float x, float y, float z, int isAutoPosition);
		/// <summary>
		/// usn is a ulong in all three card and control signatures.
		/// </summary>
		public delegate bool ActivateAiCardDelegate(HostID remote, RmiContext rmiContext, ulong usn, bool onoff);
		/// <summary>
		/// Same parameters as ActivateAiCardDelegate, kept as a separate type for its own RMI.
		/// </summary>
		public delegate bool ActivatePlayerAiCardDelegate(HostID remote, RmiContext rmiContext, ulong usn, bool onoff);
		/// <summary>
		/// The third usn-plus-onoff signature. onoff and isApply are the only bool parameters among
		/// these handlers.
		/// </summary>
		public delegate bool ActivatePlayerAiControlDelegate(HostID remote, RmiContext rmiContext, ulong usn, bool onoff);
		/// <summary>
		/// uid is a signed long, as read by ProcessReceivedMessage_ResultGood.
		/// </summary>
		public delegate bool ResultGoodDelegate(HostID remote, RmiContext rmiContext, long uid);
		/// <summary>
		/// faction and entityId come before the x, y and z floats.
		/// </summary>
		public delegate bool PingAlarmDelegate(HostID remote, RmiContext rmiContext, int faction, int entityId, float x, float y, float z);
		/// <summary>
		/// Takes a single int named type.
		/// </summary>
		public delegate bool EmotionAlarmDelegate(HostID remote, RmiContext rmiContext, int type);
		/// <summary>
		/// A context-only signature, like Demo_LoadingCompleteDelegate.
		/// </summary>
		public delegate bool IntroCompleteDelegate(HostID remote, RmiContext rmiContext);
		/// <summary>
		/// clientKey is the only value; any use or comparison of it is left to the handler.
		/// </summary>
		public delegate bool PingDelegate(HostID remote, RmiContext rmiContext, int clientKey);
		/// <summary>
		/// Carries no decoded values; the remote HostID identifies the host that sent the request.
		/// </summary>
		public delegate bool RequestAllEntityListDelegate(HostID remote, RmiContext rmiContext);
		/// <summary>
		/// A context-only signature with no decoded values.
		/// </summary>
		public delegate bool GameRoomStatusDelegate(HostID remote, RmiContext rmiContext);
		/// <summary>
		/// A context-only signature; any rule about who may end the game must live in the assigned
		/// handler.
		/// </summary>
		public delegate bool RequestGameOverDelegate(HostID remote, RmiContext rmiContext);
		/// <summary>
		/// A context-only signature, the request half of the rematch pair.
		/// </summary>
		public delegate bool ReMatch_RequestDelegate(HostID remote, RmiContext rmiContext);
		/// <summary>
		/// isApply is the only value carried by the rematch response.
		/// </summary>
		public delegate bool ReMatch_ResponseDelegate(HostID remote, RmiContext rmiContext, bool isApply);
	}
}
