/*
 * Base hidden asset for stored paint data: hidden from the hierarchy on enable, and by default
 * equal to no identifier.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Valkyrie.VPaint;

public class VPaintStorageObject : ScriptableObject, IVPaintIdentifier
{
    public virtual void OnEnable()
    {
        hideFlags = HideFlags.HideInHierarchy;
    }

    public virtual bool IsEqualTo(IVPaintIdentifier obj)
    {
        return false;
    }
}
