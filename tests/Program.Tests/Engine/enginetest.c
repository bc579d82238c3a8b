/*
 * A tiny ARM library for the engine tests: a constructor, an export taking int, float and 64-bit
 * arguments, thin wrappers over the C library and libm imports the engine provides, and its own
 * exported __aeabi_idiv, which the engine's division intercept replaces.
 * Built by build.sh (next to it) the way stubs/swfa_engine is built.
 */
#include <stdarg.h>
#include <stddef.h>

int snprintf(char *buf, size_t n, const char *fmt, ...);
int sscanf(const char *s, const char *fmt, ...);
double strtod(const char *s, char **end);
int atoi(const char *s);
float sinf(float x);
float cosf(float x);
float tanf(float x);
float acosf(float x);
double pow(double x, double y);

static int loadedValue;

__attribute__((constructor)) static void loaded(void) { loadedValue = 1234; }

int loaded_value(void) { return loadedValue; }

long long mix(int a, float f, long long q) { return q * 2 + a + (long long)(f * 4.0f); }

int format(char *buf, int size, int which)
{
    int n = 0;
    switch (which)
    {
    case 0:
        return snprintf(buf, size, "[%d|%+5i|%-6u|%05x|%#X|%#o|%c|%s|%.3s|%8s|%p|%%|%hhd|%hu|%lld|%llx|%*d|%-*.*s]",
                        -42, 7, 3000000000u, 255, 255, 8, 'A', "str", "abcdef", "r", (void *)0x1234, 300, 70000,
                        -1234567890123LL, 0xfedcba9876543210ULL, 4, 9, 5, 2, "xyz");
    case 1:
        return snprintf(buf, size, "[%f|%.2f|%.0f|%.0f|%e|%.3E|%g|%g|%g|%#g|%10.3f|%-10.1e|%+g|%.20f|%g|%08.2f]",
                        3.14159, 0.125, 2.5, 3.5, 12345.678, -1.5e-7, 0.0001, 1e20, 100000.0, 1.5, -2.71828, 6.02e23,
                        0.5, 0.1, 1e-310, -3.14159);
    case 2:
        snprintf(buf, size, "abc%n%5d", &n, 12);
        return n;
    default:
        return snprintf(buf, size, "%s", "truncated text");
    }
}

int scan(const char *in, int *i, unsigned *x, char *s, float *f, double *d, int *n)
{
    return sscanf(in, "%d %x %15s %f %lf%n", i, x, s, f, d, n);
}

double parse_double(const char *s, int *used)
{
    char *end;
    double v = strtod(s, &end);
    *used = (int)(end - s);
    return v;
}

int to_int(const char *s) { return atoi(s); }

float call_sinf(float x) { return sinf(x); }
float call_cosf(float x) { return cosf(x); }
float call_tanf(float x) { return tanf(x); }
float call_acosf(float x) { return acosf(x); }
double call_pow(double x, double y) { return pow(x, y); }

/* Restoring division, used only when the engine runs the library without its intercepts. */
int __aeabi_idiv(int a, int b)
{
    unsigned ua = a < 0 ? 0u - (unsigned)a : (unsigned)a, ub = b < 0 ? 0u - (unsigned)b : (unsigned)b, q = 0;
    for (int i = 31; i >= 0; i--)
        if ((ua >> i) >= ub) { ua -= ub << i; q |= 1u << i; }
    return (a < 0) != (b < 0) ? -(int)q : (int)q;
}

int divide(int a, int b) { return a / b; }
