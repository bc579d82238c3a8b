/*
 * Builds and parses a compact little-endian wire format and runs a client session object on top of
 * it. PnWriter appends integers, compact scalars, byte arrays and GUIDs into a growing buffer, and
 * wraps a finished body in a splitter-plus-length frame. PnFrameDecoder collects TCP bytes and
 * releases one complete body at a time. PnReader walks a body field by field and throws
 * PnFormatException on truncated or malformed input. NativeNetClient holds the current PnSession,
 * which Connect replaces and Disconnect or Dispose clears, and FrameMove dispatches that session's
 * queued events on the calling thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Nettention.Proud
{
/// <summary>
/// Append-only serializer: every write grows the buffer as needed, advances m_len and returns this,
/// so calls can be chained in wire order.
/// </summary>
internal sealed class PnWriter
{
    /// <summary>
    /// Backing store; only the first m_len bytes are meaningful, and the array may be swapped out
    /// when it grows.
    /// </summary>
    private byte[] m_buf;
    private int m_len;

    /// <summary>
    /// The 16-byte floor keeps the doubling in Ensure from starting at zero.
    /// </summary>
    public PnWriter(int capacity) {
        m_buf = new byte[Math.Max(capacity, 16)];
    }

    public int Length { get { return m_len; } }
    /// <summary>
    /// Returns the live backing array rather than a copy, so it is valid only up to Length and only
    /// until the next write that grows it; ToArray returns a trimmed copy.
    /// </summary>
    public byte[] Buffer { get { return m_buf; } }

    /// <summary>
    /// Grows to the larger of double the capacity or the exact need. For example, with capacity 16,
    /// m_len 14 and more 4, need is 18, so the array grows to 32.
    /// </summary>
    private void Ensure(int more) {
        int need = m_len + more;
        if (need > m_buf.Length) {
            int cap = m_buf.Length * 2;
            if (cap < need) cap = need;
            Array.Resize(ref m_buf, cap);
        }
    }

    public PnWriter U8(byte v)          { Ensure(1); m_buf[m_len++] = v;         return this; }
    public PnWriter Bool(bool v)        { return U8(v ? (byte)1 : (byte)0);      }
    /// <summary>
    /// Least significant byte first; for example 0x1234 is written as 0x34 then 0x12.
    /// </summary>
    public PnWriter U16(ushort v)       { Ensure(2); m_buf[m_len++] = (byte)v; m_buf[m_len++] = (byte)(v >> 8); return this; }
    public PnWriter I32(int v)          { Ensure(4); m_buf[m_len++] = (byte)v; m_buf[m_len++] = (byte)(v >> 8); m_buf[m_len++] = (byte)(v >> 16); m_buf[m_len++] = (byte)(v >> 24); return this; }
    /// <summary>
    /// Low 32 bits are written before high 32 bits, which matches PnReader.I64.
    /// </summary>
    public PnWriter I64(long v)         { I32((int)v); return I32((int)(v >> 32)); }
    public PnWriter F64(double v)       { return I64(BitConverter.DoubleToInt64Bits(v)); }

    /// <summary>
    /// Writes only the filledBlockLength bytes that CompactScalarValue produced for v, so the width
    /// depends on the value.
    /// </summary>
    public PnWriter Scalar(long v)      { var s = new CompactScalarValue(); s.MakeBlock(v); return Raw(s.filledBlock, 0, s.filledBlockLength); }

    /// <summary>
    /// A zero or negative count copies nothing, so data may be null when count is zero.
    /// </summary>
    public PnWriter Raw(byte[] data, int offset, int count) {
        if (count > 0) { Ensure(count); System.Buffer.BlockCopy(data, offset, m_buf, m_len, count); m_len += count; }
        return this;
    }

    /*! ByteArray = Scalar(length) + raw bytes。 */
    public PnWriter ByteArray(byte[] data) {
        // A null array is written as a zero length with no bytes, which a reader cannot tell apart
        // from an empty array.
        int n = data == null ? 0 : data.Length;
        Scalar(n);
        return Raw(data, 0, n);
    }

    /// <summary>
    /// Writes the 16 bytes from Guid.ToByteArray, the layout PnReader.Guid passes back to the Guid
    /// constructor.
    /// </summary>
    public PnWriter Guid(System.Guid g) { byte[] b = g.ToByteArray(); return Raw(b, 0, b.Length); }

    public PnWriter EmptyFieldMap()     { return I32(0); }

    public byte[] ToArray() { byte[] a = new byte[m_len]; System.Buffer.BlockCopy(m_buf, 0, a, 0, m_len); return a; }

    /* ======================= framing（发送侧）======================= */

    /*! @brief splitter(2,LE) + Scalar(长度) + 载荷。 */
    public static byte[] Frame(byte[] message, int offset, int count) {
        // The frame is sized exactly as 2 splitter bytes plus the scalar's width plus the body,
        // then filled in that order.
        CompactScalarValue sc = new CompactScalarValue();
        sc.MakeBlock(count);
        byte[] f = new byte[2 + sc.filledBlockLength + count];
        f[0] = 0x13; f[1] = 0x57;
        System.Buffer.BlockCopy(sc.filledBlock, 0, f, 2, sc.filledBlockLength);
        System.Buffer.BlockCopy(message, offset, f, 2 + sc.filledBlockLength, count);
        return f;
    }

    /*! @brief RMI：splitter(LE) + Scalar(1+len) + flag(0x01) + 方法体。 */
    public static byte[] FrameRmi(byte[] payload, int count) {
        CompactScalarValue sc = new CompactScalarValue();
        // The length covers the flag byte as well as the body, so a 10-byte payload is announced
        // as 11. The payload is always read from offset 0.
        sc.MakeBlock(1 + count);
        byte[] f = new byte[2 + sc.filledBlockLength + 1 + count];
        f[0] = 0x13; f[1] = 0x57;
        System.Buffer.BlockCopy(sc.filledBlock, 0, f, 2, sc.filledBlockLength);
        int o = 2 + sc.filledBlockLength;
        f[o] = PnProtocol.MT_Rmi;
        System.Buffer.BlockCopy(payload, 0, f, o + 1, count);
        return f;
    }
}

