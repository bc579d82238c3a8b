/*
 * Equipment subtypes: the rune variants take 0 to 2, and FoilCard is 29.
 */
namespace Equipment
{
	public enum SubType
	{
		Rune,
		RuneByDungeonUI,
		RuneByRewardUI,
		FoilCard = 29
	}
}
