/*
 * Defines three server-to-client remote calls: Common holds their ids, Proxy turns a call into a
 * Message and sends it, and Stub reads an incoming Message and hands its arguments to a delegate
 * the caller can replace. Each message carries its RmiID first and then the arguments in parameter
 * order, so Proxy's write order and Stub's read order must stay in step.
 * Stub.ProcessReceivedMessage reads the id and routes it to a private handler. When the id cannot
 * be read or is not one of the three, it restores the read offset and returns false. Each handler
 * decodes the arguments and then calls core.PostCheckReadMessage. It may notify and profile the
 * call before invoking the delegate, whose default returns false and so triggers a not-implemented
 * warning.
 */
namespace BuddyServerS2C
{
    using Nettention.Proud;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Ids shared by Proxy and Stub; their method bodies and the dispatch switch repeat these
    /// values as literals, so changing one here means changing every matching literal too.
    /// </summary>
    internal class Common
    {
        public const RmiID LoginResult = (RmiID) 0x5655;
        public const RmiID CloseReason = (RmiID) 0x5656;
        public const RmiID SendBuddyState = (RmiID) 0x5657;
        /// <summary>
        /// Both GetRmiIDList overrides return this public static array itself, so replacing an
        /// element here changes what Proxy and Stub both report.
        /// </summary>
        public static RmiID[] RmiIDList = new RmiID[] { (RmiID) 0x5655, (RmiID) 0x5656, (RmiID) 0x5657 };
    }

    /// <summary>
    /// Sending side: every method builds one Message, writes the id and then the arguments, and
    /// passes it to RmiSend; each call has a single-host and a multi-host overload that differ only
    /// in the target array.
    /// </summary>
    internal class Proxy : RmiProxy
    {
        public bool CloseReason(HostID remote, RmiContext rmiContext, eErrorCode reason)
        {
            // The message takes the core's current simple-packet setting.
            Message msg = new Message {
                SimplePacketMode = base.core.IsSimplePacketMode()
            };
            RmiID rmiID = (RmiID) 0x5656;
            // The id goes first because Stub.ProcessReceivedMessage reads it before anything else
            // to choose the handler.
            msg.Write(rmiID);
            grmar.Write(msg, reason);
            // The single-host overload wraps remote in a one-element array and returns RmiSend's
            // bool unchanged.
            return base.RmiSend(new HostID[] { remote }, rmiContext, msg, string.Empty, (RmiID) 0x5656);
        }

        public bool CloseReason(HostID[] remotes, RmiContext rmiContext, eErrorCode reason)
        {
            Message msg = new Message {
                SimplePacketMode = base.core.IsSimplePacketMode()
            };
            RmiID rmiID = (RmiID) 0x5656;
            msg.Write(rmiID);
            grmar.Write(msg, reason);
            return base.RmiSend(remotes, rmiContext, msg, string.Empty, (RmiID) 0x5656);
        }

        public override RmiID[] GetRmiIDList() => 
            Common.RmiIDList;

        public bool LoginResult(HostID remote, RmiContext rmiContext, eErrorCode result)
        {
            Message msg = new Message {
                SimplePacketMode = base.core.IsSimplePacketMode()
            };
            RmiID rmiID = (RmiID) 0x5655;
            msg.Write(rmiID);
            grmar.Write(msg, result);
            return base.RmiSend(new HostID[] { remote }, rmiContext, msg, string.Empty, (RmiID) 0x5655);
        }

        public bool LoginResult(HostID[] remotes, RmiContext rmiContext, eErrorCode result)
        {
            Message msg = new Message {
                SimplePacketMode = base.core.IsSimplePacketMode()
            };
            RmiID rmiID = (RmiID) 0x5655;
            msg.Write(rmiID);
            grmar.Write(msg, result);
            return base.RmiSend(remotes, rmiContext, msg, string.Empty, (RmiID) 0x5655);
        }

        public bool SendBuddyState(HostID remote, RmiContext rmiContext, long usn, eBuddyStatus state)
        {
            Message msg = new Message {
                SimplePacketMode = base.core.IsSimplePacketMode()
            };
            RmiID rmiID = (RmiID) 0x5657;
            msg.Write(rmiID);
            // usn is written before state, and ProcessReceivedMessage_SendBuddyState reads them in
            // that order; swapping either side would misread both values.
            Marshaler.Write(msg, usn);
            grmar.Write(msg, state);
            return base.RmiSend(new HostID[] { remote }, rmiContext, msg, string.Empty, (RmiID) 0x5657);
        }

        public bool SendBuddyState(HostID[] remotes, RmiContext rmiContext, long usn, eBuddyStatus state)
        {
            Message msg = new Message {
                SimplePacketMode = base.core.IsSimplePacketMode()
            };
            RmiID rmiID = (RmiID) 0x5657;
            msg.Write(rmiID);
            Marshaler.Write(msg, usn);
            grmar.Write(msg, state);
            return base.RmiSend(remotes, rmiContext, msg, string.Empty, (RmiID) 0x5657);
        }

