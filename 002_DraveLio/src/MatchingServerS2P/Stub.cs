/*
 * Receives the three server-to-peer calls and routes each one to a delegate field that the host
 * code assigns. ProcessReceivedMessage reads the leading RmiID and hands the message to a per-call
 * method. That method builds an RmiContext from the received packet, reads the arguments in the
 * order the Proxy wrote them, and checks the read. It then optionally logs and profiles the call,
 * and invokes the matching delegate. Each handler delegate defaults to returning false, so a call
 * arriving before its handler is assigned raises the not-implemented warning.
 */
namespace MatchingServerS2P
{
    using Nettention.Proud;

    /// <summary>
    /// Handlers are attached by assigning the public delegate fields at the bottom of the class,
    /// not by overriding methods.
    /// </summary>
    internal class Stub : global::Nettention.Proud.RmiStub
    {
        public const string RmiName_Authorized = "";
        public const string RmiName_CreateRoom = "";
        public const string RmiName_RemoveUsn = "";
        public const string RmiName_First = "";

        /// <summary>
        /// Each handler returns true to show it handled the call; false makes the stub show the
        /// not-implemented warning.
        /// </summary>
        public delegate bool AuthorizedDelegate(HostID remote, RmiContext rmiContext);
        public delegate bool CreateRoomDelegate(HostID remote, RmiContext rmiContext, ulong matchIndex, System.Collections.Generic.List<PktMatchingInfo> darkUserList, System.Collections.Generic.List<PktMatchingInfo> lightUserList, int levelId, int stageId, int mode);
        public delegate bool RemoveUsnDelegate(HostID remote, RmiContext rmiContext, long usn);

        public override RmiID[] GetRmiIDList
        {
            get
            {
                return Common.RmiIDList;
            }
        }
        /// <summary>
        /// Returns true only when the leading ID matches one of the three calls here; otherwise it
        /// returns false and leaves the read offset where it was found.
        /// </summary>
        public override bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag)
        {
            HostID remote = pa.RemoteHostID;

            // A message from HostID_None only raises a warning here; it is still parsed and
            // dispatched.
            if (remote==HostID.HostID_None)
                ShowUnknownHostIDWarning(remote);

            Message __msg = pa.ReadOnlyMessage;
            // The read offset is saved so it can be restored whenever this stub does not take the
            // message.
            int __msgPosOldReadOffset = __msg.ReadOffset;

            RmiID rmiID=RmiID.RmiID_None;
            // If even the RmiID cannot be read, the code below restores the offset and returns
            // false.
            if (__msg.Read(ref rmiID))
            {
                switch(rmiID)
                {
                    case Common.Authorized:
                        ProcessReceivedMessage_Authorized(__msg, pa, hostTag, remote);
                        break;
                    case Common.CreateRoom:
                        ProcessReceivedMessage_CreateRoom(__msg, pa, hostTag, remote);
                        break;
                    case Common.RemoveUsn:
                        ProcessReceivedMessage_RemoveUsn(__msg, pa, hostTag, remote);
                        break;
                    default:
                        // An ID that belongs to another stub rewinds the offset so the message
                        // reaches the next reader unchanged.
                        __msg.ReadOffset = __msgPosOldReadOffset;
                        return false;
                }
                return true;
            }

            __msg.ReadOffset = __msgPosOldReadOffset;
            return false;
        }

