/*
 * String helpers: empty a StringBuilder, hash a string, test for a substring with optional case
 * folding, rewrite regex matches, and format a color as hex.
 */
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class StringExtension
{
    public static StringBuilder Clear(this StringBuilder s)
    {
        s.Remove(0, s.Length);

        return s;
    }

    const ulong FNV1aOffsetBasis = 23;
    const ulong FNV1aPrime = 31;

    public static ulong HashString(this string str)
    {
        ulong hashCode = StringExtension.FNV1aOffsetBasis;

        // Each step computes hash times 31 plus the character code, starting from 23. "ab" gives
        // 23*31+97 = 810, then 810*31+98 = 25208.
        for (int i = 0, iEnd = str.Length; i < iEnd; ++i)
            hashCode = (hashCode * StringExtension.FNV1aPrime) + str[i];

        return hashCode;
    }

    public static bool Contains(this string str, string value, bool ignoreCase)
        => str.IndexOf(value, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal) >= 0;

    /// <summary>
    /// Each match is replaced with the format filled with that match's own index.
    /// </summary>
    public static string Replace(string input, string pattern, string replace)
    {
        MatchCollection matches = Regex.Matches(input, pattern);
        if (matches.Count > 0)
        {
            // From the last match back, so the earlier matches' positions stay valid.
            for (int idx = matches.Count - 1; idx >= 0; idx--)
            {
                var match = matches[idx];
                // The match index is substituted first with string.Format, and then Result expands
                // regex tokens: with pattern \d and replace "[{0}:$0]", "a1b2" becomes
                // "a[0:1]b[1:2]". Literal braces in replace must be doubled.
                string replaceText = match.Result(string.Format(replace, idx));
                input = input.Remove(match.Index, match.Length).Insert(match.Index, replaceText);
            }
        }
        return input;
    }

    // 정규식에 일치하는 문자열 찾아서 삽입.
    public static string AppendToNumber(string input, string pattern, string head, string tail)
    {
        MatchCollection matches = Regex.Matches(input, pattern);
        if (matches.Count > 0)
        {
            // Walks from the last match back, inserting tail before head so the match's index
            // stays valid. With \d+, "<" and ">", "x12y3" becomes "x<12>y<3>".
            for (int idx = 0; idx < matches.Count; idx++)
            {
                input = input.Insert(matches[matches.Count - idx - 1].Index + matches[matches.Count - idx - 1].Length, tail);
                input = input.Insert(matches[matches.Count - idx - 1].Index, head);
            }
        }
        return input;
    }

    public static string ToRGBHex(Color _color)
    {
        // Alpha is ignored, so Color(1, 0.5, 0) gives "FF7F00".
        return string.Format("{0:X2}{1:X2}{2:X2}", ToByte(_color.r), ToByte(_color.g), ToByte(_color.b));
    }

    private static byte ToByte(float _value)
    {
        _value = Mathf.Clamp01(_value);
        // Truncates rather than rounds, so 0.5 gives 127.
        return (byte)(_value * 255);
    } 
}
