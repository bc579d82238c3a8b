/*
 * Defines typed value holders for byte, short, int, Int64, UInt64, float and double on top of the
 * TORRALOR base classes. Each Impl constructor hands its NM_SECUREVAR_TYPE tag to the base and
 * stores the start value through Set. Each concrete class maps Get, Set, Add and Sub onto the
 * base's internal methods, converting narrow or unsigned types on the way. The float and double
 * holders implement those internal methods here, sending every operation to CTorraLorWrapper when
 * a handle exists and to the plain data field otherwise.
 */
using System;
using TORRALOR;

/// <summary>
/// Byte arguments are widened to int for the internal calls, and GetInternal's result is cast back
/// to Byte on read.
/// </summary>
public class NmByte : NmByteImpl
{
    public NmByte(Byte _value) : base(_value) { }

    protected override Byte Get()
    {
        return (Byte)GetInternal();
    }

    protected override bool Set(Byte value)
    {
        return SetInternal((int)value);
    }

    public override bool Add(Byte value)
    {
        return AddInternal((int)value);
    }

    public override bool Sub(Byte value)
    {
        return SubInternal((int)value);
    }
}

public abstract class NmByteImpl : NmIntegerValue<Byte>
{
    public NmByteImpl(Byte _value) : base(NM_SECUREVAR_TYPE.S_BYTE)
    {
        // Set is virtual, so this call from the base constructor already runs the concrete class's
        // override, which forwards to SetInternal.
        Set(_value);
    }
}
////////////////////////////////////////////////////////////////////////////////////////////
public class NmDouble : NmDoubleImpl
{
    public NmDouble(Double _value) : base(_value) { }

    protected override Double Get()
    {
        return GetInternal();
    }

    protected override bool Set(Double value)
    {
        return SetInternal(value);
    }

    public override bool Add(Double value)
    {
        return AddInternal(value);
    }

    public override bool Sub(Double value)
    {
        return SubInternal(value);
    }
}

/// <summary>
/// Double values go through the CTorraLorWrapper handle when the holder was made with one, otherwise
/// through the plain data field.
/// </summary>
public abstract class NmDoubleImpl : NmValue<Double, Double>
{
    public NmDoubleImpl(Double _value) : base(NM_SECUREVAR_TYPE.S_DOUBLE)
    {
        Set(_value);
    }

    /// <summary>
    /// A handle of 0 means no CTorraLorWrapper value exists, and data is then the only storage.
    /// </summary>
    protected override double GetInternal()
    {
        if (handle != 0)
            return CTorraLorWrapper.getdvl(handle);
        else
            return data;
    }

    protected override bool SetInternal(Double _value)
    {
        if (handle != 0)
            return CTorraLorWrapper.setdvl(handle, _value);
        else
        {
            data = _value;
            return true;
        }
    }

    /// <summary>
    /// Add and Sub return the wrapper's bool result on the handle path and always true on the data
    /// path.
    /// </summary>
    protected override bool AddInternal(Double _value)
    {
        if (handle != 0)
            return CTorraLorWrapper.dvlad(handle, _value);
        else
        {
            data += _value;
            return true;
        }
    }

    protected override bool SubInternal(double _value)
    {
        if (handle != 0)
            return CTorraLorWrapper.dvlsu(handle, _value);
        else
        {
            data -= _value;
            return true;
        }
    }
}
////////////////////////////////////////////////////////////////////////////////////////////
public class NmFloat : NmFloatImpl
{
    public NmFloat(Single _value) : base(_value) { }

    protected override Single Get()
    {
        return GetInternal();
    }

    protected override bool Set(Single value)
    {
        return SetInternal(value);
    }

    public override bool Add(Single value)
    {
        return AddInternal(value);
    }

    public override bool Sub(Single value)
    {
        return SubInternal(value);
    }
}

public abstract class NmFloatImpl : NmValue<Single, Single>
{
    public NmFloatImpl(Single _value) : base(NM_SECUREVAR_TYPE.S_FLOAT)
    {
        Set(_value);
    }

    /// <summary>
    /// Same split as the double holder, using the float wrapper calls.
    /// </summary>
    protected override Single GetInternal()
    {
        if (handle != 0)
            return CTorraLorWrapper.getfvl(handle);
        else
            return data;
    }

