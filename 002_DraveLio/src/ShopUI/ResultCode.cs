namespace ShopUI
{
	/// <summary>
	/// Web result codes of the extend card requests, compared through WWWError.IsError (below 1000).
	/// </summary>
	public static class ResultCode
	{
		public const int DATA_STATUS_ERROR = 501;
		public const int USER_FEATHER_SHORT = 502;
		public const int USER_CASH_RM_BALANCE_SHORT = 503;
		public const int EXTEND_CARD_ALREADY_TARGET_STEP = 504;
		public const int USER_CARD_LIST_IS_FULL = 505;
		public const int CHART_DATA_NOT_EXSIT = 506;
	}
}
