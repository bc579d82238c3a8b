using System.Runtime.InteropServices;

namespace SwfaEngine;

/// <summary>
/// Pure ARM VFPv2/v3 decode: instruction word → <see cref="DOp"/>. No machine effects.
/// </summary>
internal static class VfpDecode
{
    private static void Undefined(uint w, ref DOp d) { d.Op = Op.Undefined; d.Imm = w; }

    // Operand-field conventions: D regs encode as D0..D31 (extra bit on top), single regs as S0..S31 (extra bit at the bottom).
    private static byte SReg(uint w, int hiShift, int bitPos) => (byte)(((w >> hiShift & 15) << 1) | (w >> bitPos & 1));
    /// <summary>
    /// The extra bit goes on top for D registers, so D-bit 1 with Vd field 3 gives D19; SReg puts
    /// it at the bottom, so the same fields give S7.
    /// </summary>
    private static byte DReg(uint w, int hiShift, int bitPos) => (byte)(((w >> bitPos & 1) << 4) | (w >> hiShift & 15));
    private static byte Vd(uint w, bool dbl) => dbl ? DReg(w, 12, 22) : SReg(w, 12, 22);
    private static byte Vn(uint w, bool dbl) => dbl ? DReg(w, 16, 7) : SReg(w, 16, 7);
    private static byte Vm(uint w, bool dbl) => dbl ? DReg(w, 0, 5) : SReg(w, 0, 5);

    public static void DataProc(uint w, ref DOp d)
    {
        // Bit 23 (D) lands at bit 2 and bits 21:20 at bits 1:0, so 0b111 selects the "other" group
        // (VMOV imm, unary ops, compares, conversions) and 0b100 is divide.
        uint lo = ((w >> 21 & 4) | (w >> 20 & 3));  // D:VOPR
        bool dbl = (w & 256) != 0, np = (w & 64) != 0;
        uint opc = w >> 16 & 15, opc3 = w >> 6 & 3;
        // Flag bit 128 marks double precision; later cases that switch operand width clear it
        // again.
        if (dbl) d.F |= 128;
        d.Rd = Vd(w, dbl); d.Rn = Vn(w, dbl); d.Rm = Vm(w, dbl);

        switch (lo)
        {
            case 0b000: d.Op = np ? Op.VMls : Op.VMla; break;
            // The np bit inverts the sense for VNMLA/VNMLS relative to the other pairs, so the
            // mapping is not uniform across cases.
            case 0b001: d.Op = np ? Op.VNMla : Op.VNMls; break;
            case 0b010: d.Op = np ? Op.VNMul : Op.VMul; break;
            case 0b011: d.Op = np ? Op.VSub : Op.VAdd; break;
            case 0b100: if (np) Undefined(w, ref d); else d.Op = Op.VDiv; break;
            case 0b111:
                if ((opc3 & 1) == 0)
                {
                    // VMOV (immediate): 8-bit code → ±n × 2^e. The float-bits word doubles as the guest immediate.
                    uint code = (w >> 12 & 0xF0) | (w & 0x0F);
                    d.Op = Op.VMovImm;
                    uint a = code >> 7, b = code >> 6 & 1, c = code >> 4 & 3, f = code & 15;
                    if (dbl)
                    {
                        // Exponent is NOT(b) followed by b replicated, then cd; e.g. code 0x70
                        // (a=0,b=1,c=3,f=0) gives 0x3FF0_0000_0000_0000, which is 1.0.
                        ulong bits = ((ulong)a << 63) | ((ulong)(b ^ 1) << 62) | ((ulong)(b != 0 ? 0xFFu : 0) << 54)
                                   | ((ulong)c << 52) | ((ulong)f << 48);
                        // The 64-bit pattern is split into two 32-bit words, low half in Imm and
                        // high half in Imm2.
                        d.Imm = (uint)bits; d.Imm2 = (uint)(bits >> 32);
                    }
                    else
                    {
                        // Single form of the same expansion: b replicated 5 times instead of 8, so
                        // code 0x70 gives 0x3F80_0000, which is 1.0f.
                        d.Imm = (a << 31) | ((b ^ 1) << 30) | ((b != 0 ? 0x1Fu : 0u) << 25) | (c << 23) | (f << 19);
                    }
                }
                else
                {
                    switch (opc)
                    {
                        case 0b0000: d.Op = opc3 == 1 ? Op.VMovReg : Op.VAbs; break;
                        case 0b0001: d.Op = opc3 == 1 ? Op.VNeg : Op.VSqrt; break;
                        // X bit 0 is the E (exception on quiet NaN) bit and X bit 1 marks the
                        // compare-with-zero form (opc 5).
                        case 0b0100: case 0b0101: d.Op = Op.VCmp; d.X = (byte)((w >> 7 & 1) | (opc == 5 ? 2 : 0)); break;
                        case 0b0111 when opc3 == 3:
                            // The sz bit gives the source width, so the destination register uses
                            // the other encoding convention.
                            if (dbl) { d.Op = Op.VCvtF32F64; d.Rd = SReg(w, 12, 22); d.Rm = DReg(w, 0, 5); }
                            else { d.Op = Op.VCvtF64F32; d.Rd = DReg(w, 12, 22); d.Rm = SReg(w, 0, 5); }
                            d.F &= unchecked((byte)~128); // the fields belong to the narrower precision
                            break;
                        // X holds bit 7, the signed/unsigned source choice; the integer source is
                        // always a single register.
                        case 0b1000: d.Op = Op.VCvtFromInt; d.X = (byte)(w >> 7 & 1); d.Rm = SReg(w, 0, 5); break;
                        // X is the signedness from opc bit 0 and Y is bit 7 (round toward zero
                        // versus FPSCR mode); the result is always a single register.
                        case 0b1100: case 0b1101: d.Op = Op.VCvtToInt; d.X = (byte)(opc & 1); d.Y = (byte)(w >> 7 & 1); d.Rd = SReg(w, 12, 22); break;
                        case 0b1010: case 0b1011: case 0b1110: case 0b1111:
                            // VCVT between floating point and fixed point, converted in place (Rm = Rd).
                            {
                                // opc bit 2 set means float-to-fixed; opc bit 0 set means
                                // unsigned.
                                bool top = (opc & 4) != 0, unsignedFix = (opc & 1) != 0;
                                // frac is imm4:i, and Amt = size - frac is the fraction bit count,
                                // e.g. size 32 with imm 0 gives 32 fraction bits.
                                uint size = (w & 128) != 0 ? 32u : 16u, frac = ((w & 15) << 1) | (w >> 5 & 1);
                                d.Op = Op.VCvtFixed; d.X = (byte)(unsignedFix ? 0 : 1); d.Y = (byte)(top ? 1 : 0);
                                d.Amt = (byte)(size - frac); d.Imm = size; d.Rm = d.Rd;
                                break;
                            }
                        default: Undefined(w, ref d); break;
                    }
                }
                break;
            default: Undefined(w, ref d); break;
        }
    }

