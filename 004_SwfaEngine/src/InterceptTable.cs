/*
 * Gives a lookup from integer division and modulo helper export names to the Intercept value that
 * stands in for each. Several names can share one intercept: both __aeabi_uidiv and __udivsi3
 * resolve to UDiv32, and both __aeabi_idiv and __divsi3 resolve to SDiv32.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SwfaEngine
{
    /// <summary>
    /// Maps the ARM division and modulo helper exports to the typed intercept
    /// that replaces each of them.
    /// </summary>
    public static class InterceptTable
    {
        /// <summary>
        /// Keys use the default string comparer, so matching is exact and case-sensitive, and a
        /// name not listed simply has no entry. The readonly modifier only fixes the reference, so
        /// entries can still be added or removed at run time.
        /// </summary>
        public static readonly Dictionary<string, Intercept> ByExport = new Dictionary<string, Intercept>
        {
            { "__aeabi_uidiv", Intercept.UDiv32 },  { "__udivsi3", Intercept.UDiv32 },
            { "__aeabi_idiv", Intercept.SDiv32 },   { "__divsi3", Intercept.SDiv32 },
            { "__aeabi_uidivmod", Intercept.UDivMod32 },
            { "__aeabi_idivmod", Intercept.SDivMod32 },
            { "__umodsi3", Intercept.UMod32 },
            { "__modsi3", Intercept.SMod32 },
            { "__udivdi3", Intercept.UDiv64 },
            { "__divdi3", Intercept.SDiv64 },
            { "__umoddi3", Intercept.UMod64 },
            { "__moddi3", Intercept.SMod64 },
            { "__aeabi_uldivmod", Intercept.UDivMod64 },
            { "__aeabi_ldivmod", Intercept.SDivMod64 },
        };
    }
}
