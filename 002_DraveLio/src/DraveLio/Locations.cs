/*
 * Internal int location codes. PromotionBase and PromotionUpper give the ends of the range from 1
 * to 1000. The remaining codes all lie above that range, grouped under the thousands 11, 12, 14,
 * 16, 17 and 21.
 */
namespace DraveLio
{
	internal static class Locations
	{
		public const int PromotionBase = 1;

		public const int PromotionUpper = 1000;

		public const int TermsOfService = 11001;

		public const int LocationInfo = 11002;

		public const int SupportHome = 12001;

		public const int SupportFaq = 12002;

		public const int SupportInquiry = 12003;

		public const int SupportGuide = 12004;

		public const int SupportHistory = 12005;

		public const int Review = 14001;

		public const int Cafe = 16001;

		public const int CommonWebView = 17001;

		public const int Coupon = 21001;
	}
}
