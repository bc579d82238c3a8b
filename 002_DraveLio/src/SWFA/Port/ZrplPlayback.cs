/*
 * Opens a replay chosen through ReplayFilePicker and starts its playback in the match scene. Play
 * re-reads the file, confirms its hash, collects warnings, validates the recording, any embedded
 * balance tables and the map. It then asks the player in a yes/no popup or starts directly. The
 * static pending flag blocks re-entry while that work or popup is open, and every exit clears it.
 * Start snapshots level and focus state, switches to the imported replay, and on failure restores
 * that state before reporting through Fail.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using LitJson;
using UnityEngine;

namespace SWFA.Port
{
    public static class ZrplPlayback
    {
        private static bool pending;
        /// <summary>
        /// Clears the flag at subsystem registration, before the first scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetSession() { pending = false; }
        public static void Play(string recordingHash, int preferredTeam)
        {
            // A second request while one is in progress is dropped.
            if (pending) return;
            pending = true;
            try
            {
                ZrplPreview file = Array.Find(ReplayFilePicker.Files.Items, item => item.ReplayHash == recordingHash);
                if (file == null) throw new InvalidDataException("Select the replay file again.");
                ZrplPreview actual = ZrplPreview.Read(file.FilePath, true);
                // Comparing the fresh read against the listed hash catches a file modified after
                // it was picked.
                if (actual.ReplayHash != recordingHash) throw new InvalidDataException("The replay file changed. Open it again.");
                // The flag is true in the editor or under one specific app identifier, and is
                // passed to ZrplTrust.Check.
                bool trustBypass = Application.isEditor || Application.identifier == "com.fenreto.starwars.dev";
                string trustWarning = actual.IsRawRpl ? "This is an unsigned RPL recording. Its origin cannot be authenticated. It has no saved balance configuration; playback uses this app's current data and may look different." : ZrplTrust.Check(actual, trustBypass);
                byte[] recording = ZrplRecording.Validate(actual);
                // The returned tables are discarded; the call only validates them and throws on a
                // bad set.
                if (ZrplHistory.Available(actual)) ZrplHistory.Read(actual);
                else if (!actual.IsRawRpl) trustWarning = (trustWarning == null ? "" :
                    trustWarning + "\n\n") + "This older replay has no saved balance configuration. Playback uses this app's current data and may look different.";
                if (GameBridge.GetStageTheme(actual.MapId) == null) throw new InvalidDataException("This map is unavailable in this build.");
                // Wrapping Start lets the popup's yes button and the direct path run the same
                // call.
                Action start = () => Start(actual, recording, preferredTeam);
                if (trustWarning != null)
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, trustWarning + "\n\nPlay this file?", true,
                        () => { pending = false; start(); }, () => { pending = false; }, null, null);
                else { pending = false; start(); }
            }
            catch (Exception ex) { pending = false; Fail(ex); }
        }

        private static void Start(ZrplPreview file, byte[] raw, int preferredTeam)
        {
            // The current level, mode and focus are saved so a failed start can restore them.
            int oldId = MainSystem.level.id, oldStage = MainSystem.level.stageId;
            BattleEnum oldMode = MainSystem.level.mode; long oldUsn = MainSystem.FocusUsn;
            try
            {
                GameBridge.BeginImportedReplay(file);
                foreach (int code in file.RecordedUnits)
                    if (GameBridge.GetEntity(code / 100) == null || GameBridge.GetCardProperty(code / 100) == null)
                        throw new InvalidDataException("A recorded unit is unavailable in this build or historical configuration.");
                if (!ReplaySystem.LoadValidatedLocalReplay(raw)) throw new InvalidDataException("The recording could not be loaded.");
                MainSystem.level.SetId(file.MapId); MainSystem.FocusUsn = (Array.Find(file.Players,
                    player => player.Team == preferredTeam) ?? file.Players[0]).Id;
                Replay.PrepareReplay(file.ReplayHash, Replay.PlayType.LocalFile, 0, file.MatchUtc, file.Mode, false);
                MainSystem.ui.main.UnloadMenu(); MainSystem.ui.main.Model.Hide(); MainSystem.ui.main.Popup.ClearPopup();
                Replay.IsEnableMatchUI = true;
                MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match, null), null);
            }
            catch (Exception ex)
            {
                // Rollback ends the imported replay, restores the saved state and clears packet,
                // player and match-user data before resetting the replay setup.
                GameBridge.EndImportedReplay(); MainSystem.level.SetMode(oldMode); MainSystem.level.SetId(oldId);
                MainSystem.level.SetStageId(oldStage); MainSystem.FocusUsn = oldUsn; Replay.IsEnableMatchUI = false;
                ReplaySystem.PacketData.ClearData(); UnitManager.PlayerDatas.Clear(); MainSystem.ClearMatchUser();
                Replay.PrepareReplay(null, Replay.PlayType.Unknown, 0, 0, 0, false);
                Fail(ex);
            }
        }

        private static void Fail(Exception ex)
        {
            // Failures are logged with the full exception and shown to the player with only its
            // message.
            Debug.LogWarning("[ZRPL playback] " + ex, null, LogFilter.SYSTEM);
            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "Could not open replay: " + ex.Message, true, null, null, null, null);
        }
    }
}
