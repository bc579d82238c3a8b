/*
 * Decodes one 32-bit A32 instruction word into a DOp record by dispatching on the condition field
 * and bits 27:25 to family decoders, which fill in the opcode, registers, immediates, shift and
 * flags. Decode is the entry point and clears d first; the sub-decoders write only the fields they
 * need. Undefined overwrites Op and Imm but keeps fields already set. PC-relative targets and
 * literal addresses are resolved to absolute values using pc + 8, the value PC reads as in A32. In
 * F, bit 1 means set flags, 4 pre-indexed, 8 add offset and 16 writeback; VFP and NEON words go to
 * VfpDecode and NeonDecode.
 */
namespace SwfaEngine
{
	static class A32
	{
		public static void Decode(uint pc, uint w, ref DOp d)
		{
			// Resetting d matters because the sub-decoders OR bits into F and leave untouched
			// fields alone, so values from a previous decode would otherwise leak through.
			d = default;
			d.Size = 4;
			d.Cond = (byte)(w >> 28);

			// cond==1111 = unconditional space: BLX imm, NEON, barriers, PLD.
			if (d.Cond == 15)
			{
				// Cond 15 is remapped to 14 (always), so the executor never sees condition 15.
				d.Cond = 14; // executes always
				Unconditional(pc, w, ref d);
				return;
			}

			switch ((w >> 25) & 7)
			{
				case 0:
				case 1: DpMisc(pc, w, ref d); break;          //  data-proc, multiply, misc, ld/st extra
				case 2: LoadStore(pc, w, ref d); break;       //  ldr/str imm
				case 3: if ((w & (1 << 4)) != 0) Media(w, ref d); else LoadStore(pc, w, ref d); break;        //  ldr/str reg | media
				case 4: BlockTransfer(w, ref d); break;       //  ldm/stm
				// The shift left by 8 and then arithmetic right by 6 sign-extends imm24 and
				// multiplies it by 4. Example: imm24 0xFFFFFE gives 0xFFFFFE00 >> 6 = -8, so the
				// target is pc + 8 - 8 = pc.
				case 5: d.Op = (w & (1 << 24)) != 0 ? Op.Bl : Op.B; d.Imm = pc + 8 + (uint)((int)(w << 8) >> 6); break;
				default: Coproc(pc, w, ref d); break;
			}
		}

		// reserved / unsupported encodings
		static void Undefined(uint w, ref DOp d) { d.Op = Op.Undefined; d.Imm = w; }

		static byte Rn(uint w) { return (byte)((w >> 16) & 15); }
		static byte Rd(uint w) { return (byte)((w >> 12) & 15); }

		// ROR n
		public static uint Ror(uint v, int n)
		{
			// Masking to 0..31 and special-casing 0 keeps the left shift count 32 - n within
			// 1..31.
			n &= 31;
			return n == 0 ? v : (v >> n) | (v << (32 - n));
		}

		// imm shift (type, imm5) → (shiftType, amount) per A8.4.1
		public static void ImmShift(uint type, uint imm5, out byte sh, out byte amt)
		{
			// Output codes: sh 0 LSL, 1 LSR, 2 ASR, 3 ROR, 4 RRX. For LSR and ASR an imm5 of 0
			// encodes a shift of 32.
			switch (type)
			{
				case 0: sh = 0; amt = (byte)imm5; return;                        // LSL #0 or #imm5
				case 1: sh = 1; amt = (byte)(imm5 == 0 ? 32 : imm5); return;     // LSR
				case 2: sh = 2; amt = (byte)(imm5 == 0 ? 32 : imm5); return;     // ASR
				default:
					if (imm5 == 0) { sh = 4; amt = 1; return; }                  // RRX
					sh = 3; amt = (byte)imm5; return;                            // ROR
			}
		}