/* ============================ reader ============================ */

internal sealed class PnReader
{
    private readonly byte[] m_data;
    private int m_pos;
    private readonly int m_end;

    /// <summary>
    /// The reader always runs to the end of the array; offset only sets the start.
    /// </summary>
    public PnReader(byte[] data, int offset) { m_data = data; m_pos = offset; m_end = data.Length; }

    public bool AtEnd     { get { return m_pos == m_end; } }
    public int  Remaining { get { return m_end - m_pos; } }

    /// <summary>
    /// Every fixed-size read calls this before touching the array; a negative n is also rejected,
    /// so Raw and Skip cannot move backwards.
    /// </summary>
    private void Need(int n) {
        if (n < 0 || m_pos + n > m_end)
            throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat,
                "truncated message: need " + n + " bytes at offset " + m_pos + ", have " + (m_end - m_pos));
    }

    public byte   U8()     { Need(1); return m_data[m_pos++]; }
    public bool   Bool()   { return U8() != 0; }
    public ushort U16()    { Need(2); ushort v = (ushort)(m_data[m_pos] | (m_data[m_pos + 1] << 8)); m_pos += 2; return v; }
    public int    I32()    { Need(4); int v = m_data[m_pos] | (m_data[m_pos + 1] << 8) | (m_data[m_pos + 2] << 16) | (m_data[m_pos + 3] << 24); m_pos += 4; return v; }
    /// <summary>
    /// Casting the low half to uint stops sign extension. For example, low bytes FF FF FF FF with
    /// high 0 give 0xFFFFFFFF rather than -1.
    /// </summary>
    public long   I64()    { uint lo = (uint)I32(); int hi = I32(); return ((long)hi << 32) | lo; }
    public long   Scalar() {
        CompactScalarValue sc = new CompactScalarValue();
        // ExtractValue is bounded by m_end; on success the position moves by however many bytes
        // the scalar took.
        if (!sc.ExtractValue(m_data, m_pos, m_end))
            throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat, "bad compact scalar at offset " + m_pos);
        m_pos += sc.extracteeLength;
        return sc.extractedValue;
    }

    public byte[] Raw(int n) {
        Need(n);
        byte[] r = new byte[n];
        Buffer.BlockCopy(m_data, m_pos, r, 0, n);
        m_pos += n;
        return r;
    }

    public void Skip(int n) { Need(n); m_pos += n; }

    public byte[] ByteArray() {
        long n = Scalar();
        // The length is checked as a long against Remaining before the int cast, so a huge
        // announced length is rejected rather than wrapping to a small or negative int.
        if (n < 0 || n > Remaining)
            throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat, "bad ByteArray length " + n);
        return Raw((int)n);
    }

    public string StringA() {
        byte[] ba = ByteArray();
        // The bytes are decoded as UTF-16 little-endian, so an odd count cannot be a whole string.
        if ((ba.Length & 1) != 0)
            throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat, "odd UTF-16 string length " + ba.Length);
        return Encoding.Unicode.GetString(ba, 0, ba.Length);
    }

    public System.Guid Guid() { return new System.Guid(Raw(16)); }

    /// <summary>
    /// Each entry is read as a 16-bit key, a type byte and a payload whose size follows from the
    /// type. Entries are consumed and discarded, and the entry count is returned.
    /// </summary>
    public int SkipFieldMap() {
        int n = I32();
        // Caps the loop so a corrupt count cannot make it spin over thousands of bogus entries.
        if (n < 0 || n > 4096)
            throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat, "bad CompactFieldMap count " + n);
        for (int i = 0; i < n; i++) {
            U16();
            byte t = U8();
            switch (t) {
                case 1: case 2: case 3: Skip(1); break;
                case 4: case 5:         Skip(2); break;
                case 6: case 7: case 10: Skip(4); break;
                case 8: case 9: case 11: Skip(8); break;
                case 12:                StringA(); break;
                case 15:                ByteArray(); break;
                default: throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat,
                                                     "unsupported NetVariant type " + t);
            }
        }
        return n;
    }
}

