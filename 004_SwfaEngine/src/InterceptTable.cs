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
        /// Both the EABI name and the older libgcc name of each helper map to the same intercept,
        /// so either symbol a library imports resolves to one replacement. Any export missing from
        /// this table keeps its native body.
        /// </summary>
        public static readonly Dictionary<string, Intercept> ByExport = new Dictionary<string, Intercept>
        {
            { "__aeabi_uidiv", Intercept.DivUnsigned32 },  { "__udivsi3", Intercept.DivUnsigned32 },
            { "__aeabi_idiv", Intercept.DivSigned32 },     { "__divsi3", Intercept.DivSigned32 },
            { "__aeabi_uidivmod", Intercept.DivModUnsigned32 },
            { "__aeabi_idivmod", Intercept.DivModSigned32 },
            { "__umodsi3", Intercept.ModUnsigned32 },
            { "__modsi3", Intercept.ModSigned32 },
            { "__udivdi3", Intercept.DivUnsigned64 },
            { "__divdi3", Intercept.DivSigned64 },
            { "__umoddi3", Intercept.ModUnsigned64 },
            { "__moddi3", Intercept.ModSigned64 },
            { "__aeabi_uldivmod", Intercept.DivModUnsigned64 },
            { "__aeabi_ldivmod", Intercept.DivModSigned64 },
        };
    }
}
