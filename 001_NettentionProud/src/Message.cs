using System;
using System.Text;

namespace Nettention.Proud
{
	/// <summary>
	/// An RMI body being written or read, in the wire formats of PnWriter and PnReader: integers
	/// little-endian at their own width, bool one byte, float and double as their IEEE bits, an
	/// RmiID two bytes, strings and byte arrays as a compact-scalar byte count and the bytes
	/// (strings in UTF-16).
	/// </summary>
	/// <remarks>
	/// A Read that finds too few bytes, or a bad length, returns false and leaves both the value
	/// and ReadOffset as they were.
	/// </remarks>
	public class Message
	{
		byte[] m_buf;
		int m_len;
		int m_readOffset;

		public Message()
		{
			m_buf = new byte[64];
		}

		/// <summary>
		/// Reads the bytes of data; they are not copied, a later Write grows into a new array.
		/// </summary>
		public Message(ByteArray data)
		{
			m_buf = data.data;
			m_len = data.Count;
		}

		public bool SimplePacketMode { get; set; }

		public int Length
		{
			get { return m_len; }
		}

		public int ReadOffset
		{
			get { return m_readOffset; }
			set
			{
				if (value < 0 || value > m_len)
					throw new ArgumentOutOfRangeException("value");
				m_readOffset = value;
			}
		}

		/// <summary>
		/// A copy of the bytes written so far.
		/// </summary>
		public ByteArray Data
		{
			get { return new ByteArray(m_buf, m_len); }
		}

		internal byte[] RawBuffer
		{
			get { return m_buf; }
		}

		#region Write

		void Ensure(int more)
		{
			int need = m_len + more;
			// Also taken when m_buf is a caller's array exactly m_len long, so that is never
			// written into.
			if (need > m_buf.Length)
			{
				byte[] bigger = new byte[Math.Max(m_buf.Length * 2, need)];
				Buffer.BlockCopy(m_buf, 0, bigger, 0, m_len);
				m_buf = bigger;
			}
		}

		void WriteBits(ulong v, int size)
		{
			Ensure(size);
			for (int i = 0; i < size; i++)
				m_buf[m_len++] = (byte)(v >> (8 * i));
		}

		void WriteScalar(long v)
		{
			CompactScalarValue s = new CompactScalarValue();
			s.MakeBlock(v);
			WriteRaw(s.filledBlock, s.filledBlockLength);
		}

		void WriteRaw(byte[] data, int count)
		{
			if (count <= 0)
				return;
			Ensure(count);
			Buffer.BlockCopy(data, 0, m_buf, m_len, count);
			m_len += count;
		}

		public void Write(RmiID v)    { WriteBits((ushort)v, 2); }
		public void Write(bool v)     { WriteBits(v ? 1UL : 0UL, 1); }
		public void Write(byte v)     { WriteBits(v, 1); }
		public void Write(short v)    { WriteBits((ulong)v, 2); }
		public void Write(ushort v)   { WriteBits(v, 2); }
		public void Write(int v)      { WriteBits((ulong)v, 4); }
		public void Write(uint v)     { WriteBits(v, 4); }
		public void Write(long v)     { WriteBits((ulong)v, 8); }
		public void Write(ulong v)    { WriteBits(v, 8); }
		public void Write(float v)    { WriteBits((uint)BitConverter.SingleToInt32Bits(v), 4); }
		public void Write(double v)   { WriteBits((ulong)BitConverter.DoubleToInt64Bits(v), 8); }

		/// <summary>
		/// A null string is written as an empty one.
		/// </summary>
		public void Write(string v)
		{
			byte[] b = v == null ? new byte[0] : Encoding.Unicode.GetBytes(v);
			WriteScalar(b.Length);
			WriteRaw(b, b.Length);
		}

		/// <summary>
		/// A null array is written as an empty one.
		/// </summary>
		public void Write(ByteArray v)
		{
			int n = v == null ? 0 : v.Count;
			WriteScalar(n);
			if (n > 0)
				WriteRaw(v.data, n);
		}

