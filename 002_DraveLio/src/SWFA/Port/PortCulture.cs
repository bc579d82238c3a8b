using System.Globalization;
using System.Threading;
using UnityEngine;

namespace SWFA.Port
{
    /// <summary>
    /// Runs the game in one, invariant culture, whatever the device is set to,
    /// so numbers are read and written the same way on every device.
    /// </summary>
    public static class PortCulture
    {
        /// <summary>
        /// SubsystemRegistration runs before any scene loads, so no game code parses numbers in the
        /// device culture first.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init()
        {
            // Kept only for the log line below.
            CultureInfo device = CultureInfo.CurrentCulture;

            // New threads take the defaults; the current thread is set directly.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            // The default properties affect only threads created later, so the current thread is
            // set too.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            Debug.Log("[SWFA port] culture: device " + device.Name + ", game runs invariant");
        }
    }
}
