/*
 * Parses a little-endian ARM ELF32 shared library into a flat byte image indexed by virtual
 * address, plus tables of its exported and imported dynamic symbols, relocation records, init/fini
 * pointers and unwind-index location. Parse copies the PT_LOAD segments first, then reads the
 * dynamic table, symbols and relocations from that copied image rather than from the file offsets.
 * Relocate applies the relocations to a clone, so one parsed image can be placed at any base.
 * Inputs outside the supported subset, such as RELA tables or DT_INIT, throw GuestFault.
 */
using System;
using System.Collections.Generic;

namespace SwfaEngine;

/// <summary>
/// Parsed ELF32 / relocated image. Relocation here = add base for R_ARM_RELATIVE, bind GLOB_DAT/JUMP_SLOT to the
/// resolver and add the resolved address for ABS32.
/// </summary>
public sealed class ElfImage
{
    /// <summary>
    /// Relocate never writes this array; it patches a clone, so these bytes keep their base-0
    /// values.
    /// </summary>
    public byte[] Image;                                  // memory-layout image, relocations applied, base 0
    /// <summary>
    /// Highest PT_LOAD end rounded up to a 4096-byte page.
    /// </summary>
    public uint Size;
    /// <summary>
    /// Values are st_value, an offset from base 0; callers add the load base.
    /// </summary>
    public readonly Dictionary<string, uint> Exports = new();
    public readonly Dictionary<string, uint> ExportSizes = new();
    /// <summary>
    /// Keyed by name; filled from symbols whose section index is 0 (undefined).
    /// </summary>
    public readonly Dictionary<string, Import> Imports = new();
    public readonly List<uint> Relative = new(); // RELATIVE r_offset (add base)
    public readonly List<Reloc> Symbolic = new(); // symbolic (name, ...)
    public readonly List<uint> InitArray = new(), FiniArray = new();
    public uint ExidxAddr, ExidxSize;
    public uint PhOff, PhNum;                              // program headers

    /// <summary>
    /// IsObject is true for STT_OBJECT (type 1) and Weak for STB_WEAK (bind 2).
    /// </summary>
    public sealed class Import { public string Name; public bool IsObject; public bool Weak; }
    public struct Reloc { public uint Offset; public int Type; public string Name; }

    public const int R_ARM_ABS32 = 2, R_ARM_GLOB_DAT = 21, R_ARM_JUMP_SLOT = 22, R_ARM_RELATIVE = 23;

    static uint U32(byte[] b, uint o) => BitConverter.ToUInt32(b, (int)o);
    static ushort U16(byte[] b, uint o) => BitConverter.ToUInt16(b, (int)o);

