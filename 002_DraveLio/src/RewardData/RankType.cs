/*
 * Defines the reward rank kinds; Number, the only kind, is 1.
 */
namespace RewardData
{
	public enum RankType
	{
		Number = 1,
	}
}
