/*
 * Turns incoming client messages into calls on handler delegates that the owning code assigns.
 * ProcessReceivedMessage reads the RmiID at the head of each ReceivedMessage. For IDs 20001 to
 * 20014 it hands the message to a per-call method, which unpacks the arguments in a fixed order,
 * optionally reports them through NotifyCallFromStub and the profiling hooks, then invokes the
 * matching delegate field. Each delegate starts as a lambda returning false, and that result makes
 * the stub log a not-implemented warning, so the owner must replace the fields it needs with
 * handlers returning true. Unknown IDs leave the read position untouched and make the dispatcher
 * return false.
 */
using Nettention.Proud;

namespace ClanServerC2S
{
/// <summary>
/// Receiving side of the call set, with the public delegate fields as its only extension points.
/// This class reads the enableNotifyCallFromStub and enableStubProfiling flags but never sets them,
/// so whoever owns the stub decides both.
/// </summary>
internal class Stub : Nettention.Proud.RmiStub
{
    // =============== static interfaces ===========

    public override Nettention.Proud.RmiID[] GetRmiIDList
    {
        // Returns the shared Common.RmiIDList rather than a list built here, so the IDs given to
        // the base and the case labels in ProcessReceivedMessage are kept in two separate places.
        get
        {
            return Common.RmiIDList;
        }
    }
    /// <summary>
    /// Each RmiName constant is the label passed for its call to PostCheckReadMessage,
    /// NotifyCallFromStub, ShowNotImplementedRmiWarning and both profiling summaries, so changing
    /// one changes what all of those receive for that call.
    /// </summary>
    public const string RmiName_LoginToClanServer = "";

    public const string RmiName_Chat = "";

    public const string RmiName_CreateBattle = "";

    public const string RmiName_JoinBattle = "";

    public const string RmiName_CancelBattle = "";

    public const string RmiName_Ping = "";

    public const string RmiName_RequestHistory = "";

    public const string RmiName_SyncConnection = "";

    public const string RmiName_CheckBattle = "";

    public const string RmiName_RequesetMatchingServerInfo = "";

    public const string RmiName_ClanEmotion = "";

    public const string RmiName_CardDonorList = "";

    public const string RmiName_ChangeActiveStatus = "";

    public const string RmiName_WatchBattle = "";

    public const string RmiName_First = "";



    /// <summary>
    /// Runs after each handler, and only when enableStubProfiling is true; its summary carries the
    /// elapsed time. The default lambda ignores the summary, so turning profiling on without
    /// replacing this hook costs only the summary allocation.
    /// </summary>
    public Nettention.Proud.RmiStub.AfterRmiInvocationDelegate AfterRmiInvocation = new Nettention.Proud.RmiStub.AfterRmiInvocationDelegate( (Nettention.Proud.AfterRmiSummary summary) => {} );
    /// <summary>
    /// Runs just before each handler under the same flag. Its summary holds the ID, name, host ID
    /// and host tag but no timing, because the stopwatch starts only after this hook returns.
    /// </summary>
    public Nettention.Proud.RmiStub.BeforeRmiInvocationDelegate BeforeRmiInvocation = new Nettention.Proud.RmiStub.BeforeRmiInvocationDelegate( (Nettention.Proud.BeforeRmiSummary summary) => {} );

