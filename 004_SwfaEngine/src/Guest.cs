using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SwfaEngine;

/// <summary>A managed-code-time crash of the guest (as opposed to a host bug or a wrong but well-defined computed result).</summary>
public class GuestFault : Exception
{
    public readonly bool HasCpuState;

    public GuestFault(string message, bool hasCpuState = false) : base(message)
    {
        HasCpuState = hasCpuState;
    }
}

/// <summary>Runs guest machine code on a virtual CPU, by calling the guest like a managed host would.</summary>
public sealed class Guest : IDisposable
{
    public delegate void StubHandler(Guest g, uint a0, uint a1, uint a2, uint a3, uint sp);

    public readonly GuestMemory Mem;
    public readonly Heap Heap;
    public readonly ArmCpu Cpu;
    public readonly ElfImage Img;
    int depth;

    public Action<string> Log = _ => { };
    readonly List<Stub> stubs = new();
    readonly Dictionary<string, uint> stubByName = new();
    public long HleCalls;

    public readonly uint ContinuationStub;

    const uint BxLr = 0xE12FFF1E;          // bx lr

    public Guest(byte[] library)
    {
        Img = ElfImage.Parse(library);
        // 8 MiB from 0x4000_0000 ends at 0x4080_0000, where the stub area starts.
        if (Img.Size > 0x80_0000) throw new GuestFault("library image too large for the layout");
        Mem = new GuestMemory();
        // The heap spans 0x4120_0000 to 0x5000_0000, above the guest stack top at 0x4110_0000.
        Heap = new(Mem, Layout.HeapBase, Layout.HeapEnd);
        Cpu = new ArmCpu(Mem, Layout.LibBase, Img.Size) { OnSpecial = OnSpecial };
        // This word is the depth-0 return pad that Call64 uses as its stop address, outside the
        // stub index range checked in OnSpecial.
        Mem.W32(Layout.ReturnStub, BxLr);

        // Return address for nested guest calls; the guest reaching it outside one is a fault.
        ContinuationStub = AddStub("<continuation>", (g, a0, a1, a2, a3, sp) =>
            throw new GuestFault("guest returned to the continuation stub outside a nested call"));
    }

    public void Dispose() { Cpu.Dispose(); Mem.Dispose(); }

    public (int relative, int symbolic) Load(Func<string, bool, uint> resolve)
    {
        var loaded = Img.Relocate(Layout.LibBase, resolve);
        Mem.Write(Layout.LibBase, loaded);
        Cpu.FlushCache(); // drop blocks decoded from whatever this address held before
        return (Img.Relative.Count, Img.Symbolic.Count);
    }

    public int RunInitArray()
    {
        int ran = 0;
        foreach (uint f in Img.InitArray)
        {
            // Entries of 0 and -1 are list sentinels, not functions.
            if (f == 0 || f == 0xFFFFFFFF) continue;
            // Unrelocated entries are image offsets; relocated ones are already absolute.
            Call(f < Layout.LibBase ? Layout.LibBase + f : f, 0, 0, 0);
            ran++;
        }
        return ran;
    }

    public uint Export(string name)
    {
        if (!Img.Exports.TryGetValue(name, out uint off)) throw new GuestFault("no export " + name);
        return Layout.LibBase + off;
    }

    /// <summary>An HLE'd function: address in the stub area, so a call to it counts as a call and no ELF symbol is needed.</summary>
    public uint AddStub(string name, StubHandler handler)
    {
        int i = stubs.Count;
        if (i >= Layout.StubCount) throw new GuestFault("too many stubs");
        // Each stub is one 4-byte bx lr slot; 2048 slots fill 0x4080_0000 to 0x4080_2000.
        uint addr = Layout.StubBase + (uint)(4 * i);
        Mem.W32(addr, BxLr);
        stubs.Add(new Stub { Name = name, Handler = handler });
        stubByName[name] = addr;
        return addr;
    }

    public bool TryGetStub(string name, out uint addr) => stubByName.TryGetValue(name, out addr);

    public IEnumerable<(string name, long count)> StubCounts()
    {
        foreach (var s in stubs)
            if (s.Count > 0) yield return (s.Name, s.Count);
    }

    uint dataTop = Layout.DataBase;

    /// <summary>Bump-allocate a block in the HLE data area; it is never freed and never moves.</summary>
    public uint DataAlloc(uint size, uint align = 8, byte[] init = null)
    {
        // align must be a power of two for this rounding; e.g. dataTop 0x4081_0003 with align 8
        // gives 0x4081_0008.
        uint p = (dataTop + align - 1) & ~(align - 1);
        if (p + size > Layout.DataEnd) throw new GuestFault("HLE data area full");
        dataTop = p + size;
        if (init != null) Mem.Write(p, init);
        return p;
    }