/* ============================ 帧解码器 ============================ */

/*! @brief 吃 TCP 字节流吐完整消息体。
 *
 * splitter(2, LE)：22291 = 0x13 0x57；22292 = 0x14 0x57 后带 4 字节。
 * 本类只跳过那 4 字节、不做校验。 */
internal sealed class PnFrameDecoder
{
    /// <summary>
    /// Unconsumed bytes always lie between m_start and m_end; TryNext advances m_start and Feed
    /// moves or grows the buffer.
    /// </summary>
    private byte[] m_buf = new byte[65536];
    private int m_start, m_end;

    public int Buffered { get { return m_end - m_start; } }

    public void Feed(byte[] data, int offset, int count) {
        if (count <= 0) return;
        // Space is reclaimed only when the new bytes do not fit after m_end.
        if (m_end + count > m_buf.Length) {
            int n = m_end - m_start;
            // Example: capacity 65536, m_start 60000, m_end 65000 and count 2000 give n 5000;
            // since 7000 fits, the live bytes slide to index 0 instead of allocating.
            if (n + count <= m_buf.Length && m_start > 0) {
                Buffer.BlockCopy(m_buf, m_start, m_buf, 0, n);                 /* 就地压实 */
            }
            else {
                int cap = m_buf.Length;
                while (cap < n + count) cap *= 2;
                byte[] nb = new byte[cap];
                Buffer.BlockCopy(m_buf, m_start, nb, 0, n);
                m_buf = nb;
            }
            m_start = 0;
            m_end = n;
        }
        Buffer.BlockCopy(data, offset, m_buf, m_end, count);
        m_end += count;
    }

    /*! @brief 取出下一条完整消息体；没有完整消息时返回 false（等下一批数据）。 */
    public bool TryNext(out byte[] message) {
        message = null;
        int avail = m_end - m_start;
        if (avail < 2) return false;

        // The splitter is read little-endian from the first two buffered bytes.
        int splitter = m_buf[m_start] | (m_buf[m_start + 1] << 8);
        int p = m_start + 2;
        if (splitter == PnProtocol.SplitterWithMessageId) {                    /* 带 4 字节 */
            // The splitter and its 4 extra bytes must all be present before the length can be
            // located.
            if (avail < 6) return false;
            p += 4;
        }
        else if (splitter != PnProtocol.Splitter) {
            throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat,
                "Received stream from TCP server became inconsistent! (splitter 0x" + splitter.ToString("x4") + ")");
        }

