using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests.Player {
// The game keeps process-wide state (Unity's folders and player loop, the game's statics, the engine), so
// every test of the game joins this collection and runs apart from the other tests.
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection { }

[Collection("Game")]
public class StartTests {
    [Fact]
    public void StartRunsTheHooksAndTheMainSceneAndBeginsTheChangeToTheLogoSceneAndAQuitEndsItWithTheGamesCode() {
        string persistent = Path.Combine(Path.GetTempPath(), "player-start-" + Guid.NewGuid().ToString("N"));
        var exceptions = new System.Collections.Generic.List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
        Application.logMessageReceived += onLog;
        try {
            int firstFrame = Time.frameCount;
            Assert.True(global::Player.Program.Start(new[] { "-frames", "20", "-persistentDataPath", persistent }));
            global::Player.Program.Play();
            Assert.Empty(exceptions);

            // Hooks before the scene: the cache marker, the PC graphics settings; after it: the PC controls.
            Assert.Equal(SWFA.Port.PortCacheMigration.CacheFormat, File.ReadAllText(Path.Combine(persistent, "swfa64_cache.txt")).Trim());
            Assert.NotNull(SWFA.Port.PcControls.PcGraphics.Instance);
            Assert.NotNull(SWFA.Port.PcControls.PcControlsDriver.Instance);
            // The engine wiring hands the engine the battle library from Resources.
            Assert.NotEmpty(SwfaEngine.ManagedAiHelper.LibraryProvider());

            // MainSystem woke: the server data from Resources, the HUD editor installed.
            Assert.Equal("http://127.0.0.1:3000", MainSystem.server.web_server);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GalacticHUD.GalacticHUDPlugin>());
            // Main started: the shared UI registered and the logo scene loading on top of the main one.
            Assert.NotNull(MainSystem.ui.main);
            Assert.NotNull(MainSystem.ui.camera);
            Assert.True(SceneManager.GetSceneByPath(SceneEnum.Logo).IsValid());
            Assert.Equal(firstFrame + 20, Time.frameCount);

            // The PC controls self-test quits with 1 when a check failed: the loop ends, and the Player exits with it.
            typeof(SWFA.Port.PcControls.PcControlsSelfTest).GetMethod("Quit", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { 1 });
            global::Player.Program.Play();
            Assert.Equal(firstFrame + 20, Time.frameCount);
            Assert.Equal(1, PlayerLoopHost.ExitCode);
        }
        finally {
            global::Player.Program.Stop();
            Application.logMessageReceived -= onLog;
            Directory.Delete(persistent, true);
        }
    }
}
}
