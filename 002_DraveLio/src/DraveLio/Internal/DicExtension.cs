/*
 * Extension methods that read a typed value by key from a non-generic dictionary. When the key is
 * absent, they log the key and return null, 0 or false.
 */
using System.Collections;
using System;
using UnityEngine;

namespace DraveLio.Internal
{
    public static class DicExtension
    {
        public static string GetString(this IDictionary data, string key)
        {
            if (data.Contains(key))
            {
                // A key that is present but maps to null throws here, because ToString is called
                // on null.
                return data[key].ToString();
            }
            else
            {
                Debug.Log("key not found : " + key);
                return null;
            }
        }

        public static int GetInt(this IDictionary data, string key)
        {
            if (data.Contains(key))
            {
                // Converts through the value's string form, so a stored 42 and a stored "42" both
                // give 42. Non-numeric text throws.
                return Convert.ToInt32(data[key].ToString());
            }
            else
            {
                Debug.Log("key not found : " + key);
                return 0;
            }
        }

        public static bool GetBool(this IDictionary data, string key)
        {
            if (data.Contains(key))
            {
                // Parses the string form, so only "true" or "false", in any letter case, are
                // accepted.
                return Convert.ToBoolean(data[key].ToString());
            }
            else
            {
                Debug.Log("key not found : " + key);
                return false;
            }
        }
    }
}
