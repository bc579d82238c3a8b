using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SwfaEngine;

/// <summary>
/// The C library's text formatting and parsing, on raw bytes, as bionic does it in the "C" locale:
/// the printf family (flags, width, precision, length modifiers; d i u x X o c s p f F e E g G n %),
/// sscanf, strtol-style integers with clamping, strtod and strict UTF-8 decoding.
/// Floating-point output is the exact decimal value of the double rounded half to even, as C's
/// printf gives it. A conversion the engine has no rule for is a loud HleFault.
/// </summary>
public static class Cfmt
{
    /// <summary>The variadic arguments of one call, in guest ABI words.</summary>
    public interface IArgs
    {
        uint Word();
        ulong DWord();
    }

    /// <summary>A %n target: the guest address and the count of bytes written before it.</summary>
    public struct NStore
    {
        public uint Addr;
        public uint Count;
    }

    public enum ScanKind { I32, I16, I8, I64, F32, F64, Str, Chars }

    /// <summary>One value sscanf assigns, in the order of the format's pointer arguments.</summary>
    public struct ScanItem
    {
        public ScanKind Kind;
        public ulong Value;     // integers, and the double's bits for F32/F64
        public byte[] Bytes;    // Str and Chars
    }

    private static bool IsSpace(int c) => c == ' ' || (c >= '\t' && c <= '\r');

    private static int Digit(int c) =>
        c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'z' ? c - 'a' + 10 : c >= 'A' && c <= 'Z' ? c - 'A' + 10 : 99;

    // ===== printf =====

    public static byte[] Format<TA>(byte[] fmt, ref TA args, Func<uint, byte[]> cstr, List<NStore> n) where TA : struct, IArgs
    {
        var o = new List<byte>(fmt.Length + 16);
        for (int i = 0; i < fmt.Length; i++)
        {
            if (fmt[i] != '%')
            {
                o.Add(fmt[i]);
                continue;
            }

            bool left = false, plus = false, space = false, alt = false, zero = false;
            for (i++; i < fmt.Length; i++)
            {
                byte f = fmt[i];
                if (f == '-') left = true;
                else if (f == '+') plus = true;
                else if (f == ' ') space = true;
                else if (f == '#') alt = true;
                else if (f == '0') zero = true;
                else break;
            }

            int width = 0, prec = -1;
            if (i < fmt.Length && fmt[i] == '*')
            {
                // A negative width from the arguments means left adjustment.
                width = (int)args.Word();
                if (width < 0) { left = true; width = -width; }
                i++;
            }
            else
            {
                while (i < fmt.Length && fmt[i] >= '0' && fmt[i] <= '9') width = width * 10 + fmt[i++] - '0';
            }

            if (i < fmt.Length && fmt[i] == '.')
            {
                i++;
                prec = 0;
                if (i < fmt.Length && fmt[i] == '*')
                {
                    // A negative precision from the arguments counts as none.
                    prec = (int)args.Word();
                    if (prec < 0) prec = -1;
                    i++;
                }
                else
                {
                    while (i < fmt.Length && fmt[i] >= '0' && fmt[i] <= '9') prec = prec * 10 + fmt[i++] - '0';
                }
            }

            // Length: 'H' stands for hh, 'Q' for ll and j; l, z, t and L are word-sized on this ABI
            // (long double is double).
            char len = ' ';
            for (; i < fmt.Length; i++)
            {
                byte l = fmt[i];
                if (l == 'h') len = len == 'h' ? 'H' : 'h';
                else if (l == 'l') len = len == 'l' ? 'Q' : 'l';
                else if (l == 'q' || l == 'j') len = 'Q';
                else if (l == 'z' || l == 't' || l == 'L') len = 'l';
                else break;
            }

            if (i >= fmt.Length) throw new HleFault("printf: format ends inside a conversion");
            char c = (char)fmt[i];
            switch (c)
            {
                case '%':
                    o.Add((byte)'%');
                    break;
                case 'd':
                case 'i':
                {
                    long v = len == 'Q' ? (long)args.DWord() : (int)args.Word();
                    if (len == 'h') v = (short)v;
                    else if (len == 'H') v = (sbyte)v;
                    string sign = v < 0 ? "-" : plus ? "+" : space ? " " : "";
                    Int(o, sign, "", Digits((ulong)(v < 0 ? -v : v), 10, false), prec, width, left, zero, false);
                    break;
                }
                case 'u':
                case 'x':
                case 'X':
                case 'o':
                {
                    ulong v = len == 'Q' ? args.DWord() : args.Word();
                    if (len == 'h') v = (ushort)v;
                    else if (len == 'H') v = (byte)v;
                    uint b = c == 'o' ? 8u : c == 'u' ? 10u : 16u;
                    string prefix = alt && v != 0 && b == 16 ? (c == 'X' ? "0X" : "0x") : "";
                    Int(o, "", prefix, Digits(v, b, c == 'X'), prec, width, left, zero, alt && c == 'o');
                    break;
                }
                case 'p':
                    // bionic prints a pointer as %#x does, and NULL as 0x0.
                    Int(o, "", "0x", Digits(args.Word(), 16, false), prec, width, left, zero, false);
                    break;
                case 'c':
                    if (len == 'l') throw new HleFault("printf: %lc is not supported");
                    Pad(o, "", new[] { (byte)args.Word() }, width, left, false);
                    break;
                case 's':
                {
                    if (len == 'l') throw new HleFault("printf: %ls is not supported");
                    uint p = args.Word();
                    byte[] s = p == 0 ? Encoding.ASCII.GetBytes("(null)") : cstr(p);
                    if (prec >= 0 && prec < s.Length) Array.Resize(ref s, prec);
                    Pad(o, "", s, width, left, false);
                    break;
                }
                case 'f':
                case 'F':
                case 'e':
                case 'E':
                case 'g':
                case 'G':
                {
                    double v = BitConverter.UInt64BitsToDouble(args.DWord());
                    bool neg = BitConverter.DoubleToInt64Bits(v) < 0;
                    string sign = neg ? "-" : plus ? "+" : space ? " " : "";
                    string body = Float(Math.Abs(v), c, prec < 0 ? 6 : prec, alt);
                    if (double.IsNaN(v)) sign = "";
                    Pad(o, sign, Encoding.ASCII.GetBytes(body), width, left, zero && double.IsFinite(v));
                    break;
                }
                case 'n':
                    n.Add(new NStore { Addr = args.Word(), Count = (uint)o.Count });
                    break;
                default:
                    throw new HleFault($"printf: conversion %{c} is not supported");
            }
        }

        return o.ToArray();
    }

