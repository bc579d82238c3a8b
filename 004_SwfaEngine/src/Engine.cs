using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace SwfaEngine;

public sealed class GuestMemory : IDisposable
{
    public const uint Base = 0x4000_0000;
    public const uint Size = 0x1000_0000;   // 256 MiB
    private const uint Slack = 64;          // pad so 8-byte tails at the end are in-bounds
    public readonly unsafe byte* Host;
    private nint block;

    public unsafe GuestMemory()
    {
        // Slack bytes past Size are allocated but never reachable through Ptr, whose check uses
        // Size alone.
        block = Marshal.AllocHGlobal((nint)(Size + Slack));
        Host = (byte*)block;
        // Zeroes 1 MiB at 0x4080_0000; the rest of the block is left as allocated.
        Clear(Layout.StubBase, 0x100000);
    }

    public void Dispose()
    {
        if (block != 0) { Marshal.FreeHGlobal(block); block = 0; }
    }

    // -------------------------------------------------------------- checked access
    // `uint` arithmetic wraps, so `addr - Base` is off by 2^32 for an address
    // below Base. Comparing the difference against Size alone would accept that
    // wrapped value and compute a Host pointer ~4 GB *below* guest memory --
    // out-of-bounds read/write of host memory, a segfault with a hostile guest.
    // So each accessor takes the difference unsigned and range-checks it, which
    // rejects both the too-high and the below-Base case.

    /// Can the guest read/write `len` bytes at `addr`? Overflow-safe.
    public static bool InRange(uint addr, uint len)
    {
        uint off = addr - Base;
        return off < Size && len <= Size - off;
    }

    /// Host pointer to `len` guest bytes at `addr`, or a GuestFault if the span
    /// isn't fully inside guest memory (this includes addresses below `Base`).
    public unsafe byte* Ptr(uint addr, uint len)
    {
        uint off = addr - Base;
        if (off >= Size || len > Size - off)
            throw new GuestFault($"guest access outside memory: 0x{addr:x8}+{len}", false);
        return Host + off;
    }

    public unsafe byte U8(uint a) => *Ptr(a, 1);
    public unsafe ushort U16(uint a) => *(ushort*)Ptr(a, 2);
    public unsafe uint U32(uint a) => *(uint*)Ptr(a, 4);
    public unsafe int I32(uint a) => *(int*)Ptr(a, 4);
    public unsafe ulong U64(uint a) => *(ulong*)Ptr(a, 8);
    public unsafe float F32(uint a) => *(float*)Ptr(a, 4);
    public unsafe double F64(uint a) => *(double*)Ptr(a, 8);
    public unsafe void W8(uint a, byte v) => *Ptr(a, 1) = v;
    public unsafe void W16(uint a, ushort v) => *(ushort*)Ptr(a, 2) = v;
    public unsafe void W32(uint a, uint v) => *(uint*)Ptr(a, 4) = v;
    public unsafe void W64(uint a, ulong v) => *(ulong*)Ptr(a, 8) = v;

    public unsafe byte[] Read(uint addr, int n)
    {
        var o = new byte[n];
        if (n > 0) Marshal.Copy((nint)Ptr(addr, (uint)n), o, 0, n);
        return o;
    }

    public void Write(uint addr, byte[] data) => Write(addr, data, 0, data.Length);

    public unsafe void Write(uint addr, byte[] data, int offset, int count)
    {
        if (count > 0) Marshal.Copy(data, offset, (nint)Ptr(addr, (uint)count), count);
    }

    public void Clear(uint addr, uint n) => Fill(addr, 0, n);

    public unsafe void Fill(uint addr, byte value, uint n)
    {
        if (n == 0) return;
        // checked fails with an overflow exception instead of building a negative-length span if n
        // exceeds int.MaxValue.
        new Span<byte>(Ptr(addr, n), checked((int)n)).Fill(value);
    }

    public unsafe void Move(uint dst, uint src, uint n)
    {
        if (n == 0) return;
        byte* d = Ptr(dst, n);
        // Buffer.MemoryCopy is used because source and destination may overlap inside guest
        // memory.
        Buffer.MemoryCopy(Ptr(src, n), d, n, n);
    }

    public unsafe int Compare(uint a, uint b, uint n)
    {
        if (n == 0) return 0;
        byte* pa = Ptr(a, n), pb = Ptr(b, n);
        for (uint i = 0; i < n; i++)
        {
            // The difference of the first unequal bytes, compared unsigned, matches memcmp's sign.
            if (pa[i] != pb[i]) return pa[i] - pb[i];
        }

        return 0;
    }

    public unsafe uint StrLen(uint addr, uint limit = 0x0100_0000)
    {
        // Same unsigned difference as Ptr, so an address below Base wraps to a large offset and is
        // rejected.
        uint off = addr - Base;
        if (off >= Size) throw new GuestFault($"string outside guest memory: 0x{addr:x8}", false);
        // The scan stops at the end of guest memory as well as at the limit, so it never reads
        // past the block even without a terminator.
        uint max = Math.Min(limit, Size - off);
        byte* p = Host + off;
        for (uint i = 0; i < max; i++) if (p[i] == 0) return i;
        throw new GuestFault($"unterminated string at 0x{addr:x8}", false);
    }

