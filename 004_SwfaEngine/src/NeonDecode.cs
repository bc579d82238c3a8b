/*
 * Turns a 32-bit NEON instruction word into a DOp by filling its register, operation and small
 * operand fields. DataProc is the entry for data-processing words: it sets the condition, the D
 * register indices and the quad flag, then hands the word to one sub-decoder chosen from fixed bit
 * fields. LoadStore is a separate entry that fills the same DOp for element and structure loads
 * and stores. When a sub-decoder rejects a word, it marks the DOp Undefined and keeps the raw word
 * in Imm. Later checks in a decoder can still overwrite an operation that an earlier step already
 * set.
 */
namespace SwfaEngine
{
    /// <summary>
    /// Decodes ARMv7 Advanced SIMD (NEON) data-processing and load/store
    /// encodings into a DOp.  Quad operations (the <c>Q</c> bit) require even
    /// D register indices; encodings that break this are UNDEFINED.
    /// </summary>
    internal static class NeonDecode
    {
        /// <summary>
        /// Bit in DOp.F marking a quad (128-bit) operation. Sub-decoders test or clear it alongside
        /// any other flag bits.
        /// </summary>
        private const byte FQ = 64;

        /// <summary>
        /// Keeps the whole word in Imm so the rejected encoding can still be reported. Other fields
        /// that were already written stay as they were.
        /// </summary>
        private static void Undefined(uint w, ref DOp d) { d.Op = Op.Undefined; d.Imm = w; }
        /// <summary>
        /// Each helper builds a 5-bit D register index from a 4-bit field and one high bit. For
        /// example, bit 22 set and bits 15:12 equal to 3 give register 19.
        /// </summary>
        private static byte Dd(uint w) { return (byte)(((w >> 22) & 1) << 4 | (w >> 12) & 0xf); }
        private static byte Dn(uint w) { return (byte)(((w >> 7) & 1) << 4 | (w >> 16) & 0xf); }
        private static byte Dm(uint w) { return (byte)(((w >> 5) & 1) << 4 | (w & 0xf)); }

        /// <summary>The Q bit requires Vd/Vn/Vm even; otherwise the encoding is UNDEFINED.</summary>
        private static bool QAligned(ref DOp d, bool qd, bool qn, bool qm)
        {
            // A quad register is a pair of D registers, so every operand flagged as quad must have
            // an even index. Operands passed as false are not checked.
            return (!qd || (d.Rd & 1) == 0) && (!qn || (d.Rn & 1) == 0) && (!qm || (d.Rm & 1) == 0);
        }

