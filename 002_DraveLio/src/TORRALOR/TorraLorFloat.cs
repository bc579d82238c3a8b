/*
 * Keeps a float behind a CTorraLorWrapper handle, falling back to a local copy when the handle is
 * 0 or its creation threw. Writes update the copy in both modes, reads prefer the handle, and the
 * finalizer hands a live handle back through rlsvar or rlsvarsp.
 */
namespace TORRALOR
{
	using System;

	public class TorraLorFloat
	{
		public TorraLorFloat()
		{
			this.create(false);
		}

		public TorraLorFloat(bool bIsSp)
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
					this.m_handle = CTorraLorWrapper.ctsvar(6);
				}
				else
				{
					this.m_handle = CTorraLorWrapper.ctsvarsp(6);
				}
			}
			catch (Exception ex)
			{
				// Exceptions from creation are absorbed; the flag then keeps every later call on
				// the local copy.
				this.m_bIsExc = true;
				this.m_handle = 0L;
			}
		}

		~TorraLorFloat()
		{
			// Nothing to release without a handle or after a failed create; release exceptions are
			// ignored.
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

		public float get()
		{
			if (this.m_handle == 0L || this.m_bIsExc)
			{
				// The local copy is stored as is, with no mask, and starts at 0.
				return this.m_value;
			}
			return (!this.m_bIsSp) ? CTorraLorWrapper.getfvl(this.m_handle) : CTorraLorWrapper.getfvlsp(this.m_handle);
		}

		public bool set(float value)
		{
			this.m_value = value;
			// True in local mode, else whatever the matching set call returns.
			return this.m_handle == 0L || this.m_bIsExc || ((!this.m_bIsSp) ? CTorraLorWrapper.setfvl(this.m_handle, value) : CTorraLorWrapper.setfvlsp(this.m_handle, value));
		}

		public bool add(float value)
		{
			if (this.m_bIsSp)
			{
				// "sp" floats cannot be added to or subtracted from; the call is refused with
				// false.
				return false;
			}
			// The copy is changed even when a handle exists, so it tracks the handle's value.
			this.m_value += value;
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.fvlad(this.m_handle, value);
		}

		public bool sub(float value)
		{
			if (this.m_bIsSp)
			{
				return false;
			}
			this.m_value -= value;
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.fvlsu(this.m_handle, value);
		}

		private long m_handle;

		private float m_value;

		private bool m_bIsSp;

		private bool m_bIsExc;
	}
}
