using UnityEngine;

/// <summary>
/// Each setter replaces only the named components and rereads the others at call time. The
/// world-space setters write position, so the local values they produce depend on the parent.
/// </summary>
public static class TransformExtention
{
    /// <summary>
    ///  transfom  x  .
    /// </summary>
    public static void SetPositionX(this Transform t, float newX)
    {
        t.position = new Vector3(newX, t.position.y, t.position.z);
    }

    /// <summary>
    ///  transfom  y  .
    /// </summary>
    public static void SetPositionY(this Transform t, float newY)
    {
        t.position = new Vector3(t.position.x, newY, t.position.z);
    }

    /// <summary>
    ///  transfom  z  .
    /// </summary>
    public static void SetPositionZ(this Transform t, float newZ)
    {
        t.position = new Vector3(t.position.x, t.position.y, newZ);
    }

    /// <summary>
    /// Sets the local position.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="newX">New x.</param>
    /// <param name="newY">New y.</param>
    public static void SetLocalPosition(this Transform t, float newX, float newY)
    {
        // Keeps the current local z.
        t.localPosition = new Vector3(newX, newY, t.localPosition.z);
    }

    /// <summary>
    /// Sets the local position.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="newX">New x.</param>
    /// <param name="newY">New y.</param>
    /// <param name="newZ">New z.</param>
    public static void SetLocalPosition(this Transform t, float newX, float newY, float newZ)
    {
        t.localPosition = new Vector3(newX, newY, newZ);
    }

    /// <summary>
    ///  transfom  x  .
    /// </summary>
    public static void SetLocalPositionX(this Transform t, float newX)
    {
        t.localPosition = new Vector3(newX, t.localPosition.y, t.localPosition.z);
    }

    /// <summary>
    ///  transfom  y  .
    /// </summary>
    public static void SetLocalPositionY(this Transform t, float newY)
    {
        t.localPosition = new Vector3(t.localPosition.x, newY, t.localPosition.z);
    }

    /// <summary>
    ///  transfom  z  .
    /// </summary>
    public static void SetLocalPositionZ(this Transform t, float newZ)
    {
        t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, newZ);
    }

    /// <summary>
    /// Sets the scale.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public static void SetLocalScale(this Transform t, float x, float y)
    {
        // Keeps the current z scale.
        t.localScale = new Vector3(x, y, t.localScale.z);
    }

    /// <summary>
    /// Sets the scale x.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="x">The x coordinate.</param>
    public static void SetLocalScaleX(this Transform t, float x)
    {
        t.localScale = new Vector3(x, t.localScale.y, t.localScale.z);
    }

    /// <summary>
    /// Sets the scale y.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="y">The y coordinate.</param>
    public static void SetLocalScaleY(this Transform t, float y)
    {
        t.localScale = new Vector3(t.localScale.x, y, t.localScale.z);
    }

    /// <summary>
    /// Sets the scale z.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="z">The z coordinate.</param>
    public static void SetLocalScaleZ(this Transform t, float z)
    {
        t.localScale = new Vector3(t.localScale.x, t.localScale.y, z);
    }

    /// <summary>
    /// Sets the local scale.
    /// </summary>
    /// <param name="t">T.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="z">The z coordinate.</param>
    public static void SetLocalScale(this Transform t, float x, float y, float z)
    {
        t.localScale = new Vector3(x, y, z);
    }

    /// <summary>
    /// Gets the position x.
    /// </summary>
    /// <returns>The position x.</returns>
    /// <param name="t">T.</param>
    public static float GetPositionX(this Transform t)
    {
        return t.position.x;
    }

    /// <summary>
    /// Gets the position y.
    /// </summary>
    /// <returns>The position y.</returns>
    /// <param name="t">T.</param>
    public static float GetPositionY(this Transform t)
    {
        return t.position.y;
    }

    /// <summary>
    /// Gets the position z.
    /// </summary>
    /// <returns>The position z.</returns>
    /// <param name="t">T.</param>
    public static float GetPositionZ(this Transform t)
    {
        return t.position.z;
    }

    /// <summary>
    /// Sets the transform.
    /// </summary>
    /// <param name="o">The Object.</param>
    /// <param name="parent">parent.</param>
    /// <param name="pos">pos.</param>
    /// <param name="rot">rot.</param>
    /// <param name="scale">scale.</param>
    public static void SetTransform(this Transform o, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale)
    {
        // Assigning parent keeps the world pose. The next three lines then overwrite it, so pos,
        // rot and scale are read in the new parent's space.
        o.parent = parent;
        o.localPosition = pos;
        o.localRotation = rot;
        o.localScale = scale;
    }

    /// <summary>
    /// Depth-first search that tests the node itself before its children, child subtrees in order.
    /// Returns the first match, or null. Unlike FindDeepChild, the starting transform itself can
    /// match.
    /// </summary>
    public static Transform GetFollowTransform(this Transform o, string node)
    {
        if (node == o.name)
            return o;

        foreach (Transform trans in o)
        {
            Transform result = GetFollowTransform(trans, node);

            if (result != null)
                return result;
        }

        return null;
    }

    /// <summary>
    /// At each level the direct children are checked with Find before any subtree is descended, so
    /// a direct child wins over deeper matches. The starting transform itself never matches.
    /// Inactive children are searched too.
    /// </summary>
    public static Transform FindDeepChild(this Transform aParent, string findName)
    {
        var result = aParent.Find(findName);
        if (result != null)
            return result;

        foreach (Transform child in aParent)
        {
            result = child.FindDeepChild(findName);
            if (result != null)
                return result;
        }

        return null;
    }
}