    private static string Digits(ulong v, uint b, bool upper)
    {
        if (v == 0) return "0";
        string xd = upper ? "0123456789ABCDEF" : "0123456789abcdef";
        var s = new StringBuilder();
        for (; v != 0; v /= b) s.Insert(0, xd[(int)(v % b)]);
        return s.ToString();
    }

    // An integer: precision is the least number of digits (0 with value 0 prints none) and turns
    // the 0 flag off; %#o makes the first digit a 0.
    private static void Int(List<byte> o, string sign, string prefix, string digits, int prec, int width, bool left, bool zero,
        bool altOctal)
    {
        if (prec == 0 && digits == "0") digits = "";
        if (prec > digits.Length) digits = new string('0', prec - digits.Length) + digits;
        if (altOctal && !digits.StartsWith('0')) digits = "0" + digits;
        Pad(o, sign + prefix, Encoding.ASCII.GetBytes(digits), width, left, zero && prec < 0);
    }

    // Width padding: spaces on the left, spaces on the right ('-'), or zeros after sign and prefix.
    private static void Pad(List<byte> o, string head, byte[] body, int width, bool left, bool zero)
    {
        int fill = width - head.Length - body.Length;
        if (fill > 0 && !left && !zero) o.AddRange(Encoding.ASCII.GetBytes(new string(' ', fill)));
        o.AddRange(Encoding.ASCII.GetBytes(head));
        if (fill > 0 && !left && zero) o.AddRange(Encoding.ASCII.GetBytes(new string('0', fill)));
        o.AddRange(body);
        if (fill > 0 && left) o.AddRange(Encoding.ASCII.GetBytes(new string(' ', fill)));
    }

