/*
 * Packs server-to-client calls into Nettention.Proud messages and hands them to RmiSend for
 * delivery. Each call has two overloads: one takes a single HostID and one takes an array. Both
 * overloads build identical bytes: a fresh Message whose SimplePacketMode follows core, then the
 * call's RmiID, then the arguments in parameter order. Enum, Pkt and list arguments go through
 * grmar.Write, while strings and numbers go through Marshaler.Write. The class declares no fields
 * besides the name constants, so each call builds and sends its own message and returns RmiSend's
 * bool unchanged.
 */
namespace ClanServerS2C 
{
	using System;
	using Nettention.Proud;
	
	/// <summary>
	/// Subclass of RmiProxy that adds one pair of send methods per call. Each pair is tied to a
	/// fixed RmiID from 21001 to 21031, and two methods of a pair always use the same ID. The core,
	/// grmar and RmiSend members it relies on come from outside this class.
	/// </summary>
	class Proxy : RmiProxy
	{
		#region RmiName
		/// <summary>
		/// Each send method passes its matching constant to RmiSend as the call's name, next to the
		/// numeric RmiID. The constant travels as a separate argument, so editing one changes only
		/// what RmiSend is given and never the bytes written into the message.
		/// </summary>
		public const String RmiName_LoginResult = "";
		public const String RmiName_CloseReason = "";
		public const String RmiName_NewUser = "";
		public const String RmiName_ChatRoomUserList = "";
		public const String RmiName_Chat = "";
		public const String RmiName_ChatList = "";
		public const String RmiName_CardDonation = "";
		public const String RmiName_CardDonationList = "";
		public const String RmiName_CardDonor = "";
		public const String RmiName_CardDonorList = "";
		public const String RmiName_NewBattle = "";
		public const String RmiName_BattleList = "";
		public const String RmiName_RemoveBattle = "";
		public const String RmiName_UpdateBattle = "";
		public const String RmiName_MatchingServerInfo = "";
		public const String RmiName_CreateBattleResult = "";
		public const String RmiName_JoinBattleResult = "";
		public const String RmiName_Pong = "";
		public const String RmiName_StartCountDown = "";
		public const String RmiName_SyncConnection = "";
		public const String RmiName_CheckBattleResult = "";
		public const String RmiName_UpdateMissionState = "";
		public const String RmiName_SharingReplay = "";
		public const String RmiName_SharingReplayList = "";
		public const String RmiName_SharingReplayCount = "";
		public const String RmiName_ChangeActiveStatusResult = "";
		public const String RmiName_MemberBattleStart = "";
		public const String RmiName_MemberNotBattle = "";
		public const String RmiName_MemberBattleServerInfo = "";
		public const String RmiName_UpdateBattle_NotFriendship = "";
		public const String RmiName_BattleList_NotFriendship = "";
		/// <summary>
		/// Unlike the other constants, RmiName_First is not passed to RmiSend by any method in this
		/// class.
		/// </summary>
		public const String RmiName_First = "";
		#endregion
		
		#region Invoke stub

		/// <summary>
		/// Single-recipient form: wraps remote in a one-element array so the same RmiSend path
		/// serves both overloads. The payload is just the eErrorCode, written after the RmiID
		/// 21001.
		/// </summary>
		public bool LoginResult(HostID remote, RmiContext rmiContext, eErrorCode result)
		{
			Message __msg = new Message();
			// Set before the first Write, so the mode core reports at call time applies to the
			// whole message. A new Message is built on every call, so the setting never carries
			// over from a previous send.
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21001;
			// The RmiID is written ahead of every argument, making it the first field of the
			// message. All later fields follow in a fixed order, and reordering any Write changes
			// the byte layout for that call.
			__msg.Write(__rmiID);
			// The enum goes through grmar.Write rather than Marshaler.Write; every enum and packet
			// type in this class follows that same split.
			grmar.Write(__msg, result);
			// The literal 21001 here repeats the ID written into the message above. The two must
			// change together, or RmiSend would be told one ID while the message carries another.
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_LoginResult,(RmiID)21001);
		}
		
