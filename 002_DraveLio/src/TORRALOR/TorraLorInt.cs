/*
 * Holds an int either behind a CTorraLorWrapper handle or, when the handle is 0 or its creation
 * threw, as a local copy XOR-masked through getXorValue. Writes always refresh the masked copy,
 * while reads take the handle's long value cast to int whenever a handle is live. The finalizer
 * releases that handle through the plain or "sp" call.
 */
namespace TORRALOR
{
	using System;

	public class TorraLorInt
	{
		public TorraLorInt()
		{
			this.create(false);
		}

		public TorraLorInt(bool bIsSp)
		{
			this.create(bIsSp);
		}

		private void create(bool bIsSp)
		{
			this.m_bIsSp = bIsSp;
			// The initial masked 0 makes get return 0 before the first set.
			this.m_value = (int)CTorraLorWrapper.getXorValue(0L);
			try
			{
				if (!this.m_bIsSp)
				{
					this.m_handle = CTorraLorWrapper.ctsvar(3);
				}
				else
				{
					this.m_handle = CTorraLorWrapper.ctsvarsp(3);
				}
			}
			catch (Exception ex)
			{
				// A throw during create switches the instance to the local copy for good.
				this.m_bIsExc = true;
				this.m_handle = 0L;
			}
		}

		~TorraLorInt()
		{
			// Only a live handle from a successful create is released, and release errors are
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

		public int get()
		{
			if (this.m_handle == 0L || this.m_bIsExc)
			{
				// The stored int widens to long, is XOR-ed again and cast back, keeping the low 32
				// bits, which are the original value.
				return (int)CTorraLorWrapper.getXorValue((long)this.m_value);
			}
			return (!this.m_bIsSp) ? ((int)CTorraLorWrapper.getnvl(this.m_handle)) : ((int)CTorraLorWrapper.getnvlsp(this.m_handle));
		}

		public bool set(int value)
		{
			this.m_value = (int)CTorraLorWrapper.getXorValue((long)value);
			// Returns true in local mode; otherwise returns the wrapper's result.
			return this.m_handle == 0L || this.m_bIsExc || ((!this.m_bIsSp) ? CTorraLorWrapper.setnvl(this.m_handle, (long)value) : CTorraLorWrapper.setnvlsp(this.m_handle, (long)value));
		}

		public bool add(int value)
		{
			if (this.m_bIsSp)
			{
				// Adding and subtracting are refused for the "sp" kind with false.
				return false;
			}
			// Unmasks, adds in long, and masks again; the int cast wraps, so int.MaxValue plus 1
			// reads back as int.MinValue.
			this.m_value = (int)CTorraLorWrapper.getXorValue(CTorraLorWrapper.getXorValue((long)this.m_value) + (long)value);
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.nvlad(this.m_handle, (long)value);
		}

		public bool sub(int value)
		{
			if (this.m_bIsSp)
			{
				return false;
			}
			this.m_value = (int)CTorraLorWrapper.getXorValue(CTorraLorWrapper.getXorValue((long)this.m_value) - (long)value);
			return this.m_handle == 0L || this.m_bIsExc || CTorraLorWrapper.nvlsu(this.m_handle, (long)value);
		}

		private long m_handle;

		private int m_value;

		private bool m_bIsSp;

		private bool m_bIsExc;
	}
}
