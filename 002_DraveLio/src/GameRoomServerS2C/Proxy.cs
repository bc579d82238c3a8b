/*
 * Turns method calls into outgoing Nettention.Proud RMI messages. Every send method builds a new
 * Message, copies the core's simple-packet setting onto it, writes a numeric RmiID (4001 through
 * 4029, one per method pair), then writes the arguments in parameter order, and hands the message
 * to the inherited RmiSend. Primitives, strings and ByteArray go through
 * Nettention.Proud.Marshaler. eErrorCode, the Pkt types, sKDA and lists of them go through
 * grmar.Write. Each method has two overloads: one wraps a single HostID in a one-element array,
 * the other takes a caller-built array of recipients.
 */
using System.Collections.Generic;
using Nettention.Proud;

namespace GameRoomServerS2C
{
	/// <summary>
	/// Derives from RmiProxy, so core and RmiSend come from the base class. The class declares no
	/// fields other than constants, so one call leaves nothing behind for the next. Every send
	/// method returns whatever RmiSend returns for its message.
	/// </summary>
	internal class Proxy : Nettention.Proud.RmiProxy
	{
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
		public const string RmiName_First = "";

		/// <summary>
		/// Sends ID 4001 followed by one eErrorCode written by grmar. The ID appears twice: it is
		/// written into the message and passed again as RmiSend's last argument. The two literals
		/// must be changed together, or the body and the declared ID will name different methods.
		/// </summary>
		public bool LoginResult(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eErrorCode result)
		{
			// Each call starts from a new Message, so no bytes from an earlier send are carried
			// into this one.
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			// The core's mode flag is set before any field is written, so it is already in place
			// for every Write that follows.
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4001);
			// The ID is the first value in the message and the arguments follow it. The sequence
			// of Write calls below is therefore the wire layout.
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			
			// Wrapping the single recipient in a one-element array lets this overload use the same
			// array-based RmiSend as the overload that takes remotes.
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4001);
		}
		/// <summary>
		/// Array form of 4001. The bytes are the same as the single-host version, and the caller's
		/// remotes array goes to RmiSend as given instead of a new array being built.
		/// </summary>
		public bool LoginResult(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, eErrorCode result)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4001);
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4001);
		}
		/// <summary>
		/// ID 4002 carries three values, all through grmar: eErrorCode result, PktRoomInfo
		/// room_info, then the List&lt;PktRoomUserInfo&gt;. The layout is
		/// [4002][result][room_info][room_user_list]. Reading them in any other order would
		/// misplace every field after the first mismatch.
		/// </summary>
		public bool JoinRoomResult(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eErrorCode result, PktRoomInfo room_info, System.Collections.Generic.List<PktRoomUserInfo> room_user_list)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4002);
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			grmar.Write(__msg, room_info);
			grmar.Write(__msg, room_user_list);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4002);
		}
		/// <summary>
		/// Same 4002 layout as the single-host overload; only the recipient argument differs.
		/// </summary>
		public bool JoinRoomResult(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, eErrorCode result, PktRoomInfo room_info, System.Collections.Generic.List<PktRoomUserInfo> room_user_list)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4002);
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			grmar.Write(__msg, room_info);
			grmar.Write(__msg, room_user_list);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4002);
		}
		/// <summary>
		/// ID 4003 with one PktRoomUserInfo, written by grmar like the other project-defined types
		/// in this class.
		/// </summary>
		public bool JoinNewPlayerNotify(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktRoomUserInfo new_player_info)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4003);
			__msg.Write(__rmiID);
			grmar.Write(__msg, new_player_info);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4003);
		}
		/// <summary>
		/// Array form of 4003; the message body is identical to the single-host version.
		/// </summary>
		public bool JoinNewPlayerNotify(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, PktRoomUserInfo new_player_info)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4003);
			__msg.Write(__rmiID);
			grmar.Write(__msg, new_player_info);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4003);
		}
		/// <summary>
		/// ID 4004 with one long, exi_uid. It goes through the library Marshaler rather than grmar
		/// because it is a primitive. The layout is [4004][exi_uid].
		/// </summary>
		public bool ExitRoomNotify(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long exi_uid)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4004);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, exi_uid);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4004);
		}
		/// <summary>
		/// Array form of 4004; it writes the same single long after the ID.
		/// </summary>
		public bool ExitRoomNotify(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long exi_uid)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4004);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, exi_uid);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4004);
		}
		/// <summary>
		/// ID 4005 uses both writers: eErrorCode result through grmar, then long uidTo through
		/// Marshaler. Only the order of these two calls fixes result ahead of uidTo in the message.
		/// </summary>
		public bool ResultGoodResult(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eErrorCode result, long uidTo)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4005);
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			Nettention.Proud.Marshaler.Write(__msg, uidTo);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4005);
		}
		/// <summary>
		/// Array form of 4005, same result-then-uidTo order.
		/// </summary>
		public bool ResultGoodResult(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, eErrorCode result, long uidTo)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4005);
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			Nettention.Proud.Marshaler.Write(__msg, uidTo);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4005);
		}
		/// <summary>
		/// ID 4006 with two longs, uidFrom then uidTo. Both have the same type, so swapping the two
		/// Write calls would still compile and send without error. Each id would then arrive in the
		/// other's slot.
		/// </summary>
		public bool ResultGoodNotify(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uidFrom, long uidTo)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4006);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, uidFrom);
			Nettention.Proud.Marshaler.Write(__msg, uidTo);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4006);
		}
		/// <summary>
		/// Array form of 4006; uidFrom is still written before uidTo.
		/// </summary>
		public bool ResultGoodNotify(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long uidFrom, long uidTo)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4006);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, uidFrom);
			Nettention.Proud.Marshaler.Write(__msg, uidTo);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4006);
		}
		/// <summary>
		/// ID 4007 has the longest fixed payload in the class: four ints, seven floats and a
		/// PktEntityCreateData, twelve values after the ID. The layout is
		/// [4007][int1..int4][float1..float7][createData]. The ints and floats are positional only,
		/// so reordering arguments at a call site changes their meaning with no compile error.
		/// </summary>
		public bool AiCreateEntity(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int int1, int int2, int int3, int int4, float float1, float float2, float float3, float float4, float float5, float float6, float float7, PktEntityCreateData createData)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4007);
			__msg.Write(__rmiID);
			// The four ints come first, strictly in parameter order int1 to int4.
			Nettention.Proud.Marshaler.Write(__msg, int1);
			Nettention.Proud.Marshaler.Write(__msg, int2);
			Nettention.Proud.Marshaler.Write(__msg, int3);
			Nettention.Proud.Marshaler.Write(__msg, int4);
			// The seven floats follow the ints, again in parameter order float1 to float7.
			Nettention.Proud.Marshaler.Write(__msg, float1);
			Nettention.Proud.Marshaler.Write(__msg, float2);
			Nettention.Proud.Marshaler.Write(__msg, float3);
			Nettention.Proud.Marshaler.Write(__msg, float4);
			Nettention.Proud.Marshaler.Write(__msg, float5);
			Nettention.Proud.Marshaler.Write(__msg, float6);
			Nettention.Proud.Marshaler.Write(__msg, float7);
			// The structured create data is the last value and the only one that goes through
			// grmar.
			grmar.Write(__msg, createData);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4007);
		}
		/// <summary>
		/// Array form of 4007. Its write sequence must stay identical to the single-host overload,
		/// or the two would send different layouts under one ID.
		/// </summary>
		public bool AiCreateEntity(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int int1, int int2, int int3, int int4, float float1, float float2, float float3, float float4, float float5, float float6, float float7, PktEntityCreateData createData)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4007);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, int1);
			Nettention.Proud.Marshaler.Write(__msg, int2);
			Nettention.Proud.Marshaler.Write(__msg, int3);
			Nettention.Proud.Marshaler.Write(__msg, int4);
			Nettention.Proud.Marshaler.Write(__msg, float1);
			Nettention.Proud.Marshaler.Write(__msg, float2);
			Nettention.Proud.Marshaler.Write(__msg, float3);
			Nettention.Proud.Marshaler.Write(__msg, float4);
			Nettention.Proud.Marshaler.Write(__msg, float5);
			Nettention.Proud.Marshaler.Write(__msg, float6);
			Nettention.Proud.Marshaler.Write(__msg, float7);
			grmar.Write(__msg, createData);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4007);
		}
		/// <summary>
		/// ID 4008: two ints, then a ByteArray. The ByteArray is handed to Marshaler as one value,
		/// and this method does not inspect or split its contents.
		/// </summary>
		public bool AiUpdateEntity(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int int1, int int2, Nettention.Proud.ByteArray data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4008);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, int1);
			Nettention.Proud.Marshaler.Write(__msg, int2);
			Nettention.Proud.Marshaler.Write(__msg, data);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4008);
		}
		/// <summary>
		/// Array form of 4008 with the same int, int, ByteArray sequence.
		/// </summary>
		public bool AiUpdateEntity(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int int1, int int2, Nettention.Proud.ByteArray data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4008);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, int1);
			Nettention.Proud.Marshaler.Write(__msg, int2);
			Nettention.Proud.Marshaler.Write(__msg, data);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4008);
		}
		/// <summary>
		/// ID 4009 with one int, int1, as its only payload after the ID.
		/// </summary>
		public bool AiDestroyEntity(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int int1)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4009);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, int1);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4009);
		}
		/// <summary>
		/// Array form of 4009.
		/// </summary>
		public bool AiDestroyEntity(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int int1)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4009);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, int1);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4009);
		}

		/// <summary>
		/// ID 4010 writes float timeScale, string gameKey, then long currentTime, all through
		/// Marshaler. currentTime is sent exactly as the caller passes it; this method reads no
		/// clock of its own.
		/// </summary>
		public bool Demo_StartGame(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, float timeScale, string gameKey, long currentTime)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4010);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, timeScale);
			Nettention.Proud.Marshaler.Write(__msg, gameKey);
			Nettention.Proud.Marshaler.Write(__msg, currentTime);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4010);
		}
		/// <summary>
		/// Array form of 4010; it writes the same float, string, long order.
		/// </summary>
		public bool Demo_StartGame(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, float timeScale, string gameKey, long currentTime)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4010);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, timeScale);
			Nettention.Proud.Marshaler.Write(__msg, gameKey);
			Nettention.Proud.Marshaler.Write(__msg, currentTime);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4010);
		}

		/// <summary>
		/// ID 4011 with two ints, levelId then stageId. As with ResultGoodNotify, both have the
		/// same type, so the order of these calls is the only thing that tells them apart in the
		/// message.
		/// </summary>
		public bool LoadLevel(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int levelId, int stageId)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4011);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, levelId);
			Nettention.Proud.Marshaler.Write(__msg, stageId);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4011);
		}
		/// <summary>
		/// Array form of 4011, levelId before stageId.
		/// </summary>
		public bool LoadLevel(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int levelId, int stageId)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4011);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, levelId);
			Nettention.Proud.Marshaler.Write(__msg, stageId);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4011);
		}
		/// <summary>
		/// ID 4012 writes ulong playedMilliSeconds through Marshaler, then a List&lt;sKDA&gt;
		/// through grmar. The duration is unsigned, so a negative int cannot be passed without an
		/// explicit cast. For example, a 90-second game is passed as 90000.
		/// </summary>
		public bool GameOver(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, ulong playedMilliSeconds, System.Collections.Generic.List<sKDA> kdaList)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4012);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, playedMilliSeconds);
			grmar.Write(__msg, kdaList);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4012);
		}
		/// <summary>
		/// Array form of 4012 with the same duration-then-list layout.
		/// </summary>
		public bool GameOver(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, ulong playedMilliSeconds, System.Collections.Generic.List<sKDA> kdaList)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4012);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, playedMilliSeconds);
			grmar.Write(__msg, kdaList);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4012);
		}
		/// <summary>
		/// ID 4013 has no payload: the message holds only the RmiID, so the ID alone carries the
		/// meaning.
		/// </summary>
		public bool CanceledMatching(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4013);
			__msg.Write(__rmiID);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4013);
		}
		/// <summary>
		/// Array form of 4013; still only the ID is written.
		/// </summary>
		public bool CanceledMatching(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4013);
			__msg.Write(__rmiID);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4013);
		}

		/// <summary>
		/// ID 4014 writes five values and switches writers between them. First string detail
		/// (Marshaler), then the List&lt;PktLeaderBattleRecord&gt; and PktAiLevelInfo (grmar), then
		/// int reMatchCnt and string uuid (Marshaler). The two strings take the first and last
		/// positions, so moving either one shifts every field between them.
		/// </summary>
		public bool GameOverDetail(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string detail, System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord, PktAiLevelInfo aiLevelInfo, int reMatchCnt, string uuid)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4014);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, detail);
			grmar.Write(__msg, leaderBattleRecord);
			grmar.Write(__msg, aiLevelInfo);
			Nettention.Proud.Marshaler.Write(__msg, reMatchCnt);
			Nettention.Proud.Marshaler.Write(__msg, uuid);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4014);
		}
		/// <summary>
		/// Array form of 4014, with the same five-value order.
		/// </summary>
		public bool GameOverDetail(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, string detail, System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord, PktAiLevelInfo aiLevelInfo, int reMatchCnt, string uuid)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4014);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, detail);
			grmar.Write(__msg, leaderBattleRecord);
			grmar.Write(__msg, aiLevelInfo);
			Nettention.Proud.Marshaler.Write(__msg, reMatchCnt);
			Nettention.Proud.Marshaler.Write(__msg, uuid);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4014);
		}
		/// <summary>
		/// ID 4015, ID only, the same shape as CanceledMatching. The recipient and the RmiContext
		/// are the only inputs that vary.
		/// </summary>
		public bool GameRoomDestroyed(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4015);
			__msg.Write(__rmiID);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4015);
		}
		/// <summary>
		/// Array form of 4015.
		/// </summary>
		public bool GameRoomDestroyed(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4015);
			__msg.Write(__rmiID);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4015);
		}
		/// <summary>
		/// ID 4016 writes three lists through grmar and then one ByteArray through Marshaler, in
		/// the order reconnectData, effectData, leaderReconnectInfo, data. The Write call for each
		/// list runs whatever its length; this method has no branch for empty or null lists.
		/// </summary>
		public bool ReconnectData(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktReconnectData> reconnectData, System.Collections.Generic.List<PktReconnectDataUpdateEntity> effectData, System.Collections.Generic.List<PktLeaderReconnectInfo> leaderReconnectInfo, Nettention.Proud.ByteArray data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4016);
			__msg.Write(__rmiID);
			grmar.Write(__msg, reconnectData);
			grmar.Write(__msg, effectData);
			grmar.Write(__msg, leaderReconnectInfo);
			Nettention.Proud.Marshaler.Write(__msg, data);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4016);
		}
		/// <summary>
		/// Array form of 4016 with the same three-lists-then-bytes order.
		/// </summary>
		public bool ReconnectData(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktReconnectData> reconnectData, System.Collections.Generic.List<PktReconnectDataUpdateEntity> effectData, System.Collections.Generic.List<PktLeaderReconnectInfo> leaderReconnectInfo, Nettention.Proud.ByteArray data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4016);
			__msg.Write(__rmiID);
			grmar.Write(__msg, reconnectData);
			grmar.Write(__msg, effectData);
			grmar.Write(__msg, leaderReconnectInfo);
			Nettention.Proud.Marshaler.Write(__msg, data);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4016);
		}
		/// <summary>
		/// ID 4017 writes long uid, int entityId, then floats x, y and z. A point (1.5, 0, -3) goes
		/// into the message as 1.5, 0, -3 in that order, right after the uid and entityId.
		/// </summary>
		public bool PingAlarmNotify(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, int entityId, float x, float y, float z)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4017);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, entityId);
			Nettention.Proud.Marshaler.Write(__msg, x);
			Nettention.Proud.Marshaler.Write(__msg, y);
			Nettention.Proud.Marshaler.Write(__msg, z);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4017);
		}
		/// <summary>
		/// Array form of 4017; the coordinates stay in x, y, z order.
		/// </summary>
		public bool PingAlarmNotify(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long uid, int entityId, float x, float y, float z)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4017);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, entityId);
			Nettention.Proud.Marshaler.Write(__msg, x);
			Nettention.Proud.Marshaler.Write(__msg, y);
			Nettention.Proud.Marshaler.Write(__msg, z);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4017);
		}
		/// <summary>
		/// ID 4018 writes long uid and then int type, both through Marshaler. type is sent as a
		/// plain int, so this method applies no range or enum check to it.
		/// </summary>
		public bool EmotionAlarmNotify(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long uid, int type)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4018);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, type);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4018);
		}
		/// <summary>
		/// Array form of 4018.
		/// </summary>
		public bool EmotionAlarmNotify(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long uid, int type)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4018);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, uid);
			Nettention.Proud.Marshaler.Write(__msg, type);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4018);
		}
		/// <summary>
		/// ID 4019's whole payload is one ByteArray. Any structure inside data is the caller's;
		/// this proxy only puts the ID in front of it.
		/// </summary>
		public bool AiUpdateMergePacket(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4019);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, data);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4019);
		}
		/// <summary>
		/// Array form of 4019.
		/// </summary>
		public bool AiUpdateMergePacket(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, Nettention.Proud.ByteArray data)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4019);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, data);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4019);
		}
		/// <summary>
		/// ID 4020 with no arguments after the ID.
		/// </summary>
		public bool IntroStart(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4020);
			__msg.Write(__rmiID);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4020);
		}
		/// <summary>
		/// Array form of 4020.
		/// </summary>
		public bool IntroStart(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4020);
			__msg.Write(__rmiID);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4020);
		}
		/// <summary>
		/// ID 4021 with a single List&lt;PktLevelResourceData&gt;, passed to grmar as a whole.
		/// </summary>
		public bool LevelResourceData(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktLevelResourceData> levelResourceData)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4021);
			__msg.Write(__rmiID);
			grmar.Write(__msg, levelResourceData);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4021);
		}
		/// <summary>
		/// Array form of 4021.
		/// </summary>
		public bool LevelResourceData(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktLevelResourceData> levelResourceData)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4021);
			__msg.Write(__rmiID);
			grmar.Write(__msg, levelResourceData);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4021);
		}
		/// <summary>
		/// ID 4022 writes doubles lastPingMs and recentPingMs, then int clientKey. The two doubles
		/// share a type, so only the order of these calls keeps them apart. clientKey is written
		/// unchanged.
		/// </summary>
		public bool Pong(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, double lastPingMs, double recentPingMs, int clientKey)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4022);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, lastPingMs);
			Nettention.Proud.Marshaler.Write(__msg, recentPingMs);
			Nettention.Proud.Marshaler.Write(__msg, clientKey);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4022);
		}
		/// <summary>
		/// Array form of 4022; the two doubles and the int keep their order.
		/// </summary>
		public bool Pong(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, double lastPingMs, double recentPingMs, int clientKey)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4022);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, lastPingMs);
			Nettention.Proud.Marshaler.Write(__msg, recentPingMs);
			Nettention.Proud.Marshaler.Write(__msg, clientKey);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4022);
		}
		/// <summary>
		/// ID 4023, ID only, with no argument beyond the recipient and the context.
		/// </summary>
		public bool InvalidGameRoom(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4023);
			__msg.Write(__rmiID);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4023);
		}
		/// <summary>
		/// Array form of 4023.
		/// </summary>
		public bool InvalidGameRoom(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4023);
			__msg.Write(__rmiID);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4023);
		}
		/// <summary>
		/// ID 4024 writes status as a plain int through Marshaler, with no check on its value.
		/// </summary>
		public bool GameRoomStatus(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int status)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4024);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, status);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4024);
		}
		/// <summary>
		/// Array form of 4024.
		/// </summary>
		public bool GameRoomStatus(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int status)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4024);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, status);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4024);
		}
		/// <summary>
		/// ID 4025 with one eErrorCode through grmar. The body has the same shape as LoginResult's;
		/// only the ID tells the two messages apart.
		/// </summary>
		public bool CloseReason(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eErrorCode reason)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4025);
			__msg.Write(__rmiID);
			grmar.Write(__msg, reason);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4025);
		}
		/// <summary>
		/// Array form of 4025.
		/// </summary>
		public bool CloseReason(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, eErrorCode reason)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4025);
			__msg.Write(__rmiID);
			grmar.Write(__msg, reason);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4025);
		}
		/// <summary>
		/// ID 4026 with one long, usn, through Marshaler.
		/// </summary>
		public bool ReMatch_Request(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long usn)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4026);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, usn);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4026);
		}
		/// <summary>
		/// Array form of 4026.
		/// </summary>
		public bool ReMatch_Request(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long usn)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4026);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, usn);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4026);
		}
		/// <summary>
		/// ID 4027 writes long usn and then bool isApply, both through Marshaler.
		/// </summary>
		public bool ReMatch_Response(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long usn, bool isApply)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4027);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, usn);
			Nettention.Proud.Marshaler.Write(__msg, isApply);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4027);
		}
		/// <summary>
		/// Array form of 4027, usn still ahead of isApply.
		/// </summary>
		public bool ReMatch_Response(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, long usn, bool isApply)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4027);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, usn);
			Nettention.Proud.Marshaler.Write(__msg, isApply);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4027);
		}
		/// <summary>
		/// ID 4028 with one PktReMatchInfo through grmar.
		/// </summary>
		public bool ReMatch_MatchingServerInfo(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, PktReMatchInfo matchInfo)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4028);
			__msg.Write(__rmiID);
			grmar.Write(__msg, matchInfo);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4028);
		}
		/// <summary>
		/// Array form of 4028.
		/// </summary>
		public bool ReMatch_MatchingServerInfo(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, PktReMatchInfo matchInfo)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4028);
			__msg.Write(__rmiID);
			grmar.Write(__msg, matchInfo);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4028);
		}
		/// <summary>
		/// ID 4029 writes int winFaction, the List&lt;PktLeaderBattleRecord&gt;, then string uuid.
		/// It shares the record list and uuid with GameOverDetail, but at different positions with
		/// different neighbours, so the two bodies are not interchangeable.
		/// </summary>
		public bool GameOver_WatchUser(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int winFaction, System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord, string uuid)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4029);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, winFaction);
			grmar.Write(__msg, leaderBattleRecord);
			Nettention.Proud.Marshaler.Write(__msg, uuid);
			
			return RmiSend(new Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4029);
		}
		/// <summary>
		/// Array form of 4029; it keeps the winFaction, list, uuid order.
		/// </summary>
		public bool GameOver_WatchUser(Nettention.Proud.HostID[] remotes, Nettention.Proud.RmiContext rmiContext, int winFaction, System.Collections.Generic.List<PktLeaderBattleRecord> leaderBattleRecord, string uuid)
		{
			Nettention.Proud.Message __msg = new Nettention.Proud.Message();
			__msg.SimplePacketMode = base.core.IsSimplePacketMode();
			Nettention.Proud.RmiID __rmiID = (Nettention.Proud.RmiID)(4029);
			__msg.Write(__rmiID);
			Nettention.Proud.Marshaler.Write(__msg, winFaction);
			grmar.Write(__msg, leaderBattleRecord);
			Nettention.Proud.Marshaler.Write(__msg, uuid);
			
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(Nettention.Proud.RmiID)4029);
		}

		/// <summary>
		/// Reports this proxy's RMI IDs by returning Common.RmiIDList rather than building a list
		/// here. The 4001 to 4029 values written in the methods above are not repeated in this
		/// method.
		/// </summary>
		public override Nettention.Proud.RmiID[] GetRmiIDList()
		{
			return Common.RmiIDList;
		}
	}
}
