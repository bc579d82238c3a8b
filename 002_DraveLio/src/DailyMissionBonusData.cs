/// <summary>
/// Holds one daily mission bonus row, keyed by its bonus ID and tier.
/// </summary>
public class DailyMissionBonusData : IProperty<int> 
{
	public int DAILY_BONUS_ID;
	public int TIER_ID;
	public int REWARD_TYPE;
	public int REWARD_ID;
	public int REWARD_VALUE;

	public int GetKey(){
		// For example, bonus 7 at tier 3 gives key 703.
		return DAILY_BONUS_ID * 100 + TIER_ID;
	}
}
