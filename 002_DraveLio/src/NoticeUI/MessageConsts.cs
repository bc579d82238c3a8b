namespace NoticeUI
{
	/// <summary>
	/// Sub types of an inbox message within its MessageCategoryEnum category.
	/// </summary>
	public static class MessageTypeEnum
	{
		public static class LADDER_RANKING_REWARD
		{
			public const int NORMAL = 0;
		}

		public static class DAILY_SUPPLY
		{
			public const int DEFAULT = 0;
		}
	}

	/// <summary>
	/// The faction value of a ladder ranking reward message; Ranked stands for ranked battle rather
	/// than a faction, so it takes a value no TeamType uses.
	/// </summary>
	public enum Faction
	{
		Ranked = 4,
	}

	public static class Common
	{
		/// <summary>
		/// Flags the server sends as numbers.
		/// </summary>
		public enum ENABLE
		{
			TRUE = 1,
		}

		/// <summary>
		/// Term ids for UserData.GetTermExpireTime; the premium booster term is 1.
		/// </summary>
		public static class TermItemKind
		{
			public const int PremiumBooster = 1;
		}
	}
}
