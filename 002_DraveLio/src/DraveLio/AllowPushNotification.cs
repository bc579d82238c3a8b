/*
 * Push permission setting with three states; None (0) is the default.
 */
namespace DraveLio
{
	public enum AllowPushNotification
	{
		None,
		On,
		Off
	}
}
