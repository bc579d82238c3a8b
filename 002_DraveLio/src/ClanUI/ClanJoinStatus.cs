/*
 * Two join states: Reservation is zero, the default, and Confirm is one.
 */
namespace ClanUI
{
	public enum ClanJoinStatus
	{
		Reservation = 0,
		Confirm = 1,
	}
}
