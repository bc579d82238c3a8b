/*
 * Decodes Thumb instructions, both single 16-bit halfwords and 32-bit halfword pairs, into a DOp
 * record. Decode16 and Decode32 each reset the record, set its size and a condition of 14, then
 * dispatch on opcode bit fields to helpers that fill Op and operand fields; unmatched encodings
 * end in Undefined. PC-relative forms are resolved at decode time into absolute addresses in Imm,
 * with Rn set to 16 to mark that no base register is read. Several 32-bit groups are repacked into
 * single words and handed to NeonDecode or VfpDecode, and data-processing codes in X follow the
 * A32 opcode numbering.
 */
namespace SwfaEngine;

static class T32
{
	/// <summary>
	/// Packs both halfwords into Imm, hw1 in the upper 16 bits, so the raw encoding stays
	/// recoverable; 16-bit callers pass 0 for hw2. Only Op and Imm change, so fields a helper set
	/// before calling this remain.
	/// </summary>
	static void Undefined(uint hw1, uint hw2, ref DOp d) { d.Op = Op.Undefined; d.Imm = (hw1 << 16) | hw2; }

	/// <summary>
	/// PC-relative base for Thumb: the instruction address plus 4, rounded down to a word. Example:
	/// pc 0x1002 gives 0x1006 &amp; ~3 = 0x1004.
	/// </summary>
	static uint AlignPc(uint pc) => (pc + 4) & ~3u;

	public static void Decode16(uint pc, uint h, ref DOp d)
	{
		// Resetting first matters because helpers set only the fields they use and several OR bits
		// into F.
		d = default;
		d.Size = 2; d.Cond = 14;
		// op holds bits 10–15; each test below matches a prefix of it.
		uint op = h >> 10;
		// 000xxx: shift-by-immediate + tiny add/sub/mov/cmp immediate
		if ((op & 0x30) == 0) { ShiftAddSubMovCmp(h, ref d); return; }
		// 010000: data-processing register group
		if (op == 0x10) { DataProc16(h, ref d); return; }
		// 010001: special data and branch/exchange
		if (op == 0x11) { SpecialData(h, ref d); return; }
		// 01001x: LDR literal
		if ((op & 0x3E) == 0x12) {
			// Literal load resolved to an absolute address with Rn 16; F 12 sets the 4 and 8 bits
			// that the 32-bit decoders use for pre-indexed and add. Example: pc 0x1002, imm8 3
			// gives 0x1004 + 12 = 0x1010.
			d.Op = Op.LdrImm; d.Rd = (byte)((h >> 8) & 7); d.Rn = 16;
			d.Imm = AlignPc(pc) + (h & 0xFF) * 4;
			d.F = 12; return;
		}
		uint o4 = h >> 12;
		// o4 5 to 9 covers register-offset, word, byte and halfword immediate, and SP-relative
		// loads and stores.
		if (o4 == 5 || o4 == 6 || o4 == 7 || o4 == 8 || o4 == 9) { LoadStore16(h, ref d); return; }
		if ((op & 0x3E) == 0x28) { // ADR
			// ADR becomes a move of the address already computed here.
			d.Op = Op.MovImm; d.Rd = (byte)((h >> 8) & 7); d.Imm = AlignPc(pc) + (h & 0xFF) * 4; return;
		}
		if ((op & 0x3E) == 0x2A) { // ADD Rd, SP, #imm
			d.Op = Op.AddImm; d.Rd = (byte)((h >> 8) & 7); d.Rn = 13; d.Imm = (h & 0xFF) * 4; return;
		}
		if ((op & 0x3C) == 0x2C) { Misc16(pc, h, ref d); return; }
		if ((op & 0x3E) == 0x30 || (op & 0x3E) == 0x32) { // STMIA/LDMIA
			bool ld = (op & 2) != 0;
			d.Op = ld ? Op.Ldm : Op.Stm; d.Rn = (byte)((h >> 8) & 7);
			d.Imm = h & 0xFF; d.X = 0; // ia
			// Writeback (F bit 16) is set for every STMIA, and for LDMIA only when Rn's bit is
			// clear in the list; Rn 2 with list 0x05 leaves it off.
			if (!ld || (d.Imm & (1 << d.Rn)) == 0) d.F |= 16;
			// An empty register list is undefined.
			if (d.Imm == 0) Undefined(h, 0, ref d);
			return;
		}
		if ((op & 0x3C) == 0x34) {
			// cond 14 is undefined and 15 selects SVC, so only 0–13 become conditional branches.
			uint cond = (h >> 8) & 0xF;
			if (cond == 0xE) { Undefined(h, 0, ref d); return; }
			if (cond == 0xF) { d.Op = Op.Svc; d.Imm = h & 0xFF; return; }
			d.Op = Op.B; d.Cond = (byte)cond;
			// h << 24 puts imm8 at the top; the arithmetic shift right by 23 sign-extends and
			// doubles it. Example imm8 0xFE: -2 × 2 = -4, so the target is pc itself.
			d.Imm = pc + 4 + ((uint)((int)(h << 24) >> 23));
			return;
		}
		// Unconditional B: imm11 is sign-extended and doubled the same way, reaching -2048 to
		// +2046 from pc+4.
		if ((op & 0x3E) == 0x38) { d.Op = Op.B; d.Imm = pc + 4 + ((uint)((int)(h << 21) >> 20)); return; }
		Undefined(h, 0, ref d);
	}

