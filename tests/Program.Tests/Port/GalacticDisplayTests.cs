/*
 * Drives GalacticDisplayPlugin's display options and PcKeymapWindow through PlayerLoopHost's mouse
 * and key state. It then checks plugin state, PlayerPrefs, the driver's keymap and the files
 * written under the temp folder. The constructor sets a 1672 x 941 screen; Dispose removes the
 * display runtime object, deletes the three border keys, restores 1280 x 720 and disposes the temp
 * folder. Click and Press hold a button or key for one 0.02 s step and release it on the next, so
 * each control sees its press and release in separate frames.
 */
using System.IO;
using System.Reflection;
using GalacticDisplay;
using SWFA.Port.PcControls;
using UnityEngine;
using Xunit;

namespace Program.Tests.Port {
// The display options runtime and the key mapping window, driven through the stand-in's input state on a
// 1672 x 941 screen, where their 1672 x 941 layouts sit at scale 1 (GUI y grows downward from the top).
[Collection("Game")]
public class GalacticDisplayTests : System.IDisposable {
    const string Width = "GalacticDisplay.BorderWidth", Height = "GalacticDisplay.BorderHeight", Custom = "GalacticDisplay.BorderCustom";
    readonly PortTemp t = new PortTemp();

    // The settings view hosts the key mapping window's drawing.
    sealed class SettingsHost : MonoBehaviour {
        /// <summary>
        /// Tests that click inside the key mapping window add this so the window is drawn in each
        /// OnGUI; the mouse-withholding test opens the window without it.
        /// </summary>
        void OnGUI() => PcKeymapWindow.DrawActive();
    }

    public GalacticDisplayTests() => PlayerLoopHost.SetScreenSize(1672, 941);

    public void Dispose() {
        Object.DestroyImmediate(GameObject.Find("Display options runtime"));
        foreach (string key in new[] { Width, Height, Custom }) PlayerPrefs.DeleteKey(key);
        PlayerLoopHost.SetScreenSize(1280, 720);
        t.Dispose();
    }

    static void Click(float guiX, float guiY) {
        // Click takes GUI coordinates and flips y for the screen: GUI (585, 680) puts the mouse at
        // (585, 261).
        var at = new Vector2(guiX, 941f - guiY);
        PlayerLoopHost.SetMouse(at, 0, true);
        PlayerLoopHost.Step(0.02f);
        PlayerLoopHost.SetMouse(at, 0, false);
        PlayerLoopHost.Step(0.02f);
    }

    static void Press(KeyCode key) {
        PlayerLoopHost.SetKey(key, true);
        PlayerLoopHost.Step(0.02f);
        PlayerLoopHost.SetKey(key, false);
        PlayerLoopHost.Step(0.02f);
    }

    [Fact]
    public void SafeBordersComeFromPlayerPrefsAndAreSavedWhenTheCalibrationWindowCloses() {
        PlayerPrefs.SetFloat(Width, 0.5f);
        PlayerPrefs.SetFloat(Height, 0.1f);                      // below the least border: 0.44
        GalacticDisplayPlugin.EnsureInstalled();
        // Width 0.5 of 1672 gives 836, centred at x = (1672 - 836) / 2 = 418. Height 0.1 is raised
        // to 0.44, giving 0.44 × 941 = 414.04 and y = (941 - 414.04) / 2 = 263.48.
        Assert.Equal(new Rect(418f, 263.48f, 836f, 414.04f), GalacticDisplayPlugin.SettingsViewport);

        GalacticDisplayPlugin.OpenNative();
        // One step after opening lets the window run once before any click lands on it.
        PlayerLoopHost.Step(0.02f);
        Click(585f, 680f);                                       // Reset
        Assert.True(GalacticDisplayPlugin.DisplayEditorOpen);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat(Width));         // nothing saved while the window is open
        Press(KeyCode.Escape);
        Assert.False(GalacticDisplayPlugin.DisplayEditorOpen);
        // Closing saves what Reset set, 1 and 1, so the viewport becomes the whole 1672 x 941
        // screen.
        Assert.Equal((1f, 1f), (PlayerPrefs.GetFloat(Width), PlayerPrefs.GetFloat(Height)));
        // The value reaches PlayerPrefs.json in the temp folder, not only memory.
        Assert.Contains("\"GalacticDisplay.BorderWidth\":1", File.ReadAllText(t.File("PlayerPrefs.json")));
        Assert.Equal(new Rect(0f, 0f, 1672f, 941f), GalacticDisplayPlugin.SettingsViewport);
    }

