/*
 * Channel connection choices, with Cancel as value 0 and the default.
 */
namespace DraveLio
{
	public enum ChannelConnectOptionType
	{
		Cancel,
		UpdateChannelConnection,
		LoadChannelConnection,
		CreateChannelConnection
	}
}
