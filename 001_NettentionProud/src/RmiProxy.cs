using System;

namespace Nettention.Proud
{
	/// <summary>
	/// Base of the generated proxies: each of their methods writes an RMI and hands it to
	/// RmiSend, which sends it through the NetClient the proxy is attached to.
	/// </summary>
	public abstract class RmiProxy
	{
		internal IRmiHost m_core;

		public IRmiHost core
		{
			get { return m_core; }
		}

		public abstract RmiID[] GetRmiIDList();

		public RmiID[] RmiIDList
		{
			get { return GetRmiIDList(); }
		}

		/// <summary>
		/// False when the proxy is not attached or the message could not be sent (no server
		/// connection, or none of remotes is the server).
		/// </summary>
		protected bool RmiSend(HostID[] remotes, RmiContext rmiContext, Message msg, string rmiName, RmiID rmiID)
		{
			NetClient client = m_core as NetClient;
			if (client == null || msg == null)
				return false;
			return client.RmiSendInternal(remotes, rmiContext, msg.RawBuffer, msg.Length);
		}
	}
}