        CompactScalarValue sc = new CompactScalarValue();
        // A failed parse is treated as "need more bytes" while fewer than 10 bytes follow the
        // splitter; with 10 or more, the stream is declared broken.
        if (!sc.ExtractValue(m_buf, p, m_end)) {
            if (m_end - p >= 10)
                throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat,
                    "Received stream from TCP server became inconsistent! (bad length)");
            return false;
        }
        long len = sc.extractedValue;
        if (len < 0)
            throw new PnFormatException(ErrorType.ErrorType_InvalidPacketFormat,
                "Received stream from TCP server became inconsistent! (length " + len + ")");
        // Checked before waiting for the body, so an oversized announcement fails at once instead
        // of buffering the whole message.
        if (len > MaxMessageLength)
            throw new PnFormatException(ErrorType.ErrorType_TooLargeMessageDetected,
                "Received a message of " + len + " bytes, limit " + MaxMessageLength);
        p += sc.extracteeLength;

        if (m_end - p < len) return false;          /* 体未收全 */

        message = new byte[len];
        Buffer.BlockCopy(m_buf, p, message, 0, (int)len);
        // Consumes the whole frame; when nothing is left, both indexes reset to 0 so Feed has the
        // full array to append into.
        m_start = p + (int)len;
        if (m_start == m_end) m_start = m_end = 0;
        return true;
    }

    /// <summary>
    /// Upper bound enforced per message by TryNext; it can be changed between calls.
    /// </summary>
    public int MaxMessageLength = PnProtocol.DefaultMessageMaxLength;
}

/// <summary>
/// Plain settings record filled in one pass by Read.
/// </summary>
internal sealed class PnNetSettings
{
    public int  FallbackMethod, ServerMessageMaxLength, ClientMessageMaxLength;
    public int  DefaultTimeoutTimeMs, AutoConnectionRecoveryTimeoutMs;
    public int  DirectP2PStartCondition;
    public int  OverSendSuspectingThresholdInBytes;
    public bool EnableNagleAlgorithm;
    public int  EncryptedMessageKeyLength, FastEncryptedMessageKeyLength;
    public bool AllowServerAsP2PGroupMember, EnableEncryptedMessaging, EnableP2PEncryptedMessaging;
    public bool UpnpDetectNatDevice, UpnpTcpAddPortMapping;
    public bool Flag34, Flag35, Flag36;
    public int  Int30;

    /// <summary>
    /// Fields are read in exactly this wire order, so adding or reordering one shifts every later
    /// field. Byte fields cast to sbyte sign-extend, for example 0xFF becomes -1.
    /// </summary>
    public static PnNetSettings Read(PnReader r) {
        return new PnNetSettings {
            FallbackMethod = (sbyte)r.U8(),
            ServerMessageMaxLength = r.I32(), ClientMessageMaxLength = r.I32(),
            DefaultTimeoutTimeMs = r.I32(), AutoConnectionRecoveryTimeoutMs = r.I32(),
            DirectP2PStartCondition = (sbyte)r.U8(), OverSendSuspectingThresholdInBytes = r.I32(),
            EnableNagleAlgorithm = r.Bool(),
            EncryptedMessageKeyLength = r.I32(), FastEncryptedMessageKeyLength = r.I32(),
            AllowServerAsP2PGroupMember = r.Bool(), EnableEncryptedMessaging = r.Bool(),
            EnableP2PEncryptedMessaging = r.Bool(),
            UpnpDetectNatDevice = r.Bool(), UpnpTcpAddPortMapping = r.Bool(),
            Flag34 = r.Bool(), Flag35 = r.Bool(), Flag36 = r.Bool(),
            Int30 = r.I32()
        };
    }
}
}

