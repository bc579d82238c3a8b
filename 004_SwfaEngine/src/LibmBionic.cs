using System;
using System.Runtime.CompilerServices;

namespace SwfaEngine
{
    /// <summary>
    /// Bionic libm primitives (sinf, cosf, acosf, tanf, pow) reproduced on raw
    /// bit patterns. The shared polynomial, range reduction, log and exp
    /// helpers are kept as private methods, and the intermediate roundings of
    /// the C code are kept in the same order.
    /// </summary>
    public static class LibmBionic
    {
        private const uint NaNF = 0x7FC00000;
        private const ulong InfBits = 0x7FF0000000000000UL;
        private const ulong OneBits = 0x3FF0000000000000UL;
        /// <summary>
        /// Mask27 keeps 25 fraction bits (26 significant with the implicit one), Mask32 keeps 20;
        /// two values cut by Mask27 multiply exactly in double, since 26 + 26 &lt;= 53.
        /// </summary>
        private const ulong Mask27 = 0xFFFFFFFFF8000000UL;
        private const ulong Mask32 = 0xFFFFFFFF00000000UL;

        private static double U2F(uint u) => Libm.U2F(u);
        private static uint F2U(double d) => Libm.F2U(d);
        private static double F32(double x) => Libm.F32(x);
        private static double D(double x) => Libm.D(x);
        private static ulong Bits(double d) => Libm.DoubleBits(d);
        private static double Dbl(ulong u) => Libm.BitsDouble(u);

        // ---- s_sinf.c / s_cosf.c: __sincosf_poly --------------------------

        private static uint SinfPoly(double x, double x2, double[] p, int n)
        {
            double x3, x4, x5, x6;
            // Even n selects the sine polynomial (p[7..9]), odd n the cosine one (p[2..6]); the
            // sum is rounded to float32 only once, in F2U.
            if ((n & 1) == 0)                    // sine polynomial
            {
                x3 = x * x2;
                double t1 = p[8] + x2 * p[9];
                x5 = x3 * x2;
                double t2 = x + x3 * p[7];
                return F2U(t2 + x5 * t1);
            }
            // cosine polynomial
            x4 = x2 * x2;
            double s1 = p[5] + x2 * p[6];
            double s2 = p[2] + x2 * p[3];
            x6 = x4 * x2;
            return F2U(s2 + x4 * p[4] + x6 * s1);
        }

        /// <summary>|x| &lt; 120: n is taken from x*p[0], and x is reduced
        /// by n*p[1].</summary>
        private static double ReduceFast(double x, double[] p, out int n)
        {
            double xn = D(x * p[0]);
            // n is (int)xn / 2^24 rounded to nearest with halves upward, through the added 2^23
            // and the arithmetic shift. Example: xn 0x1800000 gives 2, 0x17FFFFF gives 1,
            // -0x1800000 gives -1.
            n = ((int)xn + 0x800000) >> 24;
            return x - n * p[1];
        }

        /// <summary>120 &lt;= |x| &lt; inf: reduction with the 4/pi bit table;
        /// np receives the quadrant.</summary>
        private static double ReduceLarge(uint xi, out int np)
        {
            // The sign bit is never read here; callers fold it into the quadrant.
            uint[] ipioBits = LibmTables.InvPio4;
            int j = (int)(xi >> 26) & 0xF;
            int ie = (int)(xi >> 23) & 0x7;

            // The 24-bit significand shifted by at most 7 fits in 31 bits.
            uint qq = (xi & 0xFFFFFF | 0x800000) << ie; /* NB: need unsigned */
            // This uint * uint product wraps mod 2^32; only its low 32 bits are needed, because
            // the next step moves them into the top half.
            ulong cc = qq * ipioBits[j];
            ulong qhh = (ulong)qq * ipioBits[j + 4];
            ulong chh = (ulong)qq * ipioBits[j + 8];
            cc = chh >> 32 | cc << 32;
            cc += qhh;                                  /* NB: sum may overflow */
            // + binds tighter than >>, so 2^61 is added first: q is the product rounded to the
            // nearest multiple of 2^62, a value from 0 to 3.
            ulong q = cc + 0x2000000000000000UL >> 62;
            // What remains is a signed fraction of a quadrant in [-2^61, 2^61), read as a long.
            cc -= q << 62;                              /* mod 2^64 */
            double z = D((long)cc) * LibmTables.Pi63;
            np = (int)q;
            return z;
        }