    /// <summary>
    /// A null guest pointer reads as an empty string instead of faulting.
    /// </summary>
    public byte[] CBytes(uint addr) => addr == 0 ? Array.Empty<byte>() : Read(addr, (int)StrLen(addr));
    public string CString(uint addr)
    {
        // lossless byte->char widening
        var sb = new StringBuilder();
        foreach (byte v in CBytes(addr)) sb.Append((char)v);
        return sb.ToString();
    }

    public static byte[] Latin1(string s)
    {
        var o = new byte[s.Length];
        // Characters above 0xFF keep only their low byte, the inverse of CString's widening only
        // for Latin-1 text.
        for (int i = 0; i < s.Length; i++) o[i] = (byte)s[i];
        return o;
    }
}

/// <summary>
/// Guest heap: a size-classed bump allocator with per-class free lists.
/// </summary>
public sealed class Heap
{
    private readonly GuestMemory mem;
    public readonly uint BaseAddr, EndAddr;
    public uint Top;
    public long Mallocs, Frees, Live, Peak;
    private readonly Dictionary<uint, uint> size = new();       // ptr -> size class
    private readonly Dictionary<uint, uint> req = new();        // ptr -> requested
    private readonly Dictionary<uint, Stack<uint>> freeLists = new();

    public Heap(GuestMemory mem, uint baseAddr, uint endAddr)
    {
        this.mem = mem;
        BaseAddr = baseAddr;
        EndAddr = endAddr;
        Top = baseAddr;
    }

    public static uint Class(uint n)
    {
        if (n == 0) n = 1;
        // Sizes up to 64 KiB round up to a multiple of 8, larger ones to a multiple of 4 KiB:
        // Class(13) is 16, Class(0x1_0001) is 0x1_1000. A zero request is treated as 1, so it
        // still gets an 8-byte block with a distinct address.
        return n <= 0x1_0000 ? (n + 7) & ~7u : (n + 0xfff) & ~0xfffu;
    }

    public uint Malloc(uint n, uint align = 8)
    {
        uint cls = Class(n);
        uint p = 0;
        // Free-list blocks only carry the pointer, not their alignment, so a request asking for
        // more than 8-byte alignment always bumps fresh space instead of reusing a freed block.
        if (align <= 8 && freeLists.TryGetValue(cls, out var fl) && fl.Count > 0)
        {
            p = fl.Pop();
            // reused blocks of the small size classes are handed back zeroed
            if (cls <= 0x1_0000)
                mem.Clear(p, cls);
        }
        if (p == 0)
        {
            // Computed in ulong so that rounding Top up near 4 GiB, or adding cls to it, cannot
            // wrap past EndAddr and pass the exhaustion check. With Top 0x1004 and align 16 the
            // block starts at 0x1010.
            ulong a = ((ulong)Top + align - 1) & ~((ulong)align - 1);
            if (a + cls > EndAddr) throw new GuestFault($"guest heap exhausted ({n} bytes requested)", false);
            p = (uint)a;
            Top = (uint)(a + cls);
        }
        size[p] = cls; req[p] = n;
        Mallocs++; Live += cls;
        if (Live > Peak) Peak = Live;
        return p;
    }

    public void Free(uint addr)
    {
        if (addr == 0) return;
        // Freeing an address that is not live, including a second free of the same pointer, faults
        // rather than pushing a duplicate onto a free list.
        if (!size.TryGetValue(addr, out uint cls)) throw new GuestFault($"free of unknown pointer 0x{addr:x8}", false);
        size.Remove(addr); req.Remove(addr);
        if (!freeLists.TryGetValue(cls, out var fl)) freeLists[cls] = fl = new Stack<uint>();
        fl.Push(addr);
        Frees++; Live -= cls;
    }

    public uint Realloc(uint addr, uint n)
    {
        if (addr == 0) return Malloc(n);
        if (n == 0) { Free(addr); return 0; }
        if (!size.TryGetValue(addr, out uint cls)) throw new GuestFault($"realloc of unknown pointer 0x{addr:x8}", false);
        // A shrink or a grow within the same class keeps the block in place; only the recorded
        // request size changes, which later bounds the copy when the block outgrows its class.
        if (n <= cls) { req[addr] = n; return addr; }
        uint np = Malloc(n);
        // Only the bytes the guest last asked for are copied, since the rest of the class holds no
        // data it wrote.
        uint copy = req.TryGetValue(addr, out var old) ? old : cls;
        // Move runs before Free so the old block cannot be handed out again and overwritten while
        // it is still the copy source.
        mem.Move(np, addr, copy);
        Free(addr);
        return np;
    }

    public uint Usable(uint addr) => size.TryGetValue(addr, out uint c) ? c : 0;
}