    /// <summary>
    /// Every handler signature begins with the remote HostID and an RmiContext built from the
    /// received message. The remaining parameters follow the order in which the matching
    /// ProcessReceivedMessage_ method reads them off the wire.
    /// </summary>
    public delegate bool LoginToClanServerDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string hash,long usn,string nick,string time_stamp,long clanNo,int clanMemberGrade);
    /// <summary>
    /// The default handler returns false, which the stub takes as "not handled" and answers by
    /// calling core.ShowNotImplementedRmiWarning. A replacement must return true once it has
    /// processed the login.
    /// </summary>
    public LoginToClanServerDelegate LoginToClanServer = new LoginToClanServerDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string hash,long usn,string nick,string time_stamp,long clanNo,int clanMemberGrade) => { return false; } );

    /// <summary>
    /// msg arrives as a string, and leaderCardId is the int read right after it.
    /// </summary>
    public delegate bool ChatDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string msg,int leaderCardId);
    public ChatDelegate Chat = new ChatDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string msg,int leaderCardId) => { return false; } );

    /// <summary>
    /// mode is an eMatchMode read through grmar rather than Marshaler, so its wire format depends
    /// on that reader and not on the int overload used for deck_id.
    /// </summary>
    public delegate bool CreateBattleDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eMatchMode mode,int deck_id);
    public CreateBattleDelegate CreateBattle = new CreateBattleDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eMatchMode mode,int deck_id) => { return false; } );

    /// <summary>
    /// Three values, read in the order battleKey, deck_id, team. deck_id and team are both int, so
    /// swapping their order on one side only would still compile.
    /// </summary>
    public delegate bool JoinBattleDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long battleKey,int deck_id,int team);
    public JoinBattleDelegate JoinBattle = new JoinBattleDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long battleKey,int deck_id,int team) => { return false; } );

    /// <summary>
    /// Carries no payload; the handler gets only remote and rmiContext.
    /// </summary>
    public delegate bool CancelBattleDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext);
    public CancelBattleDelegate CancelBattle = new CancelBattleDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext) => { return false; } );

    /// <summary>
    /// clientKey is passed through unchanged; the stub compares it with nothing.
    /// </summary>
    public delegate bool PingDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int clientKey);
    public PingDelegate Ping = new PingDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int clientKey) => { return false; } );

    /// <summary>
    /// historyType is read through grmar, like mode in CreateBattle.
    /// </summary>
    public delegate bool RequestHistoryDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eClanHistoryType historyType);
    public RequestHistoryDelegate RequestHistory = new RequestHistoryDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, eClanHistoryType historyType) => { return false; } );

    /// <summary>
    /// Same fields as LoginToClanServer minus nick and clanMemberGrade, read in the order hash,
    /// usn, time_stamp, clanNo.
    /// </summary>
    public delegate bool SyncConnectionDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string hash,long usn,string time_stamp,long clanNo);
    public SyncConnectionDelegate SyncConnection = new SyncConnectionDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, string hash,long usn,string time_stamp,long clanNo) => { return false; } );

    /// <summary>
    /// battleKey is the only argument, read as a long.
    /// </summary>
    public delegate bool CheckBattleDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long battleKey);
    public CheckBattleDelegate CheckBattle = new CheckBattleDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long battleKey) => { return false; } );

    /// <summary>
    /// No payload beyond the RmiID. Handlers identify the caller through remote or
    /// rmiContext.sentFrom, which are filled from the same RemoteHostID.
    /// </summary>
    public delegate bool RequesetMatchingServerInfoDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext);
    public RequesetMatchingServerInfoDelegate RequesetMatchingServerInfo = new RequesetMatchingServerInfoDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext) => { return false; } );

    /// <summary>
    /// clanEmotion and leaderCardId are both int and are read in that order.
    /// </summary>
    public delegate bool ClanEmotionDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int clanEmotion,int leaderCardId);
    public ClanEmotionDelegate ClanEmotion = new ClanEmotionDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, int clanEmotion,int leaderCardId) => { return false; } );

    /// <summary>
    /// No payload, handled the same way as CancelBattle.
    /// </summary>
    public delegate bool CardDonorListDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext);
    public CardDonorListDelegate CardDonorList = new CardDonorListDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext) => { return false; } );

    /// <summary>
    /// usn comes from the payload and is separate from remote; nothing in the stub ties the two
    /// together.
    /// </summary>
    public delegate bool ChangeActiveStatusDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long usn,int status);
    public ChangeActiveStatusDelegate ChangeActiveStatus = new ChangeActiveStatusDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long usn,int status) => { return false; } );

    /// <summary>
    /// targetUsn is a long read from the payload, and the stub places no limit on its value.
    /// </summary>
    public delegate bool WatchBattleDelegate(Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long targetUsn);
    public WatchBattleDelegate WatchBattle = new WatchBattleDelegate( (Nettention.Proud.HostID remote, Nettention.Proud.RmiContext rmiContext, long targetUsn) => { return false; } );



    // ======================================================
    // ===========  all message dispacther & invoker ========
    public override bool ProcessReceivedMessage(Nettention.Proud.ReceivedMessage pa, object hostTag)
    {
        // remote is used for the handler call and both profiling summaries. The per-call methods
        // also copy the same RemoteHostID into rmiContext.sentFrom.
        Nettention.Proud.HostID remote = pa.RemoteHostID;

        // A HostID_None sender only triggers a warning, and dispatch continues with that value.
        if (remote == Nettention.Proud.HostID.HostID_None)
            ShowUnknownHostIDWarning(remote);

        Nettention.Proud.Message __msg = pa.ReadOnlyMessage;

        // Saved so each failure path can put the offset back where it was on entry, leaving the
        // message as the caller passed it.
        int readPosition = __msg.ReadOffset;

        Nettention.Proud.RmiID __msgID = new Nettention.Proud.RmiID();

        // read message ID
        if( __msg.Read(ref __msgID) == false )
        {
            // A message too short to hold an RmiID gets its offset restored and returns false,
            // without any handler being touched.
            __msg.ReadOffset = readPosition;
            return false;
        }

        // After the ID read, the offset sits just past the ID, which is where each
        // ProcessReceivedMessage_ method starts reading its arguments. For example, ID 20006 goes
        // to ProcessReceivedMessage_Ping, which then reads one int.
        switch( __msgID )
        {
            // Each per-call method repeats its own numeric ID in its (RmiID) casts for
            // NotifyCallFromStub and the summaries rather than receiving __msgID. The numbers here
            // and there therefore have to be edited together.
            case (RmiID)20001:
            {
                ProcessReceivedMessage_LoginToClanServer( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20002:
            {
                ProcessReceivedMessage_Chat( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20003:
            {
                ProcessReceivedMessage_CreateBattle( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20004:
            {
                ProcessReceivedMessage_JoinBattle( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20005:
            {
                ProcessReceivedMessage_CancelBattle( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20006:
            {
                ProcessReceivedMessage_Ping( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20007:
            {
                ProcessReceivedMessage_RequestHistory( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20008:
            {
                ProcessReceivedMessage_SyncConnection( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20009:
            {
                ProcessReceivedMessage_CheckBattle( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20010:
            {
                ProcessReceivedMessage_RequesetMatchingServerInfo( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20011:
            {
                ProcessReceivedMessage_ClanEmotion( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20012:
            {
                ProcessReceivedMessage_CardDonorList( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20013:
            {
                ProcessReceivedMessage_ChangeActiveStatus( __msg, pa, hostTag, remote );
            }
            break;
            case (RmiID)20014:
            {
                ProcessReceivedMessage_WatchBattle( __msg, pa, hostTag, remote );
            }
            break;
            default:
            {
                // Any ID other than 20001 to 20014 is rewound to the saved offset, so whoever gets
                // the false result can read the ID again from the same place.
                __msg.ReadOffset = readPosition;
                return false;
            }
        }

        // Returns true once a case has run, whatever the handler returned. A handler's false only
        // produces the not-implemented warning inside the per-call method.
        return true;
    }

    /// <summary>
    /// Unpacks a LoginToClanServer call and runs it through the sequence every per-call method here
    /// shares: build the context, read the arguments, call PostCheckReadMessage, optionally notify,
    /// run the optional before-hook, make the timed handler call, and run the optional after-hook.
    /// </summary>
    private void ProcessReceivedMessage_LoginToClanServer( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        // A fresh RmiContext per call copies the sender, relay flag, host tag, encryption mode and
        // compression mode from pa, so the handler can see how the message travelled without
        // holding pa.
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        string hash;
        // Six reads in the fixed order hash, usn, nick, time_stamp, clanNo, clanMemberGrade. The
        // sender must write them in exactly this order, because each Read continues from where the
        // previous one stopped.
        Nettention.Proud.Marshaler.Read(__msg, out hash );

        long usn;
        Nettention.Proud.Marshaler.Read(__msg, out usn );

        string nick;
        Nettention.Proud.Marshaler.Read(__msg, out nick );

        string time_stamp;
        Nettention.Proud.Marshaler.Read(__msg, out time_stamp );

        long clanNo;
        Nettention.Proud.Marshaler.Read(__msg, out clanNo );

        int clanMemberGrade;
        Nettention.Proud.Marshaler.Read(__msg, out clanMemberGrade );
        // Runs after the last argument read and before any hook or handler, with the read offset
        // sitting at the end of the arguments.
        core.PostCheckReadMessage(__msg, RmiName_LoginToClanServer);

        // Builds a trace of the arguments, each followed by a comma, the last included. For hash
        // "a", usn 5, nick "b", time_stamp "t", clanNo 9 and grade 2 the text is "a,5,b,t,9,2,".
        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            strTemp = strTemp + hash.ToString()+ ",";
            strTemp = strTemp + usn.ToString()+ ",";
            strTemp = strTemp + nick.ToString()+ ",";
            strTemp = strTemp + time_stamp.ToString()+ ",";
            strTemp = strTemp + clanNo.ToString()+ ",";
            strTemp = strTemp + clanMemberGrade.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20001, RmiName_LoginToClanServer, strTemp );

        }

        // The before-summary is only built under profiling; with the flag off, no summary object
        // is allocated.
        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20001;
            summary.rmiName = RmiName_LoginToClanServer;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       // Taken on every call, right before the handler, so elapsedTime measures only the handler
       // and not the reads, the notify step or the before-hook.
       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // Arguments are passed in the order they were read. A false result is logged but neither
        // retried nor reported back to the sender.
        if (LoginToClanServer(remote, __rmiContext, hash,usn,nick,time_stamp,clanNo,clanMemberGrade) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_LoginToClanServer);
        }

        // The flag is read again here instead of reusing the earlier check, so a handler that
        // toggles enableStubProfiling can leave one hook without its pair.
        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20001;
            summary.rmiName = RmiName_LoginToClanServer;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            // Difference of two GetTimeMs readings: a start of 1000 and an end of 1012 gives an
            // elapsedTime of 12.
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Chat takes two arguments, msg then leaderCardId, wrapped in the same context, notify, hook
    /// and timing steps as LoginToClanServer.
    /// </summary>
    private void ProcessReceivedMessage_Chat( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        string msg;
        // msg is read as a string of whatever length the sender wrote; no limit is applied here.
        Nettention.Proud.Marshaler.Read(__msg, out msg );

        int leaderCardId;
        Nettention.Proud.Marshaler.Read(__msg, out leaderCardId );
        core.PostCheckReadMessage(__msg, RmiName_Chat);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            // For msg "hi" and leaderCardId 7 the trace is "hi,7,". Any commas inside msg are
            // copied as they are.
            strTemp = strTemp + msg.ToString()+ ",";
            strTemp = strTemp + leaderCardId.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20002, RmiName_Chat, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20002;
            summary.rmiName = RmiName_Chat;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // The handler receives msg exactly as read, not the comma-joined trace text.
        if (Chat(remote, __rmiContext, msg,leaderCardId) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_Chat);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20002;
            summary.rmiName = RmiName_Chat;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads an eMatchMode and then an int deck_id before calling CreateBattle.
    /// </summary>
    private void ProcessReceivedMessage_CreateBattle( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        eMatchMode mode;
        // grmar.Read has to consume exactly the bytes the sender wrote for mode, or the deck_id
        // read below starts at the wrong offset.
        grmar.Read(__msg, out mode );

        int deck_id;
        Nettention.Proud.Marshaler.Read(__msg, out deck_id );
        core.PostCheckReadMessage(__msg, RmiName_CreateBattle);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            // An enum's ToString gives the member name, or the number when the value has no named
            // member, so a mode outside the declared members still produces a trace.
            strTemp = strTemp + mode.ToString()+ ",";
            strTemp = strTemp + deck_id.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20003, RmiName_CreateBattle, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20003;
            summary.rmiName = RmiName_CreateBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // mode is passed on as read; the stub does no range check on the enum.
        if (CreateBattle(remote, __rmiContext, mode,deck_id) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_CreateBattle);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20003;
            summary.rmiName = RmiName_CreateBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads battleKey, deck_id and team in that order and hands them to JoinBattle in the same
    /// order.
    /// </summary>
    private void ProcessReceivedMessage_JoinBattle( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        long battleKey;
        Nettention.Proud.Marshaler.Read(__msg, out battleKey );

        int deck_id;
        Nettention.Proud.Marshaler.Read(__msg, out deck_id );

        int team;
        Nettention.Proud.Marshaler.Read(__msg, out team );
        core.PostCheckReadMessage(__msg, RmiName_JoinBattle);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            strTemp = strTemp + battleKey.ToString()+ ",";
            strTemp = strTemp + deck_id.ToString()+ ",";
            // For battleKey 42, deck_id 3 and team 1 the trace is "42,3,1,".
            strTemp = strTemp + team.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20004, RmiName_JoinBattle, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20004;
            summary.rmiName = RmiName_JoinBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        if (JoinBattle(remote, __rmiContext, battleKey,deck_id,team) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_JoinBattle);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20004;
            summary.rmiName = RmiName_JoinBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// With no arguments to read, PostCheckReadMessage follows the context setup directly, and the
    /// notify text stays empty.
    /// </summary>
    private void ProcessReceivedMessage_CancelBattle( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;
        core.PostCheckReadMessage(__msg, RmiName_CancelBattle);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            // An empty string is still sent, so a notify listener sees every CancelBattle
            // invocation.
            NotifyCallFromStub( (RmiID)20005, RmiName_CancelBattle, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20005;
            summary.rmiName = RmiName_CancelBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // Only remote and the context reach the handler; nothing the stub supplies names a battle.
        if (CancelBattle(remote, __rmiContext) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_CancelBattle);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20005;
            summary.rmiName = RmiName_CancelBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads one int, clientKey, and passes it to Ping.
    /// </summary>
    private void ProcessReceivedMessage_Ping( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        int clientKey;
        Nettention.Proud.Marshaler.Read(__msg, out clientKey );
        core.PostCheckReadMessage(__msg, RmiName_Ping);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            // A clientKey of 12345 gives the trace "12345,".
            strTemp = strTemp + clientKey.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20006, RmiName_Ping, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20006;
            summary.rmiName = RmiName_Ping;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       // The timing covers only the Ping handler, so elapsedTime reflects the handler's own work
       // and not the network delay.
       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        if (Ping(remote, __rmiContext, clientKey) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_Ping);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20006;
            summary.rmiName = RmiName_Ping;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads one eClanHistoryType through grmar and calls RequestHistory with it.
    /// </summary>
    private void ProcessReceivedMessage_RequestHistory( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        eClanHistoryType historyType;
        grmar.Read(__msg, out historyType );
        core.PostCheckReadMessage(__msg, RmiName_RequestHistory);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            // As with mode in CreateBattle, the enum is traced through ToString.
            strTemp = strTemp + historyType.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20007, RmiName_RequestHistory, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20007;
            summary.rmiName = RmiName_RequestHistory;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        if (RequestHistory(remote, __rmiContext, historyType) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_RequestHistory);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20007;
            summary.rmiName = RmiName_RequestHistory;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads hash, usn, time_stamp and clanNo, which are four of LoginToClanServer's six fields in
    /// the same relative order, and passes them to SyncConnection.
    /// </summary>
    private void ProcessReceivedMessage_SyncConnection( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        string hash;
        Nettention.Proud.Marshaler.Read(__msg, out hash );

        long usn;
        Nettention.Proud.Marshaler.Read(__msg, out usn );

        string time_stamp;
        Nettention.Proud.Marshaler.Read(__msg, out time_stamp );

        long clanNo;
        Nettention.Proud.Marshaler.Read(__msg, out clanNo );
        core.PostCheckReadMessage(__msg, RmiName_SyncConnection);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            // The fields are traced in read order: hash "h", usn 5, time_stamp "t" and clanNo 9
            // give "h,5,t,9,".
            strTemp = strTemp + hash.ToString()+ ",";
            strTemp = strTemp + usn.ToString()+ ",";
            strTemp = strTemp + time_stamp.ToString()+ ",";
            strTemp = strTemp + clanNo.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20008, RmiName_SyncConnection, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20008;
            summary.rmiName = RmiName_SyncConnection;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        if (SyncConnection(remote, __rmiContext, hash,usn,time_stamp,clanNo) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_SyncConnection);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20008;
            summary.rmiName = RmiName_SyncConnection;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads a single long, battleKey, and calls CheckBattle.
    /// </summary>
    private void ProcessReceivedMessage_CheckBattle( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        long battleKey;
        Nettention.Proud.Marshaler.Read(__msg, out battleKey );
        core.PostCheckReadMessage(__msg, RmiName_CheckBattle);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            strTemp = strTemp + battleKey.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20009, RmiName_CheckBattle, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20009;
            summary.rmiName = RmiName_CheckBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // Any long is forwarded, 0 and negative values included; deciding whether the battle
        // exists is left to the handler.
        if (CheckBattle(remote, __rmiContext, battleKey) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_CheckBattle);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20009;
            summary.rmiName = RmiName_CheckBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Takes no arguments: context, PostCheckReadMessage, empty notify text, hooks, and the timed
    /// call to RequesetMatchingServerInfo.
    /// </summary>
    private void ProcessReceivedMessage_RequesetMatchingServerInfo( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;
        core.PostCheckReadMessage(__msg, RmiName_RequesetMatchingServerInfo);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            NotifyCallFromStub( (RmiID)20010, RmiName_RequesetMatchingServerInfo, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20010;
            summary.rmiName = RmiName_RequesetMatchingServerInfo;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // The handler learns only who asked; this method sends nothing back to the sender itself.
        if (RequesetMatchingServerInfo(remote, __rmiContext) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_RequesetMatchingServerInfo);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20010;
            summary.rmiName = RmiName_RequesetMatchingServerInfo;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads clanEmotion and then leaderCardId, both int, and calls ClanEmotion.
    /// </summary>
    private void ProcessReceivedMessage_ClanEmotion( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        int clanEmotion;
        Nettention.Proud.Marshaler.Read(__msg, out clanEmotion );

        int leaderCardId;
        Nettention.Proud.Marshaler.Read(__msg, out leaderCardId );
        core.PostCheckReadMessage(__msg, RmiName_ClanEmotion);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            // For clanEmotion 4 and leaderCardId 7 the trace is "4,7,".
            strTemp = strTemp + clanEmotion.ToString()+ ",";
            strTemp = strTemp + leaderCardId.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20011, RmiName_ClanEmotion, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20011;
            summary.rmiName = RmiName_ClanEmotion;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        if (ClanEmotion(remote, __rmiContext, clanEmotion,leaderCardId) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_ClanEmotion);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20011;
            summary.rmiName = RmiName_ClanEmotion;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Takes no arguments and follows the same steps as CancelBattle.
    /// </summary>
    private void ProcessReceivedMessage_CardDonorList( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;
        core.PostCheckReadMessage(__msg, RmiName_CardDonorList);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            NotifyCallFromStub( (RmiID)20012, RmiName_CardDonorList, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20012;
            summary.rmiName = RmiName_CardDonorList;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // A false return here is reported through core.ShowNotImplementedRmiWarning with
        // RmiName_CardDonorList, as it is for every other call.
        if (CardDonorList(remote, __rmiContext) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_CardDonorList);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20012;
            summary.rmiName = RmiName_CardDonorList;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads usn as a long and then status as an int, and calls ChangeActiveStatus.
    /// </summary>
    private void ProcessReceivedMessage_ChangeActiveStatus( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        long usn;
        Nettention.Proud.Marshaler.Read(__msg, out usn );

        int status;
        // status is a plain int; the stub checks it against no set of allowed values.
        Nettention.Proud.Marshaler.Read(__msg, out status );
        core.PostCheckReadMessage(__msg, RmiName_ChangeActiveStatus);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            strTemp = strTemp + usn.ToString()+ ",";
            strTemp = strTemp + status.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20013, RmiName_ChangeActiveStatus, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20013;
            summary.rmiName = RmiName_ChangeActiveStatus;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // usn is passed alongside remote, so the handler sees both the connection that sent the
        // message and the usn the message names.
        if (ChangeActiveStatus(remote, __rmiContext, usn,status) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_ChangeActiveStatus);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20013;
            summary.rmiName = RmiName_ChangeActiveStatus;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

    /// <summary>
    /// Reads one long, targetUsn, and calls WatchBattle.
    /// </summary>
    private void ProcessReceivedMessage_WatchBattle( Nettention.Proud.Message __msg, Nettention.Proud.ReceivedMessage pa, object hostTag, Nettention.Proud.HostID remote )
    {
        Nettention.Proud.RmiContext __rmiContext = new Nettention.Proud.RmiContext();
        __rmiContext.sentFrom = pa.RemoteHostID;
        __rmiContext.relayed = pa.IsRelayed;
        __rmiContext.hostTag = hostTag;
        __rmiContext.encryptMode = pa.EncryptMode;
        __rmiContext.compressMode = pa.CompressMode;

        long targetUsn;
        Nettention.Proud.Marshaler.Read(__msg, out targetUsn );
        core.PostCheckReadMessage(__msg, RmiName_WatchBattle);

        if( enableNotifyCallFromStub == true )
        {
            string strTemp = string.Empty;
            // A targetUsn of 77 gives the trace "77,".
            strTemp = strTemp + targetUsn.ToString()+ ",";
            NotifyCallFromStub( (RmiID)20014, RmiName_WatchBattle, strTemp );

        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.BeforeRmiSummary summary = new Nettention.Proud.BeforeRmiSummary();
            summary.rmiID = (RmiID)20014;
            summary.rmiName = RmiName_WatchBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            BeforeRmiInvocation.Invoke(summary);
        }

       long __stopWatch = Nettention.Proud.PreciseCurrentTime.GetTimeMs();;

        // This is the last case in the dispatch table. Adding a call takes a new RmiID case in
        // ProcessReceivedMessage, an RmiName constant, a delegate type and field, and a method
        // shaped like this one.
        if (WatchBattle(remote, __rmiContext, targetUsn) == false)
        {
            core.ShowNotImplementedRmiWarning(RmiName_WatchBattle);
        }

        if (enableStubProfiling == true)
        {
            Nettention.Proud.AfterRmiSummary summary = new Nettention.Proud.AfterRmiSummary();
            summary.rmiID = (RmiID)20014;
            summary.rmiName = RmiName_WatchBattle;
            summary.hostID = remote;
            summary.hostTag = hostTag;
            summary.elapsedTime = Nettention.Proud.PreciseCurrentTime.GetTimeMs() - __stopWatch;
            AfterRmiInvocation.Invoke(summary);
        }
    }

}
}