        /// <summary>s_sinf.c inputs one narrowed float32.</summary>
        public static uint Sinf(uint a)
        {
            uint bits = Libm.QuietF(a);
            // The sign is dropped; these 11 bits are the exponent plus the top three fraction
            // bits, so the thresholds fall on eighths of an octave.
            uint abstop = (bits >> 20) & 2047;   // 0x7ff
            double x = U2F(bits);
            double[] p = LibmTables.SincosfTab0;

            if (abstop < 0x3f4)                  // |x| < pi/4
            {
                double x2 = x * x;
                if (abstop < 0x398)              // |x| < 2^-12
                    return bits;
                return SinfPoly(x, x2, p, 0);
            }
            if (abstop < 0x42f)                  // |x| < 120
            {
                x = ReduceFast(x, p, out int n);
                // x*x is formed from the reduced x before the sign factor; quadrants 2 and 3
                // switch to SincosfTab1.
                double s = LibmTables.SincosfSign[n & 3];
                if ((n & 2) != 0) p = LibmTables.SincosfTab1;
                return SinfPoly(x * s, x * x, p, n);
            }
            if (abstop < 0x7f8)                  // |x| < +inf
            {
                // signbit is 0 or 1; since ReduceLarge ignores the sign, it is added to the
                // quadrant instead.
                int signbit = (int)bits >>> 31;
                x = ReduceLarge(bits, out int n);
                double s = LibmTables.SincosfSign[(n + signbit) & 3];
                if (((n + signbit) & 2) != 0) p = LibmTables.SincosfTab1;
                return SinfPoly(x * s, x * x, p, n);
            }
            return NaNF;
        }

        /// <summary>s_cosf.c -- the same head on the cosine tables (cos(0) == 1).</summary>
        public static uint Cosf(uint a)
        {
            uint bits = Libm.QuietF(a);
            uint abstop = (bits >> 20) & 2047;
            double x = U2F(bits);
            double[] p = LibmTables.SincosfTab0;

            if (abstop < 0x3f4)
            {
                double x2 = x * x;
                if (abstop < 0x398)
                    return 0x3f800000;           // 1.0f
                return SinfPoly(x, x2, p, 1);
            }
            if (abstop < 0x42f)
            {
                x = ReduceFast(x, p, out int n);
                double s = LibmTables.SincosfSign[n & 3];
                if ((n & 2) != 0) p = LibmTables.SincosfTab1;
                // Flipping the low bit of n swaps the sine and cosine polynomials, cosine being
                // sine shifted by a quarter period.
                return SinfPoly(x * s, x * x, p, n ^ 1);
            }
            if (abstop < 0x7f8)
            {
                int signbit = (int)bits >>> 31;
                x = ReduceLarge(bits, out int n);
                double s = LibmTables.SincosfSign[(n + signbit) & 3];
                if (((n + signbit) & 2) != 0) p = LibmTables.SincosfTab1;
                return SinfPoly(x * s, x * x, p, n ^ 1);
            }
            return NaNF;
        }

        // ---- math_log_data.c: the log step of pow ---------------------------

        // log(x) as y + tail, with x = 2^k z and z in the table's subinterval.
        private static void LogInline(ulong ix, out double y, out double tail)
        {
            // The subtraction may wrap below the offset, and the arithmetic shift then gives a
            // negative k. i takes the 7 bits under the exponent, one of 128 table rows.
            ulong tmp = unchecked(ix - 0x3FE6955500000000UL);
            int i = (int)((tmp >> (52 - 7)) % 128);
            long k = (long)tmp >> 52;      // arithmetic shift for the tail
            // Removing k's exponent bits from ix gives z = x / 2^k.
            ulong iz = ix - (tmp & 0xFFF0000000000000UL);
            double z = Dbl(iz);
            double kd = k;

            double[] tab = LibmTables.PowTab;
            double invc = tab[3 * i], logc = tab[3 * i + 1], logctail = tab[3 * i + 2];

            // Split z into a high part rounded to 21 mantissa bits and the rest
            double zhi = Dbl((iz + 0x80000000UL) & Mask32);
            // zhi + zlo equals z exactly.
            double zlo = z - zhi;

            double r = zhi * invc - 1.0;
            double rLo = zlo * invc;
            double r2 = r + rLo;

            double t1 = kd * LibmTables.PowLn2Hi + logc;
            double t2 = t1 + r2;
            double lo1 = kd * LibmTables.PowLn2Lo + logctail;
            // lo2 is the rounding error of t2 = t1 + r2.
            double lo2 = t1 - t2 + r2;

            double p = LibmTables.A0 * r2;
            double pr2 = r2 * p;
            double hi = r2 * pr2;

            // Evaluation is optimized assuming superscalar pipelined execution
            double ar2 = LibmTables.A0 * r;
            double ar2sq = r * ar2;
            double hiSum = t2 + ar2sq;
            double rLoSum = rLo * (p + ar2);
            // hiTail is the rounding error of hiSum.
            double hiTail = t2 - hiSum + ar2sq;

            double poly = hi * (LibmTables.A1 + r2 * LibmTables.A2 + pr2
                                * (LibmTables.A3 + r2 * LibmTables.A4 + pr2
                                   * (LibmTables.A5 + r2 * LibmTables.A6)));
            double lo = lo1 + lo2 + rLoSum + hiTail + poly;

            // y is the rounded total and tail what that rounding dropped, so y + tail carries
            // log(x) beyond double precision.
            y = D(hiSum + lo);
            tail = hiSum - y + lo;
        }

