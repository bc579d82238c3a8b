/// <summary>
/// A server connection as scene code sees it when the client reports back (TCPClient_).
/// </summary>
public interface ITCPClient
{
    ServerType ServerType { get; }
    eErrorCode CloseReason { get; }
}
