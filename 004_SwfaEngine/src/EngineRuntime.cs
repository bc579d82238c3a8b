using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace SwfaEngine;

/// <summary>
/// A lump of machine code loaded, relocated and ready to call into. The end product of that pipeline is plain functions
/// and addresses with ordinary MANAGED signatures — no PInvoke, no marshalling rules — so whatever consumes them never
/// needs to know about emulation.
/// </summary>
public sealed class EngineRuntime : IDisposable
{
    public readonly Guest G;
    public readonly Libc Libc;
    public Action<string> Log;
    public int Constructors { get; private set; }

    /// <summary>
    /// Order matters: load and relocate first, then hook, then run constructors, so constructors
    /// already see the hooked exports.
    /// </summary>
    public EngineRuntime(byte[] library, Action<string> log = null, bool bionicLibm = true, bool intercepts = true)
    {
        Log = log ?? (_ => { });
        G = new Guest(library) { Log = Log };
        Libc = new Libc(G, bionicLibm, Log);
        G.Load(Libc.Resolve);
        if (intercepts)
        {
            // Exports that have a managed implementation run that instead of the guest code; only exports the library
            // actually has are hooked.
            foreach (var kv in InterceptTable.ByExport)
                if (G.Img.Exports.TryGetValue(kv.Key, out uint off)) G.Cpu.AddIntercept(Layout.LibBase + off, kv.Value);
            // Hooks go in after loading, so blocks already decoded must be flushed for the
            // intercepts to take effect.
            G.Cpu.FlushCache(); // the library is already loaded and relocated, so invalidate its cached blocks
        }
        Constructors = G.RunInitArray();
    }

    public void Dispose() => G.Dispose();

    readonly Dictionary<string, uint> exports = new();

    /// <summary>Run-time guest address of a library export — resolved once, then just a dictionary hit.</summary>
    public uint Export(string name)
    {
        // Unknown names are not cached; G.Export throws for them on every call.
        if (!exports.TryGetValue(name, out uint a)) exports[name] = a = G.Export(name);
        return a;
    }

    public bool HasExport(string name) => G.Img.Exports.ContainsKey(name);

    // ── calls ──────────────────────────────────────────────────────────────────

    /// <summary>A typed argument list in guest ABI words: a 64-bit value starts on an even word, so the builder pads a skipped
    /// slot implicitly, and float bits travel by value in an integer slot. Pass these to <see cref="Call"/>.</summary>
    public sealed class Args
    {
        readonly List<uint> w = new(16);
        public Args I(int v) { w.Add((uint)v); return this; }
        public Args U(uint v) { w.Add(v); return this; }
        public Args B(bool v) { w.Add(v ? 1u : 0u); return this; }
        /// <summary>A single-precision float, by the guest's softfp convention: its bits occupy one integer slot.</summary>
        public Args F(float v) { w.Add(FloatToBits(v)); return this; }
        public Args FBits(uint bits) { w.Add(bits); return this; }
        /// <summary>A pointer to guest memory (or 0 for NULL).</summary>
        public Args P(uint ptr) { w.Add(ptr); return this; }
        /// <summary>
        /// Aligns a 64-bit value to an even word index as AAPCS requires, low word first; e.g.
        /// after one I() the pad makes Q take words 2 and 3.
        /// </summary>
        public Args Q(long v) { if ((w.Count & 1) != 0) w.Add(0); w.Add((uint)v); w.Add((uint)((ulong)v >> 32)); return this; }
        public uint[] Words() => w.ToArray();
    }

    /// <summary>Call a guest function by export name.</summary>
    public uint Call(string name, Args a) => G.Call(Export(name), a.Words());
    /// <summary>
    /// Returns R1:R0 combined, for guest functions that return 64-bit values.
    /// </summary>
    public ulong Call64(string name, Args a) => G.Call64(Export(name), a.Words());

    /// <summary>Call a guest function taking no arguments.</summary>
    public uint Call(string name) => G.Call(Export(name));

    /// <summary>Reinterpret a guest softfp float return word as the float it always was.</summary>
    public static unsafe float BitsToFloat(uint bits) { return *(float*)&bits; }
    public static unsafe uint FloatToBits(float f) { return *(uint*)&f; }

    /// <summary>Copy a buffer into guest heap memory and return its guest pointer; release it with <see cref="Free"/>.</summary>
    public uint Alloc(byte[] data, bool nul = false) => G.AllocBytes(data, nul);

    /// <summary>Return a block to the guest heap.</summary>
    public void Free(uint addr) => G.Heap.Free(addr);

    /// <summary>UTF-8 encode a string for guest-side consumption. Null comes back as an empty array.</summary>
    public static byte[] Utf8(string s) => s is null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(s);
}
