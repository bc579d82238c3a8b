using System;
using System.Text;
using Xunit;

namespace Program.Tests.Sdk {
// CRC32, which the shop alarm (Alarm.cs) chains over each product's id, sale and bonus to see the shop change.
public class Crc32Tests {
    [Fact]
    public void TheCrcIsTheZlibOneAndChainsOverPieces() {
        byte[] data = Encoding.ASCII.GetBytes("123456789");
        Assert.Equal(0xCBF43926u, CRC32.Calculate(0, data, 0, data.Length));
        Assert.Equal(CRC32.Calculate(0, data, 0, 9), CRC32.Calculate(CRC32.Calculate(0, data, 0, 4), data, 4, 5));
    }
}
}
