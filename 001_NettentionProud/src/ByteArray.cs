using System;

namespace Nettention.Proud
{
	/// <summary>
	/// A byte buffer whose data array is always exactly Count long.
	/// </summary>
	public class ByteArray
	{
		public byte[] data;

		public ByteArray()
		{
			data = new byte[0];
		}

		/// <summary>
		/// Copies the first count bytes of src.
		/// </summary>
		public ByteArray(byte[] src, int count)
		{
			data = new byte[count];
			Buffer.BlockCopy(src, 0, data, 0, count);
		}

		public int Count
		{
			get { return data.Length; }
		}

		/// <summary>
		/// Grows or shrinks to count bytes; the bytes that stay keep their values.
		/// </summary>
		public void SetCount(int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count");
			Array.Resize(ref data, count);
		}

		public void AddRange(byte[] src)
		{
			int n = data.Length;
			SetCount(n + src.Length);
			Buffer.BlockCopy(src, 0, data, n, src.Length);
		}
	}
}