    // |v| (v >= 0) in %f, %e or %g form.
    private static string Float(double v, char c, int prec, bool alt)
    {
        bool upper = c is 'F' or 'E' or 'G';
        if (double.IsNaN(v)) return upper ? "NAN" : "nan";
        if (double.IsInfinity(v)) return upper ? "INF" : "inf";
        char lc = char.ToLowerInvariant(c);
        if (lc == 'f') return Fixed(v, prec, alt);
        if (lc == 'e') return Exp(v, prec, alt, upper, out _);
        // %g: precision P (0 counts as 1) and the exponent X of the %e form decide: P > X >= -4
        // prints %f with P-1-X decimals, else %e with P-1; trailing zeros go unless '#'.
        int p = prec == 0 ? 1 : prec;
        string e = Exp(v, p - 1, alt, upper, out int x);
        string s = p > x && x >= -4 ? Fixed(v, p - 1 - x, alt) : e;
        if (alt) return s;
        int ep = s.IndexOf(upper ? 'E' : 'e');
        string mant = ep < 0 ? s : s[..ep], tail = ep < 0 ? "" : s[ep..];
        if (mant.Contains('.')) mant = mant.TrimEnd('0').TrimEnd('.');
        return mant + tail;
    }

    private static string Fixed(double v, int prec, bool alt)
    {
        string d = Scaled(v, prec).ToString(CultureInfo.InvariantCulture).PadLeft(prec + 1, '0');
        return d[..^prec] + (prec > 0 || alt ? "." : "") + d[^prec..];
    }

    private static string Exp(double v, int prec, bool alt, bool upper, out int x)
    {
        // x is the decimal exponent of the rounded value: it is the one that leaves prec+1 digits.
        x = v == 0 ? 0 : (int)Math.Floor(Math.Log10(v));
        string d;
        for (;;)
        {
            d = Scaled(v, prec - x).ToString(CultureInfo.InvariantCulture);
            if (v != 0 && d.Length > prec + 1) x++;
            else if (v != 0 && d.Length < prec + 1) x--;
            else break;
        }

        if (v == 0) d = new string('0', prec + 1);
        string m = d[..1] + (prec > 0 || alt ? "." : "") + d[1..];
        return m + (upper ? "E" : "e") + (x < 0 ? "-" : "+") + Math.Abs(x).ToString("00", CultureInfo.InvariantCulture);
    }

    // round(v * 10^k), half to even, computed exactly from the double's bits.
    private static BigInteger Scaled(double v, int k)
    {
        long bits = BitConverter.DoubleToInt64Bits(v);
        int be = (int)(bits >> 52) & 0x7FF;
        long m = bits & 0xF_FFFF_FFFF_FFFF;
        if (be == 0) be = 1;
        else m |= 1L << 52;
        BigInteger num = m, den = BigInteger.One;
        int e2 = be - 1075;
        if (e2 > 0) num <<= e2;
        else den <<= -e2;
        if (k > 0) num *= BigInteger.Pow(10, k);
        else den *= BigInteger.Pow(10, -k);
        BigInteger q = BigInteger.DivRem(num, den, out BigInteger r);
        int cmp = (r * 2).CompareTo(den);
        if (cmp > 0 || (cmp == 0 && !q.IsEven)) q += 1;
        return q;
    }

    // ===== strtol / strtoul / strtod =====