        // ---- math_exp.c: __exp_inline -------------------------------------

        // Handle sbits (the scale value) going subnormal or overflowing
        private static ulong SpecialCase(double tmp, ulong sbits, ulong ki)
        {
            if ((ki & 0x80000000UL) == 0)
            {
                // k > 0: the exponent of the scale might have overflowed
                sbits -= 1009UL << 52;
                double sd0 = Dbl(sbits);
                double sdtmp0 = sd0 + sd0 * tmp;
                double result = LibmTables.P2_1009 * sdtmp0;
                return Bits(D(result));
            }
            // k < 0, need special care in the subnormal range
            sbits += 1022UL << 52;
            double sd = Dbl(sbits);
            double sdtmp = sd + sd * tmp;
            if (Math.Abs(sdtmp) < 1.0)
            {
                /* Round the result to the correct DP outcome.
                   An offset of -1022 in the exponents of inputs and output
                   (compared to a normal 2^k multiply) ensures that all bits of
                   the DP result are computed. */
                double one = sdtmp < 0.0 ? -1.0 : 1.0;

                double sdtmp1 = sd - sdtmp + sd * tmp;
                double oneMasked = one + sdtmp;

                sdtmp1 = one - oneMasked + sdtmp + sdtmp1;
                sdtmp = D(oneMasked + sdtmp1) - one;

                /* A zero result keeps the sign of the scale. */
                if (sdtmp == 0.0) sdtmp = Dbl(sbits & Libm.SignBit);
            }
            double resultVal = LibmTables.P2_m1022 * sdtmp;
            return Bits(D(resultVal));
        }

        /// <summary>Compute exp(x + xtail) in double precision. signBias is
        /// added to the scale's exponent bits; a nonzero value negates the
        /// result.</summary>
        private static ulong ExpInline(double x, double xtail, ulong signBias)
        {
            uint abstop = (uint)(Bits(x) >> 52) & 0x7FFu;
            // The unsigned subtraction wraps for abstop below 0x3c9, so one comparison catches
            // both the tiny and the large range.
            if (abstop - 0x3c9 >= 0x03f)     // |x| < 2^-54 or |x| >= 512
            {
                if (abstop - 0x3c9 >= 0x80000000u)     // x is tiny, return +-1.0
                {
                    double tiny = 1.0 + x;
                    return Bits(signBias != 0 ? -tiny : tiny);
                }
                // |x| >= 1024, inf or nan
                if (abstop >= 0x409)
                {
                    ulong sx = Bits(x);
                    // Negative x underflows to zero, positive x overflows to infinity; signBias
                    // picks the sign of either.
                    if (sx >> 63 != 0)
                    {
                        return signBias == 0 ? 0UL : Libm.SignBit;
                    }
                    return signBias == 0 ? InfBits : (InfBits | Libm.SignBit);
                }
                // abstop 0 is a flag: 512 <= |x| < 1024 runs the main path and finishes in
                // SpecialCase.
                abstop = 0;       // large: handled by SpecialCase
            }

            // exp_inline main path
            double xd = D(LibmTables.ExpInvLn2N * x + LibmTables.ExpShift);
            ulong ku = Bits(xd);
            xd -= LibmTables.ExpShift;
            double r = x + xd * LibmTables.ExpNegLn2HiN + xd * LibmTables.ExpNegLn2LoN;
            r += xtail;
            // Two ulong entries per row; ku mod 128 uses only the low bits, so a negative k
            // indexes correctly too.
            int i = 2 * (int)(ku % EXP_TABLE_N);
            // The bits of k above the low seven reach the exponent field, and signBias (0x800 <<
            // 7) ends up at 0x800 << 52, the sign bit, which makes the result negative.
            ulong top = (ku + signBias) << (52 - EXP_TABLE_BITS);
            double t0b = Dbl(LibmTables.ExpTab[i]);
            // Adding top to the entry's bits scales it by a power of two with no carry check;
            // SpecialCase covers the range where that fails.
            ulong tBits = LibmTables.ExpTab[i + 1] + top;

            double r2 = r * r;
            // The result is scale * (1 + tmp), formed as t + t*tmp.
            double tmp = t0b + r + r2 * (LibmTables.EC2 + r * LibmTables.EC3) + r2 * r2 * (LibmTables.EC4 + r * LibmTables.EC5);

            if (abstop == 0) return SpecialCase(tmp, tBits, ku);

            double t = Dbl(tBits);
            return Bits(t + t * tmp);
        }

