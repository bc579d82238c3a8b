/*
 * Extension helpers for GameObject. Activation goes through NGUITools, and both re-parent
 * overloads pass the object's current local position, rotation and scale to SetTransform, so those
 * local values are reapplied under the new parent, or under none when the parent is null.
 */
using UnityEngine;

public static class GameObjectExtension
{
    public static void SetActiveSelf(this GameObject o, bool state) { NGUITools.SetActiveSelf(o, state); }

    public static void SetParent(this GameObject o, GameObject parent)
    {
        var t = o.transform;

        t.SetTransform(parent != null ? parent.transform : null, t.localPosition, t.localRotation, t.localScale);
    }
    public static void SetParent(this GameObject o, Transform parentT)
    {
        var t = o.transform;

        t.SetTransform(parentT, t.localPosition, t.localRotation, t.localScale);
    }
}