    /// <summary>
    /// strtol-style parsing of s[start..end): spaces, a sign, a 0x prefix (base 16 or 0), a leading 0
    /// (base 0 means octal), digits. An out-of-range value is clamped to the type's limit
    /// (clamped is set); an unsigned parse of "-n" gives the negation modulo 2^bits, as strtoul
    /// does. With no digits, stop is start and the value 0.
    /// </summary>
    public static ulong StrToInt(byte[] s, int start, int end, uint @base, int bits, bool signed, out int stop, out bool clamped)
    {
        stop = start;
        clamped = false;
        if (@base == 1 || @base > 36) return 0;
        int i = start;
        while (i < end && IsSpace(s[i])) i++;
        bool neg = false;
        if (i < end && (s[i] == '+' || s[i] == '-')) neg = s[i++] == '-';
        // "0x" counts as a prefix only when a hex digit follows it; otherwise the "0" alone is read.
        if ((@base == 0 || @base == 16) && i + 2 < end && s[i] == '0' && (s[i + 1] | 32) == 'x' && Digit(s[i + 2]) < 16)
        {
            i += 2;
            @base = 16;
        }
        else if (@base == 0)
        {
            @base = i < end && s[i] == '0' ? 8u : 10u;
        }

        ulong max = bits == 64 ? ulong.MaxValue : (1UL << bits) - 1;
        ulong v = 0;
        bool over = false;
        int first = i;
        for (; i < end; i++)
        {
            int d = Digit(s[i]);
            if (d >= @base) break;
            if (!over && (v > (max - (ulong)d) / @base)) over = true;
            if (!over) v = v * @base + (ulong)d;
        }

        if (i == first) return 0;
        stop = i;
        if (signed)
        {
            // The magnitude limit is 2^(bits-1)-1 going up and 2^(bits-1) going down.
            ulong lim = (1UL << (bits - 1)) - (neg ? 0UL : 1UL);
            if (over || v > lim)
            {
                clamped = true;
                return neg ? unchecked((ulong)(-(long)(lim - 1) - 1)) : lim;
            }

            return neg ? unchecked((ulong)-(long)v) : v;
        }

        if (over)
        {
            clamped = true;
            return max;
        }

        return neg ? unchecked(0UL - v) & max : v;
    }