        /// <summary>
        /// Splits the word into op0 (bits 23:19), op1 (bits 11:8), op2 (bits 7:4) and U (bit 24),
        /// then dispatches on them. The register fields and the bit-6 quad flag are set before
        /// dispatch because each sub-decoder reads them. Some sub-decoders then clear or replace
        /// the quad flag.
        /// </summary>
        public static void DataProc(uint w, ref DOp d)
        {
            d.Cond = 14; /* NEON is unconditional */
            uint op0 = (w >> 19) & 0x1f;
            uint op1 = (w >> 8) & 0xf;
            uint op2 = (w >> 4) & 0xf;
            bool u = (w & (1u << 24)) != 0;

            d.Rd = Dd(w); d.Rn = Dn(w); d.Rm = Dm(w);
            if ((w & (1u << 6)) != 0) d.F |= FQ;

            // Bit 23 clear selects the three-same group.
            if ((op0 & 0x10) == 0)
            {
                /* A7.4.1  three registers, same length */
                ThreeSame(w, ref d, u);
                return;
            }
            // Bit 4 set: bit 23 with bits 21:19 equal to 1000 and bit 7 clear selects the modified
            // immediate. Any other pattern is a shift by immediate.
            if ((op2 & 1) == 1)
            {
                /* one register and a modified immediate, or two registers and a shift amount */
                if ((op0 & 0x17) == 0x10 && (op2 & 0x8) == 0)
                {
                    ModifiedImm(w, ref d);
                }
                else
                {
                    TwoRegShift(w, ref d, u);
                }
                return;
            }
            // Bits 23, 21 and 20 all set.
            if ((op0 & 0x16) == 0x16)
            {
                /* extract, two registers miscellaneous, duplicate scalar */
                if (u == false)
                {
                    d.Op = Op.NExt;
                    // Byte index for the extract. In the D form it must stay below 8, and in the Q
                    // form all three registers must be even.
                    d.Imm = (w >> 8) & 0xf;
                    if (!QAligned(ref d, true, true, true) && (d.F & FQ) != 0) Undefined(w, ref d);
                    if ((d.F & FQ) == 0 && d.Imm > 7) Undefined(w, ref d);
                }
                else if ((op1 & 0x8) == 0)
                {
                    TwoRegMisc(w, ref d);
                }
                else if (op1 == 0xc && (op2 & 0x9) == 0)
                {
                    /* duplicate a scalar to all lanes */
                    uint iifLaneSel = (w >> 16) & 0xf;
                    // Bits 19:16 hold the element size and lane. The lowest set bit gives the size
                    // in bytes (X) and the bits above it give the lane (Y). For example, 0110
                    // gives X = 2 and Y = 1. A field with none of its low three bits set is
                    // rejected.
                    d.Op = Op.NDupScalar; d.Rm = Dm(w);
                    if ((iifLaneSel & 0x1) != 0) { d.X = 1; d.Y = (byte)(iifLaneSel >> 1); }
                    else if ((iifLaneSel & 0x2) != 0) { d.X = 2; d.Y = (byte)(iifLaneSel >> 2); }
                    else if ((iifLaneSel & 0x4) != 0) { d.X = 4; d.Y = (byte)(iifLaneSel >> 3); }
                    else Undefined(w, ref d);
                    // Only the destination is checked for evenness, because the scalar source is
                    // always a D register.
                    if ((d.F & FQ) != 0 && (d.Rd & 1) != 0) Undefined(w, ref d);
                }
                else
                {
                    Undefined(w, ref d);
                }
                return;
            }
            // Bits 6 and 4 both clear select three registers of different lengths. Bit 6 set with
            // bit 4 clear selects two registers and a scalar.
            if ((op2 & 0x5) == 0)
            {
                /* A7.4.2 3 registers of different lengths */
                ThreeDiff(w, ref d, u);
                return;
            }
            if ((op2 & 0x5) == 0x4)
            {
                /* 2 registers and a scalar */
                Scalar(w, ref d);
                return;
            }
            Undefined(w, ref d);
        }

        /// <summary>
        /// Here bit 24 sets the quad flag in place of bit 6. Imm holds the scalar register and Imm2
        /// holds its lane; d.Rm stays as set by DataProc. For 16-bit elements the register is in
        /// bits 2:0 and the lane is M:bit3, so M = 1, bit 3 = 0 and low bits 5 give Imm 5 and Imm2
        /// 2. For 32-bit elements the register is in bits 3:0 and the lane is M. Y combines bits
        /// 11:9 with the float bit 8, and the float forms need 32-bit elements.
        /// </summary>
        private static void Scalar(uint w, ref DOp d)
        {
            /* A7.4.7: 2 registers and a scalar.  Multiply-accumulate by element. */
            uint op = (w >> 8) & 0xf, size = (w >> 20) & 3;
            bool q = (w & (1u << 24)) != 0;
            d.F = (byte)((d.F & ~FQ) | (q ? FQ : 0));
            if (size == 1)
            {
                d.Imm = w & 7;
                d.Imm2 = ((w >> 5) & 1) << 1 | (w >> 3) & 1;
            }
            else if (size == 2)
            {
                d.Imm = w & 0xf;
                d.Imm2 = (w >> 5) & 1;
            }
            else
            {
                Undefined(w, ref d);
                return;
            }
            d.X = (byte)(1 << (int)size);
            bool f = (op & 1) != 0;
            switch (op & 0xe)
            {
                case 0x0: d.Y = (byte)(f ? 5 : 1); break;
                case 0x4: d.Y = (byte)(f ? 6 : 2); break;
                case 0x8: d.Y = (byte)(f ? 2 : 0); break;
                default: Undefined(w, ref d); return;
            }
            if (f && size != 2) { Undefined(w, ref d); return; }
            d.Op = f ? Op.NF32Scalar : Op.NIntScalar;
            if (q && ((d.Rd & 1) != 0 || (d.Rn & 1) != 0)) Undefined(w, ref d);
        }