	static void ShiftAddSubMovCmp(uint h, ref DOp d)
	{
		// code is bits 9–13; code >> 2 selects the operation, and for ADD/SUB code & 3 picks
		// register or 3-bit immediate, add or subtract.
		uint code = (h >> 9) & 0x1F;
		byte rd = (byte)(h & 7), rm = (byte)((h >> 3) & 7);
		switch (code >> 2) {
			case 0: case 1: case 2: { // LSL/LSR/ASR imm
				// Shift types 0–2 and the 5-bit amount go through A32.ImmShift; the result is a
				// MOV (X 13) of shifted Rm.
				A32.ImmShift(code >> 2, (h >> 6) & 31, out byte st, out byte a);
				d.Op = Op.DpRegImm; d.X = 13; d.Rd = rd; d.Rm = rm; d.Sh = st; d.Amt = a; d.F = 3;
				return;
			}
			case 3: { // ADD/SUB
				uint rel = (h >> 6) & 7;
				d.Rd = rd; d.Rn = rm; d.F = 3;
				switch (code & 3) {
					// X 4 is ADD and X 2 SUB; rel is Rm in the register forms and the immediate in
					// the others.
					case 0: d.Op = Op.DpRegImm; d.X = 4; d.Rm = (byte)rel; break;
					case 1: d.Op = Op.DpRegImm; d.X = 2; d.Rm = (byte)rel; break;
					case 2: d.Op = Op.DpImm; d.X = 4; d.Imm = rel; break;
					default: d.Op = Op.DpImm; d.X = 2; d.Imm = rel; break;
				}
				return;
			}
			case 4: d.Op = Op.DpImm; d.X = 13; d.Rd = (byte)((h >> 8) & 7); d.Imm = h & 0xFF; d.F = 3; return; // MOV
			// CMP sets no F bits, unlike the neighbouring cases that set F 3.
			case 5: d.Op = Op.CmpImm; d.Rn = (byte)((h >> 8) & 7); d.Imm = h & 0xFF; return;
			case 6: case 7:
				// Cases 6 and 7 are ADD and SUB of imm8 with Rd also as first operand.
				d.Op = Op.DpImm; d.X = (code >> 2) == 6 ? (byte)4 : (byte)2;
				d.Rd = d.Rn = (byte)((h >> 8) & 7); d.Imm = h & 0xFF; d.F = 3; return;
		}
	}

	static void DataProc16(uint h, ref DOp d)
	{
		// ALU: x = opcode
		uint x = (h >> 6) & 0xF;
		byte rd = (byte)(h & 7), rs = (byte)((h >> 3) & 7);
		// Defaults make each case the two-operand form Rd = Rd op Rm with no shift; cases override
		// only what differs.
		d.F = 3; d.Rd = rd; d.Rn = rd; d.Rm = rs; d.Op = Op.DpRegImm; d.Sh = 0;
		switch (x) {
			case 0: d.X = 0; return;  // AND
			case 1: d.X = 1; return;  // EOR
			case 2:  // LSL reg shift
			case 3:  // LSR
			case 4:  // ASR
			case 7:  // ROR
				// Register-controlled shifts become MOV of DpRegReg: Rm is the value (Rd) and Ra
				// the register holding the amount; x 2, 3, 4, 7 map to shift types 0–3.
				d.Op = Op.DpRegReg; d.X = 13; d.Rm = rd; d.Ra = rs;
				d.Sh = x == 2 ? (byte)0 : x == 3 ? (byte)1 : x == 4 ? (byte)2 : (byte)3;
				return;
			case 5: d.X = 5; return;  // ADC
			case 6: d.X = 6; return;  // SBC
			case 8: d.X = 8; d.F = 1; return;   // TST
			// RSB from Rs with immediate 0 gives Rd = 0 - Rs.
			case 9: d.Op = Op.DpImm; d.X = 3; d.Rn = rs; d.Imm = 0; return;  // RSB (rn = 0)
			case 10: d.Op = Op.CmpReg; d.Rn = rd; d.F = 0; return;
			case 11: d.X = 11; d.F = 1; return;  // CMN
			case 12: d.X = 12; return;  //ORR
			// MUL multiplies Rs by Rd into Rd.
			case 13: d.Op = Op.Mul; d.Rn = rs; d.Rm = rd; return;
			case 14: d.X = 14; return;    // BIC
			default: d.X = 15; return;    // MVN
		}
	}

	static void SpecialData(uint h, ref DOp d)
	{
		uint op2 = (h >> 6) & 0xF;
		// Rd takes bit 7 as its top bit over bits 0–2, so it reaches r8–r15; Rm is the full 4-bit
		// field at bits 3–6.
		byte rd = (byte)((h >> 4 & 8) | (h & 7));
		byte rm = (byte)((h >> 3) & 0xF);
		// ADD into r15 takes the general DpRegImm ADD (X 4) instead of AddReg, as MOV into r15
		// does below.
		if ((op2 & 0xC) == 0) { d.Rd = rd; d.Rn = rd; d.Rm = rm; if (rd == 15) { d.Op = Op.DpRegImm; d.X = 4; d.Sh = 0; } else d.Op = Op.AddReg; return; } // ADD
		if (op2 == 4) { Undefined(h, 0, ref d); return; }
		// op2 5, 6 and 7 are CMP; 0–3 were taken by ADD above.
		if (op2 == 5 || (op2 & 14) == 6) { d.Op = Op.CmpReg; d.Rn = rd; d.Rm = rm; return; } // CMP
		if ((op2 & 0xC) == 8) {
			d.Rd = rd; d.Rm = rm;
			if (rd == 15) { d.Op = Op.DpRegImm; d.X = 13; d.Sh = 0; } else d.Op = Op.MovReg; // MOV
			return;
		}
		d.Rm = rm;
		// Remaining op2 12 and 13 are BX, 14 and 15 BLX.
		d.Op = (op2 & 14) == 12 ? Op.Bx : Op.BlxReg; // op2=1x: BX;BLX
	}

