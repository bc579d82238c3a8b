/*
 * Extension methods that read a numeric error code from an exception by reflection. GetHResult
 * first searches the inner exception for any public or non-public instance property whose name
 * ends in ErrorCode. Failing that, it searches the exception itself for one ending in HResult,
 * returning the first match and 0 when none exists or ex is null. IsDiskFull compares that code
 * with two values it treats as an out-of-space error.
 */
using System;
using System.Reflection;

namespace TordeVia
{
    public static class ExceptionExtensions
    {
        public static int GetHResult(this Exception ex)
        {
            if (ex == null)
            {
                return 0;
            }

            if (ex.InnerException != null)
            {
                PropertyInfo[] innerProperties = ex.InnerException.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (innerProperties != null)
                {
                    for (int i = 0, cnt = innerProperties.Length; i < cnt; ++i)
                    {
                        if (innerProperties[i].Name.EndsWith("ErrorCode"))
                        {
                            // The value is unboxed straight to int, so the property must hold an
                            // int.
                            return (int)innerProperties[i].GetValue(ex.InnerException, null);
                        }
                    }
                }
            }

            // Reached when there is no inner exception or it has no ErrorCode property.
            PropertyInfo[] properties = ex.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (properties != null)
            {
                for (int i = 0, cnt = properties.Length; i < cnt; ++i)
                {
                    if (properties[i].Name.EndsWith("HResult"))
                    {
                        return (int)properties[i].GetValue(ex, null);
                    }
                }
            }

            return 0;
        }

        public static bool IsDiskFull(this Exception ex)
        {
            if (ex != null)
            {
                const int ENOSPC = 112; // Apple(Obsolete), UWP(ERROR_DISK_FULL)
                const int WSAENOBUFS = 39; // Android

                int hResult = ex.GetHResult();
                // True only for these two exact codes; every other code, including 0, gives false.
                if (hResult == ENOSPC || hResult == WSAENOBUFS)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
