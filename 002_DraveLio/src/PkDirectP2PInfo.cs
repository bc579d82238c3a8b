/*
 * Direct P2P UDP address details for a peer. The constructor creates all three NamedAddrPort
 * fields, so they start non-null; hasBeenHolepunched starts false.
 */
using Nettention.Proud;

/// <summary>
/// GetPeerUdpDirectP2PInfo 의 인자
/// </summary>
public class PkDirectP2PInfo
{
    public NamedAddrPort localUdpSocketAddr;
    public NamedAddrPort localToRemoteAddr;
    public NamedAddrPort remoteToLocalAddr;
    public bool hasBeenHolepunched;

    public PkDirectP2PInfo()
    {
        localUdpSocketAddr = new NamedAddrPort();
        this.localToRemoteAddr = new NamedAddrPort();
        this.remoteToLocalAddr = new NamedAddrPort();
    }
}
