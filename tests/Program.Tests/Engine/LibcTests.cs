/*
 * Runs the test library's format, scan, parse_double, to_int and maths exports through
 * EngineRuntime and compares what they return or leave in guest memory. Each test builds its own
 * runtime from EngineFiles.TestLibrary. It places input strings and output buffers in guest memory
 * with Alloc and passes their guest addresses as arguments. It then reads the results back through
 * G.Mem and releases the inputs with Free. Float and double results are compared as whole bit
 * patterns, so a difference in the last bit of rounding fails the test.
 */
using System;
using SwfaEngine;
using Xunit;

namespace Program.Tests.Engine {
// Guest calls into enginetest.so, whose imports the engine's Libc and LibmBionic answer. The
// expected text and bit patterns are those of C (printf and strtod as glibc gives them, atoi for a
// 32-bit long) and of correctly rounded maths at the inputs used.
public class LibcTests {
    /// <summary>
    /// A fresh argument builder for each call; the chained I, F, FBits, P and Q calls give the
    /// export's arguments in order.
    /// </summary>
    static EngineRuntime.Args A() => new EngineRuntime.Args();

    /// <summary>
    /// Has the format export write case `which` into a zeroed 512-byte guest buffer, telling it the
    /// limit `size`. It reads the text up to the first NUL before freeing the buffer, and hands
    /// back the export's return value through `result`.
    /// </summary>
    static string Format(EngineRuntime rt, int which, int size, out int result) {
        uint buf = rt.Alloc(new byte[512]);
        result = (int)rt.Call("format", A().P(buf).I(size).I(which));
        string text = rt.G.Mem.CString(buf);
        rt.Free(buf);
        return text;
    }

    [Fact]
    public void SnprintfSscanfStrtodAndAtoiGiveCsResults() {
        using var rt = new EngineRuntime(EngineFiles.TestLibrary());
        // Case 0 covers integer, character and string conversions with widths, flags and
        // precisions, including 64-bit values.
        Assert.Equal("[-42|   +7|3000000000|000ff|0XFF|010|A|str|abc|       r|0x1234|%|44|4464|-1234567890123|fedcba9876543210|   9|xy   ]",
            Format(rt, 0, 512, out int n));
        Assert.Equal(116, n);
        Assert.Equal("[3.141590|0.12|2|4|1.234568e+04|-1.500E-07|0.0001|1e+20|100000|1.50000|    -2.718|6.0e+23   |+0.5|"
            + "0.10000000000000000555|1e-310|-0003.14]", Format(rt, 1, 512, out n));
        Assert.Equal(137, n);
        Assert.Equal("abc   12", Format(rt, 2, 512, out n));
        Assert.Equal(3, n);                                   // %n
        // A limit of 8 leaves room for seven characters and the terminating NUL, so only "truncat"
        // is written.
        Assert.Equal("truncat", Format(rt, 3, 8, out n));
        Assert.Equal(14, n);                                  // the length it would have had

        // One 40-byte guest block holds every scan output: an int at 0, an unsigned at 4, a string
        // from 8 with 16 bytes before the float at 24, a count at 28 and a double at 32.
        uint outs = rt.Alloc(new byte[40]);
        // Copies the input as a NUL-terminated guest string and passes it with the six output
        // addresses, in the order int, unsigned, string, float, double, count. It frees the input
        // and returns the number of fields scan assigned.
        int Scan(string input) {
            uint s = rt.Alloc(EngineRuntime.Utf8(input), nul: true);
            int r = (int)rt.Call("scan", A().P(s).P(outs).P(outs + 4).P(outs + 8).P(outs + 24).P(outs + 32).P(outs + 28));
            rt.Free(s);
            return r;
        }
        // The count at 28 is 23, the characters up to the end of -1e-3: one leading space, -17,
        // ff, word, 3.25, -1e-3 and the four spaces between them. The trailing "tail" is left
        // unread.
        Assert.Equal(5, Scan(" -17 ff word 3.25 -1e-3 tail"));
        var mem = rt.G.Mem;
        Assert.Equal(-17, mem.I32(outs));
        Assert.Equal(255u, mem.U32(outs + 4));
        Assert.Equal("word", mem.CString(outs + 8));
        Assert.Equal(0x40500000u, mem.U32(outs + 24));        // 3.25f
        Assert.Equal(0xBF50624DD2F1A9FCUL, mem.U64(outs + 32)); // -0.001
        Assert.Equal(23, mem.I32(outs + 28));
        // "zz" is not hex, so only the first field is assigned; input holding only spaces ends
        // before any conversion and gives -1, sscanf's EOF.
        Assert.Equal(1, Scan("12 zz"));
        Assert.Equal(-1, Scan("   "));

        // Each row gives a strtod input, the expected double bits and how many characters
        // parse_double reports at outs. Trailing "xyz" stops the parse after 9 characters, a hex
        // float is read in full, and 1e400 overflows. Two inputs lie at the low end of the double
        // range, ".5e" stops before its unfinished exponent, "abc" consumes nothing and "-0" keeps
        // its sign.
        foreach (var (text, bits, used) in new[] {
            ("  -1.25e3xyz", 0xC093880000000000UL, 9), ("0x1.8p3", 0x4028000000000000UL, 7), ("1e400", 0x7FF0000000000000UL, 5),
            ("2.2250738585072011e-308", 0x000FFFFFFFFFFFFFUL, 23), ("4.9406564584124654e-324", 1UL, 23), (".5e", 0x3FE0000000000000UL, 2),
            ("abc", 0UL, 0), ("-0", 0x8000000000000000UL, 2) }) {
            uint s = rt.Alloc(EngineRuntime.Utf8(text), nul: true);
            Assert.Equal(bits, rt.Call64("parse_double", A().P(s).P(outs)));
            Assert.Equal(used, mem.I32(outs));
            rt.Free(s);
        }

        // Leading spaces and trailing letters are ignored, values past 32 bits stop at
        // int.MinValue or int.MaxValue, and a non-digit start gives 0.
        foreach (var (text, value) in new[] { (" 42abc", 42), ("-2147483649", int.MinValue), ("99999999999", int.MaxValue), ("x1", 0) }) {
            uint s = rt.Alloc(EngineRuntime.Utf8(text), nul: true);
            Assert.Equal(value, (int)rt.Call("to_int", A().P(s)));
            rt.Free(s);
        }
    }