		static void DpMisc(uint pc, uint w, ref DOp d)
		{
			bool imm = (w & (1 << 25)) != 0;
			uint op = (w >> 20) & 31, sh4 = (w >> 4) & 15;

			// In register forms, bits 7 and 4 both set mark the multiply, synchronization and
			// extra load/store space. sh4 == 9 (bits 6:5 zero) means multiply or sync, chosen by
			// bit 24.
			if (!imm && (sh4 & 9) == 9)
			{
				if (sh4 == 9)
				{
					// mul/mla/umaal/umull/umlal/smull/smlal/sync
					if ((op & 16) == 0) { Multiply(w, ref d); return; }
					Sync(w, ref d); return;
				}
				ExtraLoadStore(pc, w, ref d); return;   // ldrh/ldrsb/ldrsh/ldrd/strd
			}

			// (op & 25) == 16 means TST/TEQ/CMP/CMN with S clear, a slot the architecture reuses
			// for miscellaneous and halfword-multiply instructions.
			if (!imm && (op & 25) == 16 && (sh4 & 8) == 0) { Misc(w, ref d); return; }   // BX/CLZ/BKPT
			if (!imm && (op & 25) == 16 && (sh4 & 8) != 0) { HalfMultiply(w, ref d); return; }
			if (!imm && (sh4 & 1) == 0) { DpReg(w, ref d); return; }
			if (!imm) { DpRegShiftReg(w, ref d); return; }
			if ((op & 25) != 16) { DpImmediate(pc, w, ref d); return; }

			// 16-bit immediate moves
			if (op == 16 || op == 20)
			{
				d.Op = op == 16 ? Op.Movw : Op.Movt;
				d.Rd = Rd(w);
				// imm16 = imm4 (bits 19:16) : imm12. Example: imm4 0x1 and imm12 0x234 give
				// 0x1234.
				d.Imm = ((w >> 4) & 0xF000) | (w & 4095);
				if (d.Rd == 15) Undefined(w, ref d);
				return;
			}
			// op 18 is the MSR-immediate slot; with a zero mask field these are hints, treated as
			// Nop.
			if (op == 18 && Rn(w) == 0) { d.Op = Op.Nop; return; }   // hints
			Undefined(w, ref d);
		}

		static void DpReg(uint w, ref DOp d)
		{
			byte x = (byte)((w >> 21) & 15);
			bool S = (w & (1 << 20)) != 0;

			// X keeps the 4-bit data-processing opcode for the generic DpRegImm form.
			d.X = x;
			d.Rd = Rd(w); d.Rn = Rn(w); d.Rm = (byte)(w & 15);
			ImmShift((w >> 5) & 3, (w >> 7) & 31, out d.Sh, out d.Amt);
			if (S) d.F |= 1;

			// Collapse plain register aliases.
			if (d.Sh == 0 && d.Amt == 0 && !S && d.Rd != 15)
			{
				// Aliases apply only to an unshifted, non-flag-setting operand with a non-PC
				// destination: opcode 13 is MOV, 4 is ADD and 2 is SUB.
				if (x == 13) { d.Op = Op.MovReg; return; }
				if (x == 4) { d.Op = Op.AddReg; return; }
				if (x == 2) { d.Op = Op.SubReg; return; }
			}
			// CMP always sets flags, so S is ignored and only an unshifted operand is required.
			if (d.Sh == 0 && d.Amt == 0 && x == 10) { d.Op = Op.CmpReg; return; }

			d.Op = Op.DpRegImm;
		}

		static void DpRegShiftReg(uint w, ref DOp d)
		{
			d.Op = Op.DpRegReg;
			d.X = (byte)((w >> 21) & 15);
			if ((w & (1 << 20)) != 0) d.F |= 1;
			// Ra carries the shift-amount register from bits 11:8, and Sh carries the raw shift
			// type without an amount.
			d.Rd = Rd(w); d.Rn = Rn(w); d.Rm = (byte)(w & 15); d.Ra = (byte)((w >> 8) & 15);
			d.Sh = (byte)((w >> 5) & 3);
		}

		static void DpImmediate(uint pc, uint w, ref DOp d)
		{
			byte x = (byte)((w >> 21) & 15);
			bool S = (w & (1 << 20)) != 0;
			uint imm12 = w & 4095;

			// A5.2.4 modified immediate
			int rot = ((int)imm12 >> 8) * 2;
			uint raw = imm12 & 255;
			// Example: imm12 0x4FF gives rot = 8 and raw 0xFF, so val = 0xFF000000 and Imm2
			// becomes 2.
			uint val = Ror(raw, rot);

			d.X = x;
			d.Rd = Rd(w); d.Rn = Rn(w);
			d.Imm = val;
			// rotation kind: 0 unrotated, 1 rotated, 2 rotated with bit 31 set
			d.Imm2 = (uint)(rot == 0 ? 0 : (val >> 31 != 0) ? 2 : 1);
			if (S) d.F |= 1;

			// ADD/SUB from PC fold to an absolute MovImm; MOV/MVN/ADD/SUB collapse to simple forms.
			if (!S && d.Rd != 15)
			{
				// ADD or SUB with Rn = PC becomes an absolute constant. Example: pc 0x1000 with
				// SUB #4 gives 0x1004.
				if (d.Rn == 15 && (x == 4 || x == 2))
				{
					d.Op = Op.MovImm;
					d.Imm = x == 4 ? pc + 8 + val : pc + 8 - val;
					return;
				}
				if (x == 13) { d.Op = Op.MovImm; return; }
				// MVN folds into MovImm holding the complemented value.
				if (x == 15) { d.Op = Op.MovImm; d.Imm = ~val; return; }
				if (x == 4) { d.Op = Op.AddImm; return; }
				if (x == 2) { d.Op = Op.AddImm; d.Imm = 0 - val; return; }   // two's complement negation
			}
			if (x == 10) { d.Op = Op.CmpImm; return; }
			d.Op = Op.DpImm;
		}

