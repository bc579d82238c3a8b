/// <summary>
/// Upgrade entry whose key is UPGRADE_CODE, returned by GetKey as an int.
/// </summary>
public class CardUpgradeProperty : IProperty<int>
{
	public NmIntImpl UPGRADE_CODE;

	public NmIntImpl COST_GOLD;

	public NmIntImpl COST_CARD;

	public NmIntImpl REWARD_EXP;

	public int GetKey()
	{
		return this.UPGRADE_CODE;
	}
}
