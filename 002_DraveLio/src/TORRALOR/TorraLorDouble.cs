/*
 * Holds a double behind a CTorraLorWrapper handle, with a local copy used whenever the handle is 0
 * or its creation threw. Every write updates the local copy first, even in handle mode. Reads go
 * to the handle when there is one, and the finalizer releases a live handle through rlsvar or
 * rlsvarsp.
 */
namespace TORRALOR
{
	using System;

	public class TorraLorDouble
	{
		public TorraLorDouble()
		{
			this.create(false);
		}

		public TorraLorDouble(bool bIsSp)
		{
			this.create(bIsSp);
		}

		private void create(bool bIsSp)
		{
			this.m_bIsSp = bIsSp;
			try
			{
				if (!this.m_bIsSp)
				{
					this.m_handle = CTorraLorWrapper.ctsvar(7);
				}
				else
				{
					this.m_handle = CTorraLorWrapper.ctsvarsp(7);
				}
			}
			catch (Exception ex)
			{
				// A throwing create leaves the instance in local mode for its whole lifetime.
				this.m_bIsExc = true;
				this.m_handle = 0L;
			}
		}

		~TorraLorDouble()
		{
			// Skips release when there is no handle or create threw; exceptions during release are
			// swallowed and the handle is cleared.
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

		public double get()
		{
			if (this.m_handle == 0L || this.m_bIsExc)
			{
				// Unlike the integer holders, the local copy is kept unmasked; it starts at 0.0.
				return this.m_value;
			}
			return (!this.m_bIsSp) ? CTorraLorWrapper.getdvl(this.m_handle) : CTorraLorWrapper.getdvlsp(this.m_handle);
		}

		public bool set(double value)
		{
			this.m_value = value;
			return this.m_handle == 0L || this.m_bIsExc || ((!this.m_bIsSp) ? CTorraLorWrapper.setdvl(this.m_handle, value) : CTorraLorWrapper.setdvlsp(this.m_handle, value));
		}

		public bool add(double value)
		{
			// add and sub return false for the "sp" kind and leave the value untouched.
			if (this.m_bIsSp)
			{
				return false;
			}
			this.m_value += value;
			// Local mode always reports success, whatever the value.
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.dvlad(this.m_handle, value);
		}

		public bool sub(double value)
		{
			if (this.m_bIsSp)
			{
				return false;
			}
			this.m_value -= value;
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.dvlsu(this.m_handle, value);
		}

		private long m_handle;

		private double m_value;

		private bool m_bIsSp;

		private bool m_bIsExc;
	}
}