		static void Multiply(uint w, ref DOp d)
		{
			uint op = (w >> 21) & 7;
			if ((w & (1 << 20)) != 0) d.F |= 1;  // S
			// Bits 19:16 hold Rd (RdHi for long forms) and bits 15:12 hold Ra (RdLo for long
			// forms). For long multiplies Rd is set to RdLo and Ra to RdHi.
			byte rdHi = (byte)((w >> 16) & 15), rnLo = (byte)((w >> 12) & 15);
			d.Rm = (byte)((w >> 8) & 15); d.Rn = (byte)(w & 15);
			switch (op)
			{
				case 0: d.Op = Op.Mul; d.Rd = rdHi; return;
				case 1: d.Op = Op.Mla; d.Rd = rdHi; d.Ra = rnLo; return;
				case 3: d.Op = Op.Mls; d.Rd = rdHi; d.Ra = rnLo; return;
				case 4: d.Op = Op.Umull; d.Rd = rnLo; d.Ra = rdHi; return;
				case 5: d.Op = Op.Umlal; d.Rd = rnLo; d.Ra = rdHi; return;
				case 6: d.Op = Op.Smull; d.Rd = rnLo; d.Ra = rdHi; return;
				case 7: d.Op = Op.Smlal; d.Rd = rnLo; d.Ra = rdHi; return;
				// op 2 (UMAAL) is decoded as undefined here.
				default: Undefined(w, ref d); return;
			}
		}

		static void Sync(uint w, ref DOp d)
		{
			uint op = (w >> 20) & 15;
			d.Rn = Rn(w);
			byte t = Rd(w), t2 = (byte)(w & 15);
			switch (op)
			{
				case 8: d.Op = Op.Strex; d.Ra = t; d.Rd = t2; return; // Ra = status, Rd = data
				case 9: d.Op = Op.Ldrex; d.Rd = t; return;
				// Doubleword exclusives use the consecutive register pair t2/t2+1 or t/t+1.
				case 10: d.Op = Op.Strexd; d.Ra = t; d.Rd = t2; d.Rm = (byte)(t2 + 1); return;
				case 11: d.Op = Op.Ldrexd; d.Rd = t; d.Ra = (byte)(t + 1); return;
				case 12: d.Op = Op.Strexb; d.Ra = t; d.Rd = t2; return;
				case 13: d.Op = Op.Ldrexb; d.Rd = t; return;
				case 14: d.Op = Op.Strexh; d.Ra = t; d.Rd = t2; return;
				case 15: d.Op = Op.Ldrexh; d.Rd = t; return;
				default: Undefined(w, ref d); return;
			}
		}

		static void Misc(uint w, ref DOp d)
		{
			uint op = (w >> 21) & 3, op2 = (w >> 4) & 7;
			d.Rm = (byte)(w & 15);

			if (op2 == 1 && op == 1) { d.Op = Op.Bx; return; }
			if (op2 == 1 && op == 3) { d.Op = Op.Clz; d.Rd = Rd(w); return; }
			if (op2 == 2 && op == 1) { d.Op = Op.Bx; return; }  // bxj treated as bx
			if (op2 == 3 && op == 1) { d.Op = Op.BlxReg; return; }
			// BKPT keeps the whole word in Imm.
			if (op2 == 7 && op == 1) { d.Op = Op.Bkpt; d.Imm = w; return; }
			Undefined(w, ref d);
		}

