namespace NoticeUI
{
	/// <summary>
	/// REPLAY is 11 and CRAFT 13; DAILY_SUPPLY_DAILY ends at 20.
	/// </summary>
	public enum MessageCategoryEnum
	{
		CUSTOM = 10,
		REPLAY,
		LADDER_RANKING_REWARD,
		CRAFT,
		DAILY_SUPPLY = 14,
		PICK_WINNER,
		PACKAGE,
		EVENT_TOKEN,
		BOARD_GAME_EVENT,
		DAILY_SUPPLY_IMMEDIATELY,
		DAILY_SUPPLY_DAILY
	}
}
