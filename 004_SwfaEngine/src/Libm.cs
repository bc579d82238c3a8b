using System;
using System.Runtime.CompilerServices;

namespace SwfaEngine
{
    /// <summary>
    /// Soft-float32 primitives working on raw IEEE-754 bit patterns. Each
    /// operation widens the float32 bits to a double (exactly), computes with
    /// the host's double arithmetic and narrows the result back to float32
    /// (round-to-nearest-even).
    /// </summary>
    public static class Libm
    {
        public const uint NaNF = 0x7FC00000;   // float NaN, default sign, payload = 0
        public const ulong NaN = 0x7FF8000000000000UL;   // double NaN, ditto
        public const ulong SignBit = 0x8000000000000000UL;

        /// <summary>
        /// These reinterpret the storage without numeric conversion, so NaN payloads and the sign
        /// of zero pass through unchanged.
        /// </summary>
        public static unsafe uint FloatBits(float f) => *(uint*)&f;
        public static unsafe float BitsFloat(uint u) => *(float*)&u;
        public static unsafe ulong DoubleBits(double d) => (ulong)*(long*)&d;
        public static unsafe double BitsDouble(ulong u) => *(double*)&u;

        /// <summary>fp_widen_D: no-op (double == double).</summary>
        public static unsafe double D(double x) { double t = x; return *&t; }

        /// <summary>DOUBLE_TO_FLOAT32 = fp_narrow (round to float32).</summary>
        public static unsafe double F32(double x) { float t = (float)x; return *&t; }

        // ---- float32 bits <-> double ----

        /// <summary>fp_unop_to_double_Is_float: widen a float32 to a double.</summary>
        public static double U2F(uint u)
        {
            // The sign moves from bit 31 to bit 63; exponent and fraction are split out for
            // rebiasing.
            ulong sign = (ulong)(u & 0x80000000u) << 32;
            uint exponent = (u >> 23) & 0xFF;
            uint mantissa = u & 0x7FFFFF;

            if (exponent == 0xFF)
            {
                if (mantissa == 0)
                    return BitsDouble(sign | 0x7FF0000000000000UL);              // inf
                // The 23 fraction bits move up by 29 to the top of the 52-bit double fraction, and
                // bit 22 (bit 51 after the shift) is forced on, so a signaling NaN comes out quiet
                // with its payload kept.
                return BitsDouble(sign | 0x7FF0000000000000UL
                    | ((ulong)(mantissa | 0x00400000u) << 29));                  // qNaN
            }
            if (exponent == 0)
            {
                if (mantissa == 0)
                    return BitsDouble(sign);                                     // +-0
                // subnormal float32 -> normalize the mantissa to a double
                int k = 22;
                while ((mantissa & (1u << k)) == 0) k--;
                // The loop stops at the highest set bit k because mantissa is nonzero, so the
                // value is 2^(k-149) times 1.f; the mask drops bit 52 into the implicit one.
                // Example: mantissa 1 gives k 0, exponent field 874 and fraction 0, which is
                // 2^-149.
                ulong frac = ((ulong)mantissa << (52 - k)) & 0xFFFFFFFFFFFFFUL;
                return BitsDouble(sign | ((ulong)(k - 149 + 1023) << 52) | frac);
            }
            // Every float32 is exact as a double. Example: 0x3F800000 (1.0f) becomes
            // 0x3FF0000000000000.
            return BitsDouble(sign | ((ulong)(exponent - 127 + 1023) << 52)
                | ((ulong)mantissa << 29));
        }

        /// <summary>fp_unop_from_double_Is_float: a double result's float32 bits.
        /// NaN results become a quiet float NaN that keeps the sign and the
        /// upper payload bits.</summary>
        public static uint F2U(double d)
        {
            ulong bits = DoubleBits(d);
            // Fraction bits 50..29 land in 21..0 and NaNF supplies the exponent and the quiet bit,
            // so a NaN widened by U2F and narrowed again keeps its bits apart from quieting.
            if ((bits & 0x7FFFFFFFFFFFFFFFUL) > 0x7FF0000000000000UL)
                return (uint)(bits >> 32) & 0x80000000u | NaNF | (uint)((bits >> 29) & 0x3FFFFFUL);
            // The cast rounds to nearest even; too-large values become infinity and tiny ones
            // subnormal or zero.
            return FloatBits((float)d);
        }

