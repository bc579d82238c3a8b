using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using Program.Tests.Engine;
using UnityEngine;
using Xunit;

namespace Program.Tests.Battle {
// Battles as the game runs them: GameBridge -> OsGameBridge -> the engine -> the battle library the
// port's engine wiring reads from the game's Resources, and the library's callbacks back in the game's
// delegate types.
[Collection("Game")]
public class BattleTests {
    static string Assets => Path.Combine(EngineFiles.Root, "002_DraveLio", "Assets");

    [Fact]
    public void GameBridgeRunsABattleOnTheLibraryInResources() {
        var log = new List<string>();
        var errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { lock (log) { log.Add(text); if (type == LogType.Error || type == LogType.Exception) errors.Add(text); } };
        var requests = new List<(StreamResource, string)>();
        var created = new List<(int id, int team, int unit, long usn, float hp)>();
        var updates = new List<(int id, int state, float x)>();
        var destroyed = new List<int>();
        string persistent = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
        // A training battle's scene, without its serialized parts, takes the game over.
        var scene = new GameObject("Training", typeof(Training));
        var map = new GameObject("Map", typeof(Map));
        MainSystem.level.map = map.GetComponent<Map>();
        MainSystem.level.SetMode(BattleEnum.Off_Training);
        Application.logMessageReceivedThreaded += onLog;
        try {
            PlayerLoopHost.SetFolders(Assets, persistent, Path.Combine(Assets, "StreamingAssets"), Path.Combine(persistent, "cache"));
            GameBridge.DestroyNavigation();     // no engine left by an earlier test: the first call below starts it
            PlayerLoopHost.RunHooks(typeof(MainSystem).Assembly, RuntimeInitializeLoadType.SubsystemRegistration);
            // As MainSystem.Start does, with the game's delegate types; the game over and the logger are the game's own.
            GameBridge.Initialize();
            GameBridge.RegisterCreateEntity((w, parent, id, team, unit, x, y, z, dx, dy, dz, usn, cool, data) => created.Add((id, team, unit, usn, Marshal.PtrToStructure<float>(data))));
            GameBridge.RegisterUpdateEntity((w, id, state, data, usn) => updates.Add((id, state, Marshal.PtrToStructure<float>(data))));
            GameBridge.RegisterDestroyEntity((w, id) => destroyed.Add(id));
            GameBridge.RegisterGameOver(UnitManager.ListenGameOver);
            GameBridge.RegisterRequestResourceStream((kind, name) => requests.Add((kind, name)));
            GameBridge.RegisterGameBridgeLogger(GameBridge.ListenGameBridgeLogger);
            // A table kept under a file name, as LoadData keeps the stage configuration: each new world asks for it again.
            Assert.True(OsGameBridge.GameBridgeImpl.AiHelper_SetResourceStream("{}", StreamResource.enumSR_StageConfig, "default.json"));

            // The first call starts the engine on the library; its log reaches Unity's through the game's logger.
            GameBridge.PrepareWorld(0, 3, 4, 1, 1, 1, 2, 0, 0, 1);
            Assert.Contains("world 0 prepared: level 3, stage 4, mode 0, teams 1/1 (factions 1/2), x1", log);
            Assert.Equal((StreamResource.enumSR_StageConfig, "default.json"), Assert.Single(requests));

            OsGameBridge.GameBridgeImpl.AiHelper_ReceiveEntityList(0, 77, 0, 4, 1, new[] { 10101 }, 0, 0, (int)TeamType.Dark, -1, 0, -1, 0, null);
            OsGameBridge.GameBridgeImpl.AiHelper_ReceiveEntityList(0, 88, 1, 4, 1, new[] { 20101 }, 0, 0, (int)TeamType.Light, -1, 0, -1, 0, null);
            GameBridge.StartWorld(0);
            // Each leader's entity flag as the game joins team and unit (Util.GetEntityFlag; Map.StartGame alike).
            GameBridge.CreateEntity(0, 0, Util.GetEntityFlag((int)TeamType.Dark, 500), 1f, 0f, 2f, 1f, 0f, 0f, 77);
            GameBridge.DeltaMoveEntity(0, 1, 0.5f, 0f, 0f);

            // Frames: the navigation hook the game adds to Plugins.onUpdate steps the engine on its thread; a call
            // that waits for it (creating an entity) sits between the two.
            GameBridge.StartNavigation();
            global::Plugins.onUpdate(0.25f);
            GameBridge.CreateEntity(0, 0, Util.GetEntityFlag((int)TeamType.Light, 600), 9f, 0f, 2f, -1f, 0f, 0f, 88);
            global::Plugins.onUpdate(0.25f);
            Assert.True(GameBridge.ForceRemoveEntity(0, TeamType.Dark, (GameEntityMajorType)500));
            Assert.Equal(new[] { (1, 1, 500, 77L, 100f), (2, 2, 600, 88L, 100f) }, created);
            Assert.Equal(new[] { (1, 4, 1.5f), (1, 4, 1.5f), (2, 4, 9f) }, updates);
            Assert.Equal(0.5f, GameBridge.ElapsedTime(0));
            // The game reads the winner from the library's game data; past that, the game over opens parts of the battle
            // scene this one lacks (tower areas, the result popup).
            var training = scene.GetComponent<Training>();
            Assert.Equal(TeamType.Light, typeof(SingleModeGame).GetField("WinnerTeam", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(training));
            Assert.True(training.isGameOver);
            errors.RemoveAll(e => e.StartsWith("[SWFA engine] game over callback threw: System.NullReferenceException"));

            GameBridge.FinishWorld(0);
            Assert.Equal(new[] { 1, 2 }, destroyed);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        } finally {
            GameBridge.DestroyNavigation();
            Application.logMessageReceivedThreaded -= onLog;
            MainSystem.level.SetMode(BattleEnum.Off_None);
            MainSystem.level.map = null;
            UnityEngine.Object.DestroyImmediate(scene);
            UnityEngine.Object.DestroyImmediate(map);
            Directory.Delete(persistent, true);
        }
    }

    // A PvE stage's FSM spawns a unit with the game's EnemySpawnAction into the world the PvE battle runs in
    // (Game_PVEMode.LoadPVELevel prepares world 0); the library creates it with the unit and team the action joined.
    [Fact]
    public void ThePvESpawnActionsUnitIsCreatedInThePvEWorld() {
        var created = new List<(int world, int team, int unit)>();
        var errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { lock (errors) if (type == LogType.Error) errors.Add(text); };
        string persistent = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
        TeamType myTeam = UnitManager.MyTeam;
        Application.logMessageReceivedThreaded += onLog;
        MainSystem.level.SetMode(BattleEnum.Off_PVE_Mode);
        try {
            PlayerLoopHost.SetFolders(Assets, persistent, Path.Combine(Assets, "StreamingAssets"), Path.Combine(persistent, "cache"));
            GameBridge.DestroyNavigation();
            PlayerLoopHost.RunHooks(typeof(MainSystem).Assembly, RuntimeInitializeLoadType.SubsystemRegistration);
            GameBridge.Initialize();
            GameBridge.RegisterCreateEntity((w, parent, id, team, unit, x, y, z, dx, dy, dz, usn, cool, data) => created.Add((w, team, unit)));
            GameBridge.RegisterGameBridgeLogger(GameBridge.ListenGameBridgeLogger);
            GameBridge.SyncCSVData(new WWWResponse.SyncClientCSV.ClientCSV { CARD_LIST = "CARD_ID,TYPE,FACTION\n2001,2,0" });
            UnitManager.ChooseTeam(TeamType.Light);
            GameBridge.PrepareWorld(0, 3, 4, 1, 1, 1, 2, (int)BattleEnum.Off_PVE_Mode, 0, 1);
            GameBridge.StartWorld(0);

            var spawn = new HutongGames.PlayMaker.Actions.EnemySpawnAction { cardCode = 200105 };
            spawn.OnEnter();
            Assert.True(spawn.Finished);
            Assert.Equal((0, (int)TeamType.Light, 200105), Assert.Single(created));
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        } finally {
            GameBridge.DestroyNavigation();
            Application.logMessageReceivedThreaded -= onLog;
            MainSystem.level.SetMode(BattleEnum.Off_None);
            UnitManager.ChooseTeam(myTeam);
            Directory.Delete(persistent, true);
        }
    }

    // The library asks for a table it keeps under a file name; the game's listener, registered as MainSystem registers
    // it, gets the StreamResource and name, loads the stage configuration from Resources and hands it back from
    // inside the callback.
    [Fact]
    public void TheGamesListenerAnswersTheLibrarysRequestForAStageConfiguration() {
        string dir = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "Resources", "Levels_data", "Config"));
        File.Copy(Path.Combine(Assets, "Resources", "swfa_engine.bytes"), Path.Combine(dir, "Resources", "swfa_engine.bytes"));
        File.WriteAllText(Path.Combine(dir, "Resources", "Levels_data", "Config", "stage7.json"), "{\"ATAT_Id\":0}");
        var log = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { lock (log) log.Add(type + " " + text); };
        Application.logMessageReceivedThreaded += onLog;
        try {
            PlayerLoopHost.SetFolders(dir, Path.Combine(dir, "persistent"), dir, Path.Combine(dir, "cache"));
            GameBridge.DestroyNavigation();
            PlayerLoopHost.RunHooks(typeof(MainSystem).Assembly, RuntimeInitializeLoadType.SubsystemRegistration);
            GameBridge.Initialize();
            GameBridge.RegisterRequestResourceStream(GameBridge.ListenRequestResourceStream);
            GameBridge.RegisterGameBridgeLogger(GameBridge.ListenGameBridgeLogger);
            Assert.True(OsGameBridge.GameBridgeImpl.AiHelper_SetResourceStream("{}", StreamResource.enumSR_StageConfig, "stage7.json"));

            GameBridge.PrepareWorld(0, 3, 7, 1, 1, 1, 2, 0, 0, 1);
            Assert.Equal(new[] { "Log stream 13 'stage7.json': 2 bytes", "Log stream 13 'stage7.json': 13 bytes" }, log.Where(l => l.Contains("stage7")));
            Assert.DoesNotContain(log, l => l.StartsWith("Error"));
        } finally {
            GameBridge.DestroyNavigation();
            Application.logMessageReceivedThreaded -= onLog;
            Directory.Delete(dir, true);
        }
    }

