/*
 * Receiving side of the LoginToBuddyServer call. ProcessReceivedMessage reads the call id and
 * passes a matching message to a handler. The handler rebuilds an RmiContext, reads hash, usn and
 * time_stamp in the order Proxy writes them, and invokes the LoginToBuddyServer delegate.
 * Notification and profiling hooks run around the call when their flags are set. The delegate
 * returns false by default, which triggers a not-implemented warning, so a handler must be
 * assigned for the call to be served.
 */
using Nettention.Proud;
		
namespace BuddyServerC2S
{
	/// <summary>
	/// [Local] [HostID_Client] Stub class
	/// </summary>	
	internal class Stub : RmiStub
	{
		public const string RmiName_LoginToBuddyServer = "";
		public const string RmiName_First = "";

		///<summary>
		///virtual method to receive.
		///</summary>
		public delegate bool LoginToBuddyServerDelegate( HostID remote,RmiContext rmiContext , string hash, long usn, string time_stamp);
		/// <summary>
		/// Assign a handler that returns true; the default false makes the stub warn that the call
		/// is not implemented.
		/// </summary>
		public LoginToBuddyServerDelegate LoginToBuddyServer = (HostID remote, RmiContext rmiContext, string hash, long usn, string time_stamp)=>{ return false; };
		public AfterRmiInvocationDelegate AfterRmiInvocation = (AfterRmiSummary summary)=>{ };
		public BeforeRmiInvocationDelegate BeforeRmiInvocation = (BeforeRmiSummary summary)=>{ };
		public override RmiID[] GetRmiIDList { get { return Common.RmiIDList; } }
		/// <summary>
		///  handle packet. returns false if there is no matched RMI.
		/// </summary>
		public override bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag)
		{
			HostID remote=pa.RemoteHostID;
			// Host id 0 only raises a warning; processing continues.
			if( remote == (HostID)0)
			{
				ShowUnknownHostIDWarning(remote);
			}
			
			Message __msg = pa.ReadOnlyMessage;
			// The offset is saved so an unmatched message can be rewound.
			int __msgReadOffset = __msg.ReadOffset;
			RmiID __rmiID = RmiID.RmiID_None;
			if(!__msg.Read(out __rmiID))
				return false;
			switch((uint)__rmiID) // read RmiID
			{
				case 22001:
				{
					ProcessReceivedMessage_LoginToBuddyServer(__msg,pa,hostTag,remote);
					return true;
				}
				default:
				{
					// Rewinds to before the id was read, leaving the message as received, and
					// returns false to report that it was not handled.
					__msg.ReadOffset = __msgReadOffset;
					return false;
				}
			}
		}
		void ProcessReceivedMessage_LoginToBuddyServer( Message __msg, ReceivedMessage pa, object hostTag, HostID remote )
		{
		    RmiContext __rmiContext = new RmiContext();
			__rmiContext.sentFrom = pa.RemoteHostID;
			__rmiContext.relayed = pa.IsRelayed;
			__rmiContext.hostTag = hostTag;
			__rmiContext.encryptMode = pa.EncryptMode;
			__rmiContext.compressMode = pa.CompressMode;
			string hash;
			Marshaler.Read(__msg,out hash);
			long usn;
			Marshaler.Read(__msg,out usn);
			string time_stamp;
			Marshaler.Read(__msg,out time_stamp);
			// Checks the message after all three arguments are read, before any hook or handler
			// runs.
			core.PostCheckReadMessage(__msg,string.Empty);
			{
				if(enableNotifyCallFromStub)
				{
					string __stringizedParameters = string.Empty;
					__stringizedParameters += hash.ToString()+",";
					__stringizedParameters += usn.ToString()+",";
					__stringizedParameters += time_stamp.ToString()+",";
					NotifyCallFromStub((RmiID)22001, string.Empty, __stringizedParameters);
				}
			}
			if(enableStubProfiling)
			{
				BeforeRmiSummary __summary;
				__summary = new BeforeRmiSummary();
				__summary.rmiID = (RmiID)22001;
				__summary.rmiName = string.Empty;
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				BeforeRmiInvocation(__summary);
			}
			long ___timerID;
			// Taken before the call so that AfterRmiInvocation receives the handler's elapsed
			// milliseconds.
			___timerID = PreciseCurrentTime.GetTimeMs();
			if (!LoginToBuddyServer( remote,__rmiContext , hash, usn, time_stamp))
			{
				core.ShowNotImplementedRmiWarning(string.Empty);
			}
			if(enableStubProfiling)
			{
				AfterRmiSummary __summary;
				__summary = new AfterRmiSummary();
				__summary.rmiID = (RmiID)22001;
				__summary.rmiName = string.Empty;
				__summary.hostID = remote;
				__summary.hostTag = hostTag;
				__summary.elapsedTime = PreciseCurrentTime.GetTimeMs()-___timerID;
				AfterRmiInvocation(__summary);
			}
		}
	}; // end of Stub class
} // end of namespace
