using PlatformSupport.Collections.ObjectModel;


namespace RewardData
{
	/// <summary>
	/// Keyed by REWARD_CODE. Each row names one light pack ID and one dark pack ID.
	/// </summary>
	public class CardPack : IProperty<int>
	{
		//## Card Pack Table
		public NmIntImpl REWARD_CODE; // 보상태그
		public NmIntImpl RATIO; // 확률
		public NmIntImpl LIGHT_PACK_ID; // 카드팩ID(광)
		public NmIntImpl DARK_PACK_ID; // 카드팩ID(암)

		public int GetKey()
		{
			return (int)REWARD_CODE;
		}
	}
}