	static void LoadStore16(uint h, ref DOp d)
	{
		// formats: load or store, register offset, immediate offset (word, byte, halfword), SP-relative.
		uint f = h >> 12, l = (h >> 9) & 7;
		byte rd = (byte)(h & 7), rn = (byte)((h >> 3) & 7);
		// All forms default to F 12: offset added before access, no writeback.
		d.Rd = rd; d.Rn = rn; d.F = 12;
		uint im5 = (h >> 6) & 31;
		switch (f) {
			case 5:
				// Register-offset group: l (bits 9–11) lists the eight loads and stores in
				// encoding order.
				d.Rm = (byte)((h >> 6) & 7); d.Sh = 0;
				switch (l) {
					case 0: d.Op = Op.StrReg; break;
					case 1: d.Op = Op.StrhReg; break;
					case 2: d.Op = Op.StrbReg; break;
					case 3: d.Op = Op.LdrsbReg; break;
					case 4: d.Op = Op.LdrReg; break;
					case 5: d.Op = Op.LdrhReg; break;
					case 6: d.Op = Op.LdrbReg; break;
					default: d.Op = Op.LdrshReg; break;
				}
				return;
			// Bit 11 (l & 4) selects load; imm5 is scaled by access size, ×4 word, ×1 byte, ×2
			// halfword. Example imm5 5 gives 20, 5, 10.
			case 6: d.Op = (l & 4) != 0 ? Op.LdrImm : Op.StrImm; d.Imm = im5 * 4; return;
			case 7: d.Op = (l & 4) != 0 ? Op.LdrbImm : Op.StrbImm; d.Imm = im5; return;
			case 8: d.Op = (l & 4) != 0 ? Op.LdrhImm : Op.StrhImm; d.Imm = im5 * 2; return;
			// f 9 is the SP-relative word access with Rd from bits 8–10 and imm8 × 4.
			default: d.Op = (l & 4) != 0 ? Op.LdrImm : Op.StrImm; d.Rd = (byte)((h >> 8) & 7); d.Rn = 13; d.Imm = (h & 0xFF) * 4; return;
		}
	}

	static void Misc16(uint pc, uint h, ref DOp d)
	{
		// code holds bits 5–11; the masks compare its upper bits to choose a subgroup.
		uint code = (h >> 5) & 0x7F;
		// ADD SP uses imm7 × 4; SUB SP below stores the negated offset so both run as AddImm.
		// Example imm7 4: +16, or 0xFFFFFFF0 for SUB.
		if ((code & ~3u) == 0) { d.Op = Op.AddImm; d.Rd = d.Rn = 13; d.Imm = (h & 0x7F) * 4; return; }
		if ((code & ~3u) == 4) { d.Op = Op.AddImm; d.Rd = d.Rn = 13; d.Imm = 0 - (h & 0x7F) * 4; return; }
		if ((h & 0x500) == 0x100) {
			// Bit 11 picks CBNZ; the offset i:imm5:0 is zero-extended, so targets lie 0–126 bytes
			// past pc+4.
			d.Op = (h & 0x800) != 0 ? Op.Cbnz : Op.Cbz; d.Rn = (byte)(h & 7);
			d.Imm = pc + 4 + (((h >> 9) & 1) << 6 | ((h >> 3) & 0x1F) << 1);
			return;
		}
		if ((code & ~7u) == 0x10) { // sign/zero extend
			uint op = (code >> 1) & 3;
			d.Op = Op.Extend; d.Rd = (byte)(h & 7); d.Rm = (byte)((h >> 3) & 7); d.Rn = 16;
			// X numbers the extend 3 SXTH, 2 SXTB, 1 UXTH, 0 UXTB, matching DpRegister; Rn 16
			// means no add.
			d.X = op == 0 ? (byte)3 : op == 1 ? (byte)2 : op == 2 ? (byte)1 : (byte)0;
			return;
		}
		// PUSH: bit 8 adds r14 (bit 14) to the list; X 3 is the value LoadStoreMultiple gives its
		// op 2 form, with writeback to SP.
		if ((code & ~15u) == 0x20) { d.Op = Op.Stm; d.Rn = 13; d.Imm = (h & 0xFF) | ((h & 0x100) != 0 ? (1u << 14) : 0); d.X = 3; d.F = 16; if (d.Imm == 0) Undefined(h, 0, ref d); return; } // PUSH
		if ((code & ~7u) == 0x50) {
			uint op = (code >> 1) & 3;
			d.Rd = (byte)(h & 7); d.Rm = (byte)((h >> 3) & 7);
			// op 2 is undefined.
			if (op == 0) { d.Op = Op.Rev; return; }
			if (op == 1) { d.Op = Op.Rev16; return; }
			if (op == 3) { d.Op = Op.Revsh; return; }
			Undefined(h, 0, ref d); return;
		}
		// POP: bit 8 adds r15 (bit 15); increment-after with writeback.
		if ((code & ~15u) == 0x60) { d.Op = Op.Ldm; d.Rn = 13; d.Imm = (h & 0xFF) | ((h & 0x100) != 0 ? (1u << 15) : 0); d.X = 0; d.F = 16; if (d.Imm == 0) Undefined(h, 0, ref d); return; } // POP
		if ((code & ~7u) == 0x70) { d.Op = Op.Bkpt; d.Imm = h & 0xFF; return; }
		if ((code & ~7u) == 0x78) {
			// A nonzero mask means IT, keeping firstcond and mask in Imm; mask 0 is a hint, and
			// every hint decodes as NOP.
			if ((h & 15) != 0) { d.Op = Op.It; d.Imm = h & 0xFF; return; }
			d.Op = Op.Nop; return;
		}
		Undefined(h, 0, ref d);
	}

