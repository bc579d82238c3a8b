
/// <summary>
/// All request fields, plus the matching server address also found on PktMatchingInfo.
/// </summary>
public class PktReMatchInfo : PktMatchingRequest
{
    /// <summary>
    /// 이 플레이어에게 띄어진 매칭서버의 ip
    /// </summary>
    public string matchingServerIP;

    /// <summary>
    /// 이 플레이어에게 띄어진 매칭서버의 port
    /// </summary>
    public int matchingServerPort;
}