        /// <summary>Signaling NaN (exp all 1, mantissa != 0) -> quiet NaN with the
        /// same payload; every other value unchanged.</summary>
        public static uint QuietF(uint u)
        {
            if (IsNaNF(u)) return u | 0x00400000u;
            return u;
        }

        /// <summary>fp_unop_IsNaN</summary>
        public static bool IsNaNF(uint u) => (u & 0x7FFFFFFFu) > 0x7F800000u;
        public static bool IsNaN(ulong u) => (u & 0x7FFFFFFFFFFFFFFFUL) > 0x7FF0000000000000UL;

        /// <summary>
        /// Works on bits so that a zero magnitude still takes the sign of sgn, which a comparison
        /// cannot see.
        /// </summary>
        private static double CopySign(double mag, double sgn)
        {
            ulong a = DoubleBits(mag) & 0x7FFFFFFFFFFFFFFFUL;
            ulong b = DoubleBits(sgn) & SignBit;
            return BitsDouble(a | b);
        }

        // ---- libm/fdlibm/{e_sqrtf,s_floorf,s_ceilf,e_fmodf}.c ports ----

        /// <summary>e_sqrtff</summary>
        public static uint Sqrtf(uint a)
        {
            // A NaN input yields the default NaN; its payload is not carried over.
            if (IsNaNF(a)) return NaNF;
            double x = U2F(a);
            // -0.0 fails this test and reaches Math.Sqrt, which gives -0; -inf and every other
            // negative value give NaN.
            if (x < 0.0) return NaNF;
            return F2U(Math.Sqrt(x));                          // sqrtf == (float)sqrt(double)
        }

        // NaN is quieted; infinities and zeros of either sign are returned as
        // they are, and a zero result keeps the sign of x.
        /// <summary>s_floorff</summary>
        public static uint Floorf(uint a)
        {
            const uint bigX = 2139095040u;         // 0x7f800000
            if (IsNaNF(a)) return a | 0x00400000u;
            double x = U2F(a);
            // bigX is the float32 infinity magnitude; infinities and zeros of either sign leave
            // here with their own bits.
            if ((a & 0x7FFFFFFFu) == bigX || x == 0.0) return a;
            double fx = Math.Floor(x);
            // Math.Floor gives 0 only for x in (0, 1) here, so the zero takes the sign of x.
            if (fx == 0.0) fx = CopySign(fx, x);
            return F2U(fx);
        }

        /// <summary>s_ceilff</summary>
        public static uint Ceilf(uint a)
        {
            const uint bigX = 2139095040u;
            if (IsNaNF(a)) return a | 0x00400000u;
            double x = U2F(a);
            if ((a & 0x7FFFFFFFu) == bigX || x == 0.0) return a;
            double cx = Math.Ceiling(x);
            // x in (-1, 0) becomes -0 rather than +0. Example: ceilf(-0.5f) returns 0x80000000.
            if (cx == 0.0) cx = CopySign(0.0, x);
            return F2U(cx);
        }

        /// <summary>e_fmodff: integer shift-subtract remainder. A zero or NaN
        /// divisor or a non-finite dividend gives NaN; an infinite divisor
        /// gives x.</summary>
        public static uint Fmodf(uint a, uint b)
        {
            uint hx = a & 0x7FFFFFFFu, hy = b & 0x7FFFFFFFu;
            // Checked first, so fmodf(inf, 0) and fmodf(NaN, NaN) give the default NaN rather than
            // an input's payload.
            if (hy == 0 || hx >= 0x7F800000u || hy > 0x7F800000u)
                return NaNF;
            // Finite x with an infinite divisor comes back bit for bit, sign included.
            if (hy == 0x7F800000u) return a;                   // |y| == +-inf
            return FmodfExact(a, b);
        }