		/// <summary>
		/// Array form: remotes goes to RmiSend as given, with no copy or check here, so how an
		/// empty or null array is handled is up to RmiSend. The message bytes match the single-host
		/// overload exactly.
		/// </summary>
		public bool LoginResult(HostID[] remotes, RmiContext rmiContext, eErrorCode result)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21001;
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			return RmiSend(remotes,rmiContext,__msg,RmiName_LoginResult,(RmiID)21001);
		}
		
		/// <summary>
		/// Sends an eErrorCode under ID 21002. The layout is the same as LoginResult apart from the
		/// ID, so only the RmiID distinguishes the two calls on the wire.
		/// </summary>
		public bool CloseReason(HostID remote, RmiContext rmiContext, eErrorCode reason)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21002;
			__msg.Write(__rmiID);
			grmar.Write(__msg, reason);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_CloseReason,(RmiID)21002);
		}
		
		/// <summary>
		/// Multi-recipient twin of CloseReason, writing the same ID and the same single enum field.
		/// </summary>
		public bool CloseReason(HostID[] remotes, RmiContext rmiContext, eErrorCode reason)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21002;
			__msg.Write(__rmiID);
			grmar.Write(__msg, reason);
			return RmiSend(remotes,rmiContext,__msg,RmiName_CloseReason,(RmiID)21002);
		}
		
		/// <summary>
		/// Sends one PktChatRoomUserInfo under ID 21003; the whole object is serialized by grmar in
		/// one call.
		/// </summary>
		public bool NewUser(HostID remote, RmiContext rmiContext, PktChatRoomUserInfo userInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21003;
			__msg.Write(__rmiID);
			grmar.Write(__msg, userInfo);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_NewUser,(RmiID)21003);
		}
		
		public bool NewUser(HostID[] remotes, RmiContext rmiContext, PktChatRoomUserInfo userInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21003;
			__msg.Write(__rmiID);
			grmar.Write(__msg, userInfo);
			return RmiSend(remotes,rmiContext,__msg,RmiName_NewUser,(RmiID)21003);
		}
		
		/// <summary>
		/// Sends a whole List&lt;PktChatRoomUserInfo&gt; under ID 21004. ID 21027
		/// (MemberBattleStart) uses the same list type, so the ID alone tells the two apart.
		/// </summary>
		public bool ChatRoomUserList(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktChatRoomUserInfo> userList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21004;
			__msg.Write(__rmiID);
			grmar.Write(__msg, userList);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_ChatRoomUserList,(RmiID)21004);
		}
		
		public bool ChatRoomUserList(HostID[] remotes, RmiContext rmiContext, System.Collections.Generic.List<PktChatRoomUserInfo> userList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21004;
			__msg.Write(__rmiID);
			grmar.Write(__msg, userList);
			return RmiSend(remotes,rmiContext,__msg,RmiName_ChatRoomUserList,(RmiID)21004);
		}
		
		/// <summary>
		/// Sends a single PktChatInfo under ID 21005; ChatList (21006) carries a list of the same
		/// type instead.
		/// </summary>
		public bool Chat(HostID remote, RmiContext rmiContext, PktChatInfo chatInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21005;
			__msg.Write(__rmiID);
			grmar.Write(__msg, chatInfo);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_Chat,(RmiID)21005);
		}
		
		public bool Chat(HostID[] remotes, RmiContext rmiContext, PktChatInfo chatInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21005;
			__msg.Write(__rmiID);
			grmar.Write(__msg, chatInfo);
			return RmiSend(remotes,rmiContext,__msg,RmiName_Chat,(RmiID)21005);
		}
		
		/// <summary>
		/// The list is handed to grmar.Write as one value, so list elements are written by grmar
		/// and not by this method.
		/// </summary>
		public bool ChatList(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktChatInfo> chatList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21006;
			__msg.Write(__rmiID);
			grmar.Write(__msg, chatList);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_ChatList,(RmiID)21006);
		}
		
		public bool ChatList(HostID[] remotes, RmiContext rmiContext, System.Collections.Generic.List<PktChatInfo> chatList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21006;
			__msg.Write(__rmiID);
			grmar.Write(__msg, chatList);
			return RmiSend(remotes,rmiContext,__msg,RmiName_ChatList,(RmiID)21006);
		}
		
		/// <summary>
		/// One PktCardDonationInfo under ID 21007; the list form is CardDonationList at 21008.
		/// </summary>
		public bool CardDonation(HostID remote, RmiContext rmiContext, PktCardDonationInfo cardDonationInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21007;
			__msg.Write(__rmiID);
			grmar.Write(__msg, cardDonationInfo);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_CardDonation,(RmiID)21007);
		}
		
		public bool CardDonation(HostID[] remotes, RmiContext rmiContext, PktCardDonationInfo cardDonationInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21007;
			__msg.Write(__rmiID);
			grmar.Write(__msg, cardDonationInfo);
			return RmiSend(remotes,rmiContext,__msg,RmiName_CardDonation,(RmiID)21007);
		}
		
		/// <summary>
		/// Sends a List&lt;PktCardDonationInfo&gt; under ID 21008, serialized in one grmar.Write
		/// call.
		/// </summary>
		public bool CardDonationList(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktCardDonationInfo> cardDonationList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21008;
			__msg.Write(__rmiID);
			grmar.Write(__msg, cardDonationList);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_CardDonationList,(RmiID)21008);
		}
		
		public bool CardDonationList(HostID[] remotes, RmiContext rmiContext, System.Collections.Generic.List<PktCardDonationInfo> cardDonationList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21008;
			__msg.Write(__rmiID);
			grmar.Write(__msg, cardDonationList);
			return RmiSend(remotes,rmiContext,__msg,RmiName_CardDonationList,(RmiID)21008);
		}
		
		/// <summary>
		/// Sends one PktCardDonorInfo under ID 21009; CardDonorList (21010) carries a list of the
		/// same type.
		/// </summary>
		public bool CardDonor(HostID remote, RmiContext rmiContext, PktCardDonorInfo cardDonorInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21009;
			__msg.Write(__rmiID);
			grmar.Write(__msg, cardDonorInfo);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_CardDonor,(RmiID)21009);
		}
		
		public bool CardDonor(HostID[] remotes, RmiContext rmiContext, PktCardDonorInfo cardDonorInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21009;
			__msg.Write(__rmiID);
			grmar.Write(__msg, cardDonorInfo);
			return RmiSend(remotes,rmiContext,__msg,RmiName_CardDonor,(RmiID)21009);
		}
		
		public bool CardDonorList(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktCardDonorInfo> cardDonorList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21010;
			__msg.Write(__rmiID);
			grmar.Write(__msg, cardDonorList);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_CardDonorList,(RmiID)21010);
		}
		
		public bool CardDonorList(HostID[] remotes, RmiContext rmiContext, System.Collections.Generic.List<PktCardDonorInfo> cardDonorList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21010;
			__msg.Write(__rmiID);
			grmar.Write(__msg, cardDonorList);
			return RmiSend(remotes,rmiContext,__msg,RmiName_CardDonorList,(RmiID)21010);
		}
		
		/// <summary>
		/// Sends one PktClanMemberBattleInfo under ID 21011. UpdateBattle (21014) carries the same
		/// type, so again only the ID separates them.
		/// </summary>
		public bool NewBattle(HostID remote, RmiContext rmiContext, PktClanMemberBattleInfo battleInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21011;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleInfo);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_NewBattle,(RmiID)21011);
		}
		
		public bool NewBattle(HostID[] remotes, RmiContext rmiContext, PktClanMemberBattleInfo battleInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21011;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleInfo);
			return RmiSend(remotes,rmiContext,__msg,RmiName_NewBattle,(RmiID)21011);
		}
		
		/// <summary>
		/// List of PktClanMemberBattleInfo under ID 21012. BattleList_NotFriendship (21031) sends a
		/// list of a different element type, PktBattleInfo.
		/// </summary>
		public bool BattleList(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktClanMemberBattleInfo> battleList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21012;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleList);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_BattleList,(RmiID)21012);
		}
		
		public bool BattleList(HostID[] remotes, RmiContext rmiContext, System.Collections.Generic.List<PktClanMemberBattleInfo> battleList)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21012;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleList);
			return RmiSend(remotes,rmiContext,__msg,RmiName_BattleList,(RmiID)21012);
		}
		
		/// <summary>
		/// The payload is only a long battleKey, written with Marshaler.Write because it is a plain
		/// number rather than an enum or packet type.
		/// </summary>
		public bool RemoveBattle(HostID remote, RmiContext rmiContext, long battleKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21013;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, battleKey);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_RemoveBattle,(RmiID)21013);
		}
		
		public bool RemoveBattle(HostID[] remotes, RmiContext rmiContext, long battleKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21013;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, battleKey);
			return RmiSend(remotes,rmiContext,__msg,RmiName_RemoveBattle,(RmiID)21013);
		}
		
		/// <summary>
		/// Same argument type and layout as NewBattle but under ID 21014.
		/// </summary>
		public bool UpdateBattle(HostID remote, RmiContext rmiContext, PktClanMemberBattleInfo battleInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21014;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleInfo);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_UpdateBattle,(RmiID)21014);
		}
		
		public bool UpdateBattle(HostID[] remotes, RmiContext rmiContext, PktClanMemberBattleInfo battleInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21014;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleInfo);
			return RmiSend(remotes,rmiContext,__msg,RmiName_UpdateBattle,(RmiID)21014);
		}
		
		/// <summary>
		/// Writes six fields after ID 21015 in this order: ip, port, mode, battleKey, hash,
		/// timeStamp. For example, a call with a port, a mode and a battleKey writes them as int,
		/// then enum via grmar, then long. hash and timeStamp are both strings, so swapping them at
		/// a call site compiles but changes what each field holds.
		/// </summary>
		public bool MatchingServerInfo(HostID remote, RmiContext rmiContext, string ip, int port, eMatchMode mode, long battleKey, string hash, string timeStamp)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21015;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, ip);
			Marshaler.Write(__msg, port);
			// The only enum in this payload goes through grmar, which sits between the Marshaler
			// writes for port and battleKey.
			grmar.Write(__msg, mode);
			Marshaler.Write(__msg, battleKey);
			Marshaler.Write(__msg, hash);
			Marshaler.Write(__msg, timeStamp);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_MatchingServerInfo,(RmiID)21015);
		}
		
		/// <summary>
		/// Array twin of MatchingServerInfo; its field order must stay identical to the single-host
		/// overload.
		/// </summary>
		public bool MatchingServerInfo(HostID[] remotes, RmiContext rmiContext, string ip, int port, eMatchMode mode, long battleKey, string hash, string timeStamp)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21015;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, ip);
			Marshaler.Write(__msg, port);
			grmar.Write(__msg, mode);
			Marshaler.Write(__msg, battleKey);
			Marshaler.Write(__msg, hash);
			Marshaler.Write(__msg, timeStamp);
			return RmiSend(remotes,rmiContext,__msg,RmiName_MatchingServerInfo,(RmiID)21015);
		}
		
		/// <summary>
		/// Writes the eClanBattleErrorCode first and then the battleKey, under ID 21016.
		/// JoinBattleResult (21017) has the same two-field layout.
		/// </summary>
		public bool CreateBattleResult(HostID remote, RmiContext rmiContext, eClanBattleErrorCode result, long battleKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21016;
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			Marshaler.Write(__msg, battleKey);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_CreateBattleResult,(RmiID)21016);
		}
		
		public bool CreateBattleResult(HostID[] remotes, RmiContext rmiContext, eClanBattleErrorCode result, long battleKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21016;
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			Marshaler.Write(__msg, battleKey);
			return RmiSend(remotes,rmiContext,__msg,RmiName_CreateBattleResult,(RmiID)21016);
		}
		
		/// <summary>
		/// Same result-then-battleKey layout as CreateBattleResult but tagged 21017.
		/// </summary>
		public bool JoinBattleResult(HostID remote, RmiContext rmiContext, eClanBattleErrorCode result, long battleKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21017;
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			Marshaler.Write(__msg, battleKey);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_JoinBattleResult,(RmiID)21017);
		}
		
		public bool JoinBattleResult(HostID[] remotes, RmiContext rmiContext, eClanBattleErrorCode result, long battleKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21017;
			__msg.Write(__rmiID);
			grmar.Write(__msg, result);
			Marshaler.Write(__msg, battleKey);
			return RmiSend(remotes,rmiContext,__msg,RmiName_JoinBattleResult,(RmiID)21017);
		}
		
		/// <summary>
		/// Writes two doubles then an int under ID 21018. lastPingSec and recentPingSec share a
		/// type, so passing them in swapped order compiles but silently swaps their meaning in the
		/// message.
		/// </summary>
		public bool Pong(HostID remote, RmiContext rmiContext, double lastPingSec, double recentPingSec, int clientKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21018;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, lastPingSec);
			Marshaler.Write(__msg, recentPingSec);
			Marshaler.Write(__msg, clientKey);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_Pong,(RmiID)21018);
		}
		
		public bool Pong(HostID[] remotes, RmiContext rmiContext, double lastPingSec, double recentPingSec, int clientKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21018;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, lastPingSec);
			Marshaler.Write(__msg, recentPingSec);
			Marshaler.Write(__msg, clientKey);
			return RmiSend(remotes,rmiContext,__msg,RmiName_Pong,(RmiID)21018);
		}
		
		/// <summary>
		/// Carries no arguments: the message holds only the RmiID 21019.
		/// </summary>
		public bool StartCountDown(HostID remote, RmiContext rmiContext)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21019;
			__msg.Write(__rmiID);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_StartCountDown,(RmiID)21019);
		}
		
		/// <summary>
		/// Array form of the empty call; every host in remotes gets the same ID-only message.
		/// </summary>
		public bool StartCountDown(HostID[] remotes, RmiContext rmiContext)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21019;
			__msg.Write(__rmiID);
			return RmiSend(remotes,rmiContext,__msg,RmiName_StartCountDown,(RmiID)21019);
		}
		
		/// <summary>
		/// A single int, ok, written with Marshaler under ID 21020.
		/// </summary>
		public bool SyncConnection(HostID remote, RmiContext rmiContext, int ok)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21020;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, ok);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_SyncConnection,(RmiID)21020);
		}
		
		public bool SyncConnection(HostID[] remotes, RmiContext rmiContext, int ok)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21020;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, ok);
			return RmiSend(remotes,rmiContext,__msg,RmiName_SyncConnection,(RmiID)21020);
		}
		
		/// <summary>
		/// Writes an eBattleStatus via grmar, then battleKey via Marshaler, under ID 21021.
		/// </summary>
		public bool CheckBattleResult(HostID remote, RmiContext rmiContext, eBattleStatus battleStatus, long battleKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21021;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleStatus);
			Marshaler.Write(__msg, battleKey);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_CheckBattleResult,(RmiID)21021);
		}
		
		public bool CheckBattleResult(HostID[] remotes, RmiContext rmiContext, eBattleStatus battleStatus, long battleKey)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21021;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleStatus);
			Marshaler.Write(__msg, battleKey);
			return RmiSend(remotes,rmiContext,__msg,RmiName_CheckBattleResult,(RmiID)21021);
		}
		
		/// <summary>
		/// Writes week, value, memberUsn and memberValue under ID 21022, in that order, as int,
		/// int, long and int. Three of the four fields are ints, so argument order at the call site
		/// is not caught by the compiler.
		/// </summary>
		public bool UpdateMissionState(HostID remote, RmiContext rmiContext, int week, int value, long memberUsn, int memberValue)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21022;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, week);
			Marshaler.Write(__msg, value);
			Marshaler.Write(__msg, memberUsn);
			Marshaler.Write(__msg, memberValue);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_UpdateMissionState,(RmiID)21022);
		}
		
		public bool UpdateMissionState(HostID[] remotes, RmiContext rmiContext, int week, int value, long memberUsn, int memberValue)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21022;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, week);
			Marshaler.Write(__msg, value);
			Marshaler.Write(__msg, memberUsn);
			Marshaler.Write(__msg, memberValue);
			return RmiSend(remotes,rmiContext,__msg,RmiName_UpdateMissionState,(RmiID)21022);
		}
		
		/// <summary>
		/// Sends one PktSharingReplay under ID 21023; SharingReplayList (21024) carries a list of
		/// the same type.
		/// </summary>
		public bool SharingReplay(HostID remote, RmiContext rmiContext, PktSharingReplay sharingReplay)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21023;
			__msg.Write(__rmiID);
			grmar.Write(__msg, sharingReplay);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_SharingReplay,(RmiID)21023);
		}
		
		public bool SharingReplay(HostID[] remotes, RmiContext rmiContext, PktSharingReplay sharingReplay)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21023;
			__msg.Write(__rmiID);
			grmar.Write(__msg, sharingReplay);
			return RmiSend(remotes,rmiContext,__msg,RmiName_SharingReplay,(RmiID)21023);
		}
		
		/// <summary>
		/// The whole List&lt;PktSharingReplay&gt; goes to grmar.Write in one call under ID 21024.
		/// </summary>
		public bool SharingReplayList(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktSharingReplay> listSharingReplay)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21024;
			__msg.Write(__rmiID);
			grmar.Write(__msg, listSharingReplay);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_SharingReplayList,(RmiID)21024);
		}
		
		public bool SharingReplayList(HostID[] remotes, RmiContext rmiContext, System.Collections.Generic.List<PktSharingReplay> listSharingReplay)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21024;
			__msg.Write(__rmiID);
			grmar.Write(__msg, listSharingReplay);
			return RmiSend(remotes,rmiContext,__msg,RmiName_SharingReplayList,(RmiID)21024);
		}
		
		/// <summary>
		/// Writes type, replayId and value under ID 21025 as int, string and int, using Marshaler
		/// for all three.
		/// </summary>
		public bool SharingReplayCount(HostID remote, RmiContext rmiContext, int type, string replayId, int value)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21025;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, type);
			Marshaler.Write(__msg, replayId);
			Marshaler.Write(__msg, value);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_SharingReplayCount,(RmiID)21025);
		}
		
		public bool SharingReplayCount(HostID[] remotes, RmiContext rmiContext, int type, string replayId, int value)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21025;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, type);
			Marshaler.Write(__msg, replayId);
			Marshaler.Write(__msg, value);
			return RmiSend(remotes,rmiContext,__msg,RmiName_SharingReplayCount,(RmiID)21025);
		}
		
		/// <summary>
		/// Writes the long usn then the int status under ID 21026.
		/// </summary>
		public bool ChangeActiveStatusResult(HostID remote, RmiContext rmiContext, long usn, int status)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21026;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, usn);
			Marshaler.Write(__msg, status);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_ChangeActiveStatusResult,(RmiID)21026);
		}
		
		public bool ChangeActiveStatusResult(HostID[] remotes, RmiContext rmiContext, long usn, int status)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21026;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, usn);
			Marshaler.Write(__msg, status);
			return RmiSend(remotes,rmiContext,__msg,RmiName_ChangeActiveStatusResult,(RmiID)21026);
		}
		
		/// <summary>
		/// Carries a List&lt;PktChatRoomUserInfo&gt;, the same type as ChatRoomUserList, but under
		/// ID 21027.
		/// </summary>
		public bool MemberBattleStart(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktChatRoomUserInfo> listBattle)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21027;
			__msg.Write(__rmiID);
			grmar.Write(__msg, listBattle);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_MemberBattleStart,(RmiID)21027);
		}
		
		public bool MemberBattleStart(HostID[] remotes, RmiContext rmiContext, System.Collections.Generic.List<PktChatRoomUserInfo> listBattle)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21027;
			__msg.Write(__rmiID);
			grmar.Write(__msg, listBattle);
			return RmiSend(remotes,rmiContext,__msg,RmiName_MemberBattleStart,(RmiID)21027);
		}
		
		/// <summary>
		/// ID-only message under 21028 with no payload, like StartCountDown.
		/// </summary>
		public bool MemberNotBattle(HostID remote, RmiContext rmiContext)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21028;
			__msg.Write(__rmiID);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_MemberNotBattle,(RmiID)21028);
		}
		
		public bool MemberNotBattle(HostID[] remotes, RmiContext rmiContext)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21028;
			__msg.Write(__rmiID);
			return RmiSend(remotes,rmiContext,__msg,RmiName_MemberNotBattle,(RmiID)21028);
		}
		
		/// <summary>
		/// The first six fields after ID 21029 match MatchingServerInfo in type and order, followed
		/// by a seventh, the uint target_room_number. A message from this call is therefore longer
		/// than one from MatchingServerInfo, and the two differ in their RmiID.
		/// </summary>
		public bool MemberBattleServerInfo(HostID remote, RmiContext rmiContext, string ip, int port, eMatchMode mode, long battleKey, string hash, string timeStamp, uint target_room_number)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21029;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, ip);
			Marshaler.Write(__msg, port);
			grmar.Write(__msg, mode);
			Marshaler.Write(__msg, battleKey);
			Marshaler.Write(__msg, hash);
			Marshaler.Write(__msg, timeStamp);
			// The trailing uint is written last, after timeStamp, so it is the final field of the
			// message.
			Marshaler.Write(__msg, target_room_number);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_MemberBattleServerInfo,(RmiID)21029);
		}
		
		/// <summary>
		/// Array twin of MemberBattleServerInfo; its seven writes must stay in the same order as
		/// the single-host form.
		/// </summary>
		public bool MemberBattleServerInfo(HostID[] remotes, RmiContext rmiContext, string ip, int port, eMatchMode mode, long battleKey, string hash, string timeStamp, uint target_room_number)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21029;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg, ip);
			Marshaler.Write(__msg, port);
			grmar.Write(__msg, mode);
			Marshaler.Write(__msg, battleKey);
			Marshaler.Write(__msg, hash);
			Marshaler.Write(__msg, timeStamp);
			Marshaler.Write(__msg, target_room_number);
			return RmiSend(remotes,rmiContext,__msg,RmiName_MemberBattleServerInfo,(RmiID)21029);
		}
		
		/// <summary>
		/// Uses PktBattleInfo, not the PktClanMemberBattleInfo that UpdateBattle sends, under its
		/// own ID 21030.
		/// </summary>
		public bool UpdateBattle_NotFriendship(HostID remote, RmiContext rmiContext, PktBattleInfo battleInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21030;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleInfo);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_UpdateBattle_NotFriendship,(RmiID)21030);
		}
		
		public bool UpdateBattle_NotFriendship(HostID[] remotes, RmiContext rmiContext, PktBattleInfo battleInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21030;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleInfo);
			return RmiSend(remotes,rmiContext,__msg,RmiName_UpdateBattle_NotFriendship,(RmiID)21030);
		}
		
		/// <summary>
		/// Sends a List&lt;PktBattleInfo&gt; under ID 21031. The parameter is named battleInfo even
		/// though it holds a list.
		/// </summary>
		public bool BattleList_NotFriendship(HostID remote, RmiContext rmiContext, System.Collections.Generic.List<PktBattleInfo> battleInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21031;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleInfo);
			return RmiSend(new HostID[]{remote},rmiContext,__msg,RmiName_BattleList_NotFriendship,(RmiID)21031);
		}
		
		public bool BattleList_NotFriendship(HostID[] remotes, RmiContext rmiContext, System.Collections.Generic.List<PktBattleInfo> battleInfo)
		{
			Message __msg = new Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)21031;
			__msg.Write(__rmiID);
			grmar.Write(__msg, battleInfo);
			return RmiSend(remotes,rmiContext,__msg,RmiName_BattleList_NotFriendship,(RmiID)21031);
		}
		#endregion
		#region GetRmiIDList
		/// <summary>
		/// Returns Common.RmiIDList rather than a list built from the IDs written above. Adding a
		/// send method here therefore does not by itself change what this method reports.
		/// </summary>
		public override RmiID[] GetRmiIDList()
		{
			return Common.RmiIDList;
		}
		#endregion
	} // class
} // namespace ClanServerS2C