		static void HalfMultiply(uint w, ref DOp d)
		{
			uint op = (w >> 21) & 3;
			// Halfword multiplies place Rd at bits 19:16 and the accumulator at 15:12, unlike data
			// processing.
			d.Rd = Rn(w); d.Ra = Rd(w); d.Rm = (byte)((w >> 8) & 15); d.Rn = (byte)(w & 15);
			d.X = (byte)((w >> 5) & 1); d.Y = (byte)((w >> 6) & 1);
			switch (op)
			{
				case 0: d.Op = Op.Smlaxy; return;
				// For op 1, bit 5 (X) chooses SMLAW (0) or SMULW (1), and Y is the top/bottom
				// selector. op 2 falls to undefined.
				case 1: d.Op = d.X == 0 ? Op.Smlawy : Op.Smulwy; return;
				case 3: d.Op = Op.Smulxy; return;
				default: Undefined(w, ref d); return;
			}
		}

		// halfword, signed byte and doubleword loads/stores
		static void ExtraLoadStore(uint pc, uint w, ref DOp d)
		{
			// op2 (bits 6:5): 1 is halfword, 2 is LDRSB or LDRD, and 3 is LDRSH or STRD. L picks
			// the load or the doubleword form, and bit 22 (I) picks an immediate offset over Rm.
			uint op2 = (w >> 5) & 3;
			bool L = (w & (1 << 20)) != 0, I = (w & (1 << 22)) != 0;
			bool P = (w & (1 << 24)) != 0, U = (w & (1 << 23)) != 0, W = (w & (1 << 21)) != 0;
			d.Rn = Rn(w); d.Rd = Rd(w);
			d.Rm = (byte)(w & 15);

			if (op2 == 1)   // H
				d.Op = L ? (I ? Op.LdrhImm : Op.LdrhReg) : (I ? Op.StrhImm : Op.StrhReg);
			else if (op2 == 2)  // SB / D
				d.Op = L ? (I ? Op.LdrsbImm : Op.LdrsbReg) : (I ? Op.LdrdImm : Op.LdrdReg);
			else                // SH / D
				d.Op = L ? (I ? Op.LdrshImm : Op.LdrshReg) : (I ? Op.StrdImm : Op.StrdReg);

			// D forms use a register pair: Ra is the second register
			if (d.Op == Op.LdrdImm || d.Op == Op.LdrdReg || d.Op == Op.StrdImm || d.Op == Op.StrdReg)
				d.Ra = (byte)(d.Rd + 1);

			if (I)
			{
				// imm8 = imm4H:imm4L
				d.Imm = ((w >> 4) & 0xF0) | (w & 15);
			}

			// Addressing flags must be set before Literal, which rewrites them.
			SetAddressing(ref d, P, U, W);
			// Literal: P=1, W=0
			if (I && d.Rn == 15 && P && !W) Literal(ref d, pc + 8, U);
		}

		static void SetAddressing(ref DOp d, bool P, bool U, bool W)
		{
			// Writeback is set for every post-indexed access (P = 0) and for pre-indexed accesses
			// with W.
			if (P) d.F |= 4;
			if (U) d.F |= 8;
			if (!P || W) d.F |= 16; // writeBack
		}

		static void Literal(ref DOp d, uint pcRead, bool U)
		{
			// Resolves a PC-relative literal to an absolute address. Example: pcRead 0x2008, Imm
			// 0x10, U = 0 gives 0x1FF8.
			d.Imm = U ? pcRead + d.Imm : pcRead - d.Imm;
			// 16 lies outside r0..r15 and marks the address as already absolute.
			d.Rn = 16;
			// Clears add and writeback (mask 24), then sets pre-index and add so the executor adds
			// nothing more.
			d.F = (byte)((d.F & ~24) | 4 | 8); // pre-indexed, add, no writeback
		}

		static void LoadStore(uint pc, uint w, ref DOp d)
		{
			// In this space bit 25 set means register offset, the opposite of data processing.
			bool reg = (w & (1 << 25)) != 0;  // here 1=reg
			bool P = (w & (1 << 24)) != 0, U = (w & (1 << 23)) != 0;
			bool B = (w & (1 << 22)) != 0, W = (w & (1 << 21)) != 0, L = (w & (1 << 20)) != 0;
			d.Rn = Rn(w); d.Rd = Rd(w);

			if (reg)
			{
				d.Op = L ? (B ? Op.LdrbReg : Op.LdrReg) : (B ? Op.StrbReg : Op.StrReg);
				d.Rm = (byte)(w & 15);
				ImmShift((w >> 5) & 3, (w >> 7) & 31, out d.Sh, out d.Amt);
			}
			else
			{
				d.Op = L ? (B ? Op.LdrbImm : Op.LdrImm) : (B ? Op.StrbImm : Op.StrImm);
				d.Imm = w & 4095;
			}

			SetAddressing(ref d, P, U, W);
			// Only the immediate form with Rn = PC, pre-indexed and without writeback, is treated
			// as a literal.
			if (!reg && d.Rn == 15 && P && !W) Literal(ref d, pc + 8, U);
		}