	public static void Decode32(uint pc, uint hw1, uint hw2, ref DOp d)
	{
		d = default;
		d.Size = 4; d.Cond = 14;
		// op1 is hw1 bits 11–12 and op2 bits 4–10; op1 1 and 2 have their own groups and other
		// values fall to the tests below.
		uint op1 = (hw1 >> 11) & 3;
		uint op2 = (hw1 >> 4) & 0x7F;
		if (op1 == 1) {
			if ((op2 & 0x64) == 0) { LoadStoreMultiple(hw1, hw2, ref d); return; }
			if ((op2 & 0x64) == 0x04) { DualExclusiveTable(pc, hw1, hw2, ref d); return; }
			if ((op2 & 0x60) == 0x20) { DpShiftedReg(hw1, hw2, ref d); return; }
			Coprocessor(pc, hw1, hw2, ref d); return;
		}
		if (op1 == 2) {
			if ((hw2 & 0x8000) != 0) { BranchMisc(pc, hw1, hw2, ref d); return; }
			if ((op2 & 0x20) == 0) { DpModifiedImm(hw1, hw2, ref d); return; }
			DpPlainImm(pc, hw1, hw2, ref d); return;
		}
		if ((op2 & 0x71) == 0) { StoreSingle(hw1, hw2, ref d); return; }
		if ((op2 & 0x67) == 0x01 || (op2 & 0x67) == 0x03 || (op2 & 0x67) == 0x05) { LoadSingle(pc, hw1, hw2, ref d); return; }
		// Repacks the pair into one word: a fixed prefix, hw1's low byte at bits 16–23 and hw2 in
		// the low half, for NeonDecode.
		if ((op2 & 0x71) == 0x10) { NeonDecode.LoadStore(0xF4000000 | ((hw1 & 0xFF) << 16) | hw2, ref d); return; }
		if ((op2 & 0x70) == 0x20) { DpRegister(hw1, hw2, ref d); return; }
		if ((op2 & 0x78) == 0x30) { Multiply(hw1, hw2, ref d); return; }
		if ((op2 & 0x78) == 0x38) { LongMultiply(hw1, hw2, ref d); return; }
		if ((op2 & 0x40) != 0) { Coprocessor(pc, hw1, hw2, ref d); return; }
		Undefined(hw1, hw2, ref d);
	}

	static void LoadStoreMultiple(uint hw1, uint hw2, ref DOp d)
	{
		// op (bits 7–8) 1 becomes X 0, increment-after, and 2 becomes X 3; 0 and 3 are undefined.
		uint op = (hw1 >> 7) & 3;
		bool ld = (hw1 & 0x10) != 0, wb = (hw1 & 0x20) != 0;
		if (op == 0 || op == 3) { Undefined(hw1, hw2, ref d); return; }
		d.Op = ld ? Op.Ldm : Op.Stm; d.Rn = (byte)(hw1 & 15);
		d.Imm = hw2 & 0xFFFF; d.X = (byte)(op == 1 ? 0 : 3);
		if (wb) d.F |= 16;
		if (d.Imm == 0) Undefined(hw1, hw2, ref d);
	}

	static void DualExclusiveTable(uint pc, uint hw1, uint hw2, ref DOp d)
	{
		// s1 (bits 7–8) and s2 (bits 4–5) split the group; sub (hw2 bits 4–7) picks the byte,
		// halfword, doubleword and table forms.
		uint s1 = (hw1 >> 7) & 3, s2 = (hw1 >> 4) & 3;
		uint sub = (hw2 >> 4) & 15;
		byte rn = (byte)(hw1 & 15);
		byte rt = (byte)(hw2 >> 12), rt2 = (byte)((hw2 >> 8) & 15), rd = (byte)(hw2 & 15);
		d.Rn = rn;
		// STREX/LDREX offsets are imm8 × 4; STREX also keeps hw2 bits 8–11 in Ra.
		if (s1 == 0 && s2 == 0) { d.Op = Op.Strex; d.Rd = rt; d.Ra = rt2; d.Imm = (hw2 & 0xFF) * 4; return; }
		if (s1 == 0 && s2 == 1) { d.Op = Op.Ldrex; d.Rd = rt; d.Imm = (hw2 & 0xFF) * 4; return; }
		if ((s1 & 2) != 0 || (s2 & 2) != 0) { // load/store dual
			bool l = (s2 & 1) != 0;
			bool pre = (hw1 & 0x100) != 0, add = (hw1 & 0x80) != 0, wb = (hw1 & 0x20) != 0;
			d.Op = l ? Op.LdrdImm : Op.StrdImm; d.Rd = rt; d.Ra = rt2; d.Imm = (hw2 & 0xFF) * 4;
			if (pre) d.F |= 4;
			if (add) d.F |= 8;
			if (wb || !pre) d.F |= 16;
			// LDRD from PC, pre-indexed without writeback, becomes a literal: absolute address, Rn
			// 16, and F reset to 12.
			if (rn == 15 && l && pre && !wb) { d.Imm = add ? AlignPc(pc) + d.Imm : AlignPc(pc) - d.Imm; d.Rn = 16; d.F = 12; }
			return;
		}
		if (s1 == 1 && s2 == 0) {
			// Ra takes hw2's low nibble; STREXD also records the second register in Rm.
			d.Rd = rt; d.Ra = rd;
			switch (sub) {
				case 4: d.Op = Op.Strexb; return;
				case 5: d.Op = Op.Strexh; return;
				case 7: d.Op = Op.Strexd; d.Rm = rt2; return;
				default: Undefined(hw1, hw2, ref d); return;
			}
		}
		if (s1 == 1 && s2 == 1) {
			switch (sub) {
				// TBB/TBH: Rn is the table base and Rm the index register.
				case 0: d.Op = Op.Tbb; d.Rm = rd; return;
				case 1: d.Op = Op.Tbh; d.Rm = rd; return;
				case 4: d.Op = Op.Ldrexb; d.Rd = rt; return;
				case 5: d.Op = Op.Ldrexh; d.Rd = rt; return;
				case 7: d.Op = Op.Ldrexd; d.Rd = rt; d.Ra = rt2; return;
				default: break;
			}
		}
		Undefined(hw1, hw2, ref d);
	}