        /// <summary>
        /// X starts as the element size in bytes (1, 2, 4 or 8), and quad evenness is checked for
        /// all three registers before any opcode is read. The opcode in bits 11:8, with bit 4 and
        /// U, picks the operation and a Y subcode.
        /// </summary>
        private static void ThreeSame(uint w, ref DOp d, bool u)
        {
            uint op = (w >> 8) & 0xf, b4 = (w >> 4) & 1, size = (w >> 20) & 3;
            bool q = (d.F & FQ) != 0;
            d.X = (byte)(1 << (int)size);
            if (!QAligned(ref d, q, q, q)) { Undefined(w, ref d); return; }
            switch (op)
            {
                case 0x1:
                    // For bitwise operations X is reused as U×4 plus size, giving one of eight
                    // variants. For example, U = 1 and size 2 give 6.
                    if (b4 == 1) { d.Op = Op.NBitwise; d.X = (byte)((u ? 4 : 0) + size); }
                    else Undefined(w, ref d);
                    break;
                // Comparisons share NCmpInt subcodes. Here b4 = 0 gives 1 (signed) or 3
                // (unsigned), b4 = 1 gives 2 or 4, and opcode 8 with b4 set adds 0 and 5.
                case 0x3: d.Op = Op.NCmpInt; d.Y = (byte)(b4 == 0 ? (u ? 3 : 1) : (u ? 4 : 2)); break;
                case 0x4: if (b4 == 0) { d.Op = Op.NShlReg; d.Y = (byte)(u ? 1 : 0); } else Undefined(w, ref d); break;
                case 0x6: d.Op = Op.NMinMaxInt; d.Y = (byte)((b4 == 0 ? 0 : 1) + (u ? 2 : 0)); break;
                case 0x8:
                    if (b4 == 0) { d.Op = u ? Op.NSubInt : Op.NAddInt; }
                    else { d.Op = Op.NCmpInt; d.Y = (byte)(u ? 0 : 5); }
                    break;
                case 0x9:
                    if (b4 == 0) { d.Op = Op.NMulInt; d.Y = (byte)(u ? 2 : 1); }
                    else if (!u) { d.Op = Op.NMulInt; d.Y = 0; }
                    else Undefined(w, ref d);
                    break;
                case 0xd:
                    // Float group: size bit 1 chooses between paired operations and size bit 0
                    // must be clear. That last check runs after Y is set, so an odd size still
                    // ends Undefined.
                    if ((size >= 2 && b4 == 1) & u) { Undefined(w, ref d); break; }
                    d.Op = Op.NF32;
                    if (b4 == 0)
                    {
                        if (u) { if ((size & 2) == 0) { Undefined(w, ref d); break; } d.Y = 7; }
                        else d.Y = (byte)((size & 2) == 0 ? 0 : 1);
                    }
                    else
                    {
                        if (u) d.Y = 2; else d.Y = (byte)((size & 2) == 0 ? 5 : 6);
                    }
                    if ((size & 1) != 0) Undefined(w, ref d);
                    break;
                // Float comparisons need b4 clear and size bit 0 clear. Without U, only size 0 is
                // accepted.
                case 0xe: if (b4 == 0 && (size & 1) == 0 && (size & 2) == 0 && u == false) { d.Op = Op.NCmpF32; d.Y = 0; } else if (b4 == 0 && (size & 1) == 0 && u) { d.Op = Op.NCmpF32; d.Y = (byte)((size & 2) == 0 ? 1 : 2); } else Undefined(w, ref d); break;
                case 0xf: if (b4 == 0 && u == false && (size & 1) == 0) { d.Op = Op.NF32; d.Y = (byte)((size & 2) == 0 ? 4 : 3); } else Undefined(w, ref d); break;
                default: Undefined(w, ref d); break;
            }
        }

