/*
 * Fixed guest address map in which the regions sit in ascending order, and GuestBase plus
 * GuestSize ends exactly at HeapEnd.
 */
namespace SwfaEngine;

/// <summary>Guest address space map.</summary>
public static class Layout
{
    public const uint GuestBase = 0x4000_0000;
    public const uint GuestSize = 0x1000_0000;
    public const uint LibBase = 0x4000_0000;
    public const uint StubBase = 0x4080_0000;
    public const uint StubCount = 2048;
    /// <summary>
    /// StubEnd minus StubBase is 0x2000 bytes, so the 2048 stubs get 4 bytes each.
    /// </summary>
    public const uint StubEnd = 0x4080_2000;
    public const uint ReturnStub = 0x4080_2010;
    public const uint SpecialEnd = 0x4080_2020;
    public const uint DataBase = 0x4081_0000;
    public const uint DataEnd = 0x4090_0000;
    public const uint StackLo = 0x4090_0000;
    public const uint StackTop = 0x4110_0000;
    public const uint HeapBase = 0x4120_0000;
    public const uint HeapEnd = 0x5000_0000;
}
