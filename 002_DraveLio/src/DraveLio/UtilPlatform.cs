/*
 * IUtil whose time zone, device key and ADID queries all return null.
 */
namespace DraveLio
{
    public class UtilPlatform : IUtil
    {
        public string GetTimeZone()
        {
            return null;
        }
        public string GetNMDeviceKey()
        {
            return null;
        }
        public string GetPlatformADID()
        {
            return null;
        }
    }
}