    protected override bool SetInternal(Single _value)
    {
        if(handle != 0)
            return CTorraLorWrapper.setfvl(handle, _value);
        else
        {
            data = _value;
            return true;
        }
    }

    protected override bool AddInternal(Single _value)
    {
        if (handle != 0)
            return CTorraLorWrapper.fvlad(handle, _value);
        else
        {
            data += _value;
            return true;
        }
    }

    protected override bool SubInternal(Single _value)
    {
        if (handle != 0)
            return CTorraLorWrapper.fvlsu(handle, _value);
        else
        {
            data -= _value;
            return true;
        }
    }
}
////////////////////////////////////////////////////////////////////////////////////////////
public class NmInt : NmIntImpl
{
    public NmInt(int _value) : base(_value) { }

    /// <summary>
    /// Assigning an int where an NmInt is expected creates a new holder rather than updating an
    /// existing one.
    /// </summary>
    public static implicit operator NmInt(int _value) { return new NmInt(_value); }

    protected override Int32 Get()
    {
        return (int)GetInternal();
    }

    protected override bool Set(Int32 value)
    {
        return SetInternal(value);
    }

    public override bool Add(Int32 value)
    {
        return AddInternal(value);
    }

    public override bool Sub(int value)
    {
        return SubInternal(value);
    }
}
////////////////////////////////////////////////////////////////////////////////////////////
public class NmInt64 : NmInt64Impl
{
    public NmInt64(Int64 _value) : base(_value) { }

    public static implicit operator NmInt64(Int64 _value) { return new NmInt64(_value); }

    protected override Int64 Get()
    {
        return GetInternal();
    }

    protected override bool Set(Int64 value)
    {
        return SetInternal(value);
    }

    public override bool Add(Int64 value)
    {
        return AddInternal(value);
    }

    public override bool Sub(Int64 value)
    {
        return SubInternal(value);
    }
}

public abstract class NmInt64Impl : NmIntegerValue<Int64>
{
    public NmInt64Impl(Int64 _value) : base(NM_SECUREVAR_TYPE.S_INT64)
    {
        Set(_value);
    }
}

public abstract class NmIntImpl : NmIntegerValue<int>
{
    public NmIntImpl(int _value) : base(NM_SECUREVAR_TYPE.S_INT)
    {
        Set(_value);
    }
}
////////////////////////////////////////////////////////////////////////////////////////////
public class NmShort : NmShortImpl
{
    public NmShort(Int16 _value) : base(_value) { }

    protected override Int16 Get()
    {
        // Short values go to the internal methods without an explicit cast and are narrowed back
        // to Int16 on read.
        return (Int16)GetInternal();
    }

    protected override bool Set(Int16 value)
    {
        return SetInternal(value);
    }

    public override bool Add(Int16 value)
    {
        return AddInternal(value);
    }

    public override bool Sub(Int16 value)
    {
        return SubInternal(value);
    }
}

public abstract class NmShortImpl : NmIntegerValue<Int16>
{
    public NmShortImpl(Int16 _value) : base(NM_SECUREVAR_TYPE.S_SHORT)
    {
        Set(_value);
    }
}
////////////////////////////////////////////////////////////////////////////////////////////
public class NmUInt64 : NmUInt64Impl
{
    public NmUInt64(UInt64 _value) : base(_value) { }

    protected override UInt64 Get()
    {
        return (UInt64)GetInternal();
    }

    protected override bool Set(UInt64 value)
    {
        // UInt64 values are cast to Int64 for storage and back on read; in an unchecked context
        // this keeps the bit pattern, so values above Int64.MaxValue are held as negatives and
        // read back unchanged.
        return SetInternal((Int64)value);
    }

    public override bool Add(UInt64 value)
    {
        return AddInternal((Int64)value);
    }

    public override bool Sub(UInt64 value)
    {
        return SubInternal((Int64)value);
    }
}

public abstract class NmUInt64Impl : NmIntegerValue<UInt64>
{
    public NmUInt64Impl(UInt64 _value) : base(NM_SECUREVAR_TYPE.S_UINT64)
    {
        Set(_value);
    }
}