	/*DP operand values stay the same across T16/T32/A32; only the mnemonic numbering gets remapped.*/
	static bool MapDp(uint op, bool s, ref byte rd, ref byte rn, out byte alu)
	{
		// Maps the Thumb-2 op field to A32 numbering in alu, with 16 for ORN, and returns false
		// for unallocated ops. With S and Rd 15, AND, EOR, ADD and SUB become TST, TEQ, CMN and
		// CMP and Rd becomes 16; ORR/ORN with Rn 15 become MOV/MVN and Rn becomes 16. Example op
		// 2, rn 15: alu 13, rn 16.
		alu = 0;
		switch (op) {
			case 0: alu = rd == 15 && s ? (byte)8 : (byte)0; break; // AND/TST
			case 1: alu = 14; break; // BIC
			case 2: alu = rn == 15 ? (byte)13 : (byte)12; break; // mov/orr
			case 3: alu = rn == 15 ? (byte)15 : (byte)16; break; // mvn/orn
			case 4: alu = rd == 15 && s ? (byte)9 : (byte)1; break; // EOR/TEQ
			case 8: alu = rd == 15 && s ? (byte)11 : (byte)4; break; // add/cmn
			case 10: alu = 5; break; // adc
			case 11: alu = 6; break; // sbc
			case 13: alu = rd == 15 && s ? (byte)10 : (byte)2; break; // subs/cmp
			case 14: alu = 3; break; // rsb
			default: return false;
		}
		if (alu == 13 || alu == 15) rn = 16;
		if (alu == 8 || alu == 9 || alu == 11 || alu == 10) rd = 16;
		return true;
	}

	static void DpShiftedReg(uint hw1, uint hw2, ref DOp d)
	{
		uint op = (hw1 >> 5) & 15;
		bool s = (hw1 & 16) != 0;
		byte rd = (byte)((hw2 >> 8) & 15), rn = (byte)(hw1 & 15), x;
		if (!MapDp(op, s, ref rd, ref rn, out x)) { Undefined(hw1, hw2, ref d); return; }
		// im5 joins imm3 (hw2 bits 12–14) over imm2 (bits 6–7). Example imm3 5, imm2 2 gives 22.
		uint im5 = ((hw2 >> 12) << 2 & 0x1C) | ((hw2 >> 6) & 3);
		A32.ImmShift((hw2 >> 4) & 3, im5, out byte st, out byte am);
		d.X = x; d.Rd = rd; d.Rn = rn; d.Rm = (byte)(hw2 & 15); d.Sh = st; d.Amt = am;
		if (s) d.F |= 1;
		// plain means type 0, amount 0; only then, without S and with Rd below 15, do MOV, ADD and
		// SUB use the shortcut ops.
		bool plain = st == 0 && am == 0;
		if (plain && !s && rd < 15) {
			if (x == 13) { d.Op = Op.MovReg; return; }
			if (x == 4) { d.Op = Op.AddReg; return; }
			if (x == 2) { d.Op = Op.SubReg; return; }
		}
		// CMP uses CmpReg whenever Rm is unshifted, whatever S is.
		if (plain && x == 10) { d.Op = Op.CmpReg; return; }
		d.Op = Op.DpRegImm;
	}

	static uint ExpandImm(uint imm12, out uint carry)
	{
		carry = 0;
		// Top two bits clear: bits 8–9 choose a repeat pattern of the byte and carry stays 0.
		// Example 0x1AB gives 0x00AB00AB.
		if ((imm12 & 0xC00) == 0) {
			uint b = imm12 & 0xFF;
			return ((imm12 >> 8) & 3) switch {
				0 => b,
				1 => b << 16 | b,
				2 => b << 24 | b << 8,
				_ => b << 24 | b << 16 | b << 8 | b
			};
		}
		// Otherwise 1 prefixed to the low 7 bits is rotated right by bits 7–11. Example 0x47F:
		// 0xFF ror 8 = 0xFF000000, bit 31 set, so carry 2; clear gives 1.
		uint v = A32.Ror(0x80 | (imm12 & 0x7F), (int)(imm12 >>> 7 & 31));
		carry = (v >> 31) != 0 ? 2u : 1u;
		return v;
	}

	static void DpModifiedImm(uint hw1, uint hw2, ref DOp d)
	{
		uint op = (hw1 >> 5) & 15;
		bool s = (hw1 & 16) != 0;
		byte rd = (byte)((hw2 >> 8) & 15), rn = (byte)(hw1 & 15), x;
		if (!MapDp(op, s, ref rd, ref rn, out x)) { Undefined(hw1, hw2, ref d); return; }
		// The 12-bit field is i (hw1 bit 10 to bit 11), imm3 (hw2 bits 12–14 to 8–10) and imm8;
		// Imm2 keeps the carry code.
		uint imm = ExpandImm(((hw1 & 0x400) << 1) | ((hw2 >> 4) & 0x700) | (hw2 & 0xFF), out uint c);
		d.X = x; d.Rd = rd; d.Rn = rn; d.Imm = imm; d.Imm2 = c;
		if (s) d.F |= 1;
		if (!s && rd < 15) {
			if (x == 13) { d.Op = Op.MovImm; return; }   // mov
			// MVN and SUB reuse MovImm and AddImm by inverting or negating the immediate.
			if (x == 15) { d.Op = Op.MovImm; d.Imm = ~imm; return; } // mvn
			if (x == 4) { d.Op = Op.AddImm; return; }   // add
			if (x == 2) { d.Op = Op.AddImm; d.Imm = 0 - imm; return; } // sub
		}
		if (x == 10) { d.Op = Op.CmpImm; return; }
		d.Op = Op.DpImm;
	}

