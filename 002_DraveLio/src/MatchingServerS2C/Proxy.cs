/*
 * Builds and sends the server-to-client calls of a ProudNet remote-call protocol, one outgoing
 * message kind per method pair. Each method creates a fresh Message and copies the core's
 * simple-packet setting onto it. It then writes a fixed numeric RmiID (6001 to 6009) followed by
 * its arguments in parameter order, and hands the bytes to RmiSend for delivery. Enum, dictionary
 * and list arguments are written through grmar, while strings and numbers go through Marshaler.
 * Each call has two overloads, one for a single HostID and one for an array of them, and both
 * produce identical bytes.
 */
using System;  
using Nettention.Proud;  
  
  
namespace MatchingServerS2C  
{  
    /// <summary>
    /// Inherits core and RmiSend from RmiProxy, so an instance only works once the base class has a
    /// core attached; every method reads core.IsSimplePacketMode before sending.
    /// </summary>
    class Proxy : RmiProxy  
    {  
        /// <summary>
        /// Each constant is passed as the name argument to RmiSend by its matching method,
        /// alongside the numeric RmiID that actually tags the message.
        /// </summary>
        public const string RmiName_LoginResult = "";  
        public const string RmiName_ConnectToServer = "";  
        public const string RmiName_MatchedUserList = "";  
        public const string RmiName_ChangeDeckResult = "";  
        public const string RmiName_FreeMatchingOptionResult = "";  
        public const string RmiName_MatchingCancelResult = "";  
        public const string RmiName_Pong = "";  
        public const string RmiName_CloseReason = "";  
        public const string RmiName_CheckServer = "";  
        public const string RmiName_First = "";  
          
          
          
        /// <summary>
        /// Sends RmiID 6001 with an eErrorCode, a dictionary of Int32 pairs and an Int64, in that
        /// order; the bool returned is whatever RmiSend reports.
        /// </summary>
        public bool LoginResult(HostID remote, RmiContext rmiContext,   eErrorCode result, System.Collections.Generic.Dictionary<System.Int32,System.Int32> waitingTime, System.Int64 currentTime )  
        {  
            Message __msg = new Message();  
            // The mode is read from the core on every call rather than cached, so a change to the
            // core's setting applies to the next message built.
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6001;  
            // The ID goes first so the receiver can pick the handler before reading any argument;
            // everything after it is laid out back to back with no field names.
            __msg.Write(rmiID);  
             // The enum and the dictionary are written by grmar rather than Marshaler, so that
             // helper must be able to encode both eErrorCode and Dictionary<int,int>.
             grmar.Write( __msg, result);  
             grmar.Write( __msg, waitingTime);  
             Marshaler.Write( __msg, currentTime);  
            // Wrapping the single remote in a one-element array lets both overloads share the same
            // RmiSend path.
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_LoginResult,rmiID);  
        }  
  
