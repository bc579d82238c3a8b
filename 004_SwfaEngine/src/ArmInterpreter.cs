using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;


namespace SwfaEngine;

public enum Op : ushort
{
    None, Undefined,

    // Data processing
    DpImm, DpRegImm, DpRegReg,
    MovImm, MovReg, AddImm, AddReg, SubReg, CmpImm, CmpReg,
    Movw, Movt, MovImmS, AddImmS, SubImmS, AddRegS, SubRegS, ShiftImmS, LogicRegS,

    // Load/store with offset
    LdrOff, StrOff, LdrbOff, StrbOff,

    // Multiply
    Mul, Mla, Mls, Umull, Smull, Umlal, Smlal,
    Smulxy, Smlaxy, Smulwy, Smlawy,

    // Bit ops / extend / sat / bitfield
    Clz, Rev, Rev16, Revsh, Rbit,
    Ubfx, Sbfx, Bfc, Bfi, Extend,
    Ssat, Usat,

    // Load/store, immediate offset
    LdrImm, LdrbImm, LdrhImm, LdrsbImm, LdrshImm,
    StrImm, StrbImm, StrhImm,
    // Load/store, register offset
    LdrReg, LdrbReg, LdrhReg, LdrsbReg, LdrshReg,
    StrReg, StrbReg, StrhReg,
    LdrdImm, StrdImm, LdrdReg, StrdReg,

    // Exclusives
    Ldrex, Strex, Ldrexb, Strexb, Ldrexh, Strexh, Ldrexd, Strexd,
    Ldm, Stm, Clrex,

    // Branches
    B, Bl, BlxImm, Bx, BlxReg, Cbz, Cbnz, Tbb, Tbh, It,
    Nop, Svc, Bkpt, Intercept,

    // VFP scalar + system
    VMovImm, VMovReg, VAbs, VNeg, VSqrt, VAdd, VSub, VMul, VNMul, VDiv, VMla, VMls, VNMla, VNMls,
    VCmp, VCvtF64F32, VCvtF32F64, VCvtFromInt, VCvtToInt, VCvtFixed,
    VMovCoreToS, VMovSToCore, VMovCoreToScalar, VMovScalarToCore, VMov2CoreToD, VMov2DToCore,
    VMov2CoreToS, VMov2SToCore, Vmrs, Vmsr,
    VLdr, VStr, VLdm, VStm,

    // NEON
    NBitwise, NMovImm, NMvn, NDupCore, NDupScalar,
    NAddInt, NSubInt, NAddW, NSubW, NMovl, NMovn,
    NShlImm, NShlReg, NShrImm, NShllImm,
    NRev, NExt, NTrn, NZip, NUzp,
    NCmpInt, NCmpF32, NCmpZero,
    NF32, NF32Scalar, NIntScalar, NF32Unary, NIntUnary,
    NMulInt, NMinMaxInt, NCvt,
    NLdSt, NLdStLane,
}

/// <summary>Helper routines handled by the host instead of being executed as guest code.</summary>
public enum Intercept : byte
{
    /// <summary>
    /// Values start at 1, so a zero byte never names a helper.
    /// </summary>
    UDiv32 = 1,
    SDiv32 = 2,
    UDivMod32 = 3,
    SDivMod32 = 4,
    UMod32 = 5,
    SMod32 = 6,
    UDiv64 = 7,
    SDiv64 = 8,
    UMod64 = 9,
    SMod64 = 10,
    UDivMod64 = 11,
    SDivMod64 = 12,
}

/// <summary>
/// Data-processing operand-2 shift, e.g. the <c>lsl #n</c> appended to
/// <c>SUB Rn,Rm,Rs,LSL #n</c> or <c>ORR Rd,Rn,Rm,ROR #n</c>.
/// </summary>
public static class Shift
{
    /// <summary>
    /// RRX has its own value, outside the two-bit range used by LSL through ROR.
    /// </summary>
    public const byte LSL = 0, LSR = 1, ASR = 2, ROR = 3, RRX = 4;
}

/// <summary>
/// Data-processing opcodes, as used by
/// <see cref="Op.DpImm"/>, <see cref="Op.DpRegImm"/> and <see cref="Op.DpRegReg"/>.
/// </summary>
public static class Alu
{
    /// <summary>
    /// The values 0 to 15 follow the order of the ARM data-processing opcodes.
    /// </summary>
    public const byte AND = 0, EOR = 1, SUB = 2, RSB = 3, ADD = 4, ADC = 5, SBC = 6, RSC = 7;
    public const byte TST = 8, TEQ = 9, CMP = 10, CMN = 11;
    /// <summary>
    /// ORN takes 16, past the four-bit range, so it cannot collide with an encoded opcode.
    /// </summary>
    public const byte ORR = 12, MOV = 13, BIC = 14, MVN = 15, ORN = 16;
}

/// <summary>Flag bits of a decoded instruction.</summary>
public static class DF
{
    /// <summary>
    /// Each flag is a separate bit, so the eight flags together fill the byte field F.
    /// </summary>
    public const byte S = 1;
    public const byte SUnlessIT = 2;
    public const byte P = 4;
    public const byte U = 8;
    public const byte W = 16;
    public const byte Thumb = 32;
    public const byte Q = 64;
    public const byte Dbl = 128;
}

/// <summary>A decoded guest instruction.</summary>
public struct DOp
{
    public Op Op;
    /// <summary>
    /// Which fields are meaningful depends on Op; unused fields may hold anything.
    /// </summary>
    public byte Cond, F, Size, Rd, Rn, Rm, Ra, Sh, Amt, X, Y;
    public uint Imm, Imm2;
}
