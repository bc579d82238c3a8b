/*
 * Secure variable type codes starting at 1, so 0 is not a member.
 */
namespace TORRALOR
{
	public enum NM_SECUREVAR_TYPE
	{
		S_BYTE = 1,
		S_SHORT,
		S_INT,
		S_LONG,
		S_INT64,
		S_FLOAT,
		S_DOUBLE,
		S_USHORT,
		S_UINT,
		S_ULONG,
		S_UINT64
	}
}