        /// <summary>
        /// Multicast form: the message is built once and sent to every HostID in remotes, with
        /// bytes identical to the single-remote overload.
        /// </summary>
        public bool LoginResult(HostID[] remotes, RmiContext rmiContext,   eErrorCode result, System.Collections.Generic.Dictionary<System.Int32,System.Int32> waitingTime, System.Int64 currentTime )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6001;  
            __msg.Write(rmiID);  
             grmar.Write( __msg, result);  
             grmar.Write( __msg, waitingTime);  
             Marshaler.Write( __msg, currentTime);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_LoginResult,rmiID);  
        }  
  
  
  
         /// <summary>
         /// Sends RmiID 6002 carrying an address, a port, a room number, a match index and a
         /// string, for example ID 6002 then ip, port, roomNumber, matchIndex and uuid in exactly
         /// this sequence.
         /// </summary>
         public bool ConnectToServer(HostID remote, RmiContext rmiContext,  System.String ip, System.Int32 port, System.UInt32 roomNumber, System.UInt64 matchIndex, System.String uuid )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6002;  
            __msg.Write(rmiID);  
             // Swapping any two of these writes would misalign every later field for a reader that
             // expects this order, since the fields carry no tags.
             Marshaler.Write( __msg, ip);  
             Marshaler.Write( __msg, port);  
             Marshaler.Write( __msg, roomNumber);  
             Marshaler.Write( __msg, matchIndex);  
             Marshaler.Write( __msg, uuid);  
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_ConnectToServer,rmiID);  
        }  
  
        public bool ConnectToServer(HostID[] remotes, RmiContext rmiContext,  System.String ip, System.Int32 port, System.UInt32 roomNumber, System.UInt64 matchIndex, System.String uuid )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6002;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, ip);  
             Marshaler.Write( __msg, port);  
             Marshaler.Write( __msg, roomNumber);  
             Marshaler.Write( __msg, matchIndex);  
             Marshaler.Write( __msg, uuid);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_ConnectToServer,rmiID);  
        }  
  
  
  
        /// <summary>
        /// Sends RmiID 6003 with a single list of PktMatchUserSimpleInfo entries, encoded entirely
        /// by grmar.
        /// </summary>
        public bool MatchedUserList(HostID remote, RmiContext rmiContext,  System.Collections.Generic.List<PktMatchUserSimpleInfo> userList )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6003;  
            __msg.Write(rmiID);  
             grmar.Write( __msg, userList);  
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_MatchedUserList,rmiID);  
        }  
  
        public bool MatchedUserList(HostID[] remotes, RmiContext rmiContext,  System.Collections.Generic.List<PktMatchUserSimpleInfo> userList )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6003;  
            __msg.Write(rmiID);  
             grmar.Write( __msg, userList);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_MatchedUserList,rmiID);  
        }  
  
  
  
        /// <summary>
        /// Sends RmiID 6004; unlike LoginResult, the result here is a plain Int32 written by
        /// Marshaler, followed by the same kind of Int32-to-Int32 dictionary written by grmar.
        /// </summary>
        public bool ChangeDeckResult(HostID remote, RmiContext rmiContext,  System.Int32 result, System.Collections.Generic.Dictionary<System.Int32,System.Int32> waitingTime )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6004;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, result);  
             grmar.Write( __msg, waitingTime);  
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_ChangeDeckResult,rmiID);  
        }  
  
        public bool ChangeDeckResult(HostID[] remotes, RmiContext rmiContext,  System.Int32 result, System.Collections.Generic.Dictionary<System.Int32,System.Int32> waitingTime )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6004;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, result);  
             grmar.Write( __msg, waitingTime);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_ChangeDeckResult,rmiID);  
        }  
  
  
  
        /// <summary>
        /// Sends RmiID 6005 with one Int32 result and nothing else.
        /// </summary>
        public bool FreeMatchingOptionResult(HostID remote, RmiContext rmiContext,  System.Int32 result )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6005;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, result);  
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_FreeMatchingOptionResult,rmiID);  
        }  
  
        public bool FreeMatchingOptionResult(HostID[] remotes, RmiContext rmiContext,  System.Int32 result )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6005;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, result);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_FreeMatchingOptionResult,rmiID);  
        }  
  
  
  
        /// <summary>
        /// Sends RmiID 6006 with the same one-Int32 body as 6005, so a receiver can tell the two
        /// apart only by the ID written first.
        /// </summary>
        public bool MatchingCancelResult(HostID remote, RmiContext rmiContext,  System.Int32 result )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6006;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, result);  
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_MatchingCancelResult,rmiID);  
        }  
  
        public bool MatchingCancelResult(HostID[] remotes, RmiContext rmiContext,  System.Int32 result )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6006;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, result);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_MatchingCancelResult,rmiID);  
        }  
  
  
  
        /// <summary>
        /// Sends RmiID 6007 with two doubles followed by an Int32 key, written in parameter order.
        /// </summary>
        public bool Pong(HostID remote, RmiContext rmiContext,  System.Double lastPingSec, System.Double recentPingSec, System.Int32 clientKey )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6007;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, lastPingSec);  
             Marshaler.Write( __msg, recentPingSec);  
             Marshaler.Write( __msg, clientKey);  
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_Pong,rmiID);  
        }  
  
        public bool Pong(HostID[] remotes, RmiContext rmiContext,  System.Double lastPingSec, System.Double recentPingSec, System.Int32 clientKey )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6007;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, lastPingSec);  
             Marshaler.Write( __msg, recentPingSec);  
             Marshaler.Write( __msg, clientKey);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_Pong,rmiID);  
        }  
  
  
  
        /// <summary>
        /// Sends RmiID 6008 with a single eErrorCode, written through grmar like the LoginResult
        /// result field.
        /// </summary>
        public bool CloseReason(HostID remote, RmiContext rmiContext,   eErrorCode reason )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6008;  
            __msg.Write(rmiID);  
             grmar.Write( __msg, reason);  
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_CloseReason,rmiID);  
        }  
  
        public bool CloseReason(HostID[] remotes, RmiContext rmiContext,   eErrorCode reason )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6008;  
            __msg.Write(rmiID);  
             grmar.Write( __msg, reason);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_CloseReason,rmiID);  
        }  
  
  
  
        /// <summary>
        /// Sends RmiID 6009; its last three fields have the same types and order as the Pong body,
        /// preceded by two Int32 counts, so the body is 4 + 4 + 8 + 8 + 4 = 28 bytes of values if
        /// each is written at its natural size.
        /// </summary>
        public bool CheckServer(HostID remote, RmiContext rmiContext,  System.Int32 currentUserCount, System.Int32 maxUserCount, System.Double lastPingSec, System.Double recentPingSec, System.Int32 clientKey )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6009;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, currentUserCount);  
             Marshaler.Write( __msg, maxUserCount);  
             Marshaler.Write( __msg, lastPingSec);  
             Marshaler.Write( __msg, recentPingSec);  
             Marshaler.Write( __msg, clientKey);  
            return RmiSend(new HostID[]{remote},rmiContext, __msg,RmiName_CheckServer,rmiID);  
        }  
  
        public bool CheckServer(HostID[] remotes, RmiContext rmiContext,  System.Int32 currentUserCount, System.Int32 maxUserCount, System.Double lastPingSec, System.Double recentPingSec, System.Int32 clientKey )  
        {  
            Message __msg = new Message();  
            __msg.SimplePacketMode = core.IsSimplePacketMode();  
            RmiID rmiID = (RmiID)6009;  
            __msg.Write(rmiID);  
             Marshaler.Write( __msg, currentUserCount);  
             Marshaler.Write( __msg, maxUserCount);  
             Marshaler.Write( __msg, lastPingSec);  
             Marshaler.Write( __msg, recentPingSec);  
             Marshaler.Write( __msg, clientKey);  
            return RmiSend(remotes,rmiContext, __msg,RmiName_CheckServer,rmiID);  
        }  
  
  
        /// <summary>
        /// Reports the IDs this proxy handles by returning the shared
        /// MatchingServerS2C.Common.RmiIDList, so that list and the IDs hard-coded above must stay
        /// in step.
        /// </summary>
        public override RmiID[] GetRmiIDList() {  
            return MatchingServerS2C.Common.RmiIDList;  
        }  
    }  
}  