	static void DpPlainImm(uint pc, uint hw1, uint hw2, ref DOp d)
	{
		// op is hw1 bits 4–8; imm12 is i:imm3:imm8 and imm5 is imm3:imm2, used as shift amount or
		// bit position.
		uint op = (hw1 >> 4) & 31;
		byte rn = (byte)(hw1 & 15), rd = (byte)((hw2 >> 8) & 15);
		uint imm8 = hw2 & 0xFF, im3 = (hw2 >> 12) & 7;
		uint imm12 = ((hw1 >> 10) & 1) << 11 | im3 << 8 | imm8;
		uint imm5 = im3 << 2 | ((hw2 >> 6) & 3);
		d.Rd = rd;
		switch (op) {
			case 0: case 10:
				if (rn == 15) {
					d.Op = Op.MovImm;
					// ADDW/SUBW on PC is ADR, so the address is computed now.
					d.Imm = op == 0 ? AlignPc(pc) + imm12 : AlignPc(pc) - imm12;
					return;
				}
				d.Op = Op.AddImm; d.Rn = rn; d.Imm = op == 0 ? imm12 : 0 - imm12;
				return;
			// imm4 from hw1 bits 0–3 forms the top of the 16-bit value.
			case 4: d.Op = Op.Movw; d.Imm = ((hw1 & 15) << 12) | imm12; return;
			case 12: d.Op = Op.Movt; d.Imm = ((hw1 & 15) << 12) | imm12; return;
			case 16: case 18: case 24: case 26: {
				bool signed = op < 24;
				// Ops 18 and 26 with no shift are the 16-bit saturating forms, left undefined
				// here.
				if ((op == 18 || op == 26) && imm5 == 0) { Undefined(hw1, hw2, ref d); return; }
				// sat-shift opcode
				uint width = hw2 & 31;
				d.Op = signed ? Op.Ssat : Op.Usat;
				// X is the saturation bit count, width + 1 when signed; hw1 bit 5 picks shift type
				// 0 or 2.
				d.X = (byte)(signed ? width + 1 : width); d.Rn = rn;
				A32.ImmShift((hw1 >> 5 & 1) * 2, imm5, out d.Sh, out d.Amt);
				return;
			}
			case 20: case 28:
				d.Op = op == 20 ? Op.Sbfx : Op.Ubfx; d.Rn = rn;
				// X is the lsb and Y the width; the field must end by bit 31. Example lsb 28:
				// width-1 3 passes, 4 reaches 32 and is undefined.
				d.X = (byte)imm5; d.Y = (byte)((hw2 & 31) + 1);
				if (imm5 + (hw2 & 31) > 31) Undefined(hw1, hw2, ref d);
				return;
			case 22: {
				uint lsb = hw2 & 31;
				// hw2 & 31 is the msb and Rn 15 selects BFC; Imm is the mask from bit imm5 up to
				// it, and 1UL keeps a 32-bit shift valid. Example imm5 4, msb 7: 0xF0; imm5 0, msb
				// 31: 0xFFFFFFFF.
				d.Op = rn == 15 ? Op.Bfc : Op.Bfi; d.Rn = rn;
				d.X = (byte)imm5;
				if (lsb < imm5) { Undefined(hw1, hw2, ref d); return; }
				d.Imm = (uint)(((1UL << ((int)(lsb - imm5) + 1)) - 1UL) << (int)imm5);
				return;
			}
		}
		Undefined(hw1, hw2, ref d);
	}

	static void BranchMisc(uint pc, uint hw1, uint hw2, ref DOp d)
	{
		// fl is hw2 bits 12–14; bits 12 and 14 both clear mean conditional branch or control,
		// otherwise B.W, BLX or BL.
		uint fl = (hw2 >> 12) & 7;
		uint src = (hw1 >> 4) & 0x7F;
		uint S = (hw1 >> 10) & 1, J1 = (hw2 >> 13) & 1, J2 = (hw2 >> 11) & 1;
		if ((fl & 5) == 0) {
			// bcond or system instructions
			if ((src & 0x38) != 0x38) {
				// S:J2:J1:imm6:imm11:0 is 21 bits; shifting up 11 and arithmetically back
				// sign-extends it to about ±1 MB.
				uint cimm = S << 20 | J2 << 19 | J1 << 18 | (hw1 & 63) << 12 | (hw2 & 0x7FF) << 1;
				d.Op = Op.B; d.Cond = (byte)((hw1 >> 6) & 15);
				d.Imm = pc + 4 + (uint)((int)(cimm << 11) >> 11);
				return;
			}
			if (src == 58 /*0b111010*/) { // hints
				// Any hint with bits 8–10 clear decodes as NOP, whatever its hint number.
				if ((hw2 & 0x700) == 0) d.Op = Op.Nop;
				else Undefined(hw1, hw2, ref d);
				return;
			}
			if (src == 59 /*0b111011*/) { // barriers
				uint pmask = (hw2 >> 4) & 0xF;
				if (pmask == 2) { d.Op = Op.Clrex; return; }
				// Option 2 is CLREX; 4 to 6 decode as NOP.
				if (pmask is >= 4 and <= 6) { d.Op = Op.Nop; return; }
			}
			Undefined(hw1, hw2, ref d); return; // smc, udf
		}
		// I1 and I2 are NOT(J xor S); the 25-bit offset is shifted up 7 and arithmetically back to
		// sign-extend it.
		uint i1 = ~(J1 ^ S) & 1, i2 = ~(J2 ^ S) & 1;
		uint imm = (S << 24 | i1 << 23 | i2 << 22 | (hw1 & 0x3FF) << 12 | (hw2 & 0x7FF) << 1) << 7;
		int simm = (int)imm >> 7; // sign-extended
		if ((fl & 5) == 1) { d.Op = Op.B; d.Imm = pc + 4 + (uint)simm; return; }     // B.W
		if ((fl & 5) == 4) {                               // BLX
			// BLX with bit 0 set is undefined; its target starts from the word-aligned PC.
			if ((hw2 & 1) != 0) { Undefined(hw1, hw2, ref d); return; }
			d.Op = Op.BlxImm; d.Imm = AlignPc(pc) + (uint)simm; return;
		}
		d.Op = Op.Bl; d.Imm = pc + 4 + (uint)simm; // BL
	}