        private static uint FmodfExact(uint ux, uint uy)
        {
            // With the signs stripped, float32 bit patterns order the same as their values, so the
            // integer comparisons below compare magnitudes.
            int x = (int)ux, y = (int)uy;
            int sx = x & unchecked((int)0x80000000);
            x ^= sx;
            y &= 0x7FFFFFFF;
            if (x < y) return ux;             // |x| < |y| -> x, with the sign of x
            if (x == y) return (uint)sx;      // |x| == |y| -> 0, with the sign of x
            int ix, iy, i;
            // ix and iy are unbiased exponents; for a subnormal each leading zero below bit 23
            // lowers it by one from -126.
            if (x < 0x00800000)
            {
                ix = -126;
                for (i = x << 8; i > 0; i <<= 1) ix -= 1;
            }
            else ix = (x >> 23) - 127;
            if (y < 0x00800000)
            {
                iy = -126;
                for (i = y << 8; i >= 0; i <<= 1) iy -= 1;
            }
            else iy = (y >> 23) - 127;
            // Both operands become integer significands with the leading bit at bit 23: the
            // implicit bit is restored for normals, subnormals are shifted up.
            if (ix >= -126) x = (int)(0x00800000 | ((uint)x & 0x007FFFFF));
            else { i = -126 - ix; x <<= i; }
            if (iy >= -126) y = (int)(0x00800000 | ((uint)y & 0x007FFFFF));
            else { i = -126 - iy; y <<= i; }
            /* fmod(x,y) by shift-subtract */
            int n = ix - iy;
            int z;
            // Binary long division over n = ix - iy >= 0 steps (|x| > |y| here); x stays below 2*y
            // < 2^25, so int never overflows.
            while (n-- != 0)
            {
                z = x - y;
                if (z < 0) { x += x; continue; }
                if (z == 0) return (uint)sx;  // return Zero*x
                else x = z + z;
            }
            z = x - y;
            if (z >= 0) x = z;
            if (x == 0) return (uint)sx;      // return Zero*x
            while (x < 0x00800000) { x <<= 1; iy -= 1; }
            // Below the normal range the result is stored as a subnormal by shifting right.
            // Example: fmodf(5.5f, 2.0f) takes one loop step (0xB00000 - 0x800000, doubled to
            // 0x600000), keeps 0x600000, normalizes to 0xC00000 with iy 0 and packs 0x3FC00000,
            // 1.5f.
            if (iy >= -126) x = (x - 0x00800000) | ((iy + 127) << 23);
            else { i = -126 - iy; x >>= i; }
            // The result always carries the sign of x.
            return (uint)(x | sx);
        }

        // ---- libm/math/hostsf.c ---------------------------------------------

        /// <summary>hostsf_sin: IS_NAN || IS_INFINITE -> qNaN, else (float)sin(x).</summary>
        public static uint HostSinf(uint a)
        {
            // Infinities and NaNs alike give the default NaN; a NaN's payload is not kept.
            if ((a & 0x7FFFFFFFu) >= 0x7F800000u) return NaNF;
            if ((a & 0x7FFFFFFFu) == 0u) return a;             // keep the sign of +-0
            return F2U(Math.Sin(U2F(a)));
        }

        /// <summary>hostsf_cos</summary>
        public static uint HostCosf(uint a)
        {
            if ((a & 0x7FFFFFFFu) >= 0x7F800000u) return NaNF;
            return F2U(Math.Cos(U2F(a)));
        }

        /// <summary>hostsf_tan: a zero input is returned as is (tan is
        /// odd-symmetric: tan(-0) == -0).</summary>
        public static uint HostTanf(uint a)
        {
            if ((a & 0x7FFFFFFFu) >= 0x7F800000u) return NaNF;
            if ((a & 0x7FFFFFFFu) == 0u) return a;
            return F2U(Math.Tan(U2F(a)));
        }