		static void Media(uint w, ref DOp d)
		{
			uint op1 = (w >> 20) & 31, op2 = (w >> 5) & 7;

			// op1[4:3]=01: packing family SAT, xXT*, REV*
			if (((op1 & 0x18) >> 3) == 1) { Packing(w, ref d); return; }

			uint lsb = (w >> 7) & 31, widthm = (w >> 16) & 31;

			// SBFX / UBFX / BFC / BFI
			if ((op1 & 0x1E) == 0x1A && (op2 & 3) == 2) { d.Op = Op.Sbfx; d.Rd = Rd(w); d.Rn = (byte)(w & 15); d.X = (byte)lsb; d.Y = (byte)(widthm + 1); if (lsb + widthm > 31) Undefined(w, ref d); return; }
			if ((op1 & 0x1E) == 0x1E && (op2 & 3) == 2) { d.Op = Op.Ubfx; d.Rd = Rd(w); d.Rn = (byte)(w & 15); d.X = (byte)lsb; d.Y = (byte)(widthm + 1); if (lsb + widthm > 31) Undefined(w, ref d); return; }
			if ((op1 & 0x1E) == 0x1C && (op2 & 3) == 0)
			{
				uint Rn = w & 15;
				// An Rn field of 15 selects BFC, which clears the field instead of inserting.
				d.Op = Rn == 15 ? Op.Bfc : Op.Bfi;
				d.Rd = Rd(w); d.Rn = (byte)Rn; d.X = (byte)lsb;
				if (widthm < lsb) { Undefined(w, ref d); return; }
				// Here bits 20:16 hold msb. Example: lsb 4, msb 11 gives mask 0xFF0. The long
				// shift keeps lsb 0, msb 31 from overflowing and yields 0xFFFFFFFF.
				d.Imm = (uint)(((1L << ((int)widthm - (int)lsb + 1)) - 1) << (int)lsb);
				return;
			}
			Undefined(w, ref d);
		}

		// Media packing: SAT, xXT*, REV*
		static void Packing(uint w, ref DOp d)
		{
			uint op1 = (w >> 20) & 7, op2 = (w >> 5) & 7;
			d.Rd = Rd(w); d.Rm = (byte)(w & 15);
			uint Rn = (w >> 16) & 15;
			// The rotate field (bits 11:10) becomes 0, 8, 16 or 24 bits.
			byte rotW = (byte)(((w >> 10) & 3) * 8);

			// op1 values 2–3 are SSAT and 6–7 are USAT, but only with bit 5 clear.
			if ((op1 & 6) == 2 && (op2 & 1) == 0) { Sat(w, ref d, true); return; }
			if ((op1 & 6) == 6 && (op2 & 1) == 0) { Sat(w, ref d, false); return; }

			// extend variant index
			int x = -1;
			if (op1 == 0 && op2 == 3) x = 5;
			else if (op1 == 2 && op2 == 3) x = 2;
			else if (op1 == 3 && op2 == 3) x = 3;
			else if (op1 == 4 && op2 == 3) x = 4;
			else if (op1 == 6 && op2 == 3) x = 0;
			else if (op1 == 7 && op2 == 3) x = 1;
			// Rn 15 means no accumulate and is mapped to 16 so the executor skips the add.
			if (x >= 0) { d.Op = Op.Extend; d.X = (byte)x; d.Rn = Rn == 15 ? (byte)16 : (byte)Rn; d.Amt = rotW; return; }

			// Byte-reverse forms use only Rd and Rm, which are already set above.
			if (op1 == 3 && op2 == 1) { d.Op = Op.Rev; return; }
			if (op1 == 3 && op2 == 5) { d.Op = Op.Rev16; return; }
			if (op1 == 7 && op2 == 1) { d.Op = Op.Rbit; return; }
			if (op1 == 7 && op2 == 5) { d.Op = Op.Revsh; return; }
			Undefined(w, ref d);
		}