        private static void ModifiedImm(uint w, ref DOp d)
        {
            /* A7.4.6 one register and a modified immediate */
            uint cmode = (w >> 8) & 0xf, b5 = (w >> 5) & 1, imm8 = (((w >> 24) & 1) << 7) | (((w >> 16) & 7) << 4) | (w & 0xf);
            ulong imm;
            switch (cmode >> 1)
            {
                case 0: imm = Rep32(imm8); break;
                case 1: imm = Rep32(imm8 << 8); break;
                case 2: imm = Rep32(imm8 << 16); break;
                case 3: imm = Rep32(imm8 << 24); break;
                case 4: imm = Rep16(imm8); break;
                case 5: imm = Rep16(imm8 << 8); break;
                // Shifts ones in below imm8. For example, imm8 0x12 with cmode 12 gives 0x000012ff
                // in each 32-bit half.
                case 6: imm = (cmode & 1) == 0 ? Rep32(imm8 << 8 | 0xff) : Rep32(imm8 << 16 | 0xffff); break;
                default:
                    if ((cmode & 1) == 0 && b5 == 0)
                    {
                        // Multiplying by 0x0101010101010101 copies imm8 into all eight bytes.
                        imm = 0x0101010101010101UL * imm8;
                    }
                    else if ((cmode & 1) == 0)
                    {
                        imm = 0;
                        // Each set bit k of imm8 fills byte k with 0xff, so 0x81 gives
                        // 0xff000000000000ff.
                        for (int k = 0; k < 8; k++) if ((imm8 & (1 << k)) != 0) imm |= 0xffUL << (8 * k);
                    }
                    else if (b5 == 0)
                    {
                        // Builds a single-precision value from imm8: a sign, the inverted and then
                        // five-times-repeated bit 6, and bits 5:0 at bits 24:19. For example, 0x70
                        // gives 0x3F800000, the pattern for 1.0.
                        uint sign = (imm8 >> 7) & 1, rep = (imm8 >> 6) & 1;
                        uint e = (rep != 0 ? 31u : 0u) << 25 | (imm8 & 0x3f) << 19;
                        imm = Rep32((sign << 31) | (rep ^ 1) << 30 | e);
                    }
                    else
                    {
                        Undefined(w, ref d); return;
                    }
                    break;
            }
            // The low and high 32 bits of the 64-bit pattern go into Imm and Imm2.
            d.Op = Op.NMovImm; d.Imm = (uint)imm; d.Imm2 = (uint)(imm >> 32);
            // X records bit 5 and whether cmode is odd outside 12–15. It is 0 or 2 with bit 5
            // clear and 1 or 3 with it set, except that cmode 14 uses 0.
            bool long_ = (cmode & 1) == 1 && (cmode >> 2) != 3;
            if (b5 == 0) d.X = (byte)(long_ ? 2 : 0);
            else if (cmode == 0xe) d.X = 0;
            else d.X = (byte)(long_ ? 3 : 1);
            if ((d.F & FQ) != 0 && (d.Rd & 1) != 0) Undefined(w, ref d);
        }

        private static ulong Rep32(uint v) { return ((ulong)v << 32) | v; }
        /// <summary>
        /// Repeats the low 16 bits four times across 64 bits.
        /// </summary>
        private static ulong Rep16(uint v) { v &= 0xffff; return (((ulong)v) | ((ulong)v << 16)) | (((ulong)v) | ((ulong)v << 16)) << 32; }

        /// <summary>
        /// The element width comes from the highest set bit of L:imm6, with L (bit 7) forcing 64,
        /// and no set bit is rejected. For example, imm6 = 13 has bit 3 as its top bit, so the
        /// width is 8. A right shift is then 16 − 13 = 3, and a left shift is 13 − 8 = 5.
        /// </summary>
        private static void TwoRegShift(uint w, ref DOp d, bool u)
        {
            uint op = (w >> 8) & 0xf, lmul = (w >> 7) & 1, imm6 = (w >> 16) & 0x3f;
            bool q = (d.F & FQ) != 0;
            int uw;
            if (lmul == 1) uw = 64;
            else if ((imm6 & 0x20) != 0) uw = 32;
            else if ((imm6 & 0x10) != 0) uw = 16;
            else if ((imm6 & 0x8) != 0) uw = 8;
            else { Undefined(w, ref d); return; }
            d.X = (byte)(uw / 8);
            switch (op)
            {
                case 0x0: d.Op = Op.NShrImm; d.Y = (byte)(u ? 1 : 0); d.Amt = (byte)((lmul == 1 ? 64 : uw * 2) - imm6);
                    if (!QAligned(ref d, q, false, q)) Undefined(w, ref d); break;
                default: Undefined(w, ref d); break;
                case 0x5:
                    if (!u) { d.Op = Op.NShlImm; d.Amt = (byte)(lmul == 1 ? imm6 : imm6 - uw); if (!QAligned(ref d, q, false, q)) Undefined(w, ref d); }
                    else Undefined(w, ref d);
                    break;
                case 0xa:
                    // Widening shift only for a D source with L clear. The destination is a quad
                    // register, so Rd must be even.
                    if (lmul == 0 && !q)
                    {
                        int sh = (int)imm6 - uw;
                        d.Op = sh == 0 ? Op.NMovl : Op.NShllImm;
                        d.Amt = (byte)sh; d.Y = (byte)(u ? 1 : 0);
                        // A zero shift becomes NMovl, and Amt then holds the U flag instead of a
                        // count.
                        if (d.Op == Op.NMovl) d.Amt = (byte)(u ? 1 : 0);
                        if ((d.Rd & 1) != 0) Undefined(w, ref d);
                    }
                    else Undefined(w, ref d);
                    break;
            }
        }

