using System;
using System.Runtime.CompilerServices;


namespace SwfaEngine;

/// <summary>
/// The wall clock seen by the guest.
///
/// Time of day starts from the host time captured once at attach and then advances
/// by the number of guest instructions retired since, at <see cref="NsPerInstruction"/>
/// nanoseconds each. The realtime source and the published time value read host time.
/// </summary>
public static class VirtualClock
{
    private const long NsPerInstruction = 1;

    /// <summary>
    /// Capture host time and the instruction count together so the guest clock starts at attach
    /// time and then advances only with retired instructions.
    /// </summary>
    public static void Attach(EngineRuntime rt)
    {
        var cpu = rt.G.Cpu;
        // Built from milliseconds, so the starting value always has a zero sub-millisecond part.
        long startUs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000;
        long startInsns = cpu.Insns;

        rt.Libc.TodSource = () =>
        {
            // At 1 ns per instruction, 1000 instructions make 1 µs; for example, 5,000,000 retired
            // instructions add 5000 µs.
            long us = startUs + (cpu.Insns - startInsns) / 1000;
            // Returns seconds and the microsecond remainder, which is always in 0..999999.
            return ((int)(us / 1_000_000), (int)(us % 1_000_000));
        };

        rt.Libc.RealtimeNs = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1_000_000L;

        Tick(rt);
    }

    /// <summary>Publish the current guest-visible time. Cheap; called per slice.</summary>
    public static void Tick(EngineRuntime rt)
    {
        // Truncated to whole seconds and stored unsigned.
        rt.Libc.TimeValue = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
