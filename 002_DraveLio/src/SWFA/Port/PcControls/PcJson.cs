/*
 * Reads JSON text by recursive descent, with Value, Text, Word and Space all moving one shared
 * character index passed by reference, and writes strings back out through Quote. Each helper
 * leaves the index just past what it consumed, so its caller carries on from there. Value looks at
 * the first character after whitespace. Braces and brackets recurse one depth level deeper, a
 * quote goes to Text, the three literal words come next, and anything else is read as a number.
 * Parse starts at index zero, reads one value, then rejects anything but whitespace after it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SWFA.Port.PcControls
{
    /// <summary>
    /// The small JSON reader and writer behind the PC settings and key-map files. A document
    /// reads as Dictionary&lt;string, object&gt; (objects), List&lt;object&gt; (arrays), double
    /// (numbers), bool, string or null; anything malformed throws FormatException with the
    /// character position.
    /// </summary>
    public static class PcJson
    {
        public static object Parse (string json)
        {
            // A null document throws here, while an empty or all-space string reaches Value, which
            // throws "unexpected end" at character 0.
            if (json == null)
                throw new FormatException ("empty document");
            int i = 0;
            object value = Value (json, ref i, 0);
            Space (json, ref i);
            // For "1 2" the value 1 is read, the space is skipped, and the error is reported at
            // index 2.
            if (i < json.Length)
                throw Error ("unexpected text after the document", i);
            return value;
        }

        /// <summary>The text as a JSON string literal, quotes included.</summary>
        public static string Quote (string text)
        {
            StringBuilder b = new StringBuilder ("\"");
            // A null text quotes as an empty literal, two quote characters.
            foreach (char c in text ?? string.Empty)
            {
                switch (c)
                {
                    case '"': b.Append ("\\\""); break;
                    case '\\': b.Append ("\\\\"); break;
                    case '\n': b.Append ("\\n"); break;
                    case '\r': b.Append ("\\r"); break;
                    case '\t': b.Append ("\\t"); break;
                    default:
                        if (c < ' ')
                            b.Append ("\\u").Append (((int)c).ToString ("x4", CultureInfo.InvariantCulture));
                        else
                            b.Append (c);
                        break;
                }
            }
            return b.Append ('"').ToString ();
        }

        static FormatException Error (string what, int at)
        {
            return new FormatException (what + " at character " + at);
        }

        static void Space (string s, ref int i)
        {
            // Only the four JSON whitespace characters are skipped.
            while (i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == '\n' || s[i] == '\r'))
                i++;
        }

        static object Value (string s, ref int i, int depth)
        {
            // The files are a few lines long; the nesting cap only keeps a broken file from
            // overflowing the stack.
            if (depth > 64)
                throw Error ("nesting too deep", i);
            Space (s, ref i);
            if (i >= s.Length)
                throw Error ("unexpected end", i);
            char c = s[i];
            if (c == '{')
            {
                // Names compare ordinally, so "Key" and "key" are separate entries.
                Dictionary<string, object> obj = new Dictionary<string, object> (StringComparer.Ordinal);
                i++;
                Space (s, ref i);
                // The empty object is handled before the loop because the loop demands a quoted
                // name. A trailing comma as in {"a":1,} therefore fails with "expected a quoted
                // name".
                if (i < s.Length && s[i] == '}') { i++; return obj; }
                while (true)
                {
                    Space (s, ref i);
                    if (i >= s.Length || s[i] != '"')
                        throw Error ("expected a quoted name", i);
                    string key = Text (s, ref i);
                    Space (s, ref i);
                    if (i >= s.Length || s[i] != ':')
                        throw Error ("expected ':'", i);
                    i++;
                    // A repeated name keeps the last value.
                    obj[key] = Value (s, ref i, depth + 1);
                    Space (s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == '}') { i++; return obj; }
                    throw Error ("expected ',' or '}'", i);
                }
            }
            if (c == '[')
            {
                List<object> list = new List<object> ();
                i++;
                Space (s, ref i);
                // After a trailing comma as in [1,], the recursive Value call meets ']', matches
                // no value and throws "unexpected character ']'".
                if (i < s.Length && s[i] == ']') { i++; return list; }
                while (true)
                {
                    list.Add (Value (s, ref i, depth + 1));
                    Space (s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    if (i < s.Length && s[i] == ']') { i++; return list; }
                    throw Error ("expected ',' or ']'", i);
                }
            }
            if (c == '"')
                return Text (s, ref i);
            if (Word (s, ref i, "true")) return true;
            if (Word (s, ref i, "false")) return false;
            if (Word (s, ref i, "null")) return null;
            // The scan takes a loose run of digits, dots, exponent letters and signs and leaves
            // checking to double.TryParse in the invariant culture. "1.5e3" gives 1500, while
            // "1..2" fails and is reported at the number's start.
            int start = i;
            if (i < s.Length && s[i] == '-') i++;
            while (i < s.Length && (char.IsDigit (s[i]) || s[i] == '.' || s[i] == 'e' || s[i] == 'E' || s[i] == '+' || s[i] == '-'))
                i++;
            double number;
            // An empty run (i == start) means the character begins no value at all, for example a
            // leading '+' or a stray '}'.
            if (i == start || !double.TryParse (s.Substring (start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw Error ("unexpected character '" + c + "'", start);
            return number;
        }

        static bool Word (string s, ref int i, string word)
        {
            // A match needs the whole word at the index; on a match the index moves past it.
            if (string.CompareOrdinal (s, i, word, 0, word.Length) != 0)
                return false;
            i += word.Length;
            return true;
        }

        static string Text (string s, ref int i)
        {
            StringBuilder b = new StringBuilder ();
            // start keeps the opening quote's position for both "unterminated string" errors, and
            // i moves past the quote.
            int start = i++;
            while (true)
            {
                if (i >= s.Length)
                    throw Error ("unterminated string", start);
                char c = s[i++];
                if (c == '"')
                    return b.ToString ();
                if (c != '\\')
                {
                    b.Append (c);
                    continue;
                }
                // A backslash as the last character leaves no escape letter, so the string counts
                // as unterminated.
                if (i >= s.Length)
                    throw Error ("unterminated string", start);
                char e = s[i++];
                switch (e)
                {
                    case '"': b.Append ('"'); break;
                    case '\\': b.Append ('\\'); break;
                    case '/': b.Append ('/'); break;
                    case 'b': b.Append ('\b'); break;
                    case 'f': b.Append ('\f'); break;
                    case 'n': b.Append ('\n'); break;
                    case 'r': b.Append ('\r'); break;
                    case 't': b.Append ('\t'); break;
                    case 'u':
                        int code;
                        if (i + 4 > s.Length || !int.TryParse (s.Substring (i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            throw Error ("bad \\u escape", i - 2);
                        b.Append ((char)code);
                        i += 4;
                        break;
                    default:
                        throw Error ("bad escape", i - 2);
                }
            }
        }
    }
}
