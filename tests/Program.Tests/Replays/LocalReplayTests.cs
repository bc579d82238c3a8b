using System;
using System.IO;
using System.Linq;
using SWFA.Port;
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

    [Fact]
    public void LoaderRefusesUnsupportedVersionsAndCutRecords() {
        ImportTables();
        Assert.False(ReplaySystem.LoadValidatedLocalReplay(Recording(19)));
        Assert.False(ReplaySystem.LoadValidatedLocalReplay(Recording(24)));
        byte[] raw = Recording(23);
        Assert.False(ReplaySystem.LoadValidatedLocalReplay(raw.Take(raw.Length - 2).ToArray()));
        Assert.True(ReplaySystem.LoadValidatedLocalReplay(raw));
    }
}
}
