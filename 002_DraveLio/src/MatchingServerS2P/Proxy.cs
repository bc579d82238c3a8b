/*
 * Sends the three server-to-peer calls: Authorized, CreateRoom and RemoveUsn. Each call has two
 * overloads, one for a single HostID and one for an array of them. Both overloads build a fresh
 * Message, write the call's RmiID first and then each argument in a fixed order, and pass the
 * result to RmiSend. The Stub in this namespace reads the same fields back in the same order, so
 * an added, removed or reordered argument has to be changed on both sides together.
 */
namespace MatchingServerS2P
{
    using Nettention.Proud;

    /// <summary>
    /// Each overload returns whatever RmiSend returns for the finished message.
    /// </summary>
    internal class Proxy : global::Nettention.Proud.RmiProxy
    {
        public const string RmiName_Authorized = "";
        public const string RmiName_CreateRoom = "";
        public const string RmiName_RemoveUsn = "";
        public const string RmiName_First = "";


        /// <summary>
        /// Carries no arguments, so the message holds only the Authorized ID.
        /// </summary>
        public bool Authorized(HostID remote, RmiContext rmiContext)
        {
            Message __msg = new Message();
            // Copies the core's simple-packet setting onto each message before anything is written
            // to it.
            __msg.SimplePacketMode = core.IsSimplePacketMode();
            RmiID rmiID = Common.Authorized;
            __msg.Write(rmiID);

            // The single remote is wrapped in a one-element array so that both overloads share the
            // same send path.
            return RmiSend(new HostID[]{ remote }, rmiContext, __msg, string.Empty, Common.Authorized);
        }

        public bool Authorized(HostID[] remotes, RmiContext rmiContext)
        {
            Message __msg = new Message();
            __msg.SimplePacketMode = core.IsSimplePacketMode();
            RmiID rmiID = Common.Authorized;
            __msg.Write(rmiID);

            return RmiSend(remotes, rmiContext, __msg, string.Empty, Common.Authorized);
        }

        /// <summary>
        /// The write order here is matchIndex, darkUserList, lightUserList, levelId, stageId, then
        /// mode, and Stub.ProcessReceivedMessage_CreateRoom reads them in exactly that order.
        /// </summary>
        public bool CreateRoom(HostID remote, RmiContext rmiContext, ulong matchIndex, System.Collections.Generic.List<PktMatchingInfo> darkUserList, System.Collections.Generic.List<PktMatchingInfo> lightUserList, int levelId, int stageId, int mode)
        {
            Message __msg = new Message();
            __msg.SimplePacketMode = core.IsSimplePacketMode();
            RmiID rmiID = Common.CreateRoom;
            __msg.Write(rmiID);
            Nettention.Proud.Marshaler.Write(__msg, matchIndex);
            // The PktMatchingInfo lists go through grmar.Write, while the scalar fields go through
            // Nettention.Proud.Marshaler.
            grmar.Write(__msg, darkUserList);
            grmar.Write(__msg, lightUserList);
            Nettention.Proud.Marshaler.Write(__msg, levelId);
            Nettention.Proud.Marshaler.Write(__msg, stageId);
            Nettention.Proud.Marshaler.Write(__msg, mode);

            return RmiSend(new HostID[]{ remote }, rmiContext, __msg, string.Empty, Common.CreateRoom);
        }

        /// <summary>
        /// Multicast form: it writes the same fields in the same order and sends one message to
        /// every host in remotes.
        /// </summary>
        public bool CreateRoom(HostID[] remotes, RmiContext rmiContext, ulong matchIndex, System.Collections.Generic.List<PktMatchingInfo> darkUserList, System.Collections.Generic.List<PktMatchingInfo> lightUserList, int levelId, int stageId, int mode)
        {
            Message __msg = new Message();
            __msg.SimplePacketMode = core.IsSimplePacketMode();
            RmiID rmiID = Common.CreateRoom;
            __msg.Write(rmiID);
            Nettention.Proud.Marshaler.Write(__msg, matchIndex);
            grmar.Write(__msg, darkUserList);
            grmar.Write(__msg, lightUserList);
            Nettention.Proud.Marshaler.Write(__msg, levelId);
            Nettention.Proud.Marshaler.Write(__msg, stageId);
            Nettention.Proud.Marshaler.Write(__msg, mode);

            return RmiSend(remotes, rmiContext, __msg, string.Empty, Common.CreateRoom);
        }

        /// <summary>
        /// The message carries the ID followed by a single long usn.
        /// </summary>
        public bool RemoveUsn(HostID remote, RmiContext rmiContext, long usn)
        {
            Message __msg = new Message();
            __msg.SimplePacketMode = core.IsSimplePacketMode();
            RmiID rmiID = Common.RemoveUsn;
            __msg.Write(rmiID);
            Nettention.Proud.Marshaler.Write(__msg, usn);

            return RmiSend(new HostID[]{ remote }, rmiContext, __msg, string.Empty, Common.RemoveUsn);
        }

        public bool RemoveUsn(HostID[] remotes, RmiContext rmiContext, long usn)
        {
            Message __msg = new Message();
            __msg.SimplePacketMode = core.IsSimplePacketMode();
            RmiID rmiID = Common.RemoveUsn;
            __msg.Write(rmiID);
            Nettention.Proud.Marshaler.Write(__msg, usn);

            return RmiSend(remotes, rmiContext, __msg, string.Empty, Common.RemoveUsn);
        }

        /// <summary>
        /// Returns the shared static array from Common, not a copy of it.
        /// </summary>
        public override RmiID[] GetRmiIDList()
        {
            return Common.RmiIDList;
        }
    } // class Proxy
} // namespace
