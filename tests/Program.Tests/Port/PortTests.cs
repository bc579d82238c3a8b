/*
 * Calls the port's non-public static start-up methods through Hook and checks their effects on
 * shared .NET and Unity state: culture, audio, the bundle cache folder and preferences. It also
 * checks the pure screen-layout arithmetic. Tests that change shared state put it back in finally
 * blocks. The Game collection keeps these tests from running in parallel with the other tests in
 * that collection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using SWFA.Port;
using UnityEngine;
using Xunit;

namespace Program.Tests.Port {
// The port's start-up hooks and seams: culture, mute, bundle cache migration, preferences, screen layout.
[Collection("Game")]
public class PortTests {
    /// <summary>
    /// Hook looks up a non-public static method by name and invokes it with no arguments. A
    /// misspelt name gives a null method, so the call fails.
    /// </summary>
    static void Hook(Type type, string name) =>
        type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

    [Fact]
    public void TheGameRunsInTheInvariantCultureWhateverTheDeviceIsSetTo() {
        CultureInfo saved = Thread.CurrentThread.CurrentCulture;
        try {
            // The current thread and the default for new threads are both set to German, where the
            // decimal separator is a comma. The checks below pass only if Init replaces both.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            Hook(typeof(PortCulture), "Init");
            Assert.Equal(1.5f, float.Parse("1.5"));
            Assert.Equal("2.25", 2.25.ToString());
            CultureInfo other = null;
            // A thread that does not inherit this one's culture takes the default.
            var thread = new Thread(() => other = CultureInfo.CurrentCulture);
            // With flow suppressed, the new thread does not pick up this thread's context, so its
            // culture comes only from DefaultThreadCurrentCulture.
            using (ExecutionContext.SuppressFlow()) thread.Start();
            thread.Join();
            Assert.Equal(CultureInfo.InvariantCulture, other);
        }
        finally {
            Thread.CurrentThread.CurrentCulture = saved;
            // Resetting the defaults to null returns new threads to the system culture for the
            // tests that follow.
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.DefaultThreadCurrentUICulture = null;
        }
    }

    [Fact]
    public void AnAutomatedRunIsMutedEveryFrameAndANormalStartIsNot() {
        using var t = new PortTemp();
        // The test host's command line has none of the switches: sound stays on and no muting object is made.
        Hook(typeof(PortMute), "Init");
        Assert.False(PortMute.Muted);
        Assert.Null(GameObject.Find("SWFA mute"));

        // The object an automated run gets keeps the sound off whatever the game sets during the frame.
        var go = new GameObject("SWFA mute");
        // The object is built by hand because Init made none in this host.
        go.AddComponent<PortMute>();
        try {
            AudioListener.volume = 0.8f;
            AudioListener.pause = false;
            // One stepped frame is enough for the component to override the 0.8 volume and the
            // unpaused state set just before.
            PlayerLoopHost.Step(0.02f);
            Assert.Equal((0f, true), (AudioListener.volume, AudioListener.pause));
        }
        finally {
            UnityEngine.Object.DestroyImmediate(go);
            // The listener is restored so later tests do not run with muted sound.
            AudioListener.volume = 1f;
            AudioListener.pause = false;
        }
    }

    [Fact]
    public void ABundleCacheNotWrittenByThisClientIsRemovedOnceAndTheMarkerWritten() {
        using var t = new PortTemp();
        string bundle = t.File("bundle"), marker = t.File("swfa64_cache.txt");
        Directory.CreateDirectory(Path.Combine(bundle, "ui"));
        // A cache with content and no marker file is treated as written by another client.
        File.WriteAllText(Path.Combine(bundle, "ui", "a.bundle"), "old");
        Hook(typeof(PortCacheMigration), "Run");
        Assert.False(Directory.Exists(bundle));
        // The marker holds CacheFormat followed by a newline.
        Assert.Equal(PortCacheMigration.CacheFormat + "\n", File.ReadAllText(marker));

        // Written by this client: kept.
        Directory.CreateDirectory(bundle);
        // With the marker now matching, even an empty bundle folder survives a second Run.
        Hook(typeof(PortCacheMigration), "Run");
        Assert.True(Directory.Exists(bundle));

        // Another cache format: wiped again.
        File.WriteAllText(marker, "unity5");
        // A marker with any other text triggers removal again, and the marker is rewritten with
        // the current format.
        Hook(typeof(PortCacheMigration), "Run");
        Assert.False(Directory.Exists(bundle));
        Assert.Equal(PortCacheMigration.CacheFormat, File.ReadAllText(marker).Trim());
    }

    [Fact]
    public void PreferencesOffAndroidAreKeptAsFileSlashKeyAndSavedAtOnce() {
        using var t = new PortTemp();
        try {
            // A missing key returns the fallback passed in.
            Assert.Equal("none", PortPrefs.GetString("tport", "region", "none"));
            PortPrefs.SetString("tport", "region", "KR");
            Assert.Equal("KR", PortPrefs.GetString("tport", "region"));
            // The value lives in PlayerPrefs under the combined key "tport/region" and is written
            // to PlayerPrefs.json straight away.
            Assert.Equal("KR", PlayerPrefs.GetString("tport/region"));
            Assert.Contains("\"tport/region\"", File.ReadAllText(t.File("PlayerPrefs.json")));
            // Setting null removes the key from both PlayerPrefs and the file.
            PortPrefs.SetString("tport", "region", null);
            Assert.Null(PortPrefs.GetString("tport", "region"));
            Assert.DoesNotContain("tport/region", File.ReadAllText(t.File("PlayerPrefs.json")));
        }
        finally {
            // Deletes the key so later tests find no leftover value.
            PlayerPrefs.DeleteKey("tport/region");
        }
    }

    [Fact]
    public void ScreensNarrowerThan4By3GetATallerLayoutAndWiderOnesKeepTheirs() {
        Assert.Equal(16f / 9f, PortScreen.LayoutAspect(1920f, 1080f), 5);
        // A portrait 768 by 1024 screen is narrower than 4:3, so the layout uses 4:3. A zero width
        // falls back to 4:3 as well.
        Assert.Equal(4f / 3f, PortScreen.LayoutAspect(768f, 1024f), 5);
        Assert.Equal(4f / 3f, PortScreen.LayoutAspect(0f, 1080f), 5);
        Assert.True(PortScreen.AtMost4By3(1366f, 1024f));
        Assert.False(PortScreen.AtMost4By3(1920f, 1080f));
        // A NaN width does not count as narrower than 4:3.
        Assert.False(PortScreen.AtMost4By3(float.NaN, 1080f));
        // 1600 equals 900 × (4/3) ÷ (768/1024). At 16:9 the screen is wider than 4:3, so 900 is
        // kept.
        Assert.Equal(1600, PortScreen.FitHeightActiveHeight(900, new Vector2(768f, 1024f)));
        Assert.Equal(900, PortScreen.FitHeightActiveHeight(900, new Vector2(1920f, 1080f)));
        // 1200 is 900 × 4/3, and 2133.33 is 1200 × 1920 ÷ 1080.
        Vector2 canvas = PortScreen.FitHeightCanvas(1080f, 1920f, 900f);
        Assert.Equal(1200f, canvas.x, 2);
        Assert.Equal(2133.33f, canvas.y, 1);
    }
}
}
