/*
 * Backs an options screen by reading and writing preferences through DraveLioDK, PlayerPrefs,
 * AudioManager and MainSystem, then pushing each change into live scene objects. The constructor
 * builds the language list, subscribes to the channel-disconnect event and caches the three push
 * flags through Refresh. Dispose removes that subscription. The push flags live only in fields
 * that Refresh and Push set, so Notice, Game and Night show the last refresh or toggle. Quality
 * and language changes can ask for a YES_NO confirmation and then return to the logo screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalacticDisplay
{
    public sealed class SettingsController : IDisposable
    {
        /// <summary>
        /// This key is kept in PlayerPrefs, while the other options go through DraveLioDK.
        /// </summary>
        private const string EmotesPreference = "ForceArena.EmotesEnabled";
        public readonly List<LanguageChoice> Languages = new List<LanguageChoice>();

        /// <summary>
        /// Cached push-notification flags. They are written only by Refresh and Push.
        /// </summary>
        private bool notice, game, night;

        public SettingsController()
        {
            foreach (var l in (DraveLio.Language[])Enum.GetValues(typeof(DraveLio.Language)))
            {
                // None and Arabic are skipped. Every other enum value becomes a choice labelled
                // with its localized language name.
                switch (l)
                {
                    case DraveLio.Language.None:
                    case DraveLio.Language.Arabic:
                        continue;
                    default:
                        Languages.Add(new LanguageChoice { Value = l, Text = StringTable.GetOptionLanguage(StringTable.GetLanguageCode(l)) });
                        break;
                }
            }

            // Ties the recording option to channel disconnects. Dispose removes this same handler.
            DraveLioDK.OnDisconnectingChannelSucceedEvent += Disconnected;
            Refresh();
        }

        public void Dispose()
        {
            DraveLioDK.OnDisconnectingChannelSucceedEvent -= Disconnected;
        }

        public void Refresh()
        {
            notice = DraveLioDK.Push.IsNoticeEnabled;
            game = DraveLioDK.Push.IsGameEnabled;
            night = DraveLioDK.Push.IsNightNoticeEnabled;

            // When the server feature is off, the stored recording option is cleared, so Recording
            // reads false until it is turned on again.
            if (!MainSystem.server.feature.recording_yn)
                DraveLioDK.SetBool("Option.Recording", false);
        }

        public float Music
        {
            get => AudioManager.bgmVolume;
            // Clamped to 0..1, so a value of 1.4 is stored as 1.
            set => AudioManager.bgmVolume = Mathf.Clamp01(value);
        }

        public float Sound
        {
            get => AudioManager.sfxVolume;
            set
            {
                AudioManager.sfxVolume = Mathf.Clamp01(value);
                // Each SoundController in the scene is told about the new volume so it can apply
                // it.
                foreach (var c in UnityEngine.Object.FindObjectsOfType<SoundController>())
                    c.OnChangeSfxVolume();
            }
        }

        /// <summary>
        /// A missing key defaults to 1, so emotes count as on until the first toggle.
        /// </summary>
        public static bool EmotesEnabled =>
            PlayerPrefs.GetInt(EmotesPreference, 1) != 0;

        /// <summary>
        /// Flip the preference, refresh the emote column of the running game,
        /// and hide any emoticons already showing when it goes off.
        /// </summary>
        public static void ToggleEmotes()
        {
            bool on = !EmotesEnabled;
            PlayerPrefs.SetInt(EmotesPreference, on ? 1 : 0);
            PlayerPrefs.Save();

            var battle = MainSystem.ui != null
                ? MainSystem.ui.current as SingleModeGame : null;
            if (battle != null) battle.RefreshEmotionRoot();

            // Turning emotes on only needs the refresh above. The portraits are hidden only when
            // emotes go off.
            if (on) return;

            foreach (var p in UnityEngine.Object.FindObjectsOfType<GameResultPlayerPortrait>())
                p.HideEmoticon();

            foreach (var p in UnityEngine.Object.FindObjectsOfType<GameResultPlayerPortrait_Type2>())
                p.HideEmoticon();
        }

        /// <summary>
        /// Quality 0, 1 and 2 map to HIGH, MID and LOW. An out-of-range value such as 5 is clamped
        /// and shows LOW.
        /// </summary>
        public string QualityText => StringTable.Get("OPTION_" + new[] { "HIGH", "MID", "LOW" }[Mathf.Clamp(MainSystem.GetQuality(), 0, 2)]);
        public string FpsText => MainSystem.GetTargetFrameRate() + " FPS";
        /// <summary>
        /// The stored alert mode is clamped to 0..3 before it indexes the four labels.
        /// </summary>
        public string TowerText => StringTable.Get("OPTION_" + new[] { "ALERT_TURRET_ALL_ON", "ALERT_TURRET_ALLY", "ALERT_TURRET_ENEMY", "ALERT_TURRET_ALL_OFF" }[Mathf.Clamp(DraveLioDK.GetInt("TowerDamageAlert", 0), 0, 3)]);

        public void CycleQuality()
        {
            // Quality cycles 0→1→2→0.
            int old = MainSystem.GetQuality(), q = (old + 1) % 3;
            Action apply = delegate
            {
                MainSystem.SetQuality(q);

                // < binds tighter than ^, so this is true only when moving between LOW (2) and
                // HIGH/MID. For example, 1→2 gives true^false, 0→1 gives false^false, and 2→0
                // gives false^true.
                if (MainSystem.config.IsBundleEnabled && BundleManager.IsDownloadNecessary(q) && old < 2 ^ q < 2)
                    MainSystem.ReturnToLogo();
            };

            // The same test as inside apply decides whether to confirm first. When it is true,
            // apply runs only after the player says yes, then sets the quality and returns to the
            // logo.
            if (MainSystem.config.IsBundleEnabled && BundleManager.IsDownloadNecessary(q) && old < 2 ^ q < 2)
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, string.Format(StringTable.Get("OPTION_MSG_GRAPHIC"), StringTable.Get("OPTION_" + new[] { "HIGH", "MID", "LOW" }[q])), true, delegate { apply(); });
            else
                apply();
        }

        /// <summary>
        /// Any rate other than 60 switches to 60, and 60 switches to 30.
        /// </summary>
        public void CycleFps() => MainSystem.SetTargetFrameRate(MainSystem.GetTargetFrameRate() == 60 ? 30 : 60);

        public string TowerChoice(int index) => StringTable.Get("OPTION_" + new[] { "ALERT_TURRET_ALL_ON", "ALERT_TURRET_ALLY", "ALERT_TURRET_ENEMY", "ALERT_TURRET_ALL_OFF" }[Mathf.Clamp(index, 0, 3)]);
        public void SelectTower(int index) => DraveLioDK.SetInt("TowerDamageAlert", Mathf.Clamp(index, 0, 3));

        public bool AutoCard => DraveLioDK.GetBool("Option.AutoCard", false);
        public void ToggleAutoCard()
        {
            // An invalid user gets a failure toast and the flag stays unchanged.
            if (MainSystem.user.IsInvalid)
            {
                MainSystem.ui.main.Popup.CreateToast("OPTION_MSG_FAIL");
                return;
            }
            DraveLioDK.SetBool("Option.AutoCard", !AutoCard);
        }

        public bool EnemyHp => DraveLioDK.GetBool("Option.AlwaysShowHUD", true);
        public void ToggleEnemyHp()
        {
            bool v = !EnemyHp;
            DraveLioDK.SetBool("Option.AlwaysShowHUD", v);
            // Also sets UnitManager so the running game follows the new value at once.
            UnitManager.AlwaysShowHUD = v;
        }

        /// <summary>
        /// A missing key counts as on. A toggle always writes an explicit 0 or 1.
        /// </summary>
        public bool TurretVibration => !DraveLioDK.HasKey("AlertVibrate") || DraveLioDK.GetInt("AlertVibrate", 0) == 1;
        public void ToggleTurretVibration() => DraveLioDK.SetInt("AlertVibrate", TurretVibration ? 0 : 1);

        public bool QueueVibration => !DraveLioDK.HasKey("MatchedVibrate") || DraveLioDK.GetInt("MatchedVibrate", 0) == 1;
        public void ToggleQueueVibration() => DraveLioDK.SetInt("MatchedVibrate", QueueVibration ? 0 : 1);

        public bool FreeMatching => DraveLioDK.GetBool("Option.FreeMatching", false);
        public void ToggleFreeMatching() => DraveLioDK.SetBool("Option.FreeMatching", !FreeMatching);

        public bool Notice => notice;
        public bool Game => game;
        public bool Night => night;

        /// <summary>
        /// changed picks the agree or disagree text. The toast appears only for country code KR and
        /// is filled with the title and today's date.
        /// </summary>
        private void Push(bool notice, bool game, bool night, bool changed)
        {
            this.notice = notice;
            this.game = game;
            this.night = night;
            DraveLioDK.SetAllowPushNotification(notice, game, night);
            if (string.Equals(DraveLioDK.CountryCode, "KR", StringComparison.Ordinal))
                MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get(changed ? "OPTION_NOTICE_AGREE" : "OPTION_NOTICE_DISAGREE"), StringTable.Get("TITLE_NAME"), DateTime.Now.ToString("yyyy/MM/dd"));
        }

        public void ToggleNotice()
        {
            bool v = !Notice;
            // Turning notice off also clears night. Turning it back on keeps night as it was
            // (false after an off), so night must be re-enabled separately.
            Push(v, Game, v && Night, v);
        }

        public void ToggleGame() => Push(Notice, !Game, Night, !Game);
        public void ToggleNight()
        {
            // Night can change only while notice is on.
            if (Notice)
                Push(Notice, Game, !Night, !Night);
        }

        public void ToggleNotch()
        {
            // If the safe area is enabled, the choice is set to 0, otherwise to 1. Every UIRect
            // then re-anchors to the new area.
            Util.SafeArea.Choice = Util.SafeArea.EnableSafeArea ? 0 : 1;
            foreach (var r in UnityEngine.Object.FindObjectsOfType<UIRect>())
                r.UpdateAnchors();
        }

        /// <summary>
        /// Reads true only if recording is available and the stored flag is set.
        /// </summary>
        public bool Recording => GameBridge.IsRecordingAvailable() && DraveLioDK.GetBool("Option.Recording", false);
        public void ToggleRecording()
        {
            var enabled = false;
            // When recording is unavailable, the toast names either the missing Google channel
            // connection or an OS error. The stored flag is then written false.
            if (GameBridge.IsRecordingAvailable())
            {
                enabled = !Recording;
                if (enabled)
                    GameBridge.PrepareRecording();
            }
            else
                MainSystem.ui.main.Popup.CreateToast(!DraveLioDK.IsChannelConnected(DraveLio.Google.CHANNEL_CODE) ? "OPTION_VIDEO_RECORDING_GOOGLE" : "OPTION_VIDEO_RECORDING_OS_ERROR");

            DraveLioDK.SetBool("Option.Recording", enabled);
        }

        /// <summary>
        /// Clears the recording option whenever a channel disconnect succeeds.
        /// </summary>
        private void Disconnected() => DraveLioDK.SetBool("Option.Recording", false);

        public string LanguageText => StringTable.GetOptionLanguage(StringTable.GetLanguageCode(DraveLioDK.Language));
        public void SelectLanguage(LanguageChoice choice)
        {
            // Picking the current language does nothing. Any other choice asks for confirmation,
            // then stores it and returns to the logo.
            if (choice.Value == DraveLioDK.Language)
                return;

            var message = string.Format(StringTable.Get("OPTION_LANGUAGE_MSG_CHANGE"), choice.Text);

            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, message, true, delegate
            {
                DraveLioDK.Language = choice.Value;
                MainSystem.ReturnToLogo();
            });
        }

        public string PlayerId => DraveLioDK.PlayerID;
        public void CopyId()
        {
            // Copies the ID first, then shows a confirmation toast.
            GameBridge.SetClipboardText(PlayerId);
            MainSystem.ui.main.Popup.CreateToast("OPTION_MSG_IDCOPY");
        }

        /// <summary>
        /// Pairs a language value with the label shown for it in the list.
        /// </summary>
        public sealed class LanguageChoice
        {
            public DraveLio.Language Value;
            public string Text;
        }
    }
}