namespace Nettention.Proud
{
/// <summary>
/// Thin owner of one PnSession at a time; readers copy m_session into a local before use, so a
/// concurrent Disconnect cannot null it mid-call.
/// </summary>
public class NativeNetClient : IDisposable
{
    private readonly NetClient m_owner;
    /// <summary>
    /// volatile so a session replaced on one thread is seen by FrameMove or SendRmi on another.
    /// </summary>
    private volatile PnSession m_session;
    private bool m_disposed;
    private bool m_inFrameMove;

    internal NativeNetClient(NetClient owner)
    {
        m_owner = owner;
        m_session = null;
    }

    ~NativeNetClient()
    {
        Dispose();
    }

    /// <summary>
    /// The lock lets only the first caller take the session, and CloseByUser runs outside the lock.
    /// Later calls, including the finalizer's, find nothing to close.
    /// </summary>
    public virtual void Dispose()
    {
        PnSession s = null;
        lock(this)
        {
            if(m_disposed==false)
            {
                m_disposed = true;
                s = m_session;
                m_session = null;
            }
        }

        if(s!=null)
            s.CloseByUser();

        System.GC.SuppressFinalize(this);
    }

    public virtual int GetInternalVersion() { return PnProtocol.InternalNetVersion; }
    public virtual HostID GetLocalHostID() {
        PnSession s = m_session;
        return s==null ? HostID.HostID_None : s.LocalHostID;
    }

    public bool HasServerConnection() {
        PnSession s = m_session;
        return s!=null && s.IsServerConnected;
    }

    /// <summary>
    /// An inactive previous session is simply dropped from the field; an active or connecting one
    /// causes an exception instead of being replaced.
    /// </summary>
    internal bool Connect(NetConnectionParam param)
    {
        if(m_disposed) throw new ObjectDisposedException("NetClient");
        PnSession prev = m_session;
        if(prev!=null) {
            if(prev.IsActive)
                throw new Exception("NetClient.Connect: a connection to the server exists or is in progress. Call Disconnect() first.");
            m_session = null;
        }
        PnSession s = new PnSession(param);
        m_session = s;
        s.Start();
        return true;
    }

    internal void Disconnect()
    {
        PnSession s = m_session;
        if(s==null)
            return;
        // The field is cleared before closing, so IsCurrent for this session is false from that
        // point on.
        m_session = null;
        s.CloseByUser();
    }

    /// <summary>
    /// Dispatch queued OnXX events ONLY on this calling thread.
    /// </summary>
    public void FrameMove()
    {
        PnSession s = m_session;
        // m_inFrameMove turns a FrameMove call made from inside an event handler into a no-op.
        if(s==null || m_inFrameMove)
            return;

        m_inFrameMove = true;
        try
        {
            s.NoteFrameMove();

            // Dispatch queued OnXX events without reentrancy
            int n = s.PendingEventCount;
            PnEvent ev;
            // The count is captured first, so events queued by handlers wait for the next
            // FrameMove. The loop also stops once a handler disconnects or reconnects, because
            // m_session no longer equals s.
            while(n-- > 0 && m_session==s && s.TryDequeue(out ev))
                m_owner.DispatchEvent(ev, s);
        }
        finally
        {
            m_inFrameMove = false;
        }
    }

    internal bool IsCurrent(PnSession s)
    {
        // True only for the session still held here and not closed by the user, so work belonging
        // to a replaced session can be told apart.
        return m_session==s && s!=null && (!s.UserClosed);
    }

    internal int GetLastReliablePingMs(HostID remoteHostID) {
        // Only the server link reports a ping: other hosts return -1, and a missing session
        // returns 0.
        if (remoteHostID != HostID.HostID_Server)
            return -1;
        PnSession s = m_session;
        return s == null ? 0 : s.LastPingMs;
    }

    internal bool SendRmi(HostID[] remotes, byte[] data, int count)
    {
        PnSession s = m_session;
        if(s==null || remotes==null) return false;
        bool sent = false;
        // Only server entries are sent, and at most one send happens even if the server is listed
        // more than once; the result is false when no server is listed.
        for(int i=0;i<remotes.Length;i++)
            if(remotes[i]==HostID.HostID_Server && !sent)
                sent = s.SendRmi(data,count);
        return sent;
    }
}
}
