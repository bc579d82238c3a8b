using Nettention.Proud;

/// <summary>
/// OnError콜백의 info인자와 OnException 콜백의 exceptionInfo인자에서 넘어오는 정보입니다.
/// </summary>
public class PkErrorInfo
{
    /// <summary>
    /// ErrorType 타입과 ExceptionType 타입 중 하나.
    /// </summary>
    public ushort errorType;

    /// <summary>
    /// [정보전달] DetailType 타입이 넘어옵니다.
    /// errorType이 ErrorType_Ok일 때는 DetailType의 모든 알려진 값을 넘나듭니다. 
    /// errorType이 ErrorType_ExceptionFromRemote, ErrorType_ConnectedSocketException, ErrorType_NetGroupException, ErrorType_JitException일 때는 DetailType 타입에 정의된 일부 항목만 전달됩니다.
    /// </summary>
    public ushort detailType;

    /// <summary>
    /// 오류가 발생한 HostID.
    /// </summary>
    public HostID remote;

    /// <summary>
    /// (옵션) 에러에 관한 부가적인 코멘트.
    /// </summary>
    public string comment;

    /// <summary>
    /// Only remote gets an explicit default. errorType and detailType start at 0 and comment starts
    /// at null until the callback fills them.
    /// </summary>
    public PkErrorInfo()
    {
        this.remote = HostID.HostID_None;
    }
}
