/*
 * Static settings facade that reads the zone and sets the language. Each call goes through
 * ConfigurationImpl, which loads the IConfiguration implementation through ClassLoader on first
 * use and reuses it after that.
 */
using DraveLio.Internal;

namespace DraveLio
{
    /// <summary>
    /// Static facade of the SDK's settings; each member forwards to the loaded IConfiguration.
    /// </summary>
    public class Configuration
    {
        private static IConfiguration configuration;
        /// <summary>
        /// This is internal so that DraveLioDK can reach setters this facade does not expose, such
        /// as SetZone and SetUseLog. If a load returns null, nothing is cached, so the next read
        /// asks ClassLoader again.
        /// </summary>
        internal static IConfiguration ConfigurationImpl
        {
            get
            {
                if (configuration == null)
                {
                    configuration = ClassLoader.GetTargetClass("Configuration") as IConfiguration;
                }
                return configuration;
            }
        }

        public static string GetZone()
        {
            return ConfigurationImpl.GetZone();
        }

        public static void SetLanguage(Language language)
        {
            Log.Debug("[Configuration] SetLanguage: " + language);
            ConfigurationImpl.SetLanguage(language);
        }
    }
}
