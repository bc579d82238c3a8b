/*
 * SUCCESS and ERROR_SUCCESS both equal 0, so formatting 0 may yield either name.
 */
namespace TordeVia
{
	public enum HResult
	{
		ERROR_UNDEFINED = -1,
		SUCCESS,
		ERROR_SUCCESS = 0,
		ERROR_HANDLE_DISK_FULL = 39,
		ERROR_DISK_FULL = 112,
		ERROR_IO_PENDING = 997,
		WSAECONNREFUSED = 10061
	}
}
