/*
 * Holds a byte either behind a CTorraLorWrapper handle or, when the handle is 0 or its creation
 * threw, as a local copy XOR-masked with getXorValue. The local copy is rewritten on every write
 * in both modes, while reads use the handle when there is one. The finalizer releases a live
 * handle through the plain or "sp" release call.
 */
namespace TORRALOR
{
	using System;

	public class TorraLorByte
	{
		public TorraLorByte()
		{
			this.create(false);
		}

		public TorraLorByte(bool bIsSp)
		{
			this.create(bIsSp);
		}

		private void create(bool bIsSp)
		{
			this.m_bIsSp = bIsSp;
			// Starts as masked 0, so get returns 0 before any set.
			this.m_value = (byte)CTorraLorWrapper.getXorValue(0);
			try
			{
				if (!this.m_bIsSp)
				{
					this.m_handle = CTorraLorWrapper.ctsvar(1);
				}
				else
				{
					this.m_handle = CTorraLorWrapper.ctsvarsp(1);
				}
			}
			catch (Exception ex)
			{
				// After a failed create the handle is dropped and the instance works from m_value
				// alone.
				this.m_bIsExc = true;
				this.m_handle = 0L;
			}
		}

		~TorraLorByte()
		{
			// Only a live handle from a create that did not throw is released; release errors are
			// swallowed.
			if (this.m_handle == 0L || this.m_bIsExc)
			{
				return;
			}
			try
			{
				if (!this.m_bIsSp)
				{
					CTorraLorWrapper.rlsvar(this.m_handle);
				}
				else
				{
					CTorraLorWrapper.rlsvarsp(this.m_handle);
				}
			}
			catch (Exception ex)
			{
			}
			this.m_handle = 0L;
		}

		public byte get()
		{
			if (this.m_handle == 0L || this.m_bIsExc)
			{
				// XOR-ing again restores the stored byte, since the cast keeps only the low 8
				// bits.
				return (byte)CTorraLorWrapper.getXorValue((int)this.m_value);
			}
			return (byte)(this.m_bIsSp ? CTorraLorWrapper.getnvlsp(this.m_handle) : CTorraLorWrapper.getnvl(this.m_handle));
		}

		public bool set(byte value)
		{
			this.m_value = (byte)CTorraLorWrapper.getXorValue((int)value);
			// Local mode returns true; otherwise the wrapper's result is returned.
			return this.m_handle == 0L || this.m_bIsExc || ((!this.m_bIsSp) ? CTorraLorWrapper.setnvl(this.m_handle, (int)value) : CTorraLorWrapper.setnvlsp(this.m_handle, (int)value));
		}

		public bool add(byte value)
		{
			if (this.m_bIsSp)
			{
				// The "sp" kind has no add or sub: both return false and change nothing.
				return false;
			}
			// Unmasks, adds, and masks again; the byte cast wraps modulo 256, so 250 plus 10 reads
			// back as 4.
			this.m_value = (byte)CTorraLorWrapper.getXorValue(CTorraLorWrapper.getXorValue((int)this.m_value) + (int)value);
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.nvlad(this.m_handle, (int)value);
		}

		public bool sub(byte value)
		{
			if (this.m_bIsSp)
			{
				return false;
			}
			this.m_value = (byte)CTorraLorWrapper.getXorValue(CTorraLorWrapper.getXorValue((int)this.m_value) - (int)value);
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.nvlsu(this.m_handle, (int)value);
		}

		private long m_handle;

		private byte m_value;

		private bool m_bIsSp;

		private bool m_bIsExc;
	}
}
