/*
 * Holds one glyph's rectangle, offsets and advance for a bitmap font. Kerning is stored as a flat
 * list of pairs: the previous character, then the adjustment.
 */
using UnityEngine;
using System.Collections.Generic;

#region # Class # BMChar

[System.Serializable]
/// LBMFont 전용 데이터 관리 클래스
public class BMGlyph
{
    public int index;
    public int x;
    public int y;
    public int width;
    public int height;
    public int offsetX;
    public int offsetY;
    public int advance;
    public int channel;
    public List<int> kerning;

    /// <summary>
    /// Returns 0 when the previous character is 0, when there is no list, or when there is no
    /// matching pair.
    /// </summary>
    public int GetKerning(int previousChar)
    {
        if (kerning != null && previousChar != 0)
        {
            for (int i = 0, imax = kerning.Count; i < imax; i += 2)
            {
                if (kerning[i] == previousChar) return kerning[i + 1];
            }
        }
        return 0;
    }

    /// <summary>
    /// Overwrites the amount when the pair already exists, so each previous character appears once.
    /// </summary>
    public void SetKerning(int previousChar, int amount)
    {
        if (kerning == null) kerning = new List<int>();

        for (int i = 0; i < kerning.Count; i += 2)
        {
            if (kerning[i] == previousChar)
            {
                kerning[i + 1] = amount;
                return;
            }
        }

        kerning.Add(previousChar);
        kerning.Add(amount);
    }

    /// <summary>
    /// Clips the rectangle to the given bounds, and moves the offsets by the amount cut from the
    /// left or top. Example: x 2, width 10, xMin 5, xMax 10. The left cut is 3, so x becomes 5,
    /// width 7 and offsetX +3. The original right edge was 12, so 2 more is cut and width becomes
    /// 5.
    /// </summary>
    public void Trim(int xMin, int yMin, int xMax, int yMax)
    {
        int x1 = x + width;
        int y1 = y + height;

        if (x < xMin)
        {
            int offset = xMin - x;
            x += offset;
            width -= offset;
            offsetX += offset;
        }

        if (y < yMin)
        {
            int offset = yMin - y;
            y += offset;
            height -= offset;
            offsetY += offset;
        }

        if (x1 > xMax) width -= x1 - xMax;
        if (y1 > yMax) height -= y1 - yMax;
    }
}
#endregion
