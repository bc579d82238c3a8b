/*
 * Numbered kinds of runtime checks: null, array bounds and divide by zero.
 */
namespace Unity.IL2CPP.CompilerServices;

internal enum Option
{
    NullChecks = 1,
    ArrayBoundsChecks = 2,
    DivideByZeroChecks = 3,
}
