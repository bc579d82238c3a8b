/*
 * ScriptableObject base whose virtual hooks by default return no strings and return the given
 * dictionary unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DraveLio.Internal
{
    public class Plugin : ScriptableObject
    {
        public virtual Dictionary<string, object> GetStrings()
        {
            return null;
        }

        public virtual Dictionary<string, object> GetInfoPlists(Dictionary<string, object> dic)
        {
            return dic;
        }
    }
}