    /// <summary>
    /// strtod of s[start..end): spaces, a sign, then inf/infinity, nan or nan(...), a hex float
    /// (0x...p...) or a decimal, correctly rounded. Returns the double's bits; stop is start
    /// when nothing was parsed. Overflow gives +-inf and underflow +-0 or a subnormal.
    /// </summary>
    public static ulong StrToD(byte[] s, int start, int end, out int stop)
    {
        stop = start;
        int i = start;
        while (i < end && IsSpace(s[i])) i++;
        bool neg = false;
        if (i < end && (s[i] == '+' || s[i] == '-')) neg = s[i++] == '-';
        ulong sign = neg ? Libm.SignBit : 0;

        if (Word(s, i, end, "inf"))
        {
            stop = i + (Word(s, i, end, "infinity") ? 8 : 3);
            return sign | 0x7FF0_0000_0000_0000;
        }

        if (Word(s, i, end, "nan"))
        {
            stop = i + 3;
            int j = stop;
            if (j < end && s[j] == '(')
            {
                for (j++; j < end && (Digit(s[j]) < 36 || s[j] == '_'); j++) { }
                if (j < end && s[j] == ')') stop = j + 1;
            }

            return sign | Libm.NaN;
        }

        bool hex = i + 1 < end && s[i] == '0' && (s[i + 1] | 32) == 'x';
        int b = hex ? 16 : 10, p = hex ? i + 2 : i;
        // Mantissa digits, with the position of the point; the exponent letter counts only when
        // digits follow it.
        var mant = new StringBuilder();
        int nd = 0, point = -1;
        for (; p < end; p++)
        {
            if (s[p] == '.' && point < 0) { point = nd; continue; }
            if (Digit(s[p]) >= b) break;
            mant.Append((char)s[p]);
            nd++;
        }

        if (nd == 0)
        {
            // "0x" with no hex digit reads as the decimal 0.
            if (hex) { stop = i + 1; return sign; }
            return 0;
        }

        if (point < 0) point = nd;
        long exp = 0;
        int q = p;
        if (q < end && (s[q] | 32) == (hex ? 'p' : 'e'))
        {
            q++;
            bool eneg = false;
            if (q < end && (s[q] == '+' || s[q] == '-')) eneg = s[q++] == '-';
            if (q < end && s[q] >= '0' && s[q] <= '9')
            {
                for (; q < end && s[q] >= '0' && s[q] <= '9'; q++) exp = Math.Min(exp * 10 + s[q] - '0', 1_000_000);
                if (eneg) exp = -exp;
                p = q;
            }
        }

        stop = p;
        double v;
        if (hex)
        {
            // The hex digits as one integer, scaled by 2^(exp - 4 * fraction digits), rounded once.
            BigInteger m = BigInteger.Parse("0" + mant, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            v = m.IsZero ? 0 : Ldexp(m, exp - 4L * (nd - point));
        }
        else
        {
            v = double.Parse(mant + "e" + (exp - (nd - point)).ToString(CultureInfo.InvariantCulture), NumberStyles.Float,
                CultureInfo.InvariantCulture);
        }

        return sign | BitConverter.DoubleToUInt64Bits(v);
    }

    private static bool Word(byte[] s, int i, int end, string w)
    {
        if (end - i < w.Length) return false;
        for (int k = 0; k < w.Length; k++)
            if ((s[i + k] | 32) != w[k]) return false;
        return true;
    }

    // m * 2^e as a double, rounded to nearest even once (subnormals included).
    private static double Ldexp(BigInteger m, long e)
    {
        // The value lies in [2^(top-1), 2^top); it keeps 53 bits, fewer below 2^-1022, where the
        // last bit is 2^-1074.
        long top = (long)m.GetBitLength() + e;
        if (top > 1024) return double.PositiveInfinity;
        long keep = Math.Min(53, top + 1074);
        if (keep < 0) return 0;
        long shift = (long)m.GetBitLength() - keep;
        if (shift > 0)
        {
            BigInteger half = BigInteger.One << (int)(shift - 1);
            BigInteger r = m & ((half << 1) - 1);
            m >>= (int)shift;
            if (r > half || (r == half && !m.IsEven)) m += 1;
            e += shift;
        }

        return Math.ScaleB((double)m, (int)e);
    }

    // ===== UTF-8 =====

    /// <summary>Strict UTF-8: overlong forms, surrogates, values over U+10FFFF and broken sequences are faults.</summary>
    public static List<int> Utf8CodePoints(byte[] b, int start, int end)
    {
        var r = new List<int>();
        for (int i = start; i < end;)
        {
            int c = b[i++];
            if (c < 0x80)
            {
                r.Add(c);
                continue;
            }

            int n = c >= 0xF0 && c <= 0xF4 ? 3 : c >= 0xE0 && c <= 0xEF ? 2 : c >= 0xC2 && c <= 0xDF ? 1 : -1;
            if (n < 0) throw new HleFault($"invalid UTF-8 lead byte 0x{c:x2}");
            if (i + n > end) throw new HleFault("truncated UTF-8 sequence");
            int cp = c & (0x3F >> n);
            for (int k = 0; k < n; k++)
            {
                int t = b[i++];
                if ((t & 0xC0) != 0x80) throw new HleFault($"invalid UTF-8 continuation byte 0x{t:x2}");
                cp = (cp << 6) | (t & 0x3F);
            }

            if ((n == 2 && cp < 0x800) || (n == 3 && cp < 0x10000)) throw new HleFault($"overlong UTF-8 form of U+{cp:X4}");
            if (cp is >= 0xD800 and <= 0xDFFF) throw new HleFault($"UTF-8 encoded surrogate U+{cp:X4}");
            if (cp > 0x10FFFF) throw new HleFault("UTF-8 value above U+10FFFF");
            r.Add(cp);
        }

        return r;
    }

    // ===== sscanf =====

    /// <summary>
    /// sscanf: matches input against fmt and appends one item per assigned conversion (%n
    /// included). Returns the number of assigned conversions other than %n, or -1 when the input
    /// ran out before the first conversion.
    /// </summary>
    public static int Scan(byte[] input, byte[] fmt, List<ScanItem> items)
    {
        int pos = 0, count = 0;
        bool converted = false;
        for (int i = 0; i < fmt.Length; i++)
        {
            byte f = fmt[i];
            if (IsSpace(f))
            {
                while (pos < input.Length && IsSpace(input[pos])) pos++;
                continue;
            }

            if (f != '%' || (i + 1 < fmt.Length && fmt[i + 1] == '%'))
            {
                if (f == '%')
                {
                    i++;
                    while (pos < input.Length && IsSpace(input[pos])) pos++;
                }

                if (pos >= input.Length) return converted ? count : -1;
                if (input[pos] != f) return count;
                pos++;
                continue;
            }

            i++;
            bool skip = i < fmt.Length && fmt[i] == '*';
            if (skip) i++;
            int width = 0;
            while (i < fmt.Length && fmt[i] >= '0' && fmt[i] <= '9') width = width * 10 + fmt[i++] - '0';
            char len = ' ';
            for (; i < fmt.Length; i++)
            {
                byte l = fmt[i];
                if (l == 'h') len = len == 'h' ? 'H' : 'h';
                else if (l == 'l') len = len == 'l' ? 'Q' : 'l';
                else if (l == 'q' || l == 'j' || l == 'L') len = l == 'L' ? 'L' : 'Q';
                else if (l == 'z' || l == 't') len = 'l';
                else break;
            }

            if (i >= fmt.Length) throw new HleFault("sscanf: format ends inside a conversion");
            char c = (char)fmt[i];
            if (c == 'n')
            {
                if (!skip) items.Add(new ScanItem { Kind = ScanKind.I32, Value = (ulong)pos });
                continue;
            }

            if (c != 'c' && c != '[')
                while (pos < input.Length && IsSpace(input[pos])) pos++;
            if (pos >= input.Length) return converted ? count : -1;
            int lim = width > 0 ? Math.Min(input.Length, pos + width) : input.Length;
            var it = new ScanItem();
            switch (c)
            {
                case 'd':
                case 'i':
                case 'u':
                case 'o':
                case 'x':
                case 'X':
                case 'p':
                {
                    uint b = c is 'd' or 'u' ? 10u : c == 'i' ? 0u : c == 'o' ? 8u : 16u;
                    // Parsed as 64 bits; the target keeps the low bits, as bionic's vfscanf stores
                    // the strtoimax result.
                    ulong v = StrToInt(input, pos, lim, b, 64, c is 'd' or 'i', out int stop, out _);
                    if (stop == pos) return count;
                    pos = stop;
                    it.Value = v;
                    it.Kind = c == 'p' ? ScanKind.I32 : len switch { 'H' => ScanKind.I8, 'h' => ScanKind.I16, 'Q' => ScanKind.I64, _ => ScanKind.I32 };
                    break;
                }
                case 'f':
                case 'F':
                case 'e':
                case 'E':
                case 'g':
                case 'G':
                case 'a':
                {
                    ulong v = StrToD(input, pos, lim, out int stop);
                    if (stop == pos) return count;
                    pos = stop;
                    it.Value = v;
                    it.Kind = len is 'l' or 'L' or 'Q' ? ScanKind.F64 : ScanKind.F32;
                    break;
                }
                case 's':
                {
                    int st = pos;
                    while (pos < lim && !IsSpace(input[pos])) pos++;
                    it.Kind = ScanKind.Str;
                    it.Bytes = input[st..pos];
                    break;
                }
                case 'c':
                {
                    int w = width > 0 ? width : 1;
                    if (pos + w > input.Length) return converted ? count : -1;
                    it.Kind = ScanKind.Chars;
                    it.Bytes = input[pos..(pos + w)];
                    pos += w;
                    break;
                }
                case '[':
                {
                    // The set runs to the next ']' (a ']' first in the set is a member); '^'
                    // inverts it and a-b is a range.
                    int j = i + 1;
                    bool inv = j < fmt.Length && fmt[j] == '^';
                    if (inv) j++;
                    var set = new bool[256];
                    int sStart = j;
                    for (; j < fmt.Length && (fmt[j] != ']' || j == sStart); j++)
                    {
                        if (fmt[j] == '-' && j > sStart && j + 1 < fmt.Length && fmt[j + 1] != ']')
                        {
                            for (int k = fmt[j - 1]; k <= fmt[j + 1]; k++) set[k] = true;
                            j++;
                        }
                        else set[fmt[j]] = true;
                    }

                    if (j >= fmt.Length) throw new HleFault("sscanf: unterminated %[ set");
                    i = j;
                    int st = pos;
                    while (pos < lim && set[input[pos]] != inv) pos++;
                    if (pos == st) return count;
                    it.Kind = ScanKind.Str;
                    it.Bytes = input[st..pos];
                    break;
                }
                default:
                    throw new HleFault($"sscanf: conversion %{c} is not supported");
            }

            converted = true;
            if (skip) continue;
            items.Add(it);
            count++;
        }

        return count;
    }
}
