using System;
using System.IO;
using UnityEngine;

namespace SWFA.Port
{
    /// <summary>
    /// Retires a bundle cache checked out by a build this client does not speak.
    ///
    /// Cached images chosen under an incompatible build can be left stranded, so the bundle tree is
    /// removed whenever it was not written by this cache format.
    ///
    /// A marker file records build ownership.
    /// </summary>
    public static class PortCacheMigration
    {
        /// <summary>
        /// Changing this value wipes every installed bundle cache once, on the next launch.
        /// </summary>
        public const string CacheFormat = "unity6-1";

        /// <summary>
        /// Runs before the first scene loads, so nothing has opened a cached bundle yet.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Run()
        {
            try
            {
                string persist = Application.persistentDataPath;
                string marker = Path.Combine(persist, "swfa64_cache.txt");
                // The file is trimmed before the compare, so the trailing newline written below
                // still matches. A missing or different marker leads to the wipe.
                if (File.Exists(marker) && File.ReadAllText(marker).Trim() == PortCacheMigration.CacheFormat)
                {
                    return;
                }
                string bundle = Path.Combine(persist, "bundle");
                if (Directory.Exists(bundle))
                {
                    // If the delete throws, the marker is not written, so the wipe is retried on
                    // the next launch.
                    Directory.Delete(bundle, true);
                    Debug.Log("[SWFA port] removed a bundle cache not written by this client: " + bundle);
                }
                // Written even when no bundle folder existed, so a fresh install is not wiped
                // again on its next launch.
                File.WriteAllText(marker, PortCacheMigration.CacheFormat + "\n");
            }
            catch (Exception e)
            {
                Debug.LogWarning("[SWFA port] bundle cache migration: " + e.Message);
            }
        }
    }
}