        public const string RmiName_LoginResult = "";
        public const string RmiName_CloseReason = "";
        public const string RmiName_SendBuddyState = "";
        public const string RmiName_First = "";
    }

    /// <summary>
    /// Receiving side: a caller assigns the public delegate fields to handle each call, and the two
    /// invocation hooks run only while stub profiling is enabled.
    /// </summary>
    internal class Stub : RmiStub
    {
        public const string RmiName_LoginResult = "";
        public const string RmiName_CloseReason = "";
        public const string RmiName_SendBuddyState = "";
        public const string RmiName_First = "";

        /// <summary>
        /// Empty default hooks, so the profiling calls have something to invoke until a caller
        /// assigns its own.
        /// </summary>
        public RmiStub.AfterRmiInvocationDelegate AfterRmiInvocation = delegate (AfterRmiSummary summary) {
        };
        public RmiStub.BeforeRmiInvocationDelegate BeforeRmiInvocation = delegate (BeforeRmiSummary summary) {
        };
        /// <summary>
        /// The default returns false, which makes the handler show a not-implemented warning; an
        /// assigned handler returns true once it has handled the call.
        /// </summary>
        public Stub.CloseReasonDelegate CloseReason = delegate (HostID remote, RmiContext rmiContext, eErrorCode reason) {
            return false;
        };

        /// <summary>
        /// Returns true when the message carried one of the three ids and was passed to its
        /// handler, whatever that handler's delegate returned; otherwise it returns false with the
        /// read offset back at its value on entry.
        /// </summary>
        public override bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag)
        {
            HostID remote = pa.RemoteHostID;
            // A missing sender only produces a warning; processing continues with HostID_None as
            // remote.
            if (remote == HostID.HostID_None)
            {
                base.ShowUnknownHostIDWarning(remote);
            }
            Message readOnlyMessage = pa.ReadOnlyMessage;
            // Saved so the id read can be undone if the message is not one this stub handles.
            int readOffset = readOnlyMessage.ReadOffset;
            RmiID id = 0;
            if (!readOnlyMessage.Read(ref id))
            {
                // Too short to hold an id: rewind and report the message as not handled.
                readOnlyMessage.ReadOffset = readOffset;
                return false;
            }
            // For example, an id of 0x5656 is routed to the CloseReason handler and the method
            // returns true.
            switch (id)
            {
                case (RmiID) 0x5655:
                    this.ProcessReceivedMessage_LoginResult(readOnlyMessage, pa, hostTag, remote);
                    return true;

                case (RmiID) 0x5656:
                    this.ProcessReceivedMessage_CloseReason(readOnlyMessage, pa, hostTag, remote);
                    return true;

                case (RmiID) 0x5657:
                    this.ProcessReceivedMessage_SendBuddyState(readOnlyMessage, pa, hostTag, remote);
                    return true;
            }
            // Unknown id: rewind so the caller gets the message back unread.
            readOnlyMessage.ReadOffset = readOffset;
            return false;
        }

