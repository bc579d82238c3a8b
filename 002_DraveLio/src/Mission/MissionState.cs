/*
 * Mission states where None is -1, so default(MissionState) is Proceed, 0.
 */
namespace Mission
{
	public enum MissionState
	{
		None = -1,
		Proceed,
		Complete,
		Receive,
		GroupClear
	}
}
