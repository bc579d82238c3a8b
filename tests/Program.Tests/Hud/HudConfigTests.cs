/*
 * Checks the HUD plugin's config file in a running game. Each test builds a plugin with New, reads
 * its parts and settings through the HudRun helpers, and releases it with Drop. Tests that delete
 * ConfigDir first start with no file, so they can check what the start writes. Others write a file
 * by hand, or save through the editor and build a second plugin to see what it reads. Editor moves
 * pass screen pixels, which the parts keep as fractions of Screen.width and Screen.height.
 */
using System.IO;
using GalacticHUD;
using Program.Tests.Clients;
using UnityEngine;
using Xunit;
using static Program.Tests.Hud.HudRun;

namespace Program.Tests.Hud {
// The HUD editor's config (persistent/CustomHUD/CustomHud.cfg): what a start reads, what the editor writes.
[Collection("Game")]
public class HudConfigTests : IClassFixture<StartedGame> {
    [Fact]
    public void MissingFileGivesTheDefaultLayoutAndTheStartWritesIt() {
        // Removing the whole folder makes New see a first start with no file at all.
        if (Directory.Exists(ConfigDir)) Directory.Delete(ConfigDir, true);
        var hud = New();
        try {
            object score = Part(hud, "Score");
            Assert.Equal(0f, F(score, "DX"));
            Assert.Equal(0f, F(score, "DY"));
            Assert.Equal(1f, F(score, "Scale"));
            Assert.Equal(0, Get(score, "Visibility"));
            Assert.Equal(0, Get(score, "Orientation"));
            // The vertical layout starts at its fixed screen point.
            Assert.Equal(0.92f - (788f + 235f) / 2048f, (float)Setting(score, "VerticalX"), 5);
            Assert.Equal(-0.88f, F(hud, "_looseAbilityX"));
            Assert.Equal(1.08f, F(hud, "_cardVerticalSpacing"));
            // The one-time migration saved at once, defaults included.
            string[] lines = File.ReadAllLines(ConfigFile);
            // Scale_v050 is looked for only between [Score] and the next section header, so a
            // Scale key of another part would not count.
            int section = System.Array.IndexOf(lines, "[Score]");
            Assert.True(section >= 0);
            Assert.Contains("Scale_v050 = 1", System.Linq.Enumerable.TakeWhile(lines[(section + 1)..], l => !l.StartsWith("[")));
            Assert.Contains("AngleNeutral217Migrated_v073 = True", lines);
        }
        finally { Drop(hud); }
    }

    [Fact]
    public void MalformedLinesAreSkippedAndOutOfRangeValuesClamped() {
        Directory.CreateDirectory(ConfigDir);
        // Lines starting with # or ;, a line with no '=' and a key with no name are all passed
        // over without stopping the read. A value with a second '=' does not override the later
        // plain 0.25.
        File.WriteAllLines(ConfigFile, new[] {
            "# comment", "; comment", "no equals sign", "=orphan",
            "[Score]",
            "OffsetX_v050 = 0.25 = junk", "OffsetX_v050 = 0.25",   // the last of a repeated key wins
            "OffsetY_v050 = -3", "Scale_v050 = abc", "Visibility_v2 = 7", "Orientation_v060 = 9",
            "[Stop]", "Orientation_v060 = 1", "Scale_v050 = 0.1",
            "[CardTray.Child.Card1]", "ScaleX = 10", "OffsetX = -4",
            "[CardTrayGroup]", "SmartVerticalRowSpacing_v066 = 2",
        });
        var hud = New();
        try {
            object score = Part(hud, "Score"), stop = Part(hud, "Stop");
            // The clamps, traced: OffsetY -3 reads as -1, Visibility 7 as 2 (which also hides the
            // part) and Orientation 9 as 1. Stop's scale 0.1 rises to 0.5, the card's ScaleX 10
            // and OffsetX -4 become 3 and -1, and the tray's row spacing 2 becomes 1.25.
            Assert.Equal(0.25f, F(score, "DX"));
            Assert.Equal(-1f, F(score, "DY"));
            Assert.Equal(1f, F(score, "Scale"));           // text under a number key reads as the default
            Assert.Equal(2, Get(score, "Visibility"));
            Assert.True((bool)Get(score, "Hidden"));
            Assert.Equal(1, Get(score, "Orientation"));
            Assert.Equal(0, Get(stop, "Orientation"));     // only the minimap, score and tray turn
            Assert.Equal(0.5f, F(stop, "Scale"));
            // The Card1 section is the second tray child, and its key keeps only the part after
            // "CardTray.Child.".
            object card = ((System.Collections.IList)Get(hud, "_trayChildren"))[1];
            Assert.Equal("Card1", Get(card, "Key"));
            Assert.Equal(3f, F(card, "ScaleX"));
            Assert.Equal(-1f, F(card, "X"));
            Assert.Equal(1.25f, F(hud, "_cardVerticalSpacing"));
            // The stored value stays as written until the editor saves its own.
            Assert.Equal(-3f, (float)Setting(score, "OffsetY"));
        }
        finally { Drop(hud); }
    }

