/*
 * Holds a long either behind a CTorraLorWrapper handle or, when the handle is 0 or its creation
 * threw, as a local copy XOR-masked with getXorValue. Each write refreshes the masked copy, reads
 * prefer the handle, and the finalizer releases a live handle through rlsvar or rlsvarsp.
 */
namespace TORRALOR
{
	using System;

	public class TorraLorLong
	{
		public TorraLorLong()
		{
			this.create(false);
		}

		public TorraLorLong(bool bIsSp)
		{
			this.create(bIsSp);
		}

		private void create(bool bIsSp)
		{
			this.m_bIsSp = bIsSp;
			// Masked 0, so get returns 0 until the first set.
			this.m_value = CTorraLorWrapper.getXorValue(0L);
			try
			{
				if (!this.m_bIsSp)
				{
					this.m_handle = CTorraLorWrapper.ctsvar(5);
				}
				else
				{
					this.m_handle = CTorraLorWrapper.ctsvarsp(5);
				}
			}
			catch (Exception ex)
			{
				// A failed create drops the handle and leaves the local copy in charge.
				this.m_bIsExc = true;
				this.m_handle = 0L;
			}
		}

		~TorraLorLong()
		{
			// Only a live handle from a create that did not throw is released; errors during
			// release are swallowed.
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

		public long get()
		{
			if (this.m_handle == 0L || this.m_bIsExc)
			{
				// The same XOR undoes the mask, giving back the exact stored long.
				return CTorraLorWrapper.getXorValue(this.m_value);
			}
			return (!this.m_bIsSp) ? CTorraLorWrapper.getnvl(this.m_handle) : CTorraLorWrapper.getnvlsp(this.m_handle);
		}

		public bool set(long value)
		{
			this.m_value = CTorraLorWrapper.getXorValue(value);
			// Local mode reports true; otherwise returns the wrapper's result.
			return this.m_handle == 0L || this.m_bIsExc || ((!this.m_bIsSp) ? CTorraLorWrapper.setnvl(this.m_handle, value) : CTorraLorWrapper.setnvlsp(this.m_handle, value));
		}

		public bool add(long value)
		{
			if (this.m_bIsSp)
			{
				// "sp" values take no add or sub; false is returned and nothing changes.
				return false;
			}
			// With 5 stored, add(3) unmasks 5, sums to 8, and stores getXorValue(8).
			this.m_value = CTorraLorWrapper.getXorValue(CTorraLorWrapper.getXorValue(this.m_value) + value);
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.nvlad(this.m_handle, value);
		}

		public bool sub(long value)
		{
			if (this.m_bIsSp)
			{
				return false;
			}
			this.m_value = CTorraLorWrapper.getXorValue(CTorraLorWrapper.getXorValue(this.m_value) - value);
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.nvlsu(this.m_handle, value);
		}

		private long m_handle;

		private long m_value;

		private bool m_bIsSp;

		private bool m_bIsExc;
	}
}
