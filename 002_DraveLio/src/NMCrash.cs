using UnityEngine;

public static class NMCrash {
	
	public static void Init (string gameCode) 
	{
		//do nothing
	}

	public static void Init (string gameCode, NMCrashConfig config) 
	{
		//do nothing
	}

	public static void SetUserKey (string userKey) 
	{
		//do nothing
	}

	public static void LogHandledException(System.Exception e)
	{
		//log to console only
		Debug.LogWarning ("[NMCrash] handled: " +  e);
	}

	public static void LeaveBreadcrumb (string breadcrumb)
	{
		//do nothing
	}

	public static void ReportCustomLog (string logName, string logDescription)
	{
		//do nothing
	}
}
