using System;
using System.Collections.Generic;
using System.Globalization;
using DraveLio;
using DraveLio.Internal;
using UnityEngine;

/// <summary>
/// The game's single door to the platform SDK: session, terms, sign-in and channels (answered
/// through the events below), settings and local storage, push and local notifications,
/// achievements and leaderboards. Each step hands its call to the SDK modules in DraveLio and
/// raises its Succeed or Failed event with the answer.
/// </summary>
public static class DraveLioDK
{
    public static event Action OnCreatingSessionSucceedEvent;
    public static event Action OnTermsSucceedEvent;
    public static event Action OnSignInSucceedEvent;
    public static event Action OnConnectingChannelSucceedEvent;
    public static event Action OnConnectingChannelFailedEvent;
    public static event Action OnDisconnectingChannelSucceedEvent;
    public static event Action<ChannelConnectOptionType> OnSelectingChannelConnectOptionSucceedEvent;
    public static event Action OnSelectingChannelConnectOptionFailedEvent;

    /// <summary>
    /// Drops every handler, so each step only answers the handlers attached for it.
    /// </summary>
    public static void ClearEvent()
    {
        OnCreatingSessionSucceedEvent = null;
        OnTermsSucceedEvent = null;
        OnSignInSucceedEvent = null;
        OnConnectingChannelSucceedEvent = null;
        OnConnectingChannelFailedEvent = null;
        OnDisconnectingChannelSucceedEvent = null;
        OnSelectingChannelConnectOptionSucceedEvent = null;
        OnSelectingChannelConnectOptionFailedEvent = null;
    }

    private static void Raise(Action e)
    {
        if (e != null)
        {
            e();
        }
    }

