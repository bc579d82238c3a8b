/// <summary>
/// GetNetClientStats 함수의 인자
/// </summary>
public class PkNetClientStats
{
    /// <summary>
    /// Every counter is unsigned 64-bit and starts at 0. UDP tracks both packet counts and bytes;
    /// TCP tracks bytes only.
    /// </summary>
    public ulong totalTcpReceiveBytes;
    public ulong totalTcpSendBytes;
    public ulong totalUdpSendCount;
    public ulong totalUdpSendBytes;
    public ulong totalUdpReceiveCount;
    public ulong totalUdpReceiveBytes;

    /// <summary>
    /// 리모트 피어의 개수
    /// </summary>
    public uint remotePeerCount;

    /// <summary>
    /// 서버측 UDP 사용가능 상태(이제 이 3개는 반드시 설정된다)
    /// </summary>
    public bool serverUdpEnabled;

    /// <summary>
    /// 다이렉트 P2P UDP 사용가능한 피어의 개수
    /// </summary>
    public uint directP2PEnabledPeerCount;
}
