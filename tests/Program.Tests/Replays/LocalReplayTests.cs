using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Program.Tests.Clients;
using Program.Tests.Engine;
using SWFA.Port;
using UnityEngine;
using Xunit;
using static Program.Tests.Replays.LocalReplayFiles;

namespace Program.Tests.Replays {
// ReplaySystem.LoadValidatedLocalReplay (ReplayDataLoader: V11 parser for data versions 22-23, V9 for 20-21)
// under the tables GameBridge.BeginImportedReplay installs. The loader fills the game's statics.
[Collection("Game")]
public class LocalReplayTests : IDisposable {
    readonly string folder = Path.Combine(Path.GetTempPath(), "zrpl-" + Guid.NewGuid().ToString("N"));
    public LocalReplayTests() { Directory.CreateDirectory(folder); }
    public void Dispose() { GameBridge.EndImportedReplay(); Directory.Delete(folder, true); }

    string Write(string name, byte[] data) { string path = Path.Combine(folder, name); File.WriteAllBytes(path, data); return path; }

    // The balance tables the units need, as a package brings them.
    void ImportTables() {
        byte[] raw = Recording(23), packed = Zlib(raw);
        GameBridge.BeginImportedReplay(ZrplPreview.Read(Write("tables.zrpl", Package(Metadata(packed, raw.Length), packed)), true));
    }

    // The tables the battle library had live are pushed again from the package, each under the type the package
    // carries it as (GameBridge's re-send loop), and the library's request for the stage's configuration by
    // name is answered from the package (GameBridge.ListenRequestResourceStream).
    [Fact]
    public void ImportedTablesReachTheBattleLibraryUnderTheTypesThePackageNames() {
        string assets = Path.Combine(EngineFiles.Root, "002_DraveLio", "Assets");
        var pushed = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { lock (pushed) if (text.StartsWith("stream ")) pushed.Add(text); };
        Application.logMessageReceivedThreaded += onLog;
        try {
            PlayerLoopHost.SetFolders(assets, Path.Combine(folder, "persistent"), assets, Path.Combine(folder, "cache"));
            GameBridge.DestroyNavigation();
            PlayerLoopHost.RunHooks(typeof(MainSystem).Assembly, RuntimeInitializeLoadType.SubsystemRegistration);
            GameBridge.Initialize();
            GameBridge.RegisterRequestResourceStream(GameBridge.ListenRequestResourceStream);
            GameBridge.RegisterGameBridgeLogger(GameBridge.ListenGameBridgeLogger);
            // The live tables as the server's CSV sync pushes them, and the stage configuration the library keeps.
            GameBridge.SyncCSVData(new WWWResponse.SyncClientCSV.ClientCSV {
                CARD_LIST = "CARD_ID\n1", UNIT_LIST = "CARD_ID\n1", AI_INFO = "AI_ID\n1", STAGE_LIST = "STAGE_ID,GAME_CONFIG\n1,live.json" });
            Assert.True(OsGameBridge.GameBridgeImpl.AiHelper_SetResourceStream("{ }", StreamResource.enumSR_StageConfig, "config7.json"));
            GameBridge.PrepareWorld(0, Level, Stage, 1, 1, 1, 2, Mode, 0, 1);
            pushed.Clear();

            ImportTables();
            GameBridge.PrepareWorld(0, Level, Stage, 1, 1, 1, 2, Mode, 0, 1);
            string[] expected = Tables.Where(t => t.type is 1 or 2 or 9 or 12 or 13).Select(t => $"stream {t.type} '{t.name}': {t.text.Length} bytes").ToArray();
            Assert.Equal(expected, pushed.Where(expected.Contains));
        } finally {
            GameBridge.DestroyNavigation();
            Application.logMessageReceivedThreaded -= onLog;
        }
    }

    [Fact]
    public void RawRecordingOfDataVersion21IsReadAndLoadedThroughTheOlderLayout() {
        ImportTables();
        byte[] raw = Recording(21);
        ZrplPreview file = ZrplPreview.Read(Write("old.rpl", Zlib(raw)), true);
        Assert.True(file.IsRawRpl);
        Assert.Equal(21, file.RecordingVersion);
        Assert.Equal(Ids, file.Players.Select(p => p.Id));
        byte[] validated = ZrplRecording.Validate(file);
        Assert.Equal(raw, validated);
        Assert.True(ReplaySystem.LoadValidatedLocalReplay(validated));
        Assert.Equal(21, ReplaySystem.Loader.DataVersion);
        Assert.Equal(Names, UnitManager.PlayerDatas.Select(p => p.nickname));
        Assert.Equal(Stage, MainSystem.level.stageId);
    }

    // A player recorded with an empty deck list is still registered, in both layouts (V11 and V1's LoadUserInfo).
    [Fact]
    public void APlayerWithAnEmptyDeckListIsRegistered() {
        ImportTables();
        foreach (int version in new[] { 21, 23 }) {
            Assert.True(ReplaySystem.LoadValidatedLocalReplay(Recording(version, secondDeckEmpty: true)));
            Assert.Equal(Names, UnitManager.PlayerDatas.Select(p => p.nickname));
        }
    }

    [Fact]
    public void LoaderRefusesUnsupportedVersionsAndCutRecords() {
        ImportTables();
        Assert.False(ReplaySystem.LoadValidatedLocalReplay(Recording(19)));
        Assert.False(ReplaySystem.LoadValidatedLocalReplay(Recording(24)));
        byte[] raw = Recording(23);
        Assert.False(ReplaySystem.LoadValidatedLocalReplay(raw.Take(raw.Length - 2).ToArray()));
        Assert.True(ReplaySystem.LoadValidatedLocalReplay(raw));
    }

    // The loader's default flags read a recording packed and then encrypted (AES in CBC mode); one only encrypted
    // is read with packing off.
    [Fact]
    public void AnEncryptedRecordingIsDecryptedAndThenUnpacked() {
        byte[] key = new byte[16], iv = new byte[16];
        key[0] = 7; iv[0] = 9;
        using var aes = Aes.Create();
        aes.Key = key;
        using (new StartedGame()) {
            ImportTables();
            Assert.True(ReplaySystem.LoadReplayFromStream(aes.EncryptCbc(Recording(23), iv), false, true, key, iv));
            Assert.Equal(Names, UnitManager.PlayerDatas.Select(p => p.nickname));
            Assert.True(ReplaySystem.LoadReplayFromStream(aes.EncryptCbc(Zlib(Recording(23)), iv), true, true, key, iv));
            Assert.Equal(Names, UnitManager.PlayerDatas.Select(p => p.nickname));
        }
    }
}
}
