/*
 * Reads key maps along two paths. PcControlsDriver.LoadKeymap reads a file in a PortTemp folder
 * and reports through the Unity log that PortTemp captures. PcKeymap.FromJson, reached through
 * Read, writes its warnings into a list the caller passes in. Both paths canonicalise key names
 * with PcControlsDriver.CanonicalKey. Whole maps are compared through ToJson, so a single
 * assertion checks every binding and number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SWFA.Port.PcControls;
using Xunit;

namespace Program.Tests.Port {
// The key map file (pc_keymap.json) as the driver loads it: made with the defaults when missing, read with
// warnings, and never able to stop the controls from starting.
[Collection("Game")]
public class PcKeymapTests {
    /// <summary>
    /// Read uses the driver's own key-name canonicaliser, so names such as "h" are normalised here
    /// exactly as they would be when loaded from a file.
    /// </summary>
    static PcKeymap Read(string json, List<string> warnings) => PcKeymap.FromJson(json, PcControlsDriver.CanonicalKey, warnings);

    [Fact]
    public void AMissingFileIsWrittenWithTheDefaultsAndAnEditedOneIsLoaded() {
        using var t = new PortTemp();
        string path = t.File("pc_keymap.json");
        PcKeymap made = PcControlsDriver.LoadKeymap(path);
        Assert.Equal(new[] { "Alpha1", "Q" }, made.Keys[PcKeymap.Card1]);
        // The written file is exactly the default map's ToJson text, which lets the next step edit
        // it with plain string replacement.
        Assert.Equal(made.ToJson(), File.ReadAllText(path));

        // Both replacements depend on ToJson's exact spacing. If that formatting changes, Replace
        // matches nothing and the assertions below fail.
        File.WriteAllText(path, File.ReadAllText(path).Replace("[\"Alpha1\", \"Q\"]", "[\"g\", \"9\"]").Replace("\"attackMoveRadius\": 2", "\"attackMoveRadius\": 3.5"));
        PcKeymap edited = PcControlsDriver.LoadKeymap(path);
        Assert.Equal(new[] { "G", "Alpha9" }, edited.Keys[PcKeymap.Card1]);      // names made canonical
        Assert.Equal(3.5f, edited.AttackMoveRadius);
        // CameraLock is left unedited, so its default Space and Y must load alongside the edited
        // card1.
        Assert.Equal(new[] { "Space", "Y" }, edited.Keys[PcKeymap.CameraLock]);
        // A valid edited file logs nothing at all.
        Assert.Empty(t.Warnings);
        // The slot hints: the primary key, short.
        Assert.Equal("G", edited.Hint(PcKeymap.Card1));
        Assert.Equal("Up", edited.Hint(PcKeymap.PanUp));
        // A slot number that has no action gives an empty hint instead of throwing.
        Assert.Equal("", edited.Hint(99));
    }

    /// <summary>
    /// The three cases are truncated JSON, valid JSON whose top level is an array rather than an
    /// object, and an empty file.
    /// </summary>
    [Theory]
    [InlineData("{\"keys\": {\"card1\": [\"Alpha1\",")]
    [InlineData("[\"card1\"]")]
    [InlineData("")]
    public void ABrokenFileKeepsTheDefaultsWarnsAndIsLeftForThePlayerToMend(string text) {
        using var t = new PortTemp();
        string path = t.File("pc_keymap.json");
        File.WriteAllText(path, text);
        PcKeymap map = PcControlsDriver.LoadKeymap(path);
        // Comparing through ToJson requires every binding and setting to equal the defaults, not
        // only the keys.
        Assert.Equal(PcKeymap.Defaults().ToJson(), map.ToJson());
        // The warning must name the file's path and end with the fixed suffix.
        Assert.Contains(t.Warnings, w => w.Contains(path) && w.EndsWith("(using the default key bindings)"));
        // The broken file is not overwritten, so the player's own text is still there to fix.
        Assert.Equal(text, File.ReadAllText(path));
    }

    [Fact]
    public void ConflictingAndBadKeysAreDroppedWithAWarningEachAndTheRestIsKept() {
        var warnings = new List<string>();
        // This document hits each rejection once: a key already taken, mouse and joystick buttons,
        // an unknown name, a number, a third key, a bare string, null, an unknown action, an
        // underscore-prefixed name, an out-of-range setting and a non-numeric setting.
        PcKeymap map = Read(@"{
            ""keys"": {
                ""card1"": [""W""],
                ""card3"": [""W"", ""Mouse0"", ""Joystick1Button0"", ""Banana"", 5, ""K""],
                ""ability"": [""Z"", ""X"", ""C""],
                ""stop"": ""h"",
                ""emotes"": null,
                ""jump"": [""J""],
                ""_note"": ""free text""
            },
            ""attackMoveRadius"": 99,
            ""moveRepeatSeconds"": ""fast""
        }", warnings);
        Assert.Equal(new[] { "W" }, map.Keys[0]);
        Assert.Equal(new[] { "Alpha2" }, map.Keys[1]);          // card2's default W went to card1 in the file
        // Of card3's six entries only K survives. W is already bound to card1, and the other four
        // cannot be bound.
        Assert.Equal(new[] { "K" }, map.Keys[2]);
        Assert.Equal(new[] { "Z", "X" }, map.Keys[PcKeymap.Ability]);
        Assert.Equal(new[] { "H" }, map.Keys[PcKeymap.Stop]);   // one key without brackets
        // A null value leaves Emotes with no keys and produces no warning.
        Assert.Empty(map.Keys[PcKeymap.Emotes]);
        // 99 is clamped to 20, the top of the allowed 0..20 range.
        Assert.Equal(20f, map.AttackMoveRadius);
        Assert.Equal(0.25f, map.MoveRepeatSeconds);
        // The two setting warnings come first, even though "keys" appears earlier in the file. The
        // unknown action follows, then the per-key problems in file order. "_note", "stop" and
        // "emotes" add nothing to the list.
        Assert.Equal(new[] {
            "\"attackMoveRadius\" = 99 is outside 0..20 (using 20)",
            "\"moveRepeatSeconds\" must be a number (default kept)",
            "unknown action \"jump\" (ignored)",
            "\"card3\": W is already bound to another action (ignored)",
            "\"card3\": Mouse0 is not a key that can be bound (ignored)",
            "\"card3\": Joystick1Button0 is not a key that can be bound (ignored)",
            "\"card3\": Banana is not a key that can be bound (ignored)",
            "\"card3\": a non-text value is not a key that can be bound (ignored)",
            "\"ability\": only two keys per action (C ignored)",
        }, warnings);

        warnings.Clear();
        // A "keys" value that is not an object leaves every binding at its default and produces a
        // single warning.
        Assert.Equal(PcKeymap.Defaults().ToJson(), Read("{\"keys\": [\"Q\"]}", warnings).ToJson());
        Assert.Equal(new[] { "\"keys\" must be an object (default bindings kept)" }, warnings);
    }
}
}
