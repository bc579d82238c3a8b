/*
 * Exercises the installed HUD plugin's editor as a training pause menu opens it, a fresh plugin's
 * preset files, and the layout math in HudEditorMath. The constructor sets the level to training
 * and adds an inactive pause popup. Enter goes through the popup's Custom HUD button and the
 * warning, and Leave answers the exit warning. Dispose closes an editor left open and puts back
 * the mode. Draft tests compare the config text before and after to show what reached disk, and
 * preset tests write .hudlayout files by hand to see which are refused.
 */
using System;
using System.IO;
using System.Linq;
using GalacticHUD;
using Program.Tests.Clients;
using UnityEngine;
using Xunit;
using static Program.Tests.Hud.HudRun;

namespace Program.Tests.Hud {
// The live editor as training's pause menu opens it (a draft of the config, saved or discarded on leaving),
// and its named layout presets.
[Collection("Game")]
public class HudEditorTests : IClassFixture<StartedGame>, IDisposable {
    /// <summary>
    /// The level's mode before the test, which Dispose sets again.
    /// </summary>
    readonly BattleEnum mode = MainSystem.level.mode;
    readonly GameObject pauseObject = new GameObject("pause");
    readonly InGamePausePopup pause;

    public HudEditorTests() {
        // A training battle's pause menu; the menu's own art is not here, so it is never woken.
        pauseObject.SetActive(false);
        pause = pauseObject.AddComponent<InGamePausePopup>();
        MainSystem.level.SetMode(BattleEnum.Off_Training);
    }

    public void Dispose() {
        // A test that failed mid-edit would leave the shared plugin open for the next one, so it
        // is closed first.
        if ((bool)Get(Installed, "_open")) Call(Installed, "FinishIntegrated", false);
        MainSystem.level.SetMode(mode);
        UnityEngine.Object.DestroyImmediate(pauseObject);
    }

    // The pause menu's Custom HUD button, then Confirm on the warning.
    GalacticHUDPlugin Enter() {
        GalacticHUDPlugin hud = Installed;
        Assert.False(GalacticHUDPlugin.IsEditing);
        // IsEditing turns on at the button, but the editor opens only once the warning is
        // answered; false is the Confirm answer here.
        pause.OnCustomHudClick();
        Assert.True(GalacticHUDPlugin.IsEditing);
        Assert.False((bool)Get(hud, "_open"));
        Call(hud, "AnswerExperimentalWarning", false);
        Assert.True((bool)Get(hud, "_open"));
        return hud;
    }

    // Leaving with Save or Discard, then an answer on the warning.
    static void Leave(GalacticHUDPlugin hud, bool save, bool resetToDefault) {
        // The second answer picks whether the layout is reset to default on leaving.
        Call(hud, "RequestExperimentalExit", save);
        Call(hud, "AnswerExperimentalWarning", resetToDefault);
        Assert.False(GalacticHUDPlugin.IsEditing);
    }

    // As played: the button, frames with Enter on the drawn warning, and the editor drawn with its art.
    [Fact]
    public void EnterOnTheDrawnWarningOpensTheEditorAndItDraws() {
        GalacticHUDPlugin hud = Installed;
        var problems = new System.Collections.Generic.List<string>();
        // Gathers warnings and errors tagged [Custom HUD] while the frames run; plain logs are
        // allowed.
        Application.LogCallback onLog = (text, stack, type) => { if (type != LogType.Log && text.Contains("[Custom HUD]")) problems.Add(text); };
        Application.logMessageReceived += onLog;
        try {
            pause.OnCustomHudClick();
            // One frame for the warning, one with Return held and one after it is released.
            PlayerLoopHost.Step(0.02f);
            PlayerLoopHost.SetKey(KeyCode.Return, true);
            PlayerLoopHost.Step(0.02f);
            PlayerLoopHost.SetKey(KeyCode.Return, false);
            PlayerLoopHost.Step(0.02f);
        }
        finally { Application.logMessageReceived -= onLog; }
        Assert.True((bool)Get(hud, "_open"));
        Assert.Empty(problems);
        Assert.NotNull(Get(hud, "conceptSkin"));
    }

