namespace ClanUI
{
	/// <summary>
	/// The clan grade as the server sends it (UserData.ClanGrade).
	/// </summary>
	public enum MemberStatus
	{
		None = 0,
		Leader = 1,
		Staff = 2,
		Member = 3,
	}
}
