using System;

namespace Nettention.Proud
{
	/// <summary>
	/// Base of the generated stubs: NetClient.FrameMove offers each received RMI to every
	/// attached stub until one's ProcessReceivedMessage takes it.
	/// </summary>
	public abstract class RmiStub
	{
		public delegate void BeforeRmiInvocationDelegate(BeforeRmiSummary summary);
		public delegate void AfterRmiInvocationDelegate(AfterRmiSummary summary);

		internal IRmiHost m_core;

		/// <summary>
		/// When true, the generated code calls its Before/AfterRmiInvocation hooks around each
		/// handler.
		/// </summary>
		public bool enableStubProfiling;

		/// <summary>
		/// When true, the generated code passes each call and its arguments to NotifyCallFromStub.
		/// </summary>
		public bool enableNotifyCallFromStub;

		public IRmiHost core
		{
			get { return m_core; }
		}

		public abstract RmiID[] GetRmiIDList { get; }

		public abstract bool ProcessReceivedMessage(ReceivedMessage pa, object hostTag);

		/// <summary>
		/// Logs the call; parameters is the arguments joined with commas.
		/// </summary>
		public virtual void NotifyCallFromStub(RmiID rmiID, string methodName, string parameters)
		{
			Log("RMI " + (int)rmiID + " " + methodName + "(" + parameters + ")");
		}

		public void ShowUnknownHostIDWarning(HostID remote)
		{
			Log("RMI received from an unknown host (HostID " + (int)remote + ")");
		}

		static void Log(string text)
		{
			Action<string> log = ProudNetClientSettings.Log;
			if (log == null)
				return;
			try
			{
				log("[ProudNet] " + text);
			}
			catch (Exception)
			{
			}
		}
	}
}
