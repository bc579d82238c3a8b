/// <summary>
/// GetServerConnectionState 함수의 반환 정보
/// PKErrorInfo 참조
/// </summary>
public class PkServerConnectionState
{
    /// <summary>
    /// ConnectionState 타입이 값으로 채워짐.
    /// </summary>
    public int connectionState;

    /// <summary>
    /// Defaults to false. connectionState is stored as an int, not as the enum type.
    /// </summary>
    public bool realUdpEnabled;
}
