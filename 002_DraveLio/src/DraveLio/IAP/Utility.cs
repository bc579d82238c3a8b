/*
 * Provides a key check for LitJson objects that behaves like JSONParser.hasKey, and creates an
 * object from a type name.
 */
using System;
using System.Collections;
using LitJson;

namespace DraveLio.IAP
{
    public class Utility
    {
        public static bool jsonDataContainsKey(JsonData data, string key)
        {
            bool isExist = false;
            if (data == null)
                return isExist;

            if (!data.IsObject)
                return isExist;

            if (((IDictionary)data).Contains(key))
                isExist = true;

            return isExist;
        }

        public static object getClass(string className)
        {
            // Type.GetType returns null for an unknown name and needs an assembly-qualified name
            // unless the type is in the calling assembly or mscorlib. CreateInstance throws if the
            // type lacks a public parameterless constructor.
            Type type = Type.GetType(className);
            if (type != null)
                return Activator.CreateInstance(type);
            else
                return null;
        }
    }
}
