/*
 * Checks that a Message written with every type the generated RMI code uses reads back the same
 * values in the same order. It also checks that a read running past the end fails without moving
 * ReadOffset or touching its target. Writing and reading share one byte layout, so the first test
 * pins the total length and the second cuts a written message one byte short to force failures.
 */
using System;
using Nettention.Proud;
using Xunit;

namespace Program.Tests.Net {
public class MessageTests {
    [Fact]
    public void WritesAndReadsBackEveryTypeTheGeneratedCodeUses() {
        string longText = new string('x', 40) + "한글";   // 84 bytes in UTF-16: a two-byte length
        var msg = new Message();
        msg.Write((RmiID)6002);
        msg.Write(true);
        msg.Write((byte)200);
        msg.Write((short)-12345);
        msg.Write((ushort)65000);
        msg.Write(-123456789);
        msg.Write(4000000000u);
        msg.Write(-1234567890123456789L);
        msg.Write(18000000000000000000UL);
        msg.Write(1.5f);
        msg.Write(-2.25);
        msg.Write(longText);
        msg.Write(new ByteArray(new byte[] { 1, 2, 3 }, 3));
        Marshaler.Write(msg, HostID.HostID_Server);
        // The address adds 21 bytes: a one-byte length and 18 bytes for the nine UTF-16 characters
        // of its text, then a two-byte port. With the other parts, the total is 44 + 86 + 4 + 4 +
        // 21 = 159.
        Marshaler.Write(msg, new NamedAddrPort { addr = "127.0.0.1", port = 7777 });
        // 2+1+1+2+2+4+4+8+8+4+8 fixed, 2+84 string, 1+3 array, 4 host, (1+18)+2 address
        Assert.Equal(44 + 86 + 4 + 4 + 21, msg.Length);

        // The reads follow the write order exactly, and the final check that ReadOffset equals
        // Length shows no byte is left over.
        var r = new Message(msg.Data);
        RmiID id; bool b = false; byte u8 = 0; short i16 = 0; int i32 = 0; uint u32 = 0;
        long i64 = 0; ulong u64 = 0; float f = 0; double d = 0; string s; ByteArray ba = null;
        HostID host = HostID.HostID_None; NamedAddrPort addr = null;
        Assert.True(r.Read(out id) && id == (RmiID)6002);
        Assert.True(r.Read(ref b) && b);
        Assert.True(r.Read(ref u8) && u8 == 200);
        Assert.True(r.Read(ref i16) && i16 == -12345);
        ushort u16; Assert.True(r.Read(out u16) && u16 == 65000);
        Assert.True(r.Read(ref i32) && i32 == -123456789);
        Assert.True(r.Read(ref u32) && u32 == 4000000000u);
        Assert.True(r.Read(ref i64) && i64 == -1234567890123456789L);
        Assert.True(r.Read(ref u64) && u64 == 18000000000000000000UL);
        Assert.True(r.Read(ref f) && f == 1.5f);
        Assert.True(r.Read(ref d) && d == -2.25);
        Assert.True(r.Read(out s) && s == longText);
        Assert.True(r.Read(ref ba) && ba.Count == 3 && ba.data[2] == 3);
        Assert.True(Marshaler.Read(r, ref host) && host == HostID.HostID_Server);
        Assert.True(Marshaler.Read(r, ref addr) && addr.addr == "127.0.0.1" && addr.port == 7777);
        Assert.Equal(r.Length, r.ReadOffset);
    }

    [Fact]
    public void AReadPastTheEndFailsAndLeavesTheOffset() {
        var msg = new Message();
        msg.Write("abc");
        // The string's length runs one byte past the end.
        var cut = new Message(new ByteArray(msg.Data.data, msg.Length - 1));
        string s;
        // A failed read sets s to null and leaves the offset at 0 rather than partway into the
        // string.
        Assert.False(cut.Read(out s));
        Assert.Null(s);
        Assert.Equal(0, cut.ReadOffset);

        // Offset 4 leaves too few bytes in the cut message for a four-byte int or for three raw
        // bytes, so both reads fail, i32 keeps 99 and the offset stays at 4.
        cut.ReadOffset = 4;
        int i32 = 99;
        Assert.False(cut.Read(ref i32));
        Assert.Equal(99, i32);
        byte[] raw = null;
        Assert.False(cut.Read(ref raw, 3));
        Assert.Equal(4, cut.ReadOffset);
    }
}
}
