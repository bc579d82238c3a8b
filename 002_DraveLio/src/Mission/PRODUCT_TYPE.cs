/*
 * Ten integer constants, numbered 1 through 10 with no gaps, naming the kinds of reward a mission
 * can give, from single cards to rune stones.
 */
namespace Mission
{
	/// <summary>
	/// Values of a mission's REWARD_TYPE.
	/// </summary>
	public static class PRODUCT_TYPE
	{
		public const int CARD = 1;
		public const int ITEM = 2;
		public const int CARDPACK_PLATINUM = 3;
		public const int REDCARDPACK = 4;
		public const int CARDSELECTPACK = 5;
		public const int WILDCARDPACK = 6;
		public const int LOGIN_MISSTION_REWARD_CARDPACK = 7;
		public const int RUNE_STONE = 8;
		public const int RUNE_PIECE = 9;
		public const int RUNE_PICK_STONE = 10;
	}
}
