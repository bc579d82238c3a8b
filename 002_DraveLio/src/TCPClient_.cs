/*
 * Abstract base for ProudNet TCP clients. Subclasses implement Init, Connect, Disconnect and
 * Update, and set state, client, server address and CloseReason. The base turns those into shared
 * checks and provides error text and network logging.
 */
using Nettention.Proud;
using UnityEngine;

public abstract class TCPClient_ : ITCPClient
{
    /// <summary>
    /// One protocol GUID, held as a System.Guid and, on the next line, as a ProudNet Guid built
    /// from it.
    /// </summary>
    protected static System.Guid protocolversion = new System.Guid("{0xa9b4aee3,0xe1ee,0x43f4,{0x94,0x70,0xdb,0x35,0xeb,0x34,0x68,0x9b}}");
    protected static readonly Guid protocol_version = new Guid(protocolversion);

    public abstract ServerType ServerType { get; }

    protected TCPClient_()
    {

    }

    public abstract void Init();
    public abstract void Connect(string ip, int port);
    public abstract void Disconnect();
    public abstract void Update();

    public TCPClientConnectState state { get; protected set; }
    protected NetClient client { get; set; }

    public string server_ip { get; protected set; }
    public int server_port { get; protected set; }
    public eErrorCode CloseReason { get; protected set; }

    /// <summary>
    /// Port -1 makes HasServerInfo false until an address is set again.
    /// </summary>
    public void ClearServerInfo()
    {
        server_ip = string.Empty;
        server_port = -1;
    }
    
    /// <summary>
    /// True while a server connection exists, or whenever state is above TCP_NONE_STATE, even with
    /// no client.
    /// </summary>
    public bool IsConnecting
    {
        get { return (client != null && client.HasServerConnection()) || (TCPClientConnectState.TCP_NONE_STATE < state); }
    }
    public bool HasServerInfo
    {
        get { return (!string.IsNullOrEmpty(server_ip) && 0 <= server_port); }
    }
    public bool IsValid
    {
        get { return (client != null); }
    }

    protected static string ProudNetErrorString(ErrorType type)
    {
        return ErrorInfo.TypeToString(type);
    }

    /// <summary>
    /// Builds a timestamped line but emits it only for messages that start with a three-character
    /// tag. "[E]" logs an error and "[W]" logs a network-filtered warning; other messages and empty
    /// ones produce no output.
    /// </summary>
    protected static void Logging(string message)
    {
        if (string.IsNullOrEmpty(message))
            return;

        System.Text.StringBuilder sb = Debug.Append("[NETWORK][").Append(System.DateTime.Now.ToString("HH:mm:ss")).Append("]").Append(" - ").Append(message);
        if (3 <= message.Length && message[0] == '[' && message[2] == ']')
        {
            if (message[1] == 'E')
                Debug.LogError(sb, null);
            else if (message[1] == 'W')
                Debug.LogWarning(sb, null, LogFilter.NETWORK);
        }
    }
}
