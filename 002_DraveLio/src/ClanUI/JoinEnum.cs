namespace ClanUI
{
	/// <summary>
	/// ClanInfo reads the server's auto_join_yn straight into this: 0 asks for approval, 1 joins at once.
	/// </summary>
	public enum JoinEnum
	{
		None = -1,
		APPROVE = 0,
		IMMEDIATE = 1,
		RESTRICT = 2,
	}
}
