/// <summary>
/// Carries every match-user field and adds the address of the assigned matching server.
/// </summary>
public class PktMatchingInfo : PktMatchUserInfo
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
