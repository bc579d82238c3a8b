/*
 * Registers the deep link and reward delegates declared on AppEvents.
 */
namespace DraveLio
{
	public interface IAppEvents
	{
		void SetDeepLinkDelegate(AppEvents.DeepLinkDelegate callback);

		void SetRewardDelegate(AppEvents.RewardDelegate callback);
	}
}