    [Fact]
    public void TheFrameCapRowCyclesTheCapAndSavesThePcSettings() {
        PropertyInfo settings = typeof(PcGraphics).GetProperty("Settings");
        object saved = settings.GetValue(null);
        // The settings are swapped for the defaults through reflection so the clicks start from
        // known values, and finally puts the game's settings back.
        settings.SetValue(null, PcSettings.Defaults());
        try {
            GalacticDisplayPlugin.OpenNative();
            PlayerLoopHost.Step(0.02f);
            Click(1038f, 516f);
            Assert.Equal((false, 60), (PcGraphics.Settings.VSync, PcGraphics.Settings.MaxFps));
            // Each click advances the cap: from the defaults, the first turns VSync off at 60 and
            // the second gives 120. The settings file then matches the new settings' JSON.
            Click(1038f, 516f);
            Assert.Equal(120, PcGraphics.Settings.MaxFps);
            Assert.Equal(PcGraphics.Settings.ToJson(), File.ReadAllText(PcGraphics.SettingsPath));
        }
        finally {
            settings.SetValue(null, saved);
        }
    }

    [Fact]
    public void MousePressesAreWithheldFromTheGameWhileADisplayWindowIsOpenButReleasesAreNot() {
        GalacticDisplayPlugin.OpenNative();
        var host = new GameObject("settings");
        try {
            // SetMouse takes screen coordinates directly, with no y flip.
            var off = new Vector2(100f, 100f);                   // on the dimmed screen, off the panel
            PlayerLoopHost.SetMouse(off, 0, true);
            PlayerLoopHost.Step(0.02f);
            Assert.True(Input.GetMouseButtonDown(0));
            // Unity still reports the press, but the game's view of button 0 sees neither a down
            // nor a held button.
            Assert.False(GalacticDisplayPlugin.GameMouseDown(0));
            Assert.False(GalacticDisplayPlugin.GameMouseButton(0));
            PlayerLoopHost.SetMouse(off, 0, false);
            PlayerLoopHost.Step(0.02f);
            Assert.True(GalacticDisplayPlugin.GameMouseUp(0));   // so nothing stays held in the game
            Press(KeyCode.Escape);                                // closes the calibration window

            PlayerLoopHost.SetMouse(off, 1, true);
            PlayerLoopHost.Step(0.02f);
            // With the calibration window closed, right-button presses reach the game again.
            Assert.True(GalacticDisplayPlugin.GameMouseDown(1));
            PlayerLoopHost.SetMouse(off, 1, false);
            PlayerLoopHost.Step(0.02f);
            // The button is released before the key mapping window opens, so the next press is a
            // fresh down, which the open window withholds.
            PcKeymapWindow.Open(host);
            PlayerLoopHost.SetMouse(off, 1, true);
            PlayerLoopHost.Step(0.02f);
            Assert.False(GalacticDisplayPlugin.GameMouseDown(1));
        }
        finally {
            // Releasing button 1 keeps it from staying held into the next test.
            PlayerLoopHost.SetMouse(Vector2.zero, 1, false);
            Object.DestroyImmediate(host);
        }
    }

