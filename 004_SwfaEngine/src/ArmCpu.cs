/*
 * Interprets 32-bit ARM and Thumb guest code against a flat guest memory block. The constructor
 * allocates one unmanaged block that holds the core registers, reached through R, and the 32
 * doubleword registers, reached through D; Dispose frees it. Run is the main loop. For each
 * address it either hands control to OnSpecial inside the special window, or takes a decoded DOp
 * from Fetch, applies the IT state and condition, sets r15 to the pipeline value and dispatches on
 * the op. VFP and Neon ops go to ExecVfp and ExecNeon. DecodeAt fills DOps: an entry registered
 * through AddIntercept wins over the instruction bytes, and Specialize rewrites common forms into
 * cheaper cases. Run keeps pc, Thumb state and the instruction count in locals and copies them to
 * PC, T and Insns only when it returns, before each OnSpecial call and when it wraps a fault with
 * a register dump.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.IL2CPP.CompilerServices;

namespace SwfaEngine;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public sealed unsafe partial class ArmCpu : IDisposable
{
    /// <summary>
    /// A value snapshot of the interpreter's integer state: registers, the six flags, IT and PC.
    /// </summary>
    public unsafe struct State
    {
        /// <summary>
        /// Only r0..r15; the extra RZ slot and the doubleword registers have no place in the
        /// snapshot.
        /// </summary>
        public fixed uint Regs[16];
        public bool N, Z, C, V, Q, T;
        public uint IT;
        public uint PC;
    }
    /// <summary>
    /// The allocation reserves RZ + 1 words for R, one slot past r15, while Dump prints only
    /// indices below RZ.
    /// </summary>
    public const int RZ = 16;
    /// <summary>
    /// Points at the start of the state block. R[15] is rewritten by Run before every executed
    /// instruction, so between instructions it holds that instruction's address plus 8 in ARM state
    /// or plus 4 in Thumb, not PC.
    /// </summary>
    public readonly uint* R;
    /// <summary>
    /// The 68 bytes of core slots leave D unaligned, so the address is rounded up. If the block
    /// starts 8-aligned, D lands 72 bytes in, and its 256 bytes end at 328 of the 340 allocated.
    /// </summary>
    public readonly ulong* D; // 32 d-registers, 8-aligned after the core registers
    public uint* S => (uint*)D; // single-precision view: S(2k)=D(k) low, S(2k+1)=D(k) high
    /// <summary>
    /// Kept as separate bools for speed; Cpsr packs and unpacks them.
    /// </summary>
    public bool N, Z, C, V, Q, T;
    /// <summary>
    /// ITSTATE: bits 7:4 give the condition for the next instruction, and the low bits hold the
    /// mask that Run shifts after each instruction. Zero means no IT block is open.
    /// </summary>
    public uint IT;
    public uint PC;
    public uint Fpscr;
    /// <summary>
    /// Counts every fetched instruction, including ones skipped because their condition failed.
    /// </summary>
    public long Insns;
    /// <summary>
    /// Run returns once Insns reaches this value. It is read again after each OnSpecial call, so a
    /// handler can move it.
    /// </summary>
    public long StopAtInsn = long.MaxValue;
    /// <summary>
    /// Called for any pc in the special window other than Run's stop address; with no handler
    /// there, Run faults.
    /// </summary>
    public SpecialHandler? OnSpecial;

    private readonly GuestMemory mem;
    /// <summary>
    /// Host address of guest address GuestMemory.Base; At adds the offset to it.
    /// </summary>
    private readonly byte* M;
    /// <summary>
    /// Zero after Dispose, which keeps a second Dispose from freeing the block twice.
    /// </summary>
    private IntPtr stateBlock;
    private readonly uint codeLo;
    private readonly uint codeSize;
    /// <summary>
    /// One slot per 4096-byte page of the code range, rounded up: a codeSize of 0x2001 gives 3
    /// slots. A null slot is a page with no cached decodes.
    /// </summary>
    private readonly DOp[][] pages;
    /// <summary>
    /// Keyed by entry address, with bit 0 set for Thumb entries, which is the key DecodeAt looks
    /// up.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<uint, Intercept> intercepts = new();
    /// <summary>
    /// A single-address exclusive monitor. Any Ldrex form sets it, and every Strex form and Clrex
    /// clears it.
    /// </summary>
    private bool exclusive;
    private uint exclusiveAddr;
    public long InterceptCalls;
    /// <summary>
    /// ARM default NaNs: positive sign, quiet bit set, zero payload. They are returned when no
    /// operand NaN can be passed on, and for every NaN result of Neon float lanes.
    /// </summary>
    private const uint DefaultNaN32 = 0x7FC00000;
    private const ulong DefaultNaN64 = 0x7FF8000000000000;

    public ArmCpu(GuestMemory mem, uint codeLo, uint codeSize)
    {
        this.mem = mem;
        M = mem.Host;
        this.codeLo = codeLo;
        this.codeSize = codeSize;
        // Rounds up to whole pages, matching the 4 KiB page index the cache uses.
        pages = new DOp[(codeSize + 4095) >> 12][];
        // 17 words for R, 32 doublewords for D, and 16 spare bytes, which cover the up to 7 bytes
        // lost when D is aligned.
        stateBlock = Marshal.AllocHGlobal(4 * (RZ + 1) + 8 * 32 + 16);
        var b = (byte*)stateBlock;
        // All registers, including every D register, start at zero.
        new Span<byte>(b, 4 * (RZ + 1) + 8 * 32 + 16).Clear();
        R = (uint*)b;
        // Adds 7 and clears the low three bits: an offset of 68 becomes 72.
        D = (ulong*)(((ulong)(b + 4 * (RZ + 1)) + 7) & ~7UL);
    }

    /// <summary>
    /// Frees the register block once; later calls do nothing.
    /// </summary>
    public void Dispose()
    {
        if (stateBlock != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(stateBlock);
            stateBlock = IntPtr.Zero;
        }
    }

    /// <summary>
    /// The ARM CPSR view of the separate flag fields.
    /// </summary>
    public uint Cpsr
    {
        get
        {
            // N, Z, C, V and Q go into bits 31 to 27.
            uint r = (N ? 0x80000000u : 0) | (Z ? 0x40000000u : 0) | (C ? 0x20000000u : 0)
                   | (V ? 0x10000000u : 0) | (Q ? 0x08000000u : 0);
            // IT[1:0] goes to bits 26:25 and IT[7:2] to bits 15:10. For IT = 0xA4 that gives 0 in
            // bits 26:25 and 0x29 << 10 = 0xA400.
            r |= (IT & 3) << 25 | ((IT >> 2) & 0x3F) << 10;
            if (T) r |= 32;
            // Bit 5 carries T; the mode field always reads as 0b10000 (User). The setter ignores
            // the mode field and every bit not listed here.
            return r | 16;
        }
        set
        {
            N = (value & 0x80000000u) != 0; Z = (value & 0x40000000u) != 0;
            C = (value & 0x20000000u) != 0; V = (value & 0x10000000u) != 0; Q = (value & 0x08000000u) != 0;
            // The inverse of the getter's split: bits 26:25 become IT[1:0] and bits 15:10 become
            // IT[7:2].
            IT = (value >> 25) & 3 | ((value >> 10) & 0x3F) << 2;
            T = (value & 32) != 0;
        }
    }

    /// <summary>
    /// The standard ARM condition table over N, Z, C and V. For example, 12 (GT) needs Z clear and
    /// N equal to V; 14 and 15 always pass.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool CondPassed(uint cond) => cond switch
    {
        0 => Z, 1 => !Z, 2 => C, 3 => !C, 4 => N, 5 => !N, 6 => V, 7 => !V,
        8 => C && !Z, 9 => !C || Z, 10 => N == V, 11 => N != V, 12 => !Z && N == V, 13 => Z || N != V,
        _ => true, // AL, and cond=15 (Neon) which never reaches here as conditional
    };

    // ---- barrel shifter (carry-out variant only where the datapath needs it) ----

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static uint Ror(uint v, int n) { n &= 31; return n == 0 ? v : (v >> n) | (v << (32 - n)); }

    /// <summary>
    /// Applies an immediate-form shift and updates the carry. The caller passes the current C in
    /// carry, so a shift that moves nothing (LSL #0) leaves it unchanged. The case comments state
    /// that LSR and ASR arrive with 32 in place of an encoded 0, and any type above 3 is RRX, which
    /// ignores amt.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private uint ShiftImmC(uint v, int type, int amt, ref bool carry)
    {
        switch (type)
        {
            case 0: // LSL
                if (amt == 0) return v;
                // The carry is the last bit shifted out, bit 32 - amt: LSL #1 gives bit 31.
                carry = ((v >> (32 - amt)) & 1) != 0;
                return v << amt;
            case 1: // LSR, 0 encodes 32
                // LSR #32 clears every bit and carries out the old bit 31. The general path would
                // shift by 32, which C# masks to 0.
                if (amt == 32) { carry = (v >> 31) != 0; return 0; }
                // The carry is bit amt - 1, the last one shifted out: LSR #4 carries bit 3.
                carry = ((v >> (amt - 1)) & 1) != 0;
                return v >> amt;
            case 2: // ASR, 0 encodes 32
                // ASR #32 fills every bit with the sign, which is also the carry-out.
                if (amt == 32) { carry = (v >> 31) != 0; return (uint)((int)v >> 31); }
                carry = ((v >> (amt - 1)) & 1) != 0;
                return (uint)((int)v >> amt);
            case 3:
                // For ROR the carry-out equals bit amt - 1 of v, which lands in bit 31 of the
                // result.
                uint r = Ror(v, amt);
                carry = (r >> 31) != 0;
                return r;
            default: // RRX
                // RRX moves the old C into bit 31 and bit 0 into the carry: v = 3 with C set gives
                // 0x80000001 and carry 1.
                int rc = (C ? unchecked((int)0x80000000) : 0) | (int)(v >> 1);
                carry = (v & 1) != 0;
                return (uint)rc;
        }
    }

    // variant without carry-out
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static uint ShiftImm(uint v, int type, int amt, bool cin) => type switch
    {
        0 => v << amt,
        1 => amt == 32 ? 0 : v >> amt,
        2 => amt == 32 ? (uint)((int)v >> 31) : (uint)((int)v >> amt),
        3 => Ror(v, amt),
        _ => (uint)(cin ? 0x80000000 : 0) | (v >> 1),
    };

    /// <summary>
    /// The register-specified shifter. Unlike the immediate form, the amount can be 0 or anything
    /// up to 255, so every result at or past 32 bits is handled explicitly instead of using C#
    /// shifts, which mask the count.
    /// </summary>
    private uint ShiftRegC(uint v, int type, uint amt, ref bool carry)
    {
        amt &= 0xFF; // register-specified: only the low byte matters, 0 = unshifted
        if (amt == 0) return v;
        switch (type)
        {
            case 0:
                // LSL by 32 returns 0 and carries bit 0; beyond 32 both are zero. An amount of 33
                // gives 0 with carry clear.
                if (amt < 32) { carry = ((v >> (32 - (int)amt)) & 1) != 0; return v << (int)amt; }
                carry = amt == 32 && (v & 1) != 0; return 0;
            case 1:
                // LSR follows the same pattern, with bit 31 as the carry at exactly 32.
                if (amt < 32) { carry = ((v >> ((int)amt - 1)) & 1) != 0; return v >> (int)amt; }
                carry = amt == 32 && (v >> 31) != 0; return 0;
            case 2:
                if (amt < 32) { carry = ((v >> ((int)amt - 1)) & 1) != 0; return (uint)((int)v >> (int)amt); }
                // ASR by 32 or more sets every bit, including the carry, to the sign.
                carry = (v >> 31) != 0; return (uint)((int)v >> 31);
            default:
                // ROR uses the amount mod 32. A multiple of 32 leaves v unchanged, and its bit 31
                // becomes the carry.
                uint r = Ror(v, (int)(amt & 31));
                carry = (r >> 31) != 0;
                return r;
        }
    }

    /// <summary>
    /// Computes x + y + cin in 64 bits, so bit 32 is the carry. Subtraction is passed as x + ~y +
    /// 1, so C set means no borrow: 5 - 3 gives 0x100000002, result 2, C = 1; 3 - 5 gives
    /// 0xFFFFFFFE with C = 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private uint AddWithCarry(uint x, uint y, uint cin, bool setFlags)
    {
        ulong us = (ulong)x + y + cin;
        var res = (uint)us;
        if (setFlags)
        {
            N = (int)res < 0; Z = res == 0;
            C = us > 0xFFFFFFFFUL;
            // Overflow occurs when both operands have the same sign and the result's differs. For
            // 0x7FFFFFFF + 1 = 0x80000000, both x ^ res and y ^ res have bit 31 set, so V is set.
            V = (((x ^ res) & (y ^ res)) >> 31) != 0;
        }
        return res;
    }

    // ---- guest memory ----

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private byte* At(uint a)
    {
        // Unsigned subtraction makes any address below Base wrap to a huge offset, so one compare
        // rejects both sides. Only the first byte's address is tested; the block transfers add an
        // InRange check over their whole span.
        uint o = a - GuestMemory.Base;
        if (o >= GuestMemory.Size) throw MemFault(a);
        return M + o;
    }

    /// <summary>
    /// The false flag leaves the fault without CPU state, so Run's handler adds the register dump.
    /// </summary>
    private GuestFault MemFault(uint a) => new($"guest memory access at 0x{a:x8} (outside guest memory)", false);
    public uint Rd32(uint a) { return *(uint*)At(a); }
    public void Wr32(uint a, uint v) { *(uint*)At(a) = v; }

    /// <summary>
    /// Decodes the instruction at pc in the given state. An entry registered with AddIntercept
    /// takes priority over the bytes. Every result then passes through Specialize.
    /// </summary>
    private void DecodeAt(uint pc, bool thumb, ref DOp d)
    {
        // Thumb entry points are looked up with bit 0 set, the same form an interworking branch
        // target has.
        if (intercepts.Count > 0 && intercepts.TryGetValue(thumb ? pc | 1 : pc, out var ik))
        {
            // DOps are reused across decodes; every field must be set or a stale
            // one will drive Run's switch.
            d = default;
            d.Op = Op.Intercept;
            d.X = (byte)ik;
            d.Cond = 14;
            // Size 2 is never used to advance, because the Intercept case in Run always continues
            // at the address in r14.
            d.Size = 2;
            d.F = thumb ? DF.Thumb : (byte)0;
            return;
        }
        if (thumb)
        {
            var hw1 = *(ushort*)At(pc);
            // A first halfword whose top five bits are 0b11101, 0b11110 or 0b11111 starts a 32-bit
            // encoding: 0xF000 >> 11 = 0x1E passes, 0x4770 >> 11 = 0x08 does not.
            if (hw1 >> 11 >= 0b11101)
            {
                var hw2 = *(ushort*)At(pc + 2);
                T32.Decode32(pc, hw1, hw2, ref d);
            }
            else
            {
                T32.Decode16(pc, hw1, ref d);
            }
            // The mode is stored in the op, so a cached decode is tied to the state it was decoded
            // for.
            d.F |= DF.Thumb;
        }
        else
        {
            // ARM instructions must be word aligned; a Thumb-to-ARM switch to an odd halfword
            // faults here.
            if ((pc & 3) != 0) throw new GuestFault($"ARM execution at unaligned address 0x{pc:x8}", false);
            A32.Decode(pc, *(uint*)At(pc), ref d);
            d.F = (byte)(d.F & ~DF.Thumb);
        }
        Specialize(ref d);
    }

    // Rewrites common forms into cheaper ops for Run's switch.
    private static void Specialize(ref DOp d)
    {
        // Only forms whose destination is not r15 are rewritten, because the fast cases in Run
        // write r[Rd] directly and skip the PC-write and interworking path. X is AluOp's opcode: 2
        // SUB, 4 ADD, 13 MOV.
        switch (d.Op)
        {
            case Op.DpImm:
                if (d.Rd == 15) return;
                // Imm2 selects the immediate's shifter carry (0 keeps C). MovImmS never touches C,
                // so it can stand in for MOV only when Imm2 is 0.
                if (d.X == 13 && d.Imm2 == 0)
                {
                    // Bit 0 of F requests flags; without it the cheaper MovImm ignores them
                    // completely.
                    d.Op = (d.F & 1) != 0 ? Op.MovImmS : Op.MovImm;
                    return;
                }
                // ADD and SUB take their carry from AddWithCarry, so the shifter carry in Imm2
                // does not matter for them.
                if (d.X == 4) { d.Op = Op.AddImmS; return; }
                if (d.X == 2) d.Op = Op.SubImmS;
                return;
            case Op.DpRegImm:
            {
                if (d.Rd == 15) return;
                // plain means LSL #0: the shifter passes Rm through and leaves C as it is.
                bool plain = d.Sh == 0 && d.Amt == 0;
                if (plain && d.X == 4) { d.Op = Op.AddRegS; return; }
                if (plain && d.X == 2) { d.Op = Op.SubRegS; return; }
                // MOV with any immediate shift becomes ShiftImmS, which computes the shifter carry
                // itself.
                if (d.X == 13) { d.Op = Op.ShiftImmS; return; }
                // AND, EOR, ORR, BIC and MVN with a plain operand: AluOp would set C to the
                // unchanged carry, so LogicRegS only needs N and Z.
                if (plain && (d.X == 0 || d.X == 1 || d.X == 12 || d.X == 14 || d.X == 15)) d.Op = Op.LogicRegS;
                return;
            }
            case Op.LdrImm:
                // (F & 28) == 12 means pre-indexed (4) and add (8) with no writeback (16), which
                // is a plain Rn + Imm access. A load into r15 keeps the general path, because that
                // path interworks.
                if ((d.F & 28) == 12 && d.Rd != 15) d.Op = Op.LdrOff;
                return;
            case Op.StrImm:
                if ((d.F & 28) == 12) d.Op = Op.StrOff;
                return;
            case Op.LdrbImm:
                if ((d.F & 28) == 12) d.Op = Op.LdrbOff;
                return;
            case Op.StrbImm:
                if ((d.F & 28) == 12) d.Op = Op.StrbOff;
                return;
        }
    }

    /// <summary>
    /// Decodes given instruction bits without reading guest memory. Unlike DecodeAt, it does not
    /// consult intercepts or check ARM alignment. For Thumb, hw2 is used only when hw1 begins a
    /// 32-bit encoding.
    /// </summary>
    public static DOp DecodeOne(uint pc, bool thumb, uint hw1OrWord, uint hw2 = 0)
    {
        var d = default(DOp);
        if (thumb)
        {
            if (hw1OrWord >> 11 >= 0b11101) T32.Decode32(pc, hw1OrWord, hw2, ref d);
            else T32.Decode16(pc, hw1OrWord, ref d);
            d.F |= DF.Thumb;
        }
        else
        {
            A32.Decode(pc, hw1OrWord, ref d);
        }
        Specialize(ref d);
        return d;
    }

    /// <summary>
    /// Drops every cached page, so code that is fetched next must be decoded again. DecodeAt reads
    /// intercepts only while decoding.
    /// </summary>
    public void FlushCache()
    {
        for (int i = 0; i < pages.Length; i++) pages[i] = null;
    }

    public int DecodedPages
    {
        get
        {
            int n = 0;
            foreach (var p in pages) if (p != null) n++;
            return n;
        }
    }

    /// <summary>
    /// Formats PC, state, IT, NZCV and r0..r15, with addresses also shown as offsets from
    /// Layout.LibBase. The r15 shown is the pipeline value from the last executed instruction, not
    /// PC.
    /// </summary>
    public string Dump()
    {
        var sb = new System.Text.StringBuilder();
        sb.Append($"pc=0x{PC:x8} (lib+0x{PC - Layout.LibBase:x}) {(T ? "Thumb" : "ARM")} it=0x{IT:x2} ");
        sb.Append($"nzcv={(N ? 'N' : '-')}{(Z ? 'Z' : '-')}{(C ? 'C' : '-')}{(V ? 'V' : '-')}\n");
        for (int i = 0; i < RZ; i++)
        {
            sb.Append($"r{i}=0x{R[i]:x8}");
            sb.Append(i % 4 == 3 ? '\n' : ' ');
        }
        sb.Append($"lr=lib+0x{R[14] - Layout.LibBase:x} insns={Insns}");
        return sb.ToString();
    }

    /// <summary>
    /// Builds the fault for an op Run cannot execute and stores pc and state first. It returns the
    /// exception rather than throwing it, so the call site reads as a throw.
    /// </summary>
    private Exception Unimplemented(ref DOp d, uint pc, bool thumb)
    {
        PC = pc;
        T = thumb;
        string bytes;
        try
        {
            // Thumb always shows two halfwords, even for a 16-bit encoding; if reading them
            // faults, the text becomes "?".
            bytes = thumb
                ? string.Format("{0:x4} {1:x4}", *(ushort*)At(pc), *(ushort*)At(pc + 2))
                : string.Format("{0:x8}", *(uint*)At(pc));
        }
        catch (GuestFault)
        {
            bytes = "?";
        }
        return new GuestFault($"undefined or unimplemented instruction {d.Op} ({bytes}) at 0x{pc:x8} "
            + $"(lib+0x{pc - Layout.LibBase:x}, {(thumb ? "Thumb" : "ARM")})", false);
    }

    // ---- interpreter loop ----

    public void Run(uint stop)
    {
        // Hot state lives in locals for the loop. PC, T and Insns are out of date until one of the
        // exits below writes them back. The flags, IT and registers stay in fields and memory
        // throughout.
        uint* r = R;
        uint pc = PC;
        bool thumb = T;
        long insns = Insns;
        long stopAt = StopAtInsn;
        try
        {
            while (true)
            {
                // The budget is checked before the next fetch, and state is written back first, so
                // a later Run call continues at the same instruction.
                if (insns >= stopAt)
                {
                    PC = pc; T = thumb; Insns = insns;
                    return;
                }
                // One unsigned compare tests StubBase <= pc < SpecialEnd: any pc below StubBase
                // wraps to a large value and fails.
                if (pc - Layout.StubBase < Layout.SpecialEnd - Layout.StubBase)
                {
                    PC = pc; T = thumb; Insns = insns;
                    // The stop address is only recognised inside the special window, so a stop
                    // outside it would never end the loop.
                    if (pc == stop) return;
                    if (OnSpecial == null) throw new GuestFault($"jump to special address 0x{pc:x8} without a handler", false);
                    OnSpecial(this, pc);
                    // The handler may have changed PC, T, Insns or StopAtInsn, so all four are
                    // reloaded.
                    pc = PC; thumb = T; insns = Insns; stopAt = StopAtInsn;
                    continue;
                }
                // d is a reference to the decoded op; the instruction is counted before its
                // condition is tested.
                ref DOp d = ref Fetch(pc, thumb);
                insns++;
                uint it = IT;
                uint cond = d.Cond;
                // Inside an IT block the condition comes from ITSTATE, not from the encoding. The
                // state then advances: when the low three bits are zero, the block ends. Otherwise
                // bits 7:5 are kept and bits 4:0 shift left. Starting from 0x0C (ITE EQ), the
                // first instruction runs on EQ and IT becomes 0x18; the second runs on NE and IT
                // becomes 0.
                if (it != 0)
                {
                    cond = it >> 4;
                    IT = (it & 7) == 0 ? 0 : (it & 0xE0) | ((it << 1) & 0x1F);
                }
                // Conditions 14 (AL) and 15 always run. A skipped instruction only advances pc,
                // and it has already been counted.
                if (cond < 14 && !CondPassed(cond))
                {
                    pc += d.Size;
                    continue;
                }
                // r15 reads as the instruction address plus 8 in ARM state or plus 4 in Thumb, as
                // PC-relative operands expect.
                r[15] = thumb ? pc + 4 : pc + 8;
                // Branches and PC writes overwrite next; every other op falls through to the
                // following instruction.
                uint next = pc + d.Size;
                // Bit 0 of F requests flags. Bit 1 marks forms that set flags only outside an IT
                // block, using the IT value from before this instruction advanced it.
                bool setFlags = (d.F & 1) != 0 && ((d.F & 2) == 0 || it == 0);
                switch (d.Op)
                {
                    case Op.MovImm: r[d.Rd] = d.Imm; break;
                    case Op.MovReg: r[d.Rd] = r[d.Rm]; break;
                    case Op.AddImm: r[d.Rd] = r[d.Rn] + d.Imm; break;
                    case Op.AddReg: r[d.Rd] = r[d.Rn] + r[d.Rm]; break;
                    case Op.SubReg: r[d.Rd] = r[d.Rn] - r[d.Rm]; break;
                    // Compares are subtractions whose result is dropped; they always set flags.
                    case Op.CmpImm: AddWithCarry(r[d.Rn], ~d.Imm, 1, true); break;
                    case Op.CmpReg: AddWithCarry(r[d.Rn], ~r[d.Rm], 1, true); break;
                    case Op.Movw: r[d.Rd] = d.Imm; break;
                    // MOVT replaces the top half and keeps the low 16 bits from MOVW.
                    case Op.Movt: r[d.Rd] = (r[d.Rd] & 0xFFFF) | (d.Imm << 16); break;
                    case Op.MovImmS:
                    {
                        uint v = d.Imm;
                        r[d.Rd] = v;
                        if (setFlags) { N = (int)v < 0; Z = v == 0; }
                        break;
                    }
                    case Op.AddImmS: r[d.Rd] = AddWithCarry(r[d.Rn], d.Imm, 0, setFlags); break;
                    case Op.SubImmS: r[d.Rd] = AddWithCarry(r[d.Rn], ~d.Imm, 1, setFlags); break;
                    case Op.AddRegS: r[d.Rd] = AddWithCarry(r[d.Rn], r[d.Rm], 0, setFlags); break;
                    case Op.SubRegS: r[d.Rd] = AddWithCarry(r[d.Rn], ~r[d.Rm], 1, setFlags); break;
                    // Specialize sends MOV with an immediate shift here; C changes only when flags
                    // are requested.
                    case Op.ShiftImmS:
                    {
                        bool carry = C;
                        uint v = ShiftImmC(r[d.Rm], d.Sh, d.Amt, ref carry);
                        r[d.Rd] = v;
                        if (setFlags) { N = (int)v < 0; Z = v == 0; C = carry; }
                        break;
                    }
                    // X uses AluOp's codes; the default case covers MVN (15), the only other code
                    // Specialize sends here.
                    case Op.LogicRegS:
                    {
                        uint a = r[d.Rn], b = r[d.Rm], v;
                        switch (d.X)
                        {
                            case 0: v = a & b; break;
                            case 1: v = a ^ b; break;
                            case 12: v = a | b; break;
                            case 14: v = a & ~b; break;
                            default: v = ~b; break;
                        }
                        r[d.Rd] = v;
                        if (setFlags) { N = (int)v < 0; Z = v == 0; }
                        break;
                    }
                    // The plain base + Imm forms produced by Specialize: no writeback and no r15
                    // destination.
                    case Op.LdrOff: r[d.Rd] = *(uint*)At(r[d.Rn] + d.Imm); break;
                    case Op.StrOff: *(uint*)At(r[d.Rn] + d.Imm) = r[d.Rd]; break;
                    case Op.LdrbOff: r[d.Rd] = *At(r[d.Rn] + d.Imm); break;
                    case Op.StrbOff: *At(r[d.Rn] + d.Imm) = (byte)r[d.Rd]; break;
                    case Op.DpImm:
                    {
                        // The decoder stores the rotated immediate's carry-out in Imm2: 0 keeps C,
                        // 2 sets it, and any other value clears it.
                        bool carry = d.Imm2 == 0 ? C : d.Imm2 == 2;
                        uint v = AluOp(d.X, r[d.Rn], d.Imm, carry, setFlags, out bool write);
                        if (write)
                        {
                            // A write to r15 becomes a branch; in ARM state it also interworks.
                            if (d.Rd == 15) AluWritePc(v, ref next, ref thumb);
                            else r[d.Rd] = v;
                        }
                        break;
                    }
                    case Op.DpRegImm:
                    {
                        bool carry = C;
                        uint shifted = ShiftImmC(r[d.Rm], d.Sh, d.Amt, ref carry);
                        uint v = AluOp(d.X, r[d.Rn], shifted, carry, setFlags, out bool write);
                        if (write)
                        {
                            if (d.Rd == 15) AluWritePc(v, ref next, ref thumb);
                            else r[d.Rd] = v;
                        }
                        break;
                    }
                    case Op.DpRegReg:
                    {
                        bool carry = C;
                        // Shift by a register: Ra supplies the amount, of which ShiftRegC uses
                        // only the low byte.
                        uint shifted = ShiftRegC(r[d.Rm], d.Sh, r[d.Ra], ref carry);
                        uint v = AluOp(d.X, r[d.Rn], shifted, carry, setFlags, out bool write);
                        if (write)
                        {
                            if (d.Rd == 15) AluWritePc(v, ref next, ref thumb);
                            else r[d.Rd] = v;
                        }
                        break;
                    }
                    case Op.Mul:
                    {
                        // Only the low 32 bits of the product are kept; C and V are not touched.
                        uint v = r[d.Rn] * r[d.Rm];
                        r[d.Rd] = v;
                        if (setFlags) { N = (int)v < 0; Z = v == 0; }
                        break;
                    }
                    case Op.Mla:
                    {
                        uint v = r[d.Rn] * r[d.Rm] + r[d.Ra];
                        r[d.Rd] = v;
                        if (setFlags) { N = (int)v < 0; Z = v == 0; }
                        break;
                    }
                    // MLS computes Ra - Rn * Rm and never sets flags.
                    case Op.Mls: r[d.Rd] = r[d.Ra] - r[d.Rn] * r[d.Rm]; break;
                    case Op.Umull:
                    {
                        // The full 64-bit product; Rd receives the low word and Ra the high word.
                        ulong p = (ulong)r[d.Rn] * r[d.Rm];
                        r[d.Rd] = (uint)p;
                        r[d.Ra] = (uint)(p >> 32);
                        // N and Z describe the whole 64-bit result.
                        if (setFlags) { N = (long)p < 0; Z = p == 0; }
                        break;
                    }
                    case Op.Smull:
                    {
                        long p = (long)(int)r[d.Rn] * (int)r[d.Rm];
                        r[d.Rd] = (uint)p;
                        r[d.Ra] = (uint)(p >> 32);
                        if (setFlags) { N = p < 0; Z = p == 0; }
                        break;
                    }
                    case Op.Umlal:
                    {
                        // The accumulator is Ra:Rd, and the sum wraps mod 2^64.
                        ulong acc = (ulong)r[d.Ra] << 32 | r[d.Rd];
                        ulong p = (ulong)r[d.Rn] * r[d.Rm] + acc;
                        r[d.Rd] = (uint)p;
                        r[d.Ra] = (uint)(p >> 32);
                        if (setFlags) { N = (long)p < 0; Z = p == 0; }
                        break;
                    }
                    case Op.Smlal:
                    {
                        // r[d.Rd] is a uint, so it joins the accumulator zero-extended as its low
                        // word.
                        long acc = (long)r[d.Ra] << 32 | r[d.Rd];
                        long p = (long)(int)r[d.Rn] * (int)r[d.Rm] + acc;
                        r[d.Rd] = (uint)p;
                        r[d.Ra] = (uint)(p >> 32);
                        if (setFlags) { N = p < 0; Z = p == 0; }
                        break;
                    }
                    case Op.Smulxy:
                    {
                        // X and Y select each operand's top halfword (an arithmetic shift) or its
                        // bottom halfword, sign-extended. Even -32768 * -32768 = 2^30 fits in 32
                        // bits, so no saturation is needed.
                        int a = d.X != 0 ? (int)r[d.Rn] >> 16 : (short)r[d.Rn];
                        int b = d.Y != 0 ? (int)r[d.Rm] >> 16 : (short)r[d.Rm];
                        r[d.Rd] = (uint)(a * b);
                        break;
                    }
                    case Op.Smlaxy:
                    {
                        int a = d.X != 0 ? (int)r[d.Rn] >> 16 : (short)r[d.Rn];
                        int b = d.Y != 0 ? (int)r[d.Rm] >> 16 : (short)r[d.Rm];
                        long v = (long)a * b + (int)r[d.Ra];
                        r[d.Rd] = (uint)v;
                        // Q is sticky: it is set when the 64-bit sum does not fit in 32 bits, such
                        // as 0x40000000 + 0x40000000, and it is never cleared here.
                        if (v != (int)v) Q = true;
                        break;
                    }
                    case Op.Smulwy:
                    {
                        int b = d.Y != 0 ? (int)r[d.Rm] >> 16 : (short)r[d.Rm];
                        // A 32 x 16 product uses at most 48 bits; bits 47:16 form the result.
                        long p = (long)(int)r[d.Rn] * b;
                        r[d.Rd] = (uint)(p >> 16);
                        break;
                    }
                    case Op.Smlawy:
                    {
                        int b = d.Y != 0 ? (int)r[d.Rm] >> 16 : (short)r[d.Rm];
                        long v = ((long)(int)r[d.Rn] * b >> 16) + (int)r[d.Ra];
                        r[d.Rd] = (uint)v;
                        if (v != (int)v) Q = true;
                        break;
                    }
                    case Op.Clz: r[d.Rd] = Clz32(r[d.Rm]); break;
                    case Op.Rev:
                    {
                        uint v = r[d.Rm];
                        // Swaps byte order: 0x11223344 becomes 0x44332211.
                        r[d.Rd] = (v >> 24) | ((v >> 8) & 0xFF00) | ((v << 8) & 0xFF0000) | (v << 24);
                        break;
                    }
                    case Op.Rev16:
                    {
                        uint v = r[d.Rm];
                        // Swaps the bytes within each halfword: 0x11223344 becomes 0x22114433.
                        r[d.Rd] = ((v >> 8) & 0x00FF00FF) | ((v << 8) & 0xFF00FF00);
                        break;
                    }
                    case Op.Revsh:
                    {
                        uint v = r[d.Rm];
                        // Swaps the low two bytes, then sign-extends: 0x000012FF becomes 0xFF12,
                        // then 0xFFFFFF12.
                        r[d.Rd] = (uint)(short)(((v >> 8) & 0xFF) | ((v << 8) & 0xFF00));
                        break;
                    }
                    case Op.Rbit:
                    {
                        uint v = r[d.Rm], res = 0;
                        for (int i = 0; i < 32; i++) res |= ((v >> i) & 1) << (31 - i);
                        r[d.Rd] = res;
                        break;
                    }
                    case Op.Ubfx:
                    {
                        // X is the field's lowest bit and Y its width. Width 32 is taken whole,
                        // because 1u << 32 would be masked to 1u << 0. With lsb 4 and width 8,
                        // 0x12345678 gives 0x67.
                        uint v = r[d.Rn] >> d.X;
                        r[d.Rd] = d.Y >= 32 ? v : v & ((1u << d.Y) - 1);
                        break;
                    }
                    case Op.Sbfx:
                    {
                        // Shifts the field's top bit up to bit 31, then back down arithmetically
                        // to sign-extend it. With lsb 4 and width 8, s = 24 and the left shift is
                        // 20: 0x12345678 becomes 0x67800000, then 0x67.
                        int s = 32 - d.Y;
                        r[d.Rd] = (uint)((int)(r[d.Rn] << (s - d.X)) >> s);
                        break;
                    }
                    // Imm holds the field mask, already computed, with X its lowest bit.
                    case Op.Bfc: r[d.Rd] &= ~d.Imm; break;
                    case Op.Bfi: r[d.Rd] = (r[d.Rd] & ~d.Imm) | ((r[d.Rn] << d.X) & d.Imm); break;
                    // Amt rotates Rm before the byte or halfword is taken; X picks the ExtendOp
                    // form.
                    case Op.Extend: r[d.Rd] = ExtendOp(d.X, r[d.Rn], Ror(r[d.Rm], d.Amt)); break;
                    case Op.Ssat:
                    case Op.Usat:
                        // X is the target width in bits; the operand passes through the immediate
                        // shifter first, without a carry-out.
                        r[d.Rd] = Saturate(d.Op == Op.Ssat, ShiftImm(r[d.Rn], d.Sh, d.Amt, C), d.X);
                        break;
                    case Op.LdrImm:
                    {
                        // EffectiveAddress applies pre- or post-indexing and any base writeback
                        // before the load.
                        uint addr = EffectiveAddress(ref d, d.Imm);
                        uint v = *(uint*)At(addr);
                        // A load into r15 branches; bit 0 of the loaded word selects Thumb.
                        if (d.Rd == 15) BxWritePc(v, ref next, ref thumb);
                        else r[d.Rd] = v;
                        break;
                    }
                    case Op.LdrReg:
                    {
                        uint addr = EffectiveAddress(ref d, ShiftImm(r[d.Rm], d.Sh, d.Amt, C));
                        uint v = *(uint*)At(addr);
                        if (d.Rd == 15) BxWritePc(v, ref next, ref thumb);
                        else r[d.Rd] = v;
                        break;
                    }
                    case Op.LdrbImm: r[d.Rd] = *At(EffectiveAddress(ref d, d.Imm)); break;
                    case Op.LdrbReg: r[d.Rd] = *At(EffectiveAddress(ref d, ShiftImm(r[d.Rm], d.Sh, d.Amt, C))); break;
                    case Op.LdrhImm: r[d.Rd] = *(ushort*)At(EffectiveAddress(ref d, d.Imm)); break;
                    case Op.LdrhReg: r[d.Rd] = *(ushort*)At(EffectiveAddress(ref d, ShiftImm(r[d.Rm], d.Sh, d.Amt, C))); break;
                    // The signed loads sign-extend the byte or halfword to 32 bits; the others
                    // zero-extend.
                    case Op.LdrsbImm: r[d.Rd] = (uint)*(sbyte*)At(EffectiveAddress(ref d, d.Imm)); break;
                    case Op.LdrsbReg: r[d.Rd] = (uint)*(sbyte*)At(EffectiveAddress(ref d, ShiftImm(r[d.Rm], d.Sh, d.Amt, C))); break;
                    case Op.LdrshImm: r[d.Rd] = (uint)*(short*)At(EffectiveAddress(ref d, d.Imm)); break;
                    case Op.LdrshReg: r[d.Rd] = (uint)*(short*)At(EffectiveAddress(ref d, ShiftImm(r[d.Rm], d.Sh, d.Amt, C))); break;
                    case Op.StrImm:
                    {
                        // The value is read before EffectiveAddress may write the base back, so a
                        // store of Rn with writeback stores the old base.
                        uint v = r[d.Rd];
                        *(uint*)At(EffectiveAddress(ref d, d.Imm)) = v;
                        break;
                    }
                    case Op.StrReg:
                    {
                        uint v = r[d.Rd];
                        *(uint*)At(EffectiveAddress(ref d, ShiftImm(r[d.Rm], d.Sh, d.Amt, C))) = v;
                        break;
                    }
                    case Op.StrbImm:
                    {
                        byte v = (byte)r[d.Rd];
                        *At(EffectiveAddress(ref d, d.Imm)) = v;
                        break;
                    }
                    case Op.StrbReg:
                    {
                        byte v = (byte)r[d.Rd];
                        *At(EffectiveAddress(ref d, ShiftImm(r[d.Rm], d.Sh, d.Amt, C))) = v;
                        break;
                    }
                    case Op.StrhImm:
                    {
                        ushort v = (ushort)r[d.Rd];
                        *(ushort*)At(EffectiveAddress(ref d, d.Imm)) = v;
                        break;
                    }
                    case Op.StrhReg:
                    {
                        ushort v = (ushort)r[d.Rd];
                        *(ushort*)At(EffectiveAddress(ref d, ShiftImm(r[d.Rm], d.Sh, d.Amt, C))) = v;
                        break;
                    }
                    case Op.LdrdImm:
                    case Op.LdrdReg:
                    {
                        // The register form adds Rm unshifted. Rd receives the word at addr and Ra
                        // the word at addr + 4.
                        uint off = d.Op == Op.LdrdImm ? d.Imm : r[d.Rm];
                        uint addr = EffectiveAddress(ref d, off);
                        uint lo = *(uint*)At(addr), hi = *(uint*)At(addr + 4);
                        r[d.Rd] = lo;
                        r[d.Ra] = hi;
                        break;
                    }
                    case Op.StrdImm:
                    case Op.StrdReg:
                    {
                        // Both words are read before any base writeback, for the same reason as
                        // the single stores.
                        uint lo = r[d.Rd], hi = r[d.Ra];
                        uint off = d.Op == Op.StrdImm ? d.Imm : r[d.Rm];
                        uint addr = EffectiveAddress(ref d, off);
                        *(uint*)At(addr) = lo;
                        *(uint*)At(addr + 4) = hi;
                        break;
                    }
                    case Op.Ldrex:
                    {
                        // Only the word form adds an offset. The monitor records the exact
                        // address, which a later Strex must match.
                        uint addr = r[d.Rn] + d.Imm;
                        r[d.Rd] = *(uint*)At(addr);
                        exclusive = true;
                        exclusiveAddr = addr;
                        break;
                    }
                    case Op.Ldrexb:
                    case Op.Ldrexh:
                    {
                        uint addr = r[d.Rn];
                        r[d.Rd] = d.Op == Op.Ldrexb ? *At(addr) : *(ushort*)At(addr);
                        exclusive = true;
                        exclusiveAddr = addr;
                        break;
                    }
                    case Op.Ldrexd:
                    {
                        uint addr = r[d.Rn];
                        uint lo = *(uint*)At(addr), hi = *(uint*)At(addr + 4);
                        r[d.Rd] = lo;
                        r[d.Ra] = hi;
                        exclusive = true;
                        exclusiveAddr = addr;
                        break;
                    }
                    case Op.Strex:
                    case Op.Strexb:
                    case Op.Strexh:
                    case Op.Strexd:
                    {
                        // The store happens only if the monitor is set for this exact address; Ra
                        // receives 0 on success and 1 on failure. The monitor is cleared either
                        // way: LDREX then STREX to 0x1000 gives 0, and a second STREX gives 1.
                        uint addr = r[d.Rn] + (d.Op == Op.Strex ? d.Imm : 0);
                        uint status = 1;
                        if (exclusive && exclusiveAddr == addr)
                        {
                            switch (d.Op)
                            {
                                case Op.Strex: *(uint*)At(addr) = r[d.Rd]; break;
                                case Op.Strexb: *At(addr) = (byte)r[d.Rd]; break;
                                case Op.Strexh: *(ushort*)At(addr) = (ushort)r[d.Rd]; break;
                                // STREXD stores Rd at addr and Rm at addr + 4.
                                default:
                                    *(uint*)At(addr) = r[d.Rd];
                                    *(uint*)At(addr + 4) = r[d.Rm];
                                    break;
                            }
                            status = 0;
                        }
                        exclusive = false;
                        r[d.Ra] = status;
                        break;
                    }
                    case Op.Clrex: exclusive = false; break;
                    // Loading r15 in the list can change next and the state.
                    case Op.Ldm: LoadMultiple(ref d, ref next, ref thumb); break;
                    case Op.Stm: StoreMultiple(ref d); break;
                    // Imm holds the absolute target, already resolved by the decoder.
                    case Op.B: next = d.Imm; break;
                    case Op.Bl:
                        // In Thumb the return address has bit 0 set, so a later BX back to it
                        // restores Thumb state.
                        r[14] = thumb ? next | 1 : next;
                        next = d.Imm;
                        break;
                    case Op.BlxImm:
                        r[14] = thumb ? next | 1 : next;
                        next = d.Imm;
                        // BLX to an immediate always switches state.
                        thumb = !thumb;
                        break;
                    case Op.Bx: BxWritePc(r[d.Rm], ref next, ref thumb); break;
                    case Op.BlxReg:
                    {
                        // The target is read before r14 is written, so BLX through r14 still jumps
                        // to the old value.
                        uint target = r[d.Rm];
                        r[14] = thumb ? next | 1 : next;
                        BxWritePc(target, ref next, ref thumb);
                        break;
                    }
                    case Op.Cbz: if (r[d.Rn] == 0) next = d.Imm; break;
                    case Op.Cbnz: if (r[d.Rn] != 0) next = d.Imm; break;
                    // Table entries count halfwords from pc + 4: a byte entry of 3 continues at pc
                    // + 10.
                    case Op.Tbb: next = pc + 4 + 2u * *At(r[d.Rn] + r[d.Rm]); break;
                    // Rm is scaled by 2 to index 16-bit entries.
                    case Op.Tbh: next = pc + 4 + 2u * *(ushort*)At(r[d.Rn] + 2 * r[d.Rm]); break;
                    // The IT instruction itself runs with IT clear and loads the state that the
                    // following instructions consume.
                    case Op.It: IT = d.Imm; break;
                    case Op.Intercept:
                        // The helper runs on the registers and then returns to r14 as a BX would,
                        // so the guest function body never executes.
                        RunIntercept(d.X);
                        BxWritePc(r[14], ref next, ref thumb);
                        break;
                    case Op.Nop: break;
                    default:
                        // Ops from VMovImm up to just before NBitwise are VFP; NBitwise and later
                        // ones are Neon; anything before VMovImm that reaches here is reported as
                        // unimplemented.
                        if (d.Op >= Op.VMovImm && d.Op < Op.NBitwise) ExecVfp(ref d);
                        else if (d.Op >= Op.NBitwise) ExecNeon(ref d);
                        else throw Unimplemented(ref d, pc, thumb);
                        break;
                }
                // pc is only advanced here, so an exception thrown by the op leaves pc at the
                // faulting instruction for the handler below.
                pc = next;
            }
        }
        catch (GuestFault e) when (!e.HasCpuState)
        {
            // The fault is rethrown with the register dump and the flag set, so this filter does
            // not wrap it a second time.
            PC = pc; T = thumb; Insns = insns;
            throw new GuestFault(e.Message + "\n" + Dump(), true);
        }
    }

    /// <summary>
    /// op follows the ARM data-processing order 0 to 15, with any higher value meaning ORN.
    /// Arithmetic ops return AddWithCarry's result and flags. Logical ops set N and Z, take C from
    /// the shifter, and leave V unchanged. write is false for TST, TEQ, CMP and CMN. TST and TEQ
    /// change flags only when s is set, while CMP and CMN always do.
    /// </summary>
    private uint AluOp(int op, uint a, uint b, bool shCarry, bool s, out bool write)
    {
        write = true;
        uint r;
        switch (op)
        {
            case 0: r = a & b; break;                                   // AND
            case 1: r = a ^ b; break;                                   // EOR
            case 2: return AddWithCarry(a, ~b, 1, s);                   // SUB
            // RSB reverses the operands: ~a + b + 1 = b - a.
            case 3: return AddWithCarry(~a, b, 1, s);                   // RSB
            case 4: return AddWithCarry(a, b, 0, s);                    // ADD
            case 5: return AddWithCarry(a, b, C ? 1u : 0, s);           // ADC
            case 6: return AddWithCarry(a, ~b, C ? 1u : 0, s);          // SBC
            case 7: return AddWithCarry(~a, b, C ? 1u : 0, s);          // RSC
            case 8: r = a & b; write = false; break;                    // TST
            case 9: r = a ^ b; write = false; break;                    // TEQ
            case 10: write = false; return AddWithCarry(a, ~b, 1, true); // CMP
            case 11: write = false; return AddWithCarry(a, b, 0, true);  // CMN
            case 12: r = a | b; break;                                  // ORR
            case 13: r = b; break;                                      // MOV
            case 14: r = a & ~b; break;                                 // BIC
            case 15: r = ~b; break;                                     // MVN
            default: r = a | ~b; break;                                 // ORN
        }
        if (s)
        {
            N = (int)r < 0;
            Z = r == 0;
            C = shCarry;
        }
        return r;
    }

    /// <summary>
    /// In Thumb, a data-processing write to r15 is a plain branch that stays in Thumb with bit 0
    /// dropped; in ARM it interworks like BX.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void AluWritePc(uint v, ref uint next, ref bool thumb)
    {
        if (thumb)
        {
            next = v & ~1u;
            return;
        }
        BxWritePc(v, ref next, ref thumb);
    }

    /// <summary>
    /// Bit 0 selects the state: 0x8001 continues in Thumb at 0x8000, and 0x8002 continues in ARM at
    /// 0x8000 with both low bits cleared.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void BxWritePc(uint v, ref uint next, ref bool thumb)
    {
        if ((v & 1) != 0)
        {
            thumb = true;
            next = v & ~1u;
            return;
        }
        thumb = false;
        next = v & ~3u;
    }

    /// <summary>
    /// F bit 8 adds the offset (otherwise it is subtracted), bit 16 writes the offset address back
    /// to Rn, and bit 4 selects pre-indexing. For post-indexing with Rn = 0x100, off = 4 and F = 8
    /// | 16, Rn becomes 0x104 and the access uses 0x100.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private uint EffectiveAddress(ref DOp d, uint off)
    {
        uint baseAddr = R[d.Rn];
        uint offAddr = (d.F & 8) != 0 ? baseAddr + off : baseAddr - off;
        if ((d.F & 16) != 0) R[d.Rn] = offAddr;
        return (d.F & 4) == 0 ? baseAddr : offAddr;
    }

    /// <summary>
    /// A parallel bit count. It sums pairs, then nibbles, then bytes, and the multiply gathers the
    /// byte sums into the top byte: 0x8007 gives 4.
    /// </summary>
    private static int PopCount(uint v)
    {
        v -= (v >> 1) & 0x55555555;
        v = (v & 0x33333333) + ((v >> 2) & 0x33333333);
        return (int)((((v + (v >> 4)) & 0x0F0F0F0F) * 0x01010101) >> 24);
    }

    /// <summary>
    /// A binary search for the highest set bit. For 0x00010000 it adds 8, 4, 2 and then 1,
    /// returning 15.
    /// </summary>
    public static uint Clz32(uint v)
    {
        if (v == 0) return 32;
        uint n = 0;
        if ((v & 0xFFFF0000) == 0) { n += 16; v <<= 16; }
        if ((v & 0xFF000000) == 0) { n += 8; v <<= 8; }
        if ((v & 0xF0000000) == 0) { n += 4; v <<= 4; }
        if ((v & 0xC0000000) == 0) { n += 2; v <<= 2; }
        if ((v & 0x80000000) == 0) n++;
        return n;
    }

    // UXTAB/UXTAH/SXTAB/SXTAH and the dual-halfword UXTAB16/SXTAB16 forms.
    private static uint ExtendOp(int kind, uint add, uint v) => kind switch
    {
        0 => add + (v & 0xFF),
        1 => add + (v & 0xFFFF),
        2 => add + (uint)(sbyte)v,
        3 => add + (uint)(short)v,
        4 => ((add + (v & 0xFF)) & 0xFFFF) | (((add >> 16) + ((v >> 16) & 0xFF)) << 16),
        _ => ((add + (uint)(sbyte)v) & 0xFFFF) | (((add >> 16) + (uint)(sbyte)(v >> 16)) << 16),
    };

    /// <summary>
    /// The value is treated as signed. For width 8, signed saturation clamps to -128..127, so 200
    /// becomes 127; unsigned saturation clamps to 0..255, so -5 becomes 0. Q is set whenever a
    /// value is clamped and is never cleared.
    /// </summary>
    private uint Saturate(bool signed, uint v, int bits)
    {
        int x = (int)v;
        if (signed)
        {
            int max = (1 << (bits - 1)) - 1;
            int min = -(1 << (bits - 1));
            if (x > max) { Q = true; return (uint)max; }
            if (x < min) { Q = true; return (uint)min; }
            return v;
        }
        long umax = (1L << bits) - 1;
        if (x < 0) { Q = true; return 0; }
        if (x > umax) { Q = true; return (uint)umax; }
        return v;
    }

    /// <summary>
    /// X selects the addressing mode, as commented below, and count is the number of registers in
    /// the list. For DB with three registers and base 0x1000, start and final are both 0xFF4.
    /// Registers load in ascending order from increasing addresses.
    /// </summary>
    private void LoadMultiple(ref DOp d, ref uint next, ref bool thumb)
    {
        uint list = d.Imm;
        uint count = (uint)PopCount(list);
        uint baseAddr = R[d.Rn];
        uint start = d.X switch
        {
            0 => baseAddr,                      // IA
            1 => baseAddr + 4,                  // IB
            2 => baseAddr - 4 * count + 4,      // DA
            _ => baseAddr - 4 * count,          // DB
        };
        uint final = d.X <= 1 ? baseAddr + 4 * count : baseAddr - 4 * count;
        byte* p = At(start);
        // At has validated only the first address; InRange covers the whole block.
        if (!GuestMemory.InRange(start, 4 * count)) throw MemFault(start + 4 * count);
        // r0..r14 load here; r15 is handled last, through BxWritePc, so a loaded PC interworks.
        for (int i = 0; i < 15; i++)
        {
            if ((list & (1u << i)) != 0)
            {
                R[i] = *(uint*)p;
                p += 4;
            }
        }
        // Writeback is skipped when the base is in the list, so the loaded value wins.
        if ((d.F & 16) != 0 && (list & (1u << d.Rn)) == 0) R[d.Rn] = final;
        if ((list & 0x8000) != 0) BxWritePc(*(uint*)p, ref next, ref thumb);
    }

    /// <summary>
    /// Uses the same addressing modes as LoadMultiple; writeback is always applied when requested.
    /// </summary>
    private void StoreMultiple(ref DOp d)
    {
        uint list = d.Imm;
        uint count = (uint)PopCount(list);
        uint baseAddr = R[d.Rn];
        uint start = d.X switch
        {
            0 => baseAddr,
            1 => baseAddr + 4,
            2 => baseAddr - 4 * count + 4,
            _ => baseAddr - 4 * count,
        };
        byte* p = At(start);
        if (!GuestMemory.InRange(start, 4 * count)) throw MemFault(start + 4 * count);
        // r15 is stored as the pipeline value Run set, the instruction address plus 8 or 4.
        for (int i = 0; i < 16; i++)
        {
            if ((list & (1u << i)) != 0)
            {
                *(uint*)p = R[i];
                p += 4;
            }
        }
        if ((d.F & 16) != 0) R[d.Rn] = d.X <= 1 ? baseAddr + 4 * count : baseAddr - 4 * count;
    }

    /// <summary>
    /// Replaces any kind already registered for the same key. Thumb entries must be passed with bit
    /// 0 set to match DecodeAt's lookup.
    /// </summary>
    public void AddIntercept(uint entry, Intercept kind) => intercepts[entry] = kind;

    // Runs a replaced library helper on r0..r3 and returns to lr.
    private void RunIntercept(int kind)
    {
        uint* r = R;
        InterceptCalls++;
        var op = (Intercept)kind;
        switch (op)
        {
            case Intercept.UDiv32:
            case Intercept.UDivMod32:
            case Intercept.UMod32:
            {
                // 32-bit forms take n in r0 and m in r1 and return the quotient in r0. UDivMod32
                // also returns the remainder in r1, and UMod32 returns only the remainder, in r0.
                uint n = r[0], m = r[1];
                if (m == 0) throw DivZero();
                uint q = n / m;
                if (op == Intercept.UMod32)
                {
                    r[0] = n - q * m;
                    return;
                }
                r[0] = q;
                if (op == Intercept.UDivMod32) r[1] = n - q * m;
                return;
            }
            case Intercept.SDiv32:
            case Intercept.SDivMod32:
            case Intercept.SMod32:
            {
                int n = (int)r[0], m = (int)r[1];
                if (m == 0) throw DivZero();
                // int.MinValue / -1 overflows in C#, so the quotient wraps to int.MinValue and the
                // remainder comes out 0.
                int q = n == int.MinValue && m == -1 ? int.MinValue : n / m;
                int rem = n - q * m;
                if (op == Intercept.SMod32)
                {
                    r[0] = (uint)rem;
                    return;
                }
                r[0] = (uint)q;
                if (op == Intercept.SDivMod32) r[1] = (uint)rem;
                return;
            }
            case Intercept.UDiv64:
            case Intercept.UMod64:
            case Intercept.UDivMod64:
            {
                // 64-bit operands sit in register pairs, low word first: n in r1:r0 and m in
                // r3:r2. The result goes to r1:r0, and the DivMod forms return the remainder in
                // r3:r2.
                ulong n = (ulong)r[1] << 32 | r[0];
                ulong m = (ulong)r[3] << 32 | r[2];
                if (m == 0) throw DivZero();
                ulong q = n / m;
                ulong rem = n - q * m;
                ulong res = op == Intercept.UMod64 ? rem : q;
                r[0] = (uint)res;
                r[1] = (uint)(res >> 32);
                if (op == Intercept.UDivMod64)
                {
                    r[2] = (uint)rem;
                    r[3] = (uint)(rem >> 32);
                }
                return;
            }
            default:
            {
                long n = (long)r[1] << 32 | r[0];
                long m = (long)r[3] << 32 | r[2];
                if (m == 0) throw DivZero();
                // Guarded like the 32-bit signed form: long.MinValue / -1 gives long.MinValue with
                // remainder 0.
                long q = n == long.MinValue && m == -1 ? long.MinValue : n / m;
                long rem = n - q * m;
                long res = op == Intercept.SMod64 ? rem : q;
                r[0] = (uint)res;
                r[1] = (uint)(res >> 32);
                if (op == Intercept.SDivMod64)
                {
                    r[2] = (uint)rem;
                    r[3] = (uint)(rem >> 32);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Raised as a fault without CPU state, so Run adds the register dump.
    /// </summary>
    private static GuestFault DivZero() => new("guest integer division by zero (libgcc would raise SIGFPE)", false);

    /// <summary>
    /// Lane i of the given size in bytes within D[dreg], sign-extended; lanes are numbered from the
    /// low-order byte up. For dreg 3, i = 2 and size 2, the lane is bytes 4 and 5 of D[3].
    /// </summary>
    private long LaneS(int dreg, int i, int size)
    {
        byte* p = (byte*)(D + dreg) + i * size;
        return size switch
        {
            1 => *(sbyte*)p,
            2 => *(short*)p,
            4 => *(int*)p,
            _ => *(long*)p,
        };
    }

    private ulong LaneU(int dreg, int i, int size)
    {
        byte* p = (byte*)(D + dreg) + i * size;
        return size switch
        {
            1 => *p,
            2 => *(ushort*)p,
            4 => *(uint*)p,
            _ => *(ulong*)p,
        };
    }

    /// <summary>
    /// Takes the register array as a parameter, so callers can also write lanes into stack buffers
    /// before copying them to D. Only the low size bytes of v are stored, which makes lane
    /// arithmetic wrap: 0xF0 + 0x20 in a byte lane stores 0x10.
    /// </summary>
    private static void SetLane(ulong* regs, int dreg, int i, int size, ulong v)
    {
        byte* p = (byte*)(regs + dreg) + i * size;
        switch (size)
        {
            case 1: *p = (byte)v; return;
            case 2: *(ushort*)p = (ushort)v; return;
            case 4: *(uint*)p = (uint)v; return;
            default: *(ulong*)p = v; return;
        }
    }

    /// <summary>
    /// F bit 64 selects a quad operation over two consecutive d-registers. For most ops X is the
    /// element size in bytes, and Y or Amt choose the variant.
    /// </summary>
    private void ExecNeon(ref DOp d)
    {
        int nd = (d.F & 64) != 0 ? 2 : 1;
        int size = d.X;
        var D = this.D;
        switch (d.Op)
        {
            case Op.NBitwise:
                for (int i = 0; i < nd; i++)
                {
                    ulong n = D[d.Rn + i], m = D[d.Rm + i], dv = D[d.Rd + i];
                    // X selects AND, BIC, ORR, ORN, EOR, then three select forms. 5 uses the old
                    // destination as the mask; 6 takes n where m is set; 7 takes n where m is
                    // clear.
                    ulong r = d.X switch
                    {
                        0 => n & m,
                        1 => n & ~m,
                        2 => n | m,
                        3 => n | ~m,
                        4 => n ^ m,
                        5 => (dv & n) | (~dv & m),
                        6 => (m & n) | (~m & dv),
                        _ => (~m & n) | (m & dv),
                    };
                    D[d.Rd + i] = r;
                }
                return;
            case Op.NMovImm:
            {
                // The 64-bit pattern comes from Imm2:Imm, already expanded by the decoder. X
                // chooses move, inverted move, OR into Rd, or clear the pattern's bits from Rd.
                ulong imm = ((ulong)d.Imm2 << 32) | d.Imm;
                for (int i = 0; i < nd; i++)
                    switch (d.X)
                    {
                        case 0: D[d.Rd + i] = imm; break;
                        case 1: D[d.Rd + i] = ~imm; break;
                        case 2: D[d.Rd + i] |= imm; break;
                        default: D[d.Rd + i] &= ~imm; break;
                    }
                return;
            }
            case Op.NMvn:
                for (int i = 0; i < nd; i++) D[d.Rd + i] = ~D[d.Rm + i];
                return;
            case Op.NDupCore:
            {
                ulong x = R[d.Rn];
                // Multiplying by a repeated one replicates the lane: size 2 and x = 0x1234 give
                // 0x1234123412341234. Size 4 or anything else repeats the word.
                ulong broad = size switch
                {
                    1 => 0x0101010101010101UL * (x & 0xFF),
                    2 => 0x0001000100010001UL * (x & 0xFFFF),
                    _ => (x << 32) | (x & 0xFFFFFFFF),
                };
                for (int i = 0; i < nd; i++) D[d.Rd + i] = broad;
                return;
            }
            case Op.NDupScalar:
            {
                // Y is the source lane index within Rm.
                ulong x = LaneU(d.Rm, (int)d.Y, size);
                ulong broad = size switch
                {
                    1 => 0x0101010101010101UL * x,
                    2 => 0x0001000100010001UL * x,
                    _ => (x << 32) | x,
                };
                for (int i = 0; i < nd; i++) D[d.Rd + i] = broad;
                return;
            }
            case Op.NAddInt:
            case Op.NSubInt:
            case Op.NShlReg:
            case Op.NCmpInt:
            case Op.NMulInt:
            case Op.NMinMaxInt:
            {
                int lanes = 8 / size;
                // Results collect in res and reach D only after every lane is done, so Rd may
                // overlap Rn or Rm.
                ulong* res = stackalloc ulong[2];
                for (int i = 0; i < nd; i++)
                    for (int j = 0; j < lanes; j++)
                    {
                        // Both unsigned and sign-extended views of each lane are read; each
                        // variant uses the one it needs.
                        ulong a = LaneU(d.Rn + i, j, size), b = LaneU(d.Rm + i, j, size);
                        long sa = LaneS(d.Rn + i, j, size), sb = LaneS(d.Rm + i, j, size);
                        ulong r;
                        switch (d.Op)
                        {
                            case Op.NAddInt: r = a + b; break;
                            case Op.NSubInt: r = a - b; break;
                            case Op.NMulInt:
                                ulong p = a * b;
                                ulong acc = LaneU(d.Rd + i, j, size);
                                // Y 0 is a plain multiply, 1 adds to Rd's lane and 2 subtracts
                                // from it. The old lane is read from D, not res.
                                r = d.Y == 0 ? p : d.Y == 1 ? acc + p : acc - p;
                                break;
                            case Op.NMinMaxInt:
                                // Y 0 and 1 are signed max and min; 2 and 3 are unsigned max and
                                // min.
                                r = d.Y switch
                                {
                                    0 => (ulong)Math.Max(sa, sb), 1 => (ulong)Math.Min(sa, sb),
                                    2 => Math.Max(a, b), _ => Math.Min(a, b),
                                };
                                break;
                            case Op.NShlReg:
                                // Rn holds the signed per-lane shift; only the low byte counts and
                                // anything at or past the lane width saturates the result to 0 (or
                                // to the sign for a right shift).
                                int sh = (sbyte)(byte)a;
                                int bits = size * 8;
                                // With byte lanes, a low byte of 0xFE in Rn gives sh = -2, a right
                                // shift by 2, unsigned when Y is set and arithmetic otherwise.
                                if (sh >= 0) r = sh >= bits ? 0 : b << sh;
                                else if (d.Y != 0) r = -sh >= bits ? 0 : b >> -sh;
                                else r = (ulong)(-sh >= bits ? (sb < 0 ? -1 : 0) : sb >> -sh);
                                break;
                            default:
                                // Y 0 tests equality, 1 and 2 signed greater and greater-or-equal,
                                // 3 and 4 their unsigned forms, and anything else a bitwise test;
                                // each true lane is all ones.
                                bool t = d.Y switch
                                {
                                    0 => a == b, 1 => sa > sb, 2 => sa >= sb, 3 => a > b, 4 => a >= b, _ => (a & b) != 0,
                                };
                                r = t ? ulong.MaxValue : 0;
                                break;
                        }
                        SetLane(res, i, j, size, r);
                    }
                for (int i = 0; i < nd; i++) D[d.Rd + i] = res[i];
                return;
            }
            case Op.NAddW:
            case Op.NSubW:
            {
                // Rn is a quad of wide lanes (nb = 2 * size bytes) and Rm a d-register of narrow
                // lanes. di picks the wide register and di2 the lane within it: for size 2, lane j
                // = 3 maps to di = 1, di2 = 1.
                int lanes = 8 / size;
                ulong* res = stackalloc ulong[2];
                for (int j = 0; j < lanes; j++)
                {
                    int nb = size * 2;
                    int di = j * nb / 8, di2 = j % (8 / nb);
                    ulong n = LaneU(d.Rn + di, di2, nb);
                    // `d.Amt` carries the s/u bit for these
                    // opcodes: vaddw/vsubw widen signed, the
                    // "U" forms unsigned.
                    ulong m = d.Amt != 0 ? LaneU(d.Rm, j, size) : (ulong)LaneS(d.Rm, j, size);
                    SetLane(res, di, di2, nb, d.Op == Op.NAddW ? n + m : n - m);
                }
                D[d.Rd] = res[0]; D[d.Rd + 1] = res[1];
                return;
            }
            case Op.NMovl:
            case Op.NShllImm:
            {
                int lanes = 8 / size;
                // Unsigned is chosen by Amt for NMovl and by Y for NShllImm; NMovl never shifts.
                bool u = d.Op == Op.NMovl ? d.Amt != 0 : d.Y != 0;
                int sh = d.Op == Op.NMovl ? 0 : d.Amt;
                ulong* res = stackalloc ulong[2];
                int nb = size * 2;
                for (int j = 0; j < lanes; j++)
                {
                    ulong s = u ? LaneU(d.Rm, j, size) : (ulong)LaneS(d.Rm, j, size);
                    int di = j * nb / 8, di2 = j % (8 / nb);
                    // Each narrow lane of Rm is widened into a quad result, shifted left for
                    // NShllImm.
                    SetLane(res, di, di2, nb, s << sh);
                }
                D[d.Rd] = res[0]; D[d.Rd + 1] = res[1];
                return;
            }
            case Op.NMovn:
            {
                // Keeps the low half of each wide lane of the quad Rm and packs them into one
                // d-register. For byte results, lane j = 5 comes from register 1, lane 1.
                int lanes = 8 / size;
                ulong dstAcc = 0;
                ulong* dst = &dstAcc;
                int nb = size * 2;
                for (int j = 0; j < lanes; j++)
                {
                    int si = j * nb / 8, si2 = j % (8 / nb);
                    ulong v = LaneU(d.Rm + si, si2, nb);
                    SetLane(dst, 0, j, size, v);
                }
                D[d.Rd] = dstAcc;
                return;
            }
            case Op.NShlImm:
            case Op.NShrImm:
                for (int i = 0; i < nd; i++)
                {
                    int lanes = 8 / size;
                    int bits = size * 8;
                    ulong acc = 0;
                    ulong* res = &acc;
                    for (int j = 0; j < lanes; j++)
                    {
                        ulong v;
                        // Shifts at or past the lane width are handled explicitly, because C#
                        // masks a ulong shift count to 6 bits and a shift by 64 would leave the
                        // value unchanged. An arithmetic shift that large fills with the sign.
                        if (d.Op == Op.NShlImm) v = d.Amt >= bits ? 0 : LaneU(d.Rm + i, j, size) << d.Amt;
                        else if (d.Y != 0) v = d.Amt >= bits ? 0 : LaneU(d.Rm + i, j, size) >> d.Amt;
                        else
                        {
                            long sv = LaneS(d.Rm + i, j, size);
                            v = (ulong)(d.Amt >= bits ? (sv < 0 ? -1 : 0) : sv >> d.Amt);
                        }
                        SetLane(res, 0, j, size, v);
                    }
                    D[d.Rd + i] = acc;
                }
                return;
            case Op.NRev:
                for (int i = 0; i < nd; i++)
                {
                    // Y is the group size in bytes and size the element size; elements are
                    // reversed within each group. For Y = 4 and size 1, bytes 0..3 come out as 3,
                    // 2, 1, 0.
                    int groups = d.Y;
                    ulong src = D[d.Rm + i];
                    ulong acc = 0;
                    byte* a = (byte*)&src, o = (byte*)&acc;
                    for (int g = 0; g < 8; g += groups)
                        for (int e = 0; e < groups; e += size)
                            for (int k = 0; k < size; k++)
                                o[g + e + k] = a[g + (groups - size - e) + k];
                    D[d.Rd + i] = acc;
                }
                return;
            case Op.NExt:
            {
                // nb is the vector length in bytes: 8 for a d-register, 16 for a quad.
                int nb = 8 * nd;
                // The registers sit in the block in element order, so vext is a byte cut at
                // `imm` through the concatenation n:m.
                Span<byte> cat = stackalloc byte[32];
                new Span<byte>(D + d.Rn, nb).CopyTo(cat);
                new Span<byte>(D + d.Rm, nb).CopyTo(cat[nb..]);
                Span<byte> tmp = stackalloc byte[16];
                // With nd = 1 and Imm = 3, the result is n's bytes 3..7 followed by m's bytes
                // 0..2.
                for (int e = 0; e < nb; e++) tmp[e] = cat[(int)d.Imm + e];
                tmp[..nb].CopyTo(new Span<byte>(D + d.Rd, nb));
                return;
            }
            case Op.NTrn:
                for (int i = 0; i < nd; i++)
                    for (int j = 0; j < 8 / size; j += 2)
                    {
                        // Exchanges each odd lane of Rd with the even lane just below it in Rm, in
                        // place, one pair at a time.
                        ulong x = LaneU(d.Rd + i, j + 1, size), y = LaneU(d.Rm + i, j, size);
                        SetLane(D, d.Rd + i, j + 1, size, y);
                        SetLane(D, d.Rm + i, j, size, x);
                    }
                return;
            case Op.NZip:
            case Op.NUzp:
            {
                // zip interleaves the lanes of d and m; uzp splits the concatenation d:m
                // into its even and odd lanes.
                int n = 8 * nd / size;
                ulong* outLo = stackalloc ulong[2];
                ulong* outHi = stackalloc ulong[2];
                ulong* whole = stackalloc ulong[4];
                // whole holds the d vector followed by the m vector, each nd registers, which
                // makes it the contiguous d:m concatenation that LaneCat reads.
                for (int i = 0; i < nd; i++) { whole[i] = D[d.Rd + i]; whole[nd + i] = D[d.Rm + i]; }
                for (int k = 0; k < n; k++)
                {
                    if (d.Op == Op.NZip)
                    {
                        int half = k / 2;
                        // Interleaved lane k comes from vector k & 1, lane k / 2; outHi continues
                        // the sequence at n + k. For 32-bit lanes in d-registers, Rd receives d0,
                        // m0 and Rm receives d1, m1.
                        ulong a = (k & 1) == 0 ? LaneAt(whole, 0, half, size, nd) : LaneAt(whole, 1, half, size, nd);
                        SetLane(outLo, 0, k, size, a);
                        int half2 = (n + k) / 2;
                        ulong b2 = ((n + k) & 1) == 0 ? LaneAt(whole, 0, half2, size, nd) : LaneAt(whole, 1, half2, size, nd);
                        SetLane(outHi, 0, k, size, b2);
                    }
                    else
                    {
                        SetLane(outLo, 0, k, size, LaneCat(whole, 2 * k, size, nd));
                        SetLane(outHi, 0, k, size, LaneCat(whole, 2 * k + 1, size, nd));
                    }
                }
                // Both operands are overwritten: Rd with the first half of the result and Rm with
                // the second.
                for (int i = 0; i < nd; i++) { D[d.Rd + i] = outLo[i]; D[d.Rm + i] = outHi[i]; }
                return;
            }
            case Op.NCmpF32:
            case Op.NF32:
            {
                var rd = (uint*)(D + d.Rd);
                var rn = (uint*)(D + d.Rn);
                var rm = (uint*)(D + d.Rm);
                // Every lane is a 32-bit float: 2 per d-register, 4 per quad.
                int n = 2 * nd;
                Span<uint> res = stackalloc uint[4];
                for (int i = 0; i < n; i++)
                {
                    uint xn = rn[i], xm = rm[i], r;
                    if (d.Op == Op.NCmpF32)
                    {
                        // Inputs are flushed to zero first. Y 0 tests equality, 1
                        // greater-or-equal, 2 greater; any comparison with a NaN is false and
                        // gives 0.
                        float a = F(Ftz(xn)), b = F(Ftz(xm));
                        r = (d.Y == 0 ? a == b : d.Y == 1 ? a >= b : a > b) ? 0xFFFFFFFF : 0;
                        res[i] = r;
                        continue;
                    }
                    xn = Ftz(xn); xm = Ftz(xm);
                    // Y selects add, subtract, multiply, min, max, multiply-accumulate,
                    // multiply-subtract, or absolute difference. The accumulate forms round and
                    // flush the product before adding it, so they are not fused.
                    switch (d.Y)
                    {
                        case 0: r = B(F(xn) + F(xm)); break;
                        case 1: r = B(F(xn) - F(xm)); break;
                        case 2: r = B(F(xn) * F(xm)); break;
                        case 3: r = B(Math.Min(F(xn), F(xm))); break;
                        case 4: r = B(Math.Max(F(xn), F(xm))); break;
                        case 5: r = B(F(Ftz(rd[i])) + F(Ftz(B(F(xn) * F(xm))))); break;
                        case 6: r = B(F(Ftz(rd[i])) - F(Ftz(B(F(xn) * F(xm))))); break;
                        default: r = B(Math.Abs(F(xn) - F(xm))); break;
                    }
                    // Every NaN result becomes the default NaN, and denormal results are flushed
                    // to zero.
                    res[i] = IsNaN32(r) ? DefaultNaN32 : Ftz(r);
                }
                for (int i = 0; i < n; i++) rd[i] = res[i];
                return;
            }
            case Op.NF32Scalar:
            {
                // vmul/vmla/vmls by a scalar: Imm is the d-register, Imm2 the lane.
                var rd = (uint*)(D + d.Rd);
                var rn = (uint*)(D + d.Rn);
                // The scalar is flushed once and reused for every lane; Y 2 multiplies, 5
                // accumulates, and any other value subtracts.
                uint s = Ftz((uint)LaneU((int)d.Imm, (int)d.Imm2, 4));
                for (int i = 0; i < 2 * nd; i++)
                {
                    uint p = Ftz(B(F(Ftz(rn[i])) * F(s)));
                    uint r = d.Y == 2 ? p : d.Y == 5 ? B(F(Ftz(rd[i])) + F(p)) : B(F(Ftz(rd[i])) - F(p));
                    rd[i] = IsNaN32(r) ? DefaultNaN32 : Ftz(r);
                }
                return;
            }
            case Op.NIntScalar:
            {
                int lanes = 8 / size;
                // The scalar is read once before the loop. Y 0 multiplies, 1 accumulates into Rd,
                // and any other value subtracts from Rd.
                ulong s = LaneU((int)d.Imm, (int)d.Imm2, size);
                for (int i = 0; i < nd; i++)
                    for (int j = 0; j < lanes; j++)
                    {
                        ulong p = LaneU(d.Rn + i, j, size) * s;
                        ulong a = LaneU(d.Rd + i, j, size);
                        SetLane(D, d.Rd + i, j, size, d.Y == 0 ? p : d.Y == 1 ? a + p : a - p);
                    }
                return;
            }
            case Op.NCmpZero:
                for (int i = 0; i < nd; i++)
                {
                    int lanes = 8 / size;
                    ulong acc = 0;
                    ulong* res = &acc;
                    for (int j = 0; j < lanes; j++)
                    {
                        bool t;
                        // A nonzero Amt compares float lanes, which are read as 32-bit; otherwise
                        // integer lanes are read signed. Y 0 to 4 test = 0, >= 0, > 0, <= 0 and <
                        // 0, and each true lane is all ones.
                        if (d.Amt != 0)
                        {
                            float a = F(Ftz((uint)LaneU(d.Rm + i, j, 4)));
                            t = d.Y switch { 0 => a == 0, 1 => a >= 0, 2 => a > 0, 3 => a <= 0, _ => a < 0 };
                        }
                        else
                        {
                            long a = LaneS(d.Rm + i, j, size);
                            t = d.Y switch { 0 => a == 0, 1 => a >= 0, 2 => a > 0, 3 => a <= 0, _ => a < 0 };
                        }
                        SetLane(res, 0, j, size, t ? ulong.MaxValue : 0);
                    }
                    D[d.Rd + i] = acc;
                }
                return;
            case Op.NF32Unary:
            {
                var rd = (uint*)(D + d.Rd);
                var rm = (uint*)(D + d.Rm);
                // vabs/vneg are pure sign-mask moves, so NaN payloads pass straight through.
                for (int i = 0; i < 2 * nd; i++) rd[i] = d.Y == 0 ? rm[i] & 0x7FFFFFFF : rm[i] ^ 0x80000000;
                return;
            }
            case Op.NIntUnary:
                for (int i = 0; i < nd; i++)
                {
                    int lanes = 8 / size;
                    ulong acc = 0;
                    ulong* res = &acc;
                    for (int j = 0; j < lanes; j++)
                    {
                        long a = LaneS(d.Rm + i, j, size);
                        // Y 0 is absolute value and any other value negates. SetLane's truncation
                        // makes the most negative lane map to itself: a byte of -128 gives 128,
                        // which is stored as 0x80.
                        SetLane(res, 0, j, size, d.Y == 0 ? (ulong)Math.Abs(a) : (ulong)-a);
                    }
                    D[d.Rd + i] = acc;
                }
                return;
            case Op.NCvt:
            {
                var rd = (uint*)(D + d.Rd);
                var rm = (uint*)(D + d.Rm);
                for (int i = 0; i < 2 * nd; i++)
                {
                    uint x = rm[i];
                    switch (d.Y)
                    {
                        // Y 0 and 1 convert float to signed and unsigned integers, rounding toward
                        // zero and saturating; 2 and 3 convert signed and unsigned integers to
                        // float.
                        case 0: rd[i] = ToInt32(F(Ftz(x)), true, true); break;
                        case 1: rd[i] = ToInt32(F(Ftz(x)), false, true); break;
                        case 2: rd[i] = B((int)x); break;
                        default: rd[i] = B((float)x); break;
                    }
                }
                return;
            }
            case Op.NLdSt:
            {
                uint ea = R[d.Rn];
                // Imm counts whole d-registers, copied as one contiguous block without
                // interleaving. A nonzero Y loads and zero stores.
                int bytes = 8 * (int)d.Imm;
                // At checks only the start address, so the whole span is checked here first.
                if (!GuestMemory.InRange(ea, (uint)bytes)) throw MemFault(ea);
                var mp = At(ea);
                if (d.Y != 0) new Span<byte>(mp, bytes).CopyTo(new Span<byte>(D + d.Rd, bytes));
                else new Span<byte>(D + d.Rd, bytes).CopyTo(new Span<byte>(mp, bytes));
                NeonWriteback(ref d, ea, (uint)bytes);
                return;
            }
            case Op.NLdStLane:
                uint ea_ = R[d.Rn];
                var mp_ = At(ea_);
                // A nonzero Amt loads one element and replicates it into every lane of Imm2
                // consecutive d-registers. Otherwise Imm is the lane index, and a single lane is
                // loaded or stored according to Y.
                if (d.Amt != 0)
                {
                    ulong v = size switch { 1 => *mp_, 2 => *(ushort*)mp_, _ => *(uint*)mp_ };
                    ulong broad = size switch
                    {
                        1 => 0x0101010101010101UL * v,
                        2 => 0x0001000100010001UL * v,
                        _ => (v << 32) | v,
                    };
                    for (uint j = 0; j < d.Imm2; j++) *((long*)D + d.Rd + j) = (long)broad;
                }
                else
                {
                    // The lane's byte offset is Imm * size within Rd.
                    var to = (byte*)(D + d.Rd) + d.Imm * size;
                    var tr = new Span<byte>(mp_, size);
                    if (d.Y != 0) tr.CopyTo(new Span<byte>(to, size));
                    else new Span<byte>(to, size).CopyTo(tr);
                }
                NeonWriteback(ref d, ea_, (uint)size);
                return;
            default:
                throw new GuestFault($"NEON op {d.Op} not implemented", false);
        }
    }

    // Post-index writeback: Rm 15 means none, 13 advances by the transfer size, any other
    // register by its value.
    private void NeonWriteback(ref DOp d, uint ea, uint bytes)
    {
        // With ea = 0x2000 and a 16-byte transfer, Rm 13 leaves Rn at 0x2010.
        if (d.Rm == 15) return;
        R[d.Rn] = d.Rm == 13 ? ea + bytes : ea + R[d.Rm];
    }

    // FZ32's IEEE behaviour for denormals; NaNs pass through, non-NaN denormals become ±0.
    private static uint Ftz(uint v) => (v & 0x7F800000) != 0 ? v : v & 0x80000000;

    // Lane i of vector vec within a buffer of nd-register vectors.
    private ulong LaneAt(ulong* src, int vec, int i, int size, int nd) => size switch
    {
        1 => (src + vec * nd)[i / 8] >> (i % 8 * 8) & 0xFF,
        2 => ((ushort*)(src + vec * nd))[i],
        4 => (((uint*)(src + vec * nd))[i / 2] >> (i % 2 * 32)) & 0xFFFFFFFF,
        _ => (src + vec * nd)[i],
    };

    // Lane from the concatenation d:d+1 as one byte array.
    private ulong LaneCat(ulong* src, int i, int size, int nd) => size switch
    {
        1 => ((byte*)src)[i],
        2 => ((ushort*)src)[i],
        4 => ((uint*)src)[i],
        _ => src[i],
    };

    // ARM NaN propagation (FPProcessNaNs): a signalling operand wins and is quieted, then a
    // quiet one, else the default NaN.
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static float F(uint bits) => BitConverter.Int32BitsToSingle((int)bits);
    /// <summary>
    /// B, Fd and Bd, like F, reinterpret bits without numeric conversion.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static uint B(float f) => (uint)BitConverter.SingleToInt32Bits(f);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static double Fd(ulong bits) => BitConverter.Int64BitsToDouble((long)bits);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static ulong Bd(double f) => (ulong)BitConverter.DoubleToInt64Bits(f);
    /// <summary>
    /// A NaN has an all-ones exponent and a nonzero fraction, so its magnitude is above the
    /// infinity pattern.
    /// </summary>
    private static bool IsNaN32(uint b) => (b & 0x7FFFFFFF) > 0x7F800000;
    /// <summary>
    /// A signalling NaN has the quiet bit, fraction bit 22, clear.
    /// </summary>
    private static bool IsSNaN32(uint b) { return IsNaN32(b) && (b & 0x00400000) == 0; }
    private static bool IsNaN64(ulong b) => (b & 0x7FFFFFFFFFFFFFFF) > 0x7FF0000000000000;
    private static bool IsSNaN64(ulong b) { return IsNaN64(b) && (b & 0x0008000000000000) == 0; }

    /// <summary>
    /// With a quiet a = 0x7FC00001 and a signalling b = 0x7F800005, b wins and is returned as
    /// 0x7FC00005.
    /// </summary>
    private static uint NaN2(uint a, uint b)
    {
        if (IsSNaN32(a)) return a | 0x00400000;
        if (IsSNaN32(b)) return b | 0x00400000;
        if (IsNaN32(a)) return a;
        if (IsNaN32(b)) return b;
        return DefaultNaN32;
    }
    private static ulong NaN2(ulong a, ulong b)
    {
        if (IsSNaN64(a)) return a | 0x0008000000000000;
        if (IsSNaN64(b)) return b | 0x0008000000000000;
        if (IsNaN64(a)) return a;
        if (IsNaN64(b)) return b;
        return DefaultNaN64;
    }
    /// <summary>
    /// The host result is NaN only when an operand is NaN or the operation is invalid, such as
    /// infinity minus infinity. In the invalid case NaN2 finds no operand NaN and returns the
    /// default NaN.
    /// </summary>
    private static uint Add32(uint a, uint b) { uint r = B(F(a) + F(b)); return IsNaN32(r) ? NaN2(a, b) : r; }
    private static uint Sub32(uint a, uint b) { uint r = B(F(a) - F(b)); return IsNaN32(r) ? NaN2(a, b) : r; }
    private static uint Mul32(uint a, uint b) { uint r = B(F(a) * F(b)); return IsNaN32(r) ? NaN2(a, b) : r; }
    private static uint Div32(uint a, uint b) { uint r = B(F(a) / F(b)); return IsNaN32(r) ? NaN2(a, b) : r; }
    private static ulong Add64(ulong a, ulong b) { ulong r = Bd(Fd(a) + Fd(b)); return IsNaN64(r) ? NaN2(a, b) : r; }
    private static ulong Sub64(ulong a, ulong b) { ulong r = Bd(Fd(a) - Fd(b)); return IsNaN64(r) ? NaN2(a, b) : r; }
    private static ulong Mul64(ulong a, ulong b) { ulong r = Bd(Fd(a) * Fd(b)); return IsNaN64(r) ? NaN2(a, b) : r; }
    private static ulong Div64(ulong a, ulong b) { ulong r = Bd(Fd(a) / Fd(b)); return IsNaN64(r) ? NaN2(a, b) : r; }
    // VSQRT.f32/.f64 (FPSqrt pseudocode; FPSCR.AHP clear, FPSCR.FZ clear).
    private static uint Sqrt32(uint a)
    {
        if (IsNaN32(a)) return IsSNaN32(a) ? a | 0x00400000 : a;
        // The square root of any negative number other than -0 is invalid; -0 passes to Math.Sqrt
        // and comes back as -0.
        if ((a & 0x80000000) != 0 && (a & 0x7FFFFFFF) != 0) return DefaultNaN32; // sqrt(-nonzero)
        return B((float)Math.Sqrt(F(a)));
    }
    private static ulong Sqrt64(ulong a)
    {
        if (IsNaN64(a)) return IsSNaN64(a) ? a | 0x0008000000000000 : a;
        if ((a & 0x8000000000000000) != 0 && (a & 0x7FFFFFFFFFFFFFFF) != 0) return DefaultNaN64;
        return Bd(Math.Sqrt(Fd(a)));
    }
    // FPCompare: NZCV into FPSCR[31:28] (unordered 0011, equal 0110, less 1000, greater 0010).
    private void FpCompare(double a, double b)
    {
        // A NaN operand gives 0011; otherwise 1 < 2 gives 1000 (N), and 2 > 1 gives 0010 (C).
        uint flags;
        if (double.IsNaN(a) || double.IsNaN(b)) flags = 0b0011;
        else if (a == b) flags = 0b0110;
        else if (a < b) flags = 0b1000;
        else flags = 0b0010;
        // Only FPSCR bits 31:28 change; VMRS with Rd 15 copies them into the core flags.
        Fpscr = (Fpscr & 0x0FFFFFFF) | (flags << 28);
    }
    // Float->int conversions: NaN→0, out-of-range saturates.
    private static uint ToInt32(double v, bool signed, bool towardZero)
    {
        // Examples: signed 3e9 gives 0x7FFFFFFF; -1.5 toward zero gives -1; 2.5 rounded to even
        // gives 2; unsigned -0.7 truncates to -0 and gives 0.
        if (double.IsNaN(v)) return 0;
        double t = towardZero ? Math.Truncate(v) : Math.Round(v, MidpointRounding.ToEven);
        if (signed)
        {
            if (t >= 2147483647.0) return 0x7FFFFFFF;
            if (t <= -2147483648.0) return 0x80000000;
            return (uint)(int)t;
        }
        if (t >= 4294967295.0) return uint.MaxValue;
        if (t <= 0) return 0;
        return (uint)t;
    }

    /// <summary>
    /// Bit 128 of F selects double precision, where Rd, Rn and Rm index D; otherwise they index
    /// single-precision registers through the S view.
    /// </summary>
    private void ExecVfp(ref DOp d)
    {
        var s = (uint*)D;
        bool dp = (d.F & 128) != 0;
        switch (d.Op)
        {
            // The immediate is already expanded to its full bit pattern; a double uses Imm2 as the
            // high word.
            case Op.VMovImm: if (dp) D[d.Rd] = (ulong)d.Imm2 << 32 | d.Imm; else s[d.Rd] = d.Imm; return;
            case Op.VMovReg: if (dp) D[d.Rd] = D[d.Rm]; else s[d.Rd] = s[d.Rm]; return;
            case Op.VAbs: if (dp) D[d.Rd] = D[d.Rm] & 0x7FFFFFFFFFFFFFFF; else s[d.Rd] = s[d.Rm] & 0x7FFFFFFF; return;
            case Op.VNeg: if (dp) D[d.Rd] = D[d.Rm] ^ 0x8000000000000000; else s[d.Rd] = s[d.Rm] ^ 0x80000000; return;
            case Op.VSqrt: if (dp) D[d.Rd] = Sqrt64(D[d.Rm]); else s[d.Rd] = Sqrt32(s[d.Rm]); return;
            case Op.VAdd: if (dp) D[d.Rd] = Add64(D[d.Rn], D[d.Rm]); else s[d.Rd] = Add32(s[d.Rn], s[d.Rm]); return;
            case Op.VSub: if (dp) D[d.Rd] = Sub64(D[d.Rn], D[d.Rm]); else s[d.Rd] = Sub32(s[d.Rn], s[d.Rm]); return;
            case Op.VMul: if (dp) D[d.Rd] = Mul64(D[d.Rn], D[d.Rm]); else s[d.Rd] = Mul32(s[d.Rn], s[d.Rm]); return;
            // The product is rounded first and then its sign flipped; a NaN result also has its
            // sign flipped.
            case Op.VNMul: if (dp) D[d.Rd] = Neg64(Mul64(D[d.Rn], D[d.Rm])); else s[d.Rd] = Neg32(Mul32(s[d.Rn], s[d.Rm])); return;
            case Op.VDiv: if (dp) D[d.Rd] = Div64(D[d.Rn], D[d.Rm]); else s[d.Rd] = Div32(s[d.Rn], s[d.Rm]); return;
            // Each form rounds the product before adding, so none is fused. VMla gives acc + p,
            // VMls acc - p, VNMla -acc - p and VNMls -acc + p.
            case Op.VMla: case Op.VMls: case Op.VNMla: case Op.VNMls:
                if (dp)
                {
                    var prod = Mul64(D[d.Rn], D[d.Rm]);
                    if (d.Op == Op.VMls || d.Op == Op.VNMla) prod = Neg64(prod);
                    ulong accd = D[d.Rd];
                    if (d.Op == Op.VNMla || d.Op == Op.VNMls) accd = Neg64(accd);
                    D[d.Rd] = Add64(accd, prod);
                }
                else
                {
                    var prod = Mul32(s[d.Rn], s[d.Rm]);
                    if (d.Op == Op.VMls || d.Op == Op.VNMla) prod = Neg32(prod);
                    uint acc = s[d.Rd];
                    if (d.Op == Op.VNMla || d.Op == Op.VNMls) acc = Neg32(acc);
                    s[d.Rd] = Add32(acc, prod);
                }
                return;
            case Op.VCmp:
                // X bit 2 compares with zero in place of Rm; only FPSCR is updated.
                if (dp) FpCompare(Fd(D[d.Rd]), (d.X & 2) != 0 ? 0.0 : Fd(D[d.Rm]));
                else FpCompare(F(s[d.Rd]), (d.X & 2) != 0 ? 0f : F(s[d.Rm]));
                return;
            // FCVTDS converts SNaN to a *quiet* NaN (FPConvert).
            case Op.VCvtF64F32:
            {
                uint v = s[d.Rm];
                // The sign moves to bit 63, the default-NaN bits set the quiet bit, and fraction
                // bits 21:0 move up 29 places (52 - 23). 0x7F800001 becomes 0x7FF8000020000000.
                D[d.Rd] = IsNaN32(v) ? ((ulong)(v & 0x80000000) << 32) | DefaultNaN64 | ((ulong)(v & 0x3FFFFF) << 29) : Bd(F(v));
                return;
            }
            case Op.VCvtF32F64:
            {
                ulong v = D[d.Rm];
                // The reverse mapping: bit 63 becomes bit 31, and fraction bits 50:29 return to
                // bits 21:0 below the forced quiet bit.
                s[d.Rd] = IsNaN64(v) ? (uint)((v >> 32) & 0x80000000) | DefaultNaN32 | (uint)((v >> 29) & 0x3FFFFF) : B((float)Fd(v));
                return;
            }
            case Op.VCvtFromInt:
            {
                // The integer always comes from a single-precision register; a nonzero X reads it
                // as signed.
                uint v = s[d.Rm];
                if (dp) D[d.Rd] = Bd(d.X != 0 ? (int)v : (double)v);
                else s[d.Rd] = B(d.X != 0 ? (int)v : (float)v);
                return;
            }
            case Op.VCvtToInt:
            {
                double v = dp ? Fd(D[d.Rm]) : F(s[d.Rm]);
                bool towardZero = d.Y != 0 || (Fpscr >> 22 & 3) == 3; // vcvt is RZ; vcvtr takes FPSCR.RMode
                // The result always goes to a single-precision register, even from a double; a
                // nonzero X gives signed saturation.
                s[d.Rd] = ToInt32(v, d.X != 0, towardZero);
                return;
            }
            // VCVT between float and fixed point: Amt fraction bits; Imm == 16 selects the
            // 16-bit fixed operand.
            case Op.VCvtFixed:
            {
                // Amt is the number of fraction bits. With Y set, the value is multiplied by 2^Amt
                // and truncated: 1.5 with 16 bits becomes 98304 (0x18000). Otherwise the fixed
                // value is divided by 2^Amt.
                double scale = Math.Pow(2, d.Amt);
                if (d.Y != 0)
                {
                    uint t = ToInt32((dp ? Fd(D[d.Rd]) : F(s[d.Rd])) * scale, d.X != 0, true);
                    // The 16-bit forms clamp to -32768..32767 or 0..65535 after the 32-bit
                    // conversion.
                    if (d.Imm == 16) t = d.X != 0 ? (uint)Math.Max(-32768, Math.Min(32767, (int)t)) : Math.Min(65535u, t);
                    // A double destination receives the result sign-extended to 64 bits for signed
                    // forms, and zero-extended otherwise.
                    if (dp) D[d.Rd] = d.X != 0 ? (ulong)(int)t : t; else s[d.Rd] = t;
                }
                else
                {
                    // For a double source only the low word is read as the fixed-point value.
                    uint t = dp ? (uint)D[d.Rd] : s[d.Rd];
                    double v = d.Imm == 16 ? (d.X != 0 ? (double)(short)t : (ushort)t) : (d.X != 0 ? (int)t : (double)t);
                    v /= scale;
                    if (dp) D[d.Rd] = Bd(v); else s[d.Rd] = B((float)v);
                }
                return;
            }
            // Rn indexes single-precision registers and Rd the core register.
            case Op.VMovCoreToS: s[d.Rn] = R[d.Rd]; return;
            case Op.VMovSToCore: R[d.Rd] = s[d.Rn]; return;
            // X is the element size in bytes, Y the byte offset within the d-register.
            case Op.VMovCoreToScalar:
            {
                var p = (byte*)(D + d.Rn) + d.Y;
                uint v = R[d.Rd];
                if (d.X == 1) *p = (byte)v;
                else if (d.X == 2) *(ushort*)p = (ushort)v;
                else *(uint*)p = v;
                return;
            }
            case Op.VMovScalarToCore:
            {
                var p = (byte*)(D + d.Rn) + d.Y;
                // Amt 0 sign-extends a byte or halfword element; any other value zero-extends.
                if (d.X == 1) R[d.Rd] = (uint)(d.Amt == 0 ? (int)*(sbyte*)p : *p);
                else if (d.X == 2) R[d.Rd] = (uint)(d.Amt == 0 ? (int)*(short*)p : *(ushort*)p);
                else R[d.Rd] = *(uint*)p;
                return;
            }
            // Rd/Ra are the core pair, Rm the d-register
            case Op.VMov2CoreToD: D[d.Rm] = (ulong)R[d.Ra] << 32 | R[d.Rd]; return;
            case Op.VMov2DToCore: { ulong v = D[d.Rm]; R[d.Rd] = (uint)v; R[d.Ra] = (uint)(v >> 32); return; }
            // two consecutive s-registers to or from a core pair
            case Op.VMov2CoreToS: s[d.Rm] = R[d.Rd]; s[d.Rm + 1] = R[d.Ra]; return;
            case Op.VMov2SToCore: { uint lo = s[d.Rm], hi = s[d.Rm + 1]; R[d.Rd] = lo; R[d.Ra] = hi; return; }
            case Op.Vmrs:
                // Rn 1 is FPSCR. Rn 0 returns a fixed constant and any other register reads as 0.
                // For these, Rd 15 discards the value.
                if (d.Rn != 1) { if (d.Rd != 15) R[d.Rd] = d.Rn == 0 ? 0x41023090u : 0; return; } // VMRS Rt,FPSID
                // VMRS APSR_nzcv: with Rd 15, FPSCR's top four bits become the core flags, which
                // is how a VCmp result reaches conditional code.
                if (d.Rd == 15) { N = (Fpscr & 0x80000000) != 0; Z = (Fpscr & 0x40000000) != 0; C = (Fpscr & 0x20000000) != 0; V = (Fpscr & 0x10000000) != 0; }
                else R[d.Rd] = Fpscr;
                return;
            // Only FPSCR can be written; writes to any other register are ignored.
            case Op.Vmsr: if (d.Rn == 1) Fpscr = R[d.Rd]; return;
            case Op.VLdr: case Op.VStr:
            {
                // Imm is a byte offset, added when F bit 8 is set and subtracted otherwise; there
                // is no writeback.
                uint a = (d.F & 8) != 0 ? R[d.Rn] + d.Imm : R[d.Rn] - d.Imm;
                if (d.Op == Op.VLdr) { if (dp) D[d.Rd] = (ulong)*(long*)At(a); else s[d.Rd] = *(uint*)At(a); }
                else { if (dp) *(long*)At(a) = (long)D[d.Rd]; else *(uint*)At(a) = s[d.Rd]; }
                return;
            }
            case Op.VLdm: case Op.VStm:
            {
                uint ea = R[d.Rn];
                // Imm counts registers and Imm2 is the byte length. F bit 4 selects
                // decrement-before: pushing d8 and d9 has Imm 2 and Imm2 16, and transfers at sp -
                // 16.
                uint baseEa = (d.F & 4) != 0 ? ea - d.Imm2 : ea;
                if (!GuestMemory.InRange(baseEa, d.Imm2)) throw MemFault(baseEa);
                var p = At(baseEa);
                int n = (int)d.Imm;
                if (d.Op == Op.VLdm)
                    for (int i = 0; i < n; i++)
                    {
                        if (dp) D[d.Rd + i] = (ulong)*(long*)(p + 8 * i); else s[d.Rd + i] = *(uint*)(p + 4 * i);
                    }
                else
                    for (int i = 0; i < n; i++)
                    {
                        if (dp) *(long*)(p + 8 * i) = (long)D[d.Rd + i]; else *(uint*)(p + 4 * i) = s[d.Rd + i];
                    }
                // Writeback moves the base by the byte length in the direction F bit 8 gives.
                if ((d.F & 16) != 0) R[d.Rn] = (d.F & 8) != 0 ? ea + d.Imm2 : ea - d.Imm2;
                return;
            }
            default: throw new GuestFault($"VFP op {d.Op} not implemented", false);
        }
    }

    /// <summary>
    /// Flips only the sign bit, so NaNs and infinities keep their payloads.
    /// </summary>
    private static uint Neg32(uint v) => v ^ 0x80000000;
    private static ulong Neg64(ulong v) => v ^ 0x8000000000000000;

    /// <summary>
    /// The handler receives the CPU with PC, T and Insns already written back. Run reloads PC, T,
    /// Insns and StopAtInsn from the CPU when the handler returns.
    /// </summary>
    public delegate void SpecialHandler(ArmCpu cpu, uint pc);
}