	static void StoreSingle(uint hw1, uint hw2, ref DOp d)
	{
		// size is hw1 bits 5–7: bit 2 picks the 12-bit immediate form, s the access size, and s 3
		// is undefined.
		uint size = (hw1 >> 5) & 7, s = size & 3;
		if (s == 3) { Undefined(hw1, hw2, ref d); return; }
		d.Rn = (byte)(hw1 & 15); d.Rd = (byte)(hw2 >> 12);
		if ((size & 4) != 0) { // store imm 12
			d.Op = s == 0 ? Op.StrbImm : s == 1 ? Op.StrhImm : Op.StrImm;
			d.Imm = hw2 & 0xFFF; d.F = 12;
		} else if ((hw2 & 0x800) != 0) { // immediate format
			d.Op = s == 0 ? Op.StrbImm : s == 1 ? Op.StrhImm : Op.StrImm;
			d.Imm = hw2 & 0xFF;
			// P, U and W set F bits 4, 8 and 16, writeback also for post-indexing; P and W both
			// clear is undefined.
			bool P = (hw2 & 0x400) != 0, U = (hw2 & 0x200) != 0, W = (hw2 & 0x100) != 0;
			if (!P && !W) { Undefined(hw1, hw2, ref d); return; }
			if (P) d.F |= 4; if (U) d.F |= 8; if (W || !P) d.F |= 16;
		} else if ((hw2 & 0xFC0) == 0) {
			d.Op = s == 0 ? Op.StrbReg : s == 1 ? Op.StrhReg : Op.StrReg;
			d.Rm = (byte)(hw2 & 15); d.Sh = 0; d.Amt = (byte)((hw2 >> 4) & 3); d.F = 12;
		} else {
			Undefined(hw1, hw2, ref d);
		}
		// A PC base is undefined for every store form, checked after the op was set.
		if (d.Rn == 15) Undefined(hw1, hw2, ref d);
	}

	static void LoadSingle(uint pc, uint hw1, uint hw2, ref DOp d)
	{
		// signed is hw1 bit 8; lit is bit 7, read as add/subtract for a PC base and otherwise as
		// the 12-bit immediate form.
		bool signed = (hw1 & 0x100) != 0, lit = (hw1 & 0x80) != 0;
		uint size = (hw1 >> 5) & 3;
		byte rn = (byte)(hw1 & 15), rt = (byte)((hw2 >> 12));
		if (size == 3 || (signed && size == 2)) { Undefined(hw1, hw2, ref d); return; }
		// A non-word load into r15 is a preload hint, taken as NOP.
		if (rt == 15 && size != 2) { d.Op = Op.Nop; return; } // preload hints
		bool reg = false;
		d.Rd = rt; d.Rn = rn;
		// A PC base is checked before the other forms and resolved now, adding or subtracting
		// imm12 by lit.
		if (rn == 15) {
			uint off = hw2 & 0xFFF;
			d.Imm = lit ? AlignPc(pc) + off : AlignPc(pc) - off;
			d.Rn = 16; d.F = 12;
		} else if (lit) { d.Imm = hw2 & 0xFFF; d.F = 12; }
		else if ((hw2 & 0x800) != 0) {
			d.Imm = hw2 & 0xFF;
			bool P = (hw2 & 0x400) != 0, U = (hw2 & 0x200) != 0, W = (hw2 & 0x100) != 0;
			if (!P && !W) { Undefined(hw1, hw2, ref d); return; }
			if (P) d.F |= 4; if (U) d.F |= 8; if (W || !P) d.F |= 16;
		} else if ((hw2 & 0xFC0) == 0) {
			reg = true;
			d.Rm = (byte)(hw2 & 15); d.Sh = 0; d.Amt = (byte)((hw2 >> 4) & 3); d.F = 12;
		} else {
			Undefined(hw1, hw2, ref d); return;
		}
		if (size == 0) d.Op = signed ? (reg ? Op.LdrsbReg : Op.LdrsbImm) : (reg ? Op.LdrbReg : Op.LdrbImm);
		else if (size == 1) d.Op = signed ? (reg ? Op.LdrshReg : Op.LdrshImm) : (reg ? Op.LdrhReg : Op.LdrhImm);
		else d.Op = reg ? Op.LdrReg : Op.LdrImm;
	}

