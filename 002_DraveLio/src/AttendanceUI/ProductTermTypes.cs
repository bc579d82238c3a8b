namespace AttendanceUI
{
	/// <summary>
	/// Term ids for UserData.GetTermExpireTime; the premium booster term is 1.
	/// </summary>
	public static class ProductTermTypes
	{
		public const int Premium = 1;
	}
}
