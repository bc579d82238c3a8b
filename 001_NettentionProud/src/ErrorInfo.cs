using System;

namespace Nettention.Proud
{
	/// <summary>
	/// What went wrong (or ErrorType_Ok), with the host it concerns.
	/// </summary>
	public class ErrorInfo
	{
		public ErrorType errorType;
		public ErrorType detailType;
		public HostID remote;
		public string comment;
		public int socketError;

		public ErrorInfo(ErrorType errorType, ErrorType detailType, HostID remote, string comment, int socketError)
		{
			this.errorType = errorType;
			this.detailType = detailType;
			this.remote = remote;
			this.comment = comment ?? "";
			this.socketError = socketError;
		}

		/// <summary>
		/// The member's name without its prefix, e.g. "TCPConnectFailure".
		/// </summary>
		public static string TypeToString(ErrorType type)
		{
			string s = type.ToString();
			return s.StartsWith("ErrorType_", StringComparison.Ordinal) ? s.Substring(10) : s;
		}
	}
}