    [Fact]
    public void TheKeyMappingWindowBindsAKeyRefusesOneTakenElsewhereAndSavesForTheDriver() {
        // The driver holds the keymap the window saves into. Card 1's defaults are Alpha1 and Q,
        // and Card 2's are Alpha2 and W.
        var driver = new GameObject("SWFA.PcControls").AddComponent<PcControlsDriver>();
        var host = new GameObject("settings");
        host.AddComponent<SettingsHost>();
        try {
            PcKeymapWindow.Open(host);
            PlayerLoopHost.Step(0.02f);
            Click(530f, 204f);                                   // Card 1, primary
            Press(KeyCode.K);
            Click(700f, 204f);                                   // Card 1, alternate
            Press(KeyCode.W);                                    // Card 2's: refused, still capturing
            Press(KeyCode.Delete);                               // clears the alternate
            Assert.Equal(new[] { "Alpha1", "Q" }, driver.Map.Keys[PcKeymap.Card1]);   // nothing applies before Save
            Click(1300f, 802f);                                  // Save
            Assert.False(PcKeymapWindow.IsOpen);
            Assert.Equal(new[] { "K" }, driver.Map.Keys[PcKeymap.Card1]);
            // Card 2 keeps W, since the refused key never moved. The saved file equals the
            // driver's JSON, and no .pending file remains.
            Assert.Equal(new[] { "Alpha2", "W" }, driver.Map.Keys[PcKeymap.Card1 + 1]);
            Assert.Equal(driver.Map.ToJson(), File.ReadAllText(PcControlsDriver.KeymapPath));
            Assert.False(File.Exists(PcControlsDriver.KeymapPath + ".pending"));
        }
        finally {
            Object.DestroyImmediate(host);
            Object.DestroyImmediate(driver.gameObject);
        }
    }

    [Fact]
    public void EscapeCancelsACaptureThenClosesTheWindowWithoutSavingAndRestoreDefaultsSavesTheDefaults() {
        // The file sets only Stop, to H, so Card 1 keeps its defaults and Stop shows that Save
        // writes the whole map.
        File.WriteAllText(t.File("pc_keymap.json"), "{\"keys\": {\"stop\": \"H\"}}");
        var driver = new GameObject("SWFA.PcControls").AddComponent<PcControlsDriver>();
        var host = new GameObject("settings");
        host.AddComponent<SettingsHost>();
        try {
            PcKeymapWindow.Open(host);
            PlayerLoopHost.Step(0.02f);
            Click(530f, 204f);                                   // Card 1, primary
            Press(KeyCode.Escape);                               // cancels the capture only
            // With the capture cancelled, K binds nothing, so Save leaves Card 1 at its defaults.
            Press(KeyCode.K);
            Click(1300f, 802f);                                  // Save
            Assert.Equal(new[] { "Alpha1", "Q" }, driver.Map.Keys[PcKeymap.Card1]);
            Assert.Equal(new[] { "H" }, driver.Map.Keys[PcKeymap.Stop]);
            // The saved text is kept to show that the next, unsaved session leaves the file as it
            // was.
            string saved = File.ReadAllText(PcControlsDriver.KeymapPath);
            Assert.Equal(driver.Map.ToJson(), saved);

            PcKeymapWindow.Open(host);
            PlayerLoopHost.Step(0.02f);
            Click(530f, 204f);
            Press(KeyCode.K);
            Press(KeyCode.Escape);                               // closes once the key is up, nothing saved
            PlayerLoopHost.Step(0.02f);
            Assert.False(PcKeymapWindow.IsOpen);
            // The K captured in that session is discarded with the window.
            Assert.Equal(new[] { "Alpha1", "Q" }, driver.Map.Keys[PcKeymap.Card1]);
            Assert.Equal(saved, File.ReadAllText(PcControlsDriver.KeymapPath));

            PcKeymapWindow.Open(host);
            PlayerLoopHost.Step(0.02f);
            Click(370f, 802f);                                   // Restore defaults
            Click(1300f, 802f);                                  // Save
            // Restore defaults also resets Stop from H, so after Save both the driver and the file
            // match PcKeymap.Defaults.
            Assert.Equal(PcKeymap.Defaults().ToJson(), driver.Map.ToJson());
            Assert.Equal(PcKeymap.Defaults().ToJson(), File.ReadAllText(PcControlsDriver.KeymapPath));
        }
        finally {
            Object.DestroyImmediate(host);
            Object.DestroyImmediate(driver.gameObject);
        }
    }
}
}
