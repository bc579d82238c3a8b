/*
 * Holds a short either behind a CTorraLorWrapper handle or, when the handle is 0 or its creation
 * threw, as a local copy XOR-masked via getXorValue. Every write updates the masked copy, reads
 * use the handle when one is live, and the finalizer returns a live handle through the plain or
 * "sp" release call.
 */
namespace TORRALOR
{
	using System;

	public class TorraLorShort
	{
		public TorraLorShort()
		{
			this.create(false);
		}

		public TorraLorShort(bool bIsSp)
		{
			this.create(bIsSp);
		}

		private void create(bool bIsSp)
		{
			this.m_bIsSp = bIsSp;
			// Stored masked, so a fresh instance reads back 0.
			this.m_value = (short)CTorraLorWrapper.getXorValue(0L);
			try
			{
				if (!this.m_bIsSp)
				{
					this.m_handle = CTorraLorWrapper.ctsvar(2);
				}
				else
				{
					this.m_handle = CTorraLorWrapper.ctsvarsp(2);
				}
			}
			catch (Exception ex)
			{
				// Creation errors are caught and leave the instance on its local copy.
				this.m_bIsExc = true;
				this.m_handle = 0L;
			}
		}

		~TorraLorShort()
		{
			// Release is skipped without a live handle; release exceptions are ignored and the
			// handle cleared.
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

		public short get()
		{
			if (this.m_handle == 0L || this.m_bIsExc)
			{
				// Widening to long and XOR-ing again restores the low 16 bits, which the short
				// cast keeps.
				return (short)CTorraLorWrapper.getXorValue((long)this.m_value);
			}
			// Handle reads come back as long and are cast to short.
			return (!this.m_bIsSp) ? ((short)CTorraLorWrapper.getnvl(this.m_handle)) : ((short)CTorraLorWrapper.getnvlsp(this.m_handle));
		}

		public bool set(short value)
		{
			this.m_value = (short)CTorraLorWrapper.getXorValue((long)value);
			// True in local mode, else the result of setnvl or setnvlsp.
			return this.m_handle == 0L || this.m_bIsExc || ((!this.m_bIsSp) ? CTorraLorWrapper.setnvl(this.m_handle, (long)value) : CTorraLorWrapper.setnvlsp(this.m_handle, (long)value));
		}

		public bool add(short value)
		{
			if (this.m_bIsSp)
			{
				// Add and sub are refused for the "sp" kind, returning false.
				return false;
			}
			// Unmasks, adds in long, and masks again; the short cast wraps, so 32767 plus 1 reads
			// back as -32768.
			this.m_value = (short)CTorraLorWrapper.getXorValue(CTorraLorWrapper.getXorValue((long)this.m_value) + (long)value);
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.nvlad(this.m_handle, (long)value);
		}

		public bool sub(short value)
		{
			if (this.m_bIsSp)
			{
				return false;
			}
			this.m_value = (short)CTorraLorWrapper.getXorValue(CTorraLorWrapper.getXorValue((long)this.m_value) - (long)value);
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.nvlsu(this.m_handle, (long)value);
		}

		private long m_handle;

		private short m_value;

		private bool m_bIsSp;

		private bool m_bIsExc;
	}
}