        /// <summary>
        /// Authorized has no arguments, so only the context is built before the read check.
        /// </summary>
        private void ProcessReceivedMessage_Authorized(Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, HostID remote)
        {
            // The context copies the sender, relay flag, host tag and encryption and compression
            // modes from the received packet, so the handler can see how the call arrived.
            RmiContext rmiContext = new RmiContext();
            rmiContext.sentFrom = pa.RemoteHostID;
            rmiContext.relayed = pa.IsRelayed;
            rmiContext.hostTag = hostTag;
            rmiContext.encryptMode = pa.EncryptMode;
            rmiContext.compressMode = pa.CompressMode;

            // Called after all arguments are read and before the handler runs.
            core.PostCheckReadMessage(__msg, string.Empty);

            // The log string stays empty because this call has no arguments to list.
            if(enableNotifyCallFromStub)
            {
                string logMsg = string.Empty;
                NotifyCallFromStub(Common.Authorized, RmiName_Authorized, logMsg);
            }

            // The before-summary is sent only when stub profiling is on, and an after-summary
            // follows the handler call below.
            if(enableStubProfiling)
            {
                BeforeRmiSummary summary=new BeforeRmiSummary();
                summary.rmiID=Common.Authorized;
                summary.rmiName="";
                summary.hostID=remote;
                summary.hostTag=hostTag;
                BeforeRmiInvocation.Invoke(summary);
            }
            // The timestamp is taken just before the handler runs, so elapsedTime below covers
            // only the handler call.
            long __ncallEndTime = PreciseCurrentTime.GetTimeMs();
            // Invokes the Authorized delegate field; the default field returns false and so
            // triggers the warning.
            if(!Authorized( remote, rmiContext))
            {
                core.ShowNotImplementedRmiWarning(string.Empty);
            }
            if(enableStubProfiling)
            {
                AfterRmiSummary summary=new AfterRmiSummary();
                summary.rmiID=Common.Authorized;
                summary.rmiName="";
                summary.hostID=remote;
                summary.hostTag=hostTag;
                // Elapsed milliseconds equal the time now minus the stamp taken before the
                // handler; for example, a stamp of 1000 and a current time of 1012 give 12.
                summary.elapsedTime=PreciseCurrentTime.GetTimeMs()-__ncallEndTime;
                AfterRmiInvocation.Invoke(summary);
            }

        }
        /// <summary>
        /// Reads the six CreateRoom arguments in the same order that Proxy.CreateRoom wrote them.
        /// </summary>
        private void ProcessReceivedMessage_CreateRoom(Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, HostID remote)
        {
            RmiContext rmiContext = new RmiContext();
            rmiContext.sentFrom = pa.RemoteHostID;
            rmiContext.relayed = pa.IsRelayed;
            rmiContext.hostTag = hostTag;
            rmiContext.encryptMode = pa.EncryptMode;
            rmiContext.compressMode = pa.CompressMode;

                // If these reads were reordered relative to the Proxy, each value would be decoded
                // from the wrong bytes.
                ulong matchIndex;
                Nettention.Proud.Marshaler.Read(__msg, out matchIndex);
                System.Collections.Generic.List<PktMatchingInfo> darkUserList;
                grmar.Read(__msg, out darkUserList);
                System.Collections.Generic.List<PktMatchingInfo> lightUserList;
                grmar.Read(__msg, out lightUserList);
                int levelId;
                Nettention.Proud.Marshaler.Read(__msg, out levelId);
                int stageId;
                Nettention.Proud.Marshaler.Read(__msg, out stageId);
                int mode;
                Nettention.Proud.Marshaler.Read(__msg, out mode);

            // Checks the read message after the last argument has been consumed.
            core.PostCheckReadMessage(__msg, string.Empty);

            // Every argument is appended followed by a comma, so the log string ends with a
            // trailing comma.
            if(enableNotifyCallFromStub)
            {
                string logMsg = string.Empty;
                logMsg += matchIndex.ToString() + ",";
                logMsg += darkUserList.ToString() + ",";
                logMsg += lightUserList.ToString() + ",";
                logMsg += levelId.ToString() + ",";
                logMsg += stageId.ToString() + ",";
                logMsg += mode.ToString() + ",";
                NotifyCallFromStub(Common.CreateRoom, RmiName_CreateRoom, logMsg);
            }

            if(enableStubProfiling)
            {
                BeforeRmiSummary summary=new BeforeRmiSummary();
                summary.rmiID=Common.CreateRoom;
                summary.rmiName="";
                summary.hostID=remote;
                summary.hostTag=hostTag;
                BeforeRmiInvocation.Invoke(summary);
            }
            long __ncallEndTime = PreciseCurrentTime.GetTimeMs();
            // The darkUserList and lightUserList read above are passed straight to the handler.
            if(!CreateRoom( remote, rmiContext, matchIndex, darkUserList, lightUserList, levelId, stageId, mode))
            {
                core.ShowNotImplementedRmiWarning(string.Empty);
            }
            if(enableStubProfiling)
            {
                AfterRmiSummary summary=new AfterRmiSummary();
                summary.rmiID=Common.CreateRoom;
                summary.rmiName="";
                summary.hostID=remote;
                summary.hostTag=hostTag;
                summary.elapsedTime=PreciseCurrentTime.GetTimeMs()-__ncallEndTime;
                AfterRmiInvocation.Invoke(summary);
            }

        }
        /// <summary>
        /// The single long usn is read before the read check and the handler call.
        /// </summary>
        private void ProcessReceivedMessage_RemoveUsn(Message __msg, global::Nettention.Proud.ReceivedMessage pa, object hostTag, HostID remote)
        {
            RmiContext rmiContext = new RmiContext();
            rmiContext.sentFrom = pa.RemoteHostID;
            rmiContext.relayed = pa.IsRelayed;
            rmiContext.hostTag = hostTag;
            rmiContext.encryptMode = pa.EncryptMode;
            rmiContext.compressMode = pa.CompressMode;

                long usn;
                Nettention.Proud.Marshaler.Read(__msg, out usn);

            core.PostCheckReadMessage(__msg, string.Empty);

            if(enableNotifyCallFromStub)
            {
                string logMsg = string.Empty;
                logMsg += usn.ToString() + ",";
                NotifyCallFromStub(Common.RemoveUsn, RmiName_RemoveUsn, logMsg);
            }

            if(enableStubProfiling)
            {
                BeforeRmiSummary summary=new BeforeRmiSummary();
                summary.rmiID=Common.RemoveUsn;
                summary.rmiName="";
                summary.hostID=remote;
                summary.hostTag=hostTag;
                BeforeRmiInvocation.Invoke(summary);
            }
            long __ncallEndTime = PreciseCurrentTime.GetTimeMs();
            // Invokes the RemoveUsn delegate field with the decoded usn.
            if(!RemoveUsn( remote, rmiContext, usn))
            {
                core.ShowNotImplementedRmiWarning(string.Empty);
            }
            if(enableStubProfiling)
            {
                AfterRmiSummary summary=new AfterRmiSummary();
                summary.rmiID=Common.RemoveUsn;
                summary.rmiName="";
                summary.hostID=remote;
                summary.hostTag=hostTag;
                summary.elapsedTime=PreciseCurrentTime.GetTimeMs()-__ncallEndTime;
                AfterRmiInvocation.Invoke(summary);
            }

        }

        /// <summary>
        /// Both profiling hooks start as empty lambdas, so Invoke has a target even when no
        /// listener is attached.
        /// </summary>
        public AfterRmiInvocationDelegate AfterRmiInvocation = (AfterRmiSummary summary) => { };
        public BeforeRmiInvocationDelegate BeforeRmiInvocation = (BeforeRmiSummary summary) => { };
        /// <summary>
        /// The three handler fields default to returning false, which makes their dispatch methods
        /// show the not-implemented warning until real handlers are assigned.
        /// </summary>
        public AuthorizedDelegate Authorized = (HostID remote, RmiContext rmiContext ) => { return false; };
        public CreateRoomDelegate CreateRoom = (HostID remote, RmiContext rmiContext, ulong matchIndex, System.Collections.Generic.List<PktMatchingInfo> darkUserList, System.Collections.Generic.List<PktMatchingInfo> lightUserList, int levelId, int stageId, int mode ) => { return false; };
        public RemoveUsnDelegate RemoveUsn = (HostID remote, RmiContext rmiContext, long usn ) => { return false; };
    } // class Stub
} // namespace
