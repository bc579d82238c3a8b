using System.Runtime.CompilerServices;

namespace SwfaEngine;

public sealed unsafe partial class ArmCpu
{
    // The op decoded for a pc outside the library image; it is decoded again on every fetch.
    private DOp uncached;

    /// <summary>
    /// The decoded-instruction cache: one DOp per halfword of the library image, a page of 2048
    /// for each 4 KiB, made on first use and dropped by <see cref="FlushCache"/>. An op is decoded
    /// again when its slot is empty or was decoded in the other instruction set.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private ref DOp Fetch(uint pc, bool thumb)
    {
        uint off = pc - codeLo;
        if (off >= codeSize)
        {
            DecodeAt(pc, thumb, ref uncached);
            return ref uncached;
        }
        var page = pages[off >> 12] ??= new DOp[2048];
        ref DOp d = ref page[(off & 0xFFF) >> 1];
        if (d.Size == 0 || ((d.F & DF.Thumb) != 0) != thumb) DecodeAt(pc, thumb, ref d);
        return ref d;
    }
}