    [Fact]
    public void EditsMadeInTheEditorAreSavedOnCloseAndReadByTheNextStart() {
        if (Directory.Exists(ConfigDir)) Directory.Delete(ConfigDir, true);
        var hud = New();
        try {
            hud.IxtetoShowEditor();
            Select(hud, "Score");
            // A tenth of the screen in each direction moves Score by 0.1 and -0.1, and a 0.25 step
            // takes its scale from 1 to 1.25. Toggling the editor closes it, and the second plugin
            // finds the edits on the next start.
            Call(hud, "Nudge", 0.1f * Screen.width, -0.1f * Screen.height);
            Call(hud, "ScaleLiveSelection", 0.25f);
            hud.IxtetoToggleEditor();
            Assert.False((bool)Get(hud, "_open"));
        }
        finally { Drop(hud); }
        hud = New();
        try {
            object score = Part(hud, "Score");
            Assert.Equal(0.1f, F(score, "DX"), 4);
            Assert.Equal(-0.1f, F(score, "DY"), 4);
            Assert.Equal(1.25f, F(score, "Scale"), 4);
            // HorizontalX holds the horizontal layout's own position; the minimap, which was not
            // selected, keeps its default.
            Assert.Equal(0.1f, (float)Setting(score, "HorizontalX"), 4);
            Assert.Equal(0f, F(Part(hud, "Minimap"), "DX"));
        }
        finally { Drop(hud); }
    }

    [Fact]
    public void MovesAndScalesStopAtTheirLimitsAndNeedTheOpenEditor() {
        var hud = New();
        try {
            Select(hud, "Minimap");
            object map = Part(hud, "Minimap");
            float dx = F(map, "DX");
            // A move with the editor closed changes nothing. Once it is open, a tenfold push stops
            // at DX 1 and DY -1, and the scale stops at 2 going up and 0.5 going down.
            Call(hud, "Nudge", 100f, 0f);
            Assert.Equal(dx, F(map, "DX"));
            hud.IxtetoShowEditor();
            Call(hud, "Nudge", 10f * Screen.width, -10f * Screen.height);
            Assert.Equal(1f, F(map, "DX"));
            Assert.Equal(-1f, F(map, "DY"));
            Call(hud, "ScaleLiveSelection", 10f);
            Assert.Equal(2f, F(map, "Scale"));
            Call(hud, "ScaleLiveSelection", -10f);
            Assert.Equal(0.5f, F(map, "Scale"));
        }
        finally { Drop(hud); }
    }

