/*
 * Tests PcControlsDriver by pressing keys through PlayerLoopHost and counting the notes it
 * records. Each test sets up a temp folder and a driver, adds a SingleModeGame when a battle is
 * wanted, and reads Game, BlockedBy and Stats.Notes after stepping. The finally blocks destroy
 * every object the test made.
 */
using System.IO;
using GalacticDisplay;
using SWFA.Port.PcControls;
using UnityEngine;
using Xunit;

namespace Program.Tests.Port {
// The keyboard and mouse driver, fed through the Unity stand-in's input state. The battle is a bare
// SingleModeGame with no leader, cards or camera: the keys' first answers ("no leader", "no ability") show
// which action a key reached.
[Collection("Game")]
public class PcControlsDriverTests {
    static void Press(KeyCode key) {
        PlayerLoopHost.SetKey(key, true);
        PlayerLoopHost.Step(0.02f);
        PlayerLoopHost.SetKey(key, false);
        PlayerLoopHost.Step(0.02f);
    }

    /// <summary>
    /// Counts notes ending in a space followed by the given text, so whatever comes before that
    /// space is ignored.
    /// </summary>
    static int Notes(PcControlsDriver d, string text) => d.Stats.Notes.FindAll(n => n.EndsWith(" " + text)).Count;

    [Fact]
    public void KeysFromTheKeymapFileReachTheirActionsInABattle() {
        using var t = new PortTemp();
        // The file rebinds attack-move to G as a list and ability to a lowercase "b" as a plain
        // string. Pressing B then reaching the ability shows that both forms load.
        File.WriteAllText(t.File("pc_keymap.json"), "{\"keys\": {\"attackMove\": [\"G\"], \"ability\": \"b\"}}");
        var driver = new GameObject("SWFA.PcControls").AddComponent<PcControlsDriver>();
        var game = new GameObject("battle").AddComponent<SingleModeGame>();
        try {
            // The first step lets the driver find the battle: it records Game, clears BlockedBy
            // and notes one reset.
            PlayerLoopHost.Step(0.02f);
            Assert.Same(game, driver.Game);
            Assert.Null(driver.BlockedBy);
            Assert.Equal(1, Notes(driver, "reset: battle started"));

            Press(KeyCode.A);                                    // the default attack-move key, rebound
            Press(KeyCode.R);                                    // the default ability key, rebound
            // Once rebound, A and R reach nothing, so neither note appears.
            Assert.Equal(0, Notes(driver, "attack-move: no leader") + Notes(driver, "ability key: no ability"));
            Press(KeyCode.G);
            Press(KeyCode.B);
            Assert.Equal(1, Notes(driver, "attack-move: no leader"));
            Assert.Equal(1, Notes(driver, "ability key: no ability"));
        }
        finally {
            Object.DestroyImmediate(game.gameObject);
            Object.DestroyImmediate(driver.gameObject);
        }
        // Destroying the driver clears its Instance.
        Assert.Null(PcControlsDriver.Instance);
    }

    [Fact]
    public void TheControlsAreOffOutsideABattleWhenItIsOverAndWhileASettingsWindowIsOpen() {
        using var t = new PortTemp();
        var driver = new GameObject("SWFA.PcControls").AddComponent<PcControlsDriver>();
        var host = new GameObject("settings");
        SingleModeGame game = null;
        try {
            PlayerLoopHost.Step(0.02f);
            Assert.Equal("no battle", driver.BlockedBy);

            game = new GameObject("battle").AddComponent<SingleModeGame>();
            // Press steps after this is set, so BlockedBy turns to game over.
            game.isGameOver = true;
            Press(KeyCode.A);
            Assert.Equal("game over", driver.BlockedBy);

            game.isGameOver = false;
            PcKeymapWindow.Open(host);
            Press(KeyCode.A);
            Assert.Equal("a settings window is open", driver.BlockedBy);
            // The key mapping window's component is destroyed before the display window opens, so
            // the next check concerns the display window alone.
            Object.DestroyImmediate(host.GetComponent<PcKeymapWindow>());

            GalacticDisplayPlugin.OpenNative();
            Press(KeyCode.A);
            Assert.Equal("a settings window is open", driver.BlockedBy);
            // None of the A presses reached attack-move.
            Assert.Equal(0, Notes(driver, "attack-move: no leader"));
        }
        finally {
            // The display window's object is found by name and destroyed here.
            Object.DestroyImmediate(GameObject.Find("Display options runtime"));
            if (game != null) Object.DestroyImmediate(game.gameObject);
            Object.DestroyImmediate(host);
            Object.DestroyImmediate(driver.gameObject);
        }
    }
}
}
