using System;

namespace Nettention.Proud
{
	/// <summary>
	/// A signed 64-bit value in 1 to 10 bytes: 7 bits a byte, low group first, the high bit set
	/// on every byte but the last, and bit 6 of the last byte carrying the sign. Lengths of
	/// frames, strings and byte arrays use it, so 0..63 take one byte and 64..8191 two.
	/// </summary>
	public class CompactScalarValue
	{
		public const int MaxLength = 10;

		public byte[] filledBlock = new byte[MaxLength];
		public int filledBlockLength;

		public long extractedValue;
		public int extracteeLength;

		public void MakeBlock(long value)
		{
			int n = 0;
			while (true)
			{
				byte b = (byte)(value & 0x7F);
				value >>= 7;
				// Done when the rest is all sign bits and bit 6 of this byte already shows that
				// sign. Example: 63 is 0x3F, 64 is 0xC0 0x00, -1 is 0x7F.
				if ((value == 0 && (b & 0x40) == 0) || (value == -1 && (b & 0x40) != 0))
				{
					filledBlock[n++] = b;
					break;
				}
				filledBlock[n++] = (byte)(b | 0x80);
			}
			filledBlockLength = n;
		}

		/// <summary>
		/// Decodes the value starting at offset. False when the bytes up to end hold no whole
		/// value, or when none of the first 10 ends it.
		/// </summary>
		public bool ExtractValue(byte[] data, int offset, int end)
		{
			long v = 0;
			int shift = 0;
			for (int i = 0; i < MaxLength; i++)
			{
				if (offset + i >= end)
					return false;
				byte b = data[offset + i];
				v |= (long)(b & 0x7F) << shift;
				shift += 7;
				if ((b & 0x80) == 0)
				{
					if (shift < 64 && (b & 0x40) != 0)
						v |= -1L << shift;
					extractedValue = v;
					extracteeLength = i + 1;
					return true;
				}
			}
			return false;
		}
	}
}
