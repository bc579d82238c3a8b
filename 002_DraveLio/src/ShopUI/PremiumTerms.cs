namespace ShopUI
{
	/// <summary>
	/// Term ids for UserData.IsTermActivated; the premium booster term is 1.
	/// </summary>
	public static class eProductType
	{
		public const int PREMIUM_BOOSTER_20_DAY = 1;
	}

	/// <summary>
	/// Term ids for UserData.IsTermActivated; the premium booster term is 1.
	/// </summary>
	public static class PREMIUM_CARD_CATEGORY
	{
		public const int BOOSTER = 1;
	}
}