        /// <summary>
        /// Bit 6 has no quad meaning here, so the flag is cleared. Only wide add and subtract are
        /// accepted, with Amt holding U. Rd and Rn name quad registers and must be even, and 64-bit
        /// elements are rejected.
        /// </summary>
        private static void ThreeDiff(uint w, ref DOp d, bool u)
        {
            uint op = (w >> 8) & 0xf, size = (w >> 20) & 3;
            d.F = (byte)(d.F & ~FQ);
            d.X = (byte)(1 << (int)size);
            if (op == 0x1 || op == 0x3)
            {
                d.Op = op == 0x1 ? Op.NAddW : Op.NSubW;
                d.Amt = (byte)(u ? 1 : 0);
                if ((d.Rd & 1) != 0 || (d.Rn & 1) != 0 || size == 3) Undefined(w, ref d);
            }
            else Undefined(w, ref d);
        }

        private static void TwoRegMisc(uint w, ref DOp d)
        {
            // The opcode is split into bits 17:16 and the five bits starting at bit 6; the element
            // size is in bits 19:18.
            uint op17_16 = (w >> 16) & 3, op11_7 = (w >> 6) & 0x1f, size = (w >> 18) & 3;
            d.X = (byte)(1 << (int)size);

            if (op17_16 == 0)
            {
                if ((op11_7 >> 3) == 0)
                {
                    /* A7.4.5 VREV.  op=11 is UNDEFINED. */
                    uint op = (op11_7 >> 1) & 3;
                    if (op == 3) { Undefined(w, ref d); return; }
                    // Y is the reversal region in bytes (8, 4 or 2). It must exceed the element
                    // size, so 32-bit elements within a 4-byte region are rejected.
                    d.Op = Op.NRev; d.Y = (byte)(op == 0 ? 8 : op == 1 ? 4 : 2);
                    if (d.X >= d.Y) Undefined(w, ref d);
                }
                else if ((op11_7 >> 1) == 11) { d.Op = Op.NMvn; }
                else Undefined(w, ref d);
            }
            else if (op17_16 == 1)
            {
                /* A7.4.5 */
                uint opc = (op11_7 >> 1) & 7;
                bool fp = (op11_7 & 0x10) != 0;
                // Bits 9:7 map to comparison-with-zero subcodes (0→2, 1→1, 2→0, 3→3, 4→4), and Amt
                // marks the float form from bit 10. The float form needs 32-bit elements.
                if (opc <= 4) { d.Op = Op.NCmpZero; d.Y = (byte)(opc == 2 ? 0 : opc == 1 ? 1 : opc == 3 ? 3 : opc == 0 ? 2 : 4); d.Amt = (byte)(fp ? 1 : 0); if (fp && size != 2) Undefined(w, ref d); }
                else if (opc == 6 || opc == 7)
                {
                    if (fp) { d.Op = Op.NF32Unary; d.Y = (byte)(opc == 6 ? 0 : 1); }
                    else { d.Op = Op.NIntUnary; d.Y = (byte)(opc == 6 ? 0 : 1); }
                }
                else Undefined(w, ref d);
            }
            else if (op17_16 == 2)
            {
                /* A7.4.5 */
                if (op11_7 >> 1 == 1) { d.Op = Op.NTrn; }
                else if (op11_7 >> 1 == 2) { d.Op = Op.NUzp; }
                else if (op11_7 >> 1 == 3) { d.Op = Op.NZip; }
                else if (op11_7 == 0x8) { d.Op = Op.NMovn; d.F = (byte)(d.F & ~FQ); if ((d.Rm & 1) != 0) Undefined(w, ref d); }
                else if (op11_7 == 0xc) { d.Op = Op.NShllImm; d.F = (byte)(d.F & ~FQ); d.Amt = (byte)(8 * d.X); d.Y = 0; if ((d.Rd & 1) != 0) Undefined(w, ref d); }
                else Undefined(w, ref d);
            }
            else if (op17_16 == 3 && (op11_7 & 0x18) == 0x18)
            {
                uint h = (op11_7 >> 1) & 3;
                d.Op = Op.NCvt; d.Y = (byte)(h == 2 ? 0 : h == 3 ? 1 : h == 0 ? 2 : 3);
            }
            else Undefined(w, ref d);
            // This final quad check covers Rd and Rm; paths that cleared the flag skip it.
            if ((d.F & FQ) != 0 && !QAligned(ref d, true, false, true)) Undefined(w, ref d);
        }

