/// <summary>
/// A table row keyed by COIN_ID. Explain returns the coin count when the minimum equals the
/// maximum, otherwise the "min - max" range, passed through StringTable.Get.
/// </summary>
public class TokenEventDropData : IProperty<int>
{
	public int COIN_ID;

	public int ITEM_VALUE;

	public int COIN_COUNT_MIN;

	public int COIN_COUNT_MAX;

	public string Explain
	{
		get
		{
			if (COIN_COUNT_MIN == COIN_COUNT_MAX)
			{
				return StringTable.Get($"{COIN_COUNT_MIN}");
			}
			return StringTable.Get($"{COIN_COUNT_MIN} - {COIN_COUNT_MAX}");
		}
	}

	public int GetKey()
	{
		return COIN_ID;
	}
}
