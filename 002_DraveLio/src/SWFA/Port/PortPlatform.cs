/*
 * Wraps Android calls in static methods that fall back to Unity or .NET APIs off Android or when a
 * Java call throws. The current Activity is fetched through UnityPlayer and cached in a static
 * field. GetIntentExtra, AndroidId and PortPrefs' SharedPreferences calls go through it. Udid
 * builds an id from Build fields, hashes them with a copy of Java's String.hashCode and formats
 * the two hashes as a UUID string. The storage and memory queries return fallback values instead
 * of throwing.
 */
using System.IO;
using UnityEngine;

namespace SWFA.Port
{
    // Android seams of the port. On every other platform each call falls back
    // to the engine.
    public static class PortPlatform
    {
        /// <summary>
        /// Cached Activity. It stays null off Android and after a failed lookup, so Activity
        /// retries on its next access.
        /// </summary>
        private static AndroidJavaObject activity;

        public static bool IsAndroidDevice
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }

        // String extra of the Intent that started this Activity.
        public static string GetIntentExtra(string name)
        {
            if (!IsAndroidDevice)
            {
                return null;
            }
            try
            {
                // If Activity is null, the Call throws, and the catch turns that into null, the
                // same as a missing intent or extra.
                using (AndroidJavaObject intent = Activity.Call<AndroidJavaObject>("getIntent"))
                {
                    return intent == null ? null : intent.Call<string>("getStringExtra", name);
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public static AndroidJavaObject Activity
        {
            get
            {
                // The lookup runs only while nothing is cached; once found, the same object is
                // returned for the rest of the run.
                if (activity == null && IsAndroidDevice)
                {
                    try
                    {
                        using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        {
                            activity = player.GetStatic<AndroidJavaObject>("currentActivity");
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning("[SWFA port] no current activity: " + e.Message);
                    }
                }
                return activity;
            }
        }

        // Settings.Secure.ANDROID_ID, else the engine's device id.
        public static string AndroidId()
        {
            // A null or empty value, an exception, or a non-Android platform all fall through to
            // SystemInfo.deviceUniqueIdentifier.
            if (IsAndroidDevice)
            {
                try
                {
                    using (AndroidJavaObject resolver = Activity.Call<AndroidJavaObject>("getContentResolver"))
                    using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
                    {
                        string value = secure.CallStatic<string>("getString", resolver, "android_id");
                        if (!string.IsNullOrEmpty(value))
                        {
                            return value;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("[SWFA port] ANDROID_ID: " + e.Message);
                }
            }
            return SystemInfo.deviceUniqueIdentifier;
        }

        // UUID from the hash codes of the joined Build fields and of Build.SERIAL,
        // written like java.util.UUID.toString().
        public static string Udid()
        {
            if (IsAndroidDevice)
            {
                try
                {
                    using (AndroidJavaClass build = new AndroidJavaClass("android.os.Build"))
                    {
                        string abi = string.Empty;
                        // Only the first supported ABI joins the string; with none, that slot
                        // stays empty.
                        string[] abis = build.GetStatic<string[]>("SUPPORTED_ABIS");
                        if (abis != null && abis.Length > 0)
                        {
                            abi = abis[0];
                        }
                        // The eight fields are joined with "." in a fixed order, so the same
                        // device gives the same first half.
                        string material = string.Join(".", new string[] {
                            build.GetStatic<string>("BOARD"),
                            build.GetStatic<string>("BRAND"),
                            abi,
                            build.GetStatic<string>("DEVICE"),
                            build.GetStatic<string>("HARDWARE"),
                            build.GetStatic<string>("MANUFACTURER"),
                            build.GetStatic<string>("MODEL"),
                            build.GetStatic<string>("PRODUCT")
                        });
                        string serial = null;
                        try
                        {
                            // SERIAL may throw or be empty. In that case a fresh random Guid
                            // string is hashed instead, so the second half differs on every call.
                            serial = build.GetStatic<string>("SERIAL");
                        }
                        catch (System.Exception)
                        {
                        }
                        if (string.IsNullOrEmpty(serial))
                        {
                            serial = System.Guid.NewGuid().ToString();
                        }
                        return JavaUuidString(JavaHashCode(material), JavaHashCode(serial));
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("[SWFA port] UDID: " + e.Message);
                }
            }
            // Off Android, or after a failure, the model, name and OS joined with "." feed the
            // first half and the engine's device id feeds the second.
            return JavaUuidString(JavaHashCode(SystemInfo.deviceModel + "." + SystemInfo.deviceName
                + "." + SystemInfo.operatingSystem), JavaHashCode(SystemInfo.deviceUniqueIdentifier));
        }

        // java.lang.String.hashCode
        private static int JavaHashCode(string s)
        {
            // Computes h = 31*h + c over the UTF-16 chars with int arithmetic that wraps on
            // overflow, e.g. "ab" gives 31*97+98 = 3105. Null and "" give 0.
            int h = 0;
            if (s != null)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    h = 31 * h + s[i];
                }
            }
            return h;
        }

        /// <summary>
        /// The int hashes arrive sign-extended to long and print as 16 hex digits, split 8-4-4 from
        /// the first and 4-12 from the second. For example, hashes 1 and 1 give
        /// "00000000-0000-0001-0000-000000000001", and a negative hash fills its upper digits with
        /// f.
        /// </summary>
        private static string JavaUuidString(long msb, long lsb)
        {
            string high = ((ulong)msb).ToString("x16");
            string low = ((ulong)lsb).ToString("x16");
            return high.Substring(0, 8) + "-" + high.Substring(8, 4) + "-" + high.Substring(12, 4)
                + "-" + low.Substring(0, 4) + "-" + low.Substring(4, 12);
        }

        // StatFs.getAvailableBytes, with a disk-space fallback on desktop builds.
        public static long AvailableStorageBytes(string path)
        {
            // On Android, StatFs is used on the path. On failure, or on other platforms, the free
            // space of the drive holding the full path is used.
            if (IsAndroidDevice)
            {
                try
                {
                    using (AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", path))
                    {
                        return stat.Call<long>("getAvailableBytes");
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("[SWFA port] StatFs: " + e.Message);
                }
            }
            try
            {
                return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
            }
            catch (System.Exception)
            {
                // When neither works, long.MaxValue / 2 is returned, so callers comparing against
                // a required size see plenty of room.
                return long.MaxValue / 2L;
            }
        }

        /// <summary>
        /// Creates the directory if missing, then writes and deletes a probe file. Any exception
        /// from these steps gives false, and the directory may be left created.
        /// </summary>
        public static bool IsReadWriteEnabled(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                string probe = Path.Combine(path, ".swfa_rw_probe");
                File.WriteAllText(probe, "ok");
                File.Delete(probe);
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("[SWFA port] storage not writable: " + path + ": " + e.Message);
                return false;
            }
        }

        public static long FreeMemoryBytes()
        {
            if (IsAndroidDevice)
            {
                try
                {
                    using (AndroidJavaClass runtimeClass = new AndroidJavaClass("java.lang.Runtime"))
                    using (AndroidJavaObject runtime = runtimeClass.CallStatic<AndroidJavaObject>("getRuntime"))
                    {
                        // Headroom is the heap limit minus the heap already reserved, that is,
                        // maxMemory minus totalMemory.
                        return runtime.Call<long>("maxMemory") - runtime.Call<long>("totalMemory");
                    }
                }
                catch (System.Exception)
                {
                }
            }
            // Fallback of 268435456 bytes (256 MiB), used off Android or when the Java call fails.
            return 268435456L;
        }

        public static void SetClipboard(string text)
        {
            // A null text is written as an empty string.
            GUIUtility.systemCopyBuffer = text ?? string.Empty;
        }

        // level 3 and up is logged as a warning.
        public static void Log(int level, string message)
        {
            if (level >= 3)
            {
                Debug.LogWarning(message);
            }
            else
            {
                Debug.Log(message);
            }
        }
    }
}