    public uint AllocBytes(byte[] data, bool nul = false)
    {
        int size = data.Length + (nul ? 1 : 0);
        // At least one byte is requested so an empty buffer still gets a distinct pointer.
        uint p = Heap.Malloc((uint)Math.Max(size, 1));
        Mem.Write(p, data);
        if (nul) Mem.W8(p + (uint)data.Length, 0);
        return p;
    }

    public uint Arg(int i, uint a0, uint a1, uint a2, uint a3, uint sp) => i switch
    {
        0 => a0, 1 => a1, 2 => a2, 3 => a3,
        _ => Mem.U32(sp + 4u * (uint)(i - 4))
    };

    public uint StackWord(uint sp, int i) => Mem.U32(sp + 4u * (uint)(i - 4));

    public unsafe void SetR0(uint v) => *Cpu.R = v;
    public unsafe void SetR0R1(uint lo, uint hi) { Cpu.R[0] = lo; Cpu.R[1] = hi; }
    public void SetR0R1(ulong v) => SetR0R1((uint)v, (uint)(v >> 32));

    unsafe void OnSpecial(ArmCpu cpu, uint pc)
    {
        uint idx = (pc - Layout.StubBase) >> 2;
        if (pc >= Layout.StubEnd || (pc & 3) != 0 || idx >= (uint)stubs.Count)
            throw new GuestFault($"jump to 0x{pc:x8} in the stub area (no stub there)");
        var stub = stubs[(int)idx];
        stub.Count++;
        HleCalls++;
        // The frame is pushed so a nested Call64 from the handler can place its stack below the
        // caller's SP.
        var frame = new Frame { Sp = cpu.R[13], Lr = cpu.R[14] };
        frames.Push(frame);
        uint sp = frame.Sp; // SP on entry, restored after the handler
        try
        {
            stub.Handler(this, cpu.R[0], cpu.R[1], cpu.R[2], cpu.R[3], sp);
        }
        finally { frames.Pop(); }

        uint lr = frame.Lr;
        cpu.R[13] = sp;
        // Bit 0 of LR selects Thumb; ARM returns also drop bit 1 to stay word-aligned.
        cpu.PC = lr & ~1u; cpu.T = (lr & 1) != 0;
        if (!cpu.T) cpu.PC = lr & ~3u;
    }

    readonly Stack<Frame> frames = new();

    sealed class Stub { public string Name; public StubHandler Handler; public long Count; }

    struct Frame { public uint Sp; public uint Lr; }

    // ── guest calls ────────────────────────────────────────────────────────────

    public uint Call(uint fn, params uint[] words) => (uint)Call64(fn, words);

    /// <summary>Call a guest function. Nestable — a stub handler can call back into the guest — and depth 0 always
    /// starts from the same stack top.</summary>
    public unsafe ulong Call64(uint fn, params uint[] words)
    {
        uint* r = Cpu.R;
        uint sp, ret;
        if (depth == 0)
        {
            sp = Layout.StackTop;       // top of the guest stack
            ret = Layout.ReturnStub;    // the bx-lr pad: a direct return from the guest needs no stub at all
        }
        else
        {
            var cur = frames.Peek();
            // The nested stack starts 64 bytes under the stub's entry SP and is 8-aligned, as
            // AAPCS needs at call boundaries.
            sp = (cur.Sp - 64) & ~7u;   // headroom for the current guest function's frame, then the call's own
            ret = ContinuationStub;
        }
        int stackWords = words.Length - 4;
        // Words past the first four go on the stack in order at SP, and SP stays 8-aligned.
        if (stackWords > 0) { sp -= 4u * (uint)stackWords; sp &= ~7u; for (int i = 0; i < stackWords; i++) Mem.W32(sp + 4u * (uint)i, words[4 + i]); }
        for (int i = 0; i < 4; i++) r[i] = i < words.Length ? words[i] : 0;
        r[13] = sp; r[14] = ret;
        Cpu.PC = fn & ~1u; Cpu.T = (fn & 1) != 0; Cpu.IT = 0;

        long stopSaved = Cpu.StopAtInsn;
        // The instruction budget applies only to the outermost call and covers nested calls as
        // well.
        if (depth == 0 && MaxInstructionsPerCall > 0) Cpu.StopAtInsn = Cpu.Insns + MaxInstructionsPerCall;
        depth++;
        try { Cpu.Run(ret); }
        finally { depth--; if (depth == 0) Cpu.StopAtInsn = stopSaved; }

        // Stopping anywhere other than the return address means the budget ran out.
        if (Cpu.PC != ret) throw new GuestFault($"guest call to 0x{fn:x8} (lib+0x{fn - Layout.LibBase:x}) did not return within " +
                                                $"{MaxInstructionsPerCall} instructions (runaway loop?)\n{Cpu.Dump()}", true);
        return (ulong)r[1] << 32 | r[0];
    }

    /// <summary>Current guest call-nesting depth (0 when no guest call is running).</summary>
    public int Depth => depth;

    public long MaxInstructionsPerCall = 2_000_000_000;
}
