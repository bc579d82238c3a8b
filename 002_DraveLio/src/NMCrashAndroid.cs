using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class NMCrashAndroid {

	private static readonly string NMCRASH_JAVA_CLASS = "net.fenreto.crash.impl.CrashReportUnityPlugin";
	private static readonly string NMCRASH_CONFIG_JAVA_CLASS = "net.fenreto.crash.CrashReportConfig";
	
	private static string UNITY_BACKEND_MONO = "mono"; 
	private static string UNITY_BACKEND_IL2CPP = "il2cpp"; 
	private static AndroidJavaClass mNMCrashPlugin; 
	private static bool isInitialized = false; 

	public static void Init (string gameCode) 
	{
		Init (gameCode, null);
	}

	/// <summary>
	/// Runs once; later calls, and any call off Android, return without changing state.
	/// </summary>
	public static void Init (string gameCode, NMCrashConfig config) 
	{
		if (Application.platform != RuntimePlatform.Android) 
		{
			Console.Write ("NMCrashAndroid only supports the Android platform. NMCrash will not be enabled");
			return;
		}

		if (isInitialized) 
		{
			Console.Write ("NMCrash is already initialized.");
			return;
		}

		Debug.Log ("Initializing NMCrash with gameCode = " + gameCode);
		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		mNMCrashPlugin = new AndroidJavaClass (NMCRASH_JAVA_CLASS);
		// If this returns early, isInitialized stays false, so every later public call does
		// nothing.
		if (mNMCrashPlugin == null) 
		{
			Console.Write ("NMCrash failed to initialize.  Unable to find class " + NMCRASH_JAVA_CLASS);
			return;
		}

		//Create CrashReportConfig
		AndroidJavaObject configObject = new AndroidJavaObject (NMCRASH_CONFIG_JAVA_CLASS);
		// With no config, the Java config object keeps its own defaults for logcat reporting.
		if (config != null) 
		{
			configObject.Call ("setLogcatLogReporting", config.GetLogCatLogReporting());
		}
		// The backend is always reported as mono, even though an il2cpp value is declared.
		configObject.Call ("setUnityScriptingBackend", UNITY_BACKEND_MONO);
		configObject.Call ("setUnityVersion", Application.unityVersion);
		mNMCrashPlugin.CallStatic ("initialize", activity, gameCode, configObject);

		//Register unity callbacks
		AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler (_OnUnresolvedExceptionHandler);
		Application.logMessageReceived += _OnDebugLogCallbackHandler;

		// Set last: every public method checks this flag before touching mNMCrashPlugin.
		isInitialized = true;
	}

	//Convert a C# exception to a java exception, sort of. The top stacktrace is preserved, 
	//but only the exception messages in the chain are preserved when pushing them to java
	private static void reportExceptionToAndroid (string method, Exception e)
	{
		//prepare stacktrace
		System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace (e, true);
		// With no frames there is nothing to split into arrays, so the whole trace goes across as
		// one string.
		if (stackTrace.FrameCount == 0)
		{
			reportExceptionToAndroidWithString (method, e);
			return;
		}
		
		// The four arrays are parallel; index i in each describes the same frame.
		string[] classes = new string[stackTrace.FrameCount];
		string[] methods = new string[stackTrace.FrameCount];
		string[] files = new string[stackTrace.FrameCount];
		int[] lines = new int[stackTrace.FrameCount];
		for (int i = 0; i < stackTrace.FrameCount; ++i) 
		{
			System.Diagnostics.StackFrame stackFrame = stackTrace.GetFrame (i);
			classes [i] = stackFrame.GetMethod ().DeclaringType.Name;
			methods [i] = stackFrame.GetMethod ().Name;
			files [i] = stackFrame.GetFileName ();
			lines [i] = stackFrame.GetFileLineNumber ();
		}

		mNMCrashPlugin.CallStatic (method, e.GetType().Name, e.Message, classes, methods, files, lines);
	}

	//Pushes a stacktrace to java as a string.  Used when no stack frames are available
	private static void reportExceptionToAndroidWithString (string method, Exception e)
	{
		//prepare stacktrace
		string exceptionName = e.GetType().Name;
		string msg = e.Message;
		string stacktrace = makeStacktrace(e);

		mNMCrashPlugin.CallStatic (method, exceptionName, msg, stacktrace);
	}

	/// <summary>
	/// Builds a text trace with the innermost exception first, e.g. outer A wrapping B gives B's
	/// header and trace, then A's. Returns empty when the top exception has no trace, and then
	/// inner exceptions are not walked.
	/// </summary>
	private static string makeStacktrace(Exception e) 
	{
		string stackTrace = e.StackTrace;
		List<Exception> chain = new List<Exception> ();
		chain.Add (e);
		if (stackTrace != null)
		{
			stackTrace = e.GetType().FullName + " : " + e.Message + "\r\n" + stackTrace;
			Exception ie = e.InnerException;  
			// The list check stops the walk if an inner exception repeats.
			while (ie != null && chain.IndexOf(ie) < 0) {
				chain.Add (ie); //avoid potential infinite loop in rare circular exception links
				stackTrace = ie.GetType().FullName + " : " + ie.Message + "\r\n" + ie.StackTrace + "\r\n" + stackTrace;
				ie = ie.InnerException;
			}
		} 
		else 
		{
			stackTrace = String.Empty;
		}
		return stackTrace;
	}
	
	public static void SetUserKey (string userKey)
	{
		if (isInitialized) 
		{
			mNMCrashPlugin.CallStatic ("setUserKey", userKey);
		}
	}

	//private
	private static void logCrash(Exception e)
	{
		reportExceptionToAndroid ("_logCrashException", e);
	}

	//Reports a handled exception that should be sent to the server.
	public static void LogHandledException (Exception e)
	{
		if (isInitialized) 
		{
			reportExceptionToAndroid ("_logHandledException", e);
		}
	}

	//Leave a log message that can be read if a fatal crash happens.
	public static void LeaveBreadcrumb (string breadcrumb)
	{
		if (isInitialized) 
		{
			mNMCrashPlugin.CallStatic ("leaveBreadcrumb", breadcrumb);
		}
	}

	//Sends an arbitrary log for developers to read. Do not use this as part of normal exception handling.
	public static void ReportCustomLog (string logName, string logDescription)
	{
		if (isInitialized) 
		{
			mNMCrashPlugin.CallStatic ("reportCustomLog", logName, logDescription);
		}
	}

	//C# callbacks
	private static void _OnUnresolvedExceptionHandler(object sender, UnhandledExceptionEventArgs args) 
	{
		Console.Write ("NMCrashAndroid._OnUnresolvedExceptionHandler");
		// ExceptionObject can be a non-Exception object, which is skipped here.
		if (isInitialized && (args != null) && args.ExceptionObject != null && args.ExceptionObject is Exception)
		{
			logCrash((Exception)args.ExceptionObject);
		}
	}

	private static void _OnDebugLogCallbackHandler(string name, string stack, LogType type) 
	{
		Console.Write ("NMCrashAndroid._OnDebugLogCallbackHandler");
		// Only Assert and Exception entries are sent; Error, Warning and Log return here.
		if ((type != LogType.Assert && type != LogType.Exception) || !isInitialized) {
			return; //only interested in reporting crashes and exceptions
		}

		//LogType "Error", "Warning" and "Log" are excluded
		try 
		{
			// An empty stack string sends the message as both the name and the message.
			if (stack.Length == 0) 
			{
				//unable to parse the stack, pass error without full stacktrace
				mNMCrashPlugin.CallStatic ("_logCrashException", name, name, stack);
			} 
			else 
			{
				AndroidJavaClass unityException = new AndroidJavaClass ("net.fenreto.crash.impl.ThrowableUnity");
				AndroidJavaObject unityExceptionObject = unityException.CallStatic<AndroidJavaObject> ("createUnityException", name, stack);
				mNMCrashPlugin.CallStatic ("_logCrashException", unityExceptionObject);
			}
		} 
		catch (Exception e) 
		{
			Console.Write ("Unable to log a crash exception to NMCrash to to an unexpected error: " + e);
		}
	}
}
