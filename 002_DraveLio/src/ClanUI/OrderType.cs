/*
 * Orderings for clan lists, with implicit values from Grade 0 to Tier 3.
 */
namespace ClanUI
{
	public enum OrderType
	{
		Grade,
		Donation,
		Mission,
		Tier
	}
}