    public static ElfImage Parse(byte[] raw)
    {
        // 52 is the ELF32 header size; the next checks are the four magic bytes.
        if (raw.Length < 52 || raw[0] != 0x7F || raw[1] != 'E' || raw[2] != 'L' || raw[3] != 'F')
            throw new GuestFault("not an ELF file");
        // EI_CLASS 1 means 32-bit and EI_DATA 1 means little-endian.
        if (raw[4] != 1 || raw[5] != 1) throw new GuestFault("not a little-endian ELF32 file");
        if (U16(raw, 18) != 40) throw new GuestFault("not an ARM library (e_machine != EM_ARM)");

        var img = new ElfImage();
        uint phoff = U32(raw, 28), shoff = U32(raw, 32);
        uint phent = U16(raw, 42), phnum = U16(raw, 44), shent = U16(raw, 46), shnum = U16(raw, 48);
        img.PhOff = phoff; img.PhNum = phnum;

        // Segments.
        uint maxEnd = 0, dynAddr = 0;
        for (uint i = 0; i < phnum; i++)
        {
            uint ph = phoff + i * phent;
            uint type = U32(raw, ph), vaddr = U32(raw, ph + 8), memsz = U32(raw, ph + 20);
            if (type == PT_LOAD) maxEnd = Math.Max(maxEnd, vaddr + memsz);
            else if (type == PT_DYNAMIC) dynAddr = vaddr;
            else if (type == PT_ARM_EXIDX) { img.ExidxAddr = vaddr; img.ExidxSize = memsz; } // unwind index
        }
        // Example: a segment ending at 0x12345 gives (0x12345 + 0xFFF) & ~0xFFF = 0x13000.
        img.Size = (maxEnd + 4095) & ~4095u;
        img.Image = new byte[img.Size];
        for (uint i = 0; i < phnum; i++)
        {
            uint ph = phoff + i * phent;
            if (U32(raw, ph) != PT_LOAD) continue;
            uint off = U32(raw, ph + 4), vaddr = U32(raw, ph + 8), filesz = U32(raw, ph + 16);
            // Only filesz bytes are copied; the rest up to memsz stays zero from the fresh array,
            // which yields .bss.
            Buffer.BlockCopy(raw, (int)off, img.Image, (int)vaddr, (int)filesz);
        }
        if (dynAddr == 0) throw new GuestFault("no PT_DYNAMIC");

        // Dynamic section, read through the PT_DYNAMIC segment.
        var dyn = new Dictionary<int, uint>();
        // Each dynamic entry is an 8-byte tag/value pair ending at DT_NULL; only the first value
        // per tag is kept.
        for (uint off = dynAddr; ; off += 8)
        {
            int tag = (int)U32(img.Image, off);
            if (tag == 0) break;
            if (!dyn.ContainsKey(tag)) dyn[tag] = U32(img.Image, off + 4);
        }

        uint symtab = dyn[6];
        uint strtab = dyn[5];

        // Symbol count: prefer the .dynsym section header, else DT_HASH nchain.
        uint symCount = 0;
        // 40 is the ELF32 section header size; sh_size / 16 counts 16-byte Elf32_Sym entries.
        if (shoff != 0 && shnum != 0 && shent == 40)
        {
            for (uint i = 0; i < shnum; i++)
            {
                uint sh = shoff + i * shent;
                if (U32(raw, sh + 4) == 11 /* SHT_DYNSYM */) symCount = U32(raw, sh + 20) / 16;
            }
        }
        // Tag 4 is DT_HASH; its second word, nchain, equals the symbol count.
        if (symCount == 0 && dyn.TryGetValue(4, out uint hash)) symCount = U32(img.Image, hash + 4);

        // Every index is stored, empty names included, so relocation symbol indices line up.
        var names = new string[symCount]; // by index for relocation lookups
        for (uint i = 0; i < symCount; i++)
        {
            uint s = symtab + i * 16;
            uint st_name = U32(img.Image, s), st_value = U32(img.Image, s + 4), st_size = U32(img.Image, s + 8);
            byte info = img.Image[s + 12];
            ushort shnd = U16(img.Image, s + 14);
            string name = CStr(img.Image, strtab + st_name);
            names[i] = name;
            if (name.Length == 0) continue;
            if (shnd == 0)
            {
                byte bind = (byte)(info >> 4), type = (byte)(info & 0xF);
                // Example: st_info 0x21 splits into bind 2 and type 1, giving a weak data-object
                // import.
                img.Imports[name] = new Import { Name = name, IsObject = type == 1, Weak = bind == 2 };
            }
            else
            {
                img.Exports[name] = st_value;
                img.ExportSizes[name] = st_size;
            }
        }

        // Tag 7 is DT_RELA.
        if (dyn.ContainsKey(7)) throw new GuestFault("RELA relocations are not supported");

        void Rels(int tagAddr, int tagSize)
        {
            if (!dyn.TryGetValue(tagAddr, out uint addr) || !dyn.TryGetValue(tagSize, out uint sz)) return;
            // Each Elf32_Rel is 8 bytes. Example: r_info 0x316 gives type 0x16 (22, JUMP_SLOT) and
            // symbol index 3.
            for (uint off = addr; off < addr + sz; off += 8)
            {
                uint r_offset = U32(img.Image, off), r_info = U32(img.Image, off + 4);
                int type = (int)r_info & 0xFF;
                uint si = r_info >> 8;
                if (type == R_ARM_RELATIVE) img.Relative.Add(r_offset);
                else img.Symbolic.Add(new Reloc { Offset = r_offset, Type = type, Name = si != 0 ? names[si] : "" });
            }
        }
        Rels(DT_REL, DT_RELSZ);
        // DT_PLTRELSZ is tag 2. The PLT table is appended after DT_REL, and both feed one list.
        Rels(DT_JMPREL, DT_PLTRELSZ);

        void Array(int tag, int tagSize, List<uint> outList)
        {
            if (!dyn.TryGetValue(tag, out uint addr) || !dyn.TryGetValue(tagSize, out uint sz)) return;
            // Pointers are stored unrelocated, as read from the base-0 image.
            for (uint off = addr; off < addr + sz; off += 4) outList.Add(U32(img.Image, off));
        }
        Array(DT_INIT_ARRAY, DT_INIT_ARRAYSZ, img.InitArray);
        Array(DT_FINI_ARRAY, DT_FINI_ARRAYSZ, img.FiniArray);
        if (dyn.ContainsKey(DT_INIT)) throw new GuestFault("DT_INIT is not supported");
        return img;
    }

