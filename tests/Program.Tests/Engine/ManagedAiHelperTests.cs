/*
 * Drives the static ManagedAiHelper through whole battles against the battle library read from
 * EngineFiles.BattleLibraryPath, recording what reaches each registered handler. Battle sets the
 * provider and handlers before the engine exists, then goes through PrepareWorld, entity lists,
 * StartWorld, creation, updates, a forced removal and FinishWorld. Each test ends with Destroy in
 * a finally block, so the next one finds a stopped helper. The fault test loads separate copies of
 * the assembly into collectible AssemblyLoadContexts and reaches them by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using SwfaEngine;
using Xunit;

namespace Program.Tests.Engine {
// ManagedAiHelper is static: its battles run one after another in one test, and its failure,
// which lasts the session, is shown in fresh copies of the engine assembly.
[Collection("ManagedAiHelper")]
public class ManagedAiHelperTests {
    /// <summary>
    /// The same battle runs once inline and once with Threaded and Lockstep set. The finally block
    /// destroys the engine and clears both flags even when an assertion fails.
    /// </summary>
    [Fact]
    public void RunsABattleSynchronouslyAndOnItsWorkerThread() {
        try {
            Battle(threaded: false);
            Battle(threaded: true);
        } finally {
            ManagedAiHelper.Destroy();
            ManagedAiHelper.Threaded = ManagedAiHelper.Lockstep = false;
        }
    }

    static void Battle(bool threaded) {
        // Every handler that can be called from the engine records its thread id; the check near
        // the end requires that only this id appears, in both modes.
        int caller = Environment.CurrentManagedThreadId;
        var threads = new HashSet<int>();
        var log = new List<string>();
        var requests = new List<(int, string)>();
        var created = new List<(int id, int team, int unit, long usn, float hp)>();
        var updates = new List<(int id, int state, float x)>();
        var destroyed = new List<int>();
        var winners = new List<byte>();
        string report = null;

        // As PortEngine wires it: the library comes from the game's Resources asset.
        ManagedAiHelper.LibraryProvider = () => File.ReadAllBytes(EngineFiles.BattleLibraryPath);
        ManagedAiHelper.BattleFinished = r => report = r;
        ManagedAiHelper.Threaded = ManagedAiHelper.Lockstep = threaded;

        // Calls made before the engine exists are kept and replayed when the first real call starts it.
        ManagedAiHelper.Initialize_Unity();
        // Handlers read only the first float at the data pointer, which the checks below expect to
        // be 100 at creation.
        ManagedAiHelper.RegisterCreateEntity((w, parent, id, team, unit, x, y, z, dx, dy, dz, usn, cool, data) => {
            threads.Add(Environment.CurrentManagedThreadId);
            created.Add((id, team, unit, usn, Marshal.PtrToStructure<float>(data)));
        });
        ManagedAiHelper.RegisterUpdateEntity((w, id, state, data, usn) => {
            threads.Add(Environment.CurrentManagedThreadId);
            updates.Add((id, state, Marshal.PtrToStructure<float>(data)));
        });
        ManagedAiHelper.RegisterDestroyEntity((w, id) => destroyed.Add(id));
        ManagedAiHelper.RegisterGameOver((w, game, players) => {
            threads.Add(Environment.CurrentManagedThreadId);
            winners.Add(Marshal.ReadByte(game));
        });
        // Answers a request at once by calling SetResourceStream from inside the handler.
        ManagedAiHelper.RegisterRequestResourceStream((kind, name) => {
            requests.Add((kind, name));
            ManagedAiHelper.SetResourceStream("{\"stage\":2}", kind, name);
        });
        ManagedAiHelper.RegisterGameBridgeLogger((w, type, data, length) => log.Add(Marshal.PtrToStringUTF8(data, length)));
        // Accepted before the engine starts; the text is 11 bytes long, the size the log line
        // below reports once the engine has started.
        Assert.True(ManagedAiHelper.SetResourceStream("{\"stage\":1}", 7, "default.json"));
        Assert.False(ManagedAiHelper.Started);

        // The first real call starts the engine from the provider's bytes and replays what was
        // kept; the library then asks for stream 7 exactly once.
        ManagedAiHelper.PrepareWorld(0, 3, 4, 1, 1, 1, 2, 0, 0, 1);
        Assert.True(ManagedAiHelper.Started);
        Assert.Contains("stream 7 'default.json': 11 bytes", log);
        Assert.Contains(log, l => l.StartsWith("world 0 prepared"));    // only after Initialize_Unity
        Assert.Equal((7, "default.json"), Assert.Single(requests));

        // Player 77 gets three cards and player 88 one; GetUnitEntityList later reads 77's three
        // back.
        ManagedAiHelper.ReceiveEntityList(0, 77, 0, 4, 3, new[] { 101, 102, 103 }, 0, 0, 1, 0, 0, 0, 0, null);
        ManagedAiHelper.ReceiveEntityList(0, 88, 1, 4, 1, new[] { 201 }, 0, 0, 2, 0, 0, 0, 0, null);
        ManagedAiHelper.StartWorld(0, 1f);
        // Entity flags as the game joins them: team << 24 | unit.
        ManagedAiHelper.CreateEntity(0, 0, 1 << 24 | 500, 1f, 0f, 2f, 1f, 0f, 0f, 77);
        ManagedAiHelper.CreateEntity(0, 0, 2 << 24 | 600, 9f, 0f, 2f, -1f, 0f, 0f, 88);
        // Entities get ids 1 and 2 in creation order, and the flags split back apart: 1 << 24 |
        // 500 gives team 1, unit 500.
        Assert.Equal(new[] { (1, 1, 500, 77L, 100f), (2, 2, 600, 88L, 100f) }, created);
        var cards = new int[3];
        ManagedAiHelper.GetUnitEntityList(0, 77, cards);
        Assert.Equal(new[] { 101, 102, 103 }, cards);

        // Entity 1 starts at x 1 and moves 0.5, so it reports 1.5, while entity 2 stays at 9.
        ManagedAiHelper.DeltaMoveEntity(0, 1, 0.5f, 0f, 0f);
        ManagedAiHelper.Update(0.25f);
        ManagedAiHelper.Update(0.25f);
        // Two steps of 0.25 make 0.5; each step reports both entities once, which gives the four
        // updates, all in state 4, checked below.
        Assert.Equal(0.5f, ManagedAiHelper.ElapsedTime(0));
        Assert.True(ManagedAiHelper.ForceRemoveEntity(0, 1, 500));
        Assert.Equal(new[] { (1, 4, 1.5f), (2, 4, 9f), (1, 4, 1.5f), (2, 4, 9f) }, updates);
        Assert.Equal((byte)2, Assert.Single(winners));          // team 1 lost its last entity
        ManagedAiHelper.FinishWorld(0);
        // By the end of FinishWorld both ids have reached DestroyEntity, 1 first, and the report
        // counts two updates, matching the two Update calls.
        Assert.Equal(new[] { 1, 2 }, destroyed);
        Assert.StartsWith("2 updates", report);
        Assert.Equal(new[] { caller }, threads);
        ManagedAiHelper.Destroy();
        Assert.False(ManagedAiHelper.Started);
    }

    /// <summary>
    /// The level block was allocated in the first engine's heap. After Destroy and a new
    /// PrepareWorld, DestroyBitmapLevelData must leave the new engine running.
    /// </summary>
    [Fact]
    public void ALevelKeptBeforeARestartIsNotFreedInTheNewEngine() {
        ManagedAiHelper.LibraryProvider = () => File.ReadAllBytes(EngineFiles.BattleLibraryPath);
        try {
            ManagedAiHelper.PrepareWorld(0, 3, 4, 1, 1, 1, 2, 0, 0, 1);
            ManagedAiHelper.SetBitmapLevelData(4, new byte[64], 64);
            ManagedAiHelper.Destroy();
            // The block went with the old engine's heap; destroying the level after the restart frees nothing.
            ManagedAiHelper.PrepareWorld(0, 3, 4, 1, 1, 1, 2, 0, 0, 1);
            ManagedAiHelper.DestroyBitmapLevelData(4);
            Assert.True(ManagedAiHelper.Started);
        } finally {
            ManagedAiHelper.Destroy();
        }
    }

    [Fact]
    public void ABadLibraryOrAMissingExportEndsInAFault() {
        var notElf = new byte[256];
        Assert.Equal("not an ELF file", Assert.Throws<GuestFault>(() => new EngineRuntime(notElf)).Message);
        // The test library has none of the AiHelper entry points, so calling one by name faults
        // with the missing export.
        using (var rt = new EngineRuntime(EngineFiles.TestLibrary()))
            Assert.Equal("no export AiHelper_PrepareWorld", Assert.Throws<GuestFault>(() => rt.Call("AiHelper_PrepareWorld")).Message);

        // Each pair gives a library and the stage it fails at: bytes that are not ELF fail while
        // starting, and the test library fails at its first AiHelper call. Each runs in its own
        // collectible context, so the lasting Failed state stays in that copy.
        foreach (var (library, why) in new[] { (notElf, "start failed"), (EngineFiles.TestLibrary(), "AiHelper_PrepareWorld failed") }) {
            var context = new AssemblyLoadContext("engine fault", true);
            try {
                Type helper = context.LoadFromAssemblyPath(typeof(ManagedAiHelper).Assembly.Location).GetType("SwfaEngine.ManagedAiHelper");
                var errors = new List<string>();
                // Members are reached by reflection because the copy's types are separate from the
                // ManagedAiHelper this file compiles against. Func<byte[]> and Action<string> are
                // framework types, so they can be assigned across contexts.
                helper.GetField("LibraryProvider").SetValue(null, (Func<byte[]>)(() => library));
                helper.GetField("LogError").SetValue(null, (Action<string>)errors.Add);
                // PrepareWorld does not throw; the fault goes to LogError exactly once, and the
                // helper then reports itself failed.
                helper.GetMethod("PrepareWorld").Invoke(null, new object[] { 0, 3, 4, 1, 1, 1, 2, 0, 0, 1 });
                Assert.True((bool)helper.GetProperty("Failed").GetValue(null));
                Assert.Equal("engine not started (failed)", helper.GetMethod("Describe").Invoke(null, null));
                string error = Assert.Single(errors);
                Assert.Contains(why, error);
                Assert.Contains(library == notElf ? "not an ELF file" : "no export AiHelper_PrepareWorld", error);
            } finally {
                // Unloading lets the copied assembly be collected, even after a failed assertion.
                context.Unload();
            }
        }
    }
}
}
