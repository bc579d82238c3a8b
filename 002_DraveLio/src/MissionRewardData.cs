/// <summary>
/// Carries no data, and GetKey returns 0 for every instance.
/// </summary>
public class MissionRewardData : IProperty<int>
{
	public int GetKey()
	{
		return 0;
	}
}