    const uint PT_LOAD = 1, PT_DYNAMIC = 2, PT_ARM_EXIDX = 0x70000001;

    const int DT_REL = 17, DT_RELSZ = 18, DT_JMPREL = 23, DT_PLTRELSZ = 2, DT_INIT = 12, DT_INIT_ARRAY = 25, DT_INIT_ARRAYSZ = 27, DT_FINI_ARRAY = 26,
              DT_FINI_ARRAYSZ = 28;

    static string CStr(byte[] b, uint o)
    {
        var sb = new System.Text.StringBuilder();
        while ((ulong)o < (ulong)b.Length && b[o] != 0) sb.Append((char)b[o++]);
        return sb.ToString();
    }

    /// <summary>Return a relocated copy of the image: RELATIVE += base; symbolic = resolved address.</summary>
    public byte[] Relocate(uint baseAddr, Func<string, bool, uint> resolve)
    {
        var img = (byte[])Image.Clone();
        foreach (uint off in Relative)
        {
            uint v = U32(img, off);
            // Example: a stored 0x1234 at base 0x10000 becomes 0x11234.
            Put(img, off, v + baseAddr);
        }
        foreach (var rel in Symbolic)
        {
            uint value;
            // A symbol defined here binds to its own address unless the same name is also recorded
            // as an import.
            if (Exports.TryGetValue(rel.Name, out uint ev) && !Imports.ContainsKey(rel.Name))
                value = baseAddr + ev;
            else
            {
                Imports.TryGetValue(rel.Name, out var imp);
                // The flag tells the resolver whether the import is a data object; names with no
                // Import entry pass false.
                value = resolve(rel.Name, imp is { IsObject: true });
            }
            // The word already at the target acts as the addend, but only ABS32 uses it.
            uint addend = U32(img, rel.Offset);
            uint final;
            // Example: ABS32 with addend 4 and resolved 0x20000 stores 0x20004, while GLOB_DAT
            // stores 0x20000.
            if (rel.Type == R_ARM_GLOB_DAT || rel.Type == R_ARM_JUMP_SLOT) final = value;
            else if (rel.Type == R_ARM_ABS32) final = value + addend;
            else throw new GuestFault($"ARM relocation type {rel.Type} at 0x{rel.Offset:x}");
            Put(img, rel.Offset, final);
        }
        return img;
    }

    /// <summary>
    /// Writes little-endian byte by byte, whatever the host byte order.
    /// </summary>
    static void Put(byte[] b, uint o, uint v) { b[o] = (byte)v; b[o + 1] = (byte)(v >> 8); b[o + 2] = (byte)(v >> 16); b[o + 3] = (byte)(v >> 24); }
}
