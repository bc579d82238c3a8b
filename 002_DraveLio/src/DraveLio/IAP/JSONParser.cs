/*
 * Reports whether a LitJson value is an object holding a given key, returning false for null or
 * non-object values instead of throwing.
 */
using System.Collections;
using LitJson;

namespace DraveLio.IAP
{
    public class JSONParser
    {
        public static bool hasKey(JsonData data, string token)
        {
            bool isExist = false;
            if (data == null)
                return isExist;

            if (!data.IsObject)
                return isExist;

            if (((IDictionary)data).Contains(token))
                isExist = true;

            return isExist;
        }
    }
}
