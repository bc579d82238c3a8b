/*
 * Converts between RGB colors and HsvColor values. The Color overload scales each channel to 0–255
 * and truncates before the double overload runs, which computes saturation and hue in that range
 * and divides V by 255 on return. ConvertHsvToRgb takes hue in degrees with s and v as 0–1
 * fractions, and splits the hue into six 60-degree sectors.
 */
using System;

using UnityEngine;
using ColorToolSet;

/// <summary>
/// HSV 컬러 계산 유틸리티.
/// </summary>
public static class HSVUtil
{
    /// <summary>
    /// RGB 컬러를 HSV 값으로 반환.
    /// </summary>
    public static HsvColor ConvertRgbToHsv(Color color)
    {
        return ConvertRgbToHsv((int) (color.r*255), (int) (color.g*255), (int) (color.b*255));
    }

    /// <summary>
    /// RGB 컬러를 HSV 값으로 반환.
    /// </summary>
    public static HsvColor ConvertRgbToHsv(double r, double b, double g)
    {
        double delta, min;
        double h = 0, s, v;

        min = Math.Min(Math.Min(r, g), b);
        v = Math.Max(Math.Max(r, g), b);
        delta = v - min;

        // A black input gets saturation 0, which also sends the hue to the 360 branch below.
        if (v == 0.0)
            s = 0;
        else
            s = delta/v;

        // Grey input, with zero saturation, sets hue 360, which the 360 - h in the result turns
        // into H = 0.
        if (s == 0)
            h = 360;
        else
        {
            if (r == v)
                h = (g - b)/delta;
            else if (g == v)
                h = 2 + (b - r)/delta;
            else if (b == v)
                h = 4 + (r - g)/delta;

            // The sector offset times 60 gives degrees; results of zero or less wrap by adding
            // 360.
            h *= 60;
            if (h <= 0.0)
                h += 360;
        }

        return new HsvColor
        {
            H = 360 - h,
            S = s,
            V = v/255
        };
    }

    /// <summary>
    /// HSV 컬러를 RGB 값으로 변환.
    /// </summary>
    public static Color ConvertHsvToRgb(double h, double s, double v, float alpha)
    {
        double r = 0d;
        double g = 0d;
        double b = 0d;

        if (s == 0)
        {
            r = v;
            g = v;
            b = v;
        }
        else
        {
            double f;
            int i;

            // Hue 360 is treated as 0; for example, h = 90 becomes 1.5, so i = 1 and f = 0.5,
            // giving q = v(1 - 0.5s).
            h = (h == 360) ? 0 : h/60;
            i = (int) h;
            f = h - i;

            var p = v*(1 - s);
            var q = v*(1 - (s*f));
            var t = v*(1 - (s*(1 - f)));

            // i selects the sector, and the default case covers sector 5 and any larger value.
            switch (i)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;

                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;

                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;

                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;

                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;

                default:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }
        }
        return new Color((float) r, (float) g, (float) b, alpha);
    }
}
