#pragma warning disable 1591

namespace ManagerServerC2C
{
	/// <summary>
	/// Each call comes in two overloads: one for a single HostID and one for an array of HostIDs.
	/// Both write identical message bytes for the same arguments. The receiving side has to read
	/// the ID and then the fields in exactly the order written here, so reordering, adding or
	/// removing a Write changes the wire format of that call.
	/// </summary>
	internal class Proxy : global::Nettention.Proud.RmiProxy
	{
		public const string RmiName_LoginToManagerServer = "";
		/// <summary>
		/// Sends call 10001 with three fields in parameter order: the int isMatchingServer, the
		/// string ipForClient and the int portForClient. For example, arguments 1, "x" and 7000
		/// produce the ID 10001, then 1, then "x", then 7000. The result is whatever RmiSend
		/// returns for this send.
		/// </summary>
		public bool LoginToManagerServer(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , int isMatchingServer , string ipForClient , int portForClient )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			// Each message takes the core's current packet mode before any field is written, so
			// every field in this message is written under the mode the core is using at the time
			// of the call.
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10001);
			// The ID goes into the message ahead of all arguments. The same literal is passed
			// again as the last argument of RmiSend, so the two must be changed together.
			__msg.Write(rmiID);
			// Plain ints and strings go through Nettention.Proud.Marshaler, while enums, lists,
			// dictionaries and the Pkt types in later calls go through grmar.Write.
			global::Nettention.Proud.Marshaler.Write(__msg, isMatchingServer);
			global::Nettention.Proud.Marshaler.Write(__msg, ipForClient);
			global::Nettention.Proud.Marshaler.Write(__msg, portForClient);

