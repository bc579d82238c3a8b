namespace TORRALOR
{
	/// <summary>
	/// Base holder for a value of type A kept in storage of type B. This is either a secure handle
	/// (made only when isSecurity is on as the holder is made, and 0 for none) or the plain data field.
	/// </summary>
	public abstract class NmValue<A, B> where A : struct where B : struct
	{
		protected abstract A Get();

		protected abstract bool Set(A _value);

		protected abstract B GetInternal();

		protected abstract bool SetInternal(B _value);

		protected abstract bool AddInternal(B _value);

		protected abstract bool SubInternal(B _value);

		protected static bool isSecurity
		{
			get
			{
				// This is false until MainSystem.server exists, so holders built before the server
				// info arrives get no handle.
				return MainSystem.server != null && MainSystem.server.security_yn;
			}
		}

		public A Value
		{
			get
			{
				return this.Get();
			}
			set
			{
				// The bool result of Set is discarded, so a failed write through Value goes
				// unnoticed.
				this.Set(value);
			}
		}

		public NmValue(NM_SECUREVAR_TYPE _type)
		{
			if (NmValue<A, B>.isSecurity)
			{
				// The handle is created only when security is on at construction. Otherwise it
				// stays 0.
				this.handle = CTorraLorWrapper.ctsvar((int)_type);
			}
		}

		~NmValue()
		{
			if (this.handle != 0L)
			{
				CTorraLorWrapper.rlsvar(this.handle);
			}
		}

		public override string ToString()
		{
			return this.Get().ToString();
		}

		/// <summary>
		/// A null holder throws a NullReferenceException here.
		/// </summary>
		public static implicit operator A(NmValue<A, B> _value)
		{
			return _value.Get();
		}

		/// <summary>
		/// The base holder refuses add and sub by returning false. Subclasses must override them to
		/// support arithmetic.
		/// </summary>
		public virtual bool Add(A _value)
		{
			return false;
		}

		public virtual bool Sub(A _value)
		{
			return false;
		}

		protected long handle;

		protected B data;
	}
}
