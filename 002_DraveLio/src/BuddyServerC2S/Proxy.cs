/*
 * Client-side sender for the LoginToBuddyServer remote call. Each overload builds a message
 * holding the call id followed by hash, usn and time_stamp, and sends it through RmiSend to one
 * host or to several. The write order and the id must match what the Stub in this namespace reads.
 */
using Nettention.Proud;
		
namespace BuddyServerC2S
{
	/// <summary>
	/// [Remote] [HostID_Client] Proxy class
	/// </summary>	
	internal class Proxy : RmiProxy
	{
		public const string RmiName_LoginToBuddyServer = "";
		public const string RmiName_First = "";

		public bool LoginToBuddyServer( HostID remote, RmiContext rmiContext, string hash, long usn, string time_stamp)
		{
			Message __msg=new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			// This id is the one Stub.ProcessReceivedMessage dispatches on.
			RmiID __rmiID = (RmiID)22001;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg,hash);
			Marshaler.Write(__msg,usn);
			Marshaler.Write(__msg,time_stamp);
			return RmiSend(new HostID[1] {remote},rmiContext,__msg,string.Empty,(RmiID)22001);
		}

		public bool LoginToBuddyServer( HostID[] remotes, RmiContext rmiContext, string hash, long usn, string time_stamp)
		{
			Message __msg=new Nettention.Proud.Message();
			__msg.SimplePacketMode = core.IsSimplePacketMode();
			RmiID __rmiID = (RmiID)22001;
			__msg.Write(__rmiID);
			Marshaler.Write(__msg,hash);
			Marshaler.Write(__msg,usn);
			Marshaler.Write(__msg,time_stamp);
			return RmiSend(remotes,rmiContext,__msg,string.Empty,(RmiID)22001);
		}
		public override RmiID[] GetRmiIDList( ) 
		{
			return Common.RmiIDList;
		} // end of GetRmiIDList()
	}; // end of Proxy class
} // end of namespace