        // ------------------------------------------------------------------
        // VLD/VST multiple structures and VLDn / VSTn to one lane (A7.7)
        // ------------------------------------------------------------------
        public static void LoadStore(uint w, ref DOp d)
        {
            // Rn and Rm are core register numbers from bits 19:16 and 3:0, not D registers. Y
            // records bit 21.
            d.Cond = 14;
            bool l = (w & (1u << 21)) != 0, mem_load = (w & (1u << 23)) != 0;
            uint type = (w >> 8) & 0xf, size = (w >> 6) & 0x3;
            d.Rn = (byte)((w >> 16) & 0xf);
            d.Rm = (byte)(w & 0xf);
            d.Rd = Dd(w);
            d.Y = (byte)(l ? 1 : 0);
            // With bit 23 clear, bits 11:8 give the register count. X is the element size in bytes
            // from bits 7:6.
            if (!mem_load)
            {
                /* multiple structures */
                uint regs;
                switch (type)
                {
                    case 0x7: regs = 1; break;
                    case 0xa: regs = 2; break;
                    case 0x6: regs = 3; break;
                    case 0x2: regs = 4; break;
                    default: Undefined(w, ref d); return;
                }
                d.Op = Op.NLdSt; d.Imm = regs;
                d.X = (byte)(1 << (int)size);
                // The register list may not run past D31. For example, Rd 30 with 4 registers
                // reaches 34 and is rejected.
                if (d.Rd + regs > 32) Undefined(w, ref d);
            }
            else if (l && ((type >> 2) == 3))
            {
                /* A7.7.6 to all lanes */
                if (type != 0xc) { Undefined(w, ref d); return; }
                // Only type 0xc is accepted for the all-lanes form. Amt = 1 marks that form, and
                // Imm2 is bit 5 plus 1 registers; 64-bit elements are rejected.
                d.Op = Op.NLdStLane; d.X = (byte)(1 << (int)size); d.Amt = 1; d.Imm2 = ((w >> 5) & 1) + 1; /* T */
                if (size == 3) Undefined(w, ref d);
            }
            else if ((type & 0x3) != 0)
            {
                Undefined(w, ref d);
            }
            else
            {
                // Single-lane form: bits 11:10 give the element size, and the lane index is taken
                // from the top bits of bits 7:4. Those are 3, 2 or 1 bits for 8-, 16- and 32-bit
                // elements, so 16-bit elements with 1000 give lane 2. A size of 3 is rejected.
                uint n = (type >> 2) & 3, indexAlign = (w >> 4) & 0xf;
                d.Op = Op.NLdStLane; d.X = (byte)(1 << (int)n);
                uint index;
                switch (n)
                {
                    case 0: index = indexAlign >> 1; break;
                    case 1: index = indexAlign >> 2; break;
                    default: index = indexAlign >> 3; break;
                }
                d.Imm = index;
                if (n == 3) Undefined(w, ref d);
            }
        }
    }
}
