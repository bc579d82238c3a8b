namespace DraveLio
{
    /// <summary>
    ///   IUtil implementation: the time zone comes from ManagedSdk and the device
    ///   key from SWFA.Port.PortPlatform.AndroidId. The platform ADID reports empty.
    /// </summary>
    public class UtilManaged : IUtil
    {
        public string GetTimeZone()
        {
            return ManagedSdk.TimeZoneId();
        }

        public string GetNMDeviceKey()
        {
            // The key is whatever PortPlatform.AndroidId returns; nothing is cached here.
            return SWFA.Port.PortPlatform.AndroidId();
        }

        public string GetPlatformADID()
        {
            // Always empty, never null.
            return string.Empty;
        }
    }
}