    // The map's walkability bitmap (Map.Bitmap) as Bitmap.Load leaves it after a map's header: rows of sampleLine
    // bits after 20 header bytes. A point past the end of a row is off the map, not the next row's first cell, for
    // reads (summon placement, TileSearch) and for the writes a unit standing at the edge makes.
    [Fact]
    public void APointPastARowsEndIsOffTheMapNotInTheNextRow() {
        var bitmap = new Tile.Bitmap();
        void Set(string field, object value) => typeof(Tile.Bitmap).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bitmap, value);
        byte[] data = new byte[22];
        data[21] = 0xFF;                        // row 0 blocked, row 1 walkable
        Set("byteList", data);
        Set("index", 20);
        Set("center", Vector2.zero);
        Set("sampleUnit", 1);
        Set("sampleLine", 8);

        Assert.True(bitmap.GetValue(new Vector3(0f, 0f, -1f)));
        Assert.False(bitmap.GetValue(new Vector3(-8f, 0f, 0f)));
        bitmap.UpdateRect(new Vector3(-7f, 0f, 0f), 2f, 1f, true);
        Assert.True(bitmap.GetValue(new Vector3(0f, 0f, -1f)));
    }

    // The engine's failure lasts the session, so each case runs in a fresh copy of the game and its libraries.
    [Fact]
    public void WithoutAWorkingLibraryInResourcesLocalBattlesAreOff() {
        foreach (var (library, why) in new[] { ((byte[])null, "no engine library (LibraryProvider)"), (new byte[256], "not an ELF file") }) {
            string dir = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Resources"));
            if (library != null) File.WriteAllBytes(Path.Combine(dir, "Resources", "swfa_engine.bytes"), library);
            var game = new FreshGame();
            try {
                var log = new List<string>();
                game.Listen(log);
                game.Call("UnityEngine.PlayerLoopHost", "SetFolders", dir, Path.Combine(dir, "persistent"), dir, Path.Combine(dir, "cache"));
                game.Call("UnityEngine.PlayerLoopHost", "RunHooks", game.Game, game.Enum("UnityEngine.RuntimeInitializeLoadType", "SubsystemRegistration"));
                game.Call("GameBridge", "Initialize");
                game.Call("GameBridge", "PrepareWorld", 0, 3, 4, 1, 1, 1, 2, 0, 0, 1);
                game.Call("GameBridge", "StartWorld", 0, 1f);
                game.Call("GameBridge", "StartNavigation");
                ((Action<float>)game.Type("Plugins").GetField("onUpdate").GetValue(null))(0.25f);

                Assert.Equal(0f, game.Call("GameBridge", "ElapsedTime", 0));
                Assert.Equal("engine not started (failed)", game.Call("SwfaEngine.ManagedAiHelper", "Describe"));
                string error = Assert.Single(log, l => l.Contains("failed"));
                Assert.StartsWith("[SWFA engine] start failed, local battles are off for this session", error);
                Assert.Contains(why, error);
            } finally {
                game.Unload();
                Directory.Delete(dir, true);
            }
        }
    }

    // The game, the Unity stand-in and the libraries loaded afresh from the test's folder, with statics of their own.
    sealed class FreshGame : AssemblyLoadContext {
        public FreshGame() : base("fresh game", true) { }
        public Assembly Game => LoadFromAssemblyName(new AssemblyName("DraveLio"));

        protected override Assembly Load(AssemblyName name) {
            string file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return !name.Name.StartsWith("System") && !name.Name.StartsWith("Microsoft") && File.Exists(file) ? LoadFromAssemblyPath(file) : null;
        }

        public Type Type(string name) => new[] { "DraveLio", "UnityEngine", "SwfaEngine" }.Select(a => LoadFromAssemblyName(new AssemblyName(a)).GetType(name)).First(t => t != null);
        public object Enum(string type, string value) => System.Enum.Parse(Type(type), value);
        public object Call(string type, string method, params object[] args) =>
            Type(type).GetMethods().Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);

        // Collects the Unity log's messages of this copy.
        public void Listen(List<string> log) {
            Type callback = Type("UnityEngine.Application+LogCallback");
            ParameterExpression[] p = callback.GetMethod("Invoke").GetParameters().Select(x => Expression.Parameter(x.ParameterType)).ToArray();
            Delegate d = Expression.Lambda(callback, Expression.Call(Expression.Constant(log), typeof(List<string>).GetMethod("Add"), p[0]), p).Compile();
            Type("UnityEngine.Application").GetEvent("logMessageReceivedThreaded").AddEventHandler(null, d);
        }
    }
}
}
