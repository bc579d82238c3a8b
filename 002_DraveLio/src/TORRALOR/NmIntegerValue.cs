namespace TORRALOR
{
	/// <summary>
	/// An NmValue whose internal storage is a long. Subclasses convert between A and long in Get
	/// and Set.
	/// </summary>
	public abstract class NmIntegerValue<A> : NmValue<A, long> where A : struct
	{
		public NmIntegerValue(NM_SECUREVAR_TYPE _type) : base(_type)
		{
		}

		protected override long GetInternal()
		{
			// The store is the one chosen at construction: the handle if one was made, else data.
			if (this.handle != 0L)
			{
				return CTorraLorWrapper.getnvl(this.handle);
			}
			return this.data;
		}

		protected override bool SetInternal(long _value)
		{
			if (this.handle != 0L)
			{
				return CTorraLorWrapper.setnvl(this.handle, _value);
			}
			// Without a handle, the plain long field holds the value and every operation reports
			// success.
			this.data = _value;
			return true;
		}

		protected override bool AddInternal(long _value)
		{
			if (this.handle != 0L)
			{
				return CTorraLorWrapper.nvlad(this.handle, _value);
			}
			this.data += _value;
			return true;
		}

		protected override bool SubInternal(long _value)
		{
			if (this.handle != 0L)
			{
				return CTorraLorWrapper.nvlsu(this.handle, _value);
			}
			this.data -= _value;
			return true;
		}
	}
}
