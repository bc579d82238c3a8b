/*
 * Season selector in which PREVIOUS is 0, the default, and CURRENT is 1.
 */
namespace ClanUI.RankingUI
{
	public enum SeasonEnum
	{
		PREVIOUS,
		CURRENT
	}
}
