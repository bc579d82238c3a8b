namespace ClanUI
{
	/// <summary>
	/// Clan.cs parses pages from their names, so the names are part of the scene parameters.
	/// </summary>
	public enum ClanUIPage
	{
		ClanInfo = 0,
		ClanChat = 1,
		ClanDonation = 2,
		ClanMission = 3,
		ClanRanking = 4,
		ClanList = 5,
	}
}
