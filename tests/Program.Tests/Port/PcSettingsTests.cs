/*
 * Round-trips PcSettings through ToJson and FromJson. It then checks how FromJson handles bad
 * input: a value of the wrong type keeps the default, a number out of range is clamped, a fraction
 * is rounded, an unknown name gets a warning and a newer version is read anyway. A top level that
 * is not an object throws. WindowSize derives the window from the monitor size and any saved size.
 */
using System;
using System.Collections.Generic;
using SWFA.Port.PcControls;
using Xunit;

namespace Program.Tests.Port {
// pc_settings.json: the PC graphics settings, read back as written, a broken value never stopping the game.
public class PcSettingsTests {
    [Fact]
    public void SettingsReadBackAsWrittenAndTheWindowSizeFollowsTheMonitor() {
        var s = PcSettings.Defaults();
        s.Fullscreen = false; s.WindowWidth = 1600; s.WindowHeight = 900; s.WindowX = 40; s.AntiAliasing = 8;
        s.Shadows = "off"; s.VSync = false; s.MaxFps = 144;
        var warnings = new List<string>();
        PcSettings back = PcSettings.FromJson(s.ToJson(), warnings);
        Assert.Empty(warnings);
        // Comparing the two ToJson outputs checks every field at once, including those left at
        // their defaults.
        Assert.Equal(s.ToJson(), back.ToJson());

        back.WindowSize(1280, 1024, out int w, out int h);
        // The saved 1600 is cut to the monitor's 1280, while 900 already fits under 1024 and is
        // kept.
        Assert.Equal((1280, 900), (w, h));                       // a saved size is clamped to the monitor
        PcSettings.Defaults().WindowSize(1920, 1080, out w, out h);
        // The numbers are 1920 × 0.8 = 1536 and 1080 × 0.8 = 864.
        Assert.Equal((1536, 864), (w, h));                       // no saved size: four fifths of the monitor
    }

    [Fact]
    public void BadValuesFallBackOrClampWithAWarningEach() {
        var warnings = new List<string>();
        PcSettings s = PcSettings.FromJson(@"{""fullscreen"": ""no"", ""windowWidth"": 20000, ""windowHeight"": 719.6,
            ""antiAliasing"": 3, ""shadows"": ""ultra"", ""maxFps"": ""60"", ""colour"": 1, ""_mine"": 0, ""version"": 2}", warnings);
        Assert.True(s.Fullscreen);
        Assert.Equal(16384, s.WindowWidth);
        // 719.6 is rounded to 720, and the warning list below has no entry for windowHeight.
        Assert.Equal(720, s.WindowHeight);
        // 3 is not an allowed level, so 2 is used as the warning states.
        Assert.Equal(2, s.AntiAliasing);
        Assert.Equal("high", s.Shadows);
        // The string "60" is not accepted as a number, so MaxFps keeps 0.
        Assert.Equal(0, s.MaxFps);
        // The unknown name is reported first and the version note last, with the value warnings in
        // file order between them. "_mine" draws no warning.
        Assert.Equal(new[] {
            "unknown setting \"colour\" (ignored)",
            "\"fullscreen\" must be true or false (default kept)",
            "\"windowWidth\" = 20000 is outside 0..16384 (using 16384)",
            "\"antiAliasing\" must be 0, 2, 4 or 8 (using 2)",
            "\"shadows\" must be \"high\", \"game\" or \"off\" (default \"high\" kept)",
            "\"maxFps\" must be a number (default kept)",
            "written by a newer game (settings version 2); read as it is",
        }, warnings);
        // A top level that is not an object throws rather than adding a warning.
        Assert.Throws<FormatException>(() => PcSettings.FromJson("[]", warnings));
    }
}
}
