using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using LitJson;
using SWFA.Port;
using UnityEngine;
using Xunit;
using static Program.Tests.Replays.LocalReplayFiles;

namespace Program.Tests.Replays {
// The local replay job on the started game: ReplayFilePicker.Open lists the replays of persistentDataPath/replays
// into its Files; ZrplPlayback.Play takes the chosen one through ZrplPreview.Read, ZrplTrust.Check,
// ZrplRecording.Validate, ZrplHistory.Read, GameBridge.BeginImportedReplay and ReplaySystem.LoadValidatedLocalReplay.
[Collection("Game")]
public class LocalReplayPlaybackTests {
    [Fact]
    public void PickedReplaysAreListedAndASignedPackageIsPlayed() {
        string persistent = Path.Combine(Path.GetTempPath(), "zrpl-player-" + Guid.NewGuid().ToString("N"));
        var failures = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (text.Contains("[ZRPL")) failures.Add(text); };
        string[][] official = (string[][])typeof(ZrplTrust).GetField("Official", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string[] listed = official[0];
        Assert.True(global::Player.Program.Start(new[] { "-persistentDataPath", persistent }));
        Application.logMessageReceived += onLog;
        try {
            for (int i = 0; i < 5; i++) PlayerLoopHost.Step(1f / 60);
            // The popup root is a serialized reference of the main scene that the player stand-in does not make.
            var popupRoot = new GameObject("Popup"); popupRoot.SetActive(false);
            MainSystem.ui.main.Popup = popupRoot.AddComponent<PopupManager>();
            string folder = Path.Combine(persistent, "replays");
            Directory.CreateDirectory(folder);
            byte[] raw = Recording(23), packed = Zlib(raw);
            var (publicKey, sign) = NewKey();
            JsonData md = Metadata(packed, raw.Length);
            MarkSigned(md, "test-issuer", "test-key-2");
            File.WriteAllBytes(Path.Combine(folder, "match.zrpl"), Package(md, packed, sign(Encoding.UTF8.GetBytes(md.ToJson()), packed)));
            File.WriteAllBytes(Path.Combine(folder, "match.rpl"), packed);   // the package's own recording: the package wins
            File.WriteAllBytes(Path.Combine(folder, "old.rpl"), Zlib(Recording(21)));
            File.WriteAllBytes(Path.Combine(folder, "broken.zrpl"), new byte[40]);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a replay");

            ReplayFilePicker.Open();
            for (int i = 0; i < 10 && ReplayFilePicker.Busy; i++) PlayerLoopHost.Step(1f / 60);
            Assert.False(ReplayFilePicker.Busy);
            ZrplPreview[] files = ReplayFilePicker.Files.Items;
            Assert.Equal(new[] { false, true }, files.Select(f => f.IsRawRpl));
            Assert.Equal(1, failures.Count(f => f.Contains("skipped broken.zrpl")));
            failures.Clear();

            official[0] = new[] { "test-issuer", "test-key-2", Convert.ToHexString(publicKey) };
            GameBridge.ParseMapInfo("MAP_NUM,THEME\n" + Level + ",test");
            ZrplPlayback.Play(files[0].ReplayHash, 1);
            Assert.Empty(failures);
            // Signed by a listed key and carrying its tables: no question asked, the replay is loaded and the
            // match scene requested.
            Assert.Equal(Ids, UnitManager.PlayerDatas.Select(p => p.usn));
            Assert.Equal(new[] { TeamType.Dark, TeamType.Light }, UnitManager.PlayerDatas.Select(p => p.team));
            Assert.Equal(23, ReplaySystem.Loader.DataVersion);
            Assert.Equal(1, ReplaySystem.Loader.exData.win_faction);
            // Match mode 104 plays as 1 vs 1; level and stage are the recording's.
            Assert.Equal((BattleEnum.On_1vs1, Level, Stage), (MainSystem.level.mode, MainSystem.level.id, MainSystem.level.stageId));
            Assert.Equal(Replay.PlayType.LocalFile, Replay.GetReplayType());
            Assert.True(Replay.IsEnableMatchUI);
        }
        finally {
            official[0] = listed;
            Application.logMessageReceived -= onLog;
            global::Player.Program.Stop();
            GameBridge.EndImportedReplay();
            Replay.PrepareReplay(null, Replay.PlayType.Unknown, 0, 0, 0);
            Replay.IsEnableMatchUI = false;
            Directory.Delete(persistent, true);
        }
    }
}
}
