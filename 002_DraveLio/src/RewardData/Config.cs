
namespace RewardData
{
	/// <summary>
	/// Reward settings. PREMIUM_BOOST_1 is read as a float, while the other values are integers.
	/// </summary>
	public class Config
	{
		//## Reward Config
		public NmIntImpl	REWARD_BOARD_COUNT_MAX;                       // 찰 수 있는 최대 보상 카운트
		public NmIntImpl	REWARD_DEFEAT_COUNT_MAX;                      // 찰 수 있는 자유전 양면 카운트 최대치
		public NmIntImpl	REWARD_FREE_TIME;                            // 보상 획득 시간
		public NmFloatImpl	PREMIUM_BOOST_1;                             // 부스트
	}
}
