/// <summary>
/// Holds four static read-only integer constants and no other members.
/// </summary>
public class CardDef
{
	public static readonly int eraPos = 10000;
	public static readonly int codePos = 100;
	public static readonly int skill1Code = 10;
	public static readonly int leadershipCode = 90;
}
