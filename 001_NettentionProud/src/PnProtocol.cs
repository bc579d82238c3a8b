/*
 * Holds the client protocol's shared wire constants and the event record that carries results to
 * NetClient.DispatchEvent. The constants cover frame splitter markers, internal message IDs for
 * each direction and one-byte message types. DispatchEvent switches on the event's Type to pass a
 * join result, a leave or a received RMI to the matching handler.
 */
namespace Nettention.Proud
{
    static class PnProtocol
    {
        public const ushort Splitter = 0x5713;

        public const ushort SplitterWithMessageId = 0x5714;

        public const int InternalNetVersion = 197141;

        public const int RuntimePlatform = 1073741845;

        public const int DefaultMessageMaxLength = 65536;

        #region C->S

        /// <summary>
        /// [TCP][UDP]
        /// </summary>
        public const ushort C2S_ReliablePing = 0xFA01;

        /// <summary>
        /// [TCP]
        /// </summary>
        public const ushort C2S_ShutdownTcp = 0xFA06;

        #endregion

        #region S->C

        /// <summary>
        /// S2C_First and S2C_Last bound the server-to-client internal IDs, and each S2C constant
        /// here lies inside that range; InternalRmiFirst (0xF618) sits one below S2C_First.
        /// </summary>
        public const ushort S2C_First = 0xF619;

        /// <summary>
        /// [TCP][UDP]
        /// </summary>
        public const ushort S2C_ReliablePong = 0xF620;
        public const ushort S2C_ShutdownTcpAck = 0xF625;
        public const ushort S2C_RequestAutoPrune = 0xF626;
        public const ushort S2C_NotifyChangedTimeoutTime = 0xF62B;

        public const ushort S2C_Last = 0xF9FF;

        #endregion

        public const ushort InternalRmiFirst = 0xF618;

        #region message type
        public const byte MT_Rmi = 1;
        public const byte MT_UserMessage = 2;

        public const byte MT_ConnectServerTimedout = 4;
        public const byte MT_NotifyStartupEnvironment = 5;
        public const byte MT_ConnectionRequest = 6;
        public const byte MT_NotifyProtocolVersionMismatch = 11;
        public const byte MT_NotifyServerDeniedConnection = 12;
        public const byte MT_NotifyServerConnectSuccess = 13;
        public const byte MT_UnreliablePing = 33;
        public const byte MT_UnreliablePong = 35;
        public const byte MT_NotifyLicenseMismatch = 57;
        #endregion
    }

    internal enum PnEventType
    {
        JoinServerComplete,
        LeaveServer,
        Rmi,
    }

    /// <summary>
    /// One event the session thread queues for FrameMove: a join result with the server's reply,
    /// a leave, or a received RMI (the whole message, its type byte first).
    /// </summary>
    internal sealed class PnEvent
    {
        public PnEventType Type;
        public ErrorInfo Error;
        public byte[] Data;

        /// <summary>
        /// The reply may be null or empty; DispatchEvent turns either into a null ByteArray before
        /// calling the join handler.
        /// </summary>
        public static PnEvent Join(ErrorInfo error, byte[] reply)
        {
            return new PnEvent { Type = PnEventType.JoinServerComplete, Error = error, Data = reply };
        }

        /// <summary>
        /// Data stays null because only Error reaches the leave handler.
        /// </summary>
        public static PnEvent Leave(ErrorInfo error)
        {
            return new PnEvent { Type = PnEventType.LeaveServer, Error = error };
        }

        /// <summary>
        /// The message must hold at least three bytes: OnReceiveRmi takes the ID from message[1] |
        /// message[2] &lt;&lt; 8 and starts reading at offset 1. For example, bytes {1, 0x34, 0x12}
        /// yield RMI ID 0x1234.
        /// </summary>
        public static PnEvent Rmi(byte[] message)
        {
            return new PnEvent { Type = PnEventType.Rmi, Data = message };
        }
    }
}
