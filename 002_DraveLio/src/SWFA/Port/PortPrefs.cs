/*
 * Stores string preferences by file and key. On Android they go into the Activity's
 * SharedPreferences file of that name; elsewhere they go into PlayerPrefs under the joined key
 * "file/key". Reads return the fallback when the key is missing or the Java call throws. Writes
 * with a null value delete the key, and every write is committed or saved immediately.
 */
using UnityEngine;

namespace SWFA.Port
{
    // SharedPreferences seam; PlayerPrefs keeps the old key layout off Android.
    public static class PortPrefs
    {
        private static AndroidJavaObject Prefs(string file)
        {
            // Goes through the cached Activity, so a missing Activity throws here and the callers'
            // catch blocks handle it.
            return PortPlatform.Activity.Call<AndroidJavaObject>("getSharedPreferences", file, 0); // MODE_PRIVATE
        }

        public static string GetString(string file, string key, string fallback = null)
        {
            if (PortPlatform.IsAndroidDevice)
            {
                try
                {
                    using (AndroidJavaObject prefs = Prefs(file))
                    {
                        // getString returns the fallback itself for a missing key; a read error is
                        // logged and also gives the fallback.
                        return prefs.Call<string>("getString", key, fallback);
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("[SWFA port] prefs read " + file + "/" + key + ": " + e.Message);
                    return fallback;
                }
            }
            string pname = file + "/" + key;
            return PlayerPrefs.HasKey(pname) ? PlayerPrefs.GetString(pname) : fallback;
        }

        public static void SetString(string file, string key, string value)
        {
            if (PortPlatform.IsAndroidDevice)
            {
                try
                {
                    using (AndroidJavaObject prefs = Prefs(file))
                    using (AndroidJavaObject edit = prefs.Call<AndroidJavaObject>("edit"))
                    {
                        if (value == null)
                        {
                            // Each editor call returns the editor again, and that extra Java
                            // reference is disposed at once. A null value removes the key instead
                            // of storing it.
                            edit.Call<AndroidJavaObject>("remove", key).Dispose();
                        }
                        else
                        {
                            edit.Call<AndroidJavaObject>("putString", key, value).Dispose();
                        }
                        // commit writes synchronously; its bool result is ignored, and an
                        // exception is only logged.
                        edit.Call<bool>("commit");
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("[SWFA port] prefs write " + file + "/" + key + ": " + e.Message);
                }
                return;
            }
            string pname = file + "/" + key;
            if (value == null)
            {
                PlayerPrefs.DeleteKey(pname);
            }
            else
            {
                PlayerPrefs.SetString(pname, value);
            }
            // Saved on every write, so the value reaches disk immediately.
            PlayerPrefs.Save();
        }
    }
}