	static void DpRegister(uint hw1, uint hw2, ref DOp d)
	{
		uint op1 = (hw1 >> 4) & 15, op2 = (hw2 >> 4) & 15;
		byte rn = (byte)(hw1 & 15), rd = (byte)((hw2 >> 8) & 15), rm = (byte)(hw2 & 15);
		// Every form here needs hw2 bits 12–15 all set.
		if ((hw2 & 0xF000) != 0xF000) { Undefined(hw1, hw2, ref d); return; }
		d.Rd = rd;
		// Register shift: Rm holds the value (Rn field), Ra the amount; op1 bits 1–2 give the type
		// and bit 0 is S.
		if ((op1 & 8) == 0 && op2 == 0) {
			// logical shift: lsl/lsr/asr/ror
			d.Op = Op.DpRegReg; d.X = 13; d.Rm = rn; d.Ra = rm; d.Sh = (byte)((op1 >> 1) & 3);
			if ((op1 & 1) != 0) d.F |= 1;
			return;
		}
		// op1 maps to Misc16's X extend numbering; Rn 15 becomes 16 for no add, and rotation is 0,
		// 8, 16 or 24.
		if ((op1 & 8) == 0 && (op2 & 8) != 0) {
			// sign- or zero-extend (and add)
			int x = op1 switch { 0 => 3, 1 => 1, 2 => 5, 3 => 4, 4 => 2, 5 => 0, _ => -1 };
			if (x < 0) { Undefined(hw1, hw2, ref d); return; }
			d.Op = Op.Extend; d.X = (byte)x; d.Rn = rn == 15 ? (byte)16 : rn; d.Rm = rm; d.Amt = (byte)(((hw2 >> 4) & 3) * 8);
			return;
		}
		if ((op2 & 12) == 8 && (op1 & 12) == 8) {
			// Only m 1 (REV, REV16, RBIT, REVSH) and m 3 with h 0 (CLZ) decode.
			uint m = op1 & 3, h = op2 & 3;
			d.Rm = rm;
			if (m == 1 && h == 0) { d.Op = Op.Rev; return; }
			if (m == 1 && h == 1) { d.Op = Op.Rev16; return; }
			if (m == 1 && h == 2) { d.Op = Op.Rbit; return; }
			if (m == 1 && h == 3) { d.Op = Op.Revsh; return; }
			if (m == 3 && h == 0) { d.Op = Op.Clz; return; }
		}
		Undefined(hw1, hw2, ref d);
	}

	static void Multiply(uint hw1, uint hw2, ref DOp d)
	{
		uint A = (hw1 >> 4) & 7, B = (hw2 >> 4) & 3;
		byte rn = (byte)(hw1 & 15), ra = (byte)((hw2 >> 12) & 15), rd = (byte)((hw2 >> 8) & 15), rm = (byte)(hw2 & 15);
		d.Rd = rd; d.Rn = rn; d.Rm = rm; d.Ra = ra;
		// Ra 15 selects the non-accumulating form.
		if (A == 0 && B == 0) { d.Op = ra == 15 ? Op.Mul : Op.Mla; return; }
		if (A == 0 && B == 1) { d.Op = Op.Mls; return; }
		// X and Y pick top or bottom halves of Rn and Rm.
		if (A == 1) { d.Op = ra == 15 ? Op.Smulxy : Op.Smlaxy; d.X = (byte)((hw2 >> 5) & 1); d.Y = (byte)((hw2 >> 4) & 1); return; }
		if (A == 3 && (B & 2) == 0) { d.Op = ra == 15 ? Op.Smulwy : Op.Smlawy; d.Y = (byte)((hw2 >> 4) & 1); return; }
		Undefined(hw1, hw2, ref d);
	}

	static void LongMultiply(uint hw1, uint hw2, ref DOp d)
	{
		uint A = (hw1 >> 4) & 7, B = (hw2 >> 4) & 15;
		d.Rn = (byte)(hw1 & 15); d.Rm = (byte)(hw2 & 15);
		// Rd takes the low-result field (bits 12–15), Ra the high (bits 8–11); only B 0 with even
		// A decodes.
		d.Rd = (byte)((hw2 >> 12) & 15); d.Ra = (byte)((hw2 >> 8) & 15);
		if (B == 0) switch (A) {
			case 0: d.Op = Op.Smull; return;
			case 2: d.Op = Op.Umull; return;
			case 4: d.Op = Op.Smlal; return;
			case 6: d.Op = Op.Umlal; return;
		}
		Undefined(hw1, hw2, ref d);
	}

	static void Coprocessor(uint pc, uint hw1, uint hw2, ref DOp d)
	{
		// This hw1 pattern goes to Advanced SIMD data processing, with hw1 bit 12 moved to bit 24.
		if ((hw1 & 0xEF00) == 0xEF00) { // advanced simd data-processing
			NeonDecode.DataProc(0xF2000000 | (((hw1 >> 12) & 1) << 24) | ((hw1 & 0xFF) << 16) | hw2, ref d);
			return;
		}
		uint cp = (hw2 >> 8) & 15;
		// Otherwise only coprocessors 10 and 11 with hw1 bit 12 clear continue.
		if ((hw1 & 0x1000) != 0 || (cp & 14) != 10) { Undefined(hw1, hw2, ref d); return; }
		// w has 14 in the top nibble, matching the default Cond; op1 is its bits 20–25.
		uint w = 0xE0000000 | ((hw1 & 0xFFF) << 16) | hw2;
		uint op1 = (w >> 20) & 0x3F;
		if ((op1 & 0x30) == 0x30) { Undefined(hw1, hw2, ref d); return; }
		// op1 0xxxxx are loads and stores, 00010x two-register transfers; 10xxxx splits on bit 4
		// into data processing and register transfers.
		if ((op1 & 0x20) == 0) {
			if ((op1 & 0x3E) == 0) { Undefined(hw1, hw2, ref d); return; }
			if ((op1 & 0x3E) == 4) { VfpDecode.Transfer64(w, ref d); return; }
			VfpDecode.LoadStore(AlignPc(pc), w, ref d); return;
		}
		if ((w & 0x10) == 0) VfpDecode.DataProc(w, ref d);
		else VfpDecode.Transfer(w, ref d);
	}
}