    [Fact]
    public void RotateKeepsAPlaceForEachLayoutAndShowCyclesVisibility() {
        if (Directory.Exists(ConfigDir)) Directory.Delete(ConfigDir, true);
        var hud = New();
        try {
            hud.IxtetoShowEditor();
            Select(hud, "Score");
            object score = Part(hud, "Score");
            Call(hud, "Nudge", 0.1f * Screen.width, 0f);
            // Turning Score to layout 1 puts it at the vertical layout's point, 0.92 - 1023/2048,
            // about 0.4205, while the horizontal 0.1 stays stored.
            Call(hud, "RotateSelection");
            Assert.Equal(1, Get(score, "Orientation"));
            Assert.Equal(0.92f - (788f + 235f) / 2048f, F(score, "DX"), 5);
            Call(hud, "Nudge", 0f, 0.1f * Screen.height);
            float vy = F(score, "DY");
            // Turning back restores the horizontal place (0.1, 0), and the next turn brings back
            // the vertical y that was nudged meanwhile.
            Call(hud, "RotateSelection");
            Assert.Equal(0, Get(score, "Orientation"));
            Assert.Equal(0.1f, F(score, "DX"), 4);
            Assert.Equal(0f, F(score, "DY"), 4);
            Call(hud, "RotateSelection");
            Assert.Equal(vy, F(score, "DY"), 5);
            Call(hud, "HideSelection");
            Assert.Equal(1, Get(score, "Visibility"));
            Call(hud, "HideSelection");
            Assert.Equal(0, Get(score, "Visibility"));   // the scoreboard is never hidden

            Select(hud, "Minimap");
            object map = Part(hud, "Minimap");
            var seen = new System.Collections.Generic.List<(int, int)>();
            // For the minimap each turn steps orientation 1, 2, 0 and each hide steps visibility
            // the same way. A second round that takes visibility to 2 hides it.
            for (int i = 0; i < 3; i++) {
                Call(hud, "RotateSelection");
                Call(hud, "HideSelection");
                seen.Add(((int)Get(map, "Orientation"), (int)Get(map, "Visibility")));
            }
            Assert.Equal(new[] { (1, 1), (2, 2), (0, 0) }, seen);
            Assert.False((bool)Get(map, "Hidden"));
            Call(hud, "RotateSelection");
            Call(hud, "HideSelection");
            Call(hud, "HideSelection");
            Assert.True((bool)Get(map, "Hidden"));

            Select(hud, "Stop");
            // Stop has a single layout, so a turn leaves it at 0.
            Call(hud, "RotateSelection");
            Assert.Equal(0, Get(Part(hud, "Stop"), "Orientation"));
            hud.IxtetoHideEditor();
        }
        finally { Drop(hud); }
        // A plugin built after the editor is hidden reads Score turned, and the minimap turned
        // once and hidden.
        hud = New();
        try {
            Assert.Equal(1, Get(Part(hud, "Score"), "Orientation"));
            Assert.True((bool)Get(Part(hud, "Minimap"), "Hidden"));
            Assert.Equal(1, Get(Part(hud, "Minimap"), "Orientation"));
        }
        finally { Drop(hud); }
    }

    [Fact]
    public void TypedPositionAndSizeApplyAndBadValuesAreRefused() {
        var hud = New();
        try {
            hud.IxtetoShowEditor();
            object stop = Part(hud, "Stop");
            Set(hud, "_typedX", "128"); Set(hud, "_typedY", "-72"); Set(hud, "_typedSize", "150");
            // Typed X and Y are pixels and the size is a percent: 128 and -72 divided by the
            // screen size become DX and DY, and 150 becomes scale 1.5, stored as Zoom.
            Call(hud, "ApplyNumericFields", stop);
            Assert.Equal(128f / Screen.width, F(stop, "DX"), 5);
            Assert.Equal(-72f / Screen.height, F(stop, "DY"), 5);
            Assert.Equal(1.5f, F(stop, "Scale"), 5);
            Assert.Equal(1.5f, (float)Setting(stop, "Zoom"), 5);   // and saved
            // Each bad set is refused whole: text for X, a size of 40 or 250, or an X one pixel
            // past the screen width. Scale and DX keep the values from 128 and 150, and the
            // message asks for X/Y again.
            foreach (var (x, y, size) in new[] { ("abc", "0", "100"), ("0", "0", "40"), ("0", "0", "250"), ((Screen.width + 1).ToString(), "0", "100") }) {
                Set(hud, "_typedX", x); Set(hud, "_typedY", y); Set(hud, "_typedSize", size);
                Call(hud, "ApplyNumericFields", stop);
                Assert.Equal(1.5f, F(stop, "Scale"), 5);
                Assert.Equal(128f / Screen.width, F(stop, "DX"), 5);
                Assert.StartsWith("Enter X/Y", (string)Get(hud, "_message"));
            }
        }
        finally { Drop(hud); }
    }
}
}