        /// <summary>hostsf_acos: out-of-range or NaN input gives a qNaN,
        /// everything else (float)acos(x).</summary>
        public static uint HostAcosf(uint a)
        {
            if (IsNaNF(a)) return NaNF;
            double x = U2F(a);
            if (!(-1.0 <= x && x <= 1.0)) return NaNF;         // also "x is NaN"
            return F2U(Math.Acos(x));
        }

        // ---- libm/math/hostdouble.c -----------------------------------------

        /// <summary>host_pow: the C special cases for non-finite operands and
        /// the host's pow for the rest. A NaN result becomes the default NaN,
        /// and an infinite result from a zero base gives NaN.</summary>
        public static ulong HostPow(ulong ux, ulong uy)
        {
            const ulong sigExpMask = 0x7FF0000000000000UL;
            double x = BitsDouble(ux), y = BitsDouble(uy);
            bool xFinite = (ux & sigExpMask) != sigExpMask;
            bool yFinite = (uy & sigExpMask) != sigExpMask;

            if (!(xFinite && yFinite))                // at least one is not finite
            {
                // ---- NaN operands ----
                if (IsNaN(ux)) return y != 0.0 ? ux : DoubleBits(1.0);     // pow(NaN, 0) == 1
                // Only +1 qualifies; -1 ^ NaN returns y.
                if (IsNaN(uy)) return x != 1.0 ? uy : DoubleBits(1.0);     // pow(1, NaN) == 1

                // ---- the x is infinite ----
                if (!xFinite)
                {
                    // An infinite y never counts as odd. Example: pow(-inf, 3) is -inf, pow(-inf,
                    // 2) is +inf, pow(-inf, -3) is -0.
                    bool yIsOdd = yFinite && IsOddInteger(y);
                    if (y > 0.0)                              // +-Inf ^ <pos> == +-Inf
                        return yIsOdd ? ux : (ux & 0x7FFFFFFFFFFFFFFFUL);
                    if (y == 0.0) return DoubleBits(1.0);     // +-Inf ^ +-0 == 1
                    // +-Inf ^ <neg> == +-0
                    return yIsOdd ? (ux & SignBit) : 0UL;
                }

                // ---- the y is infinite and x is finite ----
                double ax = Math.Abs(x);
                if (ax == 1.0) return DoubleBits(1.0);                     // +-1 ^ +-Inf == 1
                if (y > 0.0 && ax > 1.0) return uy;             // +-x (|x|>1) ^ (+Inf) == +Inf
                // uy is -inf here; flipping its sign gives +inf.
                if (y < 0.0 && ax < 1.0) return uy ^ SignBit;   // +-x (|x|<1) ^ (-Inf) == +Inf
                // What remains is |x| > 1 with -inf or |x| < 1 (zero included) with +inf, both +0.
                return 0UL;                                     // +-x ^ +-Inf == 0
            }

            // x and y are finite
            ulong bits = DoubleBits(D(Math.Pow(x, y)));
            // A host NaN, e.g. from a negative base with a non-integer exponent, is replaced by
            // the default NaN.
            if (IsNaN(bits)) return NaN;              // default NaN
            if ((bits & 0x7FFFFFFFFFFFFFFFUL) == sigExpMask)   // +-Inf
            {
                if (x == 0.0) return NaN;                       // +-0 ^ <neg> == NaN
                if (x < 0.0 && IsOddInteger(y))
                    return sigExpMask | SignBit;                // <neg> ^ odd == -Inf
                // Any other overflow gives +inf, including a negative base with an even integer
                // exponent.
                return sigExpMask;
            }
            return bits;
        }

        /// <summary>True when y is an odd integer. Beyond 2^53 every double is
        /// even, so the long cast is only reached below that and can never
        /// overflow.</summary>
        private static bool IsOddInteger(double y)
        {
            if (Math.Floor(y) != y || Math.Abs(y) >= 9007199254740992.0) return false;
            return ((long)y & 1) != 0;
        }
    }
}
