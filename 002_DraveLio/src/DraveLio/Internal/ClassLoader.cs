using System;

namespace DraveLio.Internal
{
    /// <summary>
    /// Picks the implementation of an SDK module by name: DraveLio.{name}Managed, the build that
    /// runs off the device, else the no-op DraveLio.{name}Platform. Null when neither exists.
    /// </summary>
    public static class ClassLoader
    {
        public static object GetTargetClass(string name)
        {
            Type type = Type.GetType("DraveLio." + name + "Managed") ?? Type.GetType("DraveLio." + name + "Platform");
            if (type == null)
            {
                UnityEngine.Debug.LogWarning("[DraveLio] no implementation of " + name);
                return null;
            }
            return Activator.CreateInstance(type);
        }
    }
}
