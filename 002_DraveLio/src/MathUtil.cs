/*
 * Static helpers for coordinate conversion, geometry, NGUI scroll positioning, stat formulas and
 * number formatting. The scroll helpers share one pattern. Each invalidates the scroll view's
 * bounds, converts a world point into the panel's local space and clamps it against the content
 * bounds. It then starts a SpringPanel, or returns the target position, so that the point lines up
 * with one clip edge. The stat helpers grow a base value by level and round at a fixed decimal
 * place, using the Floor, Round and Ceil overloads below. DisplayStat picks an output format by a
 * numeric type code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MathUtil
{
    /// <summary>
    /// Maps (x, y, z) to (-x, z, -y), which negates x and swaps the y and z axes with a sign flip.
    /// </summary>
    public static Vector3 FromNav(Vector3 navPos)
    {
        return new Vector3
        {
            x = -navPos.x,
            y = navPos.z,
            z = -navPos.y,
        };
    }

    /// <summary>
    /// Reads three consecutive 4-byte floats in the platform's byte order, so value needs at least
    /// startIndex + 12 bytes.
    /// </summary>
    public static Vector3 ToVector3(byte[] value, int startIndex)
    {
        return new Vector3()
        {
            x = BitConverter.ToSingle(value, startIndex),
            y = BitConverter.ToSingle(value, startIndex + 4),
            z = BitConverter.ToSingle(value, startIndex + 8),
        };
    }

    /// <summary>
    /// Tests two segments for a crossing in the XZ plane only, ignoring y. On success it writes the
    /// point along segment a to _p; on failure _p is left unchanged.
    /// </summary>
    public static bool Intersect(Vector3 _a1, Vector3 _a2, Vector3 _b1, Vector3 _b2, ref Vector3 _p)
    {
        Vector3 a = _a2 - _a1;
        Vector3 b = _b2 - _b1;
        Vector3 c = _b1 - _a1;

        // d is the 2D cross product of the two directions; near zero means parallel or collinear
        // segments, which are reported as no hit.
        float d = a.x * b.z - a.z * b.x;
        if (MathExtension.Approximately(d, 0.0f)) return false;

        // s is the fraction along a and t the fraction along b, and both must lie in [0,1].
        // Example: a from (0,0,0) to (2,0,0) and b from (1,0,-1) to (1,0,1) give d=4, s=0.5,
        // t=0.5, p=(1,0,0).
        float s = (c.x * b.z - c.z * b.x) / d;
        if (s < 0.0f || s > 1.0f) return false;

        float t = (c.x * a.z - c.z * a.x) / d;
        if (t < 0.0f || t > 1.0f) return false;

        _p = _a1 + s * a;
        return true;
    }

    /// <summary>
    /// Needs at least one point, because the first element seeds both min and max. The else branch
    /// is enough because min never exceeds max on any axis.
    /// </summary>
    public static Bounds GetBounds(IList<UnityEngine.Vector3> _list)
    {
        Vector3 min = _list[0];
        Vector3 max = min;
        for (int i = 0; i < _list.Count; ++i)
        {
            Vector3 v = _list[i];
            for (int j = 0; j < 3; ++j)
            {
                if (v[j] > max[j]) max[j] = v[j];
                else if (v[j] < min[j]) min[j] = v[j];
            }
        }
        return new Bounds
        {
            min = min,
            max = max,
        };
    }

    /// <summary>
    /// Gives the same target as ScrollPositionToRight. The only difference is the default strength
    /// of 13.
    /// </summary>
    public static SpringPanel ScrollPosition_wide(UIScrollView _scroll, Vector3 _position, float _strength = 13f)
    {
        _scroll.InvalidateBounds();

        UIPanel panel = _scroll.panel;
        Transform cachedTransform = panel.transform;
        Vector3 topRightPosition = cachedTransform.InverseTransformPoint(panel.worldCorners[2]);
        Vector3 minPosition = _scroll.bounds.min;

        topRightPosition.x -= panel.clipSoftness.x;
        // The lower limit is the content's left bound plus the clip width less twice the softness,
        // capped at the current right edge. This limit stops the view from moving past the
        // content's start.
        minPosition.x += panel.baseClipRegion.z - panel.clipSoftness.x * 2.0f;
        minPosition.x = Mathf.Min(topRightPosition.x, minPosition.x);

        _position = cachedTransform.InverseTransformPoint(_position);
        _position.x = Mathf.Max(_position.x, minPosition.x);

        Vector3 diff = _position - topRightPosition;
        diff.y = 0.0f;
        diff.z = 0.0f;

        return SpringPanel.Begin(panel.gameObject, cachedTransform.localPosition - diff, _strength);
    }

    /// <summary>
    /// Springs the panel horizontally so that _position ends at the right clip edge, inset by the
    /// softness.
    /// </summary>
    public static SpringPanel ScrollPositionToRight(UIScrollView _scroll, Vector3 _position, float _strength)
    {
        _scroll.InvalidateBounds();

        UIPanel panel = _scroll.panel;
        Transform cachedTransform = panel.transform;
        Vector3 topRightPosition = cachedTransform.InverseTransformPoint(panel.worldCorners[2]);
        topRightPosition.x -= panel.clipSoftness.x;
        Vector3 minPosition = _scroll.bounds.min;

        minPosition.x += panel.baseClipRegion.z - panel.clipSoftness.x * 2.0f;
        minPosition.x = Mathf.Min(topRightPosition.x, minPosition.x);

        _position = cachedTransform.InverseTransformPoint(_position);
        _position.x = Mathf.Max(_position.x, minPosition.x);

        // Example: right edge at x=200 and point at x=500 give diff=-300, so the panel moves 300
        // left and the point lands at 200.
        Vector3 diff = topRightPosition - _position;
        diff.y = 0.0f;
        diff.z = 0.0f;

        return SpringPanel.Begin(panel.gameObject, cachedTransform.localPosition + diff, _strength);
    }

    /// <summary>
    /// Mirror of ScrollPositionToRight: the point is aligned to the left clip edge. The point is
    /// capped at the content's right bound minus one view width, but never below the current left
    /// edge.
    /// </summary>
    public static SpringPanel ScrollPositionToLeft(UIScrollView _scroll, Vector3 _position, float _strength = 13f)
    {
        _scroll.InvalidateBounds();

        UIPanel panel = _scroll.panel;
        Transform cachedTransform = panel.transform;
        Vector3 bottomLeftPosition = cachedTransform.InverseTransformPoint(panel.worldCorners[0]);
        bottomLeftPosition.x += panel.clipSoftness.x;
        Vector3 maxPosition = _scroll.bounds.max;

        maxPosition.x -= panel.baseClipRegion.z + panel.clipSoftness.x * 2.0f;
        maxPosition.x = Mathf.Max(bottomLeftPosition.x, maxPosition.x);

        _position = cachedTransform.InverseTransformPoint(_position);
        _position.x = Mathf.Min(_position.x, maxPosition.x);

        Vector3 diff = bottomLeftPosition - _position;
        diff.y = 0.0f;
        diff.z = 0.0f;

        return SpringPanel.Begin(panel.gameObject, cachedTransform.localPosition + diff, _strength);
    }

    /// <summary>
    /// Vertical version that returns the panel local position aligning _position with the top clip
    /// edge, without starting a spring.
    /// </summary>
    public static Vector3 GetScrollTargetPosition(UIScrollView _scroll, Vector3 _position, bool isTopLine = true)
    {
        _scroll.InvalidateBounds();

        UIPanel panel = _scroll.panel;
        Transform cachedTransform = panel.cachedTransform;
        Vector3 topPosition = cachedTransform.InverseTransformPoint(panel.worldCorners[2]);
        Vector3 minPosition = _scroll.bounds.min;

        topPosition.y -= panel.clipSoftness.y;
        minPosition.y += panel.baseClipRegion.w - panel.clipSoftness.y * 2.0f;
        minPosition.y = Mathf.Min(topPosition.y, minPosition.y);

        _position = cachedTransform.InverseTransformPoint(_position);
        // Raising the point by the view height, less twice the softness and a 5-unit margin, makes
        // it sit near the bottom edge instead of the top.
        if (isTopLine == false)
        {
            _position.y += panel.baseClipRegion.w - panel.clipSoftness.y * 2.0f - 5.0f;
        }
        _position.y = Mathf.Max(_position.y, minPosition.y);

        Vector3 diff = _position - topPosition;
        diff.x = 0.0f;
        diff.z = 0.0f;

        // Only the y offset remains, because x and z were zeroed.
        return cachedTransform.localPosition-diff;
    }

    public static SpringPanel ScrollPosition(UIScrollView _scroll, Vector3 _position, float _strength = 13f, bool isTopLine = true)
    {
        UIPanel panel = _scroll.panel;
        Vector3 tarPos = GetScrollTargetPosition(_scroll, _position, isTopLine);

        return SpringPanel.Begin(panel.cachedGameObject, tarPos, _strength);
    }

    /// <summary>
    /// Ratio of the left edge's offset from the content start to the scrollable width, which is the
    /// content width minus the clip width plus twice the softness. The divisor is zero when content
    /// and view widths match this way.
    /// </summary>
    public static float GetHorizontalScrollValue(UIScrollView _scroll)
    {
        UIPanel panel = _scroll.panel;
        Bounds bound = _scroll.bounds;
        float clip = panel.clipSoftness.x;
        float scrollValue = bound.size.x - panel.baseClipRegion.z + clip * 2.0f;
        return (panel.cachedTransform.InverseTransformPoint(panel.worldCorners[0]).x - bound.min.x + clip) / scrollValue;
    }

    public static float GetVerticalScrollValue(UIScrollView _scroll)
    {
        UIPanel panel = _scroll.panel;
        Bounds bound = _scroll.bounds;
        float clip = panel.clipSoftness.y;
        float scrollValue = bound.size.y - panel.baseClipRegion.w + clip * 2.0f;
        return (panel.cachedTransform.InverseTransformPoint(panel.worldCorners[2]).y - bound.min.y + clip) / scrollValue;
    }

    /// <summary>
    /// Compound growth value*(1+growth)^(level-1), floored to 3 decimals. Example: 10, 0.1 and
    /// level 3 give 12.1; level 1 returns the base value.
    /// </summary>
    public static double GetStat0(float _value, float _growth, int _level)
    {
        return Floor(_value * Math.Pow(1.0f + _growth, _level - 1), 3);
    }

    public static double GetStat0(float _value, float _growth, int _level, double _time)
    {
        return Floor(_value * Math.Pow(1.0f + _growth, _level - 1) / _time, 3);
    }

    public static double GetStat0(float _value, float _growth, int _level, int _hit, float _percentage, double _time)
    {
        return Floor(_value * Math.Pow(1.0f + _growth, _level - 1) * _hit * _percentage / _time, 3);
    }

    /// <summary>
    /// Linear growth value+(level-1)*growth, rounded to 4 decimals. Example: 5, 0.5 and level 3
    /// give 6.
    /// </summary>
    public static double GetStat1(float _value, float _growth, int _level)
    {
        return Round(_value + (_level - 1) * _growth, 4);
    }

    public static double GetStat1(float _value, float _growth, int _level, double _time)
    {
        return Round(((_value + (_level - 1) * _growth) / _time), 4);
    }

    /// <summary>
    /// Adds 1, the base value and the ceiled growth total. Example: growth 0.3, level 4, value 2
    /// gives 1+ceil(0.9)+2=4.
    /// </summary>
    public static double GetStat2(float _value, float _growth, int _level)
    {
        return 1.0f + Ceil(_growth * (_level - 1)) + _value;
    }

    /// <summary>
    /// Type codes 0 to 6 pick the format; any other code yields an empty string. Example: type 2
    /// with 0.125 gives "12.5%".
    /// </summary>
    public static string DisplayStat(int _type, double _value1, double _value2 = 0.0f)
    {
        switch (_type)
        {
            case 0: return StringTable.GetNumber("G", Ceil(_value1));
            case 1: return StringTable.GetNumber("G", Round(_value1, 4));
            case 2: return string.Format("{0}%", Round(_value1 * 100.0f, 4));
            case 3: return string.Format("{0}", StringTable.GetSecond(StringTable.GetNumber("G", Round(_value1, 4))));
            case 4: return string.Format("x{0}", StringTable.GetNumber("G", Round(_value1, 4)));
            case 5: return StringTable.GetLevel((int)Round(_value1));
            case 6: return string.Format("{0}x{1}", StringTable.GetNumber("G", Round(_value1, 4)), StringTable.GetNumber("G", Round(_value2, 4)));
            default: break;
        }
        return string.Empty;
    }

    public static double Ceil(double _value)
    {
        return Math.Ceiling(_value);
    }

    /// <summary>
    /// Ceils at a decimal place after first trimming the scaled value to 6 more decimals, so float
    /// noise does not push it up a step.
    /// </summary>
    public static double Ceil(double _value, int _place)
    {
        double t = Math.Pow(10, _place);
        // Example: 0.1*3 at place 1 scales to 3.0000000000000004, which trims to 3, so the result
        // is 0.3 rather than 0.4.
        double r = Math.Floor(_value * t * Math.Pow(10, 6)) / Math.Pow(10, 6);
        return Math.Ceiling(r) / t;
    }

    public static double Round(double _value)
    {
        return Math.Round(_value);
    }

    /// <summary>
    /// Math.Round defaults to round-half-to-even, so 2.5 rounds to 2 and 0.125 at place 2 rounds to
    /// 0.12.
    /// </summary>
    public static double Round(double _value, int _place)
    {
        double r = Math.Pow(10, _place);
        return Math.Round(_value * r) / r;
    }

    public static double Floor(double _value)
    {
        return Math.Floor(_value);
    }

    public static double Floor(double _value, int _place)
    {
        double r = Math.Pow(10, _place);
        return Math.Floor(_value * r) / r;
    }

    /// <summary>
    /// double.Epsilon is the smallest positive double, so this holds only for values that are equal
    /// or differ by that amount.
    /// </summary>
    public static bool Approximately(double _a, double _b)
    {
        return Math.Abs(_a - _b) <= double.Epsilon;
    }

    /// <summary>
    /// Screen aspect divided by the UIRoot's design aspect. Example: a 2340x1080 screen against
    /// 1280x720 gives about 1.22. A UIRoot must exist in the transform's parents.
    /// </summary>
    public static float GetAspectScale(Transform _transform)
    {
        UIRoot UIRoot = NGUITools.FindInParents<UIRoot>(_transform);
        Vector2 size = NGUITools.screenSize;

        return (size.x / size.y) / ((float)UIRoot.manualWidth / (float)UIRoot.manualHeight);
    }

    /// <summary>
    /// Counts set bits by testing the lowest bit and shifting right until nothing remains; for
    /// example, 11 (binary 1011) gives 3.
    /// </summary>
    public static int GetFlagCount(int _flag)
    {
        int count = 0;
        for (; _flag != 0; _flag >>= 1)
        {
            if ((_flag & 1) == 1)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Any language not listed, English included, falls through to "EN".
    /// </summary>
    public static string GetName(DraveLio.Language _language)
    {
        switch(_language)
        {
            case DraveLio.Language.Korean:				return "KR";
            case DraveLio.Language.Japanese:				return "JA";
            case DraveLio.Language.Thai:					return "TH";
            case DraveLio.Language.SimplifiedChinese:		return "CN";
            case DraveLio.Language.TraditionalChinese:	return "ZH";
            case DraveLio.Language.Turkish:               return "TR";
            case DraveLio.Language.French:                return "FR";
            case DraveLio.Language.Italian:               return "IT";
            case DraveLio.Language.German:                return "DE";
            case DraveLio.Language.Spanish:               return "ES";
            case DraveLio.Language.Portuguese:            return "PT";
            case DraveLio.Language.Indonesian:            return "IN";
            case DraveLio.Language.Russian:               return "RU";
        }
        return "EN";
    }
}
