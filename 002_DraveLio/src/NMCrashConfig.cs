/*
 * Holds a logcat-reporting flag that is off by default, and an exception whose StackTrace returns
 * the string given to its constructor.
 */
using System;

public class NMCrashConfig{

	private bool useLogcatReporting = false;
	
	public void SetLogCatLogReporting(bool isReporting)
	{
		useLogcatReporting = isReporting;
	}

	public bool GetLogCatLogReporting() {
		return useLogcatReporting;
	}
}

public class NMCrashException : Exception
{
	private string stackTrace;

	/// <summary>
	/// Replaces the runtime's own trace with the string passed in, which may be null.
	/// </summary>
	public override string StackTrace 
	{
		get { return stackTrace; }
	}

	public NMCrashException(string msg, string stack) : base(msg)
	{	
		stackTrace = stack;
	}
}