    /// <summary>
    /// pcRead is the PC value the instruction observes, which is used only for the PC-relative
    /// form.
    /// </summary>
    public static void LoadStore(uint pcRead, uint w, ref DOp d)
    {
        bool p = (w & 1 << 24) != 0, u = (w & 1 << 23) != 0, wb = (w & 1 << 21) != 0, l = (w & 1 << 20) != 0;
        bool dbl = (w & 256) != 0;
        uint rn = w >> 16 & 15, imm = w & 0xFF;
        if (dbl) d.F |= 128;
        d.Rd = Vd(w, dbl);

        if (p && !wb)
        {
            // VLDR / VSTR: [Rn ± imm8 × 4].
            d.Op = l ? Op.VLdr : Op.VStr;
            d.Rn = (byte)rn; d.Imm = imm << 2;
            if (u) d.F |= 8;                           // U: offset added, 256-word range in both directions
            if (rn == 15) // PC-relative: the base folds into Imm now, and Rn = 16 marks the address as absolute.
            {
                // The PC base is word-aligned before the offset is applied, so the final address
                // needs no register read at run time.
                d.Imm = u ? (pcRead & ~3u) + d.Imm : (pcRead & ~3u) - d.Imm;
                d.Rn = 16;
                // U is forced on because the absolute address is now added to a zero base.
                d.F |= 8;
            }
            return;
        }

        // Multi-register: VLDM / VSTM / VPUSH / VPOP, increment after (P=0) or decrement before (P=1, U=0).
        if (p == u) { Undefined(w, ref d); return; }
        d.Op = l ? Op.VLdm : Op.VStm;
        d.Rn = (byte)rn;
        // For the D form, imm8 counts words, so two words make one register; imm8 = 8 means 4 D
        // registers.
        d.Imm = dbl ? imm >> 1 : imm;                   // count in architectural registers
        // Imm2 is the transfer length in bytes, used for the writeback amount.
        d.Imm2 = imm << 2;
        if (!u) d.F |= 4;                               // P set: decrement before
        if (u) d.F |= 8;
        if (wb) d.F |= 16;
        // S-form encodings span at most s0..s31 and D-form d0..d31 — a start+count window that runs past the bank is UNDEFINED.
        if (d.Imm == 0 || d.Rd + d.Imm > 32) Undefined(w, ref d);
    }

