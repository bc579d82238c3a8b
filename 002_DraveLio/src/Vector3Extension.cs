/*
 * Extension methods that convert points between the Net frame and Unity world space, snap points
 * to the AI grid from config, and test vectors for NaN.
 */
using UnityEngine;

/// <summary>
/// Net画面とUnity画面の座標軸の向きが異なるので、Netから取得した座標は以下のメソッドで変換して表示する
/// 本サービスで入力されたものを処理する場合はToNavを実施する。
/// Net画面とWorldは X軸Mirror (Nav = Screen(World(-x,y)))
/// </summary>
public static class Vector3Extension
{
    public static Vector3 FromNav(float x, float y, float z)
    {
        Vector3 v = new Vector3();
        // A Net point (x,y,z) becomes world (-x, z, -y); e.g. (1,2,3) gives (-1,3,-2).
        v.x = -x;
        v.y = z;
        v.z = -y;
        return v;
    }
    public static Vector3 FromNav(this Vector3 p, float x, float y, float z)
    {
        // p is a copy of the caller's struct, so only the returned value carries the conversion.
        p.x = -x;
        p.y = z;
        p.z = -y;
        return p;
    }

    public static Vector3 ToNav(this Vector3 p)
    {
        Vector3 v = new Vector3();
        // This is the inverse of FromNav: world (-1,3,-2) gives back Net (1,2,3).
        v.x = -p.x;
        v.y = -p.z;
        v.z = p.y;
        return v;
    }


    public static Vector3 ToSnap(this Vector3 p)
    {
        // C# % keeps the dividend's sign, so negatives first move down one cell. With grid 1,
        // x=-0.3 becomes -1.3, then -1.3 - (-0.3) = -1, and the centre is -0.5.
        if (p.x < 0)
            p.x -= MainSystem.config.Ai.SnapGrid;
        float x = p.x - p.x % MainSystem.config.Ai.SnapGrid;

        Vector3 tmp;
        // The result is the cell centre; e.g. with grid 2 and x=3, 3 - 1 = 2, then plus 1 gives 3.
        tmp.x = x + MainSystem.config.Ai.SnapGrid * 0.5f;

        tmp.y = p.y;

        if (p.z < 0)
            p.z -= MainSystem.config.Ai.SnapGrid;
        float z = p.z - p.z % MainSystem.config.Ai.SnapGrid;
        tmp.z = z + MainSystem.config.Ai.SnapGrid * 0.5f;

        return tmp;
    }

    public static Vector3 ToSnap(this Vector3 p, ref Vector3 refVector)
    {
        Vector3 p3 = p - refVector;

        // This gives cell indices relative to refVector, truncated toward zero with no shift for
        // negatives. y keeps its raw offset.
        float x = p3.x - p3.x % MainSystem.config.Ai.SnapGrid;
        p3.x = x / MainSystem.config.Ai.SnapGrid;

        float z = p3.z - p3.z % MainSystem.config.Ai.SnapGrid;
        p3.z = z / MainSystem.config.Ai.SnapGrid;

        return p3;
    }

    /// <summary>
    /// Unityを使ったベクトルの正規化
    /// </summary>
    public static Vector3 NormalizeWithoutY(this Vector3 p)
    {
        p.y = 0;
        return p.normalized;
    }

    /// <summary>
    /// ベクトルに１つでも欠損値を含んでいたらtrueを返す
    /// </summary>
    public static bool IsNaN(this Vector3 p)
    {
        if (float.IsNaN(p.x)) return true;
        if (float.IsNaN(p.y)) return true;
        if (float.IsNaN(p.z)) return true;

        return false;
    }
}
