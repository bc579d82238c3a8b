/*
 * A 2D vector with addition, subtraction, scaling, dot product (vector * vector) and cross
 * product. One built from a Vector3 keeps x and z and drops the height.
 */
using UnityEngine;

public class Vector
{
    public float X;
    public float Y;

    public Vector(float x, float y)
    {
        X = x; Y = y;
    }
    /// <summary>
    /// The default instance has NaN in both components, which marks an unset vector.
    /// </summary>
    public Vector() : this(float.NaN, float.NaN)
    {
    }
    public Vector(Vector3 v)
    {
        X = v.x; Y = v.z;
    }
    public static Vector operator -(Vector v, Vector w)
    {
        return new Vector(v.X - w.X, v.Y - w.Y);
    }
    public static Vector operator +(Vector v, Vector w)
    {
        return new Vector(v.X + w.X, v.Y + w.Y);
    }
    public static float operator *(Vector v, Vector w)
    {
        return v.X * w.X + v.Y * w.Y;
    }
    public static Vector operator *(Vector v, float mult)
    {
        return new Vector(v.X * mult, v.Y * mult);
    }
    public static Vector operator *(float mult, Vector v)
    {
        return new Vector(v.X * mult, v.Y * mult);
    }
    /// <summary>
    /// クロス積
    /// </summary>
    public float Cross(Vector v)
    {
        // The sign tells which side v lies on; e.g. (1,0) cross (0,1) = 1*1 - 0*0 = 1.
        return X * v.Y - Y * v.X;
    }

    public override bool Equals(object obj)
    {
        // The direct cast throws for a non-Vector argument, and null fails on the field access
        // below.
        Vector v = (Vector)obj;

        // Equality is approximate: each component difference only has to pass IsZero.
        return (X - v.X).IsZero() && (Y - v.Y).IsZero();
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
