/*
 * Ranking page ids spaced by 100, from 200 to 500; default(PageEnum), 0, is unnamed.
 */
namespace ClanUI.RankingUI
{
	public enum PageEnum
	{
		RANKING_POINT = 200,
		DONATION = 300,
		ARCADE = 400,
		FRIENDLY = 500
	}
}