        private const int EXP_TABLE_BITS = 7;
        private const int EXP_TABLE_N = 1 << EXP_TABLE_BITS;

        // ---- math_pow.c ----------------------------------------------------

        /// <returns>0 when y is not an integer, 2 when y is even, 1 when y is
        /// an odd integer.</returns>
        private static int CheckInt(ulong iy)
        {
            int e = (int)(iy >> 52) & 0x7ff;
            // |y| < 1, zero included, is reported as not an integer.
            if (e < 0x3ff) return 0;
            if (e > 0x3ff + 52) return 2;
            // Nonzero bits below the units place mean a fraction; otherwise the units bit decides.
            // Example: 3.0 (0x4008000000000000) has e 0x400, no bits under bit 51 and bit 51 set,
            // so 1.
            if ((iy & (1UL << (0x3ff + 52 - e)) - 1) != 0) return 0;
            if ((iy & (1UL << (0x3ff + 52 - e))) != 0) return 1;
            return 2;
        }

        /// <summary>i is 0, +-Inf or NaN (sign ignored).</summary>
        private static bool ZeroInfNan(ulong i) => 2 * i - 1 >= 2 * InfBits - 1;

        public static ulong Pow(ulong ix, ulong iy)
        {
            ulong sign_bias = 0;
            uint ahx = (uint)(ix >> 52);
            uint aly = (uint)(iy >> 52);

            // ahx includes the sign, so a negative, zero, subnormal, infinite or NaN x fails the
            // wrapped range test; the second test catches |y| outside [2^-65, 2^63).
            if (ahx - 0x001U >= 0x7ffU - 0x001U || (aly & 0x7ffU) - 0x3beU >= 0x80U)
            {
                if (ZeroInfNan(iy))
                {
                    // y = +-0 gives 1 even for a NaN x, and x = +1 gives 1 even for a NaN y.
                    if (2 * iy == 0) return OneBits;
                    if (ix == OneBits) return OneBits;
                    if (2 * ix > 2 * InfBits || 2 * iy > 2 * InfBits)
                        return (Libm.IsNaN(ix) ? ix : iy) | (1UL << 51);
                    if (2 * ix == 2 * OneBits) return OneBits;
                    if (2 * ix < 2 * OneBits == (iy >> 63 == 0)) return 0; // |x|<1 && y==inf or |x|>1 && y==-inf.
                    return InfBits;  // |x|<1 && y==-inf or |x|>1 && y==inf.
                }
                if (ZeroInfNan(ix))
                {
                    bool odd = (ix >> 63) != 0 && CheckInt(iy) == 1;
                    if (Libm.IsNaN(ix))
                    {
                        ulong qnan = ix | (1UL << 51);
                        return odd ? qnan ^ Libm.SignBit : qnan;
                    }
                    double fxs = Dbl(ix);
                    double fxss = fxs * fxs;                 // x*x
                    if (odd) fxss = -fxss;                   // x==-0 && y is odd int
                    // x is +-0 or +-inf, so x*x is +0 or +inf, negated for a negative x with odd
                    // y, and a negative y takes the reciprocal. Example: pow(-0, -3) = 1/(-0) =
                    // -inf.
                    return Bits((iy >> 63) != 0 ? 1.0 / fxss : fxss);
                }
                // x and y are finite
                if ((ix >> 63) != 0)              // x is negative
                {
                    int yint = CheckInt(iy);
                    // A negative base with a non-integer exponent gives the default NaN.
                    if (yint == 0) return Libm.NaN;
                    // ExpInline moves this into the sign bit.
                    if (yint == 1) sign_bias = 0x800UL << EXP_TABLE_BITS;
                    ix &= 0x7fffffffffffffffUL;
                    ahx &= 0x7ff;
                }
                if ((aly & 0x7ffU) - 0x3beU >= 0x80U)     // |y| < 2^-65 or |y| >= 2^63
                {
                    if (ix == OneBits) return OneBits;
                    if ((aly & 0x7ffU) < 0x3beU) return Bits(ix > OneBits ? 1.0 + Dbl(iy) : 1.0 - Dbl(iy));
                    // |y| >= 2^63 is always an even integer, so no sign applies: the result is 0
                    // or +inf depending on |x| against 1 and the sign of y.
                    if (ix > OneBits != (aly < 0x800)) return 0;
                    return InfBits;
                }
                if (ahx == 0)       // x is subnormal, normalize it
                {
                    ulong mant = ix & 0x000fffffffffffffUL;
                    int topbit = 51;
                    while ((mant & (1UL << topbit)) == 0) topbit -= 1;
                    // The top fraction bit moves into the implicit place with exponent field
                    // topbit + 1, then 52 comes off, leaving the field at zero or wrapped below
                    // it. ix is then no valid double, but LogInline applies only wrapping
                    // subtraction and an arithmetic shift, which still give the true exponent.
                    ix = (ulong)(topbit + 1) << 52 | (mant << (52 - topbit)) & 0x000fffffffffffffUL;
                    ix -= 52UL << 52;
                }
            }

            LogInline(ix, out double logHi, out double logLo);

            double yd = Dbl(iy);
            // y and log(x) are each cut to 26 significant bits, so yhi * lhi is exact and the
            // other products go into xtail.
            double yhi = Dbl(iy & Mask27);
            double ylo = yd - yhi;

            double lhi = Dbl(Bits(logHi) & Mask27);
            double llo = logHi - lhi + logLo;

            double x = yhi * lhi;
            double xtail = ylo * lhi + yd * llo;

            return ExpInline(x, xtail, sign_bias);
        }