		#endregion

		#region Read

		bool ReadBits(int size, out ulong v)
		{
			v = 0;
			if (m_len - m_readOffset < size)
				return false;
			for (int i = 0; i < size; i++)
				v |= (ulong)m_buf[m_readOffset + i] << (8 * i);
			m_readOffset += size;
			return true;
		}

		/// <summary>
		/// Reads a compact-scalar length and the bytes it counts; on failure the offset stays.
		/// </summary>
		bool ReadCounted(out byte[] bytes)
		{
			bytes = null;
			CompactScalarValue s = new CompactScalarValue();
			if (!s.ExtractValue(m_buf, m_readOffset, m_len))
				return false;
			long n = s.extractedValue;
			int start = m_readOffset + s.extracteeLength;
			if (n < 0 || n > m_len - start)
				return false;
			bytes = new byte[n];
			Buffer.BlockCopy(m_buf, start, bytes, 0, (int)n);
			m_readOffset = start + (int)n;
			return true;
		}

		public bool Read(ref RmiID v)  { ulong x; if (!ReadBits(2, out x)) return false; v = (RmiID)(ushort)x; return true; }
		public bool Read(ref bool v)   { ulong x; if (!ReadBits(1, out x)) return false; v = x != 0; return true; }
		public bool Read(ref byte v)   { ulong x; if (!ReadBits(1, out x)) return false; v = (byte)x; return true; }
		public bool Read(ref short v)  { ulong x; if (!ReadBits(2, out x)) return false; v = (short)x; return true; }
		public bool Read(ref ushort v) { ulong x; if (!ReadBits(2, out x)) return false; v = (ushort)x; return true; }
		public bool Read(ref int v)    { ulong x; if (!ReadBits(4, out x)) return false; v = (int)x; return true; }
		public bool Read(ref uint v)   { ulong x; if (!ReadBits(4, out x)) return false; v = (uint)x; return true; }
		public bool Read(ref long v)   { ulong x; if (!ReadBits(8, out x)) return false; v = (long)x; return true; }
		public bool Read(ref ulong v)  { ulong x; if (!ReadBits(8, out x)) return false; v = x; return true; }
		public bool Read(ref float v)  { ulong x; if (!ReadBits(4, out x)) return false; v = BitConverter.Int32BitsToSingle((int)x); return true; }
		public bool Read(ref double v) { ulong x; if (!ReadBits(8, out x)) return false; v = BitConverter.Int64BitsToDouble((long)x); return true; }

		/// <summary>
		/// The bytes must be whole UTF-16 code units; v is null when the read fails.
		/// </summary>
		public bool Read(out string v)
		{
			v = null;
			int start = m_readOffset;
			byte[] b;
			if (!ReadCounted(out b))
				return false;
			if ((b.Length & 1) != 0)
			{
				m_readOffset = start;
				return false;
			}
			v = Encoding.Unicode.GetString(b);
			return true;
		}

		public bool Read(ref ByteArray v)
		{
			byte[] b;
			if (!ReadCounted(out b))
				return false;
			v = new ByteArray();
			v.data = b;
			return true;
		}

		/// <summary>
		/// Reads count raw bytes (no length before them) into data, allocating it when it is
		/// shorter.
		/// </summary>
		public bool Read(ref byte[] data, int count)
		{
			if (count < 0 || m_len - m_readOffset < count)
				return false;
			if (data == null || data.Length < count)
				data = new byte[count];
			Buffer.BlockCopy(m_buf, m_readOffset, data, 0, count);
			m_readOffset += count;
			return true;
		}

		#endregion
	}

	/// <summary>
	/// The out forms of Message.Read for the types the generated code reads both ways.
	/// </summary>
	public static class MessageReadExtensions
	{
		public static bool Read(this Message msg, out RmiID v)
		{
			v = RmiID.RmiID_None;
			return msg.Read(ref v);
		}

		public static bool Read(this Message msg, out ushort v)
		{
			v = 0;
			return msg.Read(ref v);
		}
	}
}