			// The single target is wrapped in a one-element array, so this overload and the array
			// overload reach RmiSend the same way.
			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10001);
		}
			
		/// <summary>
		/// Builds the message once and hands the whole remotes array to a single RmiSend call,
		/// instead of building one message per target as repeated calls to the single-host overload
		/// would.
		/// </summary>
		public bool LoginToManagerServer(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, int isMatchingServer , string ipForClient , int portForClient )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10001);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, isMatchingServer);
			global::Nettention.Proud.Marshaler.Write(__msg, ipForClient);
			global::Nettention.Proud.Marshaler.Write(__msg, portForClient);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10001);
		}
	

		public const string RmiName_Ping = "";
		/// <summary>
		/// Call 10002 carries no payload: the message holds only the RmiID, so the ID alone is what
		/// the receiver gets.
		/// </summary>
		public bool Ping(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10002);
			__msg.Write(rmiID);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10002);
		}
			
		/// <summary>
		/// Array form of the payload-free call 10002; the same ID-only message goes to every host
		/// in remotes through one RmiSend.
		/// </summary>
		public bool Ping(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10002);
			__msg.Write(rmiID);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10002);
		}
	

		public const string RmiName_Pong = "";
		/// <summary>
		/// Call 10003 writes ip first and isMatchingServer second. That is the reverse of call
		/// 10001, which puts its isMatchingServer flag before the address, so the two layouts must
		/// not be confused when editing either one.
		/// </summary>
		public bool Pong(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , string ip , int isMatchingServer )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10003);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, ip);
			global::Nettention.Proud.Marshaler.Write(__msg, isMatchingServer);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10003);
		}
			
		/// <summary>
		/// Array form of call 10003. It keeps the same ip-then-isMatchingServer order as the
		/// single-host overload.
		/// </summary>
		public bool Pong(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, string ip , int isMatchingServer )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10003);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, ip);
			global::Nettention.Proud.Marshaler.Write(__msg, isMatchingServer);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10003);
		}
	

		public const string RmiName_MatchingRequest = "";
		/// <summary>
		/// Call 10004 writes a PktMSLoginInfo followed by a List&lt;int&gt;, both through grmar.
		/// Calls 10006 and 10008 use this exact payload layout, so only the RmiID tells the three
		/// apart on arrival.
		/// </summary>
		public bool MatchingRequest(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , PktMSLoginInfo loginInfo , System.Collections.Generic.List<int> leaderdeckinfo )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10004);
			__msg.Write(rmiID);
			// Both fields are complex types and go through grmar rather than the Proud Marshaler.
			// The list is passed to grmar as given, with no null or empty check in this method.
			grmar.Write(__msg, loginInfo);
			grmar.Write(__msg, leaderdeckinfo);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10004);
		}
			
		/// <summary>
		/// Array form of call 10004, with the same loginInfo-then-leaderdeckinfo layout.
		/// </summary>
		public bool MatchingRequest(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, PktMSLoginInfo loginInfo , System.Collections.Generic.List<int> leaderdeckinfo )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10004);
			__msg.Write(rmiID);
			grmar.Write(__msg, loginInfo);
			grmar.Write(__msg, leaderdeckinfo);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10004);
		}
	

		public const string RmiName_MatchingResult = "";
		/// <summary>
		/// Call 10005 writes four fields: a long usn through the Marshaler, an eErrorCode result
		/// and a Dictionary&lt;int,int&gt; waitingTime through grmar, and a long currentTime
		/// through the Marshaler. The serializer switches between the two writers inside one
		/// message, so both have to agree on the shared byte stream.
		/// </summary>
		public bool MatchingResult(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn , eErrorCode result , System.Collections.Generic.Dictionary<int, int> waitingTime , long currentTime )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10005);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			// The result here is the eErrorCode enum, written by grmar. Calls 10007, 10009 and
			// 10015 send their result as a plain int through the Marshaler instead, so the two
			// encodings differ on the wire.
			grmar.Write(__msg, result);
			grmar.Write(__msg, waitingTime);
			global::Nettention.Proud.Marshaler.Write(__msg, currentTime);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10005);
		}
			
		/// <summary>
		/// Array form of call 10005, with the same usn, result, waitingTime and currentTime order.
		/// </summary>
		public bool MatchingResult(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn , eErrorCode result , System.Collections.Generic.Dictionary<int, int> waitingTime , long currentTime )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10005);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			grmar.Write(__msg, result);
			grmar.Write(__msg, waitingTime);
			global::Nettention.Proud.Marshaler.Write(__msg, currentTime);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10005);
		}
	

		public const string RmiName_ChangeDeck = "";
		/// <summary>
		/// Call 10006 has the same payload as calls 10004 and 10008: a PktMSLoginInfo and then a
		/// List&lt;int&gt;. A change to this layout does not carry over to those calls.
		/// </summary>
		public bool ChangeDeck(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , PktMSLoginInfo loginInfo , System.Collections.Generic.List<int> leaderdeckinfo )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10006);
			__msg.Write(rmiID);
			grmar.Write(__msg, loginInfo);
			grmar.Write(__msg, leaderdeckinfo);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10006);
		}
			
		/// <summary>
		/// Array form of call 10006, written field for field like the single-host overload.
		/// </summary>
		public bool ChangeDeck(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, PktMSLoginInfo loginInfo , System.Collections.Generic.List<int> leaderdeckinfo )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10006);
			__msg.Write(rmiID);
			grmar.Write(__msg, loginInfo);
			grmar.Write(__msg, leaderdeckinfo);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10006);
		}
	

		public const string RmiName_ChangeDeckResult = "";
		/// <summary>
		/// Call 10007 writes a long usn, an int result and a Dictionary&lt;int,int&gt; waitingTime,
		/// in that order. Unlike call 10005, it has no currentTime field and its result is an int
		/// rather than eErrorCode.
		/// </summary>
		public bool ChangeDeckResult(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn , int result , System.Collections.Generic.Dictionary<int, int> waitingTime )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10007);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			// The int result goes through the Marshaler, not grmar as the enum result in call
			// 10005 does.
			global::Nettention.Proud.Marshaler.Write(__msg, result);
			grmar.Write(__msg, waitingTime);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10007);
		}
			
		/// <summary>
		/// Array form of call 10007.
		/// </summary>
		public bool ChangeDeckResult(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn , int result , System.Collections.Generic.Dictionary<int, int> waitingTime )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10007);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, result);
			grmar.Write(__msg, waitingTime);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10007);
		}
	

		public const string RmiName_FreeMatchingOption = "";
		/// <summary>
		/// Call 10008 reuses the PktMSLoginInfo-plus-List&lt;int&gt; layout of calls 10004 and
		/// 10006 under its own ID.
		/// </summary>
		public bool FreeMatchingOption(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , PktMSLoginInfo loginInfo , System.Collections.Generic.List<int> leaderdeckinfo )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10008);
			__msg.Write(rmiID);
			grmar.Write(__msg, loginInfo);
			grmar.Write(__msg, leaderdeckinfo);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10008);
		}
			
		/// <summary>
		/// Array form of call 10008.
		/// </summary>
		public bool FreeMatchingOption(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, PktMSLoginInfo loginInfo , System.Collections.Generic.List<int> leaderdeckinfo )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10008);
			__msg.Write(rmiID);
			grmar.Write(__msg, loginInfo);
			grmar.Write(__msg, leaderdeckinfo);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10008);
		}
	

		public const string RmiName_FreeMatchingOptionResult = "";
		/// <summary>
		/// Call 10009 carries only a long usn followed by an int result, both written through the
		/// Marshaler.
		/// </summary>
		public bool FreeMatchingOptionResult(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn , int result )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10009);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, result);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10009);
		}
			
		/// <summary>
		/// Array form of call 10009.
		/// </summary>
		public bool FreeMatchingOptionResult(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn , int result )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10009);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, result);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10009);
		}
	

		public const string RmiName_CloseUserListToMatchingServer = "";
		/// <summary>
		/// Call 10010 carries one field, a List&lt;long&gt; of usn values written through grmar.
		/// The whole list travels in one message, however many entries it has.
		/// </summary>
		public bool CloseUserListToMatchingServer(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , System.Collections.Generic.List<long> usnList )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10010);
			__msg.Write(rmiID);
			grmar.Write(__msg, usnList);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10010);
		}
			
		/// <summary>
		/// Array form of call 10010: one message holding the whole list goes to every host in
		/// remotes.
		/// </summary>
		public bool CloseUserListToMatchingServer(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<long> usnList )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10010);
			__msg.Write(rmiID);
			grmar.Write(__msg, usnList);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10010);
		}
	

		public const string RmiName_RequestCreateRoom = "";
		/// <summary>
		/// Call 10011 sends a single PktRequestCreateRoom. Its internal layout is left entirely to
		/// grmar, so this method has no say over which fields go out.
		/// </summary>
		public bool RequestCreateRoom(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , PktRequestCreateRoom createRoomInfo )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10011);
			__msg.Write(rmiID);
			grmar.Write(__msg, createRoomInfo);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10011);
		}
			
		/// <summary>
		/// Array form of call 10011.
		/// </summary>
		public bool RequestCreateRoom(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, PktRequestCreateRoom createRoomInfo )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10011);
			__msg.Write(rmiID);
			grmar.Write(__msg, createRoomInfo);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10011);
		}
	

		public const string RmiName_CreateRoomResult = "";
		/// <summary>
		/// Call 10012 writes eMatchMode through grmar, then the ulong matchIndex and uint
		/// roomNumber through the Marshaler.
		/// </summary>
		public bool CreateRoomResult(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , eMatchMode managerMatchMode , ulong matchIndex , uint roomNumber )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10012);
			__msg.Write(rmiID);
			grmar.Write(__msg, managerMatchMode);
			// The order here is matchIndex before roomNumber. Call 10013 writes roomNumber before
			// matchIndex, so these two fields cannot be copied between the methods without
			// checking the order.
			global::Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			global::Nettention.Proud.Marshaler.Write(__msg, roomNumber);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10012);
		}
			
		/// <summary>
		/// Array form of call 10012, with the mode, matchIndex, roomNumber order.
		/// </summary>
		public bool CreateRoomResult(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, eMatchMode managerMatchMode , ulong matchIndex , uint roomNumber )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10012);
			__msg.Write(rmiID);
			grmar.Write(__msg, managerMatchMode);
			global::Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			global::Nettention.Proud.Marshaler.Write(__msg, roomNumber);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10012);
		}
	

		public const string RmiName_PVPServerInfo = "";
		/// <summary>
		/// Call 10013 has the largest payload in this class: eight fields. They are a
		/// List&lt;long&gt; usnList, then string ip, int port, string uuid, eMatchMode mode, uint
		/// roomNumber, ulong matchIndex, and finally a List&lt;PktMatchUserSimpleInfo&gt;. The
		/// lists and the enum go through grmar; the rest go through the Marshaler.
		/// </summary>
		public bool PVPServerInfo(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , System.Collections.Generic.List<long> usnList , string ip , int port , string uuid , eMatchMode mode , uint roomNumber , ulong matchIndex , System.Collections.Generic.List<PktMatchUserSimpleInfo> matchedUserList )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10013);
			__msg.Write(rmiID);
			grmar.Write(__msg, usnList);
			global::Nettention.Proud.Marshaler.Write(__msg, ip);
			global::Nettention.Proud.Marshaler.Write(__msg, port);
			global::Nettention.Proud.Marshaler.Write(__msg, uuid);
			grmar.Write(__msg, mode);
			// roomNumber is written before matchIndex here, the reverse of call 10012. The
			// parameter list follows the same order, so the written order matches the signature.
			global::Nettention.Proud.Marshaler.Write(__msg, roomNumber);
			global::Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			grmar.Write(__msg, matchedUserList);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10013);
		}
			
		/// <summary>
		/// Array form of call 10013. A single message holding both lists is built once and sent to
		/// all the given hosts.
		/// </summary>
		public bool PVPServerInfo(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<long> usnList , string ip , int port , string uuid , eMatchMode mode , uint roomNumber , ulong matchIndex , System.Collections.Generic.List<PktMatchUserSimpleInfo> matchedUserList )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10013);
			__msg.Write(rmiID);
			grmar.Write(__msg, usnList);
			global::Nettention.Proud.Marshaler.Write(__msg, ip);
			global::Nettention.Proud.Marshaler.Write(__msg, port);
			global::Nettention.Proud.Marshaler.Write(__msg, uuid);
			grmar.Write(__msg, mode);
			global::Nettention.Proud.Marshaler.Write(__msg, roomNumber);
			global::Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			grmar.Write(__msg, matchedUserList);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10013);
		}
	

		public const string RmiName_MatchingCancel = "";
		/// <summary>
		/// Call 10014 carries just a long usn. Calls 10018, 10020, 10021 and 10022 share this
		/// one-long layout, so the ID is what separates them.
		/// </summary>
		public bool MatchingCancel(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10014);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10014);
		}
			
		/// <summary>
		/// Array form of call 10014.
		/// </summary>
		public bool MatchingCancel(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10014);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10014);
		}
	

		public const string RmiName_MatchingCancelResult = "";
		/// <summary>
		/// Call 10015 writes a long usn and an int result, the same layout as call 10009 under a
		/// different ID.
		/// </summary>
		public bool MatchingCancelResult(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn , int result )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10015);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, result);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10015);
		}
			
		/// <summary>
		/// Array form of call 10015.
		/// </summary>
		public bool MatchingCancelResult(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn , int result )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10015);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, result);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10015);
		}
	

		public const string RmiName_MyRoomList = "";
		/// <summary>
		/// Call 10016 sends a List&lt;PktRoomUserInfoForMatchingServer&gt; as its only field,
		/// encoded by grmar.
		/// </summary>
		public bool MyRoomList(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , System.Collections.Generic.List<PktRoomUserInfoForMatchingServer> roomUserList )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10016);
			__msg.Write(rmiID);
			grmar.Write(__msg, roomUserList);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10016);
		}
			
		/// <summary>
		/// Array form of call 10016.
		/// </summary>
		public bool MyRoomList(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, System.Collections.Generic.List<PktRoomUserInfoForMatchingServer> roomUserList )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10016);
			__msg.Write(rmiID);
			grmar.Write(__msg, roomUserList);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10016);
		}
	

		public const string RmiName_RemoveMatch = "";
		/// <summary>
		/// Call 10017 writes the ulong matchIndex first and the eMatchMode second. Call 10012
		/// writes the mode before the index, so the two calls order the same pair of fields
		/// differently.
		/// </summary>
		public bool RemoveMatch(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , ulong matchIndex , eMatchMode mode )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10017);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			grmar.Write(__msg, mode);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10017);
		}
			
		/// <summary>
		/// Array form of call 10017.
		/// </summary>
		public bool RemoveMatch(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, ulong matchIndex , eMatchMode mode )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10017);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, matchIndex);
			grmar.Write(__msg, mode);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10017);
		}
	

		public const string RmiName_RequestFindUser = "";
		/// <summary>
		/// Call 10018 has the one-long usn layout shared with calls 10014, 10020, 10021 and 10022.
		/// </summary>
		public bool RequestFindUser(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10018);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10018);
		}
			
		public bool RequestFindUser(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10018);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10018);
		}
	

		public const string RmiName_ResultFindUser = "";
		/// <summary>
		/// Call 10019 writes a long usn and then a bool isFind, both through the Marshaler.
		/// </summary>
		public bool ResultFindUser(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn , bool isFind )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10019);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, isFind);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10019);
		}
			
		/// <summary>
		/// Array form of call 10019.
		/// </summary>
		public bool ResultFindUser(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn , bool isFind )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10019);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, isFind);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10019);
		}
	

		public const string RmiName_RemoveUser = "";
		/// <summary>
		/// Call 10020: the ID followed by a single long usn.
		/// </summary>
		public bool RemoveUser(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10020);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10020);
		}
			
		public bool RemoveUser(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10020);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10020);
		}
	

		public const string RmiName_ClientLeaveFromMatchingServer = "";
		/// <summary>
		/// Call 10021: the ID followed by a single long usn, the same layout as the call above.
		/// </summary>
		public bool ClientLeaveFromMatchingServer(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10021);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10021);
		}
			
		public bool ClientLeaveFromMatchingServer(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10021);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10021);
		}
	

		public const string RmiName_MatchingStatus = "";
		/// <summary>
		/// Call 10022: the ID followed by a single long usn.
		/// </summary>
		public bool MatchingStatus(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10022);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10022);
		}
			
		public bool MatchingStatus(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10022);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10022);
		}
	

		public const string RmiName_RegionUserCountToMatchingServer = "";
		/// <summary>
		/// Call 10023 writes three ints in the order userCnt, p2p_user_cnt, relay_user_cnt. For
		/// example, 10, 6 and 4 go out as ID 10023 followed by 10, 6, 4. No check ties the first
		/// value to the other two.
		/// </summary>
		public bool RegionUserCountToMatchingServer(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , int userCnt , int p2p_user_cnt , int relay_user_cnt )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10023);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, userCnt);
			global::Nettention.Proud.Marshaler.Write(__msg, p2p_user_cnt);
			global::Nettention.Proud.Marshaler.Write(__msg, relay_user_cnt);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10023);
		}
			
		public bool RegionUserCountToMatchingServer(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, int userCnt , int p2p_user_cnt , int relay_user_cnt )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10023);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, userCnt);
			global::Nettention.Proud.Marshaler.Write(__msg, p2p_user_cnt);
			global::Nettention.Proud.Marshaler.Write(__msg, relay_user_cnt);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10023);
		}
	

		public const string RmiName_MatchingCanceled = "";
		/// <summary>
		/// Call 10024 writes a long usn and then a bool isRematch, the same long-then-bool layout
		/// as call 10019.
		/// </summary>
		public bool MatchingCanceled(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , long usn , bool isRematch )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10024);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, isRematch);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10024);
		}
			
		public bool MatchingCanceled(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, long usn , bool isRematch )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10024);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, usn);
			global::Nettention.Proud.Marshaler.Write(__msg, isRematch);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10024);
		}
	

		public const string RmiName_RequestP2PSessionCount = "";
		/// <summary>
		/// Call 10025 carries one int index through the Marshaler.
		/// </summary>
		public bool RequestP2PSessionCount(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , int index )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10025);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, index);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10025);
		}
			
		public bool RequestP2PSessionCount(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, int index )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10025);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, index);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10025);
		}
	

		public const string RmiName_ResultP2PSessionCount = "";
		/// <summary>
		/// Call 10026 writes three ints: index, p2p_user_cnt and relay_user_cnt. The last two are
		/// in the same order as in call 10023, but here they follow index instead of userCnt.
		/// </summary>
		public bool ResultP2PSessionCount(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , int index , int p2p_user_cnt , int relay_user_cnt )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10026);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, index);
			global::Nettention.Proud.Marshaler.Write(__msg, p2p_user_cnt);
			global::Nettention.Proud.Marshaler.Write(__msg, relay_user_cnt);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10026);
		}
			
		public bool ResultP2PSessionCount(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, int index , int p2p_user_cnt , int relay_user_cnt )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10026);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, index);
			global::Nettention.Proud.Marshaler.Write(__msg, p2p_user_cnt);
			global::Nettention.Proud.Marshaler.Write(__msg, relay_user_cnt);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10026);
		}
	

		public const string RmiName_PvpServerManagement = "";
		/// <summary>
		/// Call 10027 writes string ip, then int port, type and use, all through the Marshaler. The
		/// ints go out unchecked, so any range rule for type and use has to be kept by the caller
		/// or the receiver.
		/// </summary>
		public bool PvpServerManagement(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , string ip , int port , int type , int use )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10027);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, ip);
			global::Nettention.Proud.Marshaler.Write(__msg, port);
			global::Nettention.Proud.Marshaler.Write(__msg, type);
			global::Nettention.Proud.Marshaler.Write(__msg, use);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10027);
		}
			
		/// <summary>
		/// Array form of call 10027.
		/// </summary>
		public bool PvpServerManagement(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, string ip , int port , int type , int use )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10027);
			__msg.Write(rmiID);
			global::Nettention.Proud.Marshaler.Write(__msg, ip);
			global::Nettention.Proud.Marshaler.Write(__msg, port);
			global::Nettention.Proud.Marshaler.Write(__msg, type);
			global::Nettention.Proud.Marshaler.Write(__msg, use);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10027);
		}
	

		public const string RmiName_ModeExpire = "";
		/// <summary>
		/// Call 10028 writes an eMatchMode followed by a List&lt;long&gt; vecUser, both through
		/// grmar.
		/// </summary>
		public bool ModeExpire(global::Nettention.Proud.HostID remote, global::Nettention.Proud.RmiContext rmiContext , eMatchMode mode , System.Collections.Generic.List<long> vecUser )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10028);
			__msg.Write(rmiID);
			grmar.Write(__msg, mode);
			grmar.Write(__msg, vecUser);

			return RmiSend(new global::Nettention.Proud.HostID[]{remote},rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10028);
		}
			
		public bool ModeExpire(global::Nettention.Proud.HostID[] remotes, global::Nettention.Proud.RmiContext rmiContext, eMatchMode mode , System.Collections.Generic.List<long> vecUser )
		{
			global::Nettention.Proud.Message __msg = new global::Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			global::Nettention.Proud.RmiID rmiID = (global::Nettention.Proud.RmiID)(10028);
			__msg.Write(rmiID);
			grmar.Write(__msg, mode);
			grmar.Write(__msg, vecUser);

			return RmiSend(remotes,rmiContext,__msg,string.Empty, (global::Nettention.Proud.RmiID)10028);
		}
	

		public const string RmiName_First = "";
		/// <summary>
		/// Gives the base class this proxy's list of IDs by returning the array held in
		/// ManagerServerC2C.Common, rather than one built from the literals above. The IDs written
		/// by the methods here, 10001 to 10028, and that list are kept in separate places, so
		/// adding or renumbering a call means updating both.
		/// </summary>
		public override global::Nettention.Proud.RmiID[] GetRmiIDList()
		{
			return global::ManagerServerC2C.Common.RmiIDList;
		}

	}
}



#pragma warning restore 1591
