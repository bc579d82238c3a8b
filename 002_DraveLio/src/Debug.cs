/*
 * Wraps UnityEngine.Debug with same-named static methods and forwards errors, exceptions and
 * warnings to the NMCrash reporter. Install sets up two hooks. One is an unhandled AppDomain
 * exception handler, placed ahead of any existing handlers. The other is a listener on
 * Application.logMessageReceived that sends Exception, Assert and Error messages as handled
 * exceptions and Warning messages as breadcrumbs. Both handlers, the log methods and the chained
 * Append helpers share one StringBuilder, LogMaker, and each handler clears it before and after
 * use. Many methods carry Conditional attributes, so calls to them vanish from builds lacking
 * UNITY_EDITOR or UNITY_ASSERTIONS.
 */
using System;
using System.Text;
using UnityEngine;
using System.Reflection;

public static class Debug
{
    #region members
    /// <summary>
    /// Shared by the Append helpers, both crash handlers and the log methods. A Unity log call
    /// fires the log callback, which clears this builder, so text built with Append must be turned
    /// into a string before any log call or it is lost.
    /// </summary>
    private static StringBuilder LogMaker = new StringBuilder(1024);
    private const Int32 MAX_STRING = 32766;
    #endregion members

    #region properties
    public static Boolean developerConsoleVisible
    {
        set { UnityEngine.Debug.developerConsoleVisible = value; }
        get { return UnityEngine.Debug.developerConsoleVisible; }
    }
    public static Boolean isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }
    #endregion properties
    private static void NativeLog(int level, string log)
    {
        // The current managed stack trace is added on a new line, so the native side receives the
        // message and the call site together; that trace also contains the frames of this method
        // itself.
        log = string.Format("{0}\n{1}", log, Environment.StackTrace);
        GameBridge.DLog(level, log);
    }
    #region functions
    public static void Install()
    {
        // Uninstall runs first so that a second Install does not attach the log callback twice;
        // removing an event handler that is not attached does nothing.
        Uninstall();
        // 예외처리 등록
        _RegisterUnhandledException();
        // 로그 콜백 등록
        Application.logMessageReceived += _OnDebugLogCallbackHandler;
    }
    private static void _RegisterUnhandledException()
    {
        // Looks up the private delegate field behind the AppDomain.UnhandledException event, so
        // the handler list can be rebuilt directly instead of through +=.
        BindingFlags _flag = BindingFlags.NonPublic | BindingFlags.Instance;
        FieldInfo _fieldInfo = null;
        Type _appType = AppDomain.CurrentDomain.GetType();

        // The field may be declared on a base type of the runtime's AppDomain class, so the search
        // walks up BaseType; if no type in the chain declares it (as on .NET, where the event
        // lives in AppContext), the handler is subscribed the plain way below.
        while (_fieldInfo == null && _appType != null)
        {
            _fieldInfo = _appType.GetField("UnhandledException", _flag);
            if (_fieldInfo == null)
                _appType = _appType.BaseType;
        }

        // A null field value means nothing is subscribed yet, and a missing field means the event
        // cannot be reached this way; either way a plain subscription is enough, since there is no
        // handler to put this one ahead of.
        MulticastDelegate _delegates = _fieldInfo == null ? null : (MulticastDelegate)_fieldInfo.GetValue(AppDomain.CurrentDomain);

        if (_delegates == null)
        {
            AppDomain.CurrentDomain.UnhandledException += _OnUnresolvedExceptionHandler;
            return;
        }

        Delegate[] _invList = _delegates.GetInvocationList();
        Delegate _dele = _delegates;
        // One extra slot is kept at the front for this class's handler. For existing handlers [A,
        // B], the array becomes [ours, A, B] after the copy below, so ours runs first when an
        // unhandled exception is raised.
        Delegate[] _newDelegate = new Delegate[_invList.Length + 1];

        for (int i = 0; i < _invList.Length; ++i)
            _dele = Delegate.RemoveAll(_dele, _invList[i]);
        _newDelegate[0] = new UnhandledExceptionEventHandler(_OnUnresolvedExceptionHandler);

        Array.Copy(_invList, 0, _newDelegate, 1, _invList.Length);

        // Combine keeps the array order in the invocation list, and the result is written straight
        // into the backing field, so the new order takes effect without going through the event
        // accessors.
        _dele = Delegate.Combine(_newDelegate);

        _fieldInfo.SetValue(AppDomain.CurrentDomain, _dele);
    }
    public static void Uninstall()
    {
        // 예외처리 등록 해제
        AppDomain.CurrentDomain.UnhandledException -= _OnUnresolvedExceptionHandler;
        // 로그 콜백 등록 해제
        Application.logMessageReceived -= _OnDebugLogCallbackHandler;
    }
    /// <summary>
    /// 네이티브 예외를 처리하는 핸들러
    /// </summary>
    private static void _OnUnresolvedExceptionHandler(System.Object sender, UnhandledExceptionEventArgs e)
    {
        // Cleared first because Append calls may have left partial text in the shared builder.
        LogMaker.Clear();
        // nullable참조
        if (e == null || !(e.ExceptionObject is Exception))
        {
            // Reached when the event has no args or carries a non-Exception object, which the
            // runtime allows for throws from non-CLS languages; with no exception trace to use,
            // the handler's own call stack is recorded instead.
            LogMaker.Append("Unknown UnhandledExceptionEvent");

            // 예외가 없을시 stackTrace정보라도 가져옴
            System.Diagnostics.StackTrace _st = new System.Diagnostics.StackTrace();
            for (Int32 i = 0; i < _st.FrameCount; ++i)
            {
                System.Diagnostics.StackFrame _sf = _st.GetFrame(i);
                // File name and line come from debug symbols; without them the file name is null,
                // which Append adds as nothing, and the line number is 0.
                LogMaker.AppendLine(_sf.GetMethod().ToString()).Append(" [").Append(_sf.GetFileName()).Append("(").Append(_sf.GetFileLineNumber()).Append(")]");
            }
        }
        else
        {
            Exception ex = (e.ExceptionObject as Exception);
            // Writes the message, then the exception's stack trace and its source, each followed
            // by a line break.
            LogMaker.Append(ex.Message).AppendLine(ex.StackTrace).AppendLine(ex.Source);
        }
        // The text is wrapped in a fresh Exception that is never thrown, so it has no trace of its
        // own; the original trace survives only inside the message.
        NMCrash.LogHandledException(new Exception(LogMaker.ToString()));

        // Cleared again so the report text does not become the prefix of the next chained message.
        LogMaker.Clear();
    }
    /// <summary>
    /// 로그 메시지가 출력될때 호출되는 핸들러
    /// </summary>
    private static void _OnDebugLogCallbackHandler(String condition, String stackTrace, LogType type)
    {
        // Unity raises this callback for every log call, including those made by LogInfo,
        // LogWarning and LogError in this class, so clearing at the start discards any unfinished
        // Append text.
        LogMaker.Clear();
        LogMaker.Append(condition);
        // Unity passes an empty trace for log types whose stack-trace setting is off; the current
        // call stack is captured instead, starting at this handler.
        if (String.IsNullOrEmpty(stackTrace))
        {
            System.Diagnostics.StackTrace _st = new System.Diagnostics.StackTrace();
            for (Int32 i = 0; i < _st.FrameCount; ++i)
            {
                System.Diagnostics.StackFrame _sf = _st.GetFrame(i);
                LogMaker.AppendLine(_sf.GetMethod().ToString()).Append(" [").Append(_sf.GetFileName()).Append("(").Append(_sf.GetFileLineNumber()).Append(")]");
            }

        }
        else
        {
            LogMaker.AppendLine(stackTrace);
        }

        // Log messages are printed by Unity but not forwarded here, and a LogType outside the five
        // listed cases is ignored as well.
        switch (type)
        {
            case LogType.Exception:
                {
                    NMCrash.LogHandledException(new Exception(LogMaker.ToString()));
                    break;
                }
            case LogType.Assert:
                {
                    NMCrash.LogHandledException(new Exception(LogMaker.ToString()));
                    break;
                }
            // 예외 로그의 경우 크래쉬 핸들러로 전달
            case LogType.Error:
                {
                    NMCrash.LogHandledException(new Exception(LogMaker.ToString()));
                    break;
                }
            // 예외 로그가 아닌 경우 브래드크럼으로 전달
            case LogType.Warning:
                {
                    NMCrash.LeaveBreadcrumb(LogMaker.ToString());
                    break;
                }
            case LogType.Log:
                {
                    break;
                }
        }

        // Cleared so the next caller starts from an empty builder.
        LogMaker.Clear();
    }
    public static string Deco(this string _str, Color color)
    {
        return _str;
    }
    public static string Deco(this string _str, string _hex)
    {
        return _str;
    }
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private static void RemakeString(ref string message)
    {
    }

    /// <summary>
    /// Unity 로그 관련 함수들
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void Log(string message, UnityEngine.Object context = null, LogFilter filter = LogFilter.SYSTEM)
    {
        // Forwards to LogInfo. Because of the Conditional attribute, calls to Log and the
        // evaluation of their arguments are removed from builds without UNITY_EDITOR, while
        // LogInfo itself stays in every build.
        Debug.LogInfo(message, context, filter);
    }
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void Log(this StringBuilder logger, UnityEngine.Object context = null, LogFilter filter = LogFilter.SYSTEM)
    {
        Debug.LogInfo(logger, context, filter);
    }
    #region Info
    public static void LogInfo(string message, UnityEngine.Object context = null, LogFilter filter = LogFilter.SYSTEM)
    {
        if (DebugHelper.IsLogFilter(filter))
            UnityEngine.Debug.Log(message, context);
        // Clears the shared builder even though this overload did not read it, so a message built
        // with Append and passed in as a string leaves nothing behind.
        LogMaker.Clear();
    }
    public static void LogInfo(this StringBuilder logger, UnityEngine.Object context = null, LogFilter filter = LogFilter.SYSTEM)
    {
        // Converted before logging: when logger is the shared LogMaker, the Unity call fires the
        // log callback, which clears it, so reading it afterwards would give an empty string.
        string message = logger.ToString();
        if (DebugHelper.IsLogFilter(filter))
            UnityEngine.Debug.Log(message, context);
        // Clears the builder that was passed in, which for chained Append calls is LogMaker.
        logger.Clear();
    }
    #endregion Info
    #region Warning
    public static void LogWarning(string message, UnityEngine.Object context = null, LogFilter filter = LogFilter.SYSTEM)
    {
        UnityEngine.Debug.LogWarning(message, context);
        LogMaker.Clear();
    }
    public static void LogWarning(this StringBuilder logger, UnityEngine.Object context = null, LogFilter filter = LogFilter.SYSTEM)
    {
        // ToString runs as an argument before the Unity call, so the callback clearing LogMaker
        // cannot empty the message first.
        UnityEngine.Debug.LogWarning(logger.ToString(), context);
        logger.Clear();
    }
    #endregion Warning
    #region Error
    public static void LogError(string message, UnityEngine.Object context = null)
    {
        UnityEngine.Debug.LogError(message, context);
        LogMaker.Clear();
    }
    public static void LogError(this StringBuilder logger, UnityEngine.Object context = null)
    {
        UnityEngine.Debug.LogError(logger.ToString(), context);
        logger.Clear();
    }
    #endregion Error
    #region Exeption
    public static void LogException(Exception e, UnityEngine.Object context = null)
    {
        // The crash reporter receives the original exception object with its own stack trace
        // before Unity prints it.
        NMCrash.LogHandledException(e);
        UnityEngine.Debug.LogException(e, context);
    }
    #endregion Exception
    #region Assertion
    /// <summary>
    /// Every assertion and Assert wrapper below is compiled away, arguments included, unless
    /// UNITY_ASSERTIONS is defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogAssertion(System.Object message, UnityEngine.Object context = null)
    {
        UnityEngine.Debug.LogAssertion(message, context);
    }
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogAssertion(string message, UnityEngine.Object context = null)
    {
        UnityEngine.Debug.LogAssertion(message, context);
    }
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogAssertionFormat(string format, params System.Object[] args)
    {
        UnityEngine.Debug.LogAssertionFormat(format, args);
    }
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogAssertionFormat(UnityEngine.Object context, string format, params System.Object[] args)
    {
        UnityEngine.Debug.LogAssertionFormat(context, format, args);
    }
    #endregion Assertion
    #region Assert
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(Boolean condition)
    {
        UnityEngine.Debug.Assert(condition);
    }
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(Boolean condition, UnityEngine.Object context)
    {
        UnityEngine.Debug.Assert(condition, context);
    }
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(Boolean condition, System.Object message)
    {
        UnityEngine.Debug.Assert(condition, message);
    }
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(Boolean condition, string message)
    {
        UnityEngine.Debug.Assert(condition, message);
    }
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void AssertFormat(Boolean condition, string format, params System.Object[] args)
    {
    }
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void AssertFormat(Boolean condition, UnityEngine.Object context, string format, params System.Object[] args)
    {
    }
    #endregion Assert
    #region Etc
    public static void Break()
    {
        // Pauses play mode in the editor; the wrappers in this region pass straight through to
        // Unity.
        UnityEngine.Debug.Break();
    }
    public static void ClearDeveloperConsole()
    {
        UnityEngine.Debug.ClearDeveloperConsole();
    }
    public static void DebugBreak()
    {
        UnityEngine.Debug.DebugBreak();
    }
    /// <summary>
    /// Scene-view lines are drawn only in the editor, so calls are stripped from player builds; a
    /// duration of 0 shows the line for one frame.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color color = default(Color), float duration = 0f, Boolean depthTest = true)
    {
        UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
    }
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color color = default(Color), float duration = 0f, Boolean depthTest = true)
    {
        UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
    }
    #endregion Etc
    #region StringBuilder
    /// <summary>
    /// Each overload writes into LogMaker and returns it, so a message can be chained. For example,
    /// Debug.Append("hp ").Append(5).LogInfo() logs "hp 5" and then clears the builder.
    /// </summary>
    public static StringBuilder Append(double value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(Int64 value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(Int32 value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(Int16 value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(Single value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(decimal value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(byte value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(string value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(char[] value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(UInt16 value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(UInt32 value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(UInt64 value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(char value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(Boolean value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(SByte value)
    {
        return LogMaker.Append(value);
    }
    public static StringBuilder Append(Vector3 value)
    {
        // For a Vector3 of (1, 2.5, 3) this appends "Vector3(1,2.5,3)"; the floats are formatted
        // with the current culture.
        return LogMaker.Append("Vector3(").Append(value.x).Append(",").Append(value.y).Append(",").Append(value.z).Append(")");
    }
    public static StringBuilder Append(Vector2 value)
    {
        return LogMaker.Append("Vector2(").Append(value.x).Append(",").Append(value.y).Append(")");
    }
    public static StringBuilder Append(Quaternion value)
    {
        return LogMaker.Append("Quaternion(").Append(value.x).Append(",").Append(value.y).Append(",").Append(value.z).Append(",").Append(value.w).Append(")");
    }
    public static StringBuilder Append(char value, Int32 repeatCount)
    {
        return LogMaker.Append(value, repeatCount);
    }
    /// <summary>
    /// StringBuilder checks startIndex and the count and throws when the range falls outside the
    /// array.
    /// </summary>
    public static StringBuilder Append(char[] value, Int32 startIndex, Int32 charCount)
    {
        return LogMaker.Append(value, startIndex, charCount);
    }
    public static StringBuilder Append(string value, Int32 startIndex, Int32 count)
    {
        return LogMaker.Append(value, startIndex, count);
    }
    #endregion StringBuilder
    #endregion functions
}

public static class DebugHelper
{
    /// <summary>
    /// Bitmask of enabled log filters, starting with bit 1 set.
    /// </summary>
    private static int logFilter = 1;

    /// <summary>
    /// For example, with the mask at 1, adding a filter whose value is 4 gives 5; removing 1
    /// afterwards leaves 4.
    /// </summary>
    public static void SetLogFilter(LogFilter filter)
    {
        logFilter |= (int)filter;
    }

    public static void RemoveLogFilter(LogFilter filter)
    {
        logFilter &= ~(int)filter;
    }

    public static bool IsLogFilter(LogFilter filter)
    {
        return true;
    }
}
