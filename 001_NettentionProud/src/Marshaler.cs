using System;

namespace Nettention.Proud
{
	/// <summary>
	/// Writes and reads RMI arguments. The game's generated marshaler derives from it and adds
	/// its own record types; the plain types go to Message as they are.
	/// </summary>
	public class Marshaler
	{
		public static void Write(Message msg, bool v)      { msg.Write(v); }
		public static void Write(Message msg, int v)       { msg.Write(v); }
		public static void Write(Message msg, uint v)      { msg.Write(v); }
		public static void Write(Message msg, long v)      { msg.Write(v); }
		public static void Write(Message msg, ulong v)     { msg.Write(v); }
		public static void Write(Message msg, float v)     { msg.Write(v); }
		public static void Write(Message msg, double v)    { msg.Write(v); }
		public static void Write(Message msg, string v)    { msg.Write(v); }
		public static void Write(Message msg, ByteArray v) { msg.Write(v); }

		/// <summary>
		/// A HostID goes as its 32-bit value.
		/// </summary>
		public static void Write(Message msg, HostID v)    { msg.Write((int)v); }

		/// <summary>
		/// An address goes as its host string, then its port.
		/// </summary>
		public static void Write(Message msg, NamedAddrPort v)
		{
			msg.Write(v.addr);
			msg.Write(v.port);
		}

		public static bool Read(Message msg, out bool v)      { v = false; return msg.Read(ref v); }
		public static bool Read(Message msg, out int v)       { v = 0; return msg.Read(ref v); }
		public static bool Read(Message msg, out uint v)      { v = 0; return msg.Read(ref v); }
		public static bool Read(Message msg, out long v)      { v = 0; return msg.Read(ref v); }
		public static bool Read(Message msg, out ulong v)     { v = 0; return msg.Read(ref v); }
		public static bool Read(Message msg, out float v)     { v = 0; return msg.Read(ref v); }
		public static bool Read(Message msg, out double v)    { v = 0; return msg.Read(ref v); }
		public static bool Read(Message msg, out string v)    { return msg.Read(out v); }
		public static bool Read(Message msg, out ByteArray v) { v = null; return msg.Read(ref v); }

		public static bool Read(Message msg, ref HostID v)
		{
			int x = 0;
			if (!msg.Read(ref x))
				return false;
			v = (HostID)x;
			return true;
		}

		/// <summary>
		/// Fills v, creating it when null; on failure it keeps its old values.
		/// </summary>
		public static bool Read(Message msg, ref NamedAddrPort v)
		{
			int start = msg.ReadOffset;
			string addr;
			ushort port = 0;
			if (!msg.Read(out addr) || !msg.Read(ref port))
			{
				msg.ReadOffset = start;
				return false;
			}
			if (v == null)
				v = new NamedAddrPort();
			v.addr = addr;
			v.port = port;
			return true;
		}
	}
}
