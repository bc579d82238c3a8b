namespace ClanUI
{
	/// <summary>
	/// The clan exit answer's disband value: Break when the clan was dissolved.
	/// </summary>
	public enum ClanExitStatus
	{
		Break = 1,
	}
}