    public static void Transfer64(uint w, ref DOp d)
    {
        // Bits 7:6 must be 00 and bit 4 must be 1 for the two-register move forms.
        if ((w & 0xD0) != 0x10) { Undefined(w, ref d); return; }
        bool l = (w & 1 << 20) != 0, dbl = (w & 256) != 0;
        d.Rd = (byte)(w >> 12 & 15); d.Ra = (byte)(w >> 16 & 15);
        if (dbl)
        {
            d.Op = l ? Op.VMov2DToCore : Op.VMov2CoreToD;
            d.Rm = DReg(w, 0, 5);
        }
        else
        {
            d.Op = l ? Op.VMov2SToCore : Op.VMov2CoreToS;
            d.Rm = SReg(w, 0, 5);
            // The S form moves the pair Sm and Sm+1, so S31 would need a nonexistent S32.
            if (d.Rm == 31) Undefined(w, ref d);
        }
    }

    public static void Transfer(uint w, ref DOp d)
    {
        uint crn = w >> 21 & 7, opc1 = w >> 5 & 3;
        bool toCore = (w & 1 << 20) != 0, scalar = (w & 256) != 0;
        byte rt = (byte)(w >> 12 & 15);
        d.Rd = rt;

        if (!scalar)
        {
            if (crn == 0)
            {
                d.Op = toCore ? Op.VMovSToCore : Op.VMovCoreToS;
                d.Rn = SReg(w, 16, 7);
            }
            else if (crn == 7)
            {
                d.Op = toCore ? Op.Vmrs : Op.Vmsr;
                // Rn holds the system register number, such as FPSCR, not a VFP register.
                d.Rn = (byte)(w >> 16 & 15); // system register in Rn; Rt=15 on a read names the APSR-N/Z/C/V form
            }
            else Undefined(w, ref d);
            return;
        }

        byte dreg = DReg(w, 16, 7);
        if (!toCore)
        {
            if ((crn & 0b100) == 0)
            {
                // VMOV (core → scalar): byte / halfword / word lane of Dn
                uint opc2 = crn & 3;
                d.Op = Op.VMovCoreToScalar; d.Rn = dreg;
                // opc1:opc2 choose the lane; X is the lane size in bytes and Y is the byte offset
                // inside the D register.
                if ((opc2 & 2) != 0) { d.X = 1; d.Y = (byte)(((opc2 & 1) << 2) | opc1); }         // 8-bit, index 0..7
                else if ((opc1 & 1) != 0) { d.X = 2; d.Y = (byte)((((opc2 & 1) << 1) | (opc1 >> 1)) * 2); } // 16-bit, 0 or 2
                else if (opc1 == 0) { d.X = 4; d.Y = (byte)((opc2 & 1) * 4); }                    // 32-bit, 0 or 4
                else Undefined(w, ref d);
                return;
            }
            uint b = (w >> 22 & 1) << 1 | (w >> 5 & 1);
            d.Op = Op.NDupCore; d.Rd = dreg; d.Rn = rt;                                           // VDUP, core → Dn lanes
            if ((w & 1 << 21) != 0) d.F |= 64;
            // b:e bits pick the element size (10 = byte, 01 = halfword, 00 = word); 11 leaves X at
            // 0 and falls to undefined.
            d.X = b switch { 0b10 => 1, 0b01 => 2, 0b00 => 4, _ => 0 };
            // Q-form (flag 64) needs an even D register because it writes the pair Dd and Dd+1.
            if (d.X == 0 || ((d.F & 64) != 0 && (d.Rd & 1) != 0)) Undefined(w, ref d);
        }
        else
        {
            // VMOV (scalar → core), byte, halfword or word lane into Rt.
            uint u = w >> 23 & 1;
            uint opc2 = crn & 3;
            d.Op = Op.VMovScalarToCore; d.Rn = dreg;
            if ((opc2 & 2) != 0) { d.X = 1; d.Y = (byte)(((opc2 & 1) << 2) | opc1); }
            else if ((opc1 & 1) != 0) { d.X = 2; d.Y = (byte)((((opc2 & 1) << 1) | (opc1 >> 1)) * 2); }
            else if (opc1 == 0 && u == 0) { d.X = 4; d.Y = (byte)((opc2 & 1) * 4); }
            else { Undefined(w, ref d); return; }
            // Amt carries U so the executor knows whether to zero- or sign-extend a byte or
            // halfword lane.
            d.Amt = (byte)u;                                   // U: a subword lane is zero-extended
        }
    }
}
