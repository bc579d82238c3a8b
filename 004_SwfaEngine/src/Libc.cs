/*
 * Emulates the C library imports of an ARM guest as host handlers that read and write guest memory
 * directly and return results in the guest's registers. The constructor allocates the
 * guest-visible data first: errno, the stack guard, three FILE structs, and the ctype and tolower
 * tables. It then calls Register, which maps each import name to a handler. Resolve later turns a
 * requested name into one of those data addresses or into a stub made by the guest. Values that
 * depend on the environment come from scripts, counted as they are consumed: the rand48 state,
 * recorded gettimeofday stamps, /dev/urandom words and fabricated clocks. Text written through
 * stdio, printf or write is appended to Output in call order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using static SwfaEngine.Libm;

namespace SwfaEngine;

/// <summary>
/// High-level emulation of the C library the game imports (bionic).
/// Every import the emulator needs is registered here as a host handler:
/// strings and memory work directly against guest memory, rand48 is implemented
/// to the bit (the guest's output is a function of this stream), printf-family
/// functions run through Cfmt, and everything that depends on the environment
/// (time, randomness) is scripted.
///
/// Limitations by design: no guest file reads succeed apart from /dev/urandom,
/// no threads are ever created, locale is "C".
/// Anything that would silently change the game's behavior throws a loud
/// HleFault instead.
/// </summary>
public sealed class Libc
{
    // stdio state lives in guest memory: __sF-based streams, bionic layout
    public const uint FileSize = 84;

    public const uint MainThread = 0x4081_2000; // the id pthread_self reports

    // errno values (Linux/bionic)
    private const uint EOF = 0xFFFF_FFFF;
    private const uint ENOENT = 2, ERANGE = 34, ETIMEDOUT = 110, ENOSYS = 38, EILSEQ = 84;
    /// <summary>
    /// 1 &lt;&lt; 20 is 1,048,576 bytes. CStr, StrLen and Strcmp fault on a string whose terminator
    /// isn't found within this many bytes, even if one lies further on.
    /// </summary>
    private const uint CStrLimit = 1 << 20; // sanity cap for unterminated guest strings
    /// <summary>
    /// Clock ids that ClockGettime sends to RealtimeNs; every other id reads the fabricated
    /// monotonic counter.
    /// </summary>
    private const uint ClockRealtime = 0, ClockRealtimeCoarse = 5;

    /// <summary>
    /// The guest whose heap, data allocator, image info and stubs the handlers use; handlers also
    /// receive a Guest argument for setting R0 and making calls.
    /// </summary>
    private readonly Guest g;
    private readonly GuestMemory mem;
    /// <summary>
    /// Decides which math implementations Register installs. Register runs inside the constructor,
    /// so changing the choice requires a new instance.
    /// </summary>
    public readonly bool BionicLibm;
    /// <summary>
    /// Defaults to the guest's own log when no logger is passed; Emit and the fopen/stat handlers
    /// write to it.
    /// </summary>
    public Action<string> Log;

    /// <summary>
    /// Guest addresses allocated in the constructor. Resolve hands out SF, CtypePtr, TolowerPtr and
    /// GuardAddr for data imports, and __errno returns ErrnoAddr.
    /// </summary>
    public readonly uint ErrnoAddr, GuardAddr, SF, CtypeTable, CtypePtr, TolowerTable, TolowerPtr;

    /// <summary>
    /// Counts LRand48 steps only; Seed48 and the Rand48 setter replace the state without touching
    /// this counter.
    /// </summary>
    public long Rand48Calls;

    /// <summary>
    /// Exposes the 48-bit generator state so it can be saved or restored around a run.
    /// </summary>
    public ulong Rand48
    {
        get => rand48;
        // The setter keeps only the low 48 bits, e.g. assigning 0x1_0000_0000_0005 stores 5.
        set => rand48 = value & 0xFFFF_FFFF_FFFFul;
    }

    /// <summary>
    /// Interning map for StaticStr, so repeated requests for the same text (such as the same
    /// strerror code) share one guest allocation.
    /// </summary>
    private readonly Dictionary<string, uint> staticStrs = [];

    // scripted words for /dev/urandom reads; beyond the script the OS
    // generator fills in
    public int RdPos;
    /// <summary>
    /// Counts RandomBytes calls, not words or bytes.
    /// </summary>
    public long RdReads;
    /// <summary>
    /// LRand48 advances this state; Seed48 and the Rand48 setter replace it.
    /// </summary>
    private ulong rand48 = 20017429951246ul; // default state: 0x330E, 0xABCD, 0x1234
    /// <summary>
    /// Each word is written into the output little-endian, lowest byte first.
    /// </summary>
    public List<uint> RdScript = [];

    // recorded gettimeofday stamps, consumed in order
    public int TodPos;
    /// <summary>
    /// Counts every gettimeofday call, scripted or not; TodUnscripted counts only the calls past
    /// the end of TodScript.
    /// </summary>
    public long TodCalls;

    public long TodUnscripted;
    /// <summary>
    /// Entries are handed out unchanged, in order, by NextTod.
    /// </summary>
    public List<(int Sec, int Usec)> TodScript = [];

    // fabricated clock values: gettimeofday continuation, time() and the
    // monotonic clock
    public long FakeUs = 1_791_631_545_000_000;
    /// <summary>
    /// Returned by every time() call; nothing here advances it.
    /// </summary>
    public uint TimeValue = 1791631545;
    /// <summary>
    /// Starts at one second and grows by 1,000 ns on every clock_gettime call that doesn't go to
    /// RealtimeNs.
    /// </summary>
    public long MonoNs = 1_000_000_000;
    /// <summary>
    /// When set, supplies nanoseconds for CLOCK_REALTIME and CLOCK_REALTIME_COARSE; when null those
    /// clocks also read MonoNs.
    /// </summary>
    public Func<long> RealtimeNs;

    /// <summary>
    /// Maps FILE addresses to names. The constructor seeds the three standard streams, fopen adds
    /// /dev/urandom handles and fclose removes entries. The name tags Output entries and decides
    /// whether fread is allowed.
    /// </summary>
    private readonly Dictionary<uint, string> files = [];
    // captured output streams (stdout/stderr and write() to non-file fds), in
    // call order: these are the guest's text output
    public readonly List<(string Stream, byte[] Data)> Output = [];

    private readonly Dictionary<uint, uint> keys = []; // pthread_key -> destructor
    /// <summary>
    /// Starts at 1, so a key is never 0. Each key_create takes the next number, and deleted keys
    /// are not handed out again.
    /// </summary>
    private uint nextKey = 1;
    /// <summary>
    /// Values per key. pthread_getspecific answers 0 for a key that was never set or has been
    /// deleted.
    /// </summary>
    private readonly Dictionary<uint, uint> tls = []; // null in a single-threaded guest

    // registered atexit callbacks
    public readonly List<(uint Fn, uint Arg, uint Dso)> AtExit = [];
    /// <summary>
    /// Records calls that received a fallback result instead of an exception: cond_timedwait,
    /// unknown syscall numbers and unknown sysconf names.
    /// </summary>
    public readonly List<string> Unexpected = [];
    /// <summary>
    /// Filled by Register through H. Registering a name again replaces its earlier handler.
    /// </summary>
    private readonly Dictionary<string, Guest.StubHandler> handlers = [];

    /// <summary>
    /// Reused buffer for the %n targets Cfmt.Format reports; Format clears it at the start of each
    /// call.
    /// </summary>
    private readonly List<Cfmt.NStore> nStores = [];
    /// <summary>
    /// The CStr delegate is created once here, so every Format call passes the same instance
    /// instead of converting the method group again.
    /// </summary>
    private readonly Func<uint, byte[]> cstrFn;

    // whether the bionic (default) or native-host implementation backs the aliases
    public Libc(Guest g, bool bionicLibm = true, Action<string> log = null)
    {
        this.g = g;
        mem = g.Mem;
        BionicLibm = bionicLibm;
        // With no logger given, messages go to the guest's own log.
        Log = log ?? (s => g.Log(s));
        cstrFn = CStr;
        // state in guest memory
        ErrnoAddr = g.DataAlloc(4);
        // Resolve returns this address for __stack_chk_guard, and guest code compares its canaries
        // against the word stored here.
        GuardAddr = g.DataAlloc(4, init: BitConverter.GetBytes(0x5EC0_DE42u)); // stack canary

        // __sF: stdin/stdout/stderr FILE structs; the engine passes them opaquely
        SF = g.DataAlloc(3 * FileSize, 8);

        // ctype/tolower tables (bionic layout: tab[-1] is EOF, flags from _CTYPE_*)
        var tab = new byte[257];
        // Only codes 0..127 are classified. Entries for 128..255 stay zero, and so does tab[0],
        // the EOF slot.
        for (int c = 0; c < 128; c++)
        {
            int f = 0;
            // ASCII ranges: 65-90 are 'A'-'Z', 97-122 are 'a'-'z', 48-57 are '0'-'9'.
            bool u = c is >= 65 and <= 90, l = c is >= 97 and <= 122, d = c is >= 48 and <= 57;
            if (u)
            {
                f |= 1; // _CTYPE_U
            }

            if (l)
            {
                f |= 2; // _CTYPE_L
            }

            if (d)
            {
                f |= 4; // _CTYPE_D
            }

            // Space plus 9..13 (tab, line feed, vertical tab, form feed, carriage return).
            if (c is 32 or >= 9 and <= 13)
            {
                f |= 8; // _CTYPE_S
            }

            // Punctuation means printable, not space, and neither letter nor digit: '!' (33) gets
            // 0x10, 'A' doesn't.
            if (c is >= 33 and <= 126 && !(u || l || d))
            {
                f |= 0x10; // _CTYPE_P
            }

            if (c < 32 || c == 127)
            {
                f |= 0x20; // _CTYPE_C
            }

            // Only the letters a-f and A-F receive this bit in this loop.
            if (c is >= 97 and <= 102 || c is >= 65 and <= 70)
            {
                f |= 0x40; // _CTYPE_X
            }

            // Only the space character is marked blank here.
            if (c == 32)
            {
                f |= 0x80; // _CTYPE_B
            }

            // Stored one position higher so that tab[0] is the EOF entry; 'A' (65) lands at
            // tab[66] with U|X = 0x41.
            tab[1 + c] = (byte)f;
        }

        CtypeTable = g.DataAlloc((uint)tab.Length, init: tab);
        // The import is a pointer variable, so Resolve hands out the address of this word, which
        // holds the table's start (its EOF slot).
        CtypePtr = g.DataAlloc(4, init: BitConverter.GetBytes(CtypeTable));
        // 514 bytes hold 257 little-endian 16-bit entries: one for EOF plus one for each of the
        // 256 byte values.
        var tol = new byte[514];
        tol[0] = 0xFF;
        // The EOF entry is 0xFFFF, i.e. -1 as a short.
        tol[1] = 0xFF; // EOF
        for (int i = 0; i < 256; i++)
        {
            // Only A-Z change: 'A' (65) becomes 97, stored at tol[132..133]. The high byte is
            // always 0 because every value is below 256.
            int v = i is >= 65 and <= 90 ? i + 32 : i;
            tol[2 + 2 * i] = (byte)v;
            tol[3 + 2 * i] = (byte)(v >> 8);
        }

        TolowerTable = g.DataAlloc((uint)tol.Length, init: tol);
        // Same pattern as CtypePtr: _tolower_tab_ resolves to a word holding the table's address.
        TolowerPtr = g.DataAlloc(4, init: BitConverter.GetBytes(TolowerTable));
        // Names for the log and for Output; Printf emits to SF + FileSize, registered here as
        // "stdout".
        files[SF] = "stdin";
        files[SF + FileSize] = "stdout";
        files[SF + 2 * FileSize] = "stderr";
        // Has to run after BionicLibm is assigned, because Register picks the math handlers from
        // it.
        Register();
    }

    // seed48(3): the three 16-bit words, low word first
    public void Seed48(ushort a, ushort b, ushort c) => rand48 = (uint)a | ((ulong)b << 16) | ((ulong)c << 32);

    /// <summary>
    /// Uses the first three elements; an array shorter than three throws IndexOutOfRangeException.
    /// </summary>
    public void Seed48(ushort[] s) => Seed48(s[0], s[1], s[2]);

    /// <summary>
    /// Standard rand48 step: x = (0x5DEECE66D * x + 0xB) mod 2^48.
    /// </summary>
    public uint LRand48()
    {
        // The ulong product wraps mod 2^64. 2^48 divides 2^64, so masking afterwards still gives
        // the exact result mod 2^48.
        rand48 = (rand48 * 0x5DEECE66Dul + 0xB) & 0xFFFF_FFFF_FFFFul;
        Rand48Calls++;
        // Bits 47..17 of the state, so the result always lies in [0, 2^31).
        return (uint)(rand48 >> 17);
    }

    /// <summary>
    /// Serves scripted stamps first, then TodSource if set, and otherwise a continuation fabricated
    /// from FakeUs.
    /// </summary>
    private (int Sec, int Usec) NextTod()
    {
        TodCalls++;
        if (TodPos < TodScript.Count)
        {
            return TodScript[TodPos++];
        }

        TodUnscripted++;
        // the recorded session is exhausted: beyond the end only live replay or an
        // explicit fabricated continuation can supply values; even fabricated ones
        // stay identifiable as script overrun, never mistaken for recorded input
        if (TodSource != null)
        {
            return TodSource();
        }

        // One microsecond per overrun call. From the default FakeUs the first overrun returns
        // (1791631545, 1), so the first fabricated usec is 1, not 0.
        FakeUs += 1;
        return ((int)(FakeUs / 1_000_000), (int)(FakeUs % 1_000_000));
    }

    /// <summary>
    /// Consulted only once TodScript is exhausted; its values still count toward TodUnscripted.
    /// </summary>
    public Func<(int Sec, int Usec)> TodSource;

    /// <summary>
    /// Created lazily, only when a read outruns RdScript.
    /// </summary>
    private RandomNumberGenerator osRandom;
    private byte[] RandomBytes(uint n)
    {
        // Rounded up to whole words: n = 6 allocates 8 bytes and consumes two words, then the
        // resize trims away the last two bytes of the second word.
        byte[] b = new byte[(n + 3) & ~3u];
        for (uint i = 0; i < n; i += 4)
        {
            // The choice is made per word, so the script can run out in the middle of a read and
            // the OS generator fills the rest.
            if (RdPos < RdScript.Count)
            {
                uint w = RdScript[RdPos++];
                b[i] = (byte)w;
                b[i + 1] = (byte)(w >> 8);
                b[i + 2] = (byte)(w >> 16);
                b[i + 3] = (byte)(w >> 24);
            }
            else
            {
                osRandom ??= RandomNumberGenerator.Create();
                byte[] w = new byte[4];
                osRandom.GetBytes(w);
                Buffer.BlockCopy(w, 0, b, (int)i, 4);
            }
        }

        // Counts calls rather than bytes or words; a zero-length call still counts, though Fread
        // never makes one.
        RdReads++;
        if (b.Length != n)
        {
            Array.Resize(ref b, (int)n);
        }

        return b;
    }

    // C null-terminated string constants (interned)
    public uint StaticStr(string s)
    {
        // A repeated string returns the same guest address without allocating again.
        if (staticStrs.TryGetValue(s, out uint a))
        {
            return a;
        }

        // d is one byte longer than the Latin-1 bytes, and that last byte stays zero as the
        // terminator.
        byte[] b = GuestMemory.Latin1(s), d = new byte[b.Length + 1];
        Buffer.BlockCopy(b, 0, d, 0, b.Length);
        // This class never frees the block, so the pointer stays valid for as long as the guest
        // keeps it.
        uint r = g.DataAlloc((uint)d.Length, init: d);
        staticStrs[s] = r;
        return r;
    }

    /// <summary>
    /// Writes the word that __errno hands to the guest.
    /// </summary>
    private void SetErrno(uint v) => mem.W32(ErrnoAddr, v);

    /// <summary>
    /// Returns the bytes before the terminator, without the terminator itself.
    /// </summary>
    public byte[] CStr(uint addr)
    {
        if (addr == 0)
        {
            // A null pointer reads as an empty string instead of faulting; Strcmp, Strcpy and
            // others rely on this.
            return [];
        }

        // Faults through StrLen when no terminator lies within CStrLimit or before the end of
        // guest memory.
        int n = (int)StrLen(addr, CStrLimit);
        return mem.Read(addr, n);
    }

    // span-based strlen: scan the contiguous guest region for the terminator
    // (one bounds check per stretch instead of one per byte)
    private unsafe uint StrLen(uint addr, uint limit)
    {
        // Avail checks only that the start address is inside guest memory; the loop then reads at
        // most avail bytes straight from host memory.
        byte* p = Avail(addr, out uint avail);
        // The sanity cap also bounds the scan: a terminator at index 1,048,576 or later is not
        // found.
        uint scan = Math.Min(avail, limit);
        for (uint i = 0; i < scan; i++)
        {
            if (p[i] == 0)
            {
                return i;
            }
        }

        // terminator beyond this region / beyond the sanity cap
        throw new GuestFault(string.Format("unterminated string at 0x{0:x}", addr));
    }

    // pointer to the contiguous bytes at addr; avail = bytes before the end of
    // guest memory
    private unsafe byte* Avail(uint addr, out uint avail)
    {
        // The subtraction is unsigned, so an address below GuestMemory.Base wraps to a huge offset and
        // fails the same range check as one past the end.
        uint o = addr - GuestMemory.Base;
        // Only the start offset is checked here; callers must not read past avail.
        if (o >= GuestMemory.Size)
        {
            throw new GuestFault(string.Format("guest access outside memory: 0x{0:x8}", addr));
        }

        // E.g. an address three bytes before the end of guest memory gives avail = 3.
        avail = GuestMemory.Size - o;
        return mem.Host + o;
    }

    // pointer to n contiguous guest bytes; faults when the range isn't fully
    // within guest memory
    private unsafe byte* Span(uint addr, ulong n)
    {
        // Checked before narrowing to uint, so that a length over 4 GiB can't wrap into a small
        // count: WRead with n = 0x4000_0001 needs 0x1_0000_0004 bytes and faults instead of
        // reading 4.
        if (n > GuestMemory.Size)
        {
            throw new GuestFault(string.Format("guest access outside memory: 0x{0:x8}+{1}", addr, n));
        }

        return mem.Ptr(addr, (uint)n); // checks mapping + bounds for the whole range
    }

    /// <summary>
    /// Compares two C strings held as byte arrays; a position past an array's end reads as 0,
    /// standing in for the terminator.
    /// </summary>
    private static uint Diff(byte[] x, byte[] y)
    {
        // The loop runs up to i == n inclusive so the shorter string's implicit 0 is compared:
        // "ab" against "abc" meets 0 versus 'c' at i = 2 and returns (uint)-99.
        for (int i = 0, n = Math.Min(x.Length, y.Length); i <= n; i++)
        {
            int a = i >= x.Length ? 0 : x[i], c = i >= y.Length ? 0 : y[i];
            if (a != c)
            {
                // The signed byte difference reinterpreted as uint; the guest reads R0 as a signed
                // int.
                return (uint)(a - c);
            }

            if (a == 0)
            {
                return 0;
            }
        }

        return 0;
    }

    // ----- name resolution: Register() installs host handlers by name -----

    private void H(Guest.StubHandler h, params string[] names)
    {
        // Registers one handler under every given name; a name seen again replaces its earlier
        // handler.
        foreach (string n in names)
        {
            handlers[n] = h;
        }
    }

    // dynamic host handler for a name (e.g. dispatch emulation)
    public Guest.StubHandler Handler(string name) => handlers.TryGetValue(name, out var h) ? h : null;

    // create the stub on demand; Register() already ran in the constructor

    public uint Resolve(string name, bool isObject)
    {
        // Only these four data imports exist; each one returns an address allocated in the
        // constructor.
        if (isObject)
        {
            return name switch
            {
                "__sF" => SF,
                "_ctype_" => CtypePtr,
                "_tolower_tab_" => TolowerPtr,
                "__stack_chk_guard" => GuardAddr,
                _ => throw new HleFault($"data import {name} not implemented"),
            };
        }

        // An unknown function still gets a stub, so resolving succeeds; the failure happens only
        // if the guest actually calls it.
        if (!handlers.TryGetValue(name, out var h))
        {
            h = (_, _, _, _, _, _) => throw new HleFault($"import {name} not implemented");
        }

        // Returns whatever address g.AddStub gives for this name.
        return g.AddStub(name, h);
    }

    private void Register()
    {
        // ===== malloc.h / string.h (byte and word moves as spans) =====
        H(Malloc, "malloc");
        H(Free, "free");
        H(Realloc, "realloc");
        H(Memalign, "memalign");
        // Buffer.MemoryCopy copies as if through a temporary buffer when the ranges overlap, which
        // is why memmove can share this handler.
        H(Memcpy, "memcpy", "memmove", "__aeabi_memcpy", "__aeabi_memmove");
        H(Memset, "memset");
        // __aeabi_memset takes (dest, n, value) where memset takes (dest, value, n), so it needs
        // its own handler.
        H(AeabiMemset, "__aeabi_memset");
        H(Memcmp, "memcmp");
        H(Memchr, "memchr");
        H(Strlen, "strlen");
        // With only the "C" locale, strcoll orders exactly like strcmp.
        H(Strcmp, "strcmp", "strcoll");
        H(Strncmp, "strncmp");
        H(Strcasecmp, "strcasecmp");
        H(Strncasecmp, "strncasecmp");
        H(Strcpy, "strcpy");
        H(Strncpy, "strncpy");
        H(Strxfrm, "strxfrm");
        H(Strerror, "strerror");
        H(Wcslen, "wcslen");
        H(Wmemcpy, "wmemcpy", "wmemmove");
        H(Wmemset, "wmemset");
        H(Wmemchr, "wmemchr");
        H(Wmemcmp, "wmemcmp");
        H(Wcscmp, "wcscmp", "wcscoll");
        H(Wcsxfrm, "wcsxfrm");
        // ===== wctype.h / wchar.h / locale.h / time.h =====
        H(Btowc, "btowc");
        H(Wctob, "wctob");
        H(Mbrtowc, "mbrtowc");
        H(Wcrtomb, "wcrtomb");
        H(Towlower, "towlower");
        H(Towupper, "towupper");
        H(Wctype, "wctype");
        H(Iswctype, "iswctype");
        H(Setlocale, "setlocale");
        H(Strftime, "strftime");
        H(Wcsftime, "wcsftime");
        // ===== stdlib.h =====
        H(Atoi, "atoi");
        H(Strtod, "strtod");
        H(Strtoul, "strtoul");
        H(Strtoull, "strtoull");

        // ===== stdio.h =====
        H(Fopen, "fopen");
        H(Fread, "fread");
        H(Fclose, "fclose");
        // These report success with 0 without doing anything; feof therefore never signals end of
        // file.
        H(Zero, "feof", "fseek", "ftell", "fflush", "close");
        // rewind returns nothing, so R0 is left unchanged.
        H(NoResult, "rewind");
        H(Fputc, "fputc");
        H(Fputs, "fputs");
        H(Fwrite, "fwrite");
        H(Write, "write");
        H(Stat, "stat");
        H(Printf, "printf");
        H(Sprintf, "sprintf");
        H(Snprintf, "snprintf");
        H(Vsnprintf, "vsnprintf");
        H(Vsprintf, "vsprintf");
        H(Sscanf, "sscanf");

        // ===== math.h (bionic's own ports, the default) =====
        if (BionicLibm)
        {
            // Float arguments and results pass through as raw 32-bit words in r0.
            H((g, a, b, c, d, sp) => g.SetR0(LibmBionic.Sinf(a)), "sinf");
            H((g, a, b, c, d, sp) => g.SetR0(LibmBionic.Cosf(a)), "cosf");
            H((g, a, b, c, d, sp) => g.SetR0(LibmBionic.Tanf(a)), "tanf");
            H((g, a, b, c, d, sp) => g.SetR0(LibmBionic.Acosf(a)), "acosf");
            // Each double argument arrives split across a register pair, low word first (r0:r1,
            // then r2:r3), and the result goes back in r0:r1.
            H((g, a, b, c, d, sp) => g.SetR0R1(LibmBionic.Pow(a | ((ulong)b << 32), c | ((ulong)d << 32))), "pow");
        }
        else // native host math
        {
            H((g, a, b, c, d, sp) => g.SetR0(HostSinf(a)), "sinf");
            H((g, a, b, c, d, sp) => g.SetR0(HostCosf(a)), "cosf");
            H((g, a, b, c, d, sp) => g.SetR0(HostTanf(a)), "tanf");
            H((g, a, b, c, d, sp) => g.SetR0(HostAcosf(a)), "acosf");
            H((g, a, b, c, d, sp) => g.SetR0R1(HostPow(a | ((ulong)b << 32), c | ((ulong)d << 32))), "pow");
        }

        // sqrtf/floorf/ceilf/fmodf always run on the host
        H((g, a, b, c, d, sp) => g.SetR0(Sqrtf(a)), "sqrtf");
        H((g, a, b, c, d, sp) => g.SetR0(Floorf(a)), "floorf");
        H((g, a, b, c, d, sp) => g.SetR0(Ceilf(a)), "ceilf");
        // fmodf's two float operands arrive in r0 and r1.
        H((g, a, b, c, d, sp) => g.SetR0(Fmodf(a, b)), "fmodf");

        // ===== stdlib.h (rand48) =====
        H((g, a, b, c, d, sp) => g.SetR0(LRand48()), "lrand48");

        // ===== OS time: scripted =====
        H(Time, "time");
        H(Gettimeofday, "gettimeofday");

        H(ClockGettime, "clock_gettime");
        // Sleeps return 0 immediately, and none of the fabricated clocks advances.
        H(Zero, "nanosleep", "usleep", "sleep");

        // ===== pthread.h: single-threaded guest, every thread-management call is loud =====
        H(Zero, "pthread_mutex_init", "pthread_mutex_destroy", "pthread_mutex_lock", "pthread_mutex_unlock",
            "pthread_mutex_trylock", "pthread_mutexattr_init", "pthread_mutexattr_settype",
            "pthread_cond_init", "pthread_cond_destroy", "pthread_cond_broadcast", "pthread_cond_signal",
            "pthread_attr_init", "pthread_attr_destroy", "pthread_attr_setdetachstate",
            "pthread_attr_setschedparam", "pthread_attr_setstacksize");
        // Blocking on a condition can't be simulated, so the call faults at once.
        H((g, a, b, c, d, sp) => throw new HleFault("pthread_cond_wait in a single-threaded guest would block forever"),
            "pthread_cond_wait");
        // Returns ETIMEDOUT immediately and records the call in Unexpected, since no other thread
        // exists to signal it.
        H(CondTimedwait, "pthread_cond_timedwait");
        H(PthreadCreate, "pthread_create");
        H((g, a, b, c, d, sp) => throw new HleFault("thread management call in a single-threaded guest"),
            "pthread_join", "pthread_detach", "pthread_exit");
        H((g, a, b, c, d, sp) => g.SetR0(MainThread), "pthread_self");
        // Thread ids are compared as raw values, so only MainThread equals itself among the ids
        // pthread_self hands out.
        H((g, a, b, c, d, sp) => g.SetR0(a == b ? 1u : 0u), "pthread_equal");
        H(KeyCreate, "pthread_key_create");
        H(KeyDelete, "pthread_key_delete");
        // Returns 0 for a key that was never set or has been deleted.
        H((g, a, b, c, d, sp) => g.SetR0(tls.TryGetValue(a, out uint v) ? v : 0u), "pthread_getspecific");
        H(SetSpecific, "pthread_setspecific");
        H(PthreadOnce, "pthread_once");

        // ===== exit handling / C++ runtime / loader / loud failures =====
        H(CxaAtexit, "__cxa_atexit");
        // Does nothing; the callbacks collected in AtExit are never run by this class.
        H(NoResult, "__cxa_finalize");
        // There is one errno word, and every caller gets its address.
        H((g, a, b, c, d, sp) => g.SetR0(ErrnoAddr), "__errno");
        H(FindExidx, "__gnu_Unwind_Find_exidx");
        H(DlIteratePhdr, "dl_iterate_phdr");
        H((g, a, b, c, d, sp) => throw new HleFault("__stack_chk_fail: stack smashing detected in the guest"),
            "__stack_chk_fail");
        H((g, a, b, c, d, sp) => throw new HleFault("guest called abort()"), "abort");
        H((g, a, b, c, d, sp) => throw new HleFault($"guest called raise({a})"), "raise");
        H(Syscall, "syscall");
        H(Sysconf, "sysconf");
    }

    // ===== helpers =====

    private static void Zero(Guest g, uint a0, uint a1, uint a2, uint a3, uint sp) => g.SetR0(0);

    /// <summary>
    /// Leaves R0 exactly as the guest left it, for functions with no return value.
    /// </summary>
    private static void NoResult(Guest g, uint a0, uint a1, uint a2, uint a3, uint sp)
    {
    }

    // ===== malloc.h =====
    private static void Malloc(Guest g, uint n, uint a1, uint a2, uint a3, uint sp) => g.SetR0(g.Heap.Malloc(n));

    /// <summary>
    /// Frees through the guest heap; what happens with a null pointer is up to that heap.
    /// </summary>
    private static void Free(Guest g, uint p, uint a1, uint a2, uint a3, uint sp) => g.Heap.Free(p);
    private static void Realloc(Guest g, uint p, uint n, uint a2, uint a3, uint sp) => g.SetR0(g.Heap.Realloc(p, n));

    /// <summary>
    /// Alignment is raised to at least 8: memalign(4, n) gets an 8-aligned block.
    /// </summary>
    private static void Memalign(Guest g, uint align, uint n, uint a2, uint a3, uint sp) =>
        g.SetR0(g.Heap.Malloc(n, Math.Max(8, align)));

    // ===== string.h =====
    private unsafe void Memcpy(Guest gg, uint d, uint s, uint n, uint a3, uint sp)
    {
        // A zero-length copy skips the pointer checks entirely, so any pointers, even null,
        // succeed.
        if (n != 0)
        {
            // mem.Ptr validates both full ranges before any byte moves.
            byte* dp = mem.Ptr(d, n);
            Buffer.MemoryCopy(mem.Ptr(s, n), dp, n, n);
        }

        // Returns the destination, as memcpy does.
        gg.SetR0(d);
    }

    private unsafe void Memset(Guest gg, uint d, uint v, uint n, uint a3, uint sp)
    {
        if (n != 0)
        {
            // Only the low byte of the value is used: 0x1FF fills with 0xFF.
            new Span<byte>(mem.Ptr(d, n), (int)n).Fill((byte)v);
        }

        gg.SetR0(d);
    }

    /// <summary>
    /// Same fill as Memset, with the length and value arguments in swapped order.
    /// </summary>
    private unsafe void AeabiMemset(Guest gg, uint d, uint n, uint v, uint a3, uint sp)
    {
        if (n != 0)
        {
            new Span<byte>(mem.Ptr(d, n), (int)n).Fill((byte)v);
        }

        gg.SetR0(d);
    }

    private unsafe void Memcmp(Guest gg, uint a, uint b, uint n, uint a3, uint sp)
    {
        uint r = 0;
        if (n != 0)
        {
            byte* pa = mem.Ptr(a, n), pb = mem.Ptr(b, n);
            for (uint i = 0; i < n; i++)
            {
                if (pa[i] != pb[i])
                {
                    // Signed byte difference as uint: 'a' against 'c' gives 0xFFFFFFFE (-2).
                    r = (uint)(pa[i] - pb[i]);
                    break;
                }
            }
        }

        gg.SetR0(r);
    }

    // span-based memchr: scan the region Avail reports readable
    private unsafe void Memchr(Guest gg, uint s, uint ch, uint n, uint a3, uint sp)
    {
        uint r = 0;
        if (n != 0)
        {
            // Avail faults if s is outside guest memory.
            byte* p = Avail(s, out uint avail);
            // The search stops at whichever comes first, n or the end of guest memory; a miss
            // returns 0 (null).
            uint scan = Math.Min(n, avail);
            byte c = (byte)ch;
            for (uint i = 0; i < scan; i++)
            {
                if (p[i] == c)
                {
                    r = s + i;
                    break;
                }
            }
        }

        gg.SetR0(r);
    }

    // ===== string.h =====
    private unsafe void Strlen(Guest gg, uint s, uint a1, uint a2, uint a3, uint sp)
    {
        byte* p = Avail(s, out uint avail);
        uint i = 0;
        // Unlike CStr there is no CStrLimit cap here; the scan stops only at the terminator or the
        // end of guest memory.
        while (i < avail && p[i] != 0)
        {
            i++;
        }

        // Reaching avail means no terminator was found before the end of guest memory.
        if (i == avail)
        {
            throw new GuestFault($"unterminated string at 0x{s:x}");
        }

        gg.SetR0(i);
    }

    private unsafe void Strcmp(Guest gg, uint a, uint b, uint a2, uint a3, uint sp)
    {
        // A null pointer stands for "", so strcmp(NULL, "a") returns (uint)-97 instead of
        // faulting.
        if (a == 0 || b == 0) // CStr(0) is "": these cases keep the managed comparison
        {
            gg.SetR0(Diff(CStr(a), CStr(b)));
            return;
        }

        byte* pa = Avail(a, out uint ta), pb = Avail(b, out uint tb);
        // The scan is bounded by both regions and by the sanity cap; a match or mismatch inside it
        // returns early.
        uint scan = Math.Min(Math.Min(ta, tb), CStrLimit);
        for (uint i = 0; i < scan; i++)
        {
            int x = pa[i], y = pb[i];
            if (x != y)
            {
                // Signed difference of the first differing bytes, reinterpreted as uint.
                gg.SetR0((uint)(x - y));
                return;
            }

            if (x == 0)
            {
                gg.SetR0(0);
                return;
            }
        }

        // end of mapped memory (or the string sanity cap) reached first
        throw new GuestFault($"unterminated string at 0x{(ta < tb ? a : b):x}");
    }

    /// <summary>
    /// Delegates to NCompare with case folding turned off.
    /// </summary>
    private void Strncmp(Guest gg, uint a, uint b, uint n, uint a3, uint sp) => gg.SetR0(NCompare(a, b, n, false));

    private unsafe uint NCompare(uint a, uint b, uint n, bool fold)
    {
        if (n == 0)
        {
            return 0;
        }

        // Both start addresses are checked up front, even when the strings differ at their first
        // byte.
        byte* pa = Avail(a, out uint ta), pb = Avail(b, out uint tb);
        for (uint i = 0; i < n; i++)
        {
            // Bytes past the end of guest memory read as 0, so a comparison that runs off the end
            // stops as if at a terminator instead of faulting.
            int x = i < ta ? pa[i] : 0, y = i < tb ? pb[i] : 0;
            if (fold)
            {
                // Folding maps A-Z to a-z before comparing, so 'A' and 'a' match and 'B' against
                // 'a' gives 1.
                if (x is >= 65 and <= 90)
                {
                    x += 32;
                }

                if (y is >= 65 and <= 90)
                {
                    y += 32;
                }
            }

            if (x != y)
            {
                return (uint)(x - y);
            }

            if (x == 0)
            {
                return 0;
            }
        }

        return 0;
    }

    private void Strcasecmp(Guest gg, uint a, uint b, uint a2, uint a3, uint sp)
    {
        // CStr returns copies, so folding them leaves guest memory untouched.
        byte[] x = CStr(a), y = CStr(b);
        for (int i = 0; i < x.Length; i++)
        {
            if (x[i] is >= 65 and <= 90)
            {
                x[i] += 32;
            }
        }

        for (int i = 0; i < y.Length; i++)
        {
            if (y[i] is >= 65 and <= 90)
            {
                y[i] += 32;
            }
        }

        // Diff on the folded copies: "Apple" against "apricot" differs at 'p' versus 'r' and
        // returns (uint)-2.
        gg.SetR0(Diff(x, y));
    }

    private void Strncasecmp(Guest gg, uint a, uint b, uint n, uint a3, uint sp) =>
        gg.SetR0(NCompare(a, b, n, true));

    // span-based strcpy: the whole string moves at once instead of byte by byte
    private void Strcpy(Guest gg, uint d, uint s, uint a2, uint a3, uint sp)
    {
        // A null source writes an empty string.
        if (s == 0)
        {
            mem.W8(d, 0); // CStr(0) is "": an empty string
        }
        else
        {
            // The length is measured first so that one move can copy the string together with its
            // terminator (n + 1 bytes).
            uint n = StrLen(s, CStrLimit);
            mem.Move(d, s, n + 1);
        }

        gg.SetR0(d);
    }

    // spanned strncpy: bytes up to the first null are copied and the
    // rest of the n-byte buffer is null-filled
    private unsafe void Strncpy(Guest gg, uint d, uint s, uint n, uint a3, uint sp)
    {
        if (n != 0)
        {
            byte* sp2 = Avail(s, out uint avail);
            // The scan is bounded by n and by the end of guest memory.
            uint scan = Math.Min(n, avail), i = 0;
            while (i < scan && sp2[i] != 0)
            {
                i++;
            }

            // Copies the i bytes before the first null, then zero-fills the rest: "hi" with n = 5
            // writes 'h','i',0,0,0. A source with no null in its first n bytes fills all n bytes,
            // with no terminator added.
            mem.Move(d, s, i);
            mem.Fill(d + i, 0, n - i);
        }

        gg.SetR0(d);
    }

    private void Strxfrm(Guest gg, uint d, uint s, uint n, uint a3, uint sp)
    {
        byte[] v = CStr(s);
        if (n != 0)
        {
            // needed = len + 1: bytes are copied until either target is reached
            int wrote = (int)Math.Min((uint)(v.Length + 1), n);
            mem.Write(d, v, 0, Math.Min(wrote, v.Length));
            if (wrote > v.Length)
            {
                mem.W8(d + (uint)v.Length, 0);
            }
        }

        // Always returns the full length (3 for "abc"), so the caller can compare it with n to
        // detect truncation.
        gg.SetR0((uint)v.Length);
    }

    /// <summary>
    /// Every code produces "Unknown error N", printed signed (2 gives "Unknown error 2"). The text
    /// is interned, so the same code always returns the same pointer.
    /// </summary>
    private void Strerror(Guest gg, uint e, uint a1, uint a2, uint a3, uint sp) =>
        gg.SetR0(StaticStr("Unknown error " + ((int)e).ToString(CultureInfo.InvariantCulture)));

    // ===== wchar.h: wide strings are null-terminated arrays of 32-bit code units =====

    private unsafe uint[] WRead(uint p, uint n)
    {
        if (n == 0)
        {
            return [];
        }

        // Span validates the whole 4n-byte range before any reads.
        byte* b = Span(p, 4UL * n);
        uint[] r = new uint[n];
        for (uint i = 0; i < n; i++)
        {
            r[i] = *(uint*)(b + ((ulong)i * 4));
        }

        return r;
    }

    private List<uint> WStr(uint p)
    {
        List<uint> r = [];
        while (true)
        {
            // Reads 32-bit units until one is 0; unlike CStr there is no length cap.
            uint c = mem.U32(p + (uint)(4 * r.Count));
            if (c == 0)
            {
                break;
            }

            r.Add(c);
        }

        return r;
    }

    private void Wcslen(Guest gg, uint s, uint a1, uint a2, uint a3, uint sp)
    {
        uint n = 0;
        // Counts 32-bit units before the zero unit, again without a length cap.
        while (mem.U32(s + (4u * n)) != 0)
        {
            n++;
        }

        gg.SetR0(n);
    }

    private unsafe void Wmemcpy(Guest gg, uint d, uint s, uint n, uint a3, uint sp)
    {
        if (n != 0)
        {
            // The byte count is computed in 64 bits, so Span can reject a length above 4 GiB.
            ulong l = 4UL * n;
            byte* dp = Span(d, l);
            Buffer.MemoryCopy(Span(s, l), dp, l, l);
        }

        gg.SetR0(d);
    }

    private unsafe void Wmemset(Guest gg, uint d, uint v, uint n, uint a3, uint sp)
    {
        if (n != 0)
        {
            // Each unit receives the full 32-bit value, not just its low byte as in memset.
            uint* p = (uint*)Span(d, 4UL * n);
            for (uint i = 0; i < n; i++)
            {
                p[i] = v;
            }
        }

        gg.SetR0(d);
    }

    private void Wmemchr(Guest gg, uint s, uint v, uint n, uint a3, uint sp)
    {
        uint[] w = WRead(s, n);
        uint r = 0;
        for (uint i = 0; i < w.Length; i++)
        {
            if (w[i] == v)
            {
                // Returns the address of the matching unit, not its index.
                r = s + (4 * i);
                break;
            }
        }

        gg.SetR0(r);
    }

    private void Wmemcmp(Guest gg, uint a, uint b, uint n, uint a3, uint sp)
    {
        uint[] x = WRead(a, n), y = WRead(b, n);
        uint r = 0;
        for (int i = 0; i < x.Length; i++)
        {
            if (x[i] != y[i])
            {
                // The result is -1 or 1, comparing units as signed int32: 0xFFFFFFFF (-1) against
                // 1 gives -1.
                r = (int)x[i] < (int)y[i] ? uint.MaxValue : 1;
                break;
            }
        }

        gg.SetR0(r);
    }

    private void Wcscmp(Guest gg, uint a, uint b, uint a2, uint a3, uint sp)
    {
        List<uint> x = WStr(a), y = WStr(b);
        // The appended zeros let the shorter string's terminator take part: "ab" against "abc"
        // meets 0 versus 'c' and returns -1.
        x.Add(0);
        y.Add(0);
        // compare as int32 (wchar_t is signed in the ARM EABI)
        uint r = 0;
        for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
        {
            if (x[i] != y[i])
            {
                r = (int)x[i] < (int)y[i] ? uint.MaxValue : 1;
                break;
            }
        }

        gg.SetR0(r);
    }

    private void Wcsxfrm(Guest gg, uint d, uint s, uint n, uint a3, uint sp)
    {
        List<uint> v = WStr(s);
        if (n != 0)
        {
            // Same scheme as Strxfrm, counted in 32-bit units: at most n units, including the
            // terminator when it fits.
            int wrote = (int)Math.Min((uint)(v.Count + 1), n);
            for (int i = 0; i < wrote; i++)
            {
                mem.W32((uint)((int)d + (4 * i)), (uint)(i < v.Count ? v[i] : 0));
            }
        }

        gg.SetR0((uint)v.Count);
    }

    // ===== wctype.h / wchar.h =====
    // only code units below 128 are classified, as in the "C" locale
    private static readonly string[] WcTypes = ["alnum", "alpha", "blank", "cntrl", "digit", "graph", "lower", "print", "punct", "space", "upper", "xdigit"];

    /// <summary>
    /// Bytes 0..127 map to themselves; anything else, including EOF (-1), gives WEOF (0xFFFFFFFF).
    /// </summary>
    private static void Btowc(Guest g, uint ch, uint a1, uint a2, uint a3, uint sp) =>
        g.SetR0((int)ch >= 0 && (int)ch < 128 ? ch : 0xFFFF_FFFF);

    /// <summary>
    /// Only units below 128 have a single-byte form; the rest return EOF.
    /// </summary>
    private static void Wctob(Guest g, uint w, uint a1, uint a2, uint a3, uint sp) =>
        g.SetR0(w < 128 ? w : 0xFFFF_FFFF);

    // state-free mbrtowc(3): the multibyte sequence must be valid UTF-8 (not
    // overlong, not a surrogate, not > U+10FFFF); an invalid sequence sets
    // EILSEQ and returns (size_t)-1
    private void Mbrtowc(Guest gg, uint pwc, uint s, uint n, uint ps, uint sp)
    {
        // A null s asks about the initial state and returns 0. The conversion state ps is never
        // read or written.
        if (s == 0)
        {
            gg.SetR0(0);
            return;
        }

        if (n == 0)
        {
            // n = 0 returns (size_t)-2, meaning incomplete.
            gg.SetR0(0xFFFF_FFFE); // -2: incomplete, no bytes consumed
            return;
        }

        uint b = mem.U8(s);
        if (b < 128)
        {
            if (pwc != 0)
            {
                mem.W32(pwc, b);
            }

            // A zero byte returns 0 even though it consumed one byte, as mbrtowc specifies for the
            // null character.
            gg.SetR0(b == 0 ? 0u : 1u);
            return;
        }

        // Length from the lead byte: 110xxxxx means 2, 1110xxxx means 3, 11110xxx means 4.
        // Continuation bytes and 0xF8..0xFF get 0: for example 0xC3 >> 5 is 6, so its length is 2.
        uint len = b >> 5 == 6 ? 2u : b >> 4 == 14 ? 3u : b >> 3 == 30 ? 4u : 0u;
        if (len == 0)
        {
            SetErrno(EILSEQ);
            gg.SetR0(EOF);
            return;
        }

        // Too few bytes also returns -2, and since no state is kept, the caller must resend the
        // whole sequence.
        if (n < len)
        {
            gg.SetR0(0xFFFF_FFFE);
            return;
        }

        // overlongs, surrogates, > U+10FFFF and decode errors are all rejected
        byte[] seq = mem.Read(s, (int)len);
        List<int> cps;
        try
        {
            cps = Cfmt.Utf8CodePoints(seq, 0, seq.Length);
        }
        catch (HleFault)
        {
            cps = null;
        }

        if (cps == null || cps.Count != 1)
        {
            SetErrno(EILSEQ);
            gg.SetR0(EOF);
            return;
        }

        if (pwc != 0)
        {
            mem.W32(pwc, (uint)cps[0]);
        }

        gg.SetR0(len);
    }

    // state-free wcrtomb: encode one character as UTF-8; a null buffer reports 1
    private void Wcrtomb(Guest gg, uint s, uint wc, uint ps, uint a3, uint sp)
    {
        // A null buffer returns 1, the length of the reset sequence in a stateless encoding.
        if (s == 0)
        {
            gg.SetR0(1);
            return;
        }

        // Surrogate halves and values above U+10FFFF can't be encoded; they set EILSEQ and return
        // (size_t)-1.
        if (wc > 0x10FFFF || wc is >= 0xD800 and <= 0xDFFF)
        {
            SetErrno(EILSEQ);
            gg.SetR0(EOF);
            return;
        }

        byte[] enc;
        if (wc < 0x80)
        {
            enc = [(byte)wc];
        }
        else if (wc < 0x800)
        {
            // Two-byte form: U+00E9 becomes 0xC3 0xA9 (0xC0 | 3, 0x80 | 0x29).
            enc = [(byte)(0xC0 | (wc >> 6)), (byte)(0x80 | (wc & 0x3F))];
        }
        else if (wc < 0x10000)
        {
            enc = [(byte)(0xE0 | (wc >> 12)), (byte)(0x80 | ((wc >> 6) & 0x3F)), (byte)(0x80 | (wc & 0x3F))];
        }
        else
        {
            enc = [(byte)(0xF0 | (wc >> 18)), (byte)(0x80 | ((wc >> 12) & 0x3F)), (byte)(0x80 | ((wc >> 6) & 0x3F)),
                (byte)(0x80 | (wc & 0x3F))];
        }

        // Writes the encoded bytes without a terminator and returns their count.
        mem.Write(s, enc);
        gg.SetR0((uint)enc.Length);
    }

    // C-locale towlower/towupper
    private static void Towlower(Guest g, uint w, uint a1, uint a2, uint a3, uint sp) =>
        g.SetR0(w is >= 65 and <= 90 ? w + 32 : w);

    /// <summary>
    /// Only a-z change; every other code unit is returned unchanged.
    /// </summary>
    private static void Towupper(Guest g, uint w, uint a1, uint a2, uint a3, uint sp) =>
        g.SetR0(w is >= 97 and <= 122 ? w - 32 : w);

    // wctype names are case-sensitive
    private void Wctype(Guest gg, uint name, uint a1, uint a2, uint a3, uint sp)
    {
        // Returns the 1-based position in WcTypes, so 0 means unknown: "digit" returns 5 and
        // "Digit" returns 0.
        string n = Latin1(CStr(name));
        int i = Array.IndexOf(WcTypes, n);
        gg.SetR0(i >= 0 ? (uint)(i + 1) : 0u);
    }

    private static void Iswctype(Guest g, uint w, uint t, uint a2, uint a3, uint sp)
    {
        // A class applies only when w is in 0..127 and t is a descriptor Wctype can return;
        // anything else gives null here and 0 in R0.
        bool ws = (int)w >= 0 && w < 128 && t >= 1 && t <= (uint)WcTypes.Length;
        bool up = w is >= 65 and <= 90, lo = w is >= 97 and <= 122, dg = w is >= 48 and <= 57;
        // The descriptor is turned back into its class name, then tested against the character's
        // ASCII range.
        bool? r = !ws ? null : WcTypes[t - 1] switch
        {
            "alnum" => up || lo || dg,
            "alpha" => up || lo,
            "blank" => w is 32 or 9,
            "cntrl" => w < 32 || w == 127,
            "digit" => dg,
            "graph" => w is >= 33 and <= 126,
            "lower" => lo,
            "print" => w is >= 32 and <= 126,
            "punct" => w is >= 33 and <= 126 && !(up || lo || dg),
            "space" => w is 32 or >= 9 and <= 13,
            "upper" => up,
            _ => w is >= 48 and <= 57 || w is >= 65 and <= 70 || w is >= 97 and <= 102, // xdigit
        };
        // Returns 1 for a member and 0 otherwise, including for a null result.
        g.SetR0(r == true ? 1u : 0u);
    }

    // only the "C" locale (and its aliases) is available
    private void Setlocale(Guest gg, uint cat, uint loc, uint a2, uint a3, uint sp)
    {
        // A null locale is a query and reports "C". The category is never checked.
        if (loc != 0)
        {
            string n = Latin1(CStr(loc));
            // "", "C", "POSIX" and "C.UTF-8" all succeed and report "C"; any other name returns
            // null.
            if (n != "" && n != "C" && n != "POSIX" && n != "C.UTF-8")
            {
                gg.SetR0(0); // non-C locales are unavailable
                return;
            }
        }

        gg.SetR0(StaticStr("C"));
    }

    private static string Latin1(byte[] b)
    {
        var c = new char[b.Length];
        for (int i = 0; i < b.Length; i++)
        {
            // Each byte becomes the char of the same value, e.g. 0xE9 becomes 'é'.
            c[i] = (char)b[i];
        }

        return new string(c);
    }

    // ===== strftime: __tm_gmtoff/__tm_zone are read only when the caller's
    // tm is one full bionic struct within guest memory =====
    private int[] ReadTm(uint p)
    {
        // Indexes 9 and 10 stay 0 unless filled below; %z then prints +0000 and %Z prints nothing.
        var t = new int[11]; // sec min hour mday mon year wday yday isdst [gmtoff] [zone]
        for (uint i = 0; i < 9; i++)
        {
            // The nine standard tm fields are consecutive 32-bit ints, 4 bytes apart.
            t[i] = mem.I32(p + (4 * i));
        }

        // tm_gmtoff sits at offset 36 and tm_zone at 40; they are read only when those 8 bytes lie
        // inside guest memory.
        if (GuestMemory.InRange(p + 36, 8))
        {
            t[9] = mem.I32(p + 36);
            t[10] = mem.I32(p + 40);
        }

        return t;
    }

    private string ZoneName(int zonePtr)
    {
        if (zonePtr == 0)
        {
            return "";
        }

        // A zone pointer that can't be read as a string yields an empty name instead of a fault.
        try
        {
            return Latin1(CStr((uint)zonePtr));
        }
        catch (GuestFault)
        {
            return "";
        }
    }

    private void Strftime(Guest gg, uint s, uint maxsize, uint fmt, uint tm, uint sp)
    {
        int[] t = ReadTm(tm);
        // every format byte is a format character (only ASCII specifiers are
        // implemented, exactly like wcsftime below)
        byte[] fb = CStr(fmt);
        var f = new List<int>(fb.Length);
        foreach (byte b in fb)
        {
            f.Add(b);
        }

        var o = new List<int>();
        TimeFmt(o, f, t, ZoneName(t[10]));
        // Output and terminator must fit in maxsize, or 0 is returned and nothing is written: a
        // 5-character result needs maxsize of at least 6.
        if ((ulong)o.Count + 1 > maxsize)
        {
            gg.SetR0(0);
            return;
        }

        // The extra byte of the new array stays 0 and becomes the terminator.
        var s1 = new byte[o.Count + 1];
        for (int i = 0; i < o.Count; i++)
        {
            s1[i] = (byte)o[i];
        }

        mem.Write(s, s1);
        gg.SetR0((uint)o.Count);
    }

    private void Wcsftime(Guest gg, uint s, uint maxsize, uint fmt, uint tm, uint sp)
    {
        int[] t = ReadTm(tm);
        var f = new List<int>();
        foreach (uint c in WStr(fmt))
        {
            // invalid wide characters in the format fail loudly
            if (c > 0x10FFFF)
            {
                throw new HleFault($"wcsftime: invalid wide character 0x{c:x} in the format");
            }

            f.Add((int)c);
        }

        var o = new List<int>();
        TimeFmt(o, f, t, ZoneName(t[10]));
        if ((ulong)o.Count + 1 > maxsize)
        {
            gg.SetR0(0);
            return;
        }

        // Writes o.Count + 1 units, the last being the zero terminator.
        for (int i = 0; i <= o.Count; i++)
        {
            mem.W32((uint)((int)s + (4 * i)), (uint)(i < o.Count ? o[i] : 0));
        }

        gg.SetR0((uint)o.Count);
    }

    // strftime's _add/_conv helpers with case modifiers
    private static void TimeAdd(List<int> o, string s, int modifier)
    {
        // Modifier 'L' (used internally for %P) lowercases, '^' uppercases and '#' swaps case:
        // "PM" with '#' becomes "pm".
        foreach (char ch in s)
        {
            int c = ch;
            if (modifier == 'L' && c is >= 65 and <= 90)
            {
                c += 32; // tolower
            }
            else if (modifier == '^' && c is >= 97 and <= 122)
            {
                c -= 32; // toupper
            }
            else if (modifier == '#')
            {
                if (c is >= 65 and <= 90)
                {
                    c += 32; // swapcase, uppercase first
                }
                else if (c is >= 97 and <= 122)
                {
                    c -= 32;
                }
            }

            o.Add(c);
        }
    }

    private static void TimeConv(List<int> o, int v, int modifier, int width, char pad)
    {
        // '-' drops padding, '_' pads with spaces and '0' pads with zeros: day 5 prints " 5" for
        // %e, "5" for %-e and "05" for %0e.
        if (modifier == '-')
        {
            width = 0;
        }
        else if (modifier == '_')
        {
            pad = ' ';
        }
        else if (modifier == '0')
        {
            pad = '0';
        }

        // Taking the absolute value as a long keeps int.MinValue from overflowing.
        string num = Math.Abs((long)v).ToString(CultureInfo.InvariantCulture);
        string sign = v < 0 ? "-" : "";
        int fill = width - sign.Length - num.Length;
        // Zeros go after the sign and spaces before it: v = -5 at width 3 gives "-05" with '0'
        // padding and " -5" with space padding.
        string s = fill <= 0 ? sign + num :
            pad == '0' ? sign + new string('0', fill) + num : new string(' ', fill) + sign + num;
        // Modifier 0, because case changes have no effect on digits.
        TimeAdd(o, s, 0);
    }

    // the century and year-in-century halves of a year split across two addends
    private static void YConv(List<int> o, int a, int b, bool top, bool yy, int modifier)
    {
        // Adds the two parts of the year without overflow: a = 125, b = 1900 gives trail 25 and
        // lead 20, so %C prints "20" and %y prints "25".
        int trail = a % 100 + b % 100, lead = a / 100 + b / 100 + trail / 100;
        trail %= 100;
        // Gives both halves the same sign: a = -1, b = 1900 first gives trail -1 and lead 19, then
        // becomes 99 and 18, so the year prints as 1899.
        if (trail < 0 && lead > 0)
        {
            trail += 100;
            lead--;
        }
        else if (lead < 0 && trail > 0)
        {
            trail -= 100;
            lead++;
        }

        if (top)
        {
            // A negative year between -99 and -1 has century 0, so the sign is written out as
            // "-0".
            if (lead == 0 && trail < 0)
            {
                TimeAdd(o, "-0", modifier);
            }
            else
            {
                TimeConv(o, lead, modifier, 2, '0');
            }
        }

        if (yy)
        {
            TimeConv(o, trail < 0 ? -trail : trail, modifier, 2, '0');
        }
    }

    /// <summary>
    /// Gregorian rule: 1900 is not a leap year, 2000 is.
    /// </summary>
    private static bool IsLeap(long y) => y % 4 == 0 && (y % 100 != 0 || y % 400 == 0);

    private static readonly string[] WdayAbbr = ["Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"];
    private static readonly string[] WdayFull = ["Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday"];
    private static readonly string[] MonAbbr = ["Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"];
    private static readonly string[] MonFull = ["January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"];

    // strftime conversion ('G'/'V' week years included)
    private static void TimeFmt(List<int> o, List<int> f, int[] t, string zone)
    {
        // tm_sec tm_min tm_hour tm_mday tm_mon tm_year tm_wday tm_yday tm_isdst (gmtoff tm_zone)
        int se = t[0], mi = t[1], ho = t[2], da = t[3], mo = t[4], y = t[5];
        // gmt is tm_gmtoff, which stays 0 when ReadTm couldn't reach it.
        int wd = t[6], yd = t[7], isdst = t[8], gmt = t[9];

        for (int i = 0; i < f.Count; i++)
        {
            int ch = f[i];
            // Characters other than '%' are copied unchanged.
            if (ch != '%')
            {
                o.Add(ch);
                continue;
            }

            int modifier = 0;
            // Flags and E/O continue the loop to read the next character, and every conversion
            // ends it through the final break, so "%-d" uses '-' on the day.
            for (;;)
            {
                // A format ending in '%' or in flags copies its last character: a trailing "%"
                // outputs "%" and a trailing "%-" outputs "-".
                if (++i >= f.Count)
                {
                    o.Add(f[i - 1]);
                    return; // "%" at the end: copy and exit
                }

                ch = f[i];
                switch (ch)
                {
                    case '#':
                    case '-':
                    case '0':
                    case '^':
                    case '_':
                        modifier = ch;
                        continue;
                    case 'A':
                        // Casting to uint also catches negative values; any weekday outside 0..6
                        // prints "?".
                        TimeAdd(o, (uint)wd > 6 ? "?" : WdayFull[wd], modifier);
                        break;
                    case 'a':
                        TimeAdd(o, (uint)wd > 6 ? "?" : WdayAbbr[wd], modifier);
                        break;
                    case 'B':
                        TimeAdd(o, (uint)mo > 11 ? "?" : MonFull[mo], modifier);
                        break;
                    case 'b':
                    case 'h':
                        TimeAdd(o, (uint)mo > 11 ? "?" : MonAbbr[mo], modifier);
                        break;
                    case 'C':
                        // Century only: 2025 (tm_year 125) prints "20".
                        YConv(o, y, 1900, true, false, modifier);
                        break;
                    case 'c':
                        // Composite conversions recurse with a fixed format, and their own fields
                        // take no modifier from the outer one.
                        TimeFmt(o, Cps("%a %b %e %H:%M:%S %Y"), t, zone);
                        break;
                    case 'D':
                        TimeFmt(o, Cps("%m/%d/%y"), t, zone);
                        break;
                    case 'd':
                        TimeConv(o, da, modifier, 2, '0');
                        break;
                    case 'E':
                    case 'O':
                        // accepted and ignored: the next character is the conversion
                        continue;
                    case 'e':
                        TimeConv(o, da, modifier, 2, ' ');
                        break;
                    case 'F':
                        TimeFmt(o, Cps("%Y-%m-%d"), t, zone);
                        break;
                    case 'H':
                        TimeConv(o, ho, modifier, 2, '0');
                        break;
                    case 'I':
                        // 12-hour clock: hour 0 prints 12 and hour 13 prints 01.
                        TimeConv(o, ho % 12 != 0 ? ho % 12 : 12, modifier, 2, '0');
                        break;
                    case 'j':
                        // tm_yday is 0-based, so 1 January prints "001".
                        TimeConv(o, yd + 1, modifier, 3, '0');
                        break;
                    case 'k':
                        TimeConv(o, ho, modifier, 2, ' ');
                        break;
                    case 'l':
                        TimeConv(o, ho % 12 != 0 ? ho % 12 : 12, modifier, 2, ' ');
                        break;
                    case 'M':
                        TimeConv(o, mi, modifier, 2, '0');
                        break;
                    case 'm':
                        TimeConv(o, mo + 1, modifier, 2, '0');
                        break;
                    case 'n':
                        TimeAdd(o, "\n", modifier);
                        break;
                    case 'p':
                    case 'P':
                        // %P is the lowercase form of AM/PM
                        TimeAdd(o, ho >= 12 ? "PM" : "AM", ch == 'P' ? 'L' : modifier);
                        break;
                    case 'R':
                        TimeFmt(o, Cps("%H:%M"), t, zone);
                        break;
                    case 'r':
                        TimeFmt(o, Cps("%I:%M:%S %p"), t, zone);
                        break;
                    case 'S':
                        TimeConv(o, se, modifier, 2, '0');
                        break;
                    case 's':
                    {
                        // Reads the broken-down fields as UTC and ignores tm_gmtoff: 1970-01-02
                        // 00:00:00 gives 86400.
                        long ep = DaysFromCivil(y + 1900L, mo + 1, da) * 86400 + ho * 3600L + mi * 60L + se;
                        TimeAdd(o, ep.ToString(CultureInfo.InvariantCulture), modifier);
                        break;
                    }
                    case 'T':
                        TimeFmt(o, Cps("%H:%M:%S"), t, zone);
                        break;
                    case 't':
                        TimeAdd(o, "\t", modifier);
                        break;
                    case 'U':
                        // Sunday-based week number: yd 0 on a Sunday gives week 1, yd 0 on a
                        // Monday gives week 0.
                        TimeConv(o, (yd + 7 - wd) / 7, modifier, 2, '0');
                        break;
                    case 'u':
                        // Monday is 1 and Sunday is 7. Modifier 0 is passed, so flags have no
                        // effect.
                        TimeAdd(o, (wd == 0 ? 7 : wd).ToString(CultureInfo.InvariantCulture), 0);
                        break;
                    case 'V':
                    case 'G':
                    case 'g':
                    {
                        // ISO 8601 week-based year
                        int wy = y, zy = 1900, d = yd, dy, days, weeknum;
                        for (;;)
                        {
                            days = IsLeap((long)wy + zy) ? 366 : 365;
                            weeknum = ((d + 11 - wd) % 7) - 3;
                            int missing = weeknum - (days % 7);
                            if (missing < -3)
                            {
                                missing += 7;
                            }

                            missing += days;
                            // Days at or past missing belong to week 1 of the following ISO year.
                            if (d >= missing)
                            {
                                zy++;
                                dy = 1;
                                break;
                            }

                            if (d >= weeknum)
                            {
                                dy = 1 + (d - weeknum) / 7;
                                break;
                            }

                            zy--;
                            d += IsLeap((long)wy + zy) ? 366 : 365;
                        }

                        if (ch == 'V')
                        {
                            TimeConv(o, dy, modifier, 2, '0');
                        }
                        else if (ch == 'g')
                        {
                            // %g prints the two-digit ISO year and %G the full one, both from wy +
                            // zy.
                            YConv(o, wy, zy, false, true, modifier);
                        }
                        else
                        {
                            YConv(o, wy, zy, true, true, modifier);
                        }

                        break;
                    }
                    case 'v':
                        TimeFmt(o, Cps("%e-%b-%Y"), t, zone);
                        break;
                    case 'W':
                        // Monday-based week number: the weekday is shifted so that Monday counts
                        // as 0 and Sunday as 6.
                        TimeConv(o, (yd + 7 - (wd != 0 ? wd - 1 : 6)) / 7, modifier, 2, '0');
                        break;
                    case 'w':
                        // Sunday is 0. Like %u, it ignores flags.
                        TimeAdd(o, wd.ToString(CultureInfo.InvariantCulture), 0);
                        break;
                    case 'X':
                        TimeFmt(o, Cps("%H:%M:%S"), t, zone);
                        break;
                    case 'x':
                        TimeFmt(o, Cps("%m/%d/%y"), t, zone);
                        break;
                    case 'y':
                        YConv(o, y, 1900, false, true, modifier);
                        break;
                    case 'Y':
                        YConv(o, y, 1900, true, true, modifier);
                        break;
                    case 'Z':
                        TimeAdd(o, zone, modifier);
                        break;
                    case 'z':
                        // tm_isdst < 0: offset unknown
                        if (isdst < 0)
                        {
                            break;
                        }

                        long off = gmt;
                        bool neg = off < 0;
                        if (neg)
                        {
                            off = -off;
                        }

                        TimeAdd(o, neg ? "-" : "+", modifier);
                        off /= 60; // minutes
                        // Seconds east of UTC become HHMM: tm_gmtoff -18000 is 300 minutes, which
                        // becomes 500, printed as "-0500".
                        off = off / 60 * 100 + off % 60; // HHMM
                        TimeConv(o, (int)off, modifier, 4, '0');
                        break;
                    case '+':
                        TimeFmt(o, Cps("%a %b %e %H:%M:%S %Z %Y"), t, zone);
                        break;
                    default:
                        // An unknown conversion outputs its character without the '%': "%Q"
                        // becomes "Q".
                        o.Add(ch);
                        break;
                }

                break;
            }
        }
    }

    private static List<int> Cps(string s)
    {
        var r = new List<int>(s.Length);
        foreach (char c in s)
        {
            r.Add(c);
        }

        return r;
    }

    // days since 1970-01-01 for a proleptic Gregorian date
    private static long DaysFromCivil(long y, int m, int d)
    {
        // Counts years from March, so that a leap day falls at the end of the counted year.
        y -= m <= 2 ? 1 : 0;
        // era counts 400-year cycles of 146,097 days each, rounding toward minus infinity for
        // negative years.
        long era = (y >= 0 ? y : y - 399) / 400;
        long yoe = y - era * 400;
        // Day of the year counted from 1 March: January (m = 1) gives (153 * 10 + 2) / 5 = 306.
        long doy = ((153 * (m + (m > 2 ? -3 : 9))) + 2) / 5 + d - 1;
        long doe = yoe * 365 + yoe / 4 - yoe / 100 + doy;
        // 719,468 is the day count from 0000-03-01 to 1970-01-01: 1970-01-01 gives era 4, yoe 369
        // and doe 135,080, so 584,388 + 135,080 - 719,468 = 0.
        return era * 146097 + doe - 719468;
    }

    // ===== stdlib.h =====
    private void Atoi(Guest gg, uint s, uint a1, uint a2, uint a3, uint sp)
    {
        byte[] v = CStr(s);
        // Base 10 and 32 bits. The end position and the out-of-range flag are thrown away, so atoi
        // never sets errno.
        gg.SetR0((uint)Cfmt.StrToInt(v, 0, v.Length, 10, 32, true, out _, out _));
    }

    private void Strtod(Guest gg, uint s, uint endp, uint a2, uint a3, uint sp)
    {
        byte[] v = CStr(s);
        // Returns the raw IEEE double bits and the number of bytes consumed.
        ulong bits = Cfmt.StrToD(v, 0, v.Length, out int end);
        if (endp != 0)
        {
            // *endp receives the guest address just past the parsed text.
            mem.W32(endp, s + (uint)end);
        }

        // ERANGE on an infinite result; explicit inf/infinity literals stay silent
        if ((bits & 0x7FFF_FFFF_FFFF_FFFF) == 0x7FF0_0000_0000_0000 && !ContainsInf(v))
        {
            SetErrno(ERANGE);
        }

        // A double is returned in r0:r1.
        gg.SetR0R1(bits);
    }

    private static bool ContainsInf(byte[] b)
    {
        for (int i = 0; i + 2 < b.Length; i++)
        {
            // OR-ing with 32 folds ASCII case, so "INF", "Inf" and "inf" all match. The match may
            // sit anywhere in the string.
            int a = b[i] | 32, c = b[i + 1] | 32, d = b[i + 2] | 32;
            if (a == 'i' && c == 'n' && d == 'f' && IsAsciiLetter(b[i]) && IsAsciiLetter(b[i + 1]) &&
                IsAsciiLetter(b[i + 2]))
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsAsciiLetter(byte c) => c is >= 65 and <= 90 or >= 97 and <= 122;

    private void Strtoul(Guest gg, uint s, uint endp, uint numBase, uint a3, uint sp)
    {
        byte[] v = CStr(s);
        // The bool out reports a value out of range for 32 bits, and it sets ERANGE below.
        ulong r = Cfmt.StrToInt(v, 0, v.Length, numBase, 32, false, out int end, out bool cl);
        if (endp != 0)
        {
            mem.W32(endp, s + (uint)end);
        }

        if (cl)
        {
            SetErrno(ERANGE);
        }

        // Returns the low 32 bits of whatever StrToInt produced.
        gg.SetR0((uint)r);
    }

    private void Strtoull(Guest gg, uint s, uint endp, uint numBase, uint a3, uint sp)
    {
        byte[] v = CStr(s);
        // Same as Strtoul at 64 bits; the result goes back in r0:r1.
        ulong r = Cfmt.StrToInt(v, 0, v.Length, numBase, 64, false, out int end, out bool cl);
        if (endp != 0)
        {
            mem.W32(endp, s + (uint)end);
        }

        if (cl)
        {
            SetErrno(ERANGE);
        }

        gg.SetR0R1(r);
    }

    // ===== stdio.h =====
    private string FileName(uint f) => files.TryGetValue(f, out string n) ? n : string.Format("FILE@0x{0:x}", f);

    private void Emit(uint f, byte[] data)
    {
        // Unknown handles are named by address, e.g. "FILE@0x1234".
        string n = FileName(f);
        // Every write is recorded, with no limit on Output.
        Output.Add((n, data));
        // Only while Output holds at most 200 entries is the write also logged, which keeps the
        // log short on chatty guests.
        if (Output.Count <= 200)
        {
            // The log line drops trailing whitespace such as the final newline; the bytes recorded
            // in Output keep it.
            Log($"[guest {n}] {PyRstrip(Latin1(data))}");
        }
    }

    // Python's str.rstrip() with no arguments: ASCII whitespace plus a few
    // Unicode separators
    private static string PyRstrip(string s)
    {
        int e = s.Length;
        while (e > 0)
        {
            char c = s[e - 1];
            // Tab through carriage return, 0x1C..0x1F, 0x85 and 0xA0 count as whitespace, along
            // with the space.
            if (c is ' ' or (>= '\t' and <= '\r') or (>= (char)0x1C and <= (char)0x1F) or (char)0x85 or (char)0xA0)
            {
                e--;
            }
            else
            {
                break;
            }
        }

        return s[..e];
    }

    // Python repr() of bytes, used in the log lines
    private static string PyBytesRepr(byte[] b)
    {
        bool hasSq = Array.IndexOf(b, (byte)'\'') >= 0, hasDq = Array.IndexOf(b, (byte)'"') >= 0;
        // Double quotes are used only when the data holds a single quote and no double quote:
        // "it's" shows as b"it's".
        char quote = hasSq && !hasDq ? '"' : '\'';
        var s = new StringBuilder("b");
        s.Append(quote);
        foreach (byte c in b)
        {
            if (c == quote || c == '\\')
            {
                s.Append('\\').Append((char)c);
            }
            else if (c == '\t')
            {
                s.Append("\\t");
            }
            else if (c == '\n')
            {
                s.Append("\\n");
            }
            else if (c == '\r')
            {
                s.Append("\\r");
            }
            else if (c < 32 || c >= 127)
            {
                // Bytes below 32 (other than tab, newline and carriage return) and from 127 up
                // print as lowercase \xNN.
                s.Append("\\x").Append(c.ToString("x2"));
            }
            else
            {
                s.Append((char)c);
            }
        }

        s.Append(quote);
        return s.ToString();
    }

    private void Fopen(Guest gg, uint path, uint mode, uint a2, uint a3, uint sp)
    {
        byte[] p = CStr(path);
        // Only the exact path /dev/urandom opens; the mode string is not checked.
        if (Latin1(p) == "/dev/urandom")
        {
            // The handle is a heap block of FileSize bytes, registered as "urandom" so that Fread
            // accepts it and Fclose frees it.
            uint f = g.Heap.Malloc(FileSize);
            files[f] = "urandom";
            gg.SetR0(f);
            return;
        }

        // Every other path logs the attempt, sets ENOENT and returns a null FILE*.
        Log($"[hle] fopen({PyBytesRepr(p)}, {PyBytesRepr(CStr(mode))}) -> NULL (no guest file system)");
        SetErrno(ENOENT);
        gg.SetR0(0);
    }

    private void Fread(Guest gg, uint buf, uint size, uint n, uint f, uint sp)
    {
        // Reading from anything but a urandom handle, standard streams included, throws.
        if (!files.TryGetValue(f, out string what) || what != "urandom")
        {
            throw new HleFault("fread from " + FileName(f));
        }

        // size * n is computed in 64 bits: 0x10000 * 0x10000 gives 2^32 and faults instead of
        // wrapping to 0.
        ulong len = (ulong)size * n;
        if (len != 0)
        {
            if (len > GuestMemory.Size)
            {
                throw new GuestFault(string.Format("guest access outside memory: 0x{0:x8}+{1}", buf, len));
            }

            mem.Write(buf, RandomBytes((uint)len));
        }

        // Returns n, the full item count, because the read never comes up short.
        gg.SetR0(n);
    }

    private void Fclose(Guest gg, uint f, uint a1, uint a2, uint a3, uint sp)
    {
        // Closing a standard stream removes its name too, so later output to it is recorded as
        // FILE@0x...
        if (files.TryGetValue(f, out string n1))
        {
            files.Remove(f);
            if (n1 == "urandom")
            {
                // Only urandom handles came from the heap, so only they are freed.
                g.Heap.Free(f);
            }
        }

        gg.SetR0(0);
    }

    private void Fputc(Guest gg, uint ch, uint f, uint a2, uint a3, uint sp)
    {
        Emit(f, [(byte)ch]);
        // Returns the character as an unsigned byte: 0xFFFFFFFF gives 255.
        gg.SetR0(ch & 255);
    }

    private void Fputs(Guest gg, uint s, uint f, uint a2, uint a3, uint sp)
    {
        Emit(f, CStr(s));
        // Returns 1, a non-negative value meaning success.
        gg.SetR0(1);
    }

    private void Fwrite(Guest gg, uint p, uint size, uint n, uint f, uint sp)
    {
        // Same 64-bit length guard as Fread.
        ulong len = (ulong)size * n;
        if (len > GuestMemory.Size)
        {
            throw new GuestFault(string.Format("guest access outside memory: 0x{0:x8}+{1}", p, len));
        }

        Emit(f, mem.Read(p, (int)len));
        gg.SetR0(n);
    }

    // write(2): captured as output of the file descriptor
    private void Write(Guest gg, uint fd, uint p, uint n, uint a3, uint sp)
    {
        if (n > GuestMemory.Size)
        {
            throw new GuestFault(string.Format("guest access outside memory: 0x{0:x8}+{1}", p, n));
        }

        // The stream is named after the descriptor, e.g. write(2, ...) becomes "fd2". Unlike Emit,
        // nothing is logged.
        Output.Add(("fd" + fd.ToString(CultureInfo.InvariantCulture), mem.Read(p, (int)n)));
        gg.SetR0(n); // written length
    }

    // stat(2): there is no guest file system
    private void Stat(Guest gg, uint path, uint buf, uint a2, uint a3, uint sp)
    {
        Log($"[hle] stat({PyBytesRepr(CStr(path))}) -> ENOENT");
        SetErrno(ENOENT);
        // -1 with ENOENT, since no path exists.
        gg.SetR0(EOF);
    }

    // ----- printf family -----

    private byte[] Format<TA>(uint fmtAddr, ref TA args) where TA : struct, Cfmt.IArgs
    {
        // The %n list is shared between calls, so it is cleared first.
        nStores.Clear();
        // args is passed by reference, so the argument cursor the formatter advances is the
        // caller's own.
        byte[] o = Cfmt.Format(CStr(fmtAddr), ref args, cstrFn, nStores);
        foreach (Cfmt.NStore s in nStores)
        {
            // Each %n target receives its byte count only after formatting has finished.
            mem.W32(s.Addr, s.Count);
        }

        return o;
    }

    /// <summary>
    /// Writes len bytes plus a terminator at addr + len, so the destination needs len + 1 bytes.
    /// </summary>
    private void WriteZ(uint addr, byte[] data, int len)
    {
        mem.Write(addr, data, 0, len);
        mem.W8(addr + (uint)len, 0);
    }

    private uint StoreN(uint buf, uint size, byte[] o)
    {
        // size 0 writes nothing. Otherwise at most size - 1 bytes plus a terminator: 10 output
        // bytes with size 4 store "abc\0".
        if (size != 0)
        {
            WriteZ(buf, o, (int)Math.Min((uint)o.Length, size - 1));
        }

        // Returns the full untruncated length (10 in that example), as snprintf does.
        return (uint)o.Length;
    }

    /// <summary>
    /// Reads variadic arguments the way ARM passes them: the first four words in r0..r3 and later
    /// words on the stack at sp. i is the index of the first variadic word, after the fixed
    /// parameters.
    /// </summary>
    public struct StackArgs(GuestMemory mem, uint r0, uint r1, uint r2, uint r3, uint sp, int i) : Cfmt.IArgs
    {
        private readonly uint r0 = r0, r1 = r1, r2 = r2, r3 = r3;
        private int i = i;

        /// <summary>
        /// Word k from 4 upward is read from sp + 4 * (k - 4): k = 5 reads sp + 4.
        /// </summary>
        private uint W(int k) => k switch
        {
            0 => r0,
            1 => r1,
            2 => r2,
            3 => r3,
            _ => mem.U32(sp + (uint)(4 * (k - 4))),
        };

        public uint Word() => W(i++);

        public ulong DWord()
        {
            // 64-bit values start at an even word index. For printf("%lld", x) the index is 1, so
            // it moves to 2 and x comes from r2:r3.
            if ((i & 1) != 0)
            {
                i++; // align to an even index (ARM EABI)
            }

            ulong r = W(i) | ((ulong)W(i + 1) << 32);
            i += 2;
            return r;
        }
    }

    /// <summary>
    /// A va_list is a pointer into guest memory, advanced by each read.
    /// </summary>
    public struct VaListArgs(GuestMemory mem, uint p) : Cfmt.IArgs
    {
        private uint p = p;

        public uint Word()
        {
            uint r = mem.U32(p);
            p += 4;
            return r;
        }

        public ulong DWord()
        {
            // 64-bit values are 8-byte aligned: p = 0x1004 moves to 0x1008 before reading.
            p = (p + 7) & ~7u;
            ulong r = mem.U32(p) | ((ulong)mem.U32(p + 4) << 32);
            p += 8;
            return r;
        }
    }

    private void Printf(Guest gg, uint r0, uint r1, uint r2, uint r3, uint sp)
    {
        // Index 1 skips the format in r0.
        var args = new StackArgs(mem, r0, r1, r2, r3, sp, 1);
        byte[] o = Format(r0, ref args);
        // printf always writes to the stdout FILE.
        Emit(SF + FileSize, o); // stdout
        gg.SetR0((uint)o.Length);
    }

    private void Sprintf(Guest gg, uint r0, uint r1, uint r2, uint r3, uint sp)
    {
        // Index 2 skips the destination and the format; the output is written in full, with no
        // size bound.
        var args = new StackArgs(mem, r0, r1, r2, r3, sp, 2);
        byte[] o = Format(r1, ref args);
        WriteZ(r0, o, o.Length);
        gg.SetR0((uint)o.Length);
    }

    private void Snprintf(Guest gg, uint r0, uint r1, uint r2, uint r3, uint sp)
    {
        // Index 3 skips the buffer, the size and the format.
        var args = new StackArgs(mem, r0, r1, r2, r3, sp, 3);
        byte[] o = Format(r2, ref args);
        gg.SetR0(StoreN(r0, r1, o));
    }

    private void Vsnprintf(Guest gg, uint buf, uint size, uint fmt, uint va, uint sp)
    {
        var args = new VaListArgs(mem, va);
        byte[] o = Format(fmt, ref args);
        gg.SetR0(StoreN(buf, size, o));
    }

    private void Vsprintf(Guest gg, uint buf, uint fmt, uint va, uint a3, uint sp)
    {
        var args = new VaListArgs(mem, va);
        byte[] o = Format(fmt, ref args);
        WriteZ(buf, o, o.Length);
        gg.SetR0((uint)o.Length);
    }

    // ===== sscanf =====
    private void Sscanf(Guest gg, uint r0, uint r1, uint r2, uint r3, uint sp)
    {
        byte[] data = CStr(r0), fmt = CStr(r1);
        var items = new List<Cfmt.ScanItem>();
        // Scan returns the count of converted items, and items lists the values to store in format
        // order.
        int n = Cfmt.Scan(data, fmt, items);
        // Destination pointers start at index 2, after the input string and the format, and each
        // item takes the next one.
        var args = new StackArgs(mem, r0, r1, r2, r3, sp, 2);
        foreach (Cfmt.ScanItem it in items)
        {
            uint p = args.Word();
            switch (it.Kind)
            {
                case Cfmt.ScanKind.I32:
                    mem.W32(p, (uint)it.Value);
                    break;
                case Cfmt.ScanKind.I16:
                    mem.W16(p, (ushort)it.Value);
                    break;
                case Cfmt.ScanKind.I8:
                    mem.W8(p, (byte)it.Value);
                    break;
                case Cfmt.ScanKind.I64:
                    mem.W64(p, it.Value);
                    break;
                case Cfmt.ScanKind.F32:
                    // F32 items carry a double's bit pattern, converted here to float bits before
                    // the store.
                    mem.W32(p, F2U(BitsDouble(it.Value)));
                    break;
                case Cfmt.ScanKind.F64:
                    mem.W64(p, it.Value);
                    break;
                case Cfmt.ScanKind.Str:
                    // String conversions get a terminator after their bytes.
                    WriteZ(p, it.Bytes, it.Bytes.Length);
                    break;
                case Cfmt.ScanKind.Chars:
                    // Character conversions store their bytes without a terminator.
                    mem.Write(p, it.Bytes);
                    break;
            }
        }

        gg.SetR0((uint)n);
    }

    // ===== time.h / sys/time.h: OS time is scripted =====
    private void Time(Guest gg, uint t, uint a1, uint a2, uint a3, uint sp)
    {
        if (t != 0)
        {
            // Every call returns the same TimeValue.
            mem.W32(t, TimeValue);
        }

        gg.SetR0(TimeValue);
    }

    private void Gettimeofday(Guest gg, uint tv, uint tz, uint a2, uint a3, uint sp)
    {
        (int sec, int usec) = NextTod();
        // The time zone argument is ignored. A null tv still consumes a stamp.
        if (tv != 0)
        {
            mem.W32(tv, (uint)sec);
            mem.W32(tv + 4, (uint)usec);
        }

        gg.SetR0(0);
    }

    // realtime clocks come from RealtimeNs when it is set; everything else
    // reads a fabricated monotonic clock that advances 1 us per call
    private void ClockGettime(Guest gg, uint clk, uint ts, uint a2, uint a3, uint sp)
    {
        long ns;
        // Realtime clocks go to RealtimeNs only when it is set; every other clock id falls through
        // to the monotonic counter.
        if (RealtimeNs != null && clk is ClockRealtime or ClockRealtimeCoarse)
        {
            ns = RealtimeNs();
        }
        else
        {
            // The counter advances before it is read, so the first call returns 1.000001 seconds.
            MonoNs += 1_000;
            ns = MonoNs;
        }

        if (ts != 0)
        {
            // Seconds and nanoseconds as two 32-bit words, e.g. 1,000,001,000 ns becomes (1,
            // 1000).
            mem.W32(ts, (uint)(ns / 1_000_000_000));
            mem.W32(ts + 4, (uint)(ns % 1_000_000_000));
        }

        gg.SetR0(0);
    }

    private void CondTimedwait(Guest gg, uint a0, uint a1, uint a2, uint a3, uint sp)
    {
        Unexpected.Add("pthread_cond_timedwait");
        gg.SetR0(ETIMEDOUT);
    }

    // ===== pthread stubs: this is a single-threaded guest =====
    private static void PthreadCreate(Guest g, uint th, uint attr, uint fn, uint arg, uint sp)
    {
        // The offset may be negative when fn lies below GuestMemory.Base; it prints as "-0x..." in
        // that case.
        long off = (long)fn - GuestMemory.Base; // offset from the library base, either sign
        string offs = off < 0 ? $"-0x{-off:x}" : $"0x{off:x}";
        throw new HleFault($"pthread_create(start=0x{fn:x} (lib+{offs}), arg=0x{arg:x}): the engine tried to start a thread");
    }

    private void KeyCreate(Guest gg, uint keyp, uint dtor, uint a2, uint a3, uint sp)
    {
        // Each call takes the next number, and the destructor address is kept under that key.
        uint k = nextKey++;
        keys[k] = dtor;
        // The key is written to the caller's variable; 0 means success.
        mem.W32(keyp, k);
        gg.SetR0(0);
    }

    private void KeyDelete(Guest gg, uint k, uint a1, uint a2, uint a3, uint sp)
    {
        // The key is dropped from both maps, so a later getspecific on it returns 0.
        keys.Remove(k);
        tls.Remove(k);
        gg.SetR0(0);
    }

    private void SetSpecific(Guest gg, uint k, uint v, uint a2, uint a3, uint sp)
    {
        // Any key is accepted, even one never created.
        tls[k] = v;
        gg.SetR0(0);
    }

    private void PthreadOnce(Guest gg, uint once, uint fn, uint a2, uint a3, uint sp)
    {
        // A non-zero control word means the routine already ran.
        if (mem.U32(once) != 0)
        {
            gg.SetR0(0);
            return;
        }

        // The word is marked before the call, so a nested pthread_once on the same control inside
        // fn returns at once instead of recursing.
        mem.W32(once, 1);
        gg.Call(fn);
        gg.SetR0(0);
    }

    // exit handling: atexit callbacks are recorded, not run here
    private void CxaAtexit(Guest gg, uint fn, uint arg, uint dso, uint a3, uint sp)
    {
        // Records the callback, its argument and its DSO handle, and reports success.
        AtExit.Add((fn, arg, dso));
        gg.SetR0(0);
    }

    // C++ unwinding: the index table is the image's .ARM.exidx
    private void FindExidx(Guest gg, uint pc, uint pcount, uint a2, uint a3, uint sp)
    {
        if (pcount != 0)
        {
            // .ARM.exidx entries are 8 bytes each, so the count is ExidxSize / 8. The pc argument
            // is ignored because there is only one image.
            mem.W32(pcount, g.Img.ExidxSize / 8);
        }

        // An absolute guest address: the image base plus the table's offset.
        gg.SetR0(GuestMemory.Base + g.Img.ExidxAddr);
    }

    private void DlIteratePhdr(Guest gg, uint cb, uint data, uint a2, uint a3, uint sp)
    {
        // struct dl_phdr_info: {Elf32_Addr addr; const char* name; const Elf32_Phdr* phdr; Elf32_Half phnum;}
        uint info = g.Heap.Malloc(32);
        uint name = StaticStr("libAiHelper.so");
        mem.W32(info, GuestMemory.Base);
        mem.W32(info + 4, name);
        mem.W32(info + 8, GuestMemory.Base + g.Img.PhOff);
        mem.W16(info + 12, (ushort)g.Img.PhNum);
        // The callback runs once, for the single loaded image, with a size argument of 16; its
        // return value becomes this call's result.
        uint r = gg.Call(cb, [info, 16, data]);
        // Freed as soon as the callback returns, so the callback must not keep the pointer.
        g.Heap.Free(info);
        gg.SetR0(r);
    }

    // syscall(2): gettid (224) reports 1, futex (240) succeeds, anything else is ENOSYS
    private void Syscall(Guest gg, uint n, uint a, uint b, uint d, uint sp)
    {
        if (n == 224)
        {
            gg.SetR0(1);
            return;
        }

        if (n == 240)
        {
            gg.SetR0(0);
            return;
        }

        // Any other number is recorded in Unexpected, sets ENOSYS and returns -1.
        Unexpected.Add("syscall " + n.ToString(CultureInfo.InvariantCulture));
        SetErrno(ENOSYS);
        gg.SetR0(EOF);
    }

    private void Sysconf(Guest gg, uint name, uint a1, uint a2, uint a3, uint sp)
    {
        // Names 39 and 40 answer 4096 and names 96 and 97 answer 1. Any other name is recorded in
        // Unexpected and returns -1.
        switch (name)
        {
            case 39:
            case 40:
                gg.SetR0(4096);
                break;
            case 96:
            case 97:
                gg.SetR0(1);
                break;
            default:
                Unexpected.Add($"sysconf 0x{name:x}");
                gg.SetR0(EOF);
                break;
        }
    }
}