        /// <summary>
        /// Decodes the reason, then runs notification, the before hook, the delegate and the after
        /// hook in that order; the other two handlers follow the same sequence.
        /// </summary>
        private void ProcessReceivedMessage_CloseReason(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
        {
            // Context passed to the delegate, built from the received message's sender, relay
            // flag, encryption and compression modes, plus hostTag.
            RmiContext rmiContext = new RmiContext {
                sentFrom = pa.RemoteHostID,
                relayed = pa.IsRelayed,
                hostTag = hostTag,
                encryptMode = pa.EncryptMode,
                compressMode = pa.CompressMode
            };
            // All arguments are read before PostCheckReadMessage, so that call sees the message
            // after its last field.
            grmar.Read(__msg, out eErrorCode code);
            this.core.PostCheckReadMessage(__msg, string.Empty);
            if (this.enableNotifyCallFromStub)
            {
                string parameters = string.Empty;
                parameters = parameters + code.ToString() + ",";
                this.NotifyCallFromStub((RmiID) 0x5656, string.Empty, parameters);
            }
            if (this.enableStubProfiling)
            {
                // BeforeRmiInvocation runs before the timestamp is taken, so its own time is not
                // counted in elapsedTime.
                BeforeRmiSummary summary2 = new BeforeRmiSummary {
                    rmiID = (RmiID) 0x5656,
                    rmiName = "",
                    hostID = remote,
                    hostTag = hostTag
                };
                this.BeforeRmiInvocation(summary2);
            }
            // Millisecond timestamp taken just before the delegate, so elapsedTime covers only the
            // handler call.
            long timeMs = PreciseCurrentTime.GetTimeMs();
            if (!this.CloseReason(remote, rmiContext, code))
            {
                this.core.ShowNotImplementedRmiWarning("");
            }
            if (this.enableStubProfiling)
            {
                // elapsedTime is the delegate's run time in ms; a start of 1000 and an end of 1012
                // gives 12.
                AfterRmiSummary summary3 = new AfterRmiSummary {
                    rmiID = (RmiID) 0x5656,
                    rmiName = "",
                    hostID = remote,
                    hostTag = hostTag,
                    elapsedTime = PreciseCurrentTime.GetTimeMs() - timeMs
                };
                this.AfterRmiInvocation(summary3);
            }
        }

        /// <summary>
        /// Same sequence as the CloseReason handler, with one eErrorCode argument and the
        /// LoginResult delegate.
        /// </summary>
        private void ProcessReceivedMessage_LoginResult(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
        {
            RmiContext rmiContext = new RmiContext {
                sentFrom = pa.RemoteHostID,
                relayed = pa.IsRelayed,
                hostTag = hostTag,
                encryptMode = pa.EncryptMode,
                compressMode = pa.CompressMode
            };
            grmar.Read(__msg, out eErrorCode code);
            this.core.PostCheckReadMessage(__msg, string.Empty);
            if (this.enableNotifyCallFromStub)
            {
                string parameters = string.Empty;
                parameters = parameters + code.ToString() + ",";
                this.NotifyCallFromStub((RmiID) 0x5655, string.Empty, parameters);
            }
            if (this.enableStubProfiling)
            {
                BeforeRmiSummary summary2 = new BeforeRmiSummary {
                    rmiID = (RmiID) 0x5655,
                    rmiName = "",
                    hostID = remote,
                    hostTag = hostTag
                };
                this.BeforeRmiInvocation(summary2);
            }
            long timeMs = PreciseCurrentTime.GetTimeMs();
            if (!this.LoginResult(remote, rmiContext, code))
            {
                this.core.ShowNotImplementedRmiWarning("");
            }
            if (this.enableStubProfiling)
            {
                AfterRmiSummary summary3 = new AfterRmiSummary {
                    rmiID = (RmiID) 0x5655,
                    rmiName = "",
                    hostID = remote,
                    hostTag = hostTag,
                    elapsedTime = PreciseCurrentTime.GetTimeMs() - timeMs
                };
                this.AfterRmiInvocation(summary3);
            }
        }

        /// <summary>
        /// Reads the long usn and then the status, matching the Proxy's write order, before calling
        /// the SendBuddyState delegate.
        /// </summary>
        private void ProcessReceivedMessage_SendBuddyState(Message __msg, ReceivedMessage pa, object hostTag, HostID remote)
        {
            RmiContext rmiContext = new RmiContext {
                sentFrom = pa.RemoteHostID,
                relayed = pa.IsRelayed,
                hostTag = hostTag,
                encryptMode = pa.EncryptMode,
                compressMode = pa.CompressMode
            };
            Marshaler.Read(__msg, out long usn);
            grmar.Read(__msg, out eBuddyStatus status);
            this.core.PostCheckReadMessage(__msg, string.Empty);
            if (this.enableNotifyCallFromStub)
            {
                string parameters = string.Empty;
                // Each argument is appended as its ToString plus a comma; usn 42 yields "42,"
                // followed by the status text and another comma.
                parameters = parameters + usn.ToString() + ",";
                parameters = parameters + status.ToString() + ",";
                this.NotifyCallFromStub((RmiID) 0x5657, string.Empty, parameters);
            }
            if (this.enableStubProfiling)
            {
                BeforeRmiSummary summary2 = new BeforeRmiSummary {
                    rmiID = (RmiID) 0x5657,
                    rmiName = "",
                    hostID = remote,
                    hostTag = hostTag
                };
                this.BeforeRmiInvocation(summary2);
            }
            long timeMs = PreciseCurrentTime.GetTimeMs();
            if (!this.SendBuddyState(remote, rmiContext, usn, status))
            {
                this.core.ShowNotImplementedRmiWarning("");
            }
            if (this.enableStubProfiling)
            {
                AfterRmiSummary summary3 = new AfterRmiSummary {
                    rmiID = (RmiID) 0x5657,
                    rmiName = "",
                    hostID = remote,
                    hostTag = hostTag,
                    elapsedTime = PreciseCurrentTime.GetTimeMs() - timeMs
                };
                this.AfterRmiInvocation(summary3);
            }
        }

        /// <summary>
        /// These defaults also return false, so each call warns as not implemented until a real
        /// handler is assigned.
        /// </summary>
        public Stub.LoginResultDelegate LoginResult = delegate (HostID remote, RmiContext rmiContext, eErrorCode result) {
            return false;
        };
        public Stub.SendBuddyStateDelegate SendBuddyState = delegate (HostID remote, RmiContext rmiContext, long usn, eBuddyStatus state) {
            return false;
        };

        /// <summary>
        /// Reports the same three ids as Proxy.
        /// </summary>
        public override RmiID[] GetRmiIDList =>
            Common.RmiIDList;

        /// <summary>
        /// The bool result tells the stub whether the call was handled; false makes it show the
        /// not-implemented warning.
        /// </summary>
        public delegate bool CloseReasonDelegate(HostID remote, RmiContext rmiContext, eErrorCode reason);

        public delegate bool LoginResultDelegate(HostID remote, RmiContext rmiContext, eErrorCode result);

        public delegate bool SendBuddyStateDelegate(HostID remote, RmiContext rmiContext, long usn, eBuddyStatus state);
    }
}