        // ---- e_acosf.c ----------------------------------------------------

        /// <summary>s_acosf: acosf(x) as a polynomial with three branches,
        /// computed in float32 with sequential roundings (each F32()), then
        /// DOUBLE_TO_FLOAT32'd back to float.</summary>
        public static uint Acosf(uint a)
        {
            uint uxi = Libm.QuietF(a);
            // As an int, sign is negative exactly when the sign bit is set.
            int sign = (int)uxi;
            uint ix = uxi & 0x7fffffff;
            double x = U2F(uxi);
            double one = LibmTables.AcosOne;
            double pi = LibmTables.AcosPi;
            double pio2Hi = LibmTables.AcosPio2Hi;
            double pio2Lo = LibmTables.AcosPio2Lo;
            double ps0 = LibmTables.AcosPS0, ps1 = LibmTables.AcosPS1, ps2 = LibmTables.AcosPS2;
            double qs1 = LibmTables.AcosQS1;

            double z, p, q, r, w, s, c, df;

            if (ix >= 0x3F800000)
            {
                if (ix == 0x3F800000)
                {
                    if (sign > 0) return 0u; // acosf(1) = 0
                    return F2U(F32(pi + F32(2.0 * pio2Lo)));  // acosf(-1) = pi
                }
                return NaNF;                 // |x| > 1 -> NaN
            }
            if (ix < 0x3F000000)             // |x| < 0.5
            {
                if (ix <= 0x32800000) return F2U(F32(pio2Hi + pio2Lo)); // tiny
                // Each intermediate passes through F32, rounding to float32 step by step;
                // regrouping these changes results.
                z = F32(x * x);
                p = F32(z * F32(ps0 + F32(z * F32(ps1 + F32(z * ps2)))));
                q = F32(one + F32(z * qs1));
                r = F32(p / q);
                return F2U(F32(pio2Hi - F32(x - F32(pio2Lo - F32(x * r)))));
            }
            if (sign < 0)                   // x <= -0.5
            {
                z = F32(F32(one + x) * 0.5f);
                p = F32(z * F32(ps0 + F32(z * F32(ps1 + F32(z * ps2)))));
                q = F32(one + F32(z * qs1));
                s = F32(Math.Sqrt(z));
                r = F32(p / q);
                w = F32(F32(r * s) - pio2Lo);
                return F2U(F32(pi - F32(2.0 * F32(s + w))));
            }
            // x > 0.5
            z = F32(F32(one - x) * 0.5f);
            s = F32(Math.Sqrt(z));
            // With the low 12 fraction bits cleared, df has at most 12 significant bits, so df*df
            // is exact in float32 and c recovers s - df.
            df = U2F(Libm.F2U(s) & 0xFFFFF000);   // high bits of s
            c = F32(F32(z - F32(df * df)) / F32(s + df));
            p = F32(z * F32(ps0 + F32(z * F32(ps1 + F32(z * ps2)))));
            q = F32(one + F32(z * qs1));
            r = F32(p / q);
            w = F32(F32(r * s) + c);
            return F2U(F32(2.0 * F32(df + w)));
        }

