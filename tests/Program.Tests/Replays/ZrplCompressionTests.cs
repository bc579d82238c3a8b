/*
 * Checks ZrplCompression's two inflaters against data packed here with the framework's own
 * streams. InflateBounded takes a whole zlib stream plus a size limit, and Inflate takes a raw
 * deflate slice of a larger buffer plus an exact expected size. Every refusal is expected as
 * InvalidDataException.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using JALVAVIO.Replays;
using Xunit;

namespace Program.Tests.Replays {
public class ZrplCompressionTests {
    /// <summary>
    /// The value i*7 mod 251 repeats every 251 bytes, so the 200000 bytes pack into a small stream.
    /// </summary>
    static readonly byte[] Data = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7 % 251)).ToArray();

    static byte[] Compress(byte[] data, bool raw) {
        var output = new MemoryStream();
        // Disposing the stream before ToArray writes the final block, and for zlib the Adler-32
        // trailer. MemoryStream.ToArray still works after the deflate stream has closed it.
        using (Stream z = raw ? new DeflateStream(output, CompressionLevel.Optimal)
                : new ZLibStream(output, CompressionLevel.Optimal))
            z.Write(data, 0, data.Length);
        return output.ToArray();
    }

    [Fact]
    public void InflateBoundedGivesBackWhatWasCompressed() {
        Assert.Equal(Data, ZrplCompression.InflateBounded(Compress(Data, false), Data.Length));
    }

    [Fact]
    public void InflateBoundedRefusesTruncatedTrailingAndOversizedData() {
        byte[] packed = Compress(Data, false);
        Assert.Throws<InvalidDataException>(() => ZrplCompression.InflateBounded(packed.Take(packed.Length - 10).ToArray(), Data.Length));
        Assert.Throws<InvalidDataException>(() => ZrplCompression.InflateBounded(packed.Concat(new byte[] { 0 }).ToArray(), Data.Length));
        Assert.Throws<InvalidDataException>(() => ZrplCompression.InflateBounded(packed, Data.Length - 1));
    }

    [Fact]
    public void InflateReadsRawDeflateAtAnOffsetAndChecksTheExpectedSize() {
        byte[] packed = Compress(Data, true);
        // Three filler bytes come before the stream, so offset 3 and packed.Length select exactly
        // the compressed part.
        byte[] framed = new byte[] { 9, 9, 9 }.Concat(packed).ToArray();
        Assert.Equal(Data, ZrplCompression.Inflate(framed, 3, packed.Length, Data.Length, true));
        Assert.Throws<InvalidDataException>(() => ZrplCompression.Inflate(framed, 3, packed.Length, Data.Length - 1, true));
        Assert.Throws<InvalidDataException>(() => ZrplCompression.Inflate(framed, 3, packed.Length, Data.Length + 1, true));
    }
}
}