    /// <summary>
    /// A step the game cannot go on without has failed: the player is told and retrying
    /// restarts from the logo scene.
    /// </summary>
    private static void Fail(string step, Result result)
    {
        Debug.LogWarning("[DraveLioDK] " + step + " failed: " + result);
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY, "NETWORK_LOGIN_FAIL", false, MainSystem.ReturnToLogo, null, null);
    }

    // ------------------------------------------------------------------ configuration

    private static IConfiguration Config { get { return DraveLio.Configuration.ConfigurationImpl; } }

    /// <summary>
    /// Sets the SDK up from the server data's dravelio block; call after MainSystem.server is
    /// loaded and before CreateSession.
    /// </summary>
    public static void ConfigManually()
    {
        ServerData.DraveLio conf = MainSystem.server.dravelio;
        if (!string.IsNullOrEmpty(conf.zone))
        {
            Config.SetZone(conf.zone);
        }
        Config.SetUseLog(conf.uselog);
        Config.SetHttpTimeOutSec(conf.httptimeoutsec);
        Config.SetUseFacebookLoginViewInApp(conf.usefacebookloginviewinapp);
        Config.SetUsePush(true);
    }

    public static string GameCode { get { return Config.GetGameCode(); } }

    /// <summary>
    /// The chosen language; until one is chosen, the device's language when the game has it,
    /// else English.
    /// </summary>
    public static DraveLio.Language Language
    {
        get
        {
            DraveLio.Language language = Config.GetLanguage();
            return language != DraveLio.Language.None ? language : SystemLanguage();
        }
        set
        {
            Config.SetLanguage(value);
        }
    }

    private static DraveLio.Language SystemLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        switch (culture.TwoLetterISOLanguageName)
        {
            case "ko": return DraveLio.Language.Korean;
            case "ja": return DraveLio.Language.Japanese;
            case "th": return DraveLio.Language.Thai;
            case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK")
                ? DraveLio.Language.TraditionalChinese : DraveLio.Language.SimplifiedChinese;
            case "tr": return DraveLio.Language.Turkish;
            case "fr": return DraveLio.Language.French;
            case "it": return DraveLio.Language.Italian;
            case "de": return DraveLio.Language.German;
            case "es": return DraveLio.Language.Spanish;
            case "pt": return DraveLio.Language.Portuguese;
            case "id": return DraveLio.Language.Indonesian;
            case "ru": return DraveLio.Language.Russian;
            default: return DraveLio.Language.English;
        }
    }

    // ------------------------------------------------------------------ session, terms, sign-in

    public static void CreateSession()
    {
        Session session = Session.GetInstance();
        if (session != null && session.CreateSession())
        {
            Raise(OnCreatingSessionSucceedEvent);
        }
        else
        {
            Fail("CreateSession", new Result("DRAVELIO_DOMAIN", 65537, "no session"));
        }
    }

    /// <summary>
    /// Shows the terms of service; answered once the view has opened or been closed.
    /// </summary>
    public static void CheckTerms()
    {
        TermsOfServiceBase terms = ClassLoader.GetTargetClass("TermsOfService") as TermsOfServiceBase;
        UIView.Show(terms.TERMS_OF_SERVICE, state =>
        {
            if (state == UIViewState.FAILED)
            {
                Fail("CheckTerms", new Result("DRAVELIO_DOMAIN", 65538, "terms view failed"));
                return;
            }
            Raise(OnTermsSucceedEvent);
        });
    }

    private const string AutoConnectingTriedKey = "DraveLioDK.AutoConnectingTried";

    /// <summary>
    /// True once a sign-in has been made on this device, after which the channel the player
    /// had connected is reconnected by the sign-in itself.
    /// </summary>
    public static bool IsAutoConnectingTried { get { return GetGlobalBool(AutoConnectingTriedKey, false); } }

    public static void SignIn()
    {
        Session.GetInstance().SignIn(result =>
        {
            if (!result.IsSuccess())
            {
                Fail("SignIn", result);
                return;
            }
            SetGlobalBool(AutoConnectingTriedKey, true);
            Raise(OnSignInSucceedEvent);
        });
    }

    public static string PlayerID { get { Session session = Session.GetInstance(); return session != null ? session.GetPlayerID() : null; } }
    public static string CountryCode { get { Session session = Session.GetInstance(); return session != null ? session.GetCountryCode() : null; } }
    public static string Region { get { Session session = Session.GetInstance(); return session != null ? session.GetRegion() : null; } }

    // ------------------------------------------------------------------ channels

    public static bool IsChannelConnected(int channelCode)
    {
        Session session = Session.GetInstance();
        return session != null && session.GetChannelID(channelCode) != null;
    }

    /// <summary>The channel the player is signed in with; Guest when none is connected.</summary>
    public static ChannelEnum Channel
    {
        get
        {
            if (IsChannelConnected(DraveLio.Google.CHANNEL_CODE)) return ChannelEnum.Google;
            if (IsChannelConnected(DraveLio.Facebook.CHANNEL_CODE)) return ChannelEnum.Facebook;
            if (IsChannelConnected(DraveLio.GameCenter.CHANNEL_CODE)) return ChannelEnum.Apple;
            return ChannelEnum.Guest;
        }
    }

    /// <summary>
    /// When the channel account already belongs to another player the SDK offers options; the
    /// player's data then loads from the channel account (LoadChannelConnection).
    /// </summary>
    public static void ConnectChannel(int channelCode)
    {
        Session.GetInstance().ConnectToChannel(channelCode, (result, options) =>
        {
            if (result.IsSuccess())
            {
                Raise(OnConnectingChannelSucceedEvent);
                return;
            }
            ChannelConnectOption load = options != null ? options.Find(o => o.Type == ChannelConnectOptionType.LoadChannelConnection) : null;
            if (load == null)
            {
                Debug.LogWarning("[DraveLioDK] ConnectChannel " + channelCode + " failed: " + result);
                Raise(OnConnectingChannelFailedEvent);
                return;
            }
            Session.GetInstance().SelectChannelConnectOption(load, selected =>
            {
                if (selected.IsSuccess())
                {
                    if (OnSelectingChannelConnectOptionSucceedEvent != null)
                    {
                        OnSelectingChannelConnectOptionSucceedEvent(load.Type);
                    }
                }
                else
                {
                    Debug.LogWarning("[DraveLioDK] SelectChannelConnectOption failed: " + selected);
                    Raise(OnSelectingChannelConnectOptionFailedEvent);
                }
            });
        });
    }

    public static void DisconnectChannel(int channelCode)
    {
        Session.GetInstance().DisconnectFromChannel(channelCode, result =>
        {
            if (result.IsSuccess())
            {
                Raise(OnDisconnectingChannelSucceedEvent);
            }
            else
            {
                Debug.LogWarning("[DraveLioDK] DisconnectChannel " + channelCode + " failed: " + result);
            }
        });
    }

    // ------------------------------------------------------------------ storage
    // Player values are kept per player id; Global values belong to the device.

    private static string UserKey(string key)
    {
        return PlayerID + "." + key;
    }

    private static string Read(string key)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
    }

    private static void Write(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    private static int ReadInt(string key, int defaultValue)
    {
        int value;
        return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    private static long ReadLong(string key, long defaultValue)
    {
        long value;
        return long.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    private static bool ReadBool(string key, bool defaultValue)
    {
        bool value;
        return bool.TryParse(Read(key), out value) ? value : defaultValue;
    }

    public static bool HasKey(string key) { return PlayerPrefs.HasKey(UserKey(key)); }
    public static int GetInt(string key, int defaultValue = 0) { return ReadInt(UserKey(key), defaultValue); }
    public static void SetInt(string key, int value) { Write(UserKey(key), value.ToString(CultureInfo.InvariantCulture)); }
    public static long GetLong(string key, long defaultValue = 0) { return ReadLong(UserKey(key), defaultValue); }
    public static void SetLong(string key, long value) { Write(UserKey(key), value.ToString(CultureInfo.InvariantCulture)); }
    public static bool GetBool(string key, bool defaultValue = false) { return ReadBool(UserKey(key), defaultValue); }
    public static void SetBool(string key, bool value) { Write(UserKey(key), value.ToString()); }
    public static string GetString(string key, string defaultValue = null) { return Read(UserKey(key)) ?? defaultValue; }
    public static void SetString(string key, string value) { Write(UserKey(key), value); }

    /// <summary>
    /// Objects are kept as Unity JSON, so their serialized fields round-trip. Null when nothing
    /// is stored (default for a struct).
    /// </summary>
    public static T GetObject<T>(string key)
    {
        string json = Read(UserKey(key));
        return string.IsNullOrEmpty(json) ? default(T) : JsonUtility.FromJson<T>(json);
    }

    public static void SetObject<T>(string key, T value)
    {
        Write(UserKey(key), JsonUtility.ToJson(value));
    }

    public static bool HasGlobalKey(string key) { return PlayerPrefs.HasKey(key); }
    public static void DeleteGlobalKey(string key) { PlayerPrefs.DeleteKey(key); PlayerPrefs.Save(); }
    public static int GetGlobalInt(string key, int defaultValue = 0) { return ReadInt(key, defaultValue); }
    public static void SetGlobalInt(string key, int value) { Write(key, value.ToString(CultureInfo.InvariantCulture)); }
    public static long GetGlobalLong(string key, long defaultValue = 0) { return ReadLong(key, defaultValue); }
    public static void SetGlobalLong(string key, long value) { Write(key, value.ToString(CultureInfo.InvariantCulture)); }
    public static bool GetGlobalBool(string key, bool defaultValue = false) { return ReadBool(key, defaultValue); }
    public static void SetGlobalBool(string key, bool value) { Write(key, value.ToString()); }
    public static string GetGlobalString(string key, string defaultValue = null) { return Read(key) ?? defaultValue; }
    public static void SetGlobalString(string key, string value) { Write(key, value); }

    // ------------------------------------------------------------------ push and local notifications

    private const string PushKey = "DraveLioDK.LocalNotification";
    private static LocalNotificationManager push;

    /// <summary>
    /// The player's push consent and the scheduled local notifications, kept on the device.
    /// </summary>
    public static LocalNotificationManager Push
    {
        get
        {
            if (push == null)
            {
                string json = GetGlobalString(PushKey);
                push = (string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<LocalNotificationManager>(json)) ?? new LocalNotificationManager();
            }
            return push;
        }
    }

    private static void SavePush()
    {
        SetGlobalString(PushKey, JsonUtility.ToJson(Push));
    }

    /// <summary>
    /// Stores the consent, tells the push server, and holds back or reschedules the game's local
    /// notifications.
    /// </summary>
    public static void SetAllowPushNotification(bool notice, bool game, bool nightNotice)
    {
        Push.IsNoticeEnabled = notice;
        Push.IsGameEnabled = game;
        Push.IsNightNoticeEnabled = nightNotice;
        if (game)
        {
            Push.Resume();
        }
        else
        {
            Push.Pause();
        }
        SavePush();
        DraveLio.Push.SetAllowPushNotification(Allow(notice), Allow(game), Allow(nightNotice), result =>
        {
            if (!result.IsSuccess())
            {
                Debug.LogWarning("[DraveLioDK] SetAllowPushNotification failed: " + result);
            }
        });
    }

    private static AllowPushNotification Allow(bool on)
    {
        return on ? AllowPushNotification.On : AllowPushNotification.Off;
    }

    /// <summary>
    /// Schedules the notification after the LOCAL_PUSH table's NOTICE_TIME seconds.
    /// </summary>
    public static void SetLocalNotification(LocalNotificationEnum key)
    {
        PushProperty property = GameBridge.GetPush((int)key);
        if (property != null)
        {
            SetLocalNotification(key, (long)property.NOTICE_TIME);
        }
    }

    /// <summary>
    /// Schedules the notification of the LOCAL_PUSH table's row for the key in the given seconds,
    /// replacing the pending one; 0 or less only cancels it. arg fills the message's {0}. Rows
    /// whose CHECKUSE is 0 are not used.
    /// </summary>
    public static void SetLocalNotification(LocalNotificationEnum key, long second, string arg = null)
    {
        PushProperty property = GameBridge.GetPush((int)key);
        if (property == null || (byte)property.CHECKUSE == 0)
        {
            return;
        }
        string message = StringTable.Get(property.TEXTID);
        if (arg != null)
        {
            message = string.Format(message, arg);
        }
        Push.Add(key, second, StringTable.Get(property.TITLEID), message, property.ATTACHMENT);
        SavePush();
    }

    // ------------------------------------------------------------------ achievements and leaderboards
    // Kept by the channel's games service, so only sent while that channel is connected.

    /// <summary>
    /// An achievement of the games service and the value (level, tier or wins) that earns it.
    /// The lists hold the achievements registered for the game with the service; none is
    /// registered for this build.
    /// </summary>
    public class Achievement
    {
        public readonly string Id;
        public readonly int Value;

        public Achievement(string id, int value)
        {
            Id = id;
            Value = value;
        }

        public static Achievement[] PLAYER_LEVEL = new Achievement[0];
        public static Achievement[] LADDER_RANKING_TIER = new Achievement[0];
        public static Achievement[] MULTIPLAY_WIN = new Achievement[0];
    }

    public class Leaderboard
    {
        public readonly string Id;

        public Leaderboard(string id)
        {
            Id = id;
        }

        public static Leaderboard BEST_SCORE = new Leaderboard("BEST_SCORE");
    }

    private static bool GamesService { get { return IsChannelConnected(DraveLio.Google.CHANNEL_CODE); } }

    public static void UnlockAchievement(Achievement achievement)
    {
        if (GamesService)
        {
            GameBridge.UnlockAchievement(achievement.Id);
        }
    }

    public static void ShowAchievement()
    {
        GameBridge.ShowAchievement();
    }

    public static void SubmitScoreToLeaderboard(Leaderboard leaderboard, int score)
    {
        if (GamesService)
        {
            GameBridge.SubmitScoreToLeaderboard(leaderboard.Id, score);
        }
    }

    public static void ShowLeaderboard(Leaderboard leaderboard)
    {
        GameBridge.ShowLeaderboard(leaderboard.Id);
    }
}
