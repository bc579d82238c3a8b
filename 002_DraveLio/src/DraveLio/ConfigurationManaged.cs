/*
 * Holds the SDK's configuration values behind getter and setter pairs, each kept in one of three
 * places. Some values live only in this object's fields, so a new instance starts again from the
 * initializers. Zone, logging and HTTP timeout are ManagedSdk statics, so every part of the SDK
 * sees a change at once. Language and custom language are written through PortPrefs into
 * ManagedSdk.ConfigFile and persist between runs. Only the zone and timeout setters check their
 * input.
 */
using SWFA.Port;

namespace DraveLio
{
    public class ConfigurationManaged : IConfiguration
    {
        public string VERSION { get { return "4.1.1.2"; } }

        /// <summary>
        /// A copy taken at construction. SetGameCode changes only this copy, while the constants
        /// fetch and sign-in read ManagedSdk.GameCode directly.
        /// </summary>
        private string gameCode = ManagedSdk.GameCode;
        private string market = "googleplay";
        private bool usePush;
        private bool useFacebookLoginViewInApp;
        private string localizedLevel = string.Empty;
        private int otpLength = 8;
        private int otpLifeCycle = 300;
        private int otpHistoryPeriod = 30;

        public string GetSDKVersion() { return ManagedSdk.SdkVersion; }

        public string GetGameCode() { return gameCode; }
        public void SetGameCode(string value) { gameCode = value; }

        public string GetZone() { return ManagedSdk.Zone; }
        /// <summary>
        /// Null or empty zones are ignored. A new zone changes the cache key and query of the next
        /// constants fetch, but constants already loaded stay in memory.
        /// </summary>
        public void SetZone(string zone) { if (!string.IsNullOrEmpty(zone)) ManagedSdk.Zone = zone; }

        public string GetMarket() { return market; }
        public void SetMarket(string value) { market = value; }

        public bool GetUseLog() { return ManagedSdk.UseLog; }
        public void SetUseLog(bool use) { ManagedSdk.UseLog = use; }

        public bool GetUsePush() { return usePush; }
        public void SetUsePush(bool use) { usePush = use; }

        public int GetHttpTimeOutSec() { return ManagedSdk.HttpTimeOutSec; }
        /// <summary>
        /// Zero or negative values are ignored. Http.Send also raises anything under 5 to 5.
        /// </summary>
        public void SetHttpTimeOutSec(int sec) { if (sec > 0) ManagedSdk.HttpTimeOutSec = sec; }

        public bool GetUseFacebookLoginViewInApp() { return useFacebookLoginViewInApp; }
        public void SetUseFacebookLoginViewInApp(bool use) { useFacebookLoginViewInApp = use; }

        public Language GetLanguage()
        {
            int raw;
            // The language is stored as its integer text; for example, a value whose int is 3 is
            // saved as "3". A missing or unparsable entry gives Language.None.
            return int.TryParse(PortPrefs.GetString(ManagedSdk.ConfigFile, "SWFA.Language", null), out raw)
                ? (Language)raw : Language.None;
        }

        public void SetLanguage(Language language)
        {
            PortPrefs.SetString(ManagedSdk.ConfigFile, "SWFA.Language", ((int)language).ToString());
        }

        public string GetCustomLanguage() { return PortPrefs.GetString(ManagedSdk.ConfigFile, "SWFA.CustomLanguage", string.Empty); }
        public void SetCustomLanguage(string value) { PortPrefs.SetString(ManagedSdk.ConfigFile, "SWFA.CustomLanguage", value); }

        public bool GetUseFixedPlayerId() { return useFixedPlayerId; }
        public void SetUseFixedPlayerId(bool use) { useFixedPlayerId = use; }

        private bool useFixedPlayerId;
        private string gmc2Url;

        public void SetGMC2Url(string url) { gmc2Url = url; }
        /// <summary>
        /// An unset or null URL falls back to PortConfig.Gmc2Url. ManagedSdk's constants fetch
        /// reads PortConfig.Gmc2Url itself, not this value.
        /// </summary>
        public string GetGMC2Url() { return gmc2Url ?? PortConfig.Gmc2Url; }

        public void SetLocalizedLevel(string value) { localizedLevel = value; }
        public string GetLocalizedLevel() { return localizedLevel; }

        public int GetOTPLength() { return otpLength; }
        public void SetOTPLength(int value) { otpLength = value; }
        public int GetOTPLifeCycle() { return otpLifeCycle; }
        public void SetOTPLifeCycle(int value) { otpLifeCycle = value; }
        public int GetOTPHistoryPeriod() { return otpHistoryPeriod; }
        public void SetOTPHistoryPeriod(int value) { otpHistoryPeriod = value; }

        private bool hiddenNoticeTitleBar;
        public bool GetIsHiddenNoticeTitleBar() { return hiddenNoticeTitleBar; }
        public void SetIsHiddenNoticeTitleBar(bool isHidden) { hiddenNoticeTitleBar = isHidden; }

        private bool inReview;
        public bool GetIsInReview() { return inReview; }
        public void SetIsInReview(bool value) { inReview = value; }
    }
}