        // ---- e_tanf.c ------------------------------------------------------

        private static uint KernelTandf(double x, int iy)
        {
            double[] t = LibmTables.TanT;
            double z = x * x;
            double z4 = z * z;
            double w = z * x;
            double r = t[2] + z * t[3];
            double u = t[0] + z * t[1];
            r = x + w * u + w * z4 * (r + z4 * (t[4] + z * t[5]));
            // iy 1 returns r, -1 returns -1/r.
            return iy == 1 ? F2U(r) : F2U(-1.0 / r);
        }

        public static uint Tanf(uint a)
        {
            uint uxi = Libm.QuietF(a);
            int sign = (int)uxi;
            uint ix = uxi & 0x7fffffff;
            double x = U2F(uxi);

            if (ix <= 0x3f490fda)   // |x| ~<= pi/4
            {
                if (ix < 0x39800000)   // |x| < 2^-12
                    if ((int)x == 0) return uxi;
                return KernelTandf(x, 1);
            }
            if (ix <= 0x407b53d1)   // |x| ~<= 5*pi/4
            {
                // The T1Pio2 and T3Pio2 steps use -1/r, T2Pio2 and T4Pio2 use r; the constant is
                // subtracted for positive x and added for negative x.
                if (ix <= 0x4016cbe3)   // |x| ~<= 3pi/4
                    return KernelTandf(x + (sign > 0 ? -LibmTables.T1Pio2 : LibmTables.T1Pio2), -1);
                return KernelTandf(x + (sign > 0 ? -LibmTables.T2Pio2 : LibmTables.T2Pio2), 1);
            }
            if (ix <= 0x40e231d5)   // |x| ~<= 9*pi/4
            {
                if (ix <= 0x40afeddf)   // |x| ~<= 7*pi/4
                    return KernelTandf(x + (sign > 0 ? -LibmTables.T3Pio2 : LibmTables.T3Pio2), -1);
                return KernelTandf(x + (sign > 0 ? -LibmTables.T4Pio2 : LibmTables.T4Pio2), 1);
            }
            if (ix >= 0x7f800000)   // inf or NaN
                return NaNF;
            if (ix < 0x4dc90fdb)    // |x| ~< 2^28*pi/2
            {
                // Medium-size argument reduction by the nearest multiple of pi/2
                double xf = D(x * LibmTables.InvPio2 + LibmTables.Shift52);
                xf = D(xf - LibmTables.Shift52);
                int n = (int)xf;
                // The multiple comes off in two parts, Pio2_1 first and the tail Pio2_1t last.
                double xc = x - xf * LibmTables.Pio2_1;
                double xt = xf * LibmTables.Pio2_1t;
                // Even n gives 1 (r), odd n gives -1 (-1/r). Example: n 3 gives 1 - 2 = -1.
                return KernelTandf(xc - xt, 1 - ((n & 1) << 1));
            }
            throw new HleFault(
                $"tanf(0x{a:x8}): the __kernel_rem_pio2 path for |x| >= 2^28*pi/2 is not implemented " +
                "(nor in the proof of concept)");
        }
    }
}
