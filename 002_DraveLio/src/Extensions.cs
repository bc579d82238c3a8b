using UnityEngine;

public static class Extensions
{
    /*
     * Usage: var isZero = myFloat.IsZero();
     */
    public static bool IsZero(this float d)
    {
        // Mathf.Epsilon is the smallest positive float, so only exact zero and denormal values
        // count as zero here.
        return Mathf.Abs(d) < Mathf.Epsilon;
    }

}
