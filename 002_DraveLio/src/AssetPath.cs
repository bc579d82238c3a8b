using System;
using UnityEngine;

/// <summary>
/// Marks a string field that holds the resource path of an asset, and the asset's type; the
/// field is loaded from that path at run time.
/// </summary>
public static class AssetPath
{
    [AttributeUsage(AttributeTargets.Field)]
    public class Attribute : PropertyAttribute
    {
        public readonly Type Type;

        public Attribute(Type type)
        {
            Type = type;
        }
    }
}
