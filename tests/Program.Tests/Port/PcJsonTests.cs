/*
 * Checks PcJson.Parse and PcJson.Quote together. A mixed document must parse into dictionaries,
 * lists, doubles, booleans and nulls, and any text that Quote produces must parse back unchanged.
 * Each malformed input must throw a FormatException whose message ends with a zero-based character
 * offset. Deep nesting and null input must throw the same exception type.
 */
using System;
using System.Collections.Generic;
using SWFA.Port.PcControls;
using Xunit;

namespace Program.Tests.Port {
public class PcJsonTests {
    [Fact]
    public void ReadsADocumentAndQuotesTextThatReadsBackTheSame() {
        var doc = (Dictionary<string, object>)PcJson.Parse(" {\"a\": [1, -2.5e1, true, null], \"b\": {\"c\": \"\\u0041\\n\"}, \"a\": [3]} ");
        Assert.Equal(new List<object> { 3.0 }, doc["a"]);      // a repeated name keeps the last value
        Assert.Equal("A\n", ((Dictionary<string, object>)doc["b"])["c"]);
        Assert.Equal(new List<object> { 1.0, -25.0, true, null }, PcJson.Parse("[1, -2.5e1, true, null]"));
        // The text holds a quote, a backslash, a tab, a control character and non-ASCII letters,
        // so Quote has to escape or pass through each kind for Parse to restore it exactly.
        string text = "quote \" slash \\ tab \t bell \u0007 한글";
        Assert.Equal(text, PcJson.Parse(PcJson.Quote(text)));
    }

    [Theory]
    [InlineData("{\"a\": 1,}", "expected a quoted name at character 8")]
    [InlineData("{\"a\" 1}", "expected ':' at character 5")]
    [InlineData("[1 2]", "expected ',' or ']' at character 3")]
    [InlineData("{\"a\": \"open", "unterminated string at character 6")]
    [InlineData("\"\\q\"", "bad escape at character 1")]
    [InlineData("\"\\u12\"", "bad \\u escape at character 1")]
    [InlineData("{} x", "unexpected text after the document at character 3")]
    [InlineData("[tru]", "unexpected character 't' at character 1")]
    [InlineData("", "unexpected end at character 0")]
    public void MalformedDocumentsThrowWithTheCharacterPosition(string json, string message) {
        // Offsets count from zero. In "[1 2]" the unexpected 2 sits at index 3, and in "{\"a\" 1}"
        // the 1 sits at index 5.
        Assert.Equal(message, Assert.Throws<FormatException>(() => PcJson.Parse(json)).Message);
    }

    [Fact]
    public void DeepNestingIsRefusedRatherThanOverflowingTheStack() {
        // A thousand opening brackets are refused at offset 65, long before the parser reaches the
        // thousandth level.
        Assert.Equal("nesting too deep at character 65",
            Assert.Throws<FormatException>(() => PcJson.Parse(new string('[', 1000) + new string(']', 1000))).Message);
        // Null input raises FormatException too, not an argument or null-reference exception.
        Assert.Throws<FormatException>(() => PcJson.Parse(null));
    }
}
}