    /// <summary>
    /// Every column is a float bit pattern passed in through FBits and compared with the raw 32-bit
    /// return; inputs outside [-1, 1] share a single acosf result.
    /// </summary>
    [Theory]
    //          x           sinf        cosf        tanf        acosf
    [InlineData(0x3F000000u, 0x3EF57744u, 0x3F60A940u, 0x3F0BDA7Bu, 0x3F860A92u)] // 0.5
    [InlineData(0x3E99999Au, 0x3E974E6Du, 0x3F7490EFu, 0x3E9E6153u, 0x3FA20FAFu)] // 0.3
    [InlineData(0xBF333333u, 0xBF24EB73u, 0x3F43CCB3u, 0xBF57A036u, 0x4016280Au)] // -0.7
    [InlineData(0x3F666666u, 0x3F48881Du, 0x3F1F21D5u, 0x3FA14CDDu, 0x3EE6ECFEu)] // 0.9
    [InlineData(0x40000000u, 0x3F68C7B7u, 0xBED51133u, 0xC00BD7B1u, 0x7FC00000u)] // 2
    [InlineData(0xC47A0000u, 0xBF53AE61u, 0x3F0FF813u, 0xBFBC3395u, 0x7FC00000u)] // -1000
    [InlineData(0x41200000u, 0xBF0B44F8u, 0xBF56CD64u, 0x3F25FAFAu, 0x7FC00000u)] // 10
    [InlineData(0x42C80000u, 0xBF01A12Eu, 0x3F5CC0EEu, 0xBF1653A7u, 0x7FC00000u)] // 100
    [InlineData(0x49F42400u, 0xBF27DCE5u, 0x3F414847u, 0xBF5E550Eu, 0x7FC00000u)] // 2e6
    public void FloatMathsIsBitExact(uint x, uint sin, uint cos, uint tan, uint acos) {
        // A new runtime for each row, so nothing carries over between inputs.
        using var rt = new EngineRuntime(EngineFiles.TestLibrary());
        Assert.Equal(sin, rt.Call("call_sinf", A().FBits(x)));
        Assert.Equal(cos, rt.Call("call_cosf", A().FBits(x)));
        Assert.Equal(tan, rt.Call("call_tanf", A().FBits(x)));
        Assert.Equal(acos, rt.Call("call_acosf", A().FBits(x)));
    }

    [Theory]
    [InlineData(0x4000000000000000UL, 0x3FE0000000000000UL, 0x3FF6A09E667F3BCDUL)] // pow(2, 0.5)
    [InlineData(0x3FF8000000000000UL, 0x4024800000000000UL, 0x404FE88EBDDC6692UL)] // pow(1.5, 10.25)
    [InlineData(0xC000000000000000UL, 0x4008000000000000UL, 0xC020000000000000UL)] // pow(-2, 3)
    [InlineData(0x4024000000000000UL, 0xC008000000000000UL, 0x3F50624DD2F1A9FCUL)] // pow(10, -3)
    [InlineData(0x3FECCCCCCCCCCCCDUL, 0x405EDD2F1A9FBE77UL, 0x3EC2D24ABD025249UL)] // pow(0.9, 123.456)
    [InlineData(0x401C000000000000UL, 0x3F50624DD2F1A9FCUL, 0x3FF007FA6BD51408UL)] // pow(7, 0.001)
    public void PowIsBitExact(ulong x, ulong y, ulong result) {
        using var rt = new EngineRuntime(EngineFiles.TestLibrary());
        // The casts only reinterpret the double bit patterns as signed 64-bit values for Q; the
        // result comes back through Call64 and is compared bit for bit.
        Assert.Equal(result, rt.Call64("call_pow", A().Q((long)x).Q((long)y)));
    }
}
}