    [Fact]
    public void DiscardingTheDraftRestoresTheLayoutAndLeavesTheFileAlone() {
        GalacticHUDPlugin hud = Installed;
        // Saving outside the editor first makes the file hold the current layout, which the
        // comparisons below use.
        Call(hud, "SaveSettings", false);
        string saved = File.ReadAllText(ConfigFile);
        object score = Part(hud, "Score");
        float dx = F(score, "DX"), scale = F(score, "Scale");
        Enter();
        Select(hud, "Score");
        Call(hud, "Nudge", 0.1f * Screen.width, 0f);
        Call(hud, "ScaleLiveSelection", -0.25f);
        // Saving while editing keeps the draft in memory only.
        Call(hud, "SaveSettings", false);
        Assert.Equal(saved, File.ReadAllText(ConfigFile));
        // The draft is live: DX moved by 0.1 even though the file did not change.
        Assert.Equal(dx + 0.1f, F(score, "DX"), 4);
        // Discarding without reset puts the part, and its stored OffsetX, back to the values from
        // before Enter, and the file is untouched.
        Leave(hud, false, false);
        Assert.Equal(dx, F(score, "DX"));
        Assert.Equal(scale, F(score, "Scale"));
        Assert.Equal(dx, (float)Setting(score, "OffsetX"));
        Assert.Equal(saved, File.ReadAllText(ConfigFile));
    }

    [Fact]
    public void SaveAndReturnCommitsTheDraftAndResetToDefaultSavesTheDefaults() {
        GalacticHUDPlugin hud = Enter();
        Select(hud, "Minimap");
        Call(hud, "Nudge", -0.2f * Screen.width, 0.1f * Screen.height);
        float dx = F(Part(hud, "Minimap"), "DX"), dy = F(Part(hud, "Minimap"), "DY");
        // Save and Return writes the draft, and a new plugin reads the same offsets back. The
        // second visit saves with reset, so the next plugin finds the minimap, score and tray
        // group at offset 0, scale 1.
        Leave(hud, true, false);
        GalacticHUDPlugin next = New();
        try {
            Assert.Equal(dx, F(Part(next, "Minimap"), "DX"), 5);
            Assert.Equal(dy, F(Part(next, "Minimap"), "DY"), 5);
        }
        finally { Drop(next); }

        Enter();
        Leave(hud, true, true);
        next = New();
        try {
            foreach (string id in new[] { "Minimap", "Score", "CardTrayGroup" }) {
                Assert.Equal(0f, F(Part(next, id), "DX"));
                Assert.Equal(1f, F(Part(next, id), "Scale"));
            }
        }
        finally { Drop(next); }
    }

    [Fact]
    public void APresetSavesTheLayoutUnderACleanNameAndLoadsItBack() {
        var hud = New();
        try {
            hud.IxtetoShowEditor();
            Select(hud, "Score");
            Call(hud, "Nudge", 0.05f * Screen.width, 0.05f * Screen.height);
            Call(hud, "ScaleLiveSelection", 0.5f);
            object score = Part(hud, "Score");
            float dx = F(score, "DX"), dy = F(score, "DY");
            // The name is cleaned into the file name: "  Wide: layout?! " is trimmed and loses
            // ':', '?' and '!', giving "Wide layout".
            Set(hud, "_presetName", "  Wide: layout?! ");
            Call(hud, "SavePreset");
            Assert.True(File.Exists(Path.Combine(ConfigDir, "GalacticHUD", "Presets", "Wide layout.hudlayout")));
            Call(hud, "ResetAllToDefault");
            Assert.Equal(0f, F(score, "DX"));
            // Reset first moves Score back to 0, so the load has something to restore; the loaded
            // scale 1.5 is 1 plus the 0.5 step, and the stored OffsetX follows too.
            Call(hud, "LoadPreset");
            Assert.Equal("Loaded preset: Wide layout", Get(hud, "_message"));
            Assert.Equal(dx, F(score, "DX"));
            Assert.Equal(dy, F(score, "DY"));
            Assert.Equal(1.5f, F(score, "Scale"));
            Assert.Equal(dx, (float)Setting(score, "OffsetX"));
        }
        finally { Drop(hud); }
    }

    [Fact]
    public void ABadPresetIsRefusedWholeAndTheLayoutStays() {
        var hud = New();
        try {
            string presets = Path.Combine(ConfigDir, "GalacticHUD", "Presets");
            Directory.CreateDirectory(presets);
            // The header version here is one the loader refuses.
            File.WriteAllText(Path.Combine(presets, "A old.hudlayout"), "GALACTIC_HUD_LAYOUT_V9\nScore\t0.5\t0\t1\t0\t0\n");
            // The minimap row is good; the score row's scale is out of range.
            File.WriteAllText(Path.Combine(presets, "B scale.hudlayout"), "GALACTIC_HUD_LAYOUT_V4\nMinimap\t0.5\t0\t1\t0\t0\nScore\t0.1\t0\t9\t0\t0\n");
            // Stop has a single layout, so a row turning it is refused, and its DX 0.1 must not be
            // applied.
            File.WriteAllText(Path.Combine(presets, "C turn.hudlayout"), "GALACTIC_HUD_LAYOUT_V4\nStop\t0.1\t0\t1\t0\t1\n");
            File.WriteAllText(Path.Combine(presets, "D empty.hudlayout"), "");
            Call(hud, "RefreshPresets");
            // RefreshPresets fills _presetFiles; each preset is picked by its index there.
            var files = (System.Collections.Generic.List<string>)Get(hud, "_presetFiles");
            float map = F(Part(hud, "Minimap"), "DX");
            foreach (string name in new[] { "A old", "B scale", "C turn", "D empty" }) {
                Set(hud, "_presetIndex", files.FindIndex(f => Path.GetFileNameWithoutExtension(f) == name));
                Call(hud, "LoadPreset");
                Assert.StartsWith("Preset load failed", (string)Get(hud, "_message"));
                // The minimap's DX staying put after "B scale" shows that its good first row was
                // not applied either.
                Assert.Equal(map, F(Part(hud, "Minimap"), "DX"));
                Assert.Equal(0f, F(Part(hud, "Stop"), "DX"));
            }
        }
        finally { Drop(hud); }
    }

