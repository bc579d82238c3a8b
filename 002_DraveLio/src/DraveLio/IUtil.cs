/*
 * Device helpers returning the time zone, a device key and an advertising id.
 */
namespace DraveLio
{
	public interface IUtil
	{
		string GetTimeZone();

		string GetNMDeviceKey();

		string GetPlatformADID();
	}
}