		static void Sat(uint w, ref DOp d, bool signed)
		{
			uint imm = (w >> 16) & 31;
			d.Op = signed ? Op.Ssat : Op.Usat;
			// SSAT saturates to imm + 1 bits (1..32) and USAT to imm bits (0..31).
			d.X = (byte)(signed ? imm + 1 : imm);
			d.Rn = (byte)(w & 15);
			// Bit 6 doubled gives type 0 (LSL) or 2 (ASR), so ASR #0 decodes as 32.
			ImmShift((((w >> 6) & 1) << 1), (w >> 7) & 31, out d.Sh, out d.Amt);
		}

		static void BlockTransfer(uint w, ref DOp d)
		{
			bool P = (w & (1 << 24)) != 0, U = (w & (1 << 23)) != 0, S = (w & (1 << 22)) != 0, W = (w & (1 << 21)) != 0, L = (w & (1 << 20)) != 0;
			// The S bit (user-bank or PSR-restoring forms) is not supported.
			if (S) { Undefined(w, ref d); return; }
			d.Op = L ? Op.Ldm : Op.Stm;
			d.Rn = Rn(w); d.Imm = w & 65535;
			// X encodes the mode: 0 IA, 1 IB, 2 DA, 3 DB.
			d.X = (byte)(U ? (P ? 1 : 0) : (P ? 3 : 2));
			if (W) d.F = (byte)(d.F | 16);
			// An empty register list is rejected.
			if (d.Imm == 0) Undefined(w, ref d);
		}

		// coprocessor space: SVC, VFP (cp10/11); everything else is undefined
		static void Coproc(uint pc, uint w, ref DOp d)
		{
			uint op1 = (w >> 20) & 63, cp = (w >> 8) & 15;
			// op1 11xxxx in this space is SVC, and its 24-bit comment field is kept in Imm.
			if ((op1 & 0x30) == 0x30) { d.Op = Op.Svc; d.Imm = w & 0xFFFFFF; return; }  // SVC
			if ((cp & 14) != 10)
			{
				// non-VFP coprocessor
				Undefined(w, ref d); return;
			}

			// cp10=SP, cp11=DP VFP
			if ((op1 & 0x20) == 0)
			{
				// LDC/STC
				if ((op1 & 0x3E) == 0) { Undefined(w, ref d); return; }
				// op1 00010x is the 64-bit two-register transfer (MCRR/MRRC) family.
				if ((op1 & 0x3E) == 0x04) { VfpDecode.Transfer64(w, ref d); return; }
				// VFP loads and stores receive pc + 8 so that literal addresses can be resolved.
				VfpDecode.LoadStore(pc + 8, w, ref d);
			}
			else
			{
				// Bit 4 separates VFP data processing (clear) from register transfers (set).
				if ((w & 16) == 0) VfpDecode.DataProc(w, ref d);
				else VfpDecode.Transfer(w, ref d);
			}
		}

		// Unconditional space 1111 (cond=15): these aren't conditional
		static void Unconditional(uint pc, uint w, ref DOp d)
		{
			if (((w >> 25) & 7) == 5) // BLX imm
			{
				d.Op = Op.BlxImm;
				// ((w >> 23) & 2) moves the H bit (bit 24) into bit 1, adding 2 for a
				// halfword-aligned Thumb target.
				d.Imm = pc + 8 + (uint)((int)(w << 8) >> 6) + ((w >> 23) & 2);
				return;
			}
			if (((w >> 25) & 7) == 1) { NeonDecode.DataProc(w, ref d); return; }
			if (((w >> 24) & 15) == 4 && (w & (1 << 20)) == 0) { NeonDecode.LoadStore(w, ref d); return; } // NEON stores
			// op 1 is CLREX and ops 4–6 (DSB, DMB, ISB) become Nop. Other op values fall through
			// to the PLD test and then to undefined.
			if ((w & 0xFFFFFF00u) == 0xF57FF000) // CLREX/DSB/DMB/ISB
			{
				uint op = (w >> 4) & 15;
				if (op == 1) { d.Op = Op.Clrex; return; }
				if (op >= 4 && op <= 6) { d.Op = Op.Nop; return; }
			}
			// PLD forms are decoded as Nop.
			if ((w >> 26 & 3) == 1 && ((w >> 20) & 1) == 1 && ((w >> 12) & 15) == 15) { d.Op = Op.Nop; return; }  // PLD
			Undefined(w, ref d);
		}
	}
}