    [Fact]
    public void AnOlderPresetWithATurnedMinimapLoadsAndTheZoomButtonFollowsItUnturned() {
        var hud = New();
        string presets = Path.Combine(ConfigDir, "GalacticHUD", "Presets"), file = Path.Combine(presets, "E turned map.hudlayout");
        string saved = File.Exists(ConfigFile) ? File.ReadAllText(ConfigFile) : null;
        try {
            Directory.CreateDirectory(presets);
            // Saved before the zoom button had a row of its own.
            File.WriteAllText(file, "GALACTIC_HUD_LAYOUT_V3\nMinimap\t0.25\t0\t1\t0\t1\n");
            Call(hud, "RefreshPresets");
            var files = (System.Collections.Generic.List<string>)Get(hud, "_presetFiles");
            Set(hud, "_presetIndex", files.IndexOf(file));
            Call(hud, "LoadPreset");
            Assert.Equal("Loaded preset: E turned map", Get(hud, "_message"));
            Assert.Equal(1, Get(Part(hud, "Minimap"), "Orientation"));
            Assert.Equal(0, Get(Part(hud, "MinimapZoom"), "Orientation"));
            Assert.Equal(0.25f, F(Part(hud, "MinimapZoom"), "DX"));
        }
        finally {
            // The preset file is removed and the plugin dropped whether or not the checks pass.
            File.Delete(file); Drop(hud);
            // Loading saves the layout; the next tests start from the one before.
            if (saved != null) File.WriteAllText(ConfigFile, saved);
        }
    }
}

// The editor's layout math, with the cases its comments give.
[Collection("Game")]
public class HudEditorMathTests {
    [Fact]
    public void LayoutsCycleAndResizeAndPlacementFollowTheirRules() {
        // The minimap cycles through three layouts, and Score and the tray group return to 0 after
        // 1.
        Assert.Equal(new[] { 1, 2, 0 }, new[] { 0, 1, 2 }.Select(c => HudEditorMath.NextLayout("Minimap", c)));
        Assert.Equal(1, HudEditorMath.NextLayout("Score", 0));
        Assert.Equal(0, HudEditorMath.NextLayout("CardTrayGroup", 1));
        Assert.Equal(0, HudEditorMath.NextLayout("Stop", 0));
        // Dragging a corner outward grows the box; corners 1 to 3 mirror the drag.
        Assert.Equal(1.1f, HudEditorMath.ResizeFactor(100, 50, 10, 5, 0), 5);
        Assert.Equal(1.1f, HudEditorMath.ResizeFactor(100, 50, -10, -5, 1), 5);
        Assert.Equal(1.1f, HudEditorMath.ResizeFactor(100, 50, 10, -5, 2), 5);
        Assert.Equal(1.1f, HudEditorMath.ResizeFactor(100, 50, -10, 5, 3), 5);
        // A collapse is stopped at 5 percent, and a zero-size box does not divide by zero.
        Assert.Equal(0.05f, HudEditorMath.ResizeFactor(100, 50, -1000, -1000, 0));
        Assert.Equal(1f, HudEditorMath.ResizeFactor(0, 0, 2, 2, 0));
        Assert.Equal(130f, HudEditorMath.GroupPoint(110, 100, 2, 10));
        // With 100, 20 and 10 the three modes give 10, then 70, which is 100 - 20 - 10, and 40,
        // which is (100 - 20) / 2.
        Assert.Equal(10f, HudEditorMath.EdgeStart(100, 20, 10, 0));
        Assert.Equal(70f, HudEditorMath.EdgeStart(100, 20, 10, 1));
        Assert.Equal(40f, HudEditorMath.EdgeStart(100, 20, 10, 2));
    }
}
}
