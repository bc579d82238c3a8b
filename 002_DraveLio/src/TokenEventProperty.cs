/// <summary>
/// A table row of per-coin images, event id and coin-per-credit values, keyed by COIN_ID. Its
/// string fields default to empty.
/// </summary>
public class TokenEventProperty : IProperty<int>
{
	public int COIN_ID;

	public string COIN_IMG_BIG = string.Empty;

	public string COIN_IMG_SMALL = string.Empty;

	public string SCENE_BANNER_IMG = string.Empty;

	public string MENU_BANNER_IMG = string.Empty;

	public int EVENT_ID;

	public int COIN_PER_CREDIT;

	public int GetKey()
	{
		return COIN_ID;
	}
}
